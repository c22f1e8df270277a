// Stand-in for the HookGen IL.* events of the game: adding a manipulator rebuilds its game method
// (see MonoMod.RuntimeDetour.ILHookList).
using System;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace IL
{
    public static class OverseerAbstractAI
    {
        public static readonly ILHookList<Func<global::OverseerAbstractAI, AbstractCreature, float>> HowInterestingIsCreatureHook =
            new(typeof(global::OverseerAbstractAI), "orig_HowInterestingIsCreature");
        public static event ILContext.Manipulator HowInterestingIsCreature
        {
            add => HowInterestingIsCreatureHook.Add(value);
            remove => HowInterestingIsCreatureHook.Remove(value);
        }
    }

    public static class LizardGraphics
    {
        public static readonly ILHookList<Action<global::LizardGraphics>> UpdateHook = new(typeof(global::LizardGraphics), "orig_Update");
        public static event ILContext.Manipulator Update { add => UpdateHook.Add(value); remove => UpdateHook.Remove(value); }

        public static readonly ILHookList<Action<global::LizardGraphics>> UpdateTailSegmentHook =
            new(typeof(global::LizardGraphics), "orig_UpdateTailSegment");
        public static event ILContext.Manipulator UpdateTailSegment { add => UpdateTailSegmentHook.Add(value); remove => UpdateTailSegmentHook.Remove(value); }
    }

    public static class Lizard
    {
        public static readonly ILHookList<Action<global::Lizard>> SwimBehaviorHook = new(typeof(global::Lizard), "orig_SwimBehavior");
        public static event ILContext.Manipulator SwimBehavior { add => SwimBehaviorHook.Add(value); remove => SwimBehaviorHook.Remove(value); }
    }
}
