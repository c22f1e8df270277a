/*
 * Gives baby tunnel lizards an AI that, after the normal lizard AI update, steers them toward
 * tracked mother lizards unless they are following a friend.
 */
using UnityEngine;

namespace Tunnel;

internal class BabyTunnelAI
{
    internal class BabyTunnelLizardAI : LizardAI
    {
        public BabyTunnelLizardAI(AbstractCreature crit, World world) : base(crit, world) { }

        public override void Update()
        {
            base.Update();
            if (behavior != Behavior.FollowFriend)
            {
                // With several mothers tracked, each one overwrites the destination, so the last
                // in tracker order wins.
                for (int i = 0; i < tracker.CreaturesCount; i++)
                {
                    if (tracker.GetRep(i).representedCreature.creatureTemplate.type == TheFriend.CreatureTemplateType.MotherLizard)
                    {
                        creature.abstractAI.SetDestination(tracker.GetRep(i).representedCreature.pos);
                    }
                }
            }
        }
    }
}
