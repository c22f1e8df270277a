// Stand-in for the game: creature templates, lizard breeds, the static world and the tables that
// the creature library extends (world-file names, sandbox unlocks, creature symbols).
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreatureTemplate
{
    public class Type(string value, bool register = false) : ExtEnum<Type>(value, register)
    {
        public static readonly Type Slugcat = new(nameof(Slugcat), true), LizardTemplate = new(nameof(LizardTemplate), true),
            Salamander = new(nameof(Salamander), true), BlueLizard = new(nameof(BlueLizard), true),
            RedLizard = new(nameof(RedLizard), true), Vulture = new(nameof(Vulture), true),
            KingVulture = new(nameof(KingVulture), true), TubeWorm = new(nameof(TubeWorm), true),
            CicadaA = new(nameof(CicadaA), true), LanternMouse = new(nameof(LanternMouse), true),
            BigSpider = new(nameof(BigSpider), true), EggBug = new(nameof(EggBug), true), JetFish = new(nameof(JetFish), true),
            BigEel = new(nameof(BigEel), true), Centipede = new(nameof(Centipede), true),
            BigNeedleWorm = new(nameof(BigNeedleWorm), true), SmallNeedleWorm = new(nameof(SmallNeedleWorm), true),
            DaddyLongLegs = new(nameof(DaddyLongLegs), true), DropBug = new(nameof(DropBug), true),
            RedCentipede = new(nameof(RedCentipede), true), TentaclePlant = new(nameof(TentaclePlant), true),
            Hazer = new(nameof(Hazer), true), Scavenger = new(nameof(Scavenger), true),
            VultureGrub = new(nameof(VultureGrub), true), Fly = new(nameof(Fly), true);
    }

    public record struct Relationship(Relationship.Type type, float intensity)
    {
        public enum Type { Ignores, Eats, Afraid, Rivals, Uncomfortable, PlaysWith, Pack, Dynamic }
    }

    public Type type;
    public string name;
    public CreatureTemplate? ancestor, preBakedPathingAncestor;
    public object? breedParameters;
    public bool doPreBakedPathing, BlizzardWanderer, BlizzardAdapted, requireAImap, canSwim;
    public int shortcutSegments, meatPoints;
    public float visualRadius, waterVision, throughSurfaceVision, movementBasedVision, waterPathingResistance,
        dangerousToPlayer, baseDamageResistance = 1f;
    public string jumpAction = "";
    /// <summary>
    /// This stub keeps relationships in a dictionary. A type with no set relationship has no entry
    /// here, and the indexer throws. The game's templates start out with an Ignores relationship
    /// toward every type.
    /// </summary>
    public readonly Dictionary<Type, Relationship> relationships = new();

    public CreatureTemplate(Type type, CreatureTemplate? ancestor, object? breedParameters)
    {
        this.type = type;
        name = type.value;
        this.ancestor = ancestor;
        this.breedParameters = breedParameters;
    }

    /// <summary>Whether this template is of the given type or built on a template of it.</summary>
    public bool IsOf(Type? other)
    {
        for (var t = this; t != null; t = t.ancestor) if (t.type == other) return true;
        return false;
    }
}

public class LizardBreedParams(CreatureTemplate.Type template)
{
    public record struct SpeedMultiplier(float speed, float horizontal, float up, float down);

    public CreatureTemplate.Type template = template;
    public SpeedMultiplier[] terrainSpeeds = new SpeedMultiplier[6];
    public Color standardColor;
    public int[] headGraphics = new int[5];
    public float baseSpeed, biteInFront, biteRadBonus, biteHomingSpeed, biteChance, attemptBiteRadius, getFreeBiteChance,
        biteDamage, biteDamageChance, toughness, stunToughness, bodyMass, bodySizeFac, floorLeverage, maxMusclePower,
        wiggleSpeed, bodyStiffnes, swimSpeed, danger, aggressionCurveExponent, headShieldAngle, findLoungeDirection,
        loungeDistance, preLoungeCrouchMovement, loungeSpeed, loungeJumpyness, riskOfDoubleLoungeDelay, loungeTendensy,
        perfectVisionAngle, periferalVisionAngle, biteDominance, limbSize, stepLength, liftFeet, feetDown, noGripSpeed,
        limbSpeed, limbQuickness, legPairDisplacement, walkBob, tailStiffness, tailStiffnessDecline, tailLengthFactor,
        tailColorationStart, tailColorationExponent, headSize, neckStiffness, jawOpenAngle, jawOpenLowerJawFac,
        jawOpenMoveJawsApart, tamingDifficulty;
    public int biteDelay, regainFootingCounter, wiggleDelay, idleCounterSubtractWhenCloseToIdlePos, preLoungeCrouch,
        loungeMaximumFrames, loungePropulsionFrames, loungeDelay, postLoungeStun, limbGripDelay, tailSegments,
        framesBetweenLookFocusChange;
    public bool canExitLounge, canExitLoungeWarmUp, smoothenLegMovement, tongue;
}

public static class LizardBreeds
{
    public static CreatureTemplate BreedTemplate(CreatureTemplate.Type type, CreatureTemplate lizardAncestor,
        CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate) =>
        On.LizardBreeds.BreedTemplateHooks.Chain<On.LizardBreeds.orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate>(
            orig_BreedTemplate, (h, o) => (t, a, p, b, g) => h(o, t, a, p, b, g))(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);

