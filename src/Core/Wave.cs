using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Components;
using Core.Controllers;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using Core.Levels;
using GameplayInterface;
using Policies;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Core
{
    /// <summary>
    /// Run and wave controller. StartNewGame sets up a run; each counted placement spends a turn
    /// and, once the turns run out, the wave king attacks. Its routines run on the Routine host,
    /// owned by the run's instance.
    /// </summary>
    public class Wave
    {
        private const string OPTIONS_PATH = "Levels/WaveOptions";

        private static Wave m_Instance;
        private static bool m_AlliesReady, m_EnemiesReady, m_RunEnded;

        private readonly WaveEffectProcessor m_EffectProcessor = new WaveEffectProcessor();

        public static WaveData Data { get; private set; }
        public static WaveOptionsSo Options { get; private set; }
        public static KingAffection PlayerKing { get; private set; }
        public static KingAffection WaveKing { get; private set; }
        public static KingAffection LastWaveKing { get; private set; }
        public static DeckSo PlayerDeck { get; private set; }
        public static WaveType Type { get; private set; }

        public static List<Entity> Allies { get; private set; } = new List<Entity>();
        public static List<Entity> Enemies { get; private set; } = new List<Entity>();
        public static List<Entity> Entities { get; private set; } = new List<Entity>();
        public static List<Troop> PlayerMeleeTroops { get; private set; } = new List<Troop>();
        public static List<Troop> EnemyMeleeTroops { get; private set; } = new List<Troop>();

        public static int AlliesAlive { get; set; }
        public static int EnemiesAlive { get; private set; }

        /// <summary>
        /// True during a merchant day; read before the wave ends, since ending it moves the day on.
        /// </summary>
        public static bool ShowMerchantOnWaveEnd => GetWaveType(Data.Wave) == WaveType.Merchant;

        public static event Action<WaveType> Begin;
        public static event Action PreEnd;
        public static event Action End;
        public static event Action<bool> OnEntityDeath;

        private Wave()
        {
            m_EffectProcessor.SetController(this);
        }

        #region Run
        /// <summary>
        /// New run for kings[kingIndex]: half of the other kings start as enemies, the saved cheats
        /// give the first wave and coins, then sceneName loads.
        /// </summary>
        public static void StartNewGame(int kingIndex, KingCollectionSo kings, string sceneName)
        {
            SaveSettings settings = SaveSettings.Instance;

            m_Instance = new Wave();
            m_RunEnded = false;
            Begin = null;
            PreEnd = null;
            End = null;
            OnEntityDeath = null;

            Options = Resources.Load<WaveOptionsSo>(OPTIONS_PATH);

            KingSo player = kings[kingIndex];
            PlayerKing = new KingAffection { Name = player.name, Scriptable = player };
            PlayerDeck = Object.Instantiate(player.Deck);

            KingAffection[] rivals = Options.Kings.GroupArray
                .Where(king => king != player)
                .OrderBy(king => Random.Range(0f, 1f))
                .Select(king => new KingAffection { Name = king.name, Scriptable = king })
                .ToArray();
            for (int i = 0; i < (rivals.Length + 1) / 2; i++)
                rivals[i].IsEnemy = true;

            Data = new WaveData(settings.START_WAVE, settings.START_COINS, rivals);
            Data.ResetTurnsLeft();
            PolicyVariables.Instance = new PolicyVariables();

            WaveKing = LastWaveKing = GetEnemyKings()[0];

            Scene.Begin(sceneName)
                .SetStyle(LoadStyle.AfterTransition)
                .SetTransition(TransitionStyle.Fade, Color.black, 0.5f)
                .Load();
        }

        /// <summary>
        /// The enemy kings; when none is left the player's own king rebels.
        /// </summary>
        public static KingAffection[] GetEnemyKings()
        {
            KingAffection[] enemies = Data.EnemyKings.ToArray();
            return enemies.Length > 0 ? enemies : new[] { PlayerKing };
        }

        /// <summary>
        /// Day = wave + 1: a policy every PolicyChoosingWave days, else a merchant or a diplomat on
        /// their day counts.
        /// </summary>
        public static WaveType GetWaveType(int wave)
        {
            int day = wave + 1;

            if (day % Options.PolicyChoosingWave == 0)
                return WaveType.Policy;
            if (!Options.DisableMerchant && day % Options.MerchantDays == 0)
                return WaveType.Merchant;
            if (!Options.DisableDiplomat && day % Options.DiplomaticDays == 0)
                return WaveType.Diplomat;

            return WaveType.Battle;
        }

        public static void SwitchEnemyKings()
        {
            foreach (KingAffection king in Data.Kings)
            {
                if (king.IsEnemy)
                    king.BecomeFriends();
                else
                    king.BecomeEnemy();
            }
        }

        public static void GameOver()
        {
            EndRun();
        }

        /// <summary>
        /// Saves the run once and goes back to the main menu.
        /// </summary>
        private static void EndRun()
        {
            if (m_RunEnded)
                return;

            m_RunEnded = true;
            GameContainer.Create().Save();

            Scene.Begin("MainMenu")
                .SetStyle(LoadStyle.AfterTransition)
                .SetTransition(TransitionStyle.Fade, Color.black, 0.5f)
                .Load();
        }
        #endregion

        #region Wave
        /// <summary>
        /// Spends a turn; the last one starts the wave when waves are automatic.
        /// </summary>
        public static void PlacedCard()
        {
            if (Data.Running || Data.TurnsLeft <= 0)
                return;

            if (--Data.TurnsLeft > 0 || !Options.AutoWaves)
                return;

            Routine.Play("Wave", m_Instance.WaveRoutine(), m_Instance);
        }

        private IEnumerator WaveRoutine()
        {
            CardUI.SetState(UIState.None);

            yield return new WaitForSeconds(Options.TimeBeforeWave);

            KingAffection[] enemies = GetEnemyKings();
            WaveKing = enemies[Random.Range(0, enemies.Length)];

            // On a diplomat day the wave king first asks for money; DiplomatChoice goes on.
            if (GetWaveType(Data.Wave) == WaveType.Diplomat && WaveKing != PlayerKing)
                CardUI.SetState(UIState.Diplomat);
            else
                m_EffectProcessor.ProcessStartEffects(BeginBattle);
        }

        /// <summary>
        /// Money buys peace with the wave king for one wave's pay and skips the battle; Battle
        /// fights it.
        /// </summary>
        public static void DiplomatChoice(DiplomatOptions choice)
        {
            if (choice == DiplomatOptions.GiveMoney)
            {
                if (Data.Currency < Options.CurrencyPerWave)
                {
                    Audio.Sfx("Terrain_Cancel_Place").ForcePlay();
                    return;
                }

                Data.ModifyCurrencyBy(-Options.CurrencyPerWave);
                WaveKing.Money += (uint)Options.CurrencyPerWave;
                choice = DiplomatOptions.Accepted;
            }

            if (WaveKing.DiplomatChoice(choice) == DiplomatActions.Battle)
                m_Instance.m_EffectProcessor.ProcessStartEffects(BeginBattle);
            else
                EndWave(UIState.Shop, true);
        }

        private static void BeginBattle()
        {
            Type = WaveType.Battle;
            Allies = new List<Entity>();
            Enemies = new List<Entity>();
            Entities = new List<Entity>();
            PlayerMeleeTroops = new List<Troop>();
            EnemyMeleeTroops = new List<Troop>();
            AlliesAlive = 0;
            EnemiesAlive = 0;
            m_AlliesReady = false;
            m_EnemiesReady = false;

            foreach (KingdomArea area in Object.FindObjectsOfType<KingdomArea>())
                foreach (Entity entity in area.InPlot)
                    if (entity is Troop troop)
                        AddTroop(troop);

            SpawnEnemies();

            Data.Running = true;
            CardUI.SetState(UIState.Battle);
            CardUI.SetAttackingKing(WaveKing.Name);
            Begin?.Invoke(Type);
            GameplayUI.Instance.GetSubController<GameplayUI_BattleBar>().Show();
        }

        /// <summary>
        /// Buys the wave king's battlers with StartPoints * (wave + 1) ^ PointPow points and lines
        /// them up on a random formation; each difficulty level adds EnemyBoostDiff once.
        /// </summary>
        private static void SpawnEnemies()
        {
            TroopSo[] battlers = WaveKing.Scriptable.Deck.GetBattlers();
            float points = Options.StartPoints * Mathf.Pow(Data.Wave + 1, Options.PointPow);

            List<TroopSo> picks = new List<TroopSo>();
            TroopSo[] affordable;
            while ((affordable = battlers.Where(t => t.StartWave <= Data.Wave && t.Cost <= points).ToArray()).Length > 0)
            {
                TroopSo pick = affordable[Random.Range(0, affordable.Length)];
                picks.Add(pick);
                points -= Mathf.Max(pick.Cost, 1);
            }

            GameObject formation = Object.Instantiate(Options.Formations.GetRandom());
            Vector2[] positions = new AreaGrid(formation.GetComponentInChildren<FormationArea>()).GetPositions(picks.Count);
            Object.Destroy(formation);

            for (int i = 0; i < picks.Count; i++)
            {
                TroopSo copy = Object.Instantiate(picks[i]);
                copy.CardLevel = 1;

                Troop troop = Object.Instantiate(copy.ObjectPrefab).GetComponent<Troop>();
                troop.GetComponentInChildren<SpriteRenderer>().sprite = copy.GetSprite();
                troop.IsEnemy = true;
                troop.CardScriptable = copy;
                troop.Type = copy.Type;
                troop.Range = copy.Range;
                troop.Dificulty = copy.Dificulty;
                troop.SpawnPosition = positions[i];
                troop.GoToSpawn();
                troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
                troop.SetColor(WaveKing.Scriptable.KingColor);

                for (int d = 0; d < SaveSettings.Instance.DIFFICULTY_SELECTED; d++)
                    troop.IndividualBoost.Add(Options.EnemyBoostDiff);

                AddTroop(troop);
            }
        }

        /// <summary>
        /// Each troop holds its spawn point as its battle point.
        /// </summary>
        private static void AddTroop(Troop troop)
        {
            troop.TargetBattlePoint = troop.SpawnPosition;

            Entities.Add(troop);
            (troop.IsEnemy ? Enemies : Allies).Add(troop);
            if (troop.Range == EntityRange.Melee)
                (troop.IsEnemy ? EnemyMeleeTroops : PlayerMeleeTroops).Add(troop);

            if (troop.IsEnemy)
                EnemiesAlive++;
            else
                AlliesAlive++;
        }

        /// <summary>
        /// Combat starts once each side has a troop at its battle point; a side with none alive
        /// is ready already.
        /// </summary>
        public static void SetReady(bool isEnemy)
        {
            if (isEnemy)
                m_EnemiesReady = true;
            else
                m_AlliesReady = true;

            if (Data.Running && (m_AlliesReady || AlliesAlive <= 0) && (m_EnemiesReady || EnemiesAlive <= 0))
                Data.CombatOn = true;
        }

        /// <summary>
        /// The lists keep the dead; only the counters drop. The last enemy down wins the wave.
        /// </summary>
        public static void DiedEntity(Entity entity)
        {
            if (entity.IsEnemy)
                EnemiesAlive--;
            else
                AlliesAlive--;

            OnEntityDeath?.Invoke(entity.IsEnemy);

            if (!Data.Running)
                return;

            GameplayUI.Instance.GetSubController<GameplayUI_BattleBar>().UpdateBars();

            if (EnemiesAlive <= 0)
                EndWave(ShowMerchantOnWaveEnd ? UIState.Merchant : UIState.Shop, true);
        }

        /// <summary>
        /// The enemies reached the castle while lives are left: the wave still counts, and the
        /// castle's damage routine picks the next screen.
        /// </summary>
        public static void CompleteWave()
        {
            EndWave(UIState.None, true);
        }

        /// <summary>
        /// Stops the fight, runs the placed cards' end effects, then raises End and clears the
        /// wave's enemies left on the field. A completed wave pays CurrencyPerWave (when it was
        /// running) and moves to the next day; after the last one the run ends.
        /// </summary>
        public static void EndWave(UIState nextState, bool completed)
        {
            bool wasRunning = Data.Running;

            Data.Running = false;
            Data.CombatOn = false;
            PreEnd?.Invoke();

            m_Instance.m_EffectProcessor.ProcessEndEffects(() =>
            {
                End?.Invoke();
                foreach (Entity enemy in Enemies.Where(enemy => enemy != null))
                    Object.Destroy(enemy.gameObject);
                GameplayUI.Instance.GetSubController<GameplayUI_BattleBar>().Hide();
                LastWaveKing = WaveKing;

                if (completed)
                {
                    if (wasRunning)
                        Data.ModifyCurrencyBy(Options.CurrencyPerWave);

                    Data.SetWave(Data.Wave + 1);

                    if (Data.Wave >= Options.MaximumWaves)
                    {
                        EndRun();
                        return;
                    }
                }

                CardUI.SetState(nextState);
            });
        }
        #endregion
    }
}
