/*
 * Builds the MainMenu and KingSelection objects that the tests drive, in place of scene assets.
 * Add and Set are the building blocks: Add makes children named as the panels' QChilds lookups
 * expect, and Set fills private serialized fields by reflection. Each root is made inactive,
 * filled, and only then activated, so its controllers wake with their fields and sub controllers
 * in place. King, Kings and KingSelection make the king data, while Until, Q, Click and Shows
 * serve the tests.
 */
using System;
using System.Reflection;
using Core;
using Core.Entities;
using Core.Itens;
using Core.UI;
using KingSelectionUI;
using MainMenuUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Menu = MainMenuUI.MainMenuUI;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>
    /// The objects the MainMenu and KingSelection scenes hold: named children as the panels' Q lookups expect,
    /// serialized fields set before the root wakes, as a scene load does.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>
        /// Makes a child of the parent carrying one component. The child's name is what the lookups
        /// search for.
        /// </summary>
        public static T Add<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        public static void Set(object target, string field, object value)
        {
            // Walks from the runtime type up through its base types with DeclaredOnly, because
            // GetField on a derived type does not return a base class's private fields. The most
            // derived match wins.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    f.SetValue(target, value);
                    return;
                }
            // If no type in the chain declares the field, the call throws rather than doing
            // nothing.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Steps frames until the condition holds; the update check's request may take some real time.</summary>
        public static void Until(Func<bool> done, float seconds = 10f)
        {
            // The deadline is wall-clock time, not a frame count, because the update check's
            // request runs in real time. Sleep(1) gives it that time between frames.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Player.Step(1f / 60f);
                System.Threading.Thread.Sleep(1);
            }
            // The condition is checked once more after the loop, so one that turns true on the
            // last frame still passes.
            Assert(done());
        }

        private static void Assert(bool ok) => Xunit.Assert.True(ok, "the frames ran out before the condition held");

        private static Button Button(GameObject parent, string name)
        {
            var button = Add<Button>(parent, name);
            // The Text child holds the button's label, which the options test reads.
            Add<TMP_Text>(button.gameObject, "Text");
            return button;
        }

        /// <summary>An option row: an Image named as the code asks, holding its label and its control.</summary>
        private static T Row<T>(GameObject parent, string name) where T : Component
        {
            var row = Add<Image>(parent, name).gameObject;
            Add<TMP_Text>(row, "Label");
            // The options test finds the control through GetComponentInChildren on the row's
            // Image.
            return Add<T>(row, "Control");
        }

        private static GameObject Panel<T>(GameObject root, string name) where T : Component => Add<T>(root, name).gameObject;

        /// <summary>The option rows both options panels look up (main menu and pause menu).</summary>
        public static void OptionRows(GameObject panel)
        {
            // Both volume sliders run from 0 to 5, so the options test's 2.5 is the midpoint.
            Row<Slider>(panel, "MusicVolume").maxValue = 5;
            Row<Slider>(panel, "SfxVolume").maxValue = 5;
            Row<TMP_Dropdown>(panel, "Resolution");
            Row<TMP_Dropdown>(panel, "Language");
            Row<Toggle>(panel, "Fullscreen");
            Row<Toggle>(panel, "PlotDamage");
            Button(panel, "ApplyBtn");
        }

        /// <summary>The pause menu of the gameplay HUD: its main and options panels in a holder.</summary>
        public static GameplayUI_PauseMenu PauseMenu(GameObject ui)
        {
            var pause = Add<GameplayUI_PauseMenu>(ui, "PauseMenu");
            // Gets the same mixer asset and identity curve as the main menu's options panel.
            Set(pause, "m_AudioMixer", Resources.Load<AudioMixer>("Audio/Mixer"));
            Set(pause, "m_VolumeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            // The Main and Options panels sit under Holder, and the options test checks whether
            // each is active after Apply.
            var holder = Add<CanvasGroup>(pause.gameObject, "Holder").gameObject;
            var main = Add<CanvasGroup>(holder, "Main").gameObject;
            foreach (string name in new[] { "ResumeBtn", "OptionsBtn", "MenuBtn", "SteamBtn" })
                Button(main, name);
            OptionRows(Add<CanvasGroup>(holder, "Options").gameObject);
            return pause;
        }

        /// <summary>The main menu: the controller on the root, one child a panel, every panel active as saved.</summary>
        public static Menu MainMenu()
        {
            var root = new GameObject("MainMenuUI");
            // The root stays inactive until the end, so Awake sees the serialized fields and the
            // sub controller list.
            root.SetActive(false);
            var menu = root.AddComponent<Menu>();
            Set(menu, "m_Scene", "KingSelection");
            Set(menu, "m_PanelAnimation", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            var loading = Panel<MainMenuUI_Loading>(root, "Loading");
            Add<Image>(loading, "LoadingCircle");

            var main = Panel<MainMenuUI_Main>(root, "Main");
            foreach (string name in new[] { "StartBtn", "OptionsBtn", "QuitBtn", "SteamBtn", "UpdateBtn" })
                Button(main, name);
            Add<TMP_InputField>(main, "CheatInput");
            Add<TMP_Text>(main, "9KingsWishlistTitle");
            Add<TMP_Text>(main, "CustomPhrase");

            var options = Panel<MainMenuUI_Options>(root, "Options");
            Set(options.GetComponent<MainMenuUI_Options>(), "m_AudioMixer", Resources.Load<AudioMixer>("Audio/Mixer"));
            Set(options.GetComponent<MainMenuUI_Options>(), "m_VolumeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            OptionRows(options);

            var update = Panel<MainMenuUI_UpdateAvailable>(root, "UpdateAvailable");
            var exit = Panel<MainMenuUI_DoYouReallyWantToExit>(root, "DoYouReallyWantToExit");
            foreach (GameObject panel in new[] { update, exit })
            {
                Add<TMP_Text>(panel, "Title");
                Add<TMP_Text>(panel, "Subtitle");
                Button(panel, "ReallyWantToExit_YesBtn");
                Button(panel, "ReallyWantToExit_NoBtn");
            }

            // Each panel's controller is found through its UISubController<Menu> base and stored
            // in this order.
            Set(menu, "m_SubControllers", Array.ConvertAll(new[] { loading, main, options, update, exit },
                panel => panel.GetComponent<UISubController<Menu>>()));
            root.SetActive(true);
            return menu;
        }

        public static T Q<T>(Component root, string name) where T : Component => root.QChilds<T>(name);

        public static void Click(Component root, string button) => Q<Button>(root, button).onClick.Invoke();

        /// <summary>
        /// A panel counts as shown when its own object is active.
        /// </summary>
        public static bool Shows<T>(Menu menu) where T : UISubController<Menu> => menu.GetSubController<T>().gameObject.activeSelf;

        /// <summary>A king of the test's collection, its castle card naming its owner.</summary>
        public static KingSo King(string name, CardOwnership owner)
        {
            var king = ScriptableObject.CreateInstance<KingSo>();
            king.name = name;
            king.KingNameKey = name;
            // Every king gets red. Its sprites come from the Test resources folder, named after
            // the king, with "Gray" added for the locked card.
            king.KingColor = Color.red;
            king.Castle = ScriptableObject.CreateInstance<CastleSo>();
            king.Castle.Owner = owner;
            king.Deck = ScriptableObject.CreateInstance<DeckSo>();
            king.KingPreviewCard = Resources.Load<Sprite>("Test/" + name);
            king.KingGrayPreviewCard = Resources.Load<Sprite>("Test/" + name + "Gray");
            return king;
        }

        public static KingCollectionSo Kings(params KingSo[] kings)
        {
            var collection = ScriptableObject.CreateInstance<KingCollectionSo>();
            // The collection keeps its kings in the private _groupArray field.
            Set(collection, "_groupArray", kings);
            return collection;
        }

        /// <summary>The king selection: the controller with its settings asset, the main panel and a card prefab.</summary>
        public static KingSelection KingSelection(KingCollectionSo kings)
        {
            // The card prefab holds what KingSelectionTests reads: the Image's colour and sprite,
            // a Button, an Animator, the KingName text and a plain Lock child.
            var card = Player.CreatePrefab("Test/KingCard");
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            card.AddComponent<Animator>();
            Add<Image>(card, "Blur");
            Add<TMP_Text>(card, "KingName");
            new GameObject("Lock").transform.SetParent(card.transform);
            // The settings asset carries the card prefab and the kings collection to the
            // controller.
            var settings = ScriptableObject.CreateInstance<KingSelectionSO>();
            Set(settings, "m_CardPrefab", card);
            Set(settings, "m_Kings", kings);

            var root = new GameObject("KingSelection");
            // Inactive for the same reason as the main menu root: the fields go in before the
            // controller wakes.
            root.SetActive(false);
            var selection = root.AddComponent<KingSelection>();
            Set(selection, "m_Settings", settings);
            Set(selection, "m_PanelAnimation", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            var main = Add<KingSelection_Main>(root, "Main");
            new GameObject("CardHolder").transform.SetParent(main.transform);
            Add<TMP_Text>(main.gameObject, "SelectYourKingTxt");
            Set(main, "m_Mask", Add<Image>(main.gameObject, "Mask"));
            Set(main, "m_BlackBG", Add<Image>(main.gameObject, "BlackBG"));
            var maskColor = Add<Image>(main.gameObject, "MaskColor");
            Add<Image>(maskColor.gameObject, "Fill");
            Set(main, "m_MaskColor", maskColor);
            var warLevel = Add<CanvasGroup>(main.gameObject, "WarLevel").gameObject;
            Set(main, "m_WarLevelTitle", Add<TMP_Text>(warLevel, "Title"));
            Add<CanvasGroup>(warLevel, "TitleLock");
            var level = Add<TMP_Text>(warLevel, "Level");
            // The arrow buttons are children of the Level text.
            Add<Button>(level.gameObject, "LeftBtn");
            Add<Button>(level.gameObject, "RightBtn");
            Set(main, "m_WarLevelText", level);
            Set(main, "m_BackToMenuBtn", Add<Button>(main.gameObject, "BackBtn"));

            // Main is the only sub controller.
            Set(selection, "m_SubControllers", new UISubController<KingSelection>[] { main });
            root.SetActive(true);
            return selection;
        }
    }
}
