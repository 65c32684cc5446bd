/*
 * Drives the card HUD built with UI Toolkit. It builds a button from a prefab for each kind of
 * card: hand, wave, destroy, store, policy, merchant and deck preview. Each button is tracked in
 * static lists and navigation entries, and switches between panels, blur and fade animations
 * through SetState. All static members work through the single Instance and the element references
 * that OnEnable → InitializeUI looks up, so nothing here can run before the component is enabled.
 * Each Create* method fills in card.DeleteBtn with a closure that undoes what it registered.
 * Update runs the drag-and-drop loop: DragCard spawns a clone that follows the pointer, and
 * CheckPlacing on release either raises Place or raycasts a wave card into the world.
 */
using System.Collections;
using System.Collections.Generic;
using GameplayInterface;
using Sisus.HierarchyFolders;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Localization;

using Core.Entities;
using Core.Itens;
using Core.UIElements;
using Kingdom2DUI.Scripts.Classes;

namespace Core {

    public enum Side {
        Left,
        Right
    }

    /// <summary>
    /// Almost all state is static and reached through Instance, so only one enabled CardUI is
    /// expected at a time. The last one to run OnEnable owns every cached element reference.
    /// </summary>
    public class CardUI : UIController {

        private bool _isControllerDragging = false;
        /// <summary>
        /// Resolved lazily by IsDestroying on its first read and cached after that, so GameplayUI
        /// must hold a delete sub-controller before that property is read.
        /// </summary>
        private GameplayUI_DeleteView m_DeleteView = null;

        #region PROPERTIES

            /// <summary>
            /// Read by FadeInShopRoutine. When it is true and the delay is not skipped, the shop
            /// waits 0.7 s before it appears, and the flag is then set back to false.
            /// </summary>
            public static bool WasInMerchant { get; set; } = false;

            #region HIDDEN

                #region REFERENCES

                    #region SINGLETON

                        private static Coroutine _blurAnimCoroutine;

                        /// <summary>
                        /// Assigned first thing in OnEnable. Every static method dereferences it
                        /// directly, so calling them before then throws a NullReferenceException.
                        /// </summary>
                        private static CardUI Instance;

                    #endregion

                    #region BUTTONS

                        /// <summary>
                        /// The floating copy of a card shown while dragging. It is non-null only
                        /// between the start of a drag and the release handled in DragCard or
                        /// UseCard.
                        /// </summary>
                        private static UIButton _cloneBtn;
                        /// <summary>
                        /// The pause-refresh handler of the current clone, kept here so the code
                        /// that removes the clone can unsubscribe that same delegate.
                        /// </summary>
                        private static System.Action _clonePause;
                        /// <summary>
                        /// The element named CardPreview. It is both a clickable button that opens
                        /// the deck preview and the container that CreatePreviewCard fills with
                        /// thumbnails.
                        /// </summary>
                        private static UIButton _cardPreview;
                        private static UIButton _dpBackBtn;
                        private static UIButton _enemiesBackBtn;
                        private static UIButton _merchantBackBtn;
                        private static UIButton _diplomatEnemyBtn;
                        private static UIButton _diplomatMoneyBtn;

                    #endregion

                    #region CARDS

                        /// <summary>
                        /// The card whose drag began. While the pointer is held, DragCard writes it
                        /// back into Selected every frame.
                        /// </summary>
                        private static CardInterface _lastSelected;

                        /// <summary>
                        /// Returns a new array built from the list, so callers can iterate it while
                        /// cards are deleted without affecting the list itself.
                        /// </summary>
                        public static CardInterface[] CardsInStore => _storeCards.ToArray();

                    #endregion

                    #region LABELS

                        private static UILabel _waveText;
                        private static UILabel _entityCountText;
                        private static UILabel _attackingKingText;

                    #endregion

                    #region VISUAL ELEMENTS

                        private static VisualElement _main;
                        private static VisualElement _kingName;
                        private static VisualElement _cardsRoot;
                        private static VisualElement _wCardsRoot;
                        private static VisualElement _cardPicker;
                        private static VisualElement _merchantPicker;
                        private static VisualElement _deckPreview;
                        private static VisualElement _enemiesPanel;
                        private static VisualElement _enemiesHolder;
                        private static VisualElement _diplomatPanel;
                        private static VisualElement _merchantPanel;
                        private static VisualElement _deckPreviewHolder;
                        private static VisualElement _leftAlert;
                        private static VisualElement _rightAlert;

                        /// <summary>
                        /// Nine heart icons, Heart_01 to Heart_09, dimmed or lit by SetHearts.
                        /// </summary>
                        private static VisualElement[] _hearts;

                    #endregion 

                #endregion

                #region ARRAYS

                    /// <summary>
                    /// Store, policy and merchant cards. Their DeleteBtn closures do not remove
                    /// them from this list; only the merchant purchase and DeleteStoreCards do.
                    /// </summary>
                    private static List<CardInterface> _storeCards;
                    /// <summary>
                    /// Hand, wave and destroy cards, in creation order. CreateCard searches it from
                    /// the end to find the previous last card in the hand row.
                    /// </summary>
                    public static List<CardInterface> _onHandCards;
                    /// <summary>
                    /// Holds every thumbnail and every full-screen preview card, so each deck entry
                    /// appears here twice.
                    /// </summary>
                    private static List<CardInterface> _previewCards;

                #endregion
                
                #region PREFABS

                    [Space]
                    [SerializeField] private VisualTreeAsset _cardInterface;
                    /// <summary>
                    /// Cloned for merchant cards. Besides the regular card parts, it must contain a
                    /// UILabel named CardPrice.
                    /// </summary>
                    [SerializeField] private VisualTreeAsset m_MerchantCardPrefab;

                #endregion
                
                #region MATERIALS

                    [Space]
                    [SerializeField] private Material _blurMat;
                    /// <summary>
                    /// Filter colour for the Shop and Policy states. _blurNormalColor is used for
                    /// the deck preview, the diplomat panel, the enemy reveal and the king display.
                    /// </summary>
                    [SerializeField] private Color _blurNightColor;
                    [SerializeField] private Color _blurNormalColor;

                #endregion

                #region SCRIPTABLES

                    [Space]
                    [SerializeField] private CardSo _destroyCard;
                    [SerializeField] private GameplayInterface.MerchantSO m_MerchantSO;

                    [Space]
                    [SerializeField] private Sprite m_BuildingIcon;
                    [SerializeField] private Sprite m_CastleIcon;
                    [SerializeField] private Sprite m_SpellIcon;
                    [SerializeField] private Sprite m_TroopIcon;

                #endregion

                #region VALUES

                    [Space]
                    [SerializeField] private UIState m_TargetState;

                #endregion

            #endregion

            #region EVENTS

                /// <summary>
                /// Raised by CheckPlacing when a non-wave drag is released. Subscribers carry out
                /// the actual placement, and they can end the drag through UseCard.
                /// </summary>
                public static event System.Action Place;
                /// <summary>
                /// Raised with true when the drag clone is created and with false on release. On a
                /// drop frame, both CheckPlacing and DragCard can raise false unless UseCard has
                /// already cleared IsDragging in between.
                /// </summary>
                public static event System.Action<bool> Dragging;

            #endregion

            #region STATIC PROPERTIES

                /// <summary>
                /// Assigned before the switch in SetState, so it holds the requested value even
                /// when the default branch throws.
                /// </summary>
                public static UIState State { get; private set; }
                
