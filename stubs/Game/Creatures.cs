// Stand-in for the game: the world, rooms and their frames, and the creatures in them.
using System;
using System.Collections.Generic;

public class RainWorld;

public class RainWorldGame(SoundLoader soundLoader)
{
    public SoundLoader soundLoader = soundLoader;
}

public class SoundLoader
{
    public bool[] workingTriggers;

    /// <summary>Registers each sound that loaded and marks its trigger as working.</summary>
    public SoundLoader(params string[] loaded)
    {
        foreach (var name in loaded) _ = new SoundID(name, true);
        workingTriggers = new bool[ExtEnum<SoundID>.values.entries.Count];
        foreach (var name in loaded) workingTriggers[new SoundID(name).Index] = true;
    }
}

public class World(RainWorldGame game)
{
    public RainWorldGame game = game;
}

public record struct WorldCoordinate(int room, int x, int y, int abstractNode);

public class Room(World world, bool water)
{
    public World world = world;
    public bool water = water;
    public readonly List<AbstractCreature> abstractCreatures = [];

    public AbstractCreature PlaceCreature(CreatureTemplate.Type type, WorldCoordinate pos)
    {
        var crit = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(type), pos);
        abstractCreatures.Add(crit);
        crit.Realize();
        crit.realizedCreature.room = this;
        crit.realizedCreature.InitiateGraphicsModule();
        return crit;
    }

    /// <summary>One frame: every creature, then its graphics.</summary>
    public void Update()
    {
        foreach (var crit in abstractCreatures)
        {
            crit.realizedCreature.Update(true);
            crit.realizedCreature.graphicsModule?.Update();
        }
    }
}

public class AbstractCreature
{
    public World world;
    public CreatureTemplate creatureTemplate;
    public WorldCoordinate pos;
    public AbstractCreatureAI abstractAI;
    public CreatureState state;
    public Creature realizedCreature = null!;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, WorldCoordinate pos)
    {
        this.world = world;
        this.creatureTemplate = creatureTemplate;
        this.pos = pos;
        abstractAI = new AbstractCreatureAI(this);
        state = new CreatureState(this);
    }

    public void Realize() => On.AbstractCreature.RealizeHooks.Chain<On.AbstractCreature.orig_Realize>(s => s.orig_Realize(), (h, o) => s => h(o, s))(this);

    void orig_Realize()
    {
        if (creatureTemplate.breedParameters is LizardBreedParams)
        {
            state = new LizardState(this);
            realizedCreature = new Lizard(this, world);
        }
        else realizedCreature = creatureTemplate.type == CreatureTemplate.Type.Slugcat ? new Player(this, world) : new Creature(this, world);
    }
}

public class AbstractCreatureAI(AbstractCreature parent)
{
    public ArtificialIntelligence? RealAI;
    public WorldCoordinate destination = parent.pos;

    public void SetDestination(WorldCoordinate destination) => this.destination = destination;
}

public class CreatureState(AbstractCreature creature)
{
    public AbstractCreature creature = creature;
    public float health = 1f;
}

public class LizardState(AbstractCreature creature) : CreatureState(creature);

public class PhysicalObject
{
    public Room room = null!;
    public GraphicsModule? graphicsModule;
    public BodyChunk firstChunk;

    public PhysicalObject() => firstChunk = new BodyChunk(this);

    public virtual void InitiateGraphicsModule() { }
    public virtual void Update(bool eu) { }
}

public class BodyChunk(PhysicalObject owner)
{
    public PhysicalObject owner = owner;
}

public class Creature(AbstractCreature abstractCreature, World world) : PhysicalObject
{
    public class Grasp(PhysicalObject grabbed, Grasp.Shareability shareability, bool pacifying)
    {
        public class Shareability(string value, bool register = false) : ExtEnum<Shareability>(value, register)
        {
            public static readonly Shareability CanNotShare = new(nameof(CanNotShare), true), NonExclusive = new(nameof(NonExclusive), true);
        }

        public PhysicalObject grabbed = grabbed;
        public Shareability shareability = shareability;
        public bool pacifying = pacifying;
    }

    public AbstractCreature abstractCreature = abstractCreature;
    public World world = world;
    public bool dead;
    public Grasp?[] grasps = new Grasp?[2];

    public CreatureTemplate Template => abstractCreature.creatureTemplate;

    public void Die() => dead = true;

