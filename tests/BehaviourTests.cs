/*
 * Checks that the three tunnel lizard kinds take their calls, overseer interest, water habits,
 * looks and healing from other breeds, each compared against a plain game lizard placed in the
 * same room. Each test builds a room with only chosen voice sounds loaded, places creatures
 * through the shared Game helpers, runs a few frames and then reads fields off the lizards and
 * their graphics.
 */
using Tunnel;
using Xunit;

namespace Tests;

public sealed partial class ModTests
{
    static readonly OverseerAbstractAI overseer = new();

    /// <summary>
    /// Builds the five voice names for a breed, suffixes A to E; slicing the result picks which of
    /// them a room loads, e.g. Voices("Red")[..3] gives the Red A, B and C names.
    /// </summary>
    static string[] Voices(string breed) => new[] { "A", "B", "C", "D", "E" }.Select(l => $"Lizard_Voice_{breed}_{l}").ToArray();

    /// <summary>
    /// A fresh LizardVoice is built for each call, so this reads the trigger that voice picks from
    /// whatever sounds the room loaded.
    /// </summary>
    static SoundID Voice(Lizard lizard) => new LizardVoice(lizard).GetMyVoiceTrigger();

    [Fact]
    public void TunnelLizardCallsLikeARedLizardStaysOutOfTheWaterAndNeverTires()
    {
        // Only three red voices and one blue one are loaded, so the tunnel lizard can only match a
        // red name and the blue lizard can only get Blue_A.
        var room = Game.Room(true, [.. Voices("Red")[..3], "Lizard_Voice_Blue_A"]);
        var tunnel = Game.Place(room, CreatureTemplateType.TunnelLizard);
        var blue = Game.Place(room, CreatureTemplate.Type.BlueLizard);
        Assert.Contains(Voice(tunnel).value, Voices("Red")[..3]);
        Assert.Equal("Lizard_Voice_Blue_A", Voice(blue).value);
        // Silent when no red voice loaded, even where the game would pick one of its own.
        Assert.Equal(SoundID.None, Voice(Game.Place(Game.Room(true, "Lizard_Voice_Tunnel_A"), CreatureTemplateType.TunnelLizard)));

        // The expected value comes from a real red lizard placed in the same room, not a fixed
        // number.
        Assert.Equal(overseer.HowInterestingIsCreature(room.PlaceCreature(CreatureTemplate.Type.RedLizard, default)), overseer.HowInterestingIsCreature(tunnel.abstractCreature));
        Assert.Equal(0.5f, overseer.HowInterestingIsCreature(blue.abstractCreature));

        Game.Run(room, 10);
        // Ten frames in a water room leave the tunnel lizard dry with full lungs and excitement
        // still 1, while the blue lizard swims, dives and loses breath.
        Assert.Equal((false, false, 1f, 1f), (tunnel.swimming, tunnel.diving, tunnel.lungs, tunnel.AI.excitement));
        Assert.Equal((true, true), (blue.swimming, blue.diving));
        Assert.True(blue.lungs < 1f && blue.AI.excitement < 0.5f);
    }

    [Fact]
    public void TunnelLizardLooksRerollOnceAndWearALongFrillWithoutMMF()
    {
        var room = Game.Room(false);
        var graphics = (LizardGraphics)Game.Place(room, CreatureTemplateType.TunnelLizard).graphicsModule!;
        Assert.Equal((1, true, false), (graphics.cosmetics.rerolls, graphics.quickRerolling, graphics.spriteMaskActive));
        // The shared TunnelHooks.cosmetics list must hold exactly one cosmetic, a LongFrill.
        var frill = Assert.IsType<LongFrill>(Assert.Single(TunnelHooks.cosmetics!));
        // Ten extra sprites is the frill's 8 plus the 2 still counted under MMF with no cosmetics.
        Assert.Equal((8, 10), (frill.numberOfSprites, TunnelHooks.extraSprites));

        var blue = (LizardGraphics)Game.Place(room, CreatureTemplate.Type.BlueLizard).graphicsModule!;
        Assert.Equal((0, true), (blue.cosmetics.rerolls, blue.spriteMaskActive));
        Game.Run(room, 3);
        // It takes the red lizard's branch, the salamander's and the blue lizard's guarded one.
        Assert.Equal([3, 0, 0, 0, 3, 0, 3, 0], graphics.branches);
        Assert.Equal((0, 3), (blue.branches[0], blue.branches[1]));

        // MMF is global, so the finally resets it for the later tests that share this state.
        ModManager.MMF = true;
        try
        {
            Game.Place(room, CreatureTemplateType.TunnelLizard);
            Assert.Empty(TunnelHooks.cosmetics!);
            Assert.Equal(2, TunnelHooks.extraSprites);
        }
        finally
        {
            ModManager.MMF = false;
        }
    }