                /// <summary>
                /// True from the creation of the drag clone until the release in DragCard or the
                /// call to UseCard.
                /// </summary>
                public static bool IsDragging { get; private set; }

                /// <summary>
                /// Forwards to Card.Selected, so the selection is shared with the Card class. While
                /// it is null, Update skips all drag handling.
                /// </summary>
                public static CardInterface Selected { get => Card.Selected; set => Card.Selected = value; }

                #region GETTERS

                    /// <summary>
                    /// The navigation list of the base controller. Each card adds an entry named
                    /// after the card, and its DeleteBtn removes the first entry with that name, so
                    /// with two cards of the same name the earlier entry is the one removed.
                    /// </summary>
                    private static List<UIElement> QueryItens => Instance.Query;

                    private static VisualTreeAsset CardInterfacePrefab => Instance._cardInterface;
                    
                    private static VisualTreeAsset MerchantCardPrefab => Instance.m_MerchantCardPrefab;
            
                    /// <summary>
                    /// Returns 0 before InitializeUI has created the list.
                    /// </summary>
                    public static int CardsOnHand => _onHandCards != null ? _onHandCards.Count : 0;

                #endregion

                /// <summary>
                /// Set to 0 in InitializeUI. Each store or policy pick decreases it, and a store
                /// purchase calls Card.FinishedShopping once it reaches 0 or below; for example,
                /// from 2 the second purchase finishes shopping.
                /// </summary>
                public static int BuysLeft { get; set; } = 0;

                public static bool IsDestroying
                {
                    get
                    {
                        CardUI instance = Instance;
                        
                        if (instance.m_DeleteView == null)
                        {
                            instance.m_DeleteView = GameplayUI.Instance.GetSubController<GameplayUI_DeleteView>();
                        }
                        
                        return instance.m_DeleteView.DeleteModeEnabled;
                    }
                }
                
            #endregion


        #endregion

        #region METHODS

            #region EDITOR ONLY

                /// <summary>
                /// Applies the state chosen in the inspector through the normal SetState path.
                /// </summary>
                private void EditorSetState() {
                    SetState(m_TargetState);
                }

            #endregion

            /// <summary>
            /// Instance is assigned before base.OnEnable and InitializeUI, so anything those reach
            /// through the static members already sees this component.
            /// </summary>
            protected override void OnEnable() {
                Instance = this;

                base.OnEnable();

                InitializeUI();
            }

            /// <summary>
            /// The Menu input closes the deck preview only while it is displayed. CheckPlacing runs
            /// before DragCard, so on a release frame Place fires while IsDragging is still true
            /// and the clone still exists.
            /// </summary>
            protected override void Update() {
                base.Update();

                if(_deckPreview.style.display == DisplayStyle.Flex && Input.Menu.IsDown) { 
                    SetState(UIState.Placing);
                }

                if(Selected == null) return;

                CheckPlacing();
                DragCard();
            }

            /// <summary>
            /// StartRoutine and the delayed SetState both act after about one second. Because of
            /// that, the Placing state is set by the delayed call even when StartRoutine exits
            /// early to show the tutorial.
            /// </summary>
            private void Start() {
                Routine.Play("StartRoutine", StartRoutine(), this);
                Routinef.Invoke(() => SetState(UIState.Placing), 1f, this, null);
            }

            private void OnDestroy() {
                Instance._blurMat.SetFloat("_BlurOpacity", 0);
            }

            /// <summary>
            /// Sets both display and visibility on the root, so a hidden HUD takes no layout space
            /// and is not drawn.
            /// </summary>
            public static void Show(bool show) {
                Instance._root.style.display = show ? DisplayStyle.Flex : DisplayStyle.None;
                Instance._root.style.visibility = show ? Visibility.Visible : Visibility.Hidden;
            }

            #region ROUTINES

                #region INITIALIZERS

                    /// <summary>
                    /// Caches every named element the rest of the class uses, so the names must
                    /// match the UXML or later style writes throw. The lists are recreated on each
                    /// enable, which drops any earlier card references, and the method ends in the
                    /// None state with both card rows hidden.
                    /// </summary>
                    private void InitializeUI() {
                        BuysLeft = 0;
                        
                        _waveText = GetLabel("WaveText");
                        _entityCountText = GetLabel("EntityCount");
                        _attackingKingText = GetLabel("AttackingKing");
                        // The entity counter starts hidden, and nothing in this class shows it
                        // again.
                        _entityCountText.Show(false);
                
                        _main = GetVisualElement("Main");
                        _dpBackBtn = GetButton("DPBackBtn");
                        _cardPreview = GetButton("CardPreview");
                        _enemiesBackBtn = GetButton("EnemiesBackBtn");
                        _diplomatEnemyBtn = GetButton("DiplomatEnemyBtn");
                        _diplomatMoneyBtn = GetButton("DiplomatMoneyBtn");
                        _kingName = GetVisualElement("KingName");
                        _cardsRoot = GetVisualElement("CardsRoot");
                        _wCardsRoot = GetVisualElement("WCardsRoot");
                        _cardPicker = GetVisualElement("CardPicker");
                        _merchantPicker = GetVisualElement("MerchantPicker");
                        _enemiesPanel = GetVisualElement("EnemiesUI");
                        _deckPreview = GetVisualElement("DeckPreview");
                        _merchantPanel = GetVisualElement("MerchantUI");
                        _diplomatPanel = GetVisualElement("DiplomatUI");
                        _deckPreviewHolder = GetVisualElement("DPHolder");
                        _enemiesHolder = GetVisualElement("EnemiesHolder");
                        // The king banner stays hidden until DisplayKing fades it in.
                        _kingName.style.display = DisplayStyle.None;
                        _leftAlert = GetVisualElement("AlertLeft");
                        _rightAlert = GetVisualElement("AlertRight");
                        _leftAlert.Show(false);
                        _rightAlert.Show(false);

                        _storeCards = new List<CardInterface>();
                        _onHandCards = new List<CardInterface>();
                        _previewCards = new List<CardInterface>();

                        #region BUTTON CALLBACKS

                            // The back buttons return to Placing and then move focus onto
                            // CardPreview, so that keyboard or controller navigation still has a
                            // focused target.
                            _dpBackBtn.clicked += () => { SetState(UIState.Placing); SelectElement("CardPreview"); };
                            _cardPreview.clicked += () => { SetState(UIState.DeckPreview); SelectElement("DPBackBtn"); };
                            // The diplomat buttons only report the choice to Wave and move focus;
                            // they do not change the UI state here.
                            _diplomatEnemyBtn.clicked += () => {
                                Wave.DiplomatChoice(DiplomatOptions.Battle);
                                SelectElement("CardPreview");
                            };
                            _diplomatMoneyBtn.clicked += () => {
                                Wave.DiplomatChoice(DiplomatOptions.GiveMoney);
                                SelectElement("CardPreview");
                            };

                            _enemiesBackBtn.clicked += () => { SetState(UIState.Placing); SelectElement("CardPreview"); };

                        #endregion

                        // The loop runs i from 1 to 9. The "00" format pads i to two digits (7 →
                        // Heart_07), and each heart is stored at index i - 1.
                        _hearts = new VisualElement[9];

                        for(int i = 1; i < 10; i++) {
                            _hearts[i - 1] = _root.Q<VisualElement>($"Heart_{i:00}");
                        }

                        // The HUD starts with all nine hearts lit.
                        SetHearts(9);

                        // Must come after every lookup above, because SetState writes to the panel
                        // elements.
                        SetState(UIState.None);
                    }

                #endregion
                
