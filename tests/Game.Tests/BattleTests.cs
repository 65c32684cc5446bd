/*
 * Drives whole gameplay runs: boot, start a new game into the Gameplay scene, build the kingdom
 * area, drag the first hand card onto it and step frames until the wave runs, then check combat
 * outcomes. Unit and level settings are edited on assets loaded from Resources after the boot and
 * before StartNewGame, so the run spawns with them. The combat tests then reposition imps and call
 * Damage directly to get exact numbers. Each RunUntil is bounded by its time limit, and a false
 * result fails the assertion around it.
 */
using System;
using System.Linq;
using Core;
using Core.Entities;
using Core.Kingdoms;
using Core.Levels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J18: the battle wave, and the combat rules its fights rest on.</summary>
    public class BattleTests
    {
        /// <summary>
        /// Returns the Scriptable on the prefab's Entity; tests edit it in place before the run
        /// starts.
        /// </summary>
        private static EntitySo Stats(string unit) => Resources.Load<GameObject>("Units/" + unit).GetComponent<Entity>().Scriptable;

        /// <summary>
        /// A run of the soldier, its stats as <paramref name="soldier"/> sets them, placed against the points' worth of
        /// harmless imps, up to the wave's start; returns the soldier's area.
        /// </summary>
        private static KingdomArea Fight(Action<EntitySo> soldier, uint points)
        {
            GameplayScene.Boot();
            soldier(Stats("Soldier"));
            // Zero attack keeps the imps from hurting the soldier, so the soldier's health changes
            // only through what a test does.
            Stats("Imp").AttackStrength = 0f;
            // In these runs each point yields one imp: 2 give the two imps the crit test reads,
            // and 4 give the four the blast test places.
            Resources.Load<WaveOptionsSo>("Levels/WaveOptions").StartPoints = points;
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            GameplayScene.Effects();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
            return area;
        }

        [Fact]
        public void OnTheLastLifeTheFormationOutfightsTheGarrisonReachesTheCastleAndTheRunEndsSaved()
        {
            GameplayScene.Boot();
            SaveSettings.Instance.START_WAVE = 4;
            // The formation prefab moves to x = 4, so its spots lie right of x = 3, which the
            // count below filters on.
            Resources.Load<GameObject>("Levels/Formation").transform.position = new Vector3(4, 0);
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            GameplayScene.Castle();
            // With one life left, losing this wave ends the run.
            PlayerLife.Instance.SetLife(1);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);

            // Wave 4 buys 4 * 5 ^ 1.1 points of imps, each on its own spot of the formation.
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            // 4 x 5.87 = 23.5, giving 23 imps; Distinct proves that no two share a spot.
            Assert.Equal(23, Wave.Enemies.Select(enemy => enemy.SpawnPosition).Where(spot => spot.x > 3).Distinct().Count());
            Assert.True(GameplayScene.RunUntil(() => Wave.AlliesAlive == 0, 5));
            // All allies fell while 1 to 22 of the 23 imps still stand, so at least one imp died.
            Assert.InRange(Wave.EnemiesAlive, 1, 22);

            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10));
            Assert.Equal(0, PlayerLife.Instance.HealthPoints);
            Assert.Equal(5, Assert.Single(SaveSettings.Instance.GAME_STATISTICS).Wave);
        }

        [Fact]
        public void APointOffTheBattleGridIsNotCrowded()
        {
            Fight(soldier => { }, 5);
            Assert.False(Core.Grid.HasLotOfEnemies(new Vector3(10, 0)));
        }

        [Fact]
        public void ALostWavesEnemiesLeaveTheFieldAndTheNextWaveHoldsOnlyItsOwn()
        {
            GameplayScene.Boot();
            // One health point lets the imps, at full attack here, win the first wave and cost a
            // life.
            Stats("Soldier").MaxHP = 1f;
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            GameplayScene.Castle();
            GameplayScene.DayCycle();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => PlayerLife.Instance.HealthPoints == 2 && CardUI.State == UIState.Shop, 20));
            Assert.InRange(Wave.EnemiesAlive, 1, 4);
            // The surviving imps still count as alive in the wave, yet no enemy Troop is left in
            // the scene.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Troop>(), troop => troop.IsEnemy);

            (Stats("Soldier").MaxHP, Stats("Soldier").AttackStrength) = (400f, 10f);
            CardUI.CardsInStore[0].Btn.SendEvent(new UnityEngine.UIElements.ClickEvent());
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 5));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            // Every enemy the wave counts is a live enemy Troop in the scene, so none from the
            // lost wave are mixed in.
            Assert.Equal(Wave.EnemiesAlive, UnityEngine.Object.FindObjectsOfType<Troop>().Count(troop => troop.IsEnemy && troop.IsAlive));
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 30));
            // Wave won: no imps are left, health is still 2, and the wave counter is at 2.
            Assert.Equal((0, 2, 2), (Wave.EnemiesAlive, PlayerLife.Instance.HealthPoints, Wave.Data.Wave));
        }

        [Fact]
        public void AMeleeStrikeCritsStealsLifeFreezesAroundAndChainsThunder()
        {
            // Crit chance 1 makes every hit critical, and 2 points give two imps.
            KingdomArea area = Fight(s => (s.CriticalChance, s.CriticalMultiplier, s.LifeSteal, s.FreezePower, s.ThunderPower) = (1f, 3f, 0.5f, 1, 2), 2);
            Entity soldier = Wave.Allies[0];
            // Health 1 makes the stolen life easy to read: 1 + 30 / 2 = 16.
            soldier.CurrentHP = 1f;
            TMP_Text dealt = area.gameObject.QChilds<TMP_Text>("DamageTxt");
            Assert.True(GameplayScene.RunUntil(() => dealt.text != "0", 3));

            // 10 x 3 on the imp in reach and bolts of 2 then 1 down the chain; half the strike comes back as life, and
            // both imps within the freeze range take a stack.
            Assert.Equal(("33", 16f, 1, 1), (dealt.text, soldier.CurrentHP, Wave.Enemies[0].EntityData.ReceivedFreeze, Wave.Enemies[1].EntityData.ReceivedFreeze));
            // Imps start at 5 health, so the survivor at 3 to 4 took a bolt of 2 or 1.
            Assert.InRange(Wave.Enemies.Single(imp => imp.IsAlive).CurrentHP, 3f, 4f);
        }

        [Fact]
        public void AKillWithCombustionBurnsTheDeadsAlliesSteelCoatTakesAHitAndADeathWithExplosionPowerBlastsTheFoes()
        {
            Fight(s => (s.ExplosionPower, s.SteelCoatPower) = (2, 1), 4);
            Entity soldier = Wave.Allies[0];
            Entity[] imps = Wave.Enemies.ToArray();
            // The soldier sits 0.5 from imp 0, 0.9 from imp 2 and 2.0 from imp 3.
            soldier.transform.position = new Vector3(3, 0.5f);
            Vector3[] spots = { new(3, 0), new(3.5f, 0), new(3, 1.4f), new(3, 2.5f) };
            for (int i = 0; i < imps.Length; i++)
                imps[i].transform.position = spots[i];

            // A 10 hit with 2 stacks: 5 to each ally of the dead imp within 1.1, its killer spared.
            imps[0].Damage(10f, 0f, 2, soldier);
            // Imp 1, 0.5 from the dead imp, loses its 5 health. Imp 2, 1.4 away, is beyond 1.1 and
            // lives, and the soldier keeps its 30.
            Assert.Equal((30f, false, true), (soldier.CurrentHP, imps[1].IsAlive, imps[2].IsAlive));

            // The steel coat's stack cancels the first hit; explosion power 2 on 30 health: 6 to each foe in the blast,
            // and the body goes.
            soldier.Damage(100f);
            Assert.Equal(30f, soldier.CurrentHP);
            soldier.Damage(100f);
            Player.Step(1f / 30f);
            // The blast's 6 beat the 5 health of imp 2 at 0.9, while imp 3 at 2.0 is out of reach.
            // After the frame step, the destroyed soldier compares equal to null.
            Assert.Equal((false, true, 0, 1, true), (imps[2].IsAlive, imps[3].IsAlive, Wave.AlliesAlive, Wave.EnemiesAlive, soldier == null));
        }

        [Fact]
        public void ASplashHitsTheStruckOnesAlliesWithinTheShotsRangeAndNotItselfAgain()
        {
            Fight(s => { }, 3);
            Entity[] imps = Wave.Enemies.ToArray();
            Vector3[] spots = { new(3, 0), new(4.2f, 0), new(3, 2.5f) };
            // Every imp gets attack strength 2; imp 1 sits 1.2 from imp 0, and imp 2 sits 2.5
            // away.
            for (int i = 0; i < imps.Length; i++)
                (imps[i].transform.position, imps[i].EntityData.AttackStrength) = (spots[i], 2f);

            // A hit of 2 with a reach of 1 (colliders of radius 0.5): the imp 1.2 away takes the splash of 2, the struck
            // one only the hit.
            imps[0].Damage(2f, 1f);
            // 5 - 2 = 3 for the struck imp and the splashed one; imp 2, beyond the reach, keeps 5.
            Assert.Equal(new[] { 3f, 3f, 5f }, imps.Select(imp => imp.CurrentHP));
        }

        [Fact]
        public void AProjectileHitsWhenItLandsAndARangedStrikeHitsEveryFoeInReach()
        {
            // A 0.5 s projectile flight on a flat altitude curve, with the soldier stopping 2
            // away; one point gives one imp.
            Fight(s => (s.ProjectileBased, s.ProjDuration, s.AltitudeCurve, s.StopWalkDistance) = (true, 0.5f, AnimationCurve.Linear(0, 0, 1, 0), 2f), 1);
            Assert.True(GameplayScene.RunUntil(() => UnityEngine.Object.FindObjectOfType<Projectile>() != null, 3));
            float shot = Time.time;
            // While the shot is in flight, the imp still has its full 5 health.
            Assert.Equal(5f, Wave.Enemies[0].CurrentHP);
            Assert.True(GameplayScene.RunUntil(() => Wave.EnemiesAlive == 0, 1));
            // The imp died about 0.5 s after the projectile appeared, within a frame step.
            Assert.InRange(Time.time - shot, 0.45f, 0.55f);

            Fight(s =>
            {
                var circle = new GameObject("AtkCircle", typeof(Animation)) { tag = "AtkCircle" };
                // The circle is parented to the prefab itself, so every soldier spawned from it in
                // this run carries the tagged circle.
                circle.transform.SetParent(Resources.Load<GameObject>("Units/Soldier").transform);
                (s.IsRanged, s.AttackRange, s.StopWalkDistance) = (true, 2f, 1f);
            }, 4);
            Assert.True(GameplayScene.RunUntil(() => Wave.EnemiesAlive < 4, 3));
            // In the first frame that any imp falls, all four are gone: one ranged strike took
            // every imp within reach 2.
            Assert.Equal(0, Wave.EnemiesAlive);
        }
    }
}
