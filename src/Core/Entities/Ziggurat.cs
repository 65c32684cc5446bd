/*
 * A castle whose attack spawns a friendly skeleton troop at the aimed point instead of dealing
 * damage, with a cap per wave. Each spawn clones the skeleton scriptable, sets its card level,
 * wires the troop to this building's area and settings, adds boosts, and starts it in battle mode.
 * The stat getters report the skeleton's level-boosted values.
 */
using Core.Itens;
using UnityEngine;

namespace Core.Entities
{
    public class Ziggurat : CastleBase
    {
        [SerializeField] private int m_InitialSkeletons = 9;
        [SerializeField] private TroopSo m_SkeletonSO;
        
        /// <summary>
        /// Counts spawns for the current wave and is reset in WaveBegin.
        /// </summary>
        public int SkeletonsSpawned { get; private set; }

        public int InitialSkeletons => m_InitialSkeletons;

        protected override void Attack(Vector2 target)
        {
            // The cap is (initial + current wave) × (1 + MAX_IMPS_MULTIPLY); for example, 9 with
            // wave 3 gives 12, or 24 when the multiplier is 1. The area must also allow a spawn.
            if (Area.CanSpawnSkeleton() == false || SkeletonsSpawned >= (m_InitialSkeletons + Wave.Data.Wave)* (1 + Policies.PolicyVariables.Instance.MAX_IMPS_MULTIPLY))
                return;
            
            SkeletonsSpawned ++;
            Audio.Sfx("Attack_KingOfBlood").SetNickname("KingOfBloodAttack").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
            
            // A clone, so setting CardLevel does not change the shared asset.
            var scriptable = Instantiate(m_SkeletonSO);
                scriptable.CardLevel = Area.Placed.CardLevel;
                
            var troop = Instantiate(m_SkeletonSO.ObjectPrefab).GetComponent<Troop>();
                troop.transform.position = target;
                troop.GetComponentInChildren<SpriteRenderer>().sprite = scriptable.GetSprite();
                
                troop.IsEnemy = false;
                
                troop.CardScriptable = scriptable;
                troop.Area = Area;
                troop.Type = Type;
                troop.Range = Range;
                troop.Dificulty = Dificulty;
                troop.SpawnPosition = SpawnPosition;
                // Tilts the troop to the camera's x rotation so its sprite faces the camera.
                troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0f, 0f);
                troop.AlwaysAttackNearest = true;
                
                // The level boost and the policy boost are both applied to this troop only.
                troop.IndividualBoost.AddRange(new[]
                {
                    scriptable.GetLevelBoost(),
                    Policies.PolicyVariables.Instance.WAR_HORNS_BOOST
                });

                if (SaveSettings.Instance.GODLIKE_CHEAT_ENABLED)
                    troop.IndividualBoost.Add(new Boost
                    (
                        20000,
                        20000,
                        20000,
                        2,
                        1f,
                        1f,
                        1f,
                        0,
                        0,
                        0,
                        1f,
                        1f
                    ));

            // The troop is registered with the area, then started in battle mode so it acts at
            // once.
            Area.AddTemporaryEntity(troop);
            troop.WaveBegin(WaveType.Battle);
        }

        public override void WaveBegin(WaveType waveType)
        {
            base.WaveBegin(waveType);
            SkeletonsSpawned = 0;
        }

        /// <summary>
        /// Stats shown for this castle are the skeleton's at the current card level; each call
        /// copies the scriptable and destroys the copy.
        /// </summary>
        public override float GetMaxHP()
        {
            var scriptable = Instantiate(m_SkeletonSO);
            scriptable.CardLevel = Area.Placed.CardLevel; 
            
            var maxHP = scriptable.Configuration.MaxHP * scriptable.GetLevelBoost().HPBoost;
            Destroy(scriptable);
            return maxHP;
        }

        public override float GetAttackSpeed()
        {
            var scriptable = Instantiate(m_SkeletonSO);
            scriptable.CardLevel = Area.Placed.CardLevel; 
            
            // Example: a delay of 2 with a boost of 0.5 gives 1 attack per second.
            var attackSpeed = 1f / (scriptable.Configuration.AttackDelay * scriptable.GetLevelBoost().AttackDelayBoost);
            Destroy(scriptable);
            return attackSpeed;
        }

        public override float GetAttackStrength()
        {
            var scriptable = Instantiate(m_SkeletonSO);
            scriptable.CardLevel = Area.Placed.CardLevel; 
            
            var attackStrength = scriptable.Configuration.AttackStrength * scriptable.GetLevelBoost().AttackStrengthBoost;
            Destroy(scriptable);
            return attackStrength;
        }

        /// <summary>
        /// HP is shown here, unlike the base castle, because the figure is the skeleton's HP.
        /// </summary>
        public override bool ShowHP()
        {
            return true;
        }
    }
}
