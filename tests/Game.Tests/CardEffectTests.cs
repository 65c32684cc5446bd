using System.Linq;
using Core;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J24: the card effects a building's start effects run on its neighbours through the wave's effect processor.
    /// Consuming a troop (with the mangler), the explosion, thunder and projectile pools are seen in BuildingTests.
    /// </summary>
    public class CardEffectTests
    {
        [Fact]
        public void BeforeTheBattleABuildingsStartEffectsAddHasteAndStackTheTroopsOfItsNeighbour()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea troops = Kinds.Area(new Vector3(-3, 0), area);
            troops.SetCard(Kinds.Soldier);
            var frost = HandTests.Spell("Frost", new Boost(freeze: 1));
            troops.SetCard(frost);
            var building = Kinds.Card<BuildSo, Building>("Farm", Kinds.Stats(projectile: false));
            building.AdjacentTroopsPerTurn = 1;
            building.RandomAdjacentASpeedBoost = 1.5f;
            GameplayHud.SetField(building, "LibraryStacks", 2);
            Kinds.Place(area, building);

            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 10));
            // One more soldier, attacking at 2 - 1.5 of its delay, ...
            Assert.Equal((2, 2), (troops.InPlot.Count, Wave.AlliesAlive));
            Assert.All(troops.InPlot, soldier => Assert.Equal(0.5f * 0.5001f, soldier.EntityData.AttackDelay, 4));
            // ... and two rolls, each a stack of an effect used on the plot (its frost) or a puff of dust.
            int stacks = troops.InPlot[0].EntityData.FreezePower - 1;
            int dust = Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Dust_Particles"));
            Assert.Equal(2, stacks + dust);
            Assert.Equal(1 + stacks, troops.CardEffects.UsedCount(troops.CardEffects.GetCard("Frost")));
        }

        [Fact]
        public void TheHasteEffectSpeedsOneRandomNeighbourAStep()
        {
            KingdomArea area = Kinds.Run();
            KingdomArea[] plots = { Kinds.Area(new Vector3(-3, 0), area), Kinds.Area(new Vector3(1, 0), area) };
            foreach (KingdomArea plot in plots)
                plot.SetCard(Kinds.Soldier);
            var forest = Kinds.Card<BuildSo, Building>("Forest", Kinds.Stats(projectile: false));
            forest.RandomAdjacentASpeedBoost = 1.5f;
            Kinds.Place(area, forest);

            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 10));
            Assert.Single(plots, plot => plot.LocalBoost().AttackDelayBoost < 1f);
        }
    }
}
