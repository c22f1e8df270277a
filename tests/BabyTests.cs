/*
 * Tests for the baby tunnel lizard, run through the Game helpers. They check that a baby follows
 * its mother unless it has a friend, that a player holds a baby in an unshared grasp without
 * pacifying it, that babies never want to bite each other, and that one lizard bite kills small
 * prey but not a scavenger.
 */
using Tunnel;
using Xunit;

namespace Tests;

public sealed partial class ModTests
{
    [Fact]
    public void BabyFollowsItsMotherUnlessItFollowsAFriend()
    {
        var room = Game.Room(false);
        // After one tick the baby's abstract destination should be the mother's position.
        var mother = room.PlaceCreature(TheFriend.CreatureTemplateType.MotherLizard!, new WorldCoordinate(0, 40, 8, -1));
        var baby = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        var friendly = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        // Giving this baby a slugcat as a friend should make it follow the friend, so its
        // destination stays default instead of becoming the mother's position.
        friendly.AI.friend = room.PlaceCreature(CreatureTemplate.Type.Slugcat, default).realizedCreature;
        Game.Run(room, 1);
        Assert.Equal(mother.pos, baby.abstractCreature.abstractAI.destination);
        Assert.Equal(LizardAI.Behavior.FollowFriend, friendly.AI.behavior);
        Assert.Equal(default, friendly.abstractCreature.abstractAI.destination);

        // A baby alone in another room has no mother to follow, so its destination should stay at
        // its own position.
        var alone = Game.Room(false).PlaceCreature(CreatureTemplateType.BabyTunnelLizard, new WorldCoordinate(0, 3, 4, -1));
        Game.Run(alone.realizedCreature.room, 1);
        Assert.Equal(alone.pos, alone.abstractAI.destination);
    }

    [Fact]
    public void PlayerHoldsABabyWithoutStunningItInAGraspOfItsOwn()
    {
        var room = Game.Room(false);
        var player = (Player)room.PlaceCreature(CreatureTemplate.Type.Slugcat, default).realizedCreature;
        var baby = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        var blue = Game.Place(room, CreatureTemplate.Type.BlueLizard);
        Assert.True(player.IsCreatureLegalToHoldWithoutStun(baby));
        Assert.False(player.IsCreatureLegalToHoldWithoutStun(blue));

        // The grab asks for a NonExclusive, pacifying grasp, yet the baby's grasp is expected to
        // be CanNotShare and not pacifying.
        Assert.True(player.Grab(baby, 0, 0, Creature.Grasp.Shareability.NonExclusive, 1f, false, true));
        Assert.Equal((Creature.Grasp.Shareability.CanNotShare, false), (player.grasps[0]!.shareability, player.grasps[0]!.pacifying));
        // A player holding the blue lizard and the blue lizard holding the baby should both keep
        // the requested grasp settings, so the override applies only to a player holding a baby.
        player.Grab(blue, 1, 0, Creature.Grasp.Shareability.NonExclusive, 1f, false, true);
        blue.Grab(baby, 0, 0, Creature.Grasp.Shareability.NonExclusive, 1f, false, true);
        foreach (var grasp in new[] { player.grasps[1]!, blue.grasps[0]! })
            Assert.Equal((Creature.Grasp.Shareability.NonExclusive, true), (grasp.shareability, grasp.pacifying));
    }

    [Fact]
    public void BabiesNeverBiteEachOther()
    {
        var room = Game.Room(false);
        var baby = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        room.PlaceCreature(CreatureTemplate.Type.Hazer, default);
        var blue = Game.Place(room, CreatureTemplate.Type.BlueLizard);
        Game.Run(room, 1);
        // Takes the first tracked creature of the given type and asks the lizard's AI whether it
        // wants to bite it; First throws if the tracker holds no creature of that type after the
        // run.
        bool Wants(Lizard lizard, CreatureTemplate.Type type) => Enumerable.Range(0, lizard.AI.tracker.CreaturesCount)
            .Select(lizard.AI.tracker.GetRep).Where(r => r.representedCreature.creatureTemplate.type == type)
            .Select(lizard.AI.DoIWantToBiteThisCreature).First();
        Assert.False(Wants(baby, CreatureTemplateType.BabyTunnelLizard));
        Assert.True(Wants(baby, CreatureTemplate.Type.Hazer));
        Assert.True(Wants(blue, CreatureTemplateType.BabyTunnelLizard));
    }

    [Fact]
    public void SmallPreyDiesAtOnceWhenALizardBitesIt()
    {
        var room = Game.Room(false);
        var blue = Game.Place(room, CreatureTemplate.Type.BlueLizard);
        // All four are bitten once: the hazer, grub and fly are expected to die, while the
        // scavenger lives with its health below 1.
        var bitten = new[] { CreatureTemplate.Type.Hazer, CreatureTemplate.Type.VultureGrub, CreatureTemplate.Type.Fly, CreatureTemplate.Type.Scavenger }
            .Select(type => room.PlaceCreature(type, default).realizedCreature).ToArray();
        foreach (var prey in bitten) blue.Bite(prey.firstChunk);
        Assert.Equal([true, true, true, false], bitten.Select(c => c.dead));
        Assert.True(bitten[3].abstractCreature.state.health < 1f);
    }
}
