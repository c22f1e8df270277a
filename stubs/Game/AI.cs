// Stand-in for the game: creature AI, its tracker of the creatures in the room, and overseers' interest.
using System.Collections.Generic;

public class ArtificialIntelligence
{
    public AbstractCreature creature;
    public Tracker tracker;

    public ArtificialIntelligence(AbstractCreature creature, World world)
    {
        this.creature = creature;
        tracker = new Tracker(this);
    }

    public virtual void Update() => tracker.Update();
}

public class Tracker(ArtificialIntelligence AI)
{
    public class CreatureRepresentation(AbstractCreature representedCreature)
    {
        public AbstractCreature representedCreature = representedCreature;
    }

    readonly List<CreatureRepresentation> creatures = [];

    public int CreaturesCount => creatures.Count;

    public CreatureRepresentation GetRep(int index) => creatures[index];

    /// <summary>Tracks every other creature in the room.</summary>
    public void Update()
    {
        // Unlike the game, whose tracker learns of creatures as its AI perceives them, this stub
        // lists every other creature in the room anew on each update.
        creatures.Clear();
        foreach (var other in AI.creature.realizedCreature.room.abstractCreatures)
            if (other != AI.creature) creatures.Add(new CreatureRepresentation(other));
    }
}

public class LizardAI : ArtificialIntelligence
{
    public class Behavior(string value, bool register = false) : ExtEnum<Behavior>(value, register)
    {
        public static readonly Behavior Idle = new(nameof(Idle), true), FollowFriend = new(nameof(FollowFriend), true);
    }

    public Behavior behavior = Behavior.Idle;
    public float excitement = 0.5f;
    public Creature? friend;

    public LizardAI(AbstractCreature crit, World world) : base(crit, world) { }

    public override void Update()
    {
        base.Update();
        behavior = friend != null ? Behavior.FollowFriend : Behavior.Idle;
        excitement *= 0.9f;
    }

    public bool DoIWantToBiteThisCreature(Tracker.CreatureRepresentation otherCrit) =>
        On.LizardAI.DoIWantToBiteThisCreatureHooks.Chain<On.LizardAI.orig_DoIWantToBiteThisCreature>(
            (s, o) => s.orig_DoIWantToBiteThisCreature(o), (h, o) => (s, c) => h(o, s, c))(this, otherCrit);

    // A lizard bites anything alive.
    bool orig_DoIWantToBiteThisCreature(Tracker.CreatureRepresentation otherCrit) => otherCrit.representedCreature.realizedCreature is { dead: false };
}

public class OverseerAbstractAI
{
    public float HowInterestingIsCreature(AbstractCreature testCrit) =>
        (IL.OverseerAbstractAI.HowInterestingIsCreatureHook.Compiled ?? ((s, c) => s.orig_HowInterestingIsCreature(c)))(this, testCrit);

    // Overseers watch the most dangerous creatures closest, then the big and fast ones.
    float orig_HowInterestingIsCreature(AbstractCreature testCrit)
    {
        // This stub gives fixed values for a handful of types. The game's rule weighs many more
        // creatures and conditions.
        if (testCrit.creatureTemplate.type == CreatureTemplate.Type.RedLizard || testCrit.creatureTemplate.type == CreatureTemplate.Type.KingVulture)
            return 0.9f;
        var interest = 0.2f;
        if (testCrit.creatureTemplate.type == CreatureTemplate.Type.BlueLizard || testCrit.creatureTemplate.type == CreatureTemplate.Type.Vulture)
            interest = 0.5f;
        return interest;
    }
}
