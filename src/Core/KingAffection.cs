/*
 * Tracks one king's standing with the player as a single IsEnemy flag and turns merchant and
 * diplomat choices into outcomes. Both choice methods change the flag only through BecomeFriends
 * and BecomeEnemy. Those two log and fire their callback only on an actual change, so repeated
 * calls fire it once.
 */
using System;
using Core.Entities;
using UnityEngine;

namespace Core
{
    [Serializable]
    public class KingAffection
    {
        public string Name;
        public uint Money;
        public uint Combats;
        public uint Merchants;
        public bool IsEnemy;
        public KingSo Scriptable;
        
        public Action<KingAffection> BecameFriends;
        public Action<KingAffection> BecameEnemies;
        public KingAffection() { }
        public KingAffection(Action<KingAffection> becameFriends, Action<KingAffection> becameEnemies)
        {
            BecameFriends = becameFriends;
            BecameEnemies = becameEnemies;
        }

        public MerchantActions MerchantChoice(MerchantOptions choice)
        {
            switch (choice)
            {
                case MerchantOptions.Nothing:
                    return MerchantActions.Nothing;
                case MerchantOptions.Ignore:
                    // Random.Range(0, 100) on ints returns 0 to 99, so values 0 to 50 pass, a 51%
                    // chance that a friendly king turns hostile and a battle follows.
                    if (IsEnemy == false && UnityEngine.Random.Range(0, 100) <= 50)
                    {
                        BecomeEnemy();
                        return MerchantActions.Battle;
                    }
                    return MerchantActions.Nothing;
                default:
                    // Any other enum value throws instead of returning an action.
                    throw new NotImplementedException("This options does not exist");
            }
        }
        
        public DiplomatActions DiplomatChoice(DiplomatOptions choice)
        {
            switch (choice)
            {
                case DiplomatOptions.Accepted:
                    // Random.Range(0, 100) on ints never exceeds 99, so this check always passes
                    // and an enemy king always becomes a friend on acceptance.
                    if(IsEnemy && UnityEngine.Random.Range(0, 100) <= 100) BecomeFriends();
                    return DiplomatActions.Nothing;
                case DiplomatOptions.Battle:
                    if(IsEnemy == false) BecomeEnemy();
                    // Battle is returned whether or not the king was already an enemy.
                    return DiplomatActions.Battle;
                default:
                    throw new NotImplementedException("This options does not exist");
            }
        }
        
        public void BecomeFriends()
        {
            if (!IsEnemy) return;
            
            // Scriptable must be set, because its name is read whenever the state actually
            // changes.
            Debug.LogWarning($"King '{Scriptable.name}' Became Friends with you");
            IsEnemy = false;
            BecameFriends?.Invoke(this);
        }
        
        public void BecomeEnemy()
        {
            if (IsEnemy) return;
            
            Debug.LogWarning($"King '{Scriptable.name}' Became Enemies with you");
            IsEnemy = true;
            BecameEnemies?.Invoke(this);
        }
    }
}