                #region CARDS

                    /// <summary>
                    /// Builds the destroy card for the player king. It is pinned absolutely at the
                    /// left of the hand row, inserted first and scaled to 0.6. Deleting it while it
                    /// is not placed creates a replacement first, so the hand always keeps one
                    /// destroy card.
                    /// </summary>
                    public static UIButton CreateDestroyCard() {
                        CardInterface card = new(Instance._destroyCard, Wave.PlayerKing.Scriptable);
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        // Kept in a local so that both the OnPause subscription and the DeleteBtn
                        // unsubscription use the same delegate instance.
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            // A placed card keeps its button; its DeleteBtn does nothing.
                            if(card.Placed) return;

                            // The replacement is inserted at index 0 and registers its own
                            // navigation entry before this card's entry and button are removed.
                            CreateDestroyCard();
                    
                            // Find returns null when no entry matches, and List.Remove(null) then
                            // simply returns false.
                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            if (btn != null && _cardsRoot != null)
                            {
                                _cardsRoot.Remove(btn);
                            }
                            
                            _onHandCards.Remove(card);
                            
                            Selected = null;

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.style.marginRight = 20;
                        SetProperties(btn, card.Card);
                        GameplayUI_PauseMenu.OnPause += onPause;

                        _onHandCards.Add(card);
                        card.Btn = btn;

                        _cardsRoot.Insert(0, btn);

                        card.Btn.transform.scale = new Vector3(0.6f, 0.6f, 1);

                        // Absolute positioning takes the destroy card out of the flex flow, so it
                        // does not shift the other hand cards or take part in their margins. A
                        // bottom value of -90 lets its lower part extend below the container.
                        card.Btn.style.position = Position.Absolute;
                        card.Btn.style.top = Length.Auto();
                        card.Btn.style.right = Length.Auto();
                        card.Btn.style.left = 20;
                        card.Btn.style.bottom = -90;

                        // A click selects the card. Hovering selects it only while Interact is not
                        // held, so sweeping over other cards during a drag does not change the
                        // selection.
                        btn.clicked += () => {
                            SetSelected(card);
                        };
                        btn.hovered += (bool b) => {
                            if(b && !Input.Interact.IsPressing) SetSelected(card);
                        };

                        // Focus goes to the new button only when nothing is selected yet, so
                        // adding cards does not steal focus from a current selection.
                        if(Selected == null) Instance.SelectElement(btn);

                        // Registers the button for navigation under its element name, with an
                        // empty localized text.
                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();
                
                        return btn;
                    }

