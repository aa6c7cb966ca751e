using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		// the boot enters the splash, which shows its pages in turn, then moves on to Intro
		[Fact]
		public void TheBootShowsTheSplashPagesThenReachesTheIntroScreen()
		{
			TestHost.BootGame();
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("copyrightInfo"), 30));
			GUIEd_Screen splash = TestHost.Screen("copyrightInfo");
			GUIObject logo = splash.GetGUIObject("legoLogo")._object;
			GUIObject copyright = splash.GetGUIObject("copyright")._object;
			Assert.Equal((1f, 0f), (logo.alphaInShader, copyright.alphaInShader));
			Assert.True(UnityHost.RunUntil(() => copyright.alphaInShader == 1f, 300));
			Assert.Equal(0f, logo.alphaInShader);

			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), 300));
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal("copyrightInfo", Facades<FlowFacade>.Instance.PreviousLocation);
			Assert.False(BootScene.ScreenShows("copyrightInfo"));
		}

		[Fact]
		public void IntroStartGoesToTheShopOnTheFirstPlayOnly()
		{
			TestHost.BootToIntro();
			GUIEd_Screen intro = TestHost.Screen("Intro");

			TestHost.Click(intro.GetGUIObject("startButton"));
			Assert.Equal("CharacterShop", Facades<FlowFacade>.Instance.CurrentLocation);

			// Clearing the flag by hand after returning to Intro plays the part of a later play.
			TestHost.GoTo("Intro", "Intro");
			GlobalInGameData._firstTimePLay = false;
			TestHost.Click(intro.GetGUIObject("startButton"));
			Assert.Equal("TournamentSelect", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}
}
