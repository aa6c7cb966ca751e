/*
 * Each test boots to the Intro, some with route saves written first, then clicks through screens.
 * It checks what shows, where the flow is, the global game state and the sound. Route saves and
 * the chosen route pass through GlobalDefines._globalDummyValue, a shared value taken by ref, so
 * its number is set right before each write.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		// the game starts and shows the Intro, with the routes up to unlockedRoutes won, with these stars, as a race end saves them
		private static void BootWithRoutesWon(int unlockedRoutes, params int[] stars)
		{
			TestHost.BootToIntro();
			GameDataFacade gameData = Facades<GameDataFacade>.Instance;
			// Routes 1 to unlockedRoutes get UNLOCKED = 1 and STARS_EARNED = stars[route - 1], so
			// stars needs at least unlockedRoutes entries.
			for (int route = 1; route <= unlockedRoutes; route++)
			{
				GlobalDefines._globalDummyValue.setNumber(1f);
				gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.UNLOCKED, ref GlobalDefines._globalDummyValue, route);
				GlobalDefines._globalDummyValue.setNumber(stars[route - 1]);
				gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, route);
			}
		}

		[Fact]
		public void TournamentPicksAnUnlockedCupAndALockedOneStaysLocked()
		{
			// Six routes are saved with 3, 3, 2, 2, 1 and 1 stars. With these saves cup 2 is open
			// and cup 3 is locked, its characters dimmed to a red of 0.1.
			BootWithRoutesWon(6, 3, 3, 2, 2, 1, 1);
			TestHost.GoTo("TournamentSelect", "TournamentSelect");
			GUIEd_Screen tournament = TestHost.Screen("TournamentSelect");

			Assert.False(tournament.GetGUIObject("lock2").isVisible);
			Assert.True(tournament.GetGUIObject("lock3").isVisible);
			Assert.Equal(0.1f, tournament.GetGUIObject("characters3")._object.uniformColor.r);

			// A click on the locked cup leaves the flow on TournamentSelect, while cup 2 opens
			// LevelSelect on map2.
			TestHost.Click(tournament.GetGUIObject("characters3"));
			Assert.Equal("TournamentSelect", Facades<FlowFacade>.Instance.CurrentLocation);

			TestHost.Click(tournament.GetGUIObject("characters2"));
			Assert.True(BootScene.ScreenShows("LevelSelect"));
			Assert.True(TestHost.Screen("LevelSelect").GetGUIObject("map2").isVisible);
			Assert.False(TestHost.Screen("LevelSelect").GetGUIObject("map1").isVisible);
		}

		[Fact]
		public void LevelSelectShowsTheSavedRoutesAndRacesThePickedOne()
		{
			// Routes 1 to 3 are saved with 3, 1 and 0 stars. With _firstTimePLay false, Start goes
			// straight to TournamentSelect rather than through the shops that the first-play test
			// clicks.
			BootWithRoutesWon(3, 3, 1, 0);
			GlobalInGameData._firstTimePLay = false;
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("startButton"));
			TestHost.Click(TestHost.Screen("TournamentSelect").GetGUIObject("characters1"));
			Assert.True(BootScene.ScreenShows("LevelSelect"));
			GUIEd_Screen levelSelect = TestHost.Screen("LevelSelect");

			// Route 1 shows three stars, and route 2 one lit star and an unlit second. Route 3 is
			// open and route 4 locked; the highlight starts on route 3.
			Assert.True(levelSelect.GetGUIObject("route1/starOn3").isVisible);
			Assert.True(levelSelect.GetGUIObject("route2/starOn1").isVisible);
			Assert.False(levelSelect.GetGUIObject("route2/starOn2").isVisible);
			Assert.True(levelSelect.GetGUIObject("route2/starOff2").isVisible);
			Assert.False(levelSelect.GetGUIObject("route3/lock").isVisible);
			Assert.True(levelSelect.GetGUIObject("route4/lock").isVisible);
			Assert.True(levelSelect.GetGUIObject("route3/highlight").isVisible);

			// Clicking the locked route 4 leaves the highlight where it is; route 2 takes it.
			TestHost.Click(levelSelect.GetGUIObject("route4"));
			Assert.True(levelSelect.GetGUIObject("route3/highlight").isVisible);
			TestHost.Click(levelSelect.GetGUIObject("route2"));
			Assert.True(levelSelect.GetGUIObject("route2/highlight").isVisible);
			Assert.False(levelSelect.GetGUIObject("route3/highlight").isVisible);

			TestHost.Click(levelSelect.GetGUIObject("raceButton"));
			Assert.True(BootScene.ScreenShows("Loading"));
			// Reading (false) ROUTE back into the dummy value gives 2, the route picked before
			// racing.
			Facades<GameDataFacade>.Instance.ManageGameData(false, GameDataFacade.DATA_PARAM.ROUTE, ref GlobalDefines._globalDummyValue);
			Assert.Equal(2, (int)GlobalDefines._globalDummyValue.getNumber());
		}

		[Fact]
		public void BackButtonsRunTheirHandlerThenFollowTheirLink()
		{
			TestHost.BootToIntro();
			GUIEd_Screen tournament = TestHost.Screen("TournamentSelect");
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("startButton"));
			// A first play runs from Start through CharacterShop and SpeedorShop to
			// TournamentSelect, and by then _pCompletedStage is no longer 0.
			TestHost.Click(TestHost.Screen("CharacterShop").GetGUIObject("doneButton"));
			TestHost.Click(TestHost.Screen("SpeedorShop").GetGUIObject("doneButton"));
			Assert.True(BootScene.ScreenShows("TournamentSelect"));
			Assert.NotEqual(0, GlobalInGameData._pCompletedStage);

			// Back resets _pCompletedStage to 0, plays Menu_Back_02 on an AudioSource under
			// SoundManager, and returns to the Intro.
			TestHost.Click(tournament.GetGUIObject("backButton"));
			Assert.Equal(0, GlobalInGameData._pCompletedStage);
			Assert.Contains(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == "Menu_Back_02");
			Assert.True(BootScene.ScreenShows("Intro"));

			// a later play: Start goes to the cups, a cup to its routes, and back twice to the Intro
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("startButton"));
			TestHost.Click(tournament.GetGUIObject("characters1"));
			TestHost.Click(TestHost.Screen("LevelSelect").GetGUIObject("backButton"));
			Assert.True(BootScene.ScreenShows("TournamentSelect"));
			TestHost.Click(tournament.GetGUIObject("backButton"));
			Assert.True(BootScene.ScreenShows("Intro"));
		}

		[Fact]
		public void LoadingShowsATipAndTheNextOneNextTime()
		{
			TestHost.BootToIntro();
			GUIEd_Screen loading = TestHost.Screen("Loading");

			TestHost.GoTo("Loading", "Loading");
			// Five frames so the spinner has turned; the first visit shows tip 1 and the next
			// visit tip 2.
			UnityHost.RunFrames(5);
			Assert.True(loading.GetGUIObject("tip1").isActive);
			Assert.True(loading.GetGUIObject("tipText1").isActive);
			Assert.False(loading.GetGUIObject("tip2").isActive);
			Assert.True(loading.GetGUIObject("spinner").imagerot != 0f);

			TestHost.GoTo("Intro", "Intro");
			TestHost.GoTo("Loading", "Loading");
			Assert.False(loading.GetGUIObject("tip1").isActive);
			Assert.True(loading.GetGUIObject("tip2").isActive);
			Assert.True(loading.GetGUIObject("tipText2").isActive);
		}

		[Fact]
		public void TutorialsShowTheirHintAndGoBack()
		{
			TestHost.BootToIntro();
			GUIEd_Screen tutorials = TestHost.Screen("TutorialScreen_Mobile");

			// The tutorial pauses the game (timeScale 0) and opens on the CHI hint. Its first hint
			// frame gives way to the second within 45 frames.
			GlobalInGameData.ShowTutorialScreen(GlobalDefines.TUTORIALS.CHI);
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("TutorialScreen_Mobile"), 30));
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("TUTORIAL_CHI", tutorials.GetGUIObject("title").textid);
			Assert.True(tutorials.GetGUIObject("hintChi1").isActive);
			Assert.False(tutorials.GetGUIObject("hintBoost1").isActive);
			Assert.True(UnityHost.RunUntil(() => tutorials.GetGUIObject("hintChi2").isActive, 45));
			Assert.False(tutorials.GetGUIObject("hintChi1").isActive);

			// Exit shows a count of "3" first, then returns to the Intro within 120 frames with
			// timeScale back at 1.
			TestHost.Click(tutorials.GetGUIObject("exitButton"));
			UnityHost.RunFrame();
			Assert.Equal("3", tutorials.GetGUIObject("count").textid);
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), 120));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void TheMuteButtonMutesTheSoundAndARestartKeepsIt()
		{
			// A fresh prefs file, reused by each boot below, so the mute setting starts unset and
			// each restart reads what the last run saved.
			string prefsFile = TestHost.NewPrefsFile();
			TestHost.BootToIntro(prefsFile);
			GUIEd_Screen intro = TestHost.Screen("Intro");
			UnityHost.RunFrame();
			// audioBtnOff is the button shown while sound is on; muting swaps it for audioBtn and
			// mutes the Music source.
			Assert.False(intro.GetGUIObject("navBtnsHolder/audioBtn").isActive);

			TestHost.Click(intro.GetGUIObject("navBtnsHolder/audioBtnOff"));
			Assert.True(SoundManager.Instance.Mute);
			Assert.True(SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().mute);
			Assert.True(intro.GetGUIObject("navBtnsHolder/audioBtn").isActive);
			Assert.False(intro.GetGUIObject("navBtnsHolder/audioBtnOff").isActive);

			// A restart with the same prefs keeps the mute.
			TestHost.BootToIntro(prefsFile);
			intro = TestHost.Screen("Intro");
			UnityHost.RunFrame();
			Assert.True(SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().mute);
			Assert.True(intro.GetGUIObject("navBtnsHolder/audioBtn").isActive);
			Assert.False(intro.GetGUIObject("navBtnsHolder/audioBtnOff").isActive);

			// Unmuting is kept across the next restart too.
			TestHost.Click(intro.GetGUIObject("navBtnsHolder/audioBtn"));
			TestHost.BootToIntro(prefsFile);
			intro = TestHost.Screen("Intro");
			UnityHost.RunFrame();
			Assert.False(SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().mute);
			Assert.True(intro.GetGUIObject("navBtnsHolder/audioBtnOff").isActive);
		}
	}
}