                    /// <summary>
                    /// Creates a new card.
                    /// </summary>
                    /// <param name="card">the scriptable object.</param>
                    /// <param name="customColor">colour, usually to represent a King.</param>
                    /// <param name="link">Callback - the new CardInterface is passed, so that you can link it to a deck system.</param>
                    /// <returns></returns>
                    public static UIButton CreateCard(CardInterface card, Color customColor, System.Action<CardInterface> link, bool select = false) {
                        // Follows the same build, register and clean-up pattern as the destroy
                        // card, but the button is appended to the end of the hand row with a
                        // border in the given colour.
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            if (btn != null && _cardsRoot != null)
                            {
                                _cardsRoot.Remove(btn);
                            }
                            
                            _onHandCards.Remove(card);
                            
                            Selected = null;

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.style.borderRightColor = customColor;
                        btn.style.borderLeftColor = customColor;
                        btn.style.borderTopColor = customColor;
                        btn.style.borderBottomColor = customColor;

                        // Spacing is kept between cards but not after the last one. The previous
                        // last card in this row (not a wave card nor the destroy card) gets a 90
                        // right margin and the new last card gets 0. For example, with three cards
                        // the margins are 90, 90, 0.
                        var lastCard = _onHandCards.FindLast(x => x.Btn.parent == _cardsRoot && x.Card != Instance._destroyCard);
                        // This is null for the first card in the row, and in that case only the
                        // new card's margin is set.
                        if(lastCard != null) {
                            lastCard.Btn.style.marginRight = 90;
                        }

                        btn.style.marginRight = 0;
                
                        SetProperties(btn, card.Card);
                        GameplayUI_PauseMenu.OnPause += onPause;

                        _onHandCards.Add(card);
                        card.Btn = btn;

                        _cardsRoot.Add(btn);

                        // The link callback runs before selection, so a deck system sees the card
                        // before Selected changes.
                        btn.clicked += () => {
                            link?.Invoke(card);
                            SetSelected(card);
                        };
                        btn.hovered += (bool isFocused) => {
                            if(isFocused && !Input.Interact.IsPressing) {
                                SetSelected(card);
                                // Only hand cards play the hover sound together with selecting.
                                // Wave and destroy cards select without a sound.
                                Audio.Sfx("UI_CardHovered").SetNickname("CardSelected").ForcePlay();
                            }
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();

                        // Explicit focus by name happens after UpdateUI so that the new navigation
                        // entry already exists.
                        if(select)
                        {
                            Instance.SelectElement(card.GetName());
                        }

                        return btn;
                    }
            
                    /// <summary>
                    /// Wave cards go into the separate row that only the Battle state displays.
                    /// Every wave card gets a fixed margin of 20 instead of the last-card spacing
                    /// rule.
                    /// </summary>
                    public static UIButton CreateWaveCard(CardInterface card, Color customColor, System.Action<CardInterface> link) {
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            if (btn != null && _wCardsRoot != null)
                            {
                                _wCardsRoot.Remove(btn);
                            }
                            
                            _onHandCards.Remove(card);
                            
                            Selected = null;

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.style.borderRightColor = customColor;
                        btn.style.borderLeftColor = customColor;
                        btn.style.borderTopColor = customColor;
                        btn.style.borderBottomColor = customColor;
                        btn.style.marginRight = 20;

                        SetProperties(btn, card.Card);
                        GameplayUI_PauseMenu.OnPause += onPause;

                        _onHandCards.Add(card);
                        card.Btn = btn;

                        _wCardsRoot.Add(btn);

                        btn.clicked += () => {
                            link?.Invoke(card);
                            SetSelected(card);
                        };
                        btn.hovered += (bool b) => {
                            if(b && !Input.Interact.IsPressing) SetSelected(card);
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();
                
                        return btn;
                    }
            
                    /// <summary>
                    /// Store offers sit in the card picker and are not added to the hand. A click
                    /// links, plays the reward sound, buys the card through Card.BuyCard, removes
                    /// the button and spends one of BuysLeft.
                    /// </summary>
                    public static UIButton CreateStoreCard(CardInterface card, System.Action<CardInterface> link) {
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            // The Contains check lets this closure run a second time without
                            // error: once on purchase and again from DeleteStoreCards, which still
                            // lists the card.
                            if (btn != null && _cardPicker != null && _cardPicker.Contains(btn))
                            {
                                _cardPicker.Remove(btn);
                            }

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        SetProperties(btn, card.Card);
                        GameplayUI_PauseMenu.OnPause += onPause;
                        btn.style.marginRight = 90;

                        card.Btn = btn;

                        _cardPicker.Add(btn);

                        btn.clicked += () => {
                            link?.Invoke(card);
                            Audio.Sfx("UI_CardSelectedReward").SetNickname("CardClicked").ForcePlay();
                            Card.BuyCard(card.Card);
                            Delete(card);

                            BuysLeft--;

                            // For example, with BuysLeft at 1, the first purchase brings it to 0
                            // and ends shopping at once.
                            if(BuysLeft <= 0) {
                                Card.FinishedShopping();
                            }
                        };

                        btn.hovered += (bool isFocused) => {
                            if(!isFocused) return;
                            Audio.Sfx("UI_CardHovered").SetNickname("CardSelected").ForcePlay();
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        _storeCards.Add(card);

                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();
                        
                        return btn;
                    }

                    /// <summary>
                    /// Policy offers share the card picker and the store list. They are drawn by
                    /// SetPolicyProperties and applied rather than bought.
                    /// </summary>
                    public static UIButton CreatePolicyCard(CardInterface card, System.Action<CardInterface> link) {
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetPolicyProperties(btn, card.Policy);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            if (btn != null && _cardPicker != null && _cardPicker.Contains(btn))
                            {
                                _cardPicker.Remove(btn);
                            }

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        SetPolicyProperties(btn, card.Policy);
                        GameplayUI_PauseMenu.OnPause += onPause;
                        btn.style.marginTop = 20;
                        btn.style.marginRight = 90;

                        card.Btn = btn;

                        _cardPicker.Add(btn);

                        btn.clicked += () => {
                            link?.Invoke(card);
                            Audio.Sfx("UI_CardSelectedReward").SetNickname("CardClicked").ForcePlay();
                            card.Policy.Apply();
                            Delete(card);

                            BuysLeft--;

                            // Unlike the store, a single policy pick calls FinishedPolicies,
                            // whatever BuysLeft holds.
                            Card.FinishedPolicies();
                        };

                        btn.hovered += (bool isFocused) => {
                            if(!isFocused) return;
                            Audio.Sfx("UI_CardHovered").SetNickname("CardSelected").ForcePlay();
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        _storeCards.Add(card);

                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();
                        
                        return btn;
                    }

                    /// <summary>
                    /// Merchant offers use their own prefab with the merchant-card class in place
                    /// of card. They are paid for with currency at the price the merchant view
                    /// reports, and they do not touch BuysLeft.
                    /// </summary>
                    public static UIButton CreateMerchantCard(CardInterface card, System.Action<CardInterface> link) {
                        VisualElement prefab = MerchantCardPrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);
                        btn.RemoveFromClassList("card");
                        btn.AddToClassList("merchant-card");

                        btn.name = card.GetName();

                        SetProperties(btn, card.Card);
                        GameplayUI_PauseMenu.OnPause += onPause;

                        btn.style.marginRight = 60;
                        btn.style.marginBottom = 60;

                        card.Btn = btn;
                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));

                            if(btn != null && _merchantPicker != null && _merchantPicker.Contains(btn)) {
                                _merchantPicker.Remove(btn);
                            }

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };

                        _merchantPicker.Add(btn);

                        btn.clicked += () => {
                            int cost = GameplayUI.Instance.GetSubController<GameplayUI_MerchantView>().NextCardCost;

                            // For example, with a currency of 30 and a cost of 50, only the cancel
                            // sound plays and the card stays. With 80, the currency drops to 30
                            // and the purchase goes ahead.
                            if(Wave.Data.Currency < cost) {
                                Audio.Sfx("Terrain_Cancel_Place").ForcePlay();
                                return;
                            }

                            Wave.Data.ModifyCurrencyBy(-cost);
                            // Taken out of the store list before Delete, so a later
                            // DeleteStoreCards call does not visit it again.
                            _storeCards.Remove(card);

                            link?.Invoke(card);
                            Audio.Sfx("UI_CardSelectedReward").SetNickname("CardClicked").ForcePlay();
                            Card.BuyCard(card.Card);
                            Delete(card);
                        };

                        btn.hovered += (bool isFocused) => {
                            if(!isFocused) return;
                            Audio.Sfx("UI_CardHovered").SetNickname("CardSelected").ForcePlay();
                        };

                        // The price label shows the cost at creation time. UpdateCost lets other
                        // code rewrite it later with a new value.
                        btn.Q<UILabel>("CardPrice").text = $"{GameplayUI.Instance.GetSubController<GameplayUI_MerchantView>().NextCardCost}";

                        card.UpdateCost = (newCost) => {
                            btn.Q<UILabel>("CardPrice").text = $"{newCost}";
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        _storeCards.Add(card);

                        QueryItens.Add(new UIElement() {
                            elementName = card.GetName(),
                            elementText = new LocalizedString(),
                            elementType = InterfaceElementType.Button
                        });

                        Instance.UpdateUI();

                        return btn;
                    }
                    
                #endregion

                #region PREVIEWS

                    /// <summary>
                    /// Builds a small thumbnail inside the CardPreview button. PickingMode.Ignore
                    /// makes the thumbnail skip pointer events, and no navigation entry is added
                    /// for it.
                    /// </summary>
                    public static UIButton CreatePreviewCard(CardInterface card, System.Action<CardInterface> link) {
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            _previewCards.Remove(card);
                            
                            if (btn != null && _cardPreview != null && _cardPreview.Contains(btn))
                            {
                                _cardPreview.Remove(btn);
                            }

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.pickingMode = PickingMode.Ignore;
                        SetProperties(btn, card.Card);

                        GameplayUI_PauseMenu.OnPause += onPause;

                        // 45 × 62.5 keeps the same 0.72 width-to-height ratio as the full-screen
                        // 216 × 300 preview.
                        btn.style.width = 45;
                        btn.style.height = 62.5f;
                        btn.style.marginTop = 0;
                        btn.style.marginBottom = 3;
                        btn.style.marginLeft = 0;
                        btn.style.marginRight = 0;
                        btn.style.paddingTop = 0;
                        btn.style.paddingBottom = 0;
                        btn.style.paddingLeft = 0;
                        btn.style.paddingRight = 0;
                        // Dropping the card USS class means no rules written for .card apply to
                        // the thumbnail.
                        btn.RemoveFromClassList("card");

                        card.Btn = btn;

                        _cardPreview.Add(btn);

                        btn.clicked += () => {
                            link?.Invoke(card);
                            Delete(card);
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        _previewCards.Add(card);

                        Instance.UpdateUI();

                        return btn;
                    }

                    /// <summary>
                    /// Builds the large version of a deck card inside the deck-preview holder. It
                    /// is tracked in the same list as the thumbnails.
                    /// </summary>
                    public static UIButton CreateFullScreenPreviewCard(CardInterface card, System.Action<CardInterface> link) {
                        VisualElement prefab = CardInterfacePrefab.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            if(card.Placed) return;

                            _previewCards.Remove(card);
                            
                            if (btn != null && _deckPreviewHolder != null && _deckPreviewHolder.Contains(btn))
                            {
                                _deckPreviewHolder.Remove(btn);
                            }

                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.pickingMode = PickingMode.Ignore;
                        SetProperties(btn, card.Card);

                        GameplayUI_PauseMenu.OnPause += onPause;

                        btn.style.width = 216;
                        btn.style.height = 300;
                        btn.style.marginTop = 0;
                        btn.style.marginBottom = 10;
                        btn.style.marginLeft = 0;
                        btn.style.marginRight = 10;
                        btn.style.paddingTop = 0;
                        btn.style.paddingBottom = 0;
                        btn.style.paddingLeft = 0;
                        btn.style.paddingRight = 0;
                        btn.RemoveFromClassList("card");

                        card.Btn = btn;

                        _deckPreviewHolder.Add(btn);

                        btn.clicked += () => {
                            link?.Invoke(card);
                            Delete(card);
                        };

                        if(Selected == null) Instance.SelectElement(btn);

                        _previewCards.Add(card);

                        Instance.UpdateUI();

                        return btn;
                    }
            
                    /// <summary>
                    /// Rebuilds both previews from Wave.PlayerDeck, using two separate
                    /// CardInterface objects per entry. A deck of 5 gives 5 thumbnails, 5 full-size
                    /// cards and 10 list entries.
                    /// </summary>
                    public static void PopulatePreview() {
                        // VisualElement.Clear detaches the old children directly; it does not run
                        // their DeleteBtn closures.
                        _cardPreview.Clear();
                        _deckPreviewHolder.Clear();
                        _previewCards.Clear();
                        var customCards = Wave.PlayerDeck;
                
                        for(int i = 0;i < customCards.Length; i++) {
                            CreatePreviewCard(new CardInterface(customCards[i].Card, Wave.PlayerKing.Scriptable), null);
                            CreateFullScreenPreviewCard(new CardInterface(customCards[i].Card, Wave.PlayerKing.Scriptable), null);
                        }
                    }

                    /// <summary>
                    /// Shows one 125 × 125 rounded square per enemy king, filled with that king's
                    /// colour.
                    /// </summary>
                    public static void PopulateEnemiesHolder() {
                        _enemiesHolder.Clear();

                        var enemies = Wave.GetEnemyKings();

                        for(int i = 0;i < enemies.Length; i++) {
                            VisualElement element = new() {
                                style = {
                                    width = 125,
                                    height = 125
                                }
                            };

                            element.BorderRadius(5);
                            element.Margin(10);

                            element.style.backgroundColor = enemies[i].Scriptable.KingColor;
                    
                            _enemiesHolder.Add(element);
                        }
                    }

                #endregion

                #region HELPERS

                    /// <summary>
                    /// Iterating by index is stable here because the store, policy and merchant
                    /// DeleteBtn closures never remove items from _storeCards.
                    /// </summary>
                    public static void DeleteStoreCards() {
                        for(int i = 0; i < _storeCards.Count; i++) {
                            _storeCards[i].DeleteBtn();
                        }
                
                        _storeCards.Clear();
                    }

                    /// <summary>
                    /// Accepts a null card or a card without a DeleteBtn and does nothing in either
                    /// case.
                    /// </summary>
                    public static void Delete(CardInterface card) {
                        if(card != null) card.DeleteBtn?.Invoke();
                    }
            
                    private static void SetSelected(CardInterface card) {
                        Selected = card;
                    }

                    /// <summary>
                    /// Runs only while a card is selected and handles three cases. On release it
                    /// tears the clone down and returns to Placing or Battle. On the first pressed
                    /// frame over the selected card it creates the clone. On every pressed frame it
                    /// moves the clone to the pointer.
                    /// </summary>
                    private void DragCard() {
                        bool pressing = Input.Interact.IsPressing;
                
                        if(IsDragging && !pressing) {
                            _root.Remove(_cloneBtn);
                            _cloneBtn = null;
                            GameplayUI_PauseMenu.OnPause -= _clonePause;
                            IsDragging = false;
                            Selected = null;
                            Dragging?.Invoke(false);

                            // The state after a drop depends on whether a wave is running: Battle
                            // shows the wave-card row, and Placing shows the hand.
                            if(!Wave.Data.Running)
                                SetState(UIState.Placing);
                            else
                                SetState(UIState.Battle);

                            return;
                        }

                        if(pressing) {
                            // A drag starts only when the press is over the selected card's own
                            // button. Pressing elsewhere leaves _cloneBtn null, and nothing
                            // follows the pointer.
                            if(!IsDragging && Selected.Btn.MouseOver) {
                                _lastSelected = Selected;

                                // The clone gets a new CardInterface holding the same card data
                                // and king, so its DeleteBtn and Btn never replace those of the
                                // hand card.
                                _cloneBtn = CreateHoverCard(new CardInterface(Selected.Card, Selected.King), Color.black);
                                _root.Add(_cloneBtn);
                                
                                // Transitions are set to none before the absolute-position writes,
                                // and afterwards to all with a 0.4 s duration, before the scale is
                                // set to 0.7.
                                _cloneBtn.style.transitionProperty = new List<StylePropertyName>() { "none" };
                                _cloneBtn.style.position = Position.Absolute;
                                _cloneBtn.style.top = Length.Auto();
                                _cloneBtn.style.bottom = 0;
                                _cloneBtn.style.left = 0;
                                _cloneBtn.style.right = Length.Auto();

                                IsDragging = true;
                                SetState(UIState.Dragging);

                                Dragging?.Invoke(true);

                                // fala de tutorial
                                var tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
                                if(tutorial.IsInStage(0))
                                {
                                    GameplayUI.Instance.GetSubController<GameplayUI_Mask>().MoveTo(new Vector3(0.5f, 0.7f));
                                }
                                if(tutorial.IsInStage(5))
                                {
                                    GameplayUI.Instance.GetSubController<GameplayUI_Mask>().MoveTo(new Vector3(0.15f, 0.45f));
                                }
                                
                                _cloneBtn.style.transitionDuration = new List<TimeValue>() { 0.4f };
                                _cloneBtn.style.transitionProperty = new List<StylePropertyName>() { "all" };
                                _cloneBtn.transform.scale = new Vector3(0.7f, 0.7f);

                                Audio.Sfx("UI_CardClicked").SetNickname("CardClicked").ForcePlay();
                            }

                            // Reached on every pressed frame. Without a clone there is nothing to
                            // move.
                            if(_cloneBtn == null) return;

                            // The viewport position runs from 0 to 1 and is scaled to a panel 1080
                            // units high. The ratio is computed in int arithmetic: 1920×1080 gives
                            // 1920, and 1366×768 gives 1920 (from 1920.9). At the screen centre, x
                            // = 0.5·1920 − 80 = 880 and y = −540 + 120 = −420. The y value is
                            // negative because the clone is anchored at bottom 0.
                            Vector2 mousePos = Camera.main.ScreenToViewportPoint(Input.MousePosition.Value);
                            float ratio = 1080 * Screen.width / Screen.height;

                            Vector2 finalPos = new Vector2((mousePos.x * ratio) - 80, -mousePos.y * 1080 + 120);
                            
                            _cloneBtn.transform.position = finalPos;
                    
                            // Puts the dragged card back as the selection each frame while the
                            // pointer is held.
                            Selected = _lastSelected;
                        }
                    }

                    /// <summary>
                    /// Acts only on the frame Interact is released during a drag. A wave card
                    /// during a running wave is cast into the world here. Every other card is
                    /// handed to the Place subscribers.
                    /// </summary>
                    private void CheckPlacing() {
                        if(IsDragging) {
                            if(Input.Interact.IsUp) {
                                if(Wave.Data.Running && Selected.Card.IsWave) {
                                    Camera cam = Camera.main;
                                    Vector3 mPos = Input.MousePosition.Value;
                                    // Projects the pointer to a point 10 units in front of the
                                    // camera, then casts a ray from the camera through that point,
                                    // reaching up to 100 units.
                                    Vector3 mP = cam.ScreenToWorldPoint(new Vector3(mPos.x, mPos.y, 10));

                                    if(Physics.Raycast(cam.transform.position, (mP - cam.transform.position).normalized, out RaycastHit hit, 100)) {
                                        // On a hit, the card acts at the hit point and its button
                                        // is removed. On a miss, nothing happens, and DragCard
                                        // then ends the drag as usual.
                                        Selected.Card.First(hit.point);
                                        Selected.DeleteBtn?.Invoke();
                                    }

                                    return;
                                }

                                Place?.Invoke();

                                Dragging?.Invoke(false);
                            }
                        }
                    }

                    /// <summary>
                    /// Completes a placement. It requires a non-null Selected. Clearing IsDragging
                    /// here means the release branch of DragCard will not run, so this method
                    /// removes the clone and unsubscribes its pause handler itself.
                    /// </summary>
                    public static void UseCard() {
                        IsDragging = false;
                        Selected.Place();
                
                        if(_cloneBtn != null) {
                            if(Instance._root.Contains(_cloneBtn))
                                Instance._root.Remove(_cloneBtn);
                    
                            _cloneBtn = null;
                            GameplayUI_PauseMenu.OnPause -= _clonePause;
                        }

                        SetState(UIState.Placing);
                    }

                #endregion

                #region UI

                    /// <summary>
                    /// Lights the first quantity hearts and dims the rest to 0.2. For example, 3
                    /// lights hearts 0–2 and dims hearts 3–8. A value of 0 or below dims all of
                    /// them, and 9 or more lights all of them.
                    /// </summary>
                    public static void SetHearts(int quantity) {
                        for(int i = 0;i < _hearts.Length; i++) {
                            if(i < quantity) {
                                _hearts[i].style.opacity = 1;
                            } else {
                                _hearts[i].style.opacity = 0.2f;
                            }
                        }
                    }
            
                    /// <summary>
                    /// For example, 4 shows "Day 4".
                    /// </summary>
                    public static void SetWaveText(int waveNumber) {
                        _waveText.text = $"Day {waveNumber}";
                    }

                    public static void SetAttackingKing(string kingName) {
                        _attackingKingText.text = kingName;
                    }
            
                    /// <summary>
                    /// For example, (12, 7) shows "12 Allies | 7 Enemies".
                    /// </summary>
                    public static void SetEntityCount(int allies, int enemies) {
                        _entityCountText.text = $"{allies} Allies | {enemies} Enemies";
                    }

                #endregion

            #endregion

            /// <summary>
            /// Every state sets the timeline, the hand slide, the blur and the panel displays
            /// together, so a new state must set all of them to avoid leaving panels from the
            /// previous state visible. Shop and Policy create their cards on each entry, and
            /// Placing resets Wave's turn counter on each entry.
            /// </summary>
            public static void SetState(UIState state) {
                State = state;

                switch(state) {
                    // None leaves the display of both card rows as it is; it only slides the hand
                    // out and hides the panels.
                    case UIState.None:
                        ShowTimeline();
                        ShowCards(false);
                        SetBlurOpacity(0, 0.5f);
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    case UIState.Placing:
                        ShowTimeline();

                        ShowCards(true);

                        SetBlurOpacity(0, 0.5f);

                        // Runs on every entry into Placing, including after a drag ends or the
                        // deck preview closes.
                        Wave.Data.ResetTurnsLeft();

                        _cardsRoot.style.display = DisplayStyle.Flex;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    case UIState.Battle:
                        ShowTimeline();

                        ShowCards(false);

                        SetBlurOpacity(0, 0.5f);

                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.Flex;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    // Night-tinted full blur over 1 s. Store cards are generated for the current
                    // wave king before the picker fades in.
                    case UIState.Shop:
                        HideTimeline();

                        SetBlurColor(Instance._blurNightColor);
                        SetBlurOpacity(1, 1);

                        Card.CreateStoreCards(Wave.WaveKing.Scriptable);

                        ShowCards(false);

                        // FADE IN DOS CARDS DA LOJA
                        FadeInShopAnimation();
                        
                        _cardPicker.style.display = DisplayStyle.Flex;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    // Hides both card rows, so only the drag clone stays visible.
                    case UIState.Dragging:
                        ShowTimeline();

                        ShowCards(false);

                        SetBlurOpacity(0, 0.5f);

                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    case UIState.DeckPreview:
                        HideTimeline();

                        SetBlurColor(Instance._blurNormalColor);

                        ShowCards(false);

                        SetBlurOpacity(1, 0.5f);
                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.Flex;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    // Uses the store fade with the delay skipped, so the card picker animates at
                    // once and neither the shop view nor WasInMerchant is involved. The blur
                    // colour is not set here, so it keeps whatever was last applied.
                    case UIState.Merchant:
                        HideTimeline();

                        SetBlurOpacity(1, 0.5f);

                        ShowCards(false);

                        FadeInShopAnimation(true);

                        GameplayUI.Instance.GetSubController<GameplayUI_MerchantView>().Show();

                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.Flex;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.Flex;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    case UIState.Diplomat:
                        HideTimeline();

                        SetBlurColor(Instance._blurNormalColor);
                        SetBlurOpacity(1, 0.5f);

                        ShowCards(false);

                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.Flex;
                        break;
                    // Hides both card rows and the panels while the timeline stays visible.
                    case UIState.Destroy:
                        ShowTimeline();

                        SetBlurOpacity(0, 0.5f);

                        ShowCards(false);
                    
                        _cardsRoot.style.display = DisplayStyle.None;
                        _wCardsRoot.style.display = DisplayStyle.None;
                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    case UIState.Policy:
                        HideTimeline();

                        SetBlurColor(Instance._blurNightColor);
                        SetBlurOpacity(1, 1);

                        Card.CreatePolicyCards();

                        ShowCards(false);

                        FadeInPolicyAnimation();
                        
                        _cardPicker.style.display = DisplayStyle.Flex;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;
                        _diplomatPanel.style.display = DisplayStyle.None;
                        break;
                    // Hides the panels and throws for an unknown value. State has already been
                    // overwritten by then.
                    default:
                        HideTimeline();

                        SetBlurColor(Instance._blurNormalColor);
                        SetBlurOpacity(0, 0.5f);

                        ShowCards(false);

                        _cardPicker.style.display = DisplayStyle.None;
                        _deckPreview.style.display = DisplayStyle.None;
                        _merchantPanel.style.display = DisplayStyle.None;

                        throw new System.NotImplementedException("Invalid State");
                }
            }

            /// <summary>
            /// Slides the hand row down by 100% of its own height instead of changing its display,
            /// so showing it again does not recompute the layout. It affects only the hand row.
            /// </summary>
            public static void ShowCards(bool show) {
                _cardsRoot.style.translate = new Translate(Length.Percent(0), Length.Percent(show ? 0 : 100), 0);
            }

            /// <summary>
            /// All six fade helpers use the same "ShopAnimation" routine key.
            /// </summary>
            public static void FadeInShopAnimation(bool skipDelay = false) {
                Routine.Play("ShopAnimation", FadeInShopRoutine(skipDelay), Instance);
            }

            public static void FadeOutShopAnimation() {
                Routine.Play("ShopAnimation", FadeOutShopRoutine(), Instance);
            }

            public static void FadeInPolicyAnimation(bool skipDelay = false) {
                Routine.Play("ShopAnimation", FadeInPolicyRoutine(skipDelay), Instance);
            }

            public static void FadeOutPolicyAnimation() {
                Routine.Play("ShopAnimation", FadeOutPolicyRoutine(), Instance);
            }

            public static void FadeInMerchantAnimation() {
                Routine.Play("ShopAnimation", FadeInMerchantRoutine(), Instance);
            }

            public static void FadeOutMerchantAnimation() {
                Routine.Play("ShopAnimation", FadeOutMerchantRoutine(), Instance);
            }

            /// <summary>
            /// Fills the enemy squares and then runs a fade-in, hold and fade-out. The sequence
            /// ends in the Placing state.
            /// </summary>
            public static void ShowEnemies() {
                SetBlurColor(Instance._blurNormalColor);
                PopulateEnemiesHolder();
                Instance.StartCoroutine(ShowEnemiesRoutine());
            }
            
            public static void Alert(Side side) {
                
            }

            private static IEnumerator AlertRoutine(VisualElement element) {
                element.style.display = DisplayStyle.Flex;
                yield return new WaitForSeconds(0.1f);
                element.style.display = DisplayStyle.None;
                yield return new WaitForSeconds(0.1f);
                element.style.display = DisplayStyle.Flex;
                yield return new WaitForSeconds(0.1f);
                element.style.display = DisplayStyle.None;
            }
            
            /// <summary>
            /// Opacity rises by 0.03 per 0.01 s wait until it reaches 0.9, which takes about 30
            /// steps. It then snaps to 1, holds for 0.5 s, falls the same way below 0.1, hides the
            /// panel and switches to Placing. Each wait lasts at least one frame, so the real
            /// duration grows at low frame rates.
            /// </summary>
            private static IEnumerator ShowEnemiesRoutine() {
                SetBlurOpacity(1, 0.5f);

                _enemiesPanel.style.opacity = 0;
                _enemiesPanel.style.display = DisplayStyle.Flex;

                while(_enemiesPanel.style.opacity.value < 0.9f) {
                    _enemiesPanel.style.opacity = _enemiesPanel.style.opacity.value + 0.03f;
                    yield return new WaitForSeconds(0.01f);
                }

                _enemiesPanel.style.opacity = 1;

                yield return new WaitForSeconds(0.5f);

                while(_enemiesPanel.style.opacity.value > 0.1f) {
                    _enemiesPanel.style.opacity = _enemiesPanel.style.opacity.value - 0.03f;
                    yield return new WaitForSeconds(0.01f);
                }

                _enemiesPanel.style.opacity = 0;
                _enemiesPanel.style.display = DisplayStyle.None;

                SetState(UIState.Placing);
            }

            /// <summary>
            /// Tints the king banner with the king's colour and runs the show-and-hide sequence on
            /// this component.
            /// </summary>
            public static void DisplayKing(KingSo king) {
                SetBlurColor(Instance._blurNormalColor);

                _kingName.style.unityBackgroundImageTintColor = king.KingColor;

                Instance.StartCoroutine(DisplayKingRoutine());
            }
            
            /// <summary>
            /// Same stepping as the enemy reveal, with a 2 s hold. The blur intensity drops to 0.5
            /// during the display and is set back to 1 at the end.
            /// </summary>
            private static IEnumerator DisplayKingRoutine()
            {
                SetBlurIntensity(0.5f);
                SetBlurOpacity(1, 0.5f);

                _kingName.style.opacity = 0;
                _kingName.style.display = DisplayStyle.Flex;

                while(_kingName.style.opacity.value < 0.9f) {
                    _kingName.style.opacity = _kingName.style.opacity.value + 0.03f;
                    yield return new WaitForSeconds(0.01f);
                }

                _kingName.style.opacity = 1;

                yield return new WaitForSeconds(2);

                while(_kingName.style.opacity.value > 0.1f) {
                    _kingName.style.opacity = _kingName.style.opacity.value - 0.03f;
                    yield return new WaitForSeconds(0.01f);
                }

                _kingName.style.opacity = 0;
                _kingName.style.display = DisplayStyle.None;

                SetBlurOpacity(0, 0.5f);
                SetBlurIntensity(1);
            }

            /// <summary>
            /// Hides the hand, then, unless the delay is skipped, waits 0.7 s only when
            /// WasInMerchant was set, before showing the shop view. The picker then fades in while
            /// moving from 50 units below to its rest position. The final values are written
            /// exactly after the loop.
            /// </summary>
            private static IEnumerator FadeInShopRoutine(bool skipDelay = false) {
                _cardPicker.style.opacity = 0;
                Vector2 startPos = Vector2.up * 50;

                ShowCards(false);
                _cardsRoot.style.display = DisplayStyle.None;
                
                if(!skipDelay)
                {
                    if(WasInMerchant)
                    {
                        yield return new WaitForSeconds(0.7f);
                    }
                    WasInMerchant = false;
                    
                    GameplayUI.Instance.GetSubController<GameplayUI_ShopView>().Show();
                }
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _cardPicker.style.opacity = progress;
                    _cardPicker.transform.position = Vector2.Lerp(startPos, Vector2.zero, progress);
                    yield return null;
                }

                _cardPicker.style.opacity = 1;
                _cardPicker.transform.position = Vector2.zero;
            }
            
            /// <summary>
            /// Reverses the store fade and brings the hand row back into view before the picker
            /// fades away.
            /// </summary>
            private static IEnumerator FadeOutShopRoutine() {
                _cardPicker.style.opacity = 1f;
                Vector2 startPos = Vector2.up * 50;

                _cardsRoot.style.display = DisplayStyle.Flex;

                ShowCards(true);
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _cardPicker.style.opacity = 1 - progress;
                    _cardPicker.transform.position = Vector2.Lerp(Vector2.zero, startPos, progress);
                    yield return null;
                }

                _cardPicker.style.opacity = 0;
                _cardPicker.transform.position = startPos;
            }

