using UnityEngine;
using Xunit;

namespace Tests
{
	public class RaceScreenTests
	{
		[Fact]
		public void TheHudShowsRaceTimeStudsAndChiDuringARace()
		{
			// the race scene has loaded (its clock, the count down): the Loading screen follows Game; the clock runs from "go"
			RaceScene.Grid(1000.0f);
			GUIEd_Screen hud = Facades<GUILayoutFacade>.Instance.GetDock("Game_Web").MonoScreen;
			RaceScene.Go();
			// The clock reads "00:02" within 90 frames of "go".
			Assert.True(UnityHost.RunUntil(() => Shown(hud, "timer") == "00:02", 90));
			Assert.True(GlobalInGameData._pHudShown);

			// on the way the racer picks up studs and chi
			GlobalInGameData._pStudsCurrent = 1250;
			GlobalInGameData._pChiCurrent = 3;
			Assert.True(UnityHost.RunUntil(() => Shown(hud, "timer") == "00:03", 45));
			// Studs are shown with a thousands separator.
			Assert.Equal("1,250", Shown(hud, "studsCount"));
			Assert.Equal("3", Shown(hud, "SpeedGauge_/chiNumber"));
		}

		[Fact]
		public void AFinishedRaceShowsItsResultsOnEndRaceAndContinues()
		{
			TestHost.BootToIntro();

			// route 1 (times to beat 85, 70 and 55 seconds, resident Laval), picked on LevelSelect, which clears the last cup won;
			// finished in 62 seconds with studs and chi, a win (as the finish counts it)
			GlobalInGameData._pCompletedStage = 0;
			TestHost.GoTo("Game", "Game_Web");
			// Started and then stopped, so the race counts as run.
			GlobalInGameData._pRaceStarted = true;
			GlobalInGameData._pStudsCurrent = 1250;
			GlobalInGameData._pChiCurrent += 3;
			GlobalInGameData._pRaceTime = 62.0f;
			GlobalInGameData._pRaceStarted = false;
			// The racesWon stat is what makes the end a win.
			Facades<StatisticsFacade>.Instance.modifyStat("game", "racesWon", 1);
			Facades<GameDataFacade>.Instance.EndLevel();

			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("EndOfRace"), 10));
			GUIEd_Screen endRace = Facades<GUILayoutFacade>.Instance.GetDock("EndOfRace").MonoScreen;
			GUIEd_Object parts = endRace.GetGUIObject("parts");
			// Waits for the parts panel to be active and slid in to an offset below 1.
			Assert.True(UnityHost.RunUntil(() => parts._object.active && parts.xoffset < 1.0f, 150));
			Assert.Equal("You win!", Shown(endRace, "resultPanel/result"));
			// Times are shown as mm:ss, for example 62 s as "01:02" and 85 s as "01:25".
			Assert.Equal("01:02", Shown(endRace, "resultPanel/time"));
			Assert.Equal("01:25", Shown(endRace, "resultPanel/good/time"));
			Assert.Equal("01:10", Shown(endRace, "resultPanel/better/time"));
			Assert.Equal("00:55", Shown(endRace, "resultPanel/best/time"));
			Assert.Equal("1,250", Shown(endRace, "resultPanel/studs"));
			Assert.Equal("3", Shown(endRace, "resultPanel/chi"));
			Assert.Equal("1", Shown(endRace, "resultPanel/chiGold"));

			// two stars: Laval's legs and torso are unlocked, his head is not
			Assert.True(endRace.GetGUIObject("resultPanel/good/star1")._object.visible);
			Assert.True(endRace.GetGUIObject("resultPanel/better/star2")._object.visible);
			Assert.False(endRace.GetGUIObject("resultPanel/best/star3")._object.visible);
			Assert.True(endRace.GetGUIObject("parts/legs/route1")._object.active);
			Assert.False(endRace.GetGUIObject("parts/legs/route2")._object.active);
			Assert.True(endRace.GetGUIObject("parts/head/route1")._object.active);
			Assert.False(endRace.GetGUIObject("parts/legs/locked")._object.visible);
			Assert.False(endRace.GetGUIObject("parts/torso/locked")._object.visible);
			Assert.True(endRace.GetGUIObject("parts/head/locked")._object.visible);

			// then the achievements the race completed, in turn with the parts
			GUIEd_Object achievements = endRace.GetGUIObject("achievements");
			Assert.True(UnityHost.RunUntil(() => achievements._object.active, 150));
			// The achievements take the parts panel's place.
			Assert.False(parts._object.active);
			Assert.Equal("ACH_FIRST_WIN_NAME", Shown(endRace, "achievements/bar1/name"));
			Assert.True(endRace.GetGUIObject("achievements/bar1/ticked")._object.active);
			Assert.True(endRace.GetGUIObject("achievements/bar1/timer")._object.active);

