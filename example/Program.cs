// The host's part, as the plug-in loader and the game would play it: enable the mod, build the
// static world, put the three tunnel lizards (and the creatures they meet) in a room, run frames,
// print what the game shows, then disable the mod.
using Fisobs.Core;
using Tunnel;

// Must run before InitStaticWorld, which sizes the template table from the creature types
// registered at that moment. A type registered later gets no template, and GetCreatureTemplate
// then indexes outside the table.
TheFriend.CreatureTemplateType.RegisterValues();
var plugin = new TunnelPlugin();
// Registering the critobs makes Content hook InitStaticWorld, Realize and the name, score and icon
// lookups. So this call comes before InitStaticWorld, whose hook puts each critob's own template
// in place of the plain one.
plugin.OnEnable();
StaticWorld.InitStaticWorld();

// Each named sound is registered and marked working. Without hooks, a lizard's voice is
// Lizard_Voice_ plus its template name without Lizard plus _A. For example, BlueLizard gives
// Lizard_Voice_Blue_A, which is not listed here, so it falls back to SoundID.None.
var game = new RainWorldGame(new SoundLoader("Lizard_Voice_Red_A", "Lizard_Voice_Eel_B", "Lizard_Voice_Blue_C"));
// With water set, each unhooked lizard frame takes 0.01 off lungs and runs SwimBehavior. Over the
// 60 frames below, lungs go from 1 to 0.40, which is under the 0.5 needed to keep diving.
var room = new Room(new World(game), water: true);
var overseer = new OverseerAbstractAI();
var types = new[] { CreatureTemplateType.TunnelLizard, CreatureTemplateType.MaleTunnelLizard, CreatureTemplateType.BabyTunnelLizard };
string[] worldNames = ["tunnel", "MaleTunnelLizard", "babytunnel", "Mystery"];
// The Fisobs hook first checks each critob's aliases, ignoring case. It then falls back to the
// registered type names, also ignoring case, and prints (none) when neither matches.
foreach (var name in worldNames) Console.WriteLine($"World file name {name} -> {WorldLoader.CreatureTypeFromString(name)?.value ?? "(none)"}");

// The Select index spaces the three lizards at x 0, 10 and 20. PlaceCreature realizes each one
// through the critob hook, which builds its state, body and AI, and then starts its graphics.
var lizards = types.Select((type, i) => room.PlaceCreature(type, new WorldCoordinate(0, 10 * i, 5, -1))).ToList();
var mother = room.PlaceCreature(TheFriend.CreatureTemplateType.MotherLizard!, new WorldCoordinate(0, 40, 8, -1));
var secondBaby = room.PlaceCreature(CreatureTemplateType.BabyTunnelLizard, new WorldCoordinate(0, 44, 8, -1));
var player = room.PlaceCreature(CreatureTemplate.Type.Slugcat, new WorldCoordinate(0, 3, 3, -1));
var hazer = room.PlaceCreature(CreatureTemplate.Type.Hazer, new WorldCoordinate(0, 6, 3, -1));
// Each frame, every creature updates and then its graphics update. A lizard's AI update rebuilds
// its tracker from the other creatures in the room.
for (var frame = 0; frame < 60; frame++) room.Update();

foreach (var acrit in lizards)
{
    // This throws KeyNotFoundException for a type that no registered critob claims.
    var critob = Content.Critobs[acrit.creatureTemplate.type];
    var template = acrit.creatureTemplate;
    var breed = (LizardBreedParams)template.breedParameters!;
    var lizard = (Lizard)acrit.realizedCreature;
    var graphics = (LizardGraphics)lizard.graphicsModule!;
    // This takes the critob's first registered unlock and throws if it registered none.
    var unlock = critob.Unlocks[0].id;
    var (sprite, color) = CreatureSymbol.SymbolOfCreature(template.type);
    Console.WriteLine($"\n{template.name}: speed {breed.baseSpeed}, bite damage {breed.biteDamage}, tail {breed.tailSegments}, meat {template.meatPoints}, body {breed.template}");
    Console.WriteLine($"  world-file names {string.Join(", ", critob.WorldFileAliases())}");
    Console.WriteLine($"  sandbox unlock {unlock} (listed: {MultiplayerUnlocks.CreatureUnlockList.Contains(unlock)}), kill score {MultiplayerUnlocks.DefaultKillScore(unlock)}, icon {sprite} {color}");
    Console.WriteLine($"  dev tools {critob.DevtoolsMapName(acrit)} {critob.DevtoolsMapColor(acrit)}, attraction {string.Join(", ", critob.DevtoolsRoomAttraction())}, expedition score {critob.ExpeditionScore()}, arena fallback {critob.ArenaFallback()}");
    Console.WriteLine($"  realized as {lizard.GetType().Name} with {lizard.AI.GetType().Name} and {acrit.state.GetType().Name}");
    // The relationships indexer throws unless a relationship from Slugcat to this type was set,
    // for example by a critob's EstablishRelationships.
    Console.WriteLine($"  voice {new LizardVoice(lizard).GetMyVoiceTrigger()}, overseer interest {overseer.HowInterestingIsCreature(acrit)}, slugcats fear it: {StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat).relationships[template.type]}");
    Console.WriteLine($"  in water: swimming {lizard.swimming}, diving {lizard.diving}, lungs {lizard.lungs:0.00}, excitement {lizard.AI.excitement:0.00}, health {lizard.LizardState.health:0.000}");
    Console.WriteLine($"  looks: branches [{string.Join(" ", graphics.branches)}], shine {graphics.shine}, rerolls {graphics.cosmetics.rerolls}, sprite mask {graphics.spriteMaskActive}, tint {graphics.tintCounter}");
}

// Index 2 is the BabyTunnelLizard, following the order of types.
var babyLizard = (Lizard)lizards[2].realizedCreature;
// A destination stays at the spawn position unless something calls SetDestination.
Console.WriteLine($"\nMother lizard at {mother.pos}; babies heading to {lizards[2].abstractAI.destination} and {secondBaby.abstractAI.destination}");
var holder = (Player)player.realizedCreature;
Console.WriteLine($"Player may hold a baby without stunning it: {holder.IsCreatureLegalToHoldWithoutStun(babyLizard)}");
holder.Grab(babyLizard, 0, 0, Creature.Grasp.Shareability.NonExclusive, 1f, false, true);
Console.WriteLine($"Player's grasp of the baby: {holder.grasps[0]!.shareability}, pacifying {holder.grasps[0]!.pacifying}");
var babyAI = babyLizard.AI;
for (var i = 0; i < babyAI.tracker.CreaturesCount; i++)
    if (babyAI.tracker.GetRep(i).representedCreature == secondBaby) Console.WriteLine($"Baby wants to bite the other baby: {babyAI.DoIWantToBiteThisCreature(babyAI.tracker.GetRep(i))}");
((Lizard)lizards[0].realizedCreature).Bite(hazer.realizedCreature.firstChunk);
Console.WriteLine($"Hazer bitten by the tunnel lizard: dead {hazer.realizedCreature.dead}");

plugin.OnDisable();
// These counts read the ExtEnum registries. StaticWorld's template table keeps its entries.
Console.WriteLine($"\nUnloaded: tunnel types left {ExtEnum<CreatureTemplate.Type>.values.entries.Count(e => e.Contains("TunnelLizard"))}, unlocks left {ExtEnum<MultiplayerUnlocks.SandboxUnlockID>.values.entries.Count}");
