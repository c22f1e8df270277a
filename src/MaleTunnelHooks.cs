/*
 * Installs MonoMod hooks that make the male tunnel lizard work as its own breed. It builds the
 * breed's template from a red lizard's, gives it its own voice sounds, and keeps it breathing. IL
 * hooks find vanilla type checks and add a branch for this breed, so it takes the branch that a
 * matched vanilla breed takes. Every added branch tests IsMaleTunnelLizard, so other lizards run
 * unchanged. When an IL pattern is not found, the method is left as it was and an error is logged.
 */
using LizardCosmetics;
using Mono.Cecil.Cil;
using MoreSlugcats;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Tunnel;

internal static partial class MaleTunnelHooks
{
    /// <summary>
    /// Reflection handles for two LizardTongue instance fields, looked up once when the class
    /// initialises; Dispose clears them, which is why they are marked AllowNull.
    /// </summary>
    [AllowNull] private static FieldInfo s_totR = typeof(LizardTongue).GetField("totR", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
    [AllowNull] private static FieldInfo s_elasticRange = typeof(LizardTongue).GetField("elasticRange", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
    /// <summary>
    /// Replaced with a new empty list by the Lizard constructor hook each time any lizard is built,
    /// not only this breed.
    /// </summary>
    public static List<Template> cosmetics;
    public static int extraSprites;
    /// <summary>
    /// Subscribes every hook with +=, so each call adds another copy of them;
    /// MaleTunnelLizardCritob's constructor is the caller shown.
    /// </summary>
    internal static void Apply()
    {
        IL.OverseerAbstractAI.HowInterestingIsCreature += il =>
        {
            var c = new ILCursor(il);
            ILLabel label = null!;

            // The default MoveType.Before leaves the cursor in front of the ldarg.1 of the red
            // lizard type test, so the new test runs first and jumps to the red lizard's branch
            // target.
            if (c.TryGotoNext(
                x => x.MatchLdarg(1),
                x => x.MatchLdfld<AbstractCreature>(nameof(AbstractCreature.creatureTemplate)),
                x => x.MatchLdfld<CreatureTemplate>(nameof(CreatureTemplate.type)),
                x => x.MatchLdsfld<CreatureTemplate.Type>(nameof(CreatureTemplate.Type.RedLizard)),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
                ) && label is not null)
            {
                // Pushes the creature argument again, since the matched sequence consumes its own
                // copy after this point.
                c.Emit(OpCodes.Ldarg_1);
                c.EmitDelegate<Func<AbstractCreature, bool>>(testCrit =>
                {
                    return testCrit.creatureTemplate.type == CreatureTemplateType.MaleTunnelLizard;
                });
                c.Emit(OpCodes.Brtrue, label);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook OverseerAbstractAI.HowInterestingIsCreature!");
        };
        On.LizardLimb.ctor += (orig, self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair) =>
        {
            orig.Invoke(self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair);
        };

        On.LizardVoice.GetMyVoiceTrigger += (orig, self) =>
        {
            var result = orig.Invoke(self);
            // Only this breed is changed; for other lizards the vanilla trigger passes through.
            if (self.lizard is Lizard { Template.type: var type } liz && type == CreatureTemplateType.MaleTunnelLizard)
            {
                var letters = new[] { "A", "B", "C", "D", "E" };
                List<SoundID> validTriggers = [];
                for (int i = 0; i < letters.Length; i++)
                {
                    var id = SoundID.None;
                    var soundName = $"Lizard_Voice_Eel_{letters[i]}";
                    // Checking the registered names first means a SoundID is only created for
                    // names that already exist; anything else stays None.
                    if (ExtEnum<SoundID>.values.entries.Contains(soundName))
                    {
                        id = new SoundID(soundName, false);
                    }
                    // Index -1 or a trigger not flagged in soundLoader.workingTriggers is skipped,
                    // so only playable sounds are candidates.
                    if (id != SoundID.None && id.Index != -1
                        && liz.abstractCreature.world.game.soundLoader.workingTriggers[id.Index])
                    {
                        validTriggers.Add(id);
                    }
                }
                // With no usable sound the lizard stays silent. Otherwise Random.Range's integer
                // upper bound is exclusive, so with 3 valid triggers it picks index 0, 1 or 2.
                if (validTriggers.Count == 0) result = SoundID.None;
                else result = validTriggers[UnityEngine.Random.Range(0, validTriggers.Count)];
            }
            return result;
        };

        On.LizardBreeds.BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate += (orig, type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate) =>
        {
            if (type == CreatureTemplateType.MaleTunnelLizard)
            {
                // The red lizard template is the base, so every value not overwritten below is the
                // red lizard's.
                var critTemplate = orig(CreatureTemplate.Type.RedLizard, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
                var b = (LizardBreedParams)critTemplate.breedParameters;
                critTemplate.name = "MaleTunnelLizard";
                b.baseSpeed = 1.5f;

                // Pathing is not pre-baked for this type; the red lizard template is named as its
                // pre-baked pathing ancestor instead.
                critTemplate.doPreBakedPathing = false;
                critTemplate.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.RedLizard);

                b.terrainSpeeds[1] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                b.terrainSpeeds[2] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                b.terrainSpeeds[3] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                b.terrainSpeeds[4] = new LizardBreedParams.SpeedMultiplier(0.1f, 1f, 1f, 1f);
                b.terrainSpeeds[5] = new LizardBreedParams.SpeedMultiplier(0.1f, 1f, 1f, 1f);

                b.standardColor = new Color(0.65f, 0.14f, 0.21f);

                b.biteDelay = 150;

                // Set after the orig call because orig was given RedLizard; without this the
                // template would report itself as a red lizard.
                critTemplate.type = type;
                critTemplate.BlizzardWanderer = true;
                critTemplate.BlizzardAdapted = true;

                b.biteInFront = 20f;
                b.biteRadBonus = 20f;
                b.biteHomingSpeed = 3f;
                b.biteChance = 0.5f;
                // 30 × 8 gives an attempt radius of 240.
                b.attemptBiteRadius = 30f * 8f;
                b.getFreeBiteChance = 1f;
                b.biteDamage = 50f; 
                b.biteDamageChance = 1;
                b.toughness = 12f;
                b.stunToughness = 12f;
                b.regainFootingCounter = 1;
                b.bodyMass = 3f;
                b.bodySizeFac = 1.5f;
                b.floorLeverage = 16f;
                b.maxMusclePower = 30f;
                b.wiggleSpeed = 0.8f;
                b.wiggleDelay = 20;

                b.bodyStiffnes = 0.1f;

                b.swimSpeed = 5.6f;
                b.idleCounterSubtractWhenCloseToIdlePos = 10;
                b.danger = 0.75f;
                b.aggressionCurveExponent = 0.95f;
                b.headShieldAngle = 360f;

                b.canExitLounge = false;
                b.canExitLoungeWarmUp = false;
                b.findLoungeDirection = 0.5f;
                b.loungeDistance = 100f;
                b.preLoungeCrouch = 40;
                b.preLoungeCrouchMovement = -0.55f;
                b.loungeSpeed = 3f;
                b.loungeMaximumFrames = 45;
                b.loungePropulsionFrames = 35;
                b.loungeJumpyness = 0.8f;
                b.loungeDelay = 120;
                b.riskOfDoubleLoungeDelay = 1f;
                b.postLoungeStun = 60;
                critTemplate.shortcutSegments = 4;
                b.loungeTendensy = 0.75f;

                critTemplate.visualRadius = 2500f;
                critTemplate.waterVision = 0.7f;
                critTemplate.throughSurfaceVision = 1.5f;
                // Lerp(1, -1, t) = 1 − 2t, so this gives about 0.111 and the next line about
                // −0.556.
                b.perfectVisionAngle = Mathf.Lerp(1, -1, 0.44444445f);
                b.periferalVisionAngle = Mathf.Lerp(1, -1, 0.7777778f);

                b.biteDominance = 0.5f;
                b.limbSize = 1.5f;
                b.stepLength = 0.75f;
                b.liftFeet = 0.3f;
                b.feetDown = 0.5f;
                b.noGripSpeed = 1f;
                b.limbSpeed = 2f;
                b.limbQuickness = 1f;
                b.limbGripDelay = 1;
                b.smoothenLegMovement = true;
                b.legPairDisplacement = 0.5f;
                // Only the breed parameters' template field is set to Salamander here;
                // critTemplate.type stays the new type.
                b.template = CreatureTemplate.Type.Salamander;
                b.walkBob = 6f;
                b.tailSegments = 25;
                b.tailStiffness = 500f;
                b.tailStiffnessDecline = 0.55f;
                b.tailLengthFactor = 1.5f;
                b.tailColorationStart = 0.5f;
                b.tailColorationExponent = 0.3f;
                b.headSize = 1.75f;
                b.neckStiffness = 0f;
                b.jawOpenAngle = 90f;
                b.jawOpenLowerJawFac = 0.7666667f;
                b.jawOpenMoveJawsApart = 25f;
                b.headGraphics = [2, 2, 2, 2, 2];
                b.framesBetweenLookFocusChange = 20;
                b.tamingDifficulty = 1.5f;
                b.tongue = false;

                critTemplate.movementBasedVision = 0.3f;
                critTemplate.waterPathingResistance = 0.25f;
                // Copied from danger (0.75) so the two values stay equal if danger is edited
                // above.
                critTemplate.dangerousToPlayer = b.danger;
                critTemplate.requireAImap = true;

                critTemplate.baseDamageResistance = 5f;
                critTemplate.meatPoints = 12;

                critTemplate.canSwim = true;

                critTemplate.jumpAction = "Lunge";

                return critTemplate;
            }
            return orig(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
        };


        #region Colouring

        On.LizardGraphics.ctor += (orig, self, liz) =>
        {
            orig(self, liz);
        };
        On.Lizard.ctor += Lizard_ctor;
        // Matches the first sequence of ldarg.0, any four instructions, a call and brtrue. A test
        // for this breed is inserted in front of it and jumps to the same target, so this lizard's
        // tail takes that path. A null lizard counts as false.
        IL.LizardGraphics.UpdateTailSegment += il =>
        {
            var c = new ILCursor(il);
            ILLabel label = null!;
            if (c.TryGotoNext(
                x => x.MatchLdarg(0),
                null, null, null, null,
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
                ) && label != null)
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<LizardGraphics, bool>>(self => self.lizard?.IsMaleTunnelLizard() ?? false);
                c.Emit(OpCodes.Brtrue, label);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook LizardGraphics.UpdateTailSegment!");

        };

        On.LizardGraphics.ctor += (orig, self, liz) =>
        {
            orig(self, liz);
            if (liz.IsMaleTunnelLizard())
            {
                TunnelPlugin.logger.LogDebug($"Count {liz.lizardParams.tailSegments}");
            }
        };
        IL.LizardGraphics.Update += il =>
        {
            var c = new ILCursor(il);
            // Applies the same insertion to the first two matching sequences in Update.
            for (int i = 1; i <= 2; i++)
            {
                ILLabel label = null!;
                if (c.TryGotoNext(
                    x => x.MatchLdarg(0),
                    null, null, null, null,
                    x => x.MatchCall(out _),
                    x => x.MatchBrtrue(out label)
                ) && label is not null)
                {
                    c.Emit(OpCodes.Ldarg_0);
                    c.EmitDelegate<Func<LizardGraphics, bool>>(self => self.lizard?.IsMaleTunnelLizard() == true);
                    c.Emit(OpCodes.Brtrue, label);
                    // The cursor sits after the three new instructions, in front of the matched
                    // seven; skipping 7 moves past them so the next search cannot find the same
                    // sequence.
                    c.Index += 7;
                }
                else
                {
                    TunnelPlugin.logger.LogError($"Couldn't ILHook LizardGraphics.Update! (part {i})");
                }
            }

            {
                // Part 3 targets a check that ends in brfalse, and the label marks the code that
                // runs when that check passes.
                var skip = il.DefineLabel();
                if (c.TryGotoNext(MoveType.After,
                        x => x.MatchLdarg(0),
                        null, null, null, null,
                        x => x.MatchCall(out _),
                        x => x.MatchBrfalse(out _)
                    ) && skip is not null)
                {
                    // MoveType.After leaves the cursor just past the brfalse, so the label points
                    // at the guarded block's first instruction.
                    skip.Target = c.Next;
                    // Stepping back 6 of the 7 matched instructions puts the cursor just after the
                    // original ldarg.0. The delegate then uses that loaded `this`. For this breed
                    // it jumps straight into the guarded block. Otherwise it pushes `this` again
                    // so the original check runs as before.
                    c.Index -= 6;
                    c.EmitDelegate<Func<LizardGraphics, bool>>(self => self.lizard?.IsMaleTunnelLizard() == true);
                    c.Emit(OpCodes.Brtrue, skip);
                    c.Emit(OpCodes.Ldarg_0);
                }
                else TunnelPlugin.logger.LogError("Couldn't ILHook LizardGraphics.Update! (part 3)");
            }
        };
        #endregion

        IL.Lizard.SwimBehavior += il =>
        {
            var c = new ILCursor(il);
            var loc = -1;
            // Finds the first place a local is set to true (ldc.i4.1; stloc) and rewrites it right
            // after. For this breed the local becomes false, and other lizards keep its value.
            if (c.TryGotoNext(MoveType.After,
                    x => x.MatchLdcI4(1),
                    x => x.MatchStloc(out loc)
                )
                && loc != -1)
            {
                var flagVar = il.Body.Variables[loc];
                c.Emit(OpCodes.Ldarg_0);
                c.Emit(OpCodes.Ldloc, flagVar);
                c.EmitDelegate<Func<Lizard, bool, bool>>((self, flag) => !self.IsMaleTunnelLizard() && flag);
                c.Emit(OpCodes.Stloc, flagVar);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 1)");

            ILLabel label = null!;
            // Searches on from the part 1 position and branches this breed to the matched brtrue
            // target before the original test runs.
            if (c.TryGotoNext(MoveType.Before,
                x => x.MatchLdarg(0),
                null, null, null,
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
                ) && label != null)
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<Lizard, bool>>(self => self.IsMaleTunnelLizard());
                c.Emit(OpCodes.Brtrue, label);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 2)");
        };
        // unlimited air time!!
        On.Lizard.Update += (orig, self, eu) =>
        {
            // Set after orig runs, so whatever the vanilla update drained is refilled to full each
            // tick.
            orig(self, eu);
            if (self.IsMaleTunnelLizard())
            {
                self.lungs = 1f;
            }
        };
    }

    /// <summary>
    /// Starts every lizard with an empty cosmetics list, as its twin in TunnelHooks does.
    /// </summary>
    private static void Lizard_ctor(On.Lizard.orig_ctor orig, Lizard self, AbstractCreature abstractCreature, World world)
    {
        orig(self, abstractCreature, world);
        cosmetics = [];
    }

    /// <summary>
    /// Compares the realized template's type, so it relies on the breed hook having stamped
    /// MaleTunnelLizard onto the template.
    /// </summary>
    public static bool IsMaleTunnelLizard(this Lizard self) => self.Template.type == CreatureTemplateType.MaleTunnelLizard;

    internal static void Dispose()
    {
        s_elasticRange = null;
        s_totR = null;
    }
}
