using System.Linq;
using Core;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J24: each building kind placed on a kingdom area acts in the wave as its code says.</summary>
    public class BuildingTests
    {
        [Fact]
        public void AProjectileBuildingSplashesEveryEnemyAroundItsImpact()
        {
            KingdomArea area = Kinds.Run();
            Kinds.Place(area, Kinds.Card<BuildSo, Building>("Tower", Kinds.Stats(strength: 10, delay: 10, splash: 3)));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));
            // The count is read before the shot that ends the wave.
            int enemies = Wave.EnemiesAlive;

            // One shot of 10 fells the four 5 HP imps around its impact and wins the wave.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            // The damage text counts the full 10 on each 5 HP imp: 4 x 10 = 40.
            Assert.Equal((4, $"{10 * enemies}"), (enemies, Kinds.Damage(area)));
        }

        [Fact]
        public void AScoutTowerPlacedAtLevelTwoShowsItsSecondSpritesAndShootsOneArrowALevelEachAtItsOwnEnemy()
        {
            KingdomArea area = Kinds.Run();
            var tower = Kinds.Card<BuildSo, ScoutTower>("ScoutTower", Kinds.Stats(strength: 10, delay: 10, splash: 3),
                t => new GameObject("Front", typeof(SpriteRenderer)).transform.SetParent(t.transform));
            // Card power 2 places the tower at level two.
            tower.CardPower = 2;
            Sprite[] Art(string side) => new[] { Resources.Load<Sprite>(side + "1"), Resources.Load<Sprite>(side + "2") };
            (tower.BuildSprites, tower.FrontBuildSprites) = (Art("Test/Back"), Art("Test/Front"));
            Kinds.Place(area, tower);
            // Index 1 of each sprite array is level two's art.
            Assert.Equal(new[] { tower.BuildSprites[1], tower.FrontBuildSprites[1] }, area.Holder.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            Player.Run(1f, 1f / 30f);
            // Two arrows, one per level, fell two imps at 10 each, so 20 is counted.
            Assert.Equal((2, "20"), (Wave.EnemiesAlive, Kinds.Damage(area)));
        }

        [Fact]
        public void AManglerFedANeighboursTroopAtTheWaveStartHitsTwoHarder()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            troops.SetCard(Kinds.Soldier);
            var mangler = Kinds.Card<BuildSo, Mangler>("Mangler", Kinds.Stats(strength: 3, delay: 10, splash: 3));
            // It consumes one troop from an adjacent area.
            mangler.ConsumeAdjacentTroops = 1;
            Kinds.Place(area, mangler);

            // The start effects run before the battle: the neighbour's only soldier is consumed and its plot cleared.
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            Assert.Equal((null, 0), (troops.Placed, Wave.AlliesAlive));

            // After its shake, one shot of 3 + 2 fells the 5 HP imps and leaves an explosion of the splash's size.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 2));
            // 3 + 2 = 5 fells each 5 HP imp, and the text counts 4 x 5 = 20.
            Assert.Equal("20", Kinds.Damage(area));
            Player.Run(0.5f, 1f / 30f);
            Transform explosion = Object.FindObjectOfType<CombustionEffect>().transform.GetChild(0);
            // The explosion's scale is 0.34 for each unit of splash, 1.02 for splash 3, and it is
            // inactive again after 0.5 s.
            Assert.Equal((false, 0.34f * 3), (explosion.gameObject.activeSelf, explosion.localScale.x));
        }

        [Fact]
        public void ASpireHealsTheWoundedAllyPastADeadOne()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            // Two soldiers, so that one can die before the wounded one.
            Kinds.Soldier.FTroopCount = 2;
            troops.SetCard(Kinds.Soldier);
            Kinds.Place(area, Kinds.Card<BuildSo, Spire>("Spire", Kinds.Stats(strength: 30, delay: 1)));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            Entity soldier = troops.InPlot[1];
            // 30 damage kills the first soldier, which has 30 HP.
            troops.InPlot[0].Damage(30);
            // This takes the second soldier from 30 HP to 10.
            soldier.Damage(20);
            // Its three rays a level all reach the only living wounded ally, past the dead one first among the allies:
            // 3 x 30 HP a second, for three frames.
            for (int i = 0; i < 3; i++)
                Player.Step(1f / 30f);
            // 3 rays x 30 HP/s x 3 frames of 1/30 s = 9, so 10 + 9 = 19.
            Assert.InRange(soldier.CurrentHP, 18.9f, 19.1f);
            Player.Run(0.5f, 1f / 30f);
            // Healing stops at the soldier's 30 HP maximum.
            Assert.Equal(30f, soldier.CurrentHP);
        }

        [Fact]
        public void ADemonsAltarSummonsADemonALevelAndAnAllysDeathStrengthensTheDemons()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            troops.SetCard(Kinds.Soldier);
            TroopSo demon = GameplayScene.Unit("Demon", 10f, 1f);
            demon.Configuration = demon.ObjectPrefab.GetComponent<Entity>().Scriptable;
            var altar = Kinds.Card<BuildSo, DemonsAltar>("DemonsAltar", Kinds.Stats(projectile: false), a =>
            {
                GameplayHud.SetField(a, "m_Demon", demon);
                GameplayHud.SetField(a, "m_BoostPerAlly", 2f);
            });
            // Card power 2 summons two demons.
            altar.CardPower = 2;
            Kinds.Place(area, altar);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));
            // One frame passes for the summons to appear.
            Player.Step(1f / 30f);

            Entity soldier = troops.InPlot[0];
            // The 3 allies are the soldier and two demons.
            Assert.Equal((3, 2), (Wave.AlliesAlive, area.Skeletons.Count));
            Assert.All(area.Skeletons, d => Assert.Equal(2, ((Troop)d).CardScriptable.CardLevel));

            soldier.Damage(100);
            // With m_BoostPerAlly at 2, one ally's death takes the altar's max HP to 20.
            Assert.Equal(20f, area.GetComponentInChildren<DemonsAltar>().GetMaxHP());
        }


        [Fact]
        public void ABuildingsAreaBoostReachesItsNeighboursTroopsAndACryptRaisesASkeletonForEachOneThatDies()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            troops.SetCard(Kinds.Soldier);
            BuildSo crypt = Kinds.Vault;
            crypt.FAEnabled = true;
            crypt.FAHPBoost = 2f;
            crypt.SkeletonOnDeath = true;
            Kinds.Place(area, crypt);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));
            Entity soldier = troops.InPlot[0];
            // The area HP boost of 2 doubles the soldier's 30 HP to 60.
            Assert.Equal(60f, soldier.CurrentHP);

            soldier.Damage(60f);
            Entity skeleton = Assert.Single(troops.Skeletons);
            // The only ally left is the skeleton, at level 1.
            Assert.Equal((1, 1), (Wave.AlliesAlive, ((Troop)skeleton).CardScriptable.CardLevel));
            Assert.InRange((skeleton.transform.position - soldier.transform.position).magnitude, 0f, 0.6f);
        }

        [Fact]
        public void AnAreaLevelEvolvesEachPlacedNeighbourInItsOwnPlotAndAnAreaBoostRemovedLeavesTheNeighbours()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            Kinds.Area(new Vector3(1, 0), area);
            // One more soldier per level, so level two holds two.
            Kinds.Soldier.MTroopCount = 1;
            troops.SetCard(Kinds.Soldier);

            area.AddAreaLevel(1);
            // The area's own plot stays empty; only the neighbour with a card evolves.
            Assert.Equal((2, 2, 0), (troops.Placed.CardLevel, troops.InPlot.Count, area.InPlot.Count));
            Assert.All(troops.InPlot, soldier => Assert.Same(troops, soldier.Area));

            var boost = new Boost(hp: 2f);
            area.AddAreaBoost(Kinds.Soldier, boost, boost);
            area.RemoveAreaBoost(boost);
            // The first removal matches by reference and the second by predicate; once both are
            // gone, the remaining HP boost is 1.
            area.RemoveAreaBoost(b => b.HPBoost == 2f);
            Assert.Equal(1f, troops.RemoteBoost().HPBoost);
        }

        [Fact]
        public void ALevelBoostCarriesTheCardsExplosionAndSteelCoatStacks()
        {
            var card = UnityEngine.ScriptableObject.CreateInstance<TroopSo>();
            card.MExplosionBoost = 1;
            card.MSteelCoatBoost = 2;
            card.CardLevel = 3;
            Boost boost = card.GetLevelBoost();
            // Each stack is multiplied by the level less one: 1 x 2 = 2 and 2 x 2 = 4.
            Assert.Equal((2, 4), (boost.ExplosionBoost, boost.SteelCoatBoost));
        }

        // The imps stand at x = 4 +- 1/6 (colliders of radius 0.5): aimed at (4, -1.5), a reach of 1 takes the two lower ones, 1.2 all four.
        private static readonly Vector2 Below = new Vector2(4f, -1.5f);

        [Fact]
        public void TheFireBombCastleBlastsWhereAimedAfterItsFlightWiderALevelAndACastleCardRecoversLives()
        {
            Kinds.Run();
            var castle = Kinds.Castle<Castle>(Kinds.Stats(strength: 10, delay: 10, splash: 1), CardOwnership.KingOfNothing);
            PlayerLife.Instance.SetLife(1);
            // The player's castle card lands on the castle's own area.
            Kinds.Place(castle.Area, Wave.PlayerKing.Scriptable.Castle);
            Assert.Equal((2, 3), (castle.Area.Placed.CardLevel, PlayerLife.Instance.HealthPoints));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            GameplayScene.Mouse(Below, true);
            Player.Run(0.5f, 1f / 30f);
            // After 0.5 s the bomb is still in flight and all four imps stand.
            Assert.Equal(4, Wave.EnemiesAlive);
            // At level two the blast reaches wider than splash 1's two lower imps and takes all
            // four.
            Assert.True(GameplayScene.RunUntil(() => Wave.EnemiesAlive == 0, 0.5f));
            GameplayScene.Mouse(Below, false);
        }

        [Fact]
        public void TheLightningCastleStrikesAtOnceWithinItsReach()
        {
            KingdomArea area = Kinds.Run();
            Kinds.Castle<Citadel>(Kinds.Stats(strength: 3, delay: 10, splash: 1), CardOwnership.KingOfSpells);
            Kinds.Place(area, Kinds.Vault);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            GameplayScene.Mouse(Below, true);
            Player.Step(1f / 30f);
            Player.Step(1f / 30f);
            GameplayScene.Mouse(Below, false);
            // A reach of 1 strikes only the two lower imps, each from 5 HP down to 2.
            Assert.Equal(new[] { 2f, 2f, 5f, 5f }, Wave.Enemies.Select(e => e.CurrentHP).OrderBy(hp => hp));
            Assert.Equal(11, Object.FindObjectOfType<ThunderEffect>().transform.childCount);
        }

        [Fact]
        public void TheGoldCastleKillsWhatItStrikesForItsGoldAndNotWithoutIt()
        {
            Kinds.Run();
            Kinds.Castle<Wat>(Kinds.Stats(delay: 0.1f, splash: 1), CardOwnership.KingOfCoins);
            // ModifyCurrencyBy takes a change, so this sets the coins to exactly 15.
            Wave.Data.ModifyCurrencyBy(15 - Wave.Data.Currency);
            Kinds.Place(Kinds.Area(new Vector3(-3, 0)), Kinds.Soldier);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            // While allies live, a strike aimed off the friendly attack area is refused.
            GameplayScene.Mouse(new Vector2(4, 12), true);
            Player.Step(1f / 30f);
            Assert.Equal(15, Wave.Data.Currency);
            GameplayScene.Mouse(Below, true);
            Player.Run(0.5f, 1f / 30f);
            GameplayScene.Mouse(Below, false);
            // Striking the two lower imps in reach spends 10 of the 15 coins.
            Assert.Equal((5, 2), (Wave.Data.Currency, Wave.EnemiesAlive));
        }

        [Fact]
        public void TheSummoningCastleRaisesASkeletonWhereAimedUpToItsCap()
        {
            KingdomArea area = Kinds.Run();
            var castle = Kinds.Castle<Ziggurat>(Kinds.Stats(delay: 0.1f), CardOwnership.KingOfBlood, z =>
            {
                GameplayHud.SetField(z, "m_SkeletonSO", Core.Game.GetTroop("Skeleton"));
                // One initial skeleton is the cap for wave 0.
                GameplayHud.SetField(z, "m_InitialSkeletons", 1);
            });
            Kinds.Place(area, Kinds.Vault);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.CombatOn, 5));

            // (1 initial + wave 0) skeletons a wave.
            GameplayScene.Mouse(new Vector2(2, 0), true);
            Player.Step(1f / 30f);
            // The skeleton rises within 0.2 of the aimed point.
            Assert.InRange((castle.Area.Skeletons[0].transform.position - new Vector3(2, 0)).magnitude, 0f, 0.2f);
            Player.Run(0.5f, 1f / 30f);
            GameplayScene.Mouse(new Vector2(2, 0), false);
            // Holding the aim for a further 0.5 s raises no second skeleton, and the one ally is
            // that skeleton.
            Assert.Equal((1, 1), (castle.SkeletonsSpawned, Wave.AlliesAlive));
        }
    }
}
