/*
 * Checks how each tunnel lizard kind is registered: its template and breed parameters, which
 * vanilla breed it paths like, its relationships, the names world files can use for it, its
 * sandbox unlock and kill score, its symbol, and the Fisobs data used by dev tools, expeditions
 * and arena. Templates come from the static world the Game fixture builds once.
 */
using Fisobs.Core;
using Tunnel;
using Xunit;
using Kind = CreatureTemplate.Relationship.Type;

namespace Tests;

public sealed partial class ModTests
{
    static CreatureTemplate Template(CreatureTemplate.Type type) => StaticWorld.GetCreatureTemplate(type);

    /// <summary>
    /// Reads the first type's feelings toward the second, so Relation(a, b) is how a treats b.
    /// </summary>
    static CreatureTemplate.Relationship Relation(CreatureTemplate.Type from, CreatureTemplate.Type to) => Template(from).relationships[to];

    [Fact]
    public void TunnelLizardJoinsTheGameAsABlueLizard()
    {
        var type = CreatureTemplateType.TunnelLizard;
        var template = Template(type);
        var breed = (LizardBreedParams)template.breedParameters!;
        // The breed keeps the blue lizard as its template, with speed 2.5 and 50 tail segments.
        Assert.Equal((type, 2.5f, 50, CreatureTemplate.Type.BlueLizard), (template.type, breed.baseSpeed, breed.tailSegments, breed.template));
        Assert.False(template.doPreBakedPathing);
        // Not baking its own paths, it reuses the blue lizard's template object itself, which
        // Assert.Same requires.
        Assert.Same(Template(CreatureTemplate.Type.BlueLizard), template.preBakedPathingAncestor);

        Assert.Equal(new(Kind.Afraid, 1f), Relation(CreatureTemplate.Type.Slugcat, type));
        Assert.Equal(new(Kind.Eats, 0.1f), Relation(type, CreatureTemplate.Type.Slugcat));
        Assert.Equal(new(Kind.Rivals, 0.1f), Relation(type, CreatureTemplate.Type.RedLizard));
        Assert.Equal(new(Kind.Ignores, 0f), Relation(type, type));
        // MotherLizard is only set once the fixture has registered TheFriend's types.
        Assert.Equal(new(Kind.Rivals, 1f), Relation(type, TheFriend.CreatureTemplateType.MotherLizard!));

        // Matching is case-insensitive, as the upper-case name here and the lower-case one below
        // both resolve.
        Assert.Equal(type, WorldLoader.CreatureTypeFromString("TUNNELLIZARD"));
        var unlock = SandboxUnlockID.TunnelLizard;
        Assert.Contains(unlock, MultiplayerUnlocks.CreatureUnlockList);
        Assert.Equal(75, MultiplayerUnlocks.DefaultKillScore(unlock));
        Assert.Equal(("Kill_Salamander", new UnityEngine.Color(0.1f, 0.1f, 0.1f)), CreatureSymbol.SymbolOfCreature(type));

        // The abstract creature is needed because the dev tools name and colour are asked for a
        // given creature.
        var acrit = Game.Room(false).PlaceCreature(type, default);
        var critob = Content.Critobs[type];
        Assert.Equal(("TNL", new UnityEngine.Color(0.1f, 0.1f, 0.1f)), (critob.DevtoolsMapName(acrit), critob.DevtoolsMapColor(acrit)));
        Assert.Equal([DevInterface.RoomAttractivenessPanel.Category.Lizards, DevInterface.RoomAttractivenessPanel.Category.LikesInside], critob.DevtoolsRoomAttraction());
        Assert.Equal((75, CreatureTemplate.Type.BlueLizard), (critob.ExpeditionScore(), critob.ArenaFallback()));
        // Realized creature, AI and state are the game's own lizard classes, with no subclasses.
        Assert.Equal((typeof(Lizard), typeof(LizardAI), typeof(LizardState)), (acrit.realizedCreature.GetType(), acrit.abstractAI.RealAI!.GetType(), acrit.state.GetType()));
    }

