/*
 * Troop whose every attack runs the base attack and then forces the Attack_Warlock sound.
 */
using UnityEngine;

namespace Core.Entities
{
    public class Warlock : Troop
    {
        protected override void Attack()
        {
            base.Attack();
            Audio.Sfx("Attack_Warlock").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();
        }
    }
}