            /// <summary>
            /// Unlike the store fade, the 0.7 s wait always happens when the delay is not skipped.
            /// The policy view is shown after that wait.
            /// </summary>
            private static IEnumerator FadeInPolicyRoutine(bool skipDelay = false) {
                _cardPicker.style.opacity = 0;
                Vector2 startPos = Vector2.up * 50;

                ShowCards(false);
                _cardsRoot.style.display = DisplayStyle.None;
                
                if(!skipDelay)
                {
                    yield return new WaitForSeconds(0.7f);
                    GameplayUI.Instance.GetSubController<GameplayUI_PolicyView>().Show();
                }
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _cardPicker.style.opacity = progress;
                    _cardPicker.transform.position = Vector2.Lerp(startPos, Vector2.zero, progress);
                    yield return null;
                }

                _cardPicker.style.opacity = 1;
                _cardPicker.transform.position = Vector2.zero;
            }
            
            private static IEnumerator FadeOutPolicyRoutine() {
                _cardPicker.style.opacity = 1f;
                Vector2 startPos = Vector2.up * 50;

                _cardsRoot.style.display = DisplayStyle.Flex;

                ShowCards(true);
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _cardPicker.style.opacity = 1 - progress;
                    _cardPicker.transform.position = Vector2.Lerp(Vector2.zero, startPos, progress);
                    yield return null;
                }

