namespace Core
{
    /// <summary>
    /// Base attribute class, attributes values
    /// </summary>
    [System.Serializable]
    public class EntityData
    {
        #region Properties
        /// <summary>
        /// HP points
        /// </summary>
        public float MaxHP { get; set; }
        /// <summary>
        /// LifeSteal % Curr Attack
        /// </summary>
        public float LifeSteal { get; set; }          // % Damage RollBack
        /// <summary>
        /// Unit of movement per second
        /// </summary>
        public float WalkSpeed { get; set; }
        /// <summary>
        /// Unit damage per attack. Checker: <see cref="Entities.Entity.CalculateDamage"/>
        /// </summary>
        public float AttackStrength { get; set; }     // Unit dmg
        /// <summary>
        /// Base attack delay. Full attack delay: <see cref="Entities.Entity.AtkDelay"/>
        /// </summary>
        public float AttackDelay { get; set; }          // Attack Speed
        /// <summary>
        /// damage increase per critical.
        /// </summary>
        public float CritMultiplier { get; set; }     // % Dmg Mult
        /// <summary>
        /// Critical % chance.
        /// </summary>
        public float CriticalChance { get; set; }     // % Crit Chance
        /// <summary>
        /// Stacking freeze occurences
        /// </summary>
        public int FreezePower { get; set; }
        /// <summary>
        /// Stacking thunder occurences
        /// </summary>
        public int ThunderPower { get; set; }
        /// <summary>
        /// Strenght of the combustion explosion. Wave: <see cref="CombustionEffect"/>, Damage: <see cref="Entities.Entity.CalculateDamage"/>
        /// </summary>
        public int CombustionPower { get; set; }
        /// <summary>
        /// Strenght of the explosion. Damage: <see cref="Entities.Entity.CalculateDamage"/>.
        /// </summary>
        public int ExplosionPower { get; set; }
        /// <summary>
        /// Stacking steel occurencies
        /// </summary>
        public int SteelCoatPower { get; set; }
        /// <summary>
        /// Freezer Area of effect. [1] = no AOE.
        /// </summary>
        public float FreezeRange { get; set; }
        /// <summary>
        /// Combustion's AOE. [1] = no AOE. Wave: <see cref="CombustionEffect"/>, Damage: <see cref="Entities.Entity.CalculateDamage"/>
        /// </summary>
        public float CombustionRange { get; set; }
        /// <summary>
        /// Received frozen occurrencies. <see cref="Entities.King.SimulateGeneralAction"/>.
        /// </summary>
        public int ReceivedFreeze { get; set; }
        #endregion

        /// <summary>
        /// The range fields are derived from the power stacks rather than passed in. A power of 0
        /// gives range 0, 1 gives 1, and 3 gives 1.2.
        /// </summary>
        public EntityData(
            float maxHp, float lifeSteal, float walkSpeed,
            float atkStrength, float atkDelay, float critMultiplier, float critChance,
            int freezePower, int thunderPower, int combustionPower, int explosionPower, int steelCoat)
        {
            MaxHP = maxHp;
            LifeSteal = lifeSteal;
            WalkSpeed = walkSpeed;
            AttackStrength = atkStrength;
            AttackDelay = atkDelay;
            CritMultiplier = critMultiplier;
            CriticalChance = critChance;
            FreezePower = freezePower;
            ThunderPower = thunderPower;
            CombustionPower = combustionPower;
            FreezeRange = FreezePower == 0 ? 0 : 1 + ((FreezePower - 1) * 0.1f);
            CombustionRange = CombustionPower == 0 ? 0 : 1 + ((CombustionPower - 1) * 0.1f);
            ExplosionPower = explosionPower;
            SteelCoatPower = steelCoat;
            ReceivedFreeze = 0;
        }

        /// <summary>
        /// Freeze received accumulates across calls and is never reset in this class.
        /// </summary>
        public void NegativeEffects(int receivedFreeze = 0)
        {
            ReceivedFreeze += receivedFreeze;
        }

        public override string ToString()
        {
            string data = "";

            data += $"HP {MaxHP}\n";
            data += $"LifeSteal {LifeSteal}\n";
            data += $"WalkSpeed {WalkSpeed}\n";
            data += $"A.Strength {AttackStrength}\n";
            data += $"A.Delay {AttackDelay}\n";
            data += $"Crit.Multiplier {CritMultiplier}\n";
            data += $"Crit.Chance {CriticalChance}\n";
            data += $"FreezeStacks {FreezePower}\n";
            data += $"ThunderStacks {ThunderPower}\n";
            data += $"CombustionStacks {CombustionPower}\n";
            data += $"CombustionRange {CombustionRange}\n";
            data += $"ExplosionStacks {ExplosionPower}\n";
            data += $"SteelCoatStacks {SteelCoatPower}\n";

            return data;
        }
    }
}
