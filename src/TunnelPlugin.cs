using BepInEx;
using BepInEx.Logging;
using Fisobs.Core;

namespace Tunnel;

/// <summary>
/// The mod's start. Enabling it registers the three tunnel lizards with Fisobs, whose critobs apply
/// the hooks; disabling it unregisters their creature types and sandbox unlocks.
/// </summary>
[BepInPlugin("tunnel.lizards", "Tunnel Lizards", "1.0.0")]
public class TunnelPlugin : BaseUnityPlugin
{
    public static ManualLogSource logger;

    public void OnEnable()
    {
        logger = Logger;
        Content.Register(new TunnelLizardCritob(), new MaleTunnelLizardCritob(), new BabyTunnelLizardCritob());
    }

    public void OnDisable()
    {
        CreatureTemplateType.UnregisterValues();
        SandboxUnlockID.UnregisterValues();
        TunnelHooks.Dispose();
        MaleTunnelHooks.Dispose();
    }
}
