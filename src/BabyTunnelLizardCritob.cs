using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Sandbox;
using System.Collections.Generic;
using UnityEngine;

namespace Tunnel
{
    /// <summary>
    /// Fisobs entry for the baby tunnel lizard: supplies its icon, sandbox unlock, dev-tools
    /// labels, template, relationships and the AI, body and state used when one is realized.
    /// </summary>
    internal sealed class BabyTunnelLizardCritob : Critob
    {
        /// <summary>
        /// The type passed here must still be registered, so this must not run after
        /// CreatureTemplateType.UnregisterValues has set it to null.
        /// </summary>
        internal BabyTunnelLizardCritob() : base(CreatureTemplateType.BabyTunnelLizard)
        {
            // Define an icon
            Icon = new SimpleIcon("Kill_Salamander", new(0.15f, 0.15f, 0.15f));
            // Performance costs feed the game's spawn budgeting; the sandbox pair is 0.5 for both
            // values.
            LoadedPerformanceCost = 100f;
            SandboxPerformanceCost = new SandboxPerformanceCost(0.5f, 0.5f);

            // Register unlock
            RegisterUnlock(KillScore.Configurable(4), SandboxUnlockID.BabyTunnelLizard, null, 0);

            // Hooks are applied once per constructed critob, so building this object twice applies
            // them twice.
            BabyTunnelHooks.Apply();
        }

        /// <summary>
        /// Matches the kill score of 4 registered for the sandbox unlock above.
        /// </summary>
        public override int ExpeditionScore() => 4;

        public override Color DevtoolsMapColor(AbstractCreature acrit) => new Color(0.1f, 0.1f, 0.1f);

        /// <summary>
        /// Short label drawn on the dev-tools map for each spawned creature.
        /// </summary>
        public override string DevtoolsMapName(AbstractCreature acrit) => "BTNL";

        /// <summary>
        /// Any of these names in a world file spawns this creature, so renaming the type alone does
        /// not break existing world files.
        /// </summary>
        public override IEnumerable<string> WorldFileAliases() => new[] { "BabyTunnelLizard", "babytunnel", "babytunnellizard" };

        public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction() => new[]
        {
            DevInterface.RoomAttractivenessPanel.Category.Lizards,
            DevInterface.RoomAttractivenessPanel.Category.LikesInside,
        };

        /// <summary>
        /// Starts from the Salamander template, so stats not overridden by the breed code follow
        /// the Salamander.
        /// </summary>
        public override CreatureTemplate CreateTemplate()
        {
            return LizardBreeds.BreedTemplate(Type, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Salamander), null, null, null);
        }

        /// <summary>
        /// Later calls for the same target may replace earlier ones, so order matters where one
        /// type is listed twice.
        /// </summary>
        public override void EstablishRelationships()
        {
            // BabyTunnel
            var self = new Relationships(Type);
            self.Fears(CreatureTemplate.Type.LizardTemplate); // Fears lizards.
            // Predation weights run from 0 to 1; 0.5 makes this a middling meal for lizards.
            self.EatenBy(CreatureTemplate.Type.LizardTemplate, 0.5f); // Eaten by lizards.
            self.Fears(CreatureTemplateType.TunnelLizard); // Fears other tunnel lizards.
            self.Ignores(Type); // Ignores other babytunnellizards.
            // Slugcat relationship is decided at runtime by the AI, with 0.6 as its strength.
            self.HasDynamicRelationship(CreatureTemplate.Type.Slugcat, 0.6f); // Dynamic relationship with slugcats.
            self.Fears(CreatureTemplate.Type.Vulture); // Fears vultures.
            self.Fears(CreatureTemplate.Type.KingVulture); // Fears king vultures.
            // Food
            self.Eats(CreatureTemplate.Type.TubeWorm, 0.025f); // Eats tube worms.
            self.Eats(CreatureTemplate.Type.CicadaA, 0.05f); // Eats cicadas.
            self.Eats(CreatureTemplate.Type.LanternMouse, 0.3f); // Eats lantern mices.
            self.Fears(CreatureTemplate.Type.BigSpider); // Fears big spiders
            self.Eats(CreatureTemplate.Type.EggBug, 0.45f); // Eats egg bugs.
            self.Eats(CreatureTemplate.Type.JetFish, 0.1f); // Eats jet fish.
            self.Fears(CreatureTemplate.Type.BigEel);  // Fears big eels.
            self.Fears(CreatureTemplate.Type.Centipede); // Fears centipede
            self.Eats(CreatureTemplate.Type.BigNeedleWorm, 0.25f); // Eats big needleworms
            self.Fears(CreatureTemplate.Type.DaddyLongLegs); // Fears daddylonglegs
            self.Eats(CreatureTemplate.Type.SmallNeedleWorm, 0.3f); // Eats small needleworms
            self.Fears(CreatureTemplate.Type.DropBug); // Fears drop bugs.
            self.Fears(CreatureTemplate.Type.RedCentipede); // Fears red centipedes.
            self.Fears(CreatureTemplate.Type.TentaclePlant); // Fears tentacle plants.
            self.Eats(CreatureTemplate.Type.Hazer, 0.15f); // Eats hazers
            // Fed by
            self.FearedBy(CreatureTemplate.Type.LanternMouse, 0.7f); // Feared by lantern mouses.
            self.EatenBy(CreatureTemplate.Type.Vulture, 0.5f); // Fed upon by vultures.
            self.FearedBy(CreatureTemplate.Type.CicadaA, 0.3f); // Feared by cicadas.
            self.FearedBy(CreatureTemplate.Type.JetFish, 0.2f); // Feared by jetfish.
            self.FearedBy(CreatureTemplate.Type.Slugcat); // Feared by slugcats.
            self.EatenBy(CreatureTemplate.Type.BigSpider, 0.3f); // Fed by spiders
            self.EatenBy(CreatureTemplate.Type.DaddyLongLegs); // Eaten by daddylonglegs
            self.PlaysWith(CreatureTemplate.Type.Scavenger, 0.5f); // Plays with scavs.
            self.EatenBy(CreatureTemplateType.TunnelLizard, 0.5f); // Fed upon by tunnels.
            // Both pack entries reference another mod's types, so that mod must be loaded first or
            // these fields are unavailable.
            self.IsInPack(TheFriend.CreatureTemplateType.MotherLizard, 1f); // Pack member of the mother lizard
            self.IsInPack(TheFriend.CreatureTemplateType.YoungLizard, 1f); // Pack member of the young lizard
            // Listed after PlaysWith for scavengers, which can override that entry.
            self.UncomfortableAround(CreatureTemplate.Type.Scavenger); // Uncomfortable around scavengers
        }

        // Spawn appropriate style AI
        public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) => new BabyTunnelAI.BabyTunnelLizardAI(acrit, acrit.world);

        // Spawn the creature
        public override Creature CreateRealizedCreature(AbstractCreature acrit) => new Lizard(acrit, acrit.world);

        // Spawn the creature state
        public override CreatureState CreateState(AbstractCreature acrit) => new LizardState(acrit);

        // You can preload all resources for your creature here
        public override void LoadResources(RainWorld rainWorld)
        {
        }

        // If a mod is removed from the game, creatures still saved in user saves will be replaced by this
        public override CreatureTemplate.Type ArenaFallback() => CreatureTemplate.Type.Salamander;
    }
}
