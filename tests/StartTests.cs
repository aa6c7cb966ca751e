using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void TheBootReachesTheIntroScreen()
		{
			TestHost.BootGame();

			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), 900));
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal("copyrightInfo", Facades<FlowFacade>.Instance.PreviousLocation);
			Assert.False(BootScene.ScreenShows("copyrightInfo"));
		}

		[Fact]
		public void IntroStartGoesToTheShopOnTheFirstPlayOnly()
		{
			TestHost.BootGame();
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), 900));
			GUIEd_Screen intro = Facades<GUILayoutFacade>.Instance.GetDock("Intro").MonoScreen;

			TestHost.Click(intro.GetGUIObject("startButton"));
			Assert.Equal("CharacterShop", Facades<FlowFacade>.Instance.CurrentLocation);

			TestHost.GoTo("Intro", "Intro");
			GlobalInGameData._firstTimePLay = false;
			TestHost.Click(intro.GetGUIObject("startButton"));
			Assert.Equal("TournamentSelect", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}
}