    [Fact]
    public void MaleTunnelLizardCallsLikeAnEelStaysOutOfTheWaterAndLogsItsTail()
    {
        var room = Game.Room(true, Voices("Eel")[3..]);
        Lizard male = null!;
        // The lizard is placed inside the logging action so its debug line is captured; the
        // assignment carries it out of the lambda.
        Assert.Contains("[Debug  :Tunnel Lizards] Count 25", Game.Logged(() => male = Game.Place(room, CreatureTemplateType.MaleTunnelLizard)));
        Assert.Contains(Voice(male).value, Voices("Eel")[3..]);
        Assert.Equal(0.9f, overseer.HowInterestingIsCreature(male.abstractCreature));

        Game.Run(room, 10);
        Assert.Equal((false, false, 1f), (male.swimming, male.diving, male.lungs));
        var graphics = (LizardGraphics)male.graphicsModule!;
        // The red lizard's and salamander's looks, the blue lizard's guarded one, and the salamander's tail.
        Assert.Equal([10, 0, 0, 0, 10, 0, 0, 0], graphics.branches);
    }

    [Fact]
    public void BabyTunnelLizardCallsSwimsAndLooksLikeABlueLizard()
    {
        // Loading only Blue_B makes the baby's pick certain.
        var room = Game.Room(true, Voices("Blue")[1..2]);
        var baby = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
        var salamander = Game.Place(room, CreatureTemplate.Type.Salamander);
        Assert.Equal("Lizard_Voice_Blue_B", Voice(baby).value);
        Assert.Equal(0.5f, overseer.HowInterestingIsCreature(baby.abstractCreature));
        Assert.Equal(0.2f, overseer.HowInterestingIsCreature(salamander.abstractCreature));

        Game.Run(room, 10);
        Assert.Equal((true, true, false, 1f), (baby.swimming, baby.surfaceSwimming, baby.diving, baby.lungs));
        Assert.Equal((true, false, true), (salamander.swimming, salamander.surfaceSwimming, salamander.diving));
        var graphics = (LizardGraphics)baby.graphicsModule!;
        Assert.Equal((100, 0f), (graphics.tintCounter, graphics.shine));
        // The blue lizard's two looks and its tail.
        Assert.Equal([0, 10, 10, 10, 0, 0, 10, 10], graphics.branches);
        // A plain salamander draws none of those looks, and a shine.
        var plain = (LizardGraphics)salamander.graphicsModule!;
        // Eight zero counters: the plain salamander takes none of the counted branches.
        Assert.Equal(new int[8], plain.branches);
        Assert.Equal(0.5f, plain.shine);
    }

    [Fact]
    public void BabyTunnelLizardHealsWhileAliveUpToFull()
    {
        var room = Game.Room(false);
        // Four babies: partly hurt, one short of full by less than a frame's healing, at zero
        // health, and one hurt but then killed.
        var babies = new[] { 0.5f, 0.9995f, 0f, 0.5f }.Select(health =>
        {
            var baby = Game.Place(room, CreatureTemplateType.BabyTunnelLizard);
            baby.LizardState.health = health;
            return baby;
        }).ToArray();
        babies[3].Die();
        var blue = Game.Place(room, CreatureTemplate.Type.BlueLizard);
        blue.LizardState.health = 0.5f;
        Game.Run(room, 1);
        // After one frame 0.5 becomes 0.501 and 0.9995 stops at 1, while zero health, the dead
        // baby and the blue lizard stay where they were; rounding to four places hides float
        // error.
        Assert.Equal([0.501f, 1f, 0f, 0.5f, 0.5f], babies.Append(blue).Select(l => MathF.Round(l.LizardState.health, 4)));
    }
}
