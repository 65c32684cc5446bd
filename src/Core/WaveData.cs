using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    /// <summary>
    /// State of one run: the wave index (day - 1), currency, turns left before the next wave and
    /// the rival kings' affections.
    /// </summary>
    public class WaveData
    {
        public bool Running { get; internal set; }
        public bool CombatOn { get; internal set; }
        public int Wave { get; private set; }
        public int Currency { get; private set; }
        public bool EndlessMode { get; }
        public int TurnsLeft { get; internal set; }
        public KingAffection[] Kings { get; private set; }

        public IEnumerable<KingAffection> EnemyKings => Kings.Where(king => king.IsEnemy);

        public WaveData(int wave, int currency, KingAffection[] kings)
        {
            Wave = wave;
            Currency = currency;
            Kings = kings;
        }

        public void SetWave(int wave)
        {
            Wave = wave;
        }

        /// <summary>
        /// Earnings also count toward the saved coin total; the sum stops at int.MaxValue.
        /// </summary>
        public void ModifyCurrencyBy(int amount)
        {
            Currency = (int)Math.Min((long)Currency + amount, int.MaxValue);

            if (amount > 0)
                SaveSettings.Instance.TOTAL_COINS += (ulong)amount;
        }

        /// <summary>
        /// Refills the turns only once they are used up, so entering Placing again before the
        /// wave keeps the turns already spent.
        /// </summary>
        public void ResetTurnsLeft()
        {
            if (TurnsLeft <= 0)
                TurnsLeft = Core.Wave.Options.TurnsPerWave;
        }

        /// <summary>
        /// The player's king when it owns the cards, else the rival that does; cards of no king
        /// count as the player's.
        /// </summary>
        public KingAffection GetKing(CardOwnership owner)
        {
            if (Core.Wave.PlayerKing.Scriptable.Castle.Owner == owner)
                return Core.Wave.PlayerKing;

            return Kings.FirstOrDefault(king => king.Scriptable.Castle.Owner == owner) ?? Core.Wave.PlayerKing;
        }
    }
}
