/*
 * Holds three creature template types, created with their names and registered when the class is
 * first used; the critob above passes BabyTunnelLizard to its base constructor, and
 * UnregisterValues clears them again.
 */
using System.Diagnostics.CodeAnalysis;

namespace Tunnel
{
    /* TYPE */
    
    public static class CreatureTemplateType
    {
        /// <summary>
        /// AllowNull lets UnregisterValues later set these fields to null without nullable
        /// warnings.
        /// </summary>
        [AllowNull]
        public static CreatureTemplate.Type TunnelLizard = new(nameof(TunnelLizard), true);
        [AllowNull]
        public static CreatureTemplate.Type MaleTunnelLizard = new(nameof(MaleTunnelLizard), true);
        [AllowNull]
        public static CreatureTemplate.Type BabyTunnelLizard = new(nameof(BabyTunnelLizard), true);

        /// <summary>
        /// The null checks make a second call skip already cleared types, so each is unregistered
        /// at most once.
        /// </summary>
        public static void UnregisterValues()
        {
            //BIG TUNNEL LIZARD

            if (TunnelLizard != null)
            {
                TunnelLizard.Unregister();
                TunnelLizard = null;
            }

            // BABY TUNNEL LIZARD
            if (BabyTunnelLizard != null)
            {
                BabyTunnelLizard.Unregister();
                BabyTunnelLizard = null;
            }

            // MALE
            if (MaleTunnelLizard != null)
            {
                MaleTunnelLizard.Unregister();
                MaleTunnelLizard = null;
            }
        }
    }
}
