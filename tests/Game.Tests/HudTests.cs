/*
 * Plays one wave of the gameplay fixture through to a loss and checks that the HUD follows the
 * static wave state. The run starts, the area and the castle are built, and the first hand card
 * dropped on the area starts the wave. From then on the attacking king label, the battle bar's
 * names, fill colour and slider values, and the life icons are read against Wave and PlayerLife.
 */
using System.Linq;
using Core;
using Core.Entities;
using Core.Kingdoms;
using Core.UIElements;
using GameplayInterface;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>J23: the HUD through a lost wave: the attacking king, the battle bar's kings and counts, the lives.</summary>
    public class HudTests
    {
        [Fact]
        public void TheAttackingKingTheBattleBarsAndTheLivesFollowALostWave()
        {
            GameplayScene.Boot();
            SaveSettings.Instance.START_WAVE = 4;
            // A slow, sturdy soldier: a second passes between its kills before the imps win.
            EntitySo soldier = Resources.Load<GameObject>("Units/Soldier").GetComponent<Entity>().Scriptable;
            (soldier.MaxHP, soldier.AttackDelay) = (200f, 1.5f);
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            GameplayScene.Castle();
            PlayerLife life = PlayerLife.Instance;
            // A white life colour makes Color.white the expected colour of the living icons at the
            // end.
            GameplayHud.SetField(life, "_lifeColor", Color.white);
            VisualElement root = Object.FindObjectOfType<CardUI>().GetComponent<UIDocument>().rootVisualElement;
            var bar = GameplayUI.Instance.GetSubController<GameplayUI_BattleBar>();
            Slider enemies = bar.Q<Slider>("EnemySlider"), allies = bar.Q<Slider>("PlayerSlider");

            // A card can only be dragged once CardUI is in its placing state.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
            // The enemy count at the wave's start is the base that the enemy slider is measured
            // against.
            int max = Wave.EnemiesAlive;
            Assert.Equal(Wave.WaveKing.Name, root.Q<UILabel>("AttackingKing").text);
            Assert.Equal((Wave.WaveKing.Name, "KingOfNothing"), (enemies.GetComponentInChildren<TMP_Text>().text, allies.GetComponentInChildren<TMP_Text>().text));
            // The kings share a colour, so the enemy's bar turns grey.
            Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1f), enemies.transform.Find("FillRect").GetComponent<Image>().color);

            Assert.True(GameplayScene.RunUntil(() => Wave.EnemiesAlive < max, 10));
            // The 1.2 s window is shorter than the soldier's 1.5 s attack delay, so no second kill
            // lands before the check. With max 5 and 4 alive the enemy slider must read 0.8, while
            // the player's slider stays full.
            Assert.True(GameplayScene.RunUntil(() => enemies.value == (float)Wave.EnemiesAlive / max && allies.value == 1f, 1.2f));

            // The lost wave costs one of the three lives. The bar is then hidden and only the
            // third icon is dead, with its colour left at default, which is clear.
            Assert.True(GameplayScene.RunUntil(() => life.HealthPoints == 2, 20));
            Assert.False(bar.gameObject.activeSelf);
            Assert.Equal(new[] { true, true, false }, life.GetComponentsInChildren<Animator>().Select(icon => icon.GetBool("IsAlive")));
            Assert.Equal(new[] { Color.white, Color.white, default }, life.GetComponentsInChildren<SpriteRenderer>().Select(icon => icon.color));
        }
    }
}