    [Fact]
    public void MaleTunnelLizardJoinsTheGameAsARedLizardWithASalamanderBody()
    {
        var type = CreatureTemplateType.MaleTunnelLizard;
        var template = Template(type);
        var breed = (LizardBreedParams)template.breedParameters!;
        // Slower, shorter tail and built on the salamander instead of the tunnel lizard's blue
        // base.
        Assert.Equal((type, 1.5f, 25, CreatureTemplate.Type.Salamander), (template.type, breed.baseSpeed, breed.tailSegments, breed.template));
        Assert.Same(Template(CreatureTemplate.Type.RedLizard), template.preBakedPathingAncestor);

        Assert.Equal(new(Kind.Afraid, 1f), Relation(type, CreatureTemplateType.TunnelLizard));
        // Eaten by tunnel lizards, which overrides the tunnel lizard's rivalry with every lizard.
        Assert.Equal(new(Kind.Eats, 0.01f), Relation(CreatureTemplateType.TunnelLizard, type));
        // Scavengers fear the male at full strength.
        Assert.Equal(new(Kind.Afraid, 1f), Relation(CreatureTemplate.Type.Scavenger, type));

        // "tunnel" names both; the tunnel lizard, registered first, takes it.
        Assert.Equal(type, WorldLoader.CreatureTypeFromString("maletunnellizard"));
        Assert.Equal(CreatureTemplateType.TunnelLizard, WorldLoader.CreatureTypeFromString("tunnel"));
        // Kill scores differ by kind: 75 for the tunnel lizard, 15 for the male and 4 for the
        // baby.
        Assert.Equal(15, MultiplayerUnlocks.DefaultKillScore(SandboxUnlockID.MaleTunnelLizard));
        Assert.Equal(new UnityEngine.Color(0.65f, 0.14f, 0.21f), CreatureSymbol.SymbolOfCreature(type).color);
        Assert.Equal((15, CreatureTemplate.Type.Salamander), (Content.Critobs[type].ExpeditionScore(), Content.Critobs[type].ArenaFallback()));
        Assert.IsType<Lizard>(Game.Room(false).PlaceCreature(type, default).realizedCreature);
    }

    [Fact]
    public void BabyTunnelLizardJoinsTheGameAsASmallSalamander()
    {
        var type = CreatureTemplateType.BabyTunnelLizard;
        var template = Template(type);
        // The baby gives 5 meat points.
        Assert.Equal((type, 1.5f, 5), (template.type, ((LizardBreedParams)template.breedParameters!).baseSpeed, template.meatPoints));
        Assert.Same(Template(CreatureTemplate.Type.Salamander), template.preBakedPathingAncestor);

        // Relationships with the lizard template reach every lizard built on it.
        Assert.Equal(new(Kind.Eats, 0.5f), Relation(CreatureTemplate.Type.BlueLizard, type));
        Assert.Equal(new(Kind.Afraid, 1f), Relation(type, CreatureTemplate.Type.RedLizard));
        Assert.Equal(new(Kind.Afraid, 1f), Relation(CreatureTemplate.Type.Slugcat, type));
        // The baby treats the mother lizard as pack.
        Assert.Equal(new(Kind.Pack, 1f), Relation(type, TheFriend.CreatureTemplateType.MotherLizard!));
        Assert.Equal(new(Kind.Uncomfortable, 1f), Relation(type, CreatureTemplate.Type.Scavenger));

        Assert.Equal(type, WorldLoader.CreatureTypeFromString("babytunnel"));
        Assert.Equal(4, MultiplayerUnlocks.DefaultKillScore(SandboxUnlockID.BabyTunnelLizard));
        var acrit = Game.Room(false).PlaceCreature(type, default);
        Assert.Equal("BTNL", Content.Critobs[type].DevtoolsMapName(acrit));
        // Unlike the other two kinds, the baby's realized AI is its own type.
        Assert.IsType<BabyTunnelAI.BabyTunnelLizardAI>(acrit.abstractAI.RealAI);
        Assert.IsType<LizardState>(acrit.state);
    }
}
