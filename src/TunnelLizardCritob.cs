/*
 * Registers the tunnel lizard with Fisobs: the constructor sets its icon, performance costs and
 * sandbox unlock, and calls TunnelHooks.Apply. CreateTemplate goes through
 * LizardBreeds.BreedTemplate, which the breed template hook intercepts for this type to build from
 * BlueLizard. The realized AI, creature and state are the stock lizard classes, so all
 * tunnel-specific behaviour comes from hooks that test the template type. EstablishRelationships
 * sets rivals, prey, predators and the creatures that fear it.
 */
using System.Collections.Generic;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using Fisobs.Core;
using UnityEngine;

namespace Tunnel;

sealed class TunnelLizardCritob : Critob
{
    /// <summary>
    /// Hook registration happens here, so the hooks exist only once this critob has been
    /// constructed.
    /// </summary>
    internal TunnelLizardCritob() : base(CreatureTemplateType.TunnelLizard)
    {
        Icon = new SimpleIcon("Kill_Salamander", new(0.1f, 0.1f, 0.1f));
        LoadedPerformanceCost = 100f;
        SandboxPerformanceCost = new (0.5f, 0.5f);
        // The configurable kill score of 75 matches the expedition score below.
        RegisterUnlock(KillScore.Configurable(75), SandboxUnlockID.TunnelLizard);
        
        TunnelHooks.Apply();
    }

    public override int ExpeditionScore() => 75;

    public override Color DevtoolsMapColor(AbstractCreature acrit) => new(0.1f, 0.1f, 0.1f);

    public override string DevtoolsMapName(AbstractCreature acrit) => "TNL";

    /// <summary>
    /// Any of these spellings in a world file resolves to this creature.
    /// </summary>
    public override IEnumerable<string> WorldFileAliases() => new[] { "TunnelLizard", "tunnel", "tunnellizard" };

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        return new[]
        {
            DevInterface.RoomAttractivenessPanel.Category.Lizards,
            DevInterface.RoomAttractivenessPanel.Category.LikesInside
        };
    }

    /// <summary>
    /// Passes the BlueLizard template as the ancestor and null for pink, blue and green; the breed
    /// hook forwards these to orig unchanged.
    /// </summary>
    public override CreatureTemplate CreateTemplate() => LizardBreeds.BreedTemplate(Type, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BlueLizard), null, null, null);

    /// <summary>
    /// Each call adds one relationship with its intensity; the creature ignores its own kind and
    /// rivals both the generic lizard template and MotherLizard.
    /// </summary>
    public override void EstablishRelationships()
    {
        var self = new Relationships(Type);
        
        self.Rivals(CreatureTemplate.Type.LizardTemplate, 0.1f);
        self.Ignores(CreatureTemplateType.TunnelLizard);

        self.Eats(CreatureTemplate.Type.Slugcat, 0.1f);
        self.Eats(CreatureTemplate.Type.Vulture, 0.9f);
        self.Eats(CreatureTemplate.Type.KingVulture, 1.0f);
        self.Eats(CreatureTemplate.Type.TubeWorm, 0.025f);
        self.Eats(CreatureTemplate.Type.CicadaA, 0.05f);
        self.Eats(CreatureTemplate.Type.LanternMouse, 0.3f);
        self.Eats(CreatureTemplate.Type.BigSpider, 0.35f);
        self.Eats(CreatureTemplate.Type.EggBug, 0.45f);
        self.Eats(CreatureTemplate.Type.JetFish, 0.1f);
        self.Eats(CreatureTemplate.Type.BigEel, 1.0f);
        self.Eats(CreatureTemplate.Type.Centipede, 0.8f);
        self.Eats(CreatureTemplate.Type.BigNeedleWorm, 0.25f);
        self.Eats(CreatureTemplate.Type.DaddyLongLegs, 1.0f);
        self.Eats(CreatureTemplate.Type.SmallNeedleWorm, 0.3f);
        self.Eats(CreatureTemplate.Type.DropBug, 0.2f);
        self.Eats(CreatureTemplate.Type.RedCentipede, 0.9f);
        self.Eats(CreatureTemplate.Type.TentaclePlant, 0.2f);
        self.Eats(CreatureTemplate.Type.Hazer, 0.15f);

        self.FearedBy(CreatureTemplate.Type.LanternMouse, 0.7f);
        self.FearedBy(CreatureTemplate.Type.Vulture, 0.5f);
        self.FearedBy(CreatureTemplate.Type.CicadaA, 0.3f);
        self.FearedBy(CreatureTemplate.Type.JetFish, 0.2f);
        self.FearedBy(CreatureTemplate.Type.Slugcat, 1.0f);
        self.FearedBy(CreatureTemplate.Type.BigSpider, 0.3f);

        self.EatenBy(CreatureTemplate.Type.DaddyLongLegs, 1.0f);

        self.Eats(CreatureTemplate.Type.Scavenger, 0.5f);
        self.FearedBy(CreatureTemplate.Type.Scavenger, 1.0f);
        self.Rivals(TheFriend.CreatureTemplateType.MotherLizard, 1.0f);
    }
    
    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        return new LizardAI(acrit, acrit.world);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        // Constructing the stock Lizard triggers the Lizard constructor hook, which resets the
        // shared cosmetics list.
        return new Lizard(acrit, acrit.world);
    }

    public override CreatureState CreateState(AbstractCreature acrit)
    {
        return new LizardState(acrit);
    }
    
    public override void LoadResources(RainWorld rainWorld)
    {
    }

    /// <summary>
    /// BlueLizard is the same breed the template is built from.
    /// </summary>
    public override CreatureTemplate.Type ArenaFallback() => CreatureTemplate.Type.BlueLizard;
}
