/*
 * Holds three sandbox unlock IDs, registered on first use of the class; the critob above registers
 * its kill-score unlock under BabyTunnelLizard.
 */
using System.Diagnostics.CodeAnalysis;

namespace Tunnel
{
    /* UNLOCKABLE */
    public static class SandboxUnlockID
    {
        /// <summary>
        /// AllowNull lets UnregisterValues later set these fields to null without nullable
        /// warnings.
        /// </summary>
        [AllowNull]
        public static MultiplayerUnlocks.SandboxUnlockID TunnelLizard = new(nameof(TunnelLizard), true);
        [AllowNull]
        public static MultiplayerUnlocks.SandboxUnlockID BabyTunnelLizard = new(nameof(BabyTunnelLizard), true);
        [AllowNull]
        public static MultiplayerUnlocks.SandboxUnlockID MaleTunnelLizard = new(nameof(MaleTunnelLizard), true);

        /// <summary>
        /// Each ID is unregistered and then nulled, and the null checks turn repeat calls into
        /// no-ops; the three blocks are independent, so their order here does not matter.
        /// </summary>
        public static void UnregisterValues()
        {
            //Baby Tunnel
            if (BabyTunnelLizard != null)
            {
                BabyTunnelLizard.Unregister();
                BabyTunnelLizard = null;
            }

            // BIG TUNNEL LIZARD
            if (TunnelLizard != null)
            {
                TunnelLizard.Unregister();
                TunnelLizard = null;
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