			// the race unlocked Laval's speedor: Replay and Continue both lead to its notice
			TestHost.Click(endRace.GetGUIObject("replayButton"));
			Assert.Equal("SpeedorSaleScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			// Replay sets _pReplayPressed and Continue clears it.
			Assert.True(GlobalInGameData._pReplayPressed);
			Facades<FlowFacade>.Instance.GoBack("EndOfRace");
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("EndOfRace"), 10));
			TestHost.Click(endRace.GetGUIObject("continueButton"));
			Assert.Equal("SpeedorSaleScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.False(GlobalInGameData._pReplayPressed);
		}

		// a first play, by clicks: Start, the shops' Done, the first cup, then the race on the route that LevelSelect shows
		private static void ClickToTheRace(params string[] routeButton)
		{
			// A first play goes through both shops before the cups.
			TestHost.Click("Intro/startButton", "CharacterShop/doneButton", "SpeedorShop/doneButton", "TournamentSelect/characters1");
			TestHost.Click(routeButton);
			TestHost.Click("LevelSelect/raceButton");
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Game_Web"), 30));
		}

		private static float Saved(string path)
		{
			return Facades<GameDataFacade>.Instance.getNumber("gameDataSaved/" + path);
		}

		[Fact]
		public void EachRaceLoadsItsRouteAndIsRecordedUnderItWithItsOwnAchievements()
		{
			RaceScene.Boot();
			RaceScene.OnLoad(1, 100.0f);
			RaceScene.OnLoad(2, 100.0f);
			// No route button is clicked, so the race is on the route LevelSelect starts on, route
			// 1.
			ClickToTheRace();
			RaceScene.Race();
			Assert.True(BootScene.ScreenShows("EndOfRace"));
			float first = GlobalInGameData._pRaceTime;
			Assert.Equal(first, Saved("progression/routes/route1/bestTime"));
			Assert.NotEmpty(Facades<GameDataFacade>.Instance.GetAchievementsCompletedThisRace());

			// Laval's speedor, unlocked, is shown on the way back to LevelSelect; then route 2
			TestHost.Click("EndOfRace/continueButton", "SpeedorSaleScreen/doneButton", "LevelSelect/route2", "LevelSelect/raceButton");
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Game_Web"), 30));
			RaceScene.Race();
			Assert.True(BootScene.ScreenShows("EndOfRace"));
			Assert.Equal(GlobalInGameData._pRaceTime, Saved("progression/routes/route2/bestTime"));
			// Route 2's race leaves route 1's best time as it was.
			Assert.Equal(first, Saved("progression/routes/route1/bestTime"));
			// The first race's achievements are not reported again.
			Assert.Empty(Facades<GameDataFacade>.Instance.GetAchievementsCompletedThisRace());
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void ReplayingTheCupWinningRouteNeitherShowsNorPaysTheCupAgain()
		{
			RaceScene.Boot();
			GameDataFacade gameData = Facades<GameDataFacade>.Instance;
			for (int route = 1; route <= 6; route++)	// a saved game: routes 1 to 5 won, route 6 open
			{
				GlobalDefines._globalDummyValue.setNumber(1f);
				gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.UNLOCKED, ref GlobalDefines._globalDummyValue, route);
				// Route 6 is unlocked but has no stars.
				GlobalDefines._globalDummyValue.setNumber(route < 6 ? 2f : 0f);
				gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, route);
			}
			RaceScene.OnLoad(6, 100.0f);
			ClickToTheRace("LevelSelect/route6");
			RaceScene.Race();
			Assert.True(BootScene.ScreenShows("cupWin"));
			int studs = gameData.GetStudsValue();
			// These are the studs after the cup's pay; the replay must leave them unchanged.
			Assert.Equal(250000, studs);

			// the replay goes by the notice of the speedor that the win unlocked
			TestHost.Click("cupWin/doneButton", "EndOfRace/replayButton", "SpeedorSaleScreen/doneButton");
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Game_Web"), 30));
			RaceScene.Race();
			Assert.True(BootScene.ScreenShows("EndOfRace"));
			Assert.Equal(studs, gameData.GetStudsValue());
			Assert.Empty(RaceScene.errors);
		}

		private static string Shown(GUIEd_Screen screen, string path)
		{
			// This is the text as localised, as the screen shows it.
			return screen.GetGUIObject(path)._object.textData.GetLocalisedText();
		}
	}
}
