/*
 * Installs MonoMod On and IL hooks that make creatures of the TunnelLizard template type sound,
 * look, swim and act differently from the stock lizards they reuse. Apply must run to register
 * every hook; the critob constructor calls it. The breed template hook builds the tunnel template
 * from a BlueLizard template and overwrites its parameters. The IL hooks insert a type test ahead
 * of existing branches so tunnel lizards take those branches' targets, and the On hooks adjust
 * voice, graphics and per-frame state. cosmetics and extraSprites are static, so they are shared
 * by all lizards and hold whatever the latest constructor hook wrote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using UnityEngine;

namespace Tunnel;

internal static class TunnelHooks
{
    /// <summary>
    /// Shared by every lizard: each Lizard constructor replaces it with an empty list, and the
    /// tunnel LizardGraphics constructor hook replaces and refills it.
    /// </summary>
    public static List<LizardCosmetics.Template>? cosmetics;
    /// <summary>
    /// Set to 2 for each tunnel LizardGraphics, plus 8 when MMF is off, so 10 in that case.
    /// </summary>
    public static int extraSprites;

    internal static void Apply()
    {
        // Finds the creature type test against RedLizard and its brtrue, and inserts a
        // TunnelLizard test before it that jumps to the same label, so tunnel lizards get the
        // result the red lizard branch gives; if the pattern is absent, an error is logged and the
        // method is left as it was.
        IL.OverseerAbstractAI.HowInterestingIsCreature += il =>
        {
            var c = new ILCursor(il);
            
            ILLabel? label = null;
            // On success the cursor sits before the matched ldarg.1, so the inserted test runs
            // first and the original RedLizard test still runs for other creatures.
            if (c.TryGotoNext(
                x => x.MatchLdarg(1),
                x => x.MatchLdfld<AbstractCreature>("creatureTemplate"),
                x => x.MatchLdfld<CreatureTemplate>("type"),
                x => x.MatchLdsfld<CreatureTemplate.Type>("RedLizard"),
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label)) &&
                label is not null)
            {
                // Pushes the creature argument; the delegate pops it and pushes a bool that brtrue
                // consumes, leaving the stack as it was.
                c.Emit(OpCodes.Ldarg_1);
                c.EmitDelegate<Func<AbstractCreature, bool>>(testCrit =>
                    testCrit.creatureTemplate.type == CreatureTemplateType.TunnelLizard);
                c.Emit(OpCodes.Brtrue, label);
            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook OverseerAbstractAI.HowInterestingIsCreature!");
            }
        };
        
        On.LizardLimb.ctor += (orig, self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair) =>
        {
            orig.Invoke(self, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair);
        };
        
        // After orig picks a sound, a tunnel lizard's choice is replaced by a random working red
        // lizard voice (A to E), or by SoundID.None when none of them is usable.
        On.LizardVoice.GetMyVoiceTrigger += static (orig, self) =>
        {
            var soundId = orig.Invoke(self);

            var lizard = self.lizard;

            if (lizard is not null && lizard.Template.type == CreatureTemplateType.TunnelLizard)
            {
                string[] letters = { "A", "B", "C", "D", "E" };
                var redLizardSounds = new List<SoundID>();

                for (var i = 0; i < letters.Length; i++)
                {
                    var sound = SoundID.None;
                    var soundName = "Lizard_Voice_Red_" + letters[i];

                    // Only names already in the SoundID registry are constructed, and register:
                    // false keeps the constructor from adding new entries.
                    var exists = ExtEnum<SoundID>.values.entries.Contains(soundName);
                    
                    if (exists)
                    {
                        sound = new SoundID(soundName, register: false);
                    }

                    var acrit = lizard.abstractCreature;

                    // The && chain short-circuits, so workingTriggers is indexed only when the
                    // sound is set and its Index is not -1.
                    var isWorking = sound != SoundID.None
                                    && sound.Index != -1
                                    && acrit.world.game.soundLoader.workingTriggers[sound.Index];
                        
                    if (isWorking) redLizardSounds.Add(sound);
                }

                if (redLizardSounds.Count == 0)
                {
                    soundId = SoundID.None;
                }
                else
                {
                    // The int overload of Random.Range excludes its upper bound; for example, with
                    // only B and D working, Count is 2 and the index is 0 or 1.
                    soundId = redLizardSounds[UnityEngine.Random.Range(0, redLizardSounds.Count)];
                }
            }

            return soundId;
        };
        
        // Other types pass straight to orig; TunnelLizard is built from a BlueLizard base and then
        // overwritten field by field.
        On.LizardBreeds.BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate +=
            static (orig, type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate) =>
        {
            if (type == CreatureTemplateType.TunnelLizard)
            {
                // orig is asked for a BlueLizard template; its type is switched back to
                // TunnelLizard further down.
                var template = orig.Invoke(CreatureTemplate.Type.BlueLizard, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);

                // The cast object is the template's own breedParameters, so the assignments below
                // change the returned template.
                var lizardBreedParams = (LizardBreedParams)template.breedParameters;

                template.name = "TunnelLizard";

                lizardBreedParams.baseSpeed = 2.5f;

                // The template does no pre-baked pathing of its own and names the BlueLizard
                // template as its pre-baked pathing ancestor.
                template.doPreBakedPathing = false;
                template.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BlueLizard);

                // Entries 1, 3, 4 and 5 get multipliers of 1 and entry 2 gets 0.3 for all four
                // values.
                lizardBreedParams.terrainSpeeds[1] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[2] = new LizardBreedParams.SpeedMultiplier(0.3f, 0.3f, 0.3f, 0.3f);
                lizardBreedParams.terrainSpeeds[3] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[4] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
                lizardBreedParams.terrainSpeeds[5] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);

                lizardBreedParams.standardColor = new Color(0.1f, 0.1f, 0.1f);

                lizardBreedParams.biteDelay = 500;

                // Without this the returned template would still report BlueLizard as its type.
                template.type = type;

                template.BlizzardWanderer = true;
                template.BlizzardAdapted = true;

                lizardBreedParams.biteInFront = 20f;
                lizardBreedParams.biteRadBonus = 20f;
                lizardBreedParams.biteHomingSpeed = 3f;
                lizardBreedParams.biteChance = 1f;
                lizardBreedParams.attemptBiteRadius = 240f;
                lizardBreedParams.getFreeBiteChance = 1f;
                lizardBreedParams.biteDamage = 50f;
                lizardBreedParams.biteDamageChance = 1f;

                lizardBreedParams.toughness = 28f;
                lizardBreedParams.stunToughness = 28f;
                lizardBreedParams.regainFootingCounter = 1;

                lizardBreedParams.bodyMass = 16f;
                lizardBreedParams.bodySizeFac = 3.5f;
                lizardBreedParams.floorLeverage = 16f;
                lizardBreedParams.maxMusclePower = 30f;
                lizardBreedParams.wiggleSpeed = 0.8f;
                lizardBreedParams.wiggleDelay = 20;
                lizardBreedParams.bodyStiffnes = 0.1f;
                lizardBreedParams.swimSpeed = 5.6f;

                lizardBreedParams.idleCounterSubtractWhenCloseToIdlePos = 10;
                lizardBreedParams.danger = 1f;
                lizardBreedParams.aggressionCurveExponent = 0.95f;
                lizardBreedParams.headShieldAngle = 360f;
                lizardBreedParams.canExitLounge = false;
                lizardBreedParams.canExitLoungeWarmUp = false;
                lizardBreedParams.findLoungeDirection = 0.5f;
                lizardBreedParams.loungeDistance = 400f;
                lizardBreedParams.preLoungeCrouch = 40;
                lizardBreedParams.preLoungeCrouchMovement = -0.55f;
                lizardBreedParams.loungeSpeed = 3f;
                lizardBreedParams.loungeMaximumFrames = 45;
                lizardBreedParams.loungePropulsionFrames = 35;
                lizardBreedParams.loungeJumpyness = 0.8f;
                lizardBreedParams.loungeDelay = 120;
                lizardBreedParams.riskOfDoubleLoungeDelay = 1f;
                lizardBreedParams.postLoungeStun = 60;

                template.shortcutSegments = 8;
                lizardBreedParams.loungeTendensy = 0.75f;
                template.visualRadius = 5000f;
                template.waterVision = 0.7f;
                template.throughSurfaceVision = 1.5f;
                // Mathf.Lerp(1, -1, t) equals 1 - 2t, so this gives about 0.111 and the next line
                // about -0.556.
                lizardBreedParams.perfectVisionAngle = Mathf.Lerp(1f, -1f, 0.44444445f);
                lizardBreedParams.periferalVisionAngle = Mathf.Lerp(1f, -1f, 0.7777778f);
                lizardBreedParams.biteDominance = 3f;
                lizardBreedParams.limbSize = 1f;
                lizardBreedParams.stepLength = 0.5f;
                lizardBreedParams.liftFeet = 0.6f;
                lizardBreedParams.feetDown = 0.3f;
                lizardBreedParams.noGripSpeed = 1f;
                lizardBreedParams.limbSpeed = 1f;
                lizardBreedParams.limbQuickness = 0.9f;
                lizardBreedParams.limbGripDelay = 1;
                lizardBreedParams.smoothenLegMovement = true;
                lizardBreedParams.legPairDisplacement = 0.5f;
                lizardBreedParams.template = CreatureTemplate.Type.BlueLizard;
                lizardBreedParams.walkBob = 3f;
                lizardBreedParams.tailSegments = 50;
                lizardBreedParams.tailStiffness = 300f;
                lizardBreedParams.tailStiffnessDecline = 0.95f;
                lizardBreedParams.tailLengthFactor = 1f;
                lizardBreedParams.tailColorationStart = 0.5f;
                lizardBreedParams.tailColorationExponent = 0.3f;
                lizardBreedParams.headSize = 3.5f;
                lizardBreedParams.neckStiffness = 0f;
                lizardBreedParams.jawOpenAngle = 90f;
                lizardBreedParams.jawOpenLowerJawFac = 0.7666667f;
                lizardBreedParams.jawOpenMoveJawsApart = 25f;
                // Five entries, all 2.
                lizardBreedParams.headGraphics = new int[] { 2, 2, 2, 2, 2 };
                lizardBreedParams.framesBetweenLookFocusChange = 20;
                lizardBreedParams.tamingDifficulty = 6f;
                lizardBreedParams.tongue = false;

                template.movementBasedVision = 0.3f;
                template.waterPathingResistance = 0.25f;
                // Copies danger, so danger must already hold 1 at this point.
                template.dangerousToPlayer = lizardBreedParams.danger;
                template.requireAImap = true;
                template.baseDamageResistance = 100f;
                template.meatPoints = 28;
                template.canSwim = true;
                template.jumpAction = "Lunge";
                return template;
            }
            return orig.Invoke(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
        };
        
        // For tunnel lizards, rerolls the cosmetics once per graphics object after the base
        // constructor, using quickRerolling as the guard against a second call.
        On.LizardGraphics.ctor += (orig, self, ow) =>
        {
            orig.Invoke(self, ow);
            // The property pattern matches only Lizard owners and binds their template type.
            if (ow is Lizard { Template.type: var type })
            {
                if (type == CreatureTemplateType.TunnelLizard && !self.quickRerolling)
                {
                    self.cosmetics.Rerolling();
                    self.quickRerolling = true;
                }
            }
        };
        
        // Runs for every lizard of any type and resets the shared cosmetics list to empty after
        // the base constructor.
        On.Lizard.ctor += (orig, self, acrit, world) =>
        {
            orig.Invoke(self, acrit, world);
            
            cosmetics = new List<LizardCosmetics.Template>();
        };
        
        // For tunnel lizards, rebuilds the shared cosmetics list and sprite count and turns off
        // the sprite mask; with MMF off the list holds one LongFrill and extraSprites is 10, and
        // with MMF on the list is empty and extraSprites is 2.
        On.LizardGraphics.ctor += (orig, self, ow) =>
        {
            orig.Invoke(self, ow);
            if (ow is Lizard { Template.type: var type })
            {
                if (type != CreatureTemplateType.TunnelLizard)
                    return;

                cosmetics = new List<LizardCosmetics.Template>();
                extraSprites = 2;

                if (ModManager.MMF == false)
                {
                    cosmetics.Add(new LongFrill(self));
                    extraSprites += 8;
                }

                self.spriteMaskActive = false;
            }
        };
        
        // Two passes each find ldarg.0, four arbitrary instructions, a call and a brtrue, and
        // insert a tunnel test before it that jumps to the same label; because the middle is
        // wildcarded, which checks are hit depends only on their order in the method body.
        IL.LizardGraphics.Update += il =>
        {
            var c = new ILCursor(il);
            
            for (var i = 1; i <= 2; i++)
            {
                ILLabel? label = null;
                if (c.TryGotoNext(
                    x => x.MatchLdarg(0),
                    _ => true,
                    _ => true,
                    _ => true,
                    _ => true,
                    x => x.MatchCall(out _),
                    x => x.MatchBrtrue(out label))
                    && label is not null)
                {
                    c.Emit(OpCodes.Ldarg_0);
                    // The null-conditional turns a missing lizard into false, so the inserted
                    // branch is not taken.
                    c.EmitDelegate<Func<LizardGraphics, bool>>(self => self.lizard?.IsTunnelLizard() ?? false);
                    c.Emit(OpCodes.Brtrue, label);
                    // The emit leaves the cursor on the matched ldarg.0, so skipping the seven
                    // matched instructions stops the next pass from matching the same pattern
                    // again.
                    c.Index += 7;
                }
                else
                {
                    TunnelPlugin.logger.LogError($"Couldn't ILHook LizardGraphics.Update! (part {i})");
                }
            }

            // This third patch jumps tunnel lizards past the next branch that matches, to the
            // code that its check guards.
            var criticalSection = il.DefineLabel();

            // MoveType.After leaves the cursor just past the brfalse, on the first instruction
            // that runs when the original check passes.
            if (c.TryGotoNext(MoveType.After,
                    x => x.MatchLdarg(0),
                    _ => true,
                    _ => true,
                    _ => true,
                    _ => true,
                    x => x.MatchCall(out _),
                    x => x.MatchBrfalse(out _))
                    && criticalSection is not null)
            {
                criticalSection.Target = c.Next;
                
                // With the match at positions p to p+6, the cursor is at p+7, and stepping back 6
                // puts it just after the matched ldarg.0, whose value is already on the stack.
                c.Index -= 6;
                // Pops the LizardGraphics that ldarg.0 pushed and branches to the guarded code
                // when it belongs to a tunnel lizard.
                c.EmitDelegate<Func<LizardGraphics, bool>>(self => self.lizard?.IsTunnelLizard() ?? false);
                c.Emit(OpCodes.Brtrue, criticalSection);
                // Pushes the argument again so the original instructions that follow find the
                // stack as they expect.
                c.Emit(OpCodes.Ldarg_0);
            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook LizardGraphics.Update! (part 3)");
            }
        };
        
        // Part 1 rewrites the first local stored from a constant 1 so it starts false for tunnel
        // lizards; part 2 inserts a tunnel test before a later ldarg.0, three arbitrary
        // instructions, call and brtrue pattern, jumping to the same label.
        IL.Lizard.SwimBehavior += il =>
        {
            var c = new ILCursor(il);
            
            // -1 marks "not found"; MatchStloc overwrites it with the local's index.
            var loc = -1;
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchLdcI4(1),
                x => x.MatchStloc(out loc))
                && loc != -1)
            {
                var flagVar = il.Body.Variables[loc];
                c.Emit(OpCodes.Ldarg_0);
                c.Emit(OpCodes.Ldloc, flagVar);
                // The non-short-circuit & evaluates both operands; for a tunnel lizard with flag
                // true it gives false & true, which is false, and other lizards keep flag
                // unchanged.
                c.EmitDelegate<Func<Lizard, bool, bool>>((self, flag) => !self.IsTunnelLizard() & flag);
                c.Emit(OpCodes.Stloc, flagVar);
            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 1)");
            }
            
            ILLabel? label = null;
            // The search resumes from where part 1 left the cursor, so this match is looked for
            // after the flag store.
            if (c.TryGotoNext(
                x => x.MatchLdarg(0),
                _ => true,
                _ => true,
                _ => true,
                x => x.MatchCall(out _),
                x => x.MatchBrtrue(out label))
                && label is not null)
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<Lizard, bool>>(self => self.IsTunnelLizard());
                c.Emit(OpCodes.Brtrue, label);
            }
            else
            {
                TunnelPlugin.logger.LogError("Couldn't ILHook Lizard.SwimBehavior! (part 2)");
            }
        };
        
        // After orig runs, a tunnel lizard's AI excitement and lungs are set to 1 every update,
        // replacing whatever orig left.
        On.Lizard.Update += (orig, self, eu) =>
        {
            orig.Invoke(self, eu);
            if (IsTunnelLizard(self))
            {
                self.AI.excitement = 1f;
                self.lungs = 1f;
            }
        };
    }

    /// <summary>
    /// Looked up once during type initialization via reflection, matching public or non-public
    /// instance fields; AllowNull permits a missing field and the nulling in Dispose.
    /// </summary>
    [AllowNull] private static FieldInfo s_totR = typeof(LizardTongue).GetField("totR", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

    [AllowNull] private static FieldInfo s_elasticRange = typeof(LizardTongue).GetField("elasticRange", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
    
    /// <summary>
    /// Extension method used by the IL delegates; the LizardGraphics.Update delegates guard a
    /// missing lizard with ?. and treat it as false.
    /// </summary>
    public static bool IsTunnelLizard(this Lizard self)
    {
        return self.Template.type == CreatureTemplateType.TunnelLizard;
    }

    /// <summary>
    /// Releases the two cached FieldInfo references.
    /// </summary>
    internal static void Dispose()
    {
        s_elasticRange = null;
        s_totR = null;
    }
}
