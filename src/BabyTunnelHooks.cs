/*
 * Defines a baby tunnel lizard breed and makes game code treat it as a distinct creature. Apply
 * installs On hooks, which wrap original methods, and IL hooks, which insert a test for this breed
 * beside existing blue lizard or lizard-type branches so the breed jumps to the same targets. The
 * breed template comes from running the original Salamander build and then overriding its fields.
 * The Lizard constructor hook swaps in the custom AI. The update, bite, voice, grab and swim hooks
 * change behaviour only when IsBabyTunnelLizard or a template type comparison matches, except the
 * bite hook, which covers every lizard.
 */
using System.Collections.Generic;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using RWCustom;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Tunnel;

internal static class BabyTunnelHooks
{
    public static List<LizardCosmetics.Template> cosmetics;
    public static int extraSprites = 0;

    /// <summary>
    /// Each += adds another handler, so calling this twice would run every hook twice.
    /// </summary>
    internal static void Apply()
    {
        IL.OverseerAbstractAI.HowInterestingIsCreature += (il) =>
        {
            // TryGotoNext leaves the cursor just before the matched ldarg.1, so instructions
            // emitted there run ahead of the original blue lizard comparison.
            ILCursor c = new(il);

            ILLabel label = null;
            if (c.TryGotoNext(
                x => x.MatchLdarg(1),
                x => x.MatchLdfld<AbstractCreature>("creatureTemplate"),
                x => x.MatchLdfld<CreatureTemplate>("type"),
                x => x.MatchLdsfld<CreatureTemplate.Type>("BlueLizard"),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
                ) && label != null)
            {
                // Pushes the creature argument and tests it for this breed. On true it branches to
                // the blue lizard check's own label; on false the original check runs unchanged.
                c.Emit(OpCodes.Ldarg_1);
                c.EmitDelegate((AbstractCreature testCrit) =>
                {
                    return testCrit.creatureTemplate.type == CreatureTemplateType.BabyTunnelLizard;
                });
                c.Emit(OpCodes.Brtrue, label);
            }
            else
            {
                // When the pattern is not found, the method stays unpatched and only this error is
                // logged.
                TunnelPlugin.logger.LogError("Couldn't ILHook OverseerAbstractAI.HowInterestingIsCreature!");
            }
        };
        On.LizardLimb.ctor += (orig, self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair) =>
        {
            orig(self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair);
            if (owner is LizardGraphics g && g.lizard?.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {

            }
        };
        // Regenerates health by 0.001 per update, capped at 1, only while the lizard is alive and
        // above 0 health; for example, from 0.4 it takes 600 updates to reach 1.
        On.Lizard.Update += (orig, self, eu) =>
        {
            orig(self, eu);
            if (!self.dead && self.LizardState.health > 0f && self.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {
                self.LizardState.health = Mathf.Min(1f, self.LizardState.health + 0.001f);

            }
        };
        On.Lizard.Bite += (orig, self, chunk) =>
        {
            orig(self, chunk);
            // Runs after the original bite for every lizard breed, not only this one, so Hazer,
            // VultureGrub and Fly targets die outright whatever damage the bite dealt.
            if (chunk.owner is Creature c && (c.Template.type == CreatureTemplate.Type.Hazer || c.Template.type == CreatureTemplate.Type.VultureGrub || c.Template.type == CreatureTemplate.Type.Fly))
            {
                c.Die();
            }
        };
        // For this breed, replaces the chosen voice with a random pick among blue lizard voices A
        // to E that are registered and flagged working; other lizards keep the original result.
        On.LizardVoice.GetMyVoiceTrigger += (orig, self) =>
        {
            SoundID result = orig(self);
            Lizard lizard = self.lizard;
            if (lizard != null && lizard.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {
                string[] letters = new string[]
                {
                "A",
                "B",
                "C",
                "D",
                "E"
                };
                List<SoundID> blueLizardSounds = new();
                for (int i = 0; i < letters.Length; i++)
                {
                    SoundID soundID = SoundID.None;
                    string soundName = "Lizard_Voice_Blue_" + letters[i];
                    // Only names already present in the SoundID entries become a SoundID, so a
                    // missing variant stays None and is skipped.
                    if (ExtEnum<SoundID>.values.entries.Contains(soundName))
                    {
                        soundID = new(soundName);
                    }
                    // The short-circuit order rejects None and index -1 before workingTriggers is
                    // indexed, so that lookup never sees -1.
                    if (soundID != SoundID.None && soundID.Index != -1 && lizard.abstractCreature.world.game.soundLoader.workingTriggers[soundID.Index])
                    {
                        blueLizardSounds.Add(soundID);
                    }
                }
                // With no usable variant the lizard stays silent. Random.Range with int bounds
                // excludes the maximum, so with all five variants it picks indices 0 to 4.
                if (blueLizardSounds.Count == 0)
                {
                    result = SoundID.None;
                }
                else
                {
                    result = blueLizardSounds[UnityEngine.Random.Range(0, blueLizardSounds.Count)];
                }
            }
            return result;
        };
        // For this type, builds the template from the original Salamander path and overrides its
        // fields; every other type goes straight to the original.
        On.LizardBreeds.BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate += (orig, type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate) =>
        {
            if (type == CreatureTemplateType.BabyTunnelLizard)
            {
                // Passing Salamander makes the original build a Salamander template, whose type is
                // switched back to this breed further down.
                CreatureTemplate creatureTemplate = orig(CreatureTemplate.Type.Salamander, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
                LizardBreedParams lizardBreedParams = creatureTemplate.breedParameters as LizardBreedParams;
                creatureTemplate.name = "BabyTunnelLizard";
                lizardBreedParams.baseSpeed = 1.5f;
                creatureTemplate.doPreBakedPathing = false;
                // Instead of baking paths for this type, the Salamander template is named as the
                // pathing ancestor.
                creatureTemplate.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Salamander);
                // Only terrainSpeeds entries 1 to 5 are replaced; entry 0 keeps the Salamander
                // value, and entries 4 and 5 use 0.1 as their first factor.
                lizardBreedParams.terrainSpeeds[1] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[2] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[3] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[4] = new LizardBreedParams.SpeedMultiplier(0.1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[5] = new LizardBreedParams.SpeedMultiplier(0.1f, 1f, 1f, 1f);

                lizardBreedParams.standardColor = new Color(0.1f, 0.1f, 0.1f);
                lizardBreedParams.biteDelay = 100;

                // Restores this breed's type after the Salamander build; otherwise the template
                // keeps the type that build gave it.
                creatureTemplate.type = type;
                creatureTemplate.BlizzardWanderer = true;
                creatureTemplate.BlizzardAdapted = true;
                lizardBreedParams.biteInFront = 5f;
                lizardBreedParams.biteRadBonus = 5f;
                lizardBreedParams.biteHomingSpeed = 0.5f;
                lizardBreedParams.biteChance = 0.5f;
                lizardBreedParams.attemptBiteRadius = 60f;
                lizardBreedParams.getFreeBiteChance = 1f;
                lizardBreedParams.biteDamage = 1.5f;
                lizardBreedParams.biteDamageChance = 100f;
                lizardBreedParams.toughness = 7f;
                lizardBreedParams.stunToughness = 8f;
                lizardBreedParams.regainFootingCounter = 16;
                lizardBreedParams.bodyMass = 2f;
                lizardBreedParams.bodySizeFac = 0.9f;
                lizardBreedParams.floorLeverage = 3f;
                lizardBreedParams.maxMusclePower = 10f;
                lizardBreedParams.wiggleSpeed = 0.8f;
                lizardBreedParams.wiggleDelay = 20;
                lizardBreedParams.bodyStiffnes = 0.5f;
                lizardBreedParams.swimSpeed = 5.6f;
                lizardBreedParams.idleCounterSubtractWhenCloseToIdlePos = 10;
                lizardBreedParams.danger = 0.01f;
                lizardBreedParams.aggressionCurveExponent = 0.4f;
                lizardBreedParams.headShieldAngle = 100f;
                lizardBreedParams.canExitLounge = false;
                lizardBreedParams.canExitLoungeWarmUp = false;
                lizardBreedParams.findLoungeDirection = 0.25f;
                lizardBreedParams.loungeDistance = 150f;
                lizardBreedParams.preLoungeCrouch = 40;
                lizardBreedParams.preLoungeCrouchMovement = -0.55f;
                lizardBreedParams.loungeSpeed = 3f;
                lizardBreedParams.loungeMaximumFrames = 45;
                lizardBreedParams.loungePropulsionFrames = 35;
                lizardBreedParams.loungeJumpyness = 0.8f;
                lizardBreedParams.loungeDelay = 120;
                lizardBreedParams.riskOfDoubleLoungeDelay = 1f;
                lizardBreedParams.postLoungeStun = 60;
                creatureTemplate.shortcutSegments = 3;
                lizardBreedParams.loungeTendensy = 0.95f;

                creatureTemplate.visualRadius = 950f;
                creatureTemplate.waterVision = 0.7f;
                creatureTemplate.throughSurfaceVision = 1.5f;
                // Lerp from 1 to -1 equals 1 - 2t, so 0.4444 gives about 0.111 for perfect vision
                // and 0.7778 gives about -0.556 for peripheral vision.
                lizardBreedParams.perfectVisionAngle = Mathf.Lerp(1f, -1f, 0.44444445f);
                lizardBreedParams.periferalVisionAngle = Mathf.Lerp(1f, -1f, 0.7777778f);
                lizardBreedParams.biteDominance = 0.1f;
                lizardBreedParams.limbSize = 1f;
                lizardBreedParams.stepLength = 0.5f;
                lizardBreedParams.liftFeet = 0.3f;
                lizardBreedParams.feetDown = 0.5f;
                lizardBreedParams.noGripSpeed = 1f;
                lizardBreedParams.limbSpeed = 2f;
                lizardBreedParams.limbQuickness = 1f;
                lizardBreedParams.limbGripDelay = 1;
                lizardBreedParams.smoothenLegMovement = true;
                lizardBreedParams.legPairDisplacement = 0.5f;
                lizardBreedParams.template = CreatureTemplate.Type.Salamander;

                lizardBreedParams.walkBob = 5f;
                lizardBreedParams.tailSegments = 25;
                lizardBreedParams.tailStiffness = 300f;
                lizardBreedParams.tailStiffnessDecline = 0.5f;
                lizardBreedParams.tailLengthFactor = 1f;
                lizardBreedParams.tailColorationStart = 0.5f;
                lizardBreedParams.tailColorationExponent = 0.3f;
                lizardBreedParams.headSize = 1.25f;
                lizardBreedParams.neckStiffness = 0f;
                lizardBreedParams.jawOpenAngle = 90f;
                lizardBreedParams.jawOpenLowerJawFac = 0.7666667f;
                lizardBreedParams.jawOpenMoveJawsApart = 25f;
                lizardBreedParams.headGraphics = new int[]
                {
                2,
                2,
                2,
                2,
                2
                };
                lizardBreedParams.framesBetweenLookFocusChange = 20;
                lizardBreedParams.tamingDifficulty = 0.5f;
                creatureTemplate.movementBasedVision = 0.3f;
                creatureTemplate.waterPathingResistance = 0.5f;

                // Copies danger, so this line must stay after danger is set above; here that value
                // is 0.01.
                creatureTemplate.dangerousToPlayer = lizardBreedParams.danger;
                creatureTemplate.requireAImap = true;
                creatureTemplate.baseDamageResistance = 1.5f;
                creatureTemplate.meatPoints = 5;
                creatureTemplate.canSwim = true;
                lizardBreedParams.tongue = false;
                creatureTemplate.jumpAction = "Lunge";
                return creatureTemplate;
            }
            return orig(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
        };
        // Returns false when both the biter and the target are this breed, so they do not choose
        // to bite each other; otherwise the original decision stands.
        On.LizardAI.DoIWantToBiteThisCreature += (orig, self, othercrit) =>
        {
            orig(self, othercrit);
            return (!(self.creature.creatureTemplate.type == CreatureTemplateType.BabyTunnelLizard && othercrit.representedCreature.creatureTemplate.type == CreatureTemplateType.BabyTunnelLizard) && orig(self, othercrit));
        };
        On.Lizard.ctor += (orig, self, abstractCreature, world) =>
        {
            orig(self, abstractCreature, world);
            if (self.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {
                // Assigned after orig returns, so this AI instance is the one left on the lizard.
                // It is built from the same abstract creature and world.
                self.AI = new BabyTunnelAI.BabyTunnelLizardAI(abstractCreature, world);
            }
        };
        // Uses the overseer hook's technique: before the owner-is-blue-lizard test, a check for
        // this breed branches to the same label, so its tail segments follow the blue lizard path.
        IL.LizardGraphics.UpdateTailSegment += (il) =>
        {
            ILCursor c = new(il);
            ILLabel label = null;
            if (c.TryGotoNext(
                x => x.MatchLdarg(0),
                x => x.MatchLdfld<GraphicsModule>("owner"),
                x => x.MatchIsinst(out _),
                x => x.MatchLdsfld<CreatureTemplate.Type>("BlueLizard"),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
            ) && label != null)
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate((LizardGraphics self) =>
                {
                    // The null-conditional turns a missing lizard into null, and null is not equal
                    // to true, so the branch is not taken and nothing throws.
                    return self.lizard?.IsBabyTunnelLizard() == true;
                });
                c.Emit(OpCodes.Brtrue, label);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook LizardGraphics.UpdateTailSegment!");
        };
        On.LizardGraphics.ctor += (orig, self, liz) =>
        {
            orig(self, liz);
            if (self.lizard.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {
                // Set after the original constructor, so this starting value is the one the
                // graphics begin with for this breed only.
                self.tintCounter = 100;
            }
        };


        IL.LizardGraphics.Update += (il) =>
        {
            ILCursor c = new(il);
            // Patches the first two matches of an owner type test followed by a brtrue, adding a
            // branch on this breed to each match's target label.
            for (int i = 1; i <= 2; i++)
            {
                ILLabel label = null;
                if (c.TryGotoNext(
                x => x.MatchLdarg(0),
                x => x.MatchLdfld<GraphicsModule>("owner"),
                x => x.MatchIsinst(out _),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
                ) && label != null)
                {
                    c.Emit(OpCodes.Ldarg_0);
                    c.EmitDelegate((LizardGraphics self) =>
                    {
                        return self.lizard?.IsBabyTunnelLizard() == true;
                    });
                    c.Emit(OpCodes.Brtrue, label);
                    // Moves the cursor seven instructions past the match start, so the next search
                    // begins beyond the sequence just patched.
                    c.Index += 7;
                }
                else
                {
                    TunnelPlugin.logger.LogError($"Couldn't ILHook LizardGraphics.Update! (part {i})");
                }
            }
            // A new label that is pointed below at the lizard-type test, giving the third inserted
            // branch its target.
            ILLabel skip = il.DefineLabel();

            if (c.TryGotoNext(
                MoveType.AfterLabel,
                x => x.MatchLdarg(0),
            x => x.MatchLdfld<LizardGraphics>("lizard"),
            x => x.MatchIsinst(out _),
            x => x.MatchCall(out _),
            x => x.MatchBrfalse(out _)
            ) && skip != null)
            {
                // skip targets the first matched instruction. The cursor then steps back six
                // instructions, so a true result jumps over those six straight to the lizard-type
                // test.
                skip.Target = c.Next;
                c.Index -= 6;
                // The delegate takes its LizardGraphics from the value already on the stack at
                // this point. The ldarg.0 emitted after the branch pushes it back for the original
                // instruction that follows.
                c.EmitDelegate((LizardGraphics self) =>
                {
                    return self.lizard?.IsBabyTunnelLizard() == true;
                });
                c.Emit(OpCodes.Brtrue, skip);
                c.Emit(OpCodes.Ldarg_0);

            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook LizardGraphics.Update! (part 3)");
            }
        };
        IL.Lizard.SwimBehavior += (il) =>
        {
            ILCursor c = new(il);
            int loc = -1;
            // Finds the first store of the constant 1 into a local and, right after it, rewrites
            // that local so it becomes false for this breed and keeps its value for other lizards.
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchLdcI4(1),
                x => x.MatchStloc(out loc)
            ) && loc != -1)
            {
                // The matched local index is turned into its VariableDefinition, so the emitted
                // ldloc and stloc address that same local.
                VariableDefinition flagVar = il.Body.Variables[loc];
                c.Emit(OpCodes.Ldarg_0);
                c.Emit(OpCodes.Ldloc, flagVar);
                c.EmitDelegate((Lizard self, bool flag) =>
                {
                    // The non-short-circuit & evaluates both sides; the result is true only when
                    // the lizard is another breed and the flag was true.
                    return !IsBabyTunnelLizard(self) & flag;
                });
                c.Emit(OpCodes.Stloc, flagVar);
            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 1)");
            }
            ILLabel label = null;
            // Searches onward from the part 1 position for the self-is-blue-lizard test and adds a
            // branch for this breed to that test's label.
            if (c.TryGotoNext(
                x => x.MatchLdarg(0),
                x => x.MatchIsinst(out _),
                x => x.MatchLdsfld<CreatureTemplate.Type>("BlueLizard"),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)
            ) && label != null)
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate((Lizard self) =>
                {
                    return self.IsBabyTunnelLizard();
                });
                c.Emit(OpCodes.Brtrue, label);
            }
            else TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 2)");
        };
        // A second Update hook that sets lungs back to 1 after every original update for this
        // breed.
        On.Lizard.Update += (orig, self, eu) =>
        {
            orig(self, eu);
            if (self.IsBabyTunnelLizard())
            {
                self.lungs = 1f;
            }
        };
        On.Player.IsCreatureLegalToHoldWithoutStun += (orig, self, grabCheck) =>
        {
            // Players may hold this breed without stunning it; every other object falls back to
            // the original rule.
            return (grabCheck is Lizard lizard && lizard.Template.type == CreatureTemplateType.BabyTunnelLizard) || orig(self, grabCheck);
        };
        On.Creature.Grab += (orig, self, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying) =>
        {
            // When a player grabs this breed, the grasp is forced unshareable and non-pacifying
            // before the original Grab runs, overriding what the caller passed.
            if (self is Player && obj is Lizard lizard && lizard.Template.type == CreatureTemplateType.BabyTunnelLizard)
            {
                shareability = Creature.Grasp.Shareability.CanNotShare;
                pacifying = false;
            }
            return orig(self, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying);
        };

    }
    /// <summary>
    /// Dereferences self directly, so the IL delegates that may hold a null lizard reach it through
    /// ?. first.
    /// </summary>
    public static bool IsBabyTunnelLizard(this Lizard self)
    {
        return self.Template.type == CreatureTemplateType.BabyTunnelLizard;
    }
}
