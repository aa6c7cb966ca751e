/*
 * Each test boots to the Intro and reaches a screen by TestHost clicks or GoTo. It then checks the
 * shown text, element state, flow location and studs. Shown reads an element's text after
 * localisation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The menu screens' jobs, each from the boot, driven by clicks or the flow as a player would.
	public class MenuScreensTests
	{
		private static string Shown(GUIEd_Object element)
		{
			return element._object.textData.GetLocalisedText();
		}

		[Fact]
		public void DialogConfirmsAndGoesBack()
		{
			TestHost.BootToIntro();
			// Opened with the SAFE_SIGN_IN link; the test expects the dialog's title and message
			// keys to show as they are.
			TestHost.GoTo("SAFE_SIGN_IN", "Dialog");
			GUIEd_Screen dialog = TestHost.Screen("Dialog");
			Assert.Equal("SAFE_SIGN_IN_TITLE", Shown(dialog.GetGUIObject("title")));
			Assert.Equal("SAFE_SIGN_IN_MESSAGE", Shown(dialog.GetGUIObject("message")));

			// Confirming returns the flow to the Intro and hides the dialog.
			TestHost.Click(dialog.GetGUIObject("confirmButton"));
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.True(BootScene.ScreenShows("Intro"));
			Assert.False(BootScene.ScreenShows("Dialog"));
		}

		[Fact]
		public void CoolHomePaysAnIncentiveOnce()
		{
			TestHost.BootToIntro();
			GUIEd_Screen bios = TestHost.Screen("CoolStuff_Bio");
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("coolStuffButton"));
			TestHost.Click(bios.GetGUIObject("homeButton"));
			GUIEd_Screen home = TestHost.Screen("CoolStuff_Home");
			GUIEd_Object news = home.GetGUIObject("button2");
			// The incentive shows with a thousands separator.
			Assert.Equal("10,000", Shown(home.GetGUIObject("button2/incentiveLabel")));

			// The first click pays 10,000 studs, updates the total label and hides the incentive
			// label.
			TestHost.Click(news);
			Assert.Equal(10000, Facades<GameDataFacade>.Instance.GetStudsValue());
			Assert.Equal("10,000", Shown(home.GetGUIObject("navBtnsHolder/studsTotal/label")));
			Assert.False(home.GetGUIObject("button2/incentiveLabel").isActive);

			TestHost.Click(home.GetGUIObject("backButton"));
			TestHost.Click(bios.GetGUIObject("homeButton"));
			// After leaving and coming back, the incentive image is hidden too, and a second click
			// pays nothing more.
			Assert.False(home.GetGUIObject("button2/incentiveImage").isActive);
			TestHost.Click(news);
			Assert.Equal(10000, Facades<GameDataFacade>.Instance.GetStudsValue());
		}

		[Fact]
		public void CoolBioPagesThroughTheBios()
		{
			TestHost.BootToIntro();
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("coolStuffButton"));
			// Waits up to 300 frames for the bio screen.
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("CoolStuff_Bio"), 300));
			GUIEd_Screen bios = TestHost.Screen("CoolStuff_Bio");
			Assert.Equal("Laval", Shown(bios.GetGUIObject("name")));
			// There are four bios. Right from page 1 gives Cragger, and left twice from page 2
			// wraps round to page 4, Worriz.
			Assert.Equal("1/4", Shown(bios.GetGUIObject("page")));

			TestHost.Click(bios.GetGUIObject("rightButton"));
			Assert.Equal("Cragger", Shown(bios.GetGUIObject("name")));
			Assert.Equal("BIO_CRAGGER", Shown(bios.GetGUIObject("bio")));
			// Only the current bio's image is visible.
			Assert.True(bios.GetGUIObject("imageCragger").isVisible);
			Assert.False(bios.GetGUIObject("imageLaval").isVisible);

			TestHost.Click(bios.GetGUIObject("leftButton"));
			TestHost.Click(bios.GetGUIObject("leftButton"));
			Assert.Equal("Worriz", Shown(bios.GetGUIObject("name")));
			Assert.Equal("4/4", Shown(bios.GetGUIObject("page")));
		}

		[Fact]
		public void AchievementsListsEveryAchievementAndScrolls()
		{
			TestHost.BootToIntro();
			TestHost.Click(TestHost.Screen("Intro").GetGUIObject("coolStuffButton"));
			TestHost.Click(TestHost.Screen("CoolStuff_Bio").GetGUIObject("achievementsButton"));
			GUIEd_Screen list = TestHost.Screen("Achievements");
			List<string> all = AchievementsFacade.GetInstance().AchievementLookup.Values.Select(a => a.NameId).ToList();
			Assert.NotEmpty(all);
			// bar1 shows the first achievement and bar2 the second; with nothing earned, bar1
			// shows as locked.
			Assert.Equal(all[1], Shown(list.GetGUIObject("bar2/name")));
			Assert.True(list.GetGUIObject("bar1/locked").isActive);

			List<string> seen = new List<string>();
			// One down click per achievement: bar1 shows each in lookup order and is back on the
			// first after a full cycle. Up from the first then wraps to the last.
			for (int i = 0; i < all.Count; i++)
			{
				seen.Add(Shown(list.GetGUIObject("bar1/name")));
				TestHost.Click(list.GetGUIObject("downButton"));
			}
			Assert.Equal(all, seen);
			Assert.Equal(all[0], Shown(list.GetGUIObject("bar1/name")));

			TestHost.Click(list.GetGUIObject("upButton"));
			Assert.Equal(all[all.Count - 1], Shown(list.GetGUIObject("bar1/name")));
		}

		[Fact]
		public void CreditsOpens()
		{
			TestHost.BootToIntro();
			// Each "screen/element" path is clicked in turn.
			TestHost.Click("Intro/coolStuffButton", "CoolStuff_Bio/creditsButton");
			Assert.True(BootScene.ScreenShows("Credits"));
		}
	}
}
