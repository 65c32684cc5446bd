/*
 * A troop whose attack is the base attack plus a forced attack sound.
 */
using UnityEngine;

namespace Core.Entities
{
    public class Soldier : Troop
    {
        protected override void Attack()
        {
            base.Attack();
            Audio.Sfx("Attack_Soldier").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();
        }
    }
}