    /// <summary>
    /// This stub drops chunkGrabbed, dominance and overrideEquallyDominant. The game's grasp
    /// records the chunk held and weighs dominance against other holders.
    /// </summary>
    public bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance,
        bool overrideEquallyDominant, bool pacifying) =>
        On.Creature.GrabHooks.Chain<On.Creature.orig_Grab>((s, o, g, c, sh, d, e, p) => s.orig_Grab(o, g, sh, p),
            (h, o) => (s, ob, g, c, sh, d, e, p) => h(o, s, ob, g, c, sh, d, e, p))(this, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying);

    bool orig_Grab(PhysicalObject obj, int graspUsed, Grasp.Shareability shareability, bool pacifying)
    {
        grasps[graspUsed] = new Grasp(obj, shareability, pacifying);
        return true;
    }
}

public class Player(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, world)
{
    public bool IsCreatureLegalToHoldWithoutStun(PhysicalObject grabCheck) =>
        On.Player.IsCreatureLegalToHoldWithoutStunHooks.Chain<On.Player.orig_IsCreatureLegalToHoldWithoutStun>(
            (s, g) => s.orig_IsCreatureLegalToHoldWithoutStun(g), (h, o) => (s, g) => h(o, s, g))(this, grabCheck);

    // Only what can't fight back is held without stunning it first.
    bool orig_IsCreatureLegalToHoldWithoutStun(PhysicalObject grabCheck) => grabCheck is not Creature creature || creature.dead;
}

public class Lizard : Creature
{
    public LizardBreedParams lizardParams = null!;
    public float lungs = 1f;
    public bool diving, swimming, surfaceSwimming;

    public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) =>
        On.Lizard.ctorHooks.Chain<On.Lizard.orig_ctor>((s, a, w) => s.orig_ctor(a, w), (h, o) => (s, a, w) => h(o, s, a, w))(this, abstractCreature, world);

    void orig_ctor(AbstractCreature abstractCreature, World world)
    {
        lizardParams = (LizardBreedParams)Template.breedParameters!;
        AI = new LizardAI(abstractCreature, world);
    }

    public LizardAI AI
    {
        get => (LizardAI)abstractCreature.abstractAI.RealAI!;
        set => abstractCreature.abstractAI.RealAI = value;
    }

    public LizardState LizardState => (LizardState)abstractCreature.state;

    public override void InitiateGraphicsModule() => graphicsModule ??= new LizardGraphics(this);

    public override void Update(bool eu) =>
        On.Lizard.UpdateHooks.Chain<On.Lizard.orig_Update>((s, e) => s.orig_Update(e), (h, o) => (s, e) => h(o, s, e))(this, eu);

    void orig_Update(bool eu)
    {
        AI.Update();
        if (!room.water) return;
        // This stub drains lungs on every frame the room has water, whether or not the lizard is
        // under it. The game drains them only while the lizard is submerged.
        lungs = Math.Max(0f, lungs - 0.01f);
        SwimBehavior();
    }

    public void Bite(BodyChunk chunk) =>
        On.Lizard.BiteHooks.Chain<On.Lizard.orig_Bite>((s, c) => s.orig_Bite(c), (h, o) => (s, c) => h(o, s, c))(this, chunk);

    void orig_Bite(BodyChunk chunk)
    {
        if (chunk.owner is not Creature prey) return;
        // This stub's bite only lowers health. The game's bite also grabs the bitten chunk.
        prey.abstractCreature.state.health -= lizardParams.biteDamage / prey.Template.baseDamageResistance;
        if (prey.abstractCreature.state.health <= 0f) prey.Die();
    }

    public void SwimBehavior() => (IL.Lizard.SwimBehaviorHook.Compiled ?? (s => s.orig_SwimBehavior()))(this);

    void orig_SwimBehavior()
    {
        bool dive = true;
        if (lungs < 0.5f) dive = false;
        diving = dive;
        // Red lizards keep out of the water, and the dead don't swim.
        if (Template.type == CreatureTemplate.Type.RedLizard || dead) return;
        swimming = true;
        // Blue lizards, and any lizard short of breath, paddle at the surface.
        if (LizardBreeds.Is((object)this as Creature, CreatureTemplate.Type.BlueLizard) || lungs < 0.1f) surfaceSwimming = true;
    }
}

public class LizardVoice(Lizard lizard)
{
    public Lizard lizard = lizard;

    public SoundID GetMyVoiceTrigger() =>
        On.LizardVoice.GetMyVoiceTriggerHooks.Chain<On.LizardVoice.orig_GetMyVoiceTrigger>(s => s.orig_GetMyVoiceTrigger(), (h, o) => s => h(o, s))(this);

    // A lizard calls with its own breed's first voice, if that sound loaded.
    SoundID orig_GetMyVoiceTrigger()
    {
        var id = new SoundID("Lizard_Voice_" + lizard.Template.name.Replace("Lizard", "") + "_A");
        return id.Index != -1 && lizard.abstractCreature.world.game.soundLoader.workingTriggers[id.Index] ? id : SoundID.None;
    }
}

public class LizardTongue;
