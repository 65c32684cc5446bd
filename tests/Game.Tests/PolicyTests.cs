/*
 * Applies each policy asset straight to a fresh run and checks the change its test names. Each
 * test sets up a run through Kinds.Run, applies one policy, places a card or unit where needed,
 * and steps the game until the wave or combat state it checks. Every test but the first applies
 * the policy before the placement or drag it measures.
 */
using System.Linq;
using Core;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using Policies;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J24: each shipped policy, applied as a chosen policy card applies it, changes the run as its code says.</summary>
    public class PolicyTests
    {
        /// <summary>
        /// A wrong name makes Resources.Load return null, and the Apply call then throws.
        /// </summary>
        private static void Apply(string policy) => Resources.Load<Policy>("Policies/" + policy).Apply();

        [Fact]
        public void ReinforceFillsEveryEmptyPlotWithSoldiers()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea built = Kinds.Area(new Vector3(-3, 0), area);
            // One plot stays empty and the other holds a Vault, so the checks below show that only
            // the empty plot receives a Soldier.
            built.SetCard(Kinds.Vault);

            Apply("Reinforce");
            Assert.True(area.IsTroop && area.Placed.Equals(Kinds.Soldier));
            Assert.Equal((1, true), (area.InPlot.Count, built.IsBuilding));
        }

        [Fact]
        public void ResilienceDoublesTheHPOfTheTroopsInTheWave()
        {
            KingdomArea area = Kinds.Run();
            Apply("Resilience");
            Kinds.Place(area, Kinds.Soldier);

            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            // Every imp keeps 5 HP, so only the allied troop gets the 60.
            Assert.Equal((60f, 60f), (area.InPlot[0].EntityData.MaxHP, area.InPlot[0].CurrentHP));
            Assert.All(Wave.Enemies, imp => Assert.Equal(5f, imp.CurrentHP));
        }

        [Fact]
        public void SalvageTriplesThePitsCoins()
        {
            Kinds.Run();
            ThePit pit = GameplayScene.Pit(new Vector2(2, 0));
            Apply("Salvage");
            int coins = Wave.Data.Currency;

            GameplayScene.Drag(CardUI._onHandCards[0], pit.transform.position);
            // For example, with a PitCurrency of 2 the balance would rise by 6.
            Assert.Equal(coins + 3 * Wave.Options.PitCurrency, Wave.Data.Currency);
        }

        [Fact]
        public void SpikesSendAQuarterOfEachHitBackToTheEnemyAttacker()
        {
            KingdomArea area = Kinds.Run();
            Apply("Spikes");
            Kinds.Place(area, GameplayScene.Unit("Wall", 100f, 0f));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));
            Assert.True(GameplayScene.RunUntil(() => area.InPlot[0].CurrentHP <= 96f, 10));

            float taken = 100f - area.InPlot[0].CurrentHP;
            // Imps start at 5 HP, so their summed loss is the reflected damage: a wall at 96 HP
            // expects 1 in total, compared to three decimals.
            Assert.Equal(0.25f * taken, Wave.Enemies.Sum(imp => 5f - imp.CurrentHP), 3);
        }

        [Fact]
        public void SwiftfireMakesTowersShootEveryFourFifthsOfTheirDelay()
        {
            KingdomArea area = Kinds.Run();
            Apply("Swiftfire");
            Kinds.Place(area, Kinds.Card<BuildSo, Building>("Tower", Kinds.Stats(strength: 1, delay: 1, splash: 3)));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            // Shots at 0, 0.8 and 1.6 s (at 0 and 1 s without it), 1.25 a second as its plot shows.
            Player.Run(1.9f, 1f / 30f);
            // Three shots of strength 1 leave every 5 HP imp at 2.
            Assert.All(Wave.Enemies, imp => Assert.Equal(2f, imp.CurrentHP));
            // The rate is 1 / (0.8 × the 1 s delay) = 1.25.
            Assert.Equal(1.25f, area.Placed.GetAttackSpeed(), 3);
        }

        [Fact]
        public void TempestMakesTheLightningCastleStrikeRandomEnemiesByItselfTwiceAsOften()
        {
            KingdomArea area = Kinds.Run();
            Kinds.Castle<Citadel>(Kinds.Stats(strength: 3, delay: 1, splash: 0.1f), CardOwnership.KingOfSpells);
            Apply("Tempest");
            Kinds.Place(area, Kinds.Vault);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            // Every strike hits the four packed 5 HP imps for 3: the second, half a delay later, fells them.
            Player.Step(1f / 30f);
            // The first strike lands within a frame of combat starting, with only a Vault placed:
            // 5 − 3 = 2.
            Assert.All(Wave.Enemies, imp => Assert.Equal(2f, imp.CurrentHP));
            // A second strike within 0.7 s shows the interval is below the 1 s delay.
            Assert.True(GameplayScene.RunUntil(() => Wave.EnemiesAlive == 0, 0.7f));
        }

        [Fact]
        public void WarHornsStrengthenSummonedUnits()
        {
            KingdomArea area = Kinds.Run();
            var castle = Kinds.Castle<Ziggurat>(Kinds.Stats(delay: 10), CardOwnership.KingOfBlood,
                z => GameplayHud.SetField(z, "m_SkeletonSO", Core.Game.GetTroop("Skeleton")));
            Apply("WarHorns");
            Kinds.Place(area, Kinds.Vault);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            GameplayScene.Mouse(new Vector2(2, 0), true);
            // A press and release at one point summons a single skeleton.
            GameplayScene.Mouse(new Vector2(2, 0), false);
            Entity skeleton = Assert.Single(castle.Area.Skeletons);
            Assert.Equal((30f, 7.5f), (skeleton.EntityData.MaxHP, skeleton.EntityData.AttackStrength));
        }
    }
}