                _cardPicker.style.opacity = 0;
                _cardPicker.transform.position = startPos;
            }

            /// <summary>
            /// Animates the merchant picker instead of the card picker, with no delay and no
            /// sub-view shown.
            /// </summary>
            private static IEnumerator FadeInMerchantRoutine() {
                _merchantPicker.style.opacity = 0;
                Vector2 startPos = Vector2.up * 50;

                ShowCards(false);
                _cardsRoot.style.display = DisplayStyle.None;
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _merchantPicker.style.opacity = progress;
                    _merchantPicker.transform.position = Vector2.Lerp(startPos, Vector2.zero, progress);
                    yield return null;
                }

                _merchantPicker.style.opacity = 1;
                _merchantPicker.transform.position = Vector2.zero;
            }

            private static IEnumerator FadeOutMerchantRoutine() {
                _merchantPicker.style.opacity = 1;
                Vector2 startPos = Vector2.up * 50;

                _cardsRoot.style.display = DisplayStyle.Flex;

                ShowCards(true);
                
                foreach (float progress in new Progress(0.5f, GameplayUI.Instance.PanelAnimation))
                {
                    _merchantPicker.style.opacity = 1 - progress;
                    _merchantPicker.transform.position = Vector2.Lerp(Vector2.zero, startPos, progress);
                    yield return null;
                }

                _merchantPicker.style.opacity = 0;
                _merchantPicker.transform.position = startPos;
            }

            /// <summary>
            /// Ends the current wave into the Shop state and moves focus to CardPreview.
            /// </summary>
            private void FinishWave() {
                Wave.EndWave(UIState.Shop, true);

                SelectElement("CardPreview");
            }

            /// <summary>
            /// After one second, a running tutorial shows its first stage and stops this routine;
            /// otherwise the HUD enters Placing.
            /// </summary>
            private static IEnumerator StartRoutine() {
                yield return new WaitForSeconds(1);

                var tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
                if(tutorial.IsPlaying) {
                    tutorial.ShowStage(0);
                    yield break;
                }

                SetState(UIState.Placing);
            }

            private static void ShowTimeline() {
                GameplayUI.Instance.GetSubController<GameplayUI_PlacingView>().ShowTimeline();
            }

            private static void HideTimeline() {
                GameplayUI.Instance.GetSubController<GameplayUI_PlacingView>().HideTimeline();
            }

            /// <summary>
            /// Animates from the material's current value, so a call made during a fade starts from
            /// the midpoint. For example, at 0.4 on the way to 1, SetBlurOpacity(0) fades from 0.4
            /// to 0 over 0.5 s. An exactly equal target returns without starting a routine.
            /// </summary>
            public static void SetBlurOpacity(float opacity, float duration = 0.5f) {
                float s = Instance._blurMat.GetFloat("_BlurOpacity");
                if(opacity == s) return;

                Routine.Play("BlurOpacity", BlurRoutine(s, opacity, duration), Instance);
            }

            /// <summary>
            /// Clamped to [0, 1], so 1.5 is written as 1.
            /// </summary>
            public static void SetBlurIntensity(float intensity) {
                Instance._blurMat.SetFloat("_Intensity", Mathf.Clamp(intensity, 0, 1));
            }

            public static void SetBlurColor(Color col) {
                Instance._blurMat.SetColor("_Filter", col);
            }

            /// <summary>
            /// Iterates Progress for the given duration, then writes the exact target, so the last
            /// value does not depend on the final progress step.
            /// </summary>
            private static IEnumerator BlurRoutine(float s, float opacity, float duration) {
                foreach (float progress in new Progress(duration))
                {
                    Instance._blurMat.SetFloat("_BlurOpacity", Mathf.Lerp(s, opacity, progress));
                    yield return null;
                }

                Instance._blurMat.SetFloat("_BlurOpacity", opacity);
            }

            #region STATIC METHODS

                /// <summary>
                /// Deactivating and then reactivating runs OnEnable again, which recreates the card
                /// lists and resets BuysLeft to 0.
                /// </summary>
                public static void ActivateGameObject(bool enable) {
                    Instance.gameObject.SetActive(enable);
                }

                #region CARD METHODS

                    /// <summary>
                    /// Builds the drag clone. It registers no navigation entry and is not added to
                    /// any card list; DragCard tracks it only through _cloneBtn.
                    /// </summary>
                    private UIButton CreateHoverCard(CardInterface card, Color customColor) {
                        VisualElement prefab = _cardInterface.CloneTree();
                        UIButton btn = prefab.Q<UIButton>();
                        System.Action onPause = () => SetProperties(btn, card.Card);

                        card.DeleteBtn = () => {
                            QueryItens.Remove(QueryItens.Find(x => x.elementName == card.GetName()));
                            
                            _cardsRoot.Remove(btn);
                            
                            Selected = null;
                            
                            GameplayUI_PauseMenu.OnPause -= onPause;
                        };
                
                        btn.name = card.GetName();
                        btn.style.borderRightColor = customColor;
                        btn.style.borderLeftColor = customColor;
                        btn.style.borderTopColor = customColor;
                        btn.style.borderBottomColor = customColor;
                
                        SetProperties(btn, card.Card);
                        // Kept so the drop that removes the clone also unsubscribes it.
                        GameplayUI_PauseMenu.OnPause += _clonePause = onPause;

                        card.Btn = btn;

                        _root.Add(btn);

                        return btn;
                    }

                    /// <summary>
                    /// Fills the frame, art, title and description, then the three level slots.
                    /// Each slot first gets the on or off sprite, which is replaced by the type
                    /// icon for buildings, castles, spells and troops and tinted with the owner's
                    /// type colour. Slots below CardPower are shown and the rest are hidden. For
                    /// example, a troop with power 2 shows two troop icons.
                    /// </summary>
                    private static void SetProperties(UIButton btn, CardSo card) {
                        btn.style.backgroundImage = new StyleBackground(card.KingFrame);
                        btn.Q<VisualElement>("Image").style.backgroundImage = new StyleBackground(card.ItemSprite);;
                        btn.Q<UILabel>("Title").text = card.ItemName;
                        btn.Q<UILabel>("Desc").text = card.ItemDescription;

                        for(int i = 0;i < 3; i++) {
                            VisualElement levelIllustration = btn.Q<VisualElement>($"Level_0{i + 1}");
                            levelIllustration.style.backgroundImage = new StyleBackground(i < card.CardPower ? Wave.PlayerKing.Scriptable.CardLevelOn : Wave.PlayerKing.Scriptable.CardLevelOff);
                            levelIllustration.style.unityBackgroundImageTintColor = Wave.Data.GetKing(card.Owner).Scriptable.TypeColor;

                            if(card is BuildSo) {
                                levelIllustration.style.backgroundImage = new StyleBackground(Instance.m_BuildingIcon);
                            } else if(card is CastleSo) {
                                levelIllustration.style.backgroundImage = new StyleBackground(Instance.m_CastleIcon);
                            } else if(card is SpellSo) {
                                levelIllustration.style.backgroundImage = new StyleBackground(Instance.m_SpellIcon);
                            } else if(card is TroopSo) {
                                levelIllustration.style.backgroundImage = new StyleBackground(Instance.m_TroopIcon);
                            }

                            levelIllustration.style.opacity = i < card.CardPower ? 1 : 0;
                        }
                    }

                    /// <summary>
                    /// Clears the card frame and fits the policy art inside the image without
                    /// cropping. All three level slots are hidden, since policies carry no power.
                    /// </summary>
                    private static void SetPolicyProperties(UIButton btn, Policies.Policy policy) {
                        btn.style.backgroundImage = (Texture2D)null;
                        btn.Q<VisualElement>("Image").style.backgroundImage = new StyleBackground(policy.ItemSprite);;
                        btn.Q<VisualElement>("Image").style.unityBackgroundScaleMode = ScaleMode.ScaleToFit;
                        btn.Q<UILabel>("Title").text = policy.ItemName;
                        btn.Q<UILabel>("Desc").text = policy.ItemDescription;
                        
                        for(int i = 0; i < 3; i++) {
                            VisualElement levelIllustration = btn.Q<VisualElement>($"Level_0{i + 1}");
                            levelIllustration.style.opacity = 0;
                        }
                    }

                #endregion

            #endregion

        #endregion

    }
}
