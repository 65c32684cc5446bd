/*
 * Base class for text popups, with static factories that spawn them in world space or under a UI
 * parent. Before any scene loads, Init loads the prefabs from the Resources Popups folder. It
 * sorts them into world and screen lists by the type set on each prefab's Popup component, and
 * picks the prefabs named World and Screen as defaults. A factory finds a prefab by name in the
 * matching list, instantiates it, sets its text and position, and calls the subclass's In hook.
 * Destroy calls Out before the object is removed. When a lookup fails, the factory logs an error
 * and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Popups;
using UnityEngine;
using UnityEngine.Events;
using Event = UnityEngine.Event;
using Object = System.Object;

namespace Core
{
    public abstract class Popup : MonoBehaviour
    {
        /// <summary>
        /// The defaults are found by name in the sorted lists at startup. Each stays null when no
        /// prefab has that name.
        /// </summary>
        private static GameObject _defaultWorld, _defaultScreen;
        /// <summary>
        /// Prefabs grouped by their serialized popup type, filled once by Init.
        /// </summary>
        private static GameObject[] _worldPrefabs, _screenPrefabs;

        /// <summary>
        /// Set on each prefab in the inspector. It is read only during Init, to decide which list
        /// the prefab joins.
        /// </summary>
        [SerializeField] private PopupType _popupType;
        /// <summary>
        /// The text element that the factories write the message into. The terrain factory leaves
        /// it unset.
        /// </summary>
        [SerializeField] private TMPro.TMP_Text _mainText;

        /// <summary>
        /// Subclass hooks. In runs right after a factory has positioned and filled a new popup. Out
        /// runs from Destroy, before the game object goes away.
        /// </summary>
        protected abstract void In();
        protected abstract void Out();

        public static string WorldDefaultName { get; private set; }
        public static string ScreenDefaultName { get; private set; }

        /// <summary>
        /// Runs at subsystem registration, before the first scene loads, so the prefab lists exist
        /// before any factory is called.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {
            WorldDefaultName = "World";
            ScreenDefaultName = "Screen";
            // An empty result logs an error and leaves every list and default unassigned.
            GameObject[] prefabs = Resources.LoadAll<GameObject>("Popups/");

            if (prefabs.Length == 0)
            {
                Debug.LogError("Could not find any popup on the resources folder");
                return;
            }

            List<GameObject> worldPopups = new List<GameObject>();
            List<GameObject> screenPopups = new List<GameObject>();
            
            foreach (GameObject gOb in prefabs)
            {
                // One prefab without a Popup component stops the whole scan, so no list is
                // assigned, not even for prefabs that were already sorted.
                if (!gOb.TryGetComponent(out Popup popup))
                {
                    Debug.LogError($"{gOb.name} (prefab) does not have an popup component, but it is inside the popups folder (resources)");
                    return;
                }

                // TryGetComponent also finds subclass components. The private type field is
                // readable here because this code runs inside Popup.
                switch (popup._popupType)
                {
                    case PopupType.World: worldPopups.Add(gOb); break;
                    case PopupType.Screen : screenPopups.Add(gOb); break;
                }
            }

            _worldPrefabs = worldPopups.ToArray();
            _screenPrefabs = screenPopups.ToArray();

            // Names are compared exactly and case-sensitively, so only a world prefab named World
            // becomes the world default.
            _defaultWorld = _worldPrefabs.FirstOrDefault(x => x.name == WorldDefaultName);
            _defaultScreen = _screenPrefabs.FirstOrDefault(x => x.name == ScreenDefaultName);
        }

        #region World
        /// <summary>
        /// Spawns the default world popup with the given text at a world position.
        /// </summary>
        public static Popup WorldDefault(string text, Vector3 position)
        {
            if (_defaultWorld == null)
            {
                Debug.LogError($"Popups doesn't have any 'world' default");
                return null;
            }
            
            // Instantiated with no parent, so the position set below is in world space.
            GameObject instance = Instantiate(_defaultWorld);
            
            if (instance.TryGetComponent(out Popup popup))
            {
                popup._mainText.text = text;
                popup.transform.position = position;
                popup.In();
                return popup;
            }
            
            Debug.LogError($"{WorldDefaultName} doesn't have any popup component");
            return null;
        }

        /// <summary>
        /// Works like WorldDefault, but the prefab is picked by name from the world list. If two
        /// prefabs share a name, the first match wins.
        /// </summary>
        public static Popup WorldCustom(string prefabName, string text, Vector3 position)
        {
            if (_worldPrefabs.Length == 0)
            {
                Debug.LogError($"Popups doesn't have any 'world' prefab");
                return null;
            }

            GameObject prefab = _worldPrefabs.FirstOrDefault(x => x.name == prefabName);

            if (prefab == null)
            {
                Debug.LogError($"Could not find {prefabName} popup prefab");
                return null;
            }
            
            GameObject instance = Instantiate(prefab);
            
            if (instance.TryGetComponent(out Popup popup))
            {
                popup._mainText.text = text;
                popup.transform.position = position;
                popup.In();
                return popup;
            }
            
            Debug.LogError($"{prefabName} doesn't have any popup component");
            return null;
        }

        /// <summary>
        /// Spawns the PlotLevelCenter world prefab and fills it with a card's stats. The prefab
        /// must carry a TerrainPopup, and the main text is not set.
        /// </summary>
        public static Popup Terrain(Vector3 position, string cardName, int level, float health, float attack,
            float attackSpeed, int entityCount, string cardDescription, Kingdoms.CardMovement cards)
        {
            string prefabName = "PlotLevelCenter";

            if (_worldPrefabs.Length == 0)
            {
                Debug.LogError($"Popups doesn't have any 'world' prefab");
                return null;
            }

            GameObject prefab = _worldPrefabs.FirstOrDefault(x => x.name == prefabName);

            if (prefab == null)
            {
                Debug.LogError($"Could not find {prefabName} popup prefab");
                return null;
            }

            GameObject instance = Instantiate(prefab);

            // All stats are assigned before SetCards and In run, so both see the filled values.
            if (instance.TryGetComponent(out TerrainPopup popup))
            {
                popup.transform.position = position;
                popup.CardName = cardName;
                popup.Level = level;
                popup.Health = health;
                popup.Attack = attack;
                popup.AttackSpeed = attackSpeed;
                popup.EntityCount = entityCount;
                popup.CardDescription = cardDescription;
                popup.SetCards(cards);
                popup.In();
                return popup;
            }

            Debug.LogError($"{prefabName} doesn't have any popup component");
            return null;
        }
        #endregion
        
        #region Screen
        /// <summary>
        /// Spawns the default screen popup as a child of the given RectTransform, placed at a
        /// position local to that parent.
        /// </summary>
        public static Popup ScreenDefault(string text, Vector2 position, RectTransform transform)
        {
            if (_defaultScreen == null)
            {
                Debug.LogError($"Popups doesn't have any 'Screen' default");
                return null;
            }
            
            // Parenting at instantiation puts the popup into the parent's UI hierarchy. So
            // localPosition (0, 50) places it 50 units above the parent's origin along the
            // parent's y axis.
            GameObject instance = Instantiate(_defaultScreen, transform);
            
            if (instance.TryGetComponent(out Popup popup))
            {
                popup._mainText.text = text;
                popup.transform.localPosition = position;
                popup.In();
                return popup;
            }
            
            Debug.LogError($"{ScreenDefaultName} doesn't have any popup component");
            return null;
        }

        /// <summary>
        /// Screen counterpart of WorldCustom. It finds the prefab by name among the screen prefabs
        /// and parents it under the given RectTransform.
        /// </summary>
        public static Popup ScreenCustom(string prefabName, string text, Vector2 position, RectTransform transform)
        {
            if (_screenPrefabs.Length == 0)
            {
                Debug.LogError($"Popups doesn't have any 'world' prefab");
                return null;
            }

            GameObject prefab = _screenPrefabs.FirstOrDefault(x => x.name == prefabName);

            if (prefab == null)
            {
                Debug.LogError($"Could not find {prefabName} popup prefab");
                return null;
            }
            
            GameObject instance = Instantiate(prefab, transform);
            
            if (instance.TryGetComponent(out Popup popup))
            {
                popup._mainText.text = text;
                popup.transform.localPosition = position;
                popup.In();
                return popup;
            }
            
            Debug.LogError($"{prefabName} doesn't have any popup component");
            return null;
        }
        #endregion
 
        /// <summary>
        /// Runs the subclass Out hook, then destroys the whole game object. The one-argument call
        /// below resolves to UnityEngine.Object.Destroy, not to this method.
        /// </summary>
        public virtual void Destroy()
        {
            Out();
            Destroy(gameObject);
        }

        /// <summary>
        /// Decides which list Init places a prefab in.
        /// </summary>
        private enum PopupType
        {
            World, Screen
        }
    }
}
