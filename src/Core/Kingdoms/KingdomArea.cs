/*
 * Manages one plot of the kingdom map: the copy of the card placed on it, the entities spawned in
 * it, and two boost lists, one from cards played here and one pushed by adjacent plots. Static
 * CardUI events drive it. Dragging and MouseOver set sorting order and tint, CanPlace checks the
 * selected card, and PlaceEvent hands an accepted drop to SetCard. SetCard then instantiates,
 * evolves, levels or casts the card. Wave events fade the plot out at wave start. At wave end they
 * remove temporary skeletons, destroy troop entities and call Regen with the troop count saved
 * when the wave began. Awake creates the lists, CardEffects and Skeletons that most other methods
 * dereference.
 */
using Core.Entities;
using Core.Itens;
using Core.Popups;
using GameplayInterface;
using Policies;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Core.Kingdoms
{
    /// <summary>
    /// Awake caches the required SpriteRenderer and its starting colour, and every tint, fade and
    /// sorting change goes through it.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class KingdomArea : MonoBehaviour
    {
        /// <summary>
        /// The centre, in local space, of the rectangle troops are laid out in. With _size it gives
        /// MinCoord and MaxCoord; offset (0,0) and size (2,1) give Min (-1,-0.5) and Max (1,0.5).
        /// </summary>
        [SerializeField] private Vector2 _offset;
        /// <summary>
        /// Added to the transform's Euler rotation when OrganizeEntities builds the matrix that
        /// maps grid slots to world positions.
        /// </summary>
        [SerializeField] private Vector3 _rotateAngle;
        /// <summary>
        /// A local point that ShowPopup turns into a world position with TransformPoint to anchor
        /// the terrain popup.
        /// </summary>
        [Space,SerializeField] private Vector2 m_PopupOffset;

        /// <summary>
        /// HDR tints written to the material's "_Tint" property. _onHover marks a hovered or
        /// droppable plot, and _onCannotHover marks a refused drop or destroy.
        /// </summary>
        [SerializeField, ColorUsage(true, true)] private Color _onHover;
        [SerializeField, ColorUsage(true, true)] private Color _onCannotHover;

        [Space, SerializeField] private GameObject _holder;


        /// <summary>
        /// Damage summed by AddDamage and zeroed in Awake and at each wave start;
        /// UpdateTotalDamageText shows it rounded to a whole number.
        /// </summary>
        private float m_TotalDamage;

        

        /// <summary>
        /// While true, HidePopup does nothing, and ShowPopup returns early if a popup already
        /// exists.
        /// </summary>
        public bool ForcePopup { get; set; } = false;
        private bool m_IsMouseOver = false;
        /// <summary>
        /// True from the start of the popup coroutine until the popup is built. PopupOnScreen
        /// counts it, so repeated MouseOver calls during the delay do not queue another popup.
        /// </summary>
        public bool m_SpawningPopup = false;
        /// <summary>
        /// Set by Wave.Begin and cleared by Wave.PreEnd, so CanSpawnSkeleton is false during the
        /// closing phase of a wave.
        /// </summary>
        private bool m_InMiddleOfWave = false;
        /// <summary>
        /// A troop-count snapshot. OnWaveStart records it and OnWaveEnd passes it to Regen, so
        /// entities lost during the wave come back. AddTroops, RemoveTroops and OrganizeEntities
        /// keep it in step outside waves.
        /// </summary>
        private int _inPlotCount = 0;

        /// <summary>
        /// Set by MouseOver when CanPlace passes; PlaceEvent reads it to know that this plot is the
        /// drop target, then resets it.
        /// </summary>
        public bool _goingToPlace { get; set; }
        /// <summary>
        /// The renderer colour taken in Awake; PlaceEvent writes it back as the tint after any
        /// drop.
        /// </summary>
        private Color _normalCol;
        /// <summary>
        /// While non-null, SetColor and ClearColor return at once, so hover and drag feedback
        /// cannot replace it; only SetColorOverride changes it.
        /// </summary>
        private Color? m_OverrideColor;
        private bool PopupOnScreen => m_SpawningPopup || _lvlPopup != null; 

        [HideInInspector] public Popup _lvlPopup;
        private SpriteRenderer _renderer;


        /// <summary>
        /// Boosts from cards played on this plot. _remoteBoost holds those that adjacent plots add
        /// through AddAreaBoost, and TotalBoost merges both.
        /// </summary>
        private List<Boost> _localBoost;
        private List<Boost> _remoteBoost;


        [Space, SerializeField] private bool _interactable = true;

        /// <summary>
        /// The sorting order given to every child sprite after a building card is placed.
        /// </summary>
        [Space] public int m_LayerID = 0;

        [SerializeField] private Vector2 _size = Vector2.one;
        /// <summary>
        /// The neighbours set in the inspector. Every area method (boosts, troops, levels, random
        /// picks, skeleton areas) iterates only this array.
        /// </summary>
        [Space, SerializeField] private KingdomArea[] _adjacents;

        /// <summary>
        /// Holds an Instantiate copy of the card, so changes to level, CardPower or area made
        /// through it stay on this plot and leave the card asset alone.
        /// </summary>
        public CardSo Placed { get; private set; } = null;

        /// <summary>
        /// Unlike LocalBoost and RemoteBoost, these tolerate lists not yet created by Awake.
        /// </summary>
        private Boost m_LocalBoostDebug => new Boost((_localBoost ?? new List<Boost>()).ToArray());
        private Boost m_RemoteBoostDebug => new Boost((_remoteBoost ?? new List<Boost>()).ToArray());

        /// <summary>
        /// Records copies of cards whose ShowTerrainPopup is set. The terrain popup displays it and
        /// AddRandomEffect looks up spells in it by name.
        /// </summary>
        public CardMovement CardEffects { get; private set; } = null;
        /// <summary>
        /// Distinct cards placed here (by CardSo.Equals), appended by PlaceEvent and emptied by
        /// Clear.
        /// </summary>
        public List<CardSo> CardMovements { get; private set; } = null;

        /// <summary>
        /// The entities standing on this plot, in spawn order. RemoveTroops takes from index 0, and
        /// ShowPopup reads index 0 for its display flags.
        /// </summary>
        public List<Entity> InPlot { get; private set; } = new List<Entity>();

        /// <summary>
        /// Indica se é possível colocar cartas no terreno (o castelo ignora esta opção).
        /// </summary>
        public bool Interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        /// <summary>
        /// Indica se o circulo ao redor da ilha será do tipo Troop (verde)
        /// </summary>
        public bool IsTroop => Placed != null && Placed.GetType() == typeof(TroopSo);

        /// <summary>
        /// Like IsTroop and IsCastle, this matches the exact runtime type, so an instance of a
        /// subclass of BuildSo gives false.
        /// </summary>
        public bool IsBuilding => Placed != null && Placed.GetType() == typeof(BuildSo);

        public bool IsCastle => Placed != null && Placed.GetType() == typeof(CastleSo);


        public bool HasPlaced => Placed != null;

        public GameObject Holder => _holder;

        /// <summary>
        /// These treat the rectangle as local to the plot; OrganizeEntities adds the transform
        /// through its own matrix.
        /// </summary>
        public Vector3 MinCoord => _offset - (_size / 2);
        public Vector3 MaxCoord => _offset + (_size / 2);


        public Vector2 Offset => _offset;
        public Vector2 Size => _size;
        public Vector3 RotateAngle => _rotateAngle;
        public KingdomArea[] Adjacents => _adjacents;

        public Boost LocalBoost()
        {
            return new Boost(_localBoost.ToArray());
        }
        public Boost RemoteBoost()
        {
            return new Boost(_remoteBoost.ToArray());
        }
        /// <summary>
        /// Each list is first folded into a single Boost, and the two results are then combined
        /// into a single Boost.
        /// </summary>
        public Boost TotalBoost()
        {
            Boost localBoost = LocalBoost();
            Boost remoteBoost = RemoteBoost();

            return new Boost(localBoost, remoteBoost);
        }

        /// <summary>
        /// When the card's ShowTerrainPopup is set, a copy is registered in CardEffects so the
        /// popup can list it; the boosts are added either way.
        /// </summary>
        public void AddLocalBoost(CardSo card, params Boost[] boosts)
        {
            if (card.ShowTerrainPopup)
                AddEffect(card);

            _localBoost.AddRange(boosts);
        }
        private void AddRemoteBoost(params Boost[] boosts)
        {
            _remoteBoost.AddRange(boosts);
        }

        /// <summary>
        /// Removes only from this plot's local list, using the Boost's equality; remote boosts
        /// pushed by neighbours are not touched.
        /// </summary>
        public void RemoveBoost(Boost boost)
        {
            _localBoost.Remove(boost);
        }
        /// <summary>
        /// First throws when no boost matches, so the predicate must match a boost on this plot.
        /// </summary>
        public void RemoveBoost(Func<Boost, bool> predicate)
        {
            _localBoost.Remove(_localBoost.First(predicate));
        }

        /// <summary>
        /// Undoes AddAreaBoost by removing the boost from the remote list of every neighbour,
        /// including ones that never received it.
        /// </summary>
        public void RemoveAreaBoost(Boost boost)
        {
            foreach (var area in _adjacents)
                area._remoteBoost.Remove(boost);
        }

        /// <summary>
        /// Remote boosts are added only to neighbours that hold troops, and RemoveAreaBoost removes
        /// them from every neighbour's remote list.
        /// </summary>
        public void AddAreaBoost(CardSo card, params Boost[] boosts)
        {
            foreach (var area in _adjacents)
            {
                if (!area.IsTroop)
                    continue;

                if (card.ShowTerrainPopup)
                    area.AddEffect(card);

                area.AddRemoteBoost(boosts);
            }
        }

        /// <summary>
        /// This calls Repeated on every placed neighbour's card once per level, in that
        /// neighbour's own plot.
        /// </summary>
        public void AddAreaLevel(uint levels)
        {
            foreach (var area in _adjacents)
                for (uint i = 0; i < levels; i++)
                    area.Placed?.Repeated(area, new(Vector2.zero, area.MinCoord, area.MaxCoord));
        }

        /// <summary>
        /// Uses FirstOrDefault, so a neighbour with no matching boost does not throw, unlike the
        /// local RemoveBoost overload.
        /// </summary>
        public void RemoveAreaBoost(Func<Boost, bool> predicate)
        {
            foreach (var area in _adjacents)
                area._remoteBoost.Remove(area._remoteBoost.FirstOrDefault(predicate));
        }


        /// <summary>
        /// Spawns troopCount copies of the placed troop prefab and adds them to InPlot. It only
        /// works on a troop plot, and OrganizeEntities then lays out the whole plot again. The zero
        /// SpawnPosition set here is a placeholder that OrganizeEntities replaces.
        /// </summary>
        public void AddTroops(int troopCount)
        {
            if (Placed == null || !IsTroop)
                return;

            for (int i = 0; i < troopCount; i++)
            {
                var troop = Instantiate(Placed.ObjectPrefab).GetComponent<Troop>();
                var placed = Placed as TroopSo;

                troop.GetComponentInChildren<SpriteRenderer>().sprite = placed.GetSprite();

                // The spawn effect is parented to the troop, so it follows and is destroyed with
                // it.
                var spawnTroopParticles = Instantiate(GameEffectSO.GetEffect("SpawnRandomAdjacentTroopEffect"), troop.transform);
                spawnTroopParticles.transform.localPosition = Vector3.zero;

                troop.Area = this;
                troop.Type = placed.Type;
                troop.Range = placed.Range;
                troop.Dificulty = placed.Dificulty;
                troop.SpawnPosition = Vector2.zero;
                troop.SetColor(Wave.PlayerKing.Scriptable.KingColor);
                // Gives the troop the camera's X rotation and zeroes the other axes.
                troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
                InPlot.Add(troop);

                ++_inPlotCount;
            }

            OrganizeEntities();
        }

        /// <summary>
        /// Removes troops from the front of InPlot and stops early when none are left. Asking for 5
        /// with 3 present removes 3, and then Clear frees the card, so a plot emptied this way
        /// loses its placement.
        /// </summary>
        public void RemoveTroops(int troopCount)
        {
            if (Placed == null || !IsTroop)
                return;

            for (int i = 0; i < troopCount; i++)
            {
                if (_inPlotCount == 0)
                    break;

                var entity = InPlot[0];

                // The effect is spawned at the troop and then unparented, so it stays alive when
                // the troop's GameObject is destroyed.
                var effect = Instantiate(GameEffectSO.GetEffect("ConsumeTroopEffect"), entity.transform);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.SetParent(null);

                Destroy(entity.gameObject);
                InPlot.RemoveAt(0);

                --_inPlotCount;
            }

            if (_inPlotCount == 0)
                Clear();
            else
                OrganizeEntities();
        }

        /// <summary>
        /// Upgrades the first Mangler found among this plot's children; plots without one do
        /// nothing.
        /// </summary>
        public virtual void ConsumedTroop()
        {
            GetComponentInChildren<Mangler>()?.Upgrade();
        }

        /// <summary>
        /// AddTroops skips neighbours without a troop card, so only troop neighbours grow.
        /// </summary>
        public void AddAreaTroops(int troopCount)
        {
            for (int i = 0; i < _adjacents.Length; i++)
                _adjacents[i].AddTroops(troopCount);
        }
        public void RemoveAreaTroops(int troopCount)
        {
            for (int i = 0; i < _adjacents.Length; i++)
                _adjacents[i].RemoveTroops(troopCount);
        }


        /// <summary>
        /// Subscribes to static events; OnDisable removes each handler, so a disabled or destroyed
        /// plot no longer reacts.
        /// </summary>
        private void OnEnable()
        {
            Wave.End += OnWaveEnd;
            Wave.Begin += OnWaveStart;
            Wave.PreEnd += OnWavePreEnd;

            CardUI.Place += PlaceEvent;
            CardUI.Dragging += Dragging;

            GameplayUI_PauseMenu.OnPause += OnGamePause;
        }

        private void OnDisable()
        {
            Wave.End -= OnWaveEnd;
            Wave.Begin -= OnWaveStart;
            Wave.PreEnd -= OnWavePreEnd;

            CardUI.Place -= PlaceEvent;
            CardUI.Dragging -= Dragging;

            GameplayUI_PauseMenu.OnPause -= OnGamePause;
        }

        /// <summary>
        /// ResetDamage runs first and already looks up the "DamageTxt" child. The fields set here,
        /// Rows and Cols among them, overwrite their declared defaults before any other event
        /// fires.
        /// </summary>
        private void Awake()
        {
            ResetDamage();

            _renderer = GetComponent<SpriteRenderer>();
            _normalCol = _renderer.color;
            _localBoost = new List<Boost>();
            _remoteBoost = new List<Boost>();
            CardEffects = new CardMovement();
            CardMovements = new List<CardSo>();
            Skeletons = new List<Entity>();

            Rows = 1;
            Cols = 1;
        }

        private void OnGamePause()
        {
            UpdateTotalDamageText();
        }

        /// <summary>
        /// Sorting order encodes the drag state: -3 when idle, -1 when droppable and -2 when
        /// refused, while a castle stays at 0. A refused plot and its entities also turn 30%
        /// opaque.
        /// </summary>
        public void Dragging(bool dragging)
        {
            if (!dragging || CardUI.IsDestroying)
            {
                _renderer.sortingOrder = -3;
                BecomeOpaque();
                return;
            }

            _renderer.sortingOrder = -1;
            if (IsCastle)
                _renderer.sortingOrder = 0;

            if (!CanPlace())
            {
                _renderer.sortingOrder = -2;

                if (IsCastle)
                    _renderer.sortingOrder = 0;

                BecomeTransparent();
            }
            else
                BecomeOpaque();
        }

        /// <summary>
        /// Shows the popup only between waves or during a merchant wave, and not while dragging or
        /// while a policy, shop, merchant or AfterGame screen is up. In destroy mode a non-castle
        /// occupied plot keeps the hover tint. Otherwise a refused drop shows _onCannotHover, and a
        /// valid one marks the plot as the drop target.
        /// </summary>
        public void MouseOver()
        {
            SetColor(_onHover);
            _renderer.sortingOrder = -1;

            if ((Placed != null) && !PopupOnScreen)
            {
                // Scans every loaded scene, because the AfterGame screen is loaded as a separate
                // scene alongside gameplay.
                bool IsAfterGameUILoaded()
                {
                    for (int i = 0; i < SceneManager.sceneCount; i++)
                        if (SceneManager.GetSceneAt(i).name == "AfterGame")
                            return true;
                    return false;
                }

                if (!Wave.Data.Running || Wave.Type == WaveType.Merchant)
                    if (!CardUI.IsDragging &&
                        !GameplayUI_PolicyView.IsVisible &&
                        !GameplayUI_ShopView.IsVisible &&
                        !GameplayUI_MerchantView.IsVisible &&
                        !IsAfterGameUILoaded())
                        ShowPopup();
            }

            if (CardUI.IsDestroying)
            {
                if (Placed != null)
                {
                    if (!Placed.IsCastle)
                    {
                        SetColor(_onHover);
                        return;
                    }
                }
            }

            if (!CanPlace() || CardUI.IsDestroying)
            {
                if (CardUI.IsDragging || CardUI.IsDestroying)
                {
                    SetColor(_onCannotHover);
                    return;
                }

                MouseNotOver();
            }
            else
                _goingToPlace = true;
        }

        public void MouseNotOver()
        {
            _renderer.sortingOrder = -3;
            ClearColor();
        }

        /// <summary>
        /// Acts only in destroy mode; Clear itself ignores empty and castle plots.
        /// </summary>
        public void MouseDown()
        {
            if (!CardUI.IsDestroying)
                return;

            Clear();
        }

        public void SetMouseOver(bool isOver)
        {
            m_IsMouseOver = isOver;
        }

        /// <summary>
        /// Runs under the key "SpawnPopup" so HidePopup and Clear can stop it during the delay.
        /// After the delay it builds the popup, and the first entity's Show* flags decide which
        /// stat rows appear. Placed must be set and InPlot must hold at least one entity when the
        /// delay ends.
        /// </summary>
        public void ShowPopup(float delay = 0.5f)
        {
            if (_lvlPopup && ForcePopup)
                return;

            Routine.Play("SpawnPopup", Coroutine(), this);
            IEnumerator Coroutine()
            {
                m_SpawningPopup = true;

                if (delay > 0)
                    yield return new WaitForSeconds(delay);

                _lvlPopup = Popup.Terrain(transform.TransformPoint(m_PopupOffset), Placed.ItemName, Placed.CardLevel, Placed.GetHealth(), Placed.GetAttack(), Placed.GetAttackSpeed(), InPlot.Count, Placed.ItemDescription, CardEffects);

                TerrainPopup terrainPopup = _lvlPopup as TerrainPopup;
                terrainPopup.ShowStats(false);
                terrainPopup.ShowCardDescription(false);

                Entity firstInPlot = InPlot[0];
                terrainPopup.ShowHealth(firstInPlot.ShowHP());
                terrainPopup.ShowAttack(firstInPlot.ShowAttack());
                terrainPopup.ShowAttackSpeed(firstInPlot.ShowAttackSpeed());
                terrainPopup.ShowEntityCount(firstInPlot.ShowEntityCount());
                terrainPopup.ShowCardDescription(firstInPlot.ShowCardDescription());

                // A castle whose owner is not KingOfBlood always shows attack and attack speed,
                // whatever the first entity reports.
                if (Placed.IsCastle && Wave.PlayerKing.Scriptable.Castle.Owner != CardOwnership.KingOfBlood)
                {
                    terrainPopup.ShowAttack(true);
                    terrainPopup.ShowAttackSpeed(true);
                }

                m_SpawningPopup = false;
            }
        }

        /// <summary>
        /// It stops the pending routine and clears the spawning flag before checking the popup, so
        /// a popup still in its delay is cancelled as well.
        /// </summary>
        public void HidePopup()
        {
            if (ForcePopup)
                return;

            Routine.Stop("SpawnPopup", this);
            SetSpawningPopup(false);
            if (!_lvlPopup)
                return;

            _lvlPopup.Destroy();
            _lvlPopup = null;
        }

        

        /// <summary>
        /// Checks run in order, and the first failure refuses the card: a selected card, no
        /// tutorial stage 5, an interactable or castle plot, no running wave, an active drag and a
        /// card not yet placed. Spells decide for themselves. An empty plot then takes any
        /// non-castle card, and an occupied one only the same card when it can evolve.
        /// </summary>
        public bool CanPlace()
        {
            if (Card.Selected == null)
                return false;

            CardSo card = Card.Selected.Card;

            if (GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>().IsInStage(5))
                return false;

            if (!Interactable && !IsCastle)
                return false;

            if (Wave.Data.Running)
                return false;

            if (!CardUI.IsDragging)
                return false;

            if (Card.Selected.Placed)
                return false;

            // Dropping the same card on a plot whose card cannot evolve is refused before spells
            // are checked.
            if (Card.Selected.Card.Equals(Placed) && !Placed.CanEvolve)
                return false;

            if (card.IsSpell)
                return (card as SpellSo).CanPlace(this);

            if (Placed == null)
            {
                // IsCastle needs a placed card, so on an empty plot every castle card is refused
                // here.
                if (Card.Selected.Card.IsCastle && !IsCastle)
                    return false;

                if (IsCastle && !Card.Selected.Card.IsCastle)
                    return false;

                return true;
            }

            // On an occupied plot, only a card equal to the placed one gets through, which SetCard
            // handles as an evolution.
            if (!Card.Selected.Card.Equals(Placed))
                return false;


            return true;
        }

        /// <summary>
        /// CardUI.Place reaches every enabled plot, so each plot checks _goingToPlace to find the
        /// drop target. Any other plot under the pointer plays the cancel sound, and during
        /// tutorial stages 0 and 5 the mask is moved.
        /// </summary>
        private void PlaceEvent()
        {
            GameplayUI_Tutorial tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
            if (!_goingToPlace)
            {
                if (tutorial.IsInStage(0) || tutorial.IsInStage(5))
                    GameplayUI.Instance.GetSubController<GameplayUI_Mask>().MoveTo(new Vector3(0.5f, 0f));
                if (m_IsMouseOver)
                    Audio.Sfx("Terrain_Cancel_Place").ForcePlay();

                return;
            }

            _goingToPlace = false;

            if (Card.Selected == null)
                return;

            // On success the card is recorded, the first tutorial stage is hidden, building
            // sprites take m_LayerID as their sorting order, and the card is consumed through
            // CardUI. It counts as a wave move only if the card allows it.
            if (SetCard(Card.Selected.Card))
            {
                if (!CardMovements.Any((card) => card.Equals(Card.Selected.Card)))
                    CardMovements.Add(Card.Selected.Card);

                if (tutorial.IsPlaying && tutorial.Stage == 0)
                    tutorial.HideStage();

                Audio.Sfx("UI_CardPlaced").SetNickname("CardPlaced").ForcePlay();
                if (Placed != null && Placed.IsBuilding)
                    foreach (var renderer in GetComponentsInChildren<SpriteRenderer>())
                        renderer.sortingOrder = m_LayerID;

                Card.LastUsed = Card.Selected;
                CardUI.UseCard();
                if (Card.LastUsed.Card.CountAsMove)
                    Wave.PlacedCard();
            }

            SetColor(_normalCol);
        }

        /// <summary>
        /// Spells run First on this plot. A castle card on a castle plot levels it up, and a castle
        /// card is otherwise refused unless castleOverride is set. An empty plot gets a fresh copy
        /// through First. The same evolvable card runs Repeated, and any other case returns false.
        /// </summary>
        public bool SetCard(CardSo card, bool castleOverride = false)
        {
            if (card is SpellSo)
            {
                card.First(this);
                UpdateTroopSprites();
                return true;
            }

            if (card.IsCastle && IsCastle)
            {
                LevelUp();
                return true;
            }

            if (!castleOverride && card.IsCastle)
                return false;

            if (Placed == null)
            {
                if (card.IsSpell)
                    return false;

                // The count and list are reset before First, so the stored count equals exactly
                // the entities First spawned.
                _inPlotCount = 0;
                InPlot.Clear();

                Placed = Instantiate(card);
                Placed.First(this, new(Vector2.zero, MinCoord, MaxCoord));
                Placed.CardPower = 1;
                _inPlotCount = InPlot.Count;
                return true;
            }
            else if (Placed.Equals(card) && Placed.CanEvolve)
            {
                // The incoming CardPower applies only during Repeated: a card with power 3 evolves
                // with 3, and the stored copy returns to 1.
                Placed.CardPower = card.CardPower;
                Placed.Repeated(this, new(Vector2.zero, MinCoord, MaxCoord));
                Placed.CardPower = 1;
                UpdateTroopSprites();
                _inPlotCount = InPlot.Count;
                return true;
            }

            return false;
        }

        public void UpdateTroopSprites()
        {
            if (Placed == null || !Placed.IsTroop)
                return;

            for (int i = 0; i < InPlot.Count; i++)
                InPlot[i].GetComponentInChildren<SpriteRenderer>().sprite = (Placed as TroopSo).GetSprite();
        }

        /// <summary>
        /// The copy has "(Clone)" stripped so its name equals the asset's. AddRandomEffect relies
        /// on this through HasCard("Frost") and its switch on the spell name.
        /// </summary>
        private void AddEffect(CardSo card)
        {
            card = Instantiate(card) ;
            card.name = card.name.Replace("(Clone)", "");
            CardEffects.RegisterCardUsage(card);
        }

        /// <summary>
        /// Castle and empty plots are left alone. Entities are hidden first, then the card's own
        /// Clear runs and the lists, entities and local boosts are emptied. Remote boosts from
        /// neighbours stay. With the demolition policy on, any removed card other than Skeleton is
        /// replaced by the skeleton troops.
        /// </summary>
        [ContextMenu("Clear Terrain")]
        public void Clear()
        {
            if (Placed == null || Placed.IsCastle)
                return;

            for(int i = 0; i < InPlot.Count; ++i)
                InPlot[i]?.gameObject?.SetActive(false);

            Routine.Stop("SpawnPopup", this);
            Audio.Sfx("Terrain_Clear").SetNickname("TerrainCleaned").ForcePlay();

            // Kept because Placed is set to null before the policy check needs the removed card.
            var placed = Placed;
            Placed.Clear();
            Placed = null;

            CardEffects.Clear();
            CardMovements.Clear();

            while (InPlot.Count > 0)
            {
                Destroy(InPlot[0].gameObject);
                InPlot.RemoveAt(0);
            }

            _localBoost.Clear();

            if (placed != null && !placed.Equals(Game.Entities["Skeleton"]) && PolicyVariables.Instance.DEMOLITION_CREW_ENABLED)
                Spawn21Lvl1Imps();
        }

        /// <summary>
        /// Places a level-1 Skeleton troop card here and spawns 21 allied troops at the plot's
        /// position. Each carries the card's level boost and starts a battle wave state with its
        /// battle point disabled. OrganizeEntities then spreads them out and records the count.
        /// </summary>
        private void Spawn21Lvl1Imps()
        {
            var imp = Instantiate(Game.Entities["Skeleton"] as TroopSo);
            imp.CardLevel = 1;
            imp.SetArea(this);
            Placed = imp;
            for (int n = 0; n < 21; n++)
            {
                Troop created = Instantiate(imp.ObjectPrefab).GetComponent<Troop>();
                created.GetComponentInChildren<SpriteRenderer>().sprite = imp.GetSprite();
                created.IsEnemy = false;
                InPlot.Add(created);

                created.Area = this;
                created.Type = imp.Type;
                created.Range = imp.Range;
                created.Dificulty = imp.Dificulty;
                created.SpawnPosition = transform.position;
                created.transform.position = transform.position;
                created.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
                created.BattlePointDisabled = true;
                created.SetColor(Wave.PlayerKing.Scriptable.KingColor);

                created.IndividualBoost.Add(imp.GetLevelBoost());

                created.WaveBegin(WaveType.Battle);
            }
            OrganizeEntities();
        }

        public void LevelUp()
        {
            Placed?.LevelUp(this);

            UpdateTroopSprites();
        }
        /// <summary>
        /// Each neighbour levels its own card; empty neighbours only refresh sprites, which does
        /// nothing without a troop.
        /// </summary>
        public void IncreaseAreaLevel()
        {
            for (int i = 0; i < _adjacents.Length; i++)
                _adjacents[i].LevelUp();
        }



        /// <summary>
        /// The count saved here is what OnWaveEnd restores through Regen, whatever happens to the
        /// entities in between.
        /// </summary>
        private void OnWaveStart(WaveType waveType)
        {
            m_InMiddleOfWave = true;

            ResetDamage();

            _inPlotCount = InPlot.Count;
            StartCoroutine(WaveStart());
        }

        /// <summary>
        /// Waits one frame, then lowers alpha by 0.03 every 0.01 real seconds until it is at most
        /// 0.1, and clamps it there. From alpha 1 that takes 30 steps. Real time keeps the fade
        /// running when timeScale is 0.
        /// </summary>
        private IEnumerator WaveStart()
        {
            yield return null;
            while (_renderer.color.a > 0.1f)
            {
                _renderer.color -= new Color(0, 0, 0, 0.03f);
                yield return new WaitForSecondsRealtime(0.01f);
            }

            _renderer.color = _renderer.color.SetAlpha(0.1f);
        }

        /// <summary>
        /// Temporary skeletons go first. Troop entities are destroyed and rebuilt by Regen from the
        /// saved count, while a building keeps its entities and still gets Regen.
        /// </summary>
        private void OnWaveEnd()
        {
            DestroySkeletons();
            StartCoroutine(WaveEnd());
            if (Placed == null)
                return;

            if (Placed.IsTroop)
            {
                for (int i = 0; i < InPlot.Count; i++)
                    Destroy(InPlot[i].gameObject);

                InPlot.Clear();
            }

            Placed.Regen(_inPlotCount, this, new RVector2(default(Vector2), MinCoord, MaxCoord));
        }

        /// <summary>
        /// Mirrors the wave-start fade, raising alpha by 0.03 until it reaches 0.95, then setting
        /// it to exactly 1.
        /// </summary>
        private IEnumerator WaveEnd()
        {
            yield return null;
            while (_renderer.color.a < 0.95f)
            {
                _renderer.color += new Color(0, 0, 0, 0.03f);
                yield return new WaitForSecondsRealtime(0.01f);
            }

            _renderer.color = _renderer.color.SetAlpha(1f);
        }

        private void OnWavePreEnd()
        {
            m_InMiddleOfWave = false;
        }

        /// <summary>
        /// Destroys only tracked skeletons that are still active; null or inactive ones are dropped
        /// from the list without Destroy.
        /// </summary>
        private void DestroySkeletons()
        {
            for (int i = Skeletons.Count - 1; i >= 0; i--)
            {
                if (Skeletons[i] == null)
                    continue;
                if (Skeletons[i].gameObject.activeSelf)
                    Destroy(Skeletons[i].gameObject);
            }
            Skeletons.Clear();
        }

        /// <summary>
        /// Picks uniformly among neighbours holding a troop card, since the integer Random.Range
        /// excludes its upper bound; with no such neighbour nothing happens.
        /// </summary>
        public void AddTroopToRandomAdjacent()
        {
            List<KingdomArea> adj = new();
            foreach (var item in _adjacents)
            {
                if (item.Placed == null)
                    continue;
                if (!item.IsTroop)
                    continue;

                adj.Add(item);
            }

            if (adj.Count == 0)
                return;

            adj[Random.Range(0, adj.Count)].AddTroops(1);
        }

        private void ClearColor()
        {
            if (m_OverrideColor != null)
                return;

            _renderer.material.SetColor("_Tint", Color.clear);
        }
        private void SetColor(Color col)
        {
            if (m_OverrideColor != null)
                return;

            _renderer.material.SetColor("_Tint", col);
        }
        /// <summary>
        /// Passing null drops the override and clears the tint; any colour is applied immediately
        /// and then locks SetColor and ClearColor.
        /// </summary>
        private void SetColorOverride(Color? col)
        {
            m_OverrideColor = col;

            if (col is null)
            {
                ClearColor();
                return;
            }

            _renderer.material.SetColor("_Tint", col.Value);
        }

        /// <summary>
        /// Uses the material's "_Color" property, separate from the "_Tint" hover colour, so
        /// transparency and tint can be combined.
        /// </summary>
        private void BecomeTransparent()
        {
            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>())
                renderer.material.SetColor("_Color", new Color(1, 1, 1, 0.3f));

            foreach (var renderer in InPlot.SelectMany((entity) => entity.GetComponentsInChildren<SpriteRenderer>()))
                renderer.material.SetColor("_Color", new Color(1, 1, 1, 0.3f));
        }

        private void BecomeOpaque()
        {
            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>())
                renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));

            foreach (var renderer in InPlot.SelectMany((entity) => entity.GetComponentsInChildren<SpriteRenderer>()))
                renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
        }

        /// <summary>
        /// Subdivide overwrites these on every layout, so they hold the last grid size used.
        /// </summary>
        public int Rows = 3;
        public int Cols = 3;
        /// <summary>
        /// Grows rows and columns in turn until the grid has room for every entity. For 5 it goes
        /// (1,0), (1,1), (2,1), (2,2), (3,2) and returns 3 rows by 2 columns; 0 returns (0,0).
        /// </summary>
        public (int, int) Subdivide(int entityCount)
        {
            Rows = 0;
            Cols = 0;

            while (entityCount > Rows * Cols)
            {
                if (Rows > Cols)
                    Cols++;
                else
                    Rows++;
            }

            return (Rows, Cols);
        }

        /// <summary>
        /// Fills the grid row by row, spacing slots by size/(count+1) on each axis so none sits on
        /// the border. Size (2,1) with 5 troops gives 3x2, stepX 2/3 and stepY 1/4, and the first
        /// slot sits at (-1/3,-0.25) before the offset is added.
        /// </summary>
        public void OrganizeEntities()
        {
            if (Placed == null || !Placed.IsTroop)
                return;

            _inPlotCount = InPlot.Count;

            int nL = 1;
            int nC = 1;
            var (maxL, maxC) = Subdivide(InPlot.Count);


            // The matrix keeps the plot's world position and scale but adds _rotateAngle to its
            // rotation, so the grid can be tilted apart from the sprite.
            var gameMatrix = transform.localToWorldMatrix;
            gameMatrix.SetTRS(
                        pos: gameMatrix.GetPosition(),
                        q: Quaternion.Euler(gameMatrix.rotation.eulerAngles + _rotateAngle),
                        s: gameMatrix.lossyScale
            );
            var worldRect = new RVector2(default, MinCoord, MaxCoord);

            float stepX = (worldRect.Max.x - worldRect.Min.x) / (maxC + 1);
            float stepY = (worldRect.Max.y - worldRect.Min.y) / (maxL + 1);

            for (int i = 0; i < InPlot.Count; i++)
            {
                Vector2 pos = new();
                // Subtracting half the extent centres the slots on the rectangle's middle; _offset
                // then moves them to the rectangle's centre.
                pos.x = stepX * nC - ((MaxCoord.x - MinCoord.x) / 2);
                pos.y = stepY * nL - ((MaxCoord.y - MinCoord.y) / 2);

                // Wraps to the next row after maxC columns, so the last row may be partly filled.
                if (nC >= maxC)
                {
                    nC = 1;
                    nL++;
                }
                else
                    nC++;

                InPlot[i].SpawnPosition = gameMatrix.MultiplyPoint(pos + _offset);
                InPlot[i].GoToSpawn();
            }
        }

        /// <summary>
        /// Leaves the saved count unchanged, so an entity removed during a wave is still restored
        /// by Regen at wave end.
        /// </summary>
        public void RemoveFromPlot(Entity entity)
        {
            InPlot.Remove(entity);
        }

        internal void AddRandomEffectToRandomAdjacent()
        {
            List<KingdomArea> adj = new();
            foreach (var item in _adjacents)
            {
                if (item.Placed == null)
                    continue;
                if (!item.Placed.IsTroop)
                    continue;

                adj.Add(item);
            }

            if (adj.Count == 0)
                return;

            adj[Random.Range(0, adj.Count)].AddRandomEffect();
        }

        /// <summary>
        /// Offers only the five stack spells already registered in CardEffects. It gives one stack
        /// of the chosen spell's effect as a local boost and returns false when none are
        /// registered.
        /// </summary>
        public bool AddRandomEffect()
        {
            List<SpellSo> spells = new();

            if (CardEffects.HasCard("Combustion"))
                spells.Add(CardEffects.GetCard("Combustion") as SpellSo);

            if (CardEffects.HasCard("Frost"))
                spells.Add(CardEffects.GetCard("Frost") as SpellSo);

            if (CardEffects.HasCard("Static"))
                spells.Add(CardEffects.GetCard("Static") as SpellSo);

            if (CardEffects.HasCard("Carnage"))
                spells.Add(CardEffects.GetCard("Carnage") as SpellSo);

            if (CardEffects.HasCard("SteelCoat"))
                spells.Add(CardEffects.GetCard("SteelCoat") as SpellSo);


            if (spells.Count == 0)
                return false;

            var particle = Instantiate(GameEffectSO.GetEffect("GiveRandomStackEffect"), transform);
            particle.transform.localPosition = Vector3.zero;
            particle.transform.SetParent(null);

            Boost boost = Boost.CreateDefault();
            SpellSo random = spells.GetRandom();
            switch (random.name)
            {
                case "Combustion":
                    boost.CombustionBoost = 1;
                    break;
                case "Frost":
                    boost.FreezeBoost = 1;
                    break;
                case "Static":
                    boost.ThunderBoost = 1;
                    break;
                case "Carnage":
                    boost.ExplosionBoost = 1;
                    break;
                case "SteelCoat":
                    boost.SteelCoatBoost = 1;
                    break;
            }

            // The spell copy is the source, so its ShowTerrainPopup setting decides whether
            // CardEffects registers it again.
            AddLocalBoost(random, boost);
            return true;
        }

        /// <summary>
        /// Registers the entity as a living ally of the current wave and refreshes the battle bars.
        /// It also tracks the entity so DestroySkeletons removes it at wave end.
        /// </summary>
        public void AddTemporaryEntity(Entity skeleton)
        {
            if (skeleton == null)
                return;

            Wave.Allies.Add(skeleton);
            Wave.Entities.Add(skeleton);
            ++Wave.AlliesAlive;
            GameplayUI.Instance.GetSubController<GameplayUI_BattleBar>().UpdateBars();

            Skeletons.Add(skeleton);
        }

        internal bool CanSpawnSkeleton()
        {
            return m_InMiddleOfWave;
        }

        /// <summary>
        /// The boost is credited to the Library building card, so that card's ShowTerrainPopup
        /// setting controls whether the popup lists it.
        /// </summary>
        internal void AddAttackSpeed(float speedBoost)
        {
            BuildSo b = Game.GetBuilding("Library");
            Boost boost = new Boost(1, 1, speedBoost, 1, 1, 1, 1, 0, 0, 0, 1, 1, 0, 0);
            AddLocalBoost(b, boost);
        }

        internal void SetGoingToPlace(bool value)
        {
            _goingToPlace = value;
        }
        internal void SetSpawningPopup(bool value)
        {
            m_SpawningPopup = value;
        }

        /// <summary>
        /// Only for building plots. It flashes the building's sprites with a white "_Tint" whose
        /// alpha falls as the Progress advances, then clears the tint. The "Blink" key means a new
        /// call replaces one still running.
        /// </summary>
        public void Blink()
        {
            if (Placed == null || !IsBuilding)
                return;

            Routine.Play("Blink", Blink(), this);

            IEnumerator Blink()
            {
                var renderers = GetComponentInChildren<Building>().GetComponentsInChildren<SpriteRenderer>();
                Material[] materials = renderers.Select((renderer) => renderer.material).ToArray();

                Color c = Color.white;
                foreach(var progress in new Progress(0.3f))
                {
                    foreach (var material in materials)
                        material.SetColor("_Tint", c);

                    c = c.SetAlpha(1 - progress);
                    yield return null;
                }

                foreach (var material in materials)
                    material.SetColor("_Tint", Color.clear);

                yield return null;
            }
        }

        /// <summary>
        /// Returns the neighbouring buildings whose card has SkeletonOnDeath set; empty or
        /// non-building neighbours are skipped.
        /// </summary>
        public KingdomArea[] SkeletonDeathAreas()
        {
            List<KingdomArea> areas = new();

            foreach (var area in Adjacents)
            {
                if (area.Placed == null)
                    continue;

                if(area.IsBuilding && (area.Placed as BuildSo).SkeletonOnDeath)
                    areas.Add(area);
            }

            return areas.ToArray();
        }

        /// <summary>
        /// The text stays present but turns fully transparent when no damage is counted or the
        /// plot-damage option is off.
        /// </summary>
        private void UpdateTotalDamageText()
        {
            TMP_Text txt = gameObject.QChilds<TMP_Text>("DamageTxt");
            txt.text = $"{Math.Round(m_TotalDamage, 0)}";
            txt.color = m_TotalDamage == 0 || !SaveSettings.Instance.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE ?
               new Color(txt.color.r, txt.color.g, txt.color.b, 0) :
               new Color(txt.color.r, txt.color.g, txt.color.b, 1);
        }

        public void AddDamage(float damage)
        {
            m_TotalDamage += damage;
            UpdateTotalDamageText();
        }

        public void ResetDamage()
        {
            m_TotalDamage = 0;
            UpdateTotalDamageText();
        }

        public List<Entity> Skeletons { get; private set; } = null;

        /// <summary>
        /// An empty plot is stored with card name "null" and level 0 instead of a null container.
        /// </summary>
        public KingdomAreaContainer ToKingdomAreaContainer()
        {

            KingdomAreaContainer kingdomArea = new()
            {
                Name = gameObject.name,
                Placed = (Placed != null) ? Placed.ToCardContainer() :
                      new()
                        {
                            Name = "null",
                            Level = 0
                        }
            };

            return kingdomArea;
        }
    }
}