    static CreatureTemplate orig_BreedTemplate(CreatureTemplate.Type type, CreatureTemplate lizardAncestor,
        CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate)
    {
        // The breeds the game builds here: blue, red and salamander; any other type gets the plain lizard.
        var (speed, color, bite, tail, swims) = type.value switch
        {
            "BlueLizard" => (1.2f, new Color(0f, 0.3f, 1f), 0.7f, 17, false),
            "RedLizard" => (1.9f, new Color(1f, 0f, 0.05f), 2f, 30, false),
            "Salamander" => (0.9f, new Color(1f, 1f, 1f), 0.7f, 20, true),
            _ => (1f, new Color(0.5f, 0.5f, 0.5f), 0.5f, 15, false),
        };
        var breed = new LizardBreedParams(type) { baseSpeed = speed, standardColor = color, biteDamage = bite, tailSegments = tail };
        // This stub sets only speed, colour, bite damage, tail length and two template flags, and
        // it ignores the three templates passed in. The game fills in the other breed parameters
        // and uses those templates when building a breed.
        return new CreatureTemplate(type, lizardAncestor, breed) { doPreBakedPathing = true, canSwim = swims };
    }

    /// <summary>Whether a creature (null for none) is of a breed; graphics and swimming test their lizard with these.</summary>
    public static bool Is(Creature? creature, CreatureTemplate.Type breed) => creature != null && creature.Template.type == breed;

    public static bool IsBlue(Creature? creature) => Is(creature, CreatureTemplate.Type.BlueLizard);
}

public static class StaticWorld
{
    public static CreatureTemplate[] creatureTemplates = [];

    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) => creatureTemplates[type.Index];

    /// <summary>Builds a template for every registered creature type.</summary>
    public static void InitStaticWorld() =>
        On.StaticWorld.InitStaticWorldHooks.Chain<On.StaticWorld.orig_InitStaticWorld>(orig_InitStaticWorld, (h, o) => () => h(o))();

    static void orig_InitStaticWorld()
    {
        var lizard = new CreatureTemplate(CreatureTemplate.Type.LizardTemplate, null, null);
        var entries = ExtEnum<CreatureTemplate.Type>.values.entries;
        creatureTemplates = new CreatureTemplate[entries.Count];
        creatureTemplates[lizard.type.Index] = lizard;
        foreach (var name in entries)
        {
            var type = new CreatureTemplate.Type(name);
            // In this stub, every creature except these three breeds gets a bare template. The
            // game gives each creature type its own full template.
            creatureTemplates[type.Index] ??= type == CreatureTemplate.Type.BlueLizard || type == CreatureTemplate.Type.RedLizard
                || type == CreatureTemplate.Type.Salamander ? LizardBreeds.BreedTemplate(type, lizard, null!, null!, null!) : new(type, null, null);
        }
    }

    /// <summary>Sets how a, and every template built on it, relates to b and every template built on b.</summary>
    public static void EstablishRelationship(CreatureTemplate.Type a, CreatureTemplate.Type b, CreatureTemplate.Relationship relationship)
    {
        foreach (var t in creatureTemplates)
            if (t.IsOf(a))
                foreach (var u in creatureTemplates)
                    if (u.IsOf(b)) t.relationships[u.type] = relationship;
    }
}

public static class ModManager
{
    public static bool MMF;
}

public static class WorldLoader
{
    /// <summary>The creature type that a world file names, in any case; null when there is none.</summary>
    public static CreatureTemplate.Type? CreatureTypeFromString(string name) =>
        On.WorldLoader.CreatureTypeFromStringHooks.Chain<On.WorldLoader.orig_CreatureTypeFromString>(orig_CreatureTypeFromString, (h, o) => n => h(o, n))(name);

    static CreatureTemplate.Type? orig_CreatureTypeFromString(string name)
    {
        var entry = ExtEnum<CreatureTemplate.Type>.values.entries.Find(e => string.Equals(e, name, StringComparison.OrdinalIgnoreCase));
        return entry == null ? null : new(entry);
    }
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID(string value, bool register = false) : ExtEnum<SandboxUnlockID>(value, register);

    /// <summary>The creatures that sandbox mode can unlock.</summary>
    public static readonly List<SandboxUnlockID> CreatureUnlockList = [];

    /// <summary>The score for a kill of an unlocked creature.</summary>
    public static int DefaultKillScore(SandboxUnlockID unlock) =>
        On.MultiplayerUnlocks.DefaultKillScoreHooks.Chain<On.MultiplayerUnlocks.orig_DefaultKillScore>(orig_DefaultKillScore, (h, o) => u => h(o, u))(unlock);

    /// <summary>
    /// This stub scores every unlock 0. The game gives each creature its own kill score.
    /// </summary>
    static int orig_DefaultKillScore(SandboxUnlockID unlock) => 0;
}

public static class CreatureSymbol
{
    /// <summary>The sprite and colour that stand for a creature in sandbox menus and kill lists.</summary>
    public static (string sprite, Color color) SymbolOfCreature(CreatureTemplate.Type type) =>
        On.CreatureSymbol.SymbolOfCreatureHooks.Chain<On.CreatureSymbol.orig_SymbolOfCreature>(orig_SymbolOfCreature, (h, o) => t => h(o, t))(type);

    /// <summary>
    /// This stub gives every type a white sprite named after the type. The game picks a sprite and
    /// colour for each creature.
    /// </summary>
    static (string sprite, Color color) orig_SymbolOfCreature(CreatureTemplate.Type type) => ("Kill_" + type.value, new Color(1f, 1f, 1f));
}

namespace DevInterface
{
    public class RoomAttractivenessPanel
    {
        public class Category(string value, bool register = false) : ExtEnum<Category>(value, register)
        {
            public static readonly Category Lizards = new(nameof(Lizards), true), LikesInside = new(nameof(LikesInside), true);
        }
    }
}
