/*
 * Runs the main menu as one controller plus panel sub-controllers that switch each other on and
 * off with EnableUI and DisableUI. When the controller is enabled, it sets the game language,
 * turns off the main, options, update and exit panels, and shows the loading panel. The loading
 * panel animates a fill circle until the update check's callback replaces it with the main panel
 * or the update panel. The main panel links its buttons once in Initialize, translates its text
 * and hooks the cheat field again on each enable, and starts the gameplay scene load. Panels that
 * implement IUIDisabler unlink their button handlers in OnParentDisabled.
 */
using Core;
using Core.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenuUI
{
	public class MainMenuUI : UIController<MainMenuUI>
	{
		/// <summary>
		/// Scene picked in the inspector; the main panel passes its name to Scene.Begin when Start
		/// is pressed.
		/// </summary>
		[Space, SerializeField, Scene] string m_Scene;
		/// <summary>
		/// One shared easing curve: the panel fade-ins, the loading circle and the start-button
		/// scale all follow it.
		/// </summary>
		[SerializeField] AnimationCurve m_PanelAnimation;

		public string SceneName { get => m_Scene; }
		public AnimationCurve PanelAnimation { get => m_PanelAnimation; }

		protected override void OnEnable()
		{
			base.OnEnable();

			// The language is set before any panel is enabled, so the translations fetched in the
			// panels' OnEnable use it.
			Game.SetGameLanguage();

			// All panels are switched off first, so only the loading panel starts visible no
			// matter which panels were left active.
			DisableUI<MainMenuUI_Main>();
			DisableUI<MainMenuUI_Options>();
			DisableUI<MainMenuUI_UpdateAvailable>();
			DisableUI<MainMenuUI_DoYouReallyWantToExit>();

			EnableUI<MainMenuUI_Loading>();
		}
	}

	public class MainMenuUI_DoYouReallyWantToExit : UISubController<MainMenuUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
	{
		/// <summary>
		/// The text is translated on every enable rather than once in Initialize, so a language
		/// change made while the panel was hidden appears the next time it opens.
		/// </summary>
		void OnEnable()
		{
			((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);

			Q<TMP_Text>("Title").text = LocalizationManager.GetTermTranslation("MainMenu_DoYouReallyWantToExit_ReallyWantToExit");
			Q<Button>("ReallyWantToExit_YesBtn").TranslateChildrenText("MainMenu_DoYouReallyWantToExit_YesBtn");
			Q<Button>("ReallyWantToExit_NoBtn").TranslateChildrenText("MainMenu_DoYouReallyWantToExit_NoBtn");
		}

		public void Initialize()
		{
			Button yesBtn = Q<Button>("ReallyWantToExit_YesBtn");
			Button noBtn = Q<Button>("ReallyWantToExit_NoBtn");

			Button[] buttons = Game.CreateArray(yesBtn, noBtn);

			Audio.LinkClickSFX("UI_ButtonClick", buttons);
			Audio.LinkHoverSFX("UI_ButtonHover", buttons);

			yesBtn.Link(OnYes);
			noBtn.Link(OnNo);
		}

		public void OnParentDisabled()
		{
			Q<Button>("ReallyWantToExit_YesBtn").Unlink(OnYes);
			Q<Button>("ReallyWantToExit_NoBtn").Unlink(OnNo);
        }

		private void OnYes()
		{
			Game.Quit();
		}

		void OnNo()
		{
			EnableUI<MainMenuUI_Main>();
			DisableUI<MainMenuUI_DoYouReallyWantToExit>();
		}
	}

	/// <summary>
	/// Acts as a press-any-key panel: Update polls every frame and, on the first key, hands over to
	/// the loading panel and disables itself, which stops the polling.
	/// </summary>
	public class MainMenuUI_Initialize : UISubController<MainMenuUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
	{
		void OnEnable()
		{
			((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);
		}

		/// <summary>
		/// Empty because this panel links no buttons; it exists only to satisfy IUIInitializer.
		/// </summary>
		public void Initialize()
		{
		}

		public void OnParentDisabled()
		{
		}

		private void Update()
		{
			if(!Core.Input.AnyKey)
				return;

			EnableUI<MainMenuUI_Loading>();
			DisableUI<MainMenuUI_Initialize>();
		}
	}

	public class MainMenuUI_Loading : UISubController<MainMenuUI>, IUIInitializer, IUIPanelEnabler, IUIFadeInFromBottomAnimation
	{
		private Image m_LoadingCircle;
		private int m_Multiplier = 1;

		void OnEnable()
		{
			((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);

			// The update check runs on each enable, and its callback swaps this panel for the main
			// panel or the update panel depending on HasUpdates.
			UpdateChecker.UpdateInfo(() =>
			{
				bool hasUpdates = UpdateChecker.HasUpdates;
				DisableUI<MainMenuUI_Loading>();
				// The two calls get opposite flags, so whichever HasUpdates selects is the panel
				// that ends up enabled.
				EnableUI<MainMenuUI_Main>(!hasUpdates);
				EnableUI<MainMenuUI_UpdateAvailable>(hasUpdates);
			});
		}

		void OnDisable()
		{
			// Stops the spinner that Initialize started under the same "Loading" name, keyed to
			// this panel.
			Routine.Stop("Loading", this);
		}

		public void Initialize()
		{
			m_LoadingCircle = Q<Image>("LoadingCircle");

			Routine.Play("Loading", Loading(), this);
		}

		/// <summary>
		/// Spins forever: it fills the circle from 0 to 1 over one ProgressRealtime pass, flips the
		/// fill direction, drains it from 1 to 0, flips it back and repeats. Flipping between the
		/// halves changes which end of the arc moves, and each yield waits one frame.
		/// </summary>
		System.Collections.IEnumerator Loading()
		{
			while (true)
			{
				foreach (float prog in new ProgressRealtime(1, Controller.PanelAnimation))
				{
					m_LoadingCircle.fillAmount = prog;
					yield return null;
				}

				m_LoadingCircle.fillClockwise = !m_LoadingCircle.fillClockwise;

				foreach (float prog in new ProgressRealtime(1, Controller.PanelAnimation))
				{
					m_LoadingCircle.fillAmount = 1 - prog;
					yield return null;
				}

				m_LoadingCircle.fillClockwise = !m_LoadingCircle.fillClockwise;
			}
		}
	}

	public class MainMenuUI_Main : UISubController<MainMenuUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
	{
		/// <summary>
		/// Set once Start is pressed so that further clicks cannot begin a second scene load; it is
		/// never cleared in this class.
		/// </summary>
		private bool m_Loading;
		private TMP_Text m_CustomPhrase;

		void OnEnable()
		{
			((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);

			Button startBtn = Q<Button>("StartBtn");
			Button optionsBtn = Q<Button>("OptionsBtn");
			Button quitBtn = Q<Button>("QuitBtn");
			Button updateBtn = Q<Button>("UpdateBtn");

			// Removing before adding leaves exactly one CheatValueChanged listener after each
			// enable, instead of adding another one every time.
			Q<TMP_InputField>("CheatInput").onValueChanged.RemoveListener(CheatValueChanged);
			Q<TMP_InputField>("CheatInput").onValueChanged.AddListener(CheatValueChanged);

			startBtn      .GetComponentInChildren<TMP_Text>().text = LocalizationManager.GetTermTranslation("MainMenu_Main_Start");
			optionsBtn    .GetComponentInChildren<TMP_Text>().text = LocalizationManager.GetTermTranslation("MainMenu_Main_Options");
			quitBtn       .GetComponentInChildren<TMP_Text>().text = LocalizationManager.GetTermTranslation("MainMenu_Main_Quit");
			// Passing true also finds inactive children, which matters because the update button
			// is hidden when there is no update.
			updateBtn     .GetComponentInChildren<TMP_Text>(true).text = LocalizationManager.GetTermTranslation("MainMenu_Main_UpdateAvailable");
			
			Q<TMP_Text>("9KingsWishlistTitle").text = LocalizationManager.GetTermTranslation("Wishlist9Kings");
		}

		public void Initialize()
		{
			Button startBtn = Q<Button>("StartBtn");
			Button optionsBtn = Q<Button>("OptionsBtn");
			Button quitBtn = Q<Button>("QuitBtn");
			Button steamBtn = Q<Button>("SteamBtn");
			Button updateBtn = Q<Button>("UpdateBtn");

			m_CustomPhrase = Q<TMP_Text>("CustomPhrase");

			// Start is left out of the shared list because it gets its own click sound below.
			Button[] buttons = Game.CreateArray(optionsBtn, quitBtn, steamBtn, updateBtn);

			Audio.LinkClickSFX("UI_ButtonClick", buttons);
			Audio.LinkHoverSFX("UI_ButtonHover", buttons);

			Audio.LinkClickSFX("UI_StartButton", startBtn);
			Audio.LinkHoverSFX("UI_ButtonHover", startBtn);

			startBtn.Link(OnStartBtn);
			optionsBtn.Link(OnOptionsBtn);
			steamBtn.Link(OnSteamBtn);
			updateBtn.Link(OnUpdateBtn);
			// The update button and the custom phrase exclude each other: the button shows only
			// when updates exist, and the phrase only when they don't.
			updateBtn.gameObject.SetActive(UpdateChecker.HasUpdates);
			quitBtn.Link(OnQuitBtn);

			m_CustomPhrase.gameObject.SetActive(!UpdateChecker.HasUpdates);
			RandomizeCustomPhrase();
		}

		public void OnParentDisabled()
		{
			Button startBtn = Q<Button>("StartBtn");
			Button optionsBtn = Q<Button>("OptionsBtn");
			Button quitBtn = Q<Button>("QuitBtn");
			Button steamBtn = Q<Button>("SteamBtn");
			Button updateBtn = Q<Button>("UpdateBtn");

			startBtn.Unlink(OnStartBtn);
			optionsBtn.Unlink(OnOptionsBtn);
			steamBtn.Unlink(OnSteamBtn);
			updateBtn.Unlink(OnUpdateBtn);
		}

		void OnStartBtn()
		{
			if (m_Loading)
				return;

			Audio.Stop("MenuMusic");
			// The scene loads after a 0.5 s fade to black, and its complete event stops the scale
			// routine started below.
			Scene.Begin(Controller.SceneName)
			     .SetStyle(LoadStyle.AfterTransition)
			     .SetTransition(TransitionStyle.Fade, Color.black, 0.5f)
			     .SetCompleteEvent(() => { Routine.Stop("PlayCoroutine", this); })
			     .Load();

			m_Loading = true;

			// Meanwhile the panel scales from 1x to 2x along the shared curve with a duration
			// argument of 20, unless the load's complete event stops it first.
			System.Collections.IEnumerator playCoroutime = Routine.Progress(prog =>
			{
				// The scene change can destroy the object before the routine is stopped, so the
				// callback returns instead of touching its transform.
				if (gameObject == null)
					return;

				transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2, prog);
			}, 20, Controller.PanelAnimation);

			Routine.Play("PlayCoroutine", playCoroutime, this);
		}

		void OnOptionsBtn()
		{
			EnableUI<MainMenuUI_Options>();
			DisableUI<MainMenuUI_Main>();
		}

		void OnQuitBtn()
		{
			EnableUI<MainMenuUI_DoYouReallyWantToExit>();
			DisableUI<MainMenuUI_Main>();
		}

		void OnSteamBtn()
		{
			Application.OpenURL("https://store.steampowered.com/app/2784470/9_Kings");
		}

		void OnUpdateBtn()
		{
			Application.OpenURL("https://games-studio.example/3kings");
		}

		/// <summary>
		/// Runs on every keystroke and compares the whole field case-insensitively with each code,
		/// so a code fires as soon as it is fully typed with nothing else in the field. Each match
		/// writes settings, saves them and reloads the menu scene.
		/// </summary>
		private void CheatValueChanged(string input)
		{
			void SaveAndReload()
			{
				// Saving comes before the reload so that the changed settings survive the scene
				// load.
				Save.Settings();
				Audio.Stop("MenuMusic");
				UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
			}

			SaveSettings sets = SaveSettings.Instance;

			if (input.Equals("DEVCODE", System.StringComparison.OrdinalIgnoreCase))
			{
				sets.UnlockAllKings(true);
				sets.TUTORIAL_ALREADY_PLAYED = true;
				sets.DIFFICULTY_COUNT = 3;

				SaveAndReload();
			}
			else if (input.Equals("DEVCLOSE", System.StringComparison.OrdinalIgnoreCase))
			{
				sets.UnlockAllKings(false);
				sets.TUTORIAL_ALREADY_PLAYED = false;
				sets.DIFFICULTY_COUNT = 1;

				SaveAndReload();
			}
			else if (input.Equals("GODLIKE", System.StringComparison.OrdinalIgnoreCase))
			{
				sets.GODLIKE_CHEAT_ENABLED = true;
				SaveAndReload();
			}
			else if (input.StartsWith("WAVE", System.StringComparison.OrdinalIgnoreCase) && input.Length == 6)
			{
				// WAVE needs exactly two trailing characters: "WAVE05" gives val 5 and stores
				// START_WAVE 4. "WAVE00" or non-digits return without saving.
				if (!int.TryParse(input.Substring(4, 2), out int val) || val < 1)
					return;

				sets.START_WAVE = val - 1;
				SaveAndReload();
			}
			else if (input.Equals("SKIPTUTORIAL", System.StringComparison.OrdinalIgnoreCase))
			{
				sets.TUTORIAL_ALREADY_PLAYED = true;
				SaveAndReload();
			}
			else if (input.Equals("INFINITYMONEY", System.StringComparison.OrdinalIgnoreCase))
			{
				sets.START_COINS = int.MaxValue;
				SaveAndReload();
			}
			else if (input.Equals("DISABLECHEATS", System.StringComparison.OrdinalIgnoreCase))
			{
				Game.ResetCheats();
				SaveAndReload();
			}
			else if (input.StartsWith("SHOWFPS", System.StringComparison.OrdinalIgnoreCase) && input.Length == 8)
			{
				// The eighth character is the switch: T turns the counter on and F turns it off.
				// Any other letter leaves SHOW_FPS unchanged but still saves and reloads.
				string toggle = input.Substring(7,1);

				if (toggle.Equals("T", System.StringComparison.OrdinalIgnoreCase))
				{
					sets.SHOW_FPS = true;
				}
				else if (toggle.Equals("F", System.StringComparison.OrdinalIgnoreCase))
				{
					sets.SHOW_FPS = false;
				}

				SaveAndReload();
			}
		}

		/// <summary>
		/// Picks one of seven terms uniformly; the int Random.Range excludes its upper bound, so
		/// the choice is 0 to 6. It translates the term and then fills in that term's stat
		/// placeholder. A stat that is zero or missing falls back to phrase 6, so no phrase shows
		/// an empty stat.
		/// </summary>
		public void RandomizeCustomPhrase()
		{
			void SetDefault()
			{
				m_CustomPhrase.text = LocalizationManager.GetTermTranslation("MainMenuUI_Main_CustomPhrase6");
			}

			string[] phrases = new string[]
						{
							"MainMenuUI_Main_CustomPhrase0",
							"MainMenuUI_Main_CustomPhrase1",
							"MainMenuUI_Main_CustomPhrase2",
							"MainMenuUI_Main_CustomPhrase3",
							"MainMenuUI_Main_CustomPhrase4",
							"MainMenuUI_Main_CustomPhrase5",
							"MainMenuUI_Main_CustomPhrase6"
						};

			int randomChoice = Random.Range(0, phrases.Length);

			SaveSettings sets = SaveSettings.Instance;

			m_CustomPhrase.text = LocalizationManager.GetTermTranslation(phrases[randomChoice]);

			switch (randomChoice)
			{
				case 0:
					if (sets.GAMES_PLAYED == 0)
					{
						SetDefault();
						break;
					}

					// Replace only works if the translated term contains the exact token;
					// otherwise the text stays as it was.
					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{GAMES_PLAYED}", Core.SaveSettings.Instance.GAMES_PLAYED.ToString());
					break;
				case 1:
					if (sets.HighScore == null || sets.HighScore.Wave == 0)
					{
						SetDefault();
						break;
					}

					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{HIGHEST_SCORE}", Core.SaveSettings.Instance.HighScore.Wave.ToString());
					break;
				case 2:
					if (sets.MAX_TIME_IN_GAME == 0)
					{
						SetDefault();
						break;
					}

					// TotalMinutes is used so runs of an hour or more keep their hours as minutes:
					// 3725 s shows as 62:05.
					System.TimeSpan timePlayed = System.TimeSpan.FromSeconds(Core.SaveSettings.Instance.MAX_TIME_IN_GAME);
					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{MAX_TIME_ALIVE}", string.Format("{0:00}:{1:00}", (int)timePlayed.TotalMinutes, timePlayed.Seconds));
					break;
				case 3:
					if (sets.TOTAL_TIME_IN_GAME == 0)
					{
						SetDefault();
						break;
					}

					timePlayed = System.TimeSpan.FromSeconds(Core.SaveSettings.Instance.TOTAL_TIME_IN_GAME);
					// Hours are not wrapped at a day: 3725 s shows as 1:02:05.
					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{PLAYTIME}", string.Format("{0:0}:{1:00}:{2:00}", (int)timePlayed.TotalHours, timePlayed.Minutes, timePlayed.Seconds));
					break;
				case 4:
					if (sets.TOTAL_COINS == 0)
					{
						SetDefault();
						break;
					}

					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{TOTAL_COINS}", Core.SaveSettings.Instance.TOTAL_COINS.ToString());
					break;
				case 5:
					if (sets.TOTAL_ENEMIES_KILLED == 0)
					{
						SetDefault();
						break;
					}

					m_CustomPhrase.text = m_CustomPhrase.text.Replace("{TOTAL_ENEMIES}", Core.SaveSettings.Instance.TOTAL_ENEMIES_KILLED.ToString());
					break;
				case 6:
				default:
					SetDefault();
					break;
			}
		}
	}
}
