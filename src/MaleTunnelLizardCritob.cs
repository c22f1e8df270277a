/*
 * Registers the male tunnel lizard with Fisobs and reuses the game's Lizard, LizardAI and
 * LizardState classes. Its constructor sets the icon, performance costs and sandbox unlock, then
 * installs MaleTunnelHooks. With the hooks in place, the BreedTemplate call in CreateTemplate
 * returns the customised red lizard template. The relationship table sets this breed's diet and
 * rivals and how other creatures treat it.
 */
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using System.Collections.Generic;
using UnityEngine;

namespace Tunnel;

internal sealed class MaleTunnelLizardCritob : Critob
{

    internal MaleTunnelLizardCritob() : base(CreatureTemplateType.MaleTunnelLizard)
    {
        // Same colour as the template's standardColor and the devtools map colour, so icon and
        // body match.
        Icon = new SimpleIcon("Kill_Salamander", new Color(0.65f, 0.14f, 0.21f));
        LoadedPerformanceCost = 100f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.5f, 0.5f);
        // Kill score 15 agrees with ExpeditionScore below.
        RegisterUnlock(KillScore.Configurable(15), SandboxUnlockID.MaleTunnelLizard);

        // The hooks go in here, so BreedTemplate is only intercepted after this constructor has
        // run.
        MaleTunnelHooks.Apply();
    }

    public override int ExpeditionScore() => 15;
    public override Color DevtoolsMapColor(AbstractCreature acrit) => new(0.65f, 0.14f, 0.21f);
    public override string DevtoolsMapName(AbstractCreature acrit) => "MTNL";

    public override IEnumerable<string> WorldFileAliases() => ["MaleTunnelLizard", "tunnel", "maletunnellizard"];

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction() =>
    [
        DevInterface.RoomAttractivenessPanel.Category.Lizards,
        DevInterface.RoomAttractivenessPanel.Category.LikesInside
    ];

    /// <summary>
    /// Salamander is the lizard ancestor and the other three templates are null. The breed hook
    /// catches this type and calls the original with RedLizard.
    /// </summary>
    public override CreatureTemplate CreateTemplate() => LizardBreeds.BreedTemplate(Type, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Salamander), null, null, null);

    public override void EstablishRelationships()
    {
        // Eats, Fears and Rivals set this breed's view of others. FearedBy and EatenBy set how the
        // named creature treats this one.
        var self = new Relationships(Type);
        self.Rivals(CreatureTemplate.Type.LizardTemplate, 0.1f);
        self.Fears(CreatureTemplateType.TunnelLizard, 1f);

        self.Eats(CreatureTemplate.Type.Slugcat, 0.1f);
        self.Eats(CreatureTemplate.Type.Vulture, 0.9f);
        self.Eats(CreatureTemplate.Type.KingVulture, 1f);
        self.Eats(CreatureTemplate.Type.TubeWorm, 0.025f);
        self.Eats(CreatureTemplate.Type.CicadaA, 0.05f);
        self.Eats(CreatureTemplate.Type.LanternMouse, 0.3f);
        self.Eats(CreatureTemplate.Type.BigSpider, 0.35f);
        self.Eats(CreatureTemplate.Type.EggBug, 0.45f);
        self.Eats(CreatureTemplate.Type.JetFish, 0.1f);
        self.Eats(CreatureTemplate.Type.BigEel, 1f);
        self.Eats(CreatureTemplate.Type.Centipede, 0.8f);
        self.Eats(CreatureTemplate.Type.BigNeedleWorm, 0.25f);
        self.Eats(CreatureTemplate.Type.DaddyLongLegs, 1f);
        self.Eats(CreatureTemplate.Type.SmallNeedleWorm, 0.3f);
        self.Eats(CreatureTemplate.Type.DropBug, 0.2f);
        self.Eats(CreatureTemplate.Type.RedCentipede, 0.9f);
        self.Eats(CreatureTemplate.Type.TentaclePlant, 0.2f);
        self.Eats(CreatureTemplate.Type.Hazer, 0.15f);

        self.FearedBy(CreatureTemplate.Type.LanternMouse, 0.7f);
        self.FearedBy(CreatureTemplate.Type.Vulture, 0.5f);
        self.FearedBy(CreatureTemplate.Type.CicadaA, 0.3f);
        self.FearedBy(CreatureTemplate.Type.JetFish, 0.2f);
        self.FearedBy(CreatureTemplate.Type.Slugcat, 1f);
        self.FearedBy(CreatureTemplate.Type.BigSpider, 0.3f);
        self.EatenBy(CreatureTemplate.Type.DaddyLongLegs, 1f);
        // Scavengers appear twice: this lizard eats them at 0.5, and below they fear it fully.
        self.Eats(CreatureTemplate.Type.Scavenger, 0.5f);
        self.EatenBy(CreatureTemplateType.TunnelLizard, 0.01f);
        self.FearedBy(CreatureTemplate.Type.Scavenger, 1f);
        self.Rivals(TheFriend.CreatureTemplateType.MotherLizard, 1f);
    }

    /// <summary>
    /// Plain vanilla lizard AI and body; all breed differences come from the template and the
    /// hooks.
    /// </summary>
    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) => new LizardAI(acrit, acrit.world);

    public override Creature CreateRealizedCreature(AbstractCreature acrit) => new Lizard(acrit, acrit.world);

    public override CreatureState CreateState(AbstractCreature acrit) => new LizardState(acrit);

    public override void LoadResources(RainWorld rainWorld)
    {
    }

    /// <summary>
    /// Salamander stands in for this breed wherever the arena needs a vanilla type.
    /// </summary>
    public override CreatureTemplate.Type ArenaFallback() => CreatureTemplate.Type.Salamander;
}
