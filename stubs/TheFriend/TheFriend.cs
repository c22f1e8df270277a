// Stand-in for the TheFriend mod: the two creature types that the tunnel lizards relate to.
namespace TheFriend
{
    public static class CreatureTemplateType
    {
        public static CreatureTemplate.Type? MotherLizard, YoungLizard;

        /// <summary>Registers the types; the mod does this as it loads, before the static world is built.</summary>
        public static void RegisterValues()
        {
            MotherLizard = new(nameof(MotherLizard), true);
            YoungLizard = new(nameof(YoungLizard), true);
        }
    }
}
