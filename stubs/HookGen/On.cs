// Stand-in for the HookGen On.* events of the game: adding to an event puts a hook into the chain
// that its game method runs through (see MonoMod.RuntimeDetour.HookList).
using MonoMod.RuntimeDetour;

namespace On
{
    public static class Lizard
    {
        public delegate void orig_ctor(global::Lizard self, global::AbstractCreature abstractCreature, World world);
        public delegate void hook_ctor(orig_ctor orig, global::Lizard self, global::AbstractCreature abstractCreature, World world);
        public static readonly HookList<hook_ctor> ctorHooks = new();
        public static event hook_ctor ctor { add => ctorHooks.Add(value); remove => ctorHooks.Remove(value); }

        public delegate void orig_Update(global::Lizard self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Lizard self, bool eu);
        public static readonly HookList<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add => UpdateHooks.Add(value); remove => UpdateHooks.Remove(value); }

        public delegate void orig_Bite(global::Lizard self, BodyChunk chunk);
        public delegate void hook_Bite(orig_Bite orig, global::Lizard self, BodyChunk chunk);
        public static readonly HookList<hook_Bite> BiteHooks = new();
        public static event hook_Bite Bite { add => BiteHooks.Add(value); remove => BiteHooks.Remove(value); }
    }

    public static class LizardLimb
    {
        public delegate void orig_ctor(global::LizardLimb self, GraphicsModule owner, BodyChunk connectionChunk, int num, float rad,
            float sfFric, float aFric, float huntSpeed, float quickness, global::LizardLimb? otherLimbInPair);
        public delegate void hook_ctor(orig_ctor orig, global::LizardLimb self, GraphicsModule owner, BodyChunk connectionChunk, int num,
            float rad, float sfFric, float aFric, float huntSpeed, float quickness, global::LizardLimb? otherLimbInPair);
        public static readonly HookList<hook_ctor> ctorHooks = new();
        public static event hook_ctor ctor { add => ctorHooks.Add(value); remove => ctorHooks.Remove(value); }
    }

    public static class LizardVoice
    {
        public delegate SoundID orig_GetMyVoiceTrigger(global::LizardVoice self);
        public delegate SoundID hook_GetMyVoiceTrigger(orig_GetMyVoiceTrigger orig, global::LizardVoice self);
        public static readonly HookList<hook_GetMyVoiceTrigger> GetMyVoiceTriggerHooks = new();
        public static event hook_GetMyVoiceTrigger GetMyVoiceTrigger { add => GetMyVoiceTriggerHooks.Add(value); remove => GetMyVoiceTriggerHooks.Remove(value); }
    }

    public static class LizardBreeds
    {
        public delegate CreatureTemplate orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate(
            CreatureTemplate.Type type, CreatureTemplate lizardAncestor, CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate);
        public delegate CreatureTemplate hook_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate(
            orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate orig,
            CreatureTemplate.Type type, CreatureTemplate lizardAncestor, CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate);
        public static readonly HookList<hook_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate> BreedTemplateHooks = new();
        public static event hook_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate
        {
            add => BreedTemplateHooks.Add(value);
            remove => BreedTemplateHooks.Remove(value);
        }
    }

    public static class LizardAI
    {
        public delegate bool orig_DoIWantToBiteThisCreature(global::LizardAI self, Tracker.CreatureRepresentation otherCrit);
        public delegate bool hook_DoIWantToBiteThisCreature(orig_DoIWantToBiteThisCreature orig, global::LizardAI self, Tracker.CreatureRepresentation otherCrit);
        public static readonly HookList<hook_DoIWantToBiteThisCreature> DoIWantToBiteThisCreatureHooks = new();
        public static event hook_DoIWantToBiteThisCreature DoIWantToBiteThisCreature
        {
            add => DoIWantToBiteThisCreatureHooks.Add(value);
            remove => DoIWantToBiteThisCreatureHooks.Remove(value);
        }
    }

    public static class LizardGraphics
    {
        public delegate void orig_ctor(global::LizardGraphics self, global::Lizard ow);
        public delegate void hook_ctor(orig_ctor orig, global::LizardGraphics self, global::Lizard ow);
        public static readonly HookList<hook_ctor> ctorHooks = new();
        public static event hook_ctor ctor { add => ctorHooks.Add(value); remove => ctorHooks.Remove(value); }
    }

    public static class Player
    {
        public delegate bool orig_IsCreatureLegalToHoldWithoutStun(global::Player self, PhysicalObject grabCheck);
        public delegate bool hook_IsCreatureLegalToHoldWithoutStun(orig_IsCreatureLegalToHoldWithoutStun orig, global::Player self, PhysicalObject grabCheck);
        public static readonly HookList<hook_IsCreatureLegalToHoldWithoutStun> IsCreatureLegalToHoldWithoutStunHooks = new();
        public static event hook_IsCreatureLegalToHoldWithoutStun IsCreatureLegalToHoldWithoutStun
        {
            add => IsCreatureLegalToHoldWithoutStunHooks.Add(value);
            remove => IsCreatureLegalToHoldWithoutStunHooks.Remove(value);
        }
    }

    public static class Creature
    {
        public delegate bool orig_Grab(global::Creature self, PhysicalObject obj, int graspUsed, int chunkGrabbed,
            global::Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying);
        public delegate bool hook_Grab(orig_Grab orig, global::Creature self, PhysicalObject obj, int graspUsed, int chunkGrabbed,
            global::Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying);
        public static readonly HookList<hook_Grab> GrabHooks = new();
        public static event hook_Grab Grab { add => GrabHooks.Add(value); remove => GrabHooks.Remove(value); }
    }

    public static class StaticWorld
    {
        public delegate void orig_InitStaticWorld();
        public delegate void hook_InitStaticWorld(orig_InitStaticWorld orig);
        public static readonly HookList<hook_InitStaticWorld> InitStaticWorldHooks = new();
        public static event hook_InitStaticWorld InitStaticWorld { add => InitStaticWorldHooks.Add(value); remove => InitStaticWorldHooks.Remove(value); }
    }

    public static class AbstractCreature
    {
        public delegate void orig_Realize(global::AbstractCreature self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractCreature self);
        public static readonly HookList<hook_Realize> RealizeHooks = new();
        public static event hook_Realize Realize { add => RealizeHooks.Add(value); remove => RealizeHooks.Remove(value); }
    }

    public static class WorldLoader
    {
        public delegate CreatureTemplate.Type? orig_CreatureTypeFromString(string name);
        public delegate CreatureTemplate.Type? hook_CreatureTypeFromString(orig_CreatureTypeFromString orig, string name);
        public static readonly HookList<hook_CreatureTypeFromString> CreatureTypeFromStringHooks = new();
        public static event hook_CreatureTypeFromString CreatureTypeFromString
        {
            add => CreatureTypeFromStringHooks.Add(value);
            remove => CreatureTypeFromStringHooks.Remove(value);
        }
    }

    public static class MultiplayerUnlocks
    {
        public delegate int orig_DefaultKillScore(global::MultiplayerUnlocks.SandboxUnlockID unlock);
        public delegate int hook_DefaultKillScore(orig_DefaultKillScore orig, global::MultiplayerUnlocks.SandboxUnlockID unlock);
        public static readonly HookList<hook_DefaultKillScore> DefaultKillScoreHooks = new();
        public static event hook_DefaultKillScore DefaultKillScore { add => DefaultKillScoreHooks.Add(value); remove => DefaultKillScoreHooks.Remove(value); }
    }

    public static class CreatureSymbol
    {
        public delegate (string sprite, UnityEngine.Color color) orig_SymbolOfCreature(CreatureTemplate.Type type);
        public delegate (string sprite, UnityEngine.Color color) hook_SymbolOfCreature(orig_SymbolOfCreature orig, CreatureTemplate.Type type);
        public static readonly HookList<hook_SymbolOfCreature> SymbolOfCreatureHooks = new();
        public static event hook_SymbolOfCreature SymbolOfCreature { add => SymbolOfCreatureHooks.Add(value); remove => SymbolOfCreatureHooks.Remove(value); }
    }
}
