/*
 * Drives the shop, cup and friends screens from a booted game as a player would. Each test starts
 * with TestHost.BootToIntro, and GameDataFacade calls set up what the player owns. TestHost.Click
 * then presses GUIEd objects by path. Assertions read back which elements show, the flow location,
 * saved text under gameDataSaved/ and the current player's statistics. Screens are reached by
 * clicking through from Intro or by TestHost.GoTo, and the cup test steps frames through UnityHost
 * until cupWin shows. The friends test points the game at a ServiceStandIn server and watches the
 * log for the friendship list that comes back.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The shop screens, the cup won and the speedor unlocked after a race, and the Friends screen, each from the boot.
	public class ShopTests
	{
		#region Helpers
		/// <summary>
		/// An element counts as shown only when it is both visible and active; some asserts below
		/// read visible alone.
		/// </summary>
		private static bool Shows(GUIEd_Screen screen, string path)
		{
			GUIObject element = screen.GetGUIObject(path)._object;
			return element.visible && element.active;
		}

		// the parts or speedor a race won
		private static void Unlock(GlobalDefines.CHARACTERS who, params GameDataFacade.SHOP_ITEM[] items)
		{
			// The same 1 is written for every item, setting each one's unlocked flag (first flag
			// true, then a write).
			int unlocked = 1;
			foreach (GameDataFacade.SHOP_ITEM item in items)
			{
				Facades<GameDataFacade>.Instance.ManageShopItem(item, who, true, true, ref unlocked);
			}
		}

		private static string Saved(string path)
		{
			// Saved values are read as text, so numbers compare as strings such as "20000".
			return Facades<SaveDataFacade>.Instance.getText("gameDataSaved/" + path);
		}

		private static float Stat(string name)
		{
			return Facades<StatisticsFacade>.Instance.getNumber("currentPlayer/game/" + name);
		}

		// the race on the current route ends in this time, as its finish line ends it
		private static void FinishRace(float raceTime)
		{
			GlobalInGameData._pRaceTime = raceTime;
			Facades<GameDataFacade>.Instance.EndLevel();
		}

		#endregion

		[Fact]
		public void CharacterShopCyclesThePartsAndSavesTheUnlockedChoice()
		{
			TestHost.BootToIntro();
			GUIEd_Screen intro = TestHost.Screen("Intro");
			// Crug's head, torso and legs are unlocked before the shop opens, so Crug's parts show
			// no lock.
			Unlock(GlobalDefines.CHARACTERS.CROC_CRUG, GameDataFacade.SHOP_ITEM.HEAD, GameDataFacade.SHOP_ITEM.TORSO, GameDataFacade.SHOP_ITEM.LEG);
			TestHost.Click(intro.GetGUIObject("startButton"));
			Assert.True(BootScene.ScreenShows("CharacterShop"));
			GUIEd_Screen shop = TestHost.Screen("CharacterShop");
			Assert.True(Shows(shop, "head/centre/NAME_LIONFS"));

			// Right moves Crug into the centre and LIONFS to the left slot. The next right brings
			// Leonidas, still locked, so its lock shows.
			TestHost.Click(shop.GetGUIObject("head/cycleRight"));
			Assert.True(Shows(shop, "head/centre/NAME_CRUG"));
			Assert.False(Shows(shop, "head/centre/NAME_LIONFS"));
			Assert.True(Shows(shop, "head/left/NAME_LIONFS"));
			Assert.False(Shows(shop, "head/centre/lock"));
			TestHost.Click(shop.GetGUIObject("head/cycleRight"));
			Assert.True(Shows(shop, "head/centre/NAME_LEONIDAS"));
			Assert.True(Shows(shop, "head/centre/lock"));
			// Left returns the head to Crug; torso right also lands on Crug, and legs left lands
			// on the locked Rawzom.
			TestHost.Click(shop.GetGUIObject("head/cycleLeft"));
			TestHost.Click(shop.GetGUIObject("torso/cycleRight"));
			Assert.True(shop.GetGUIObject("torso/centre/NAME_CRUG")._object.visible);
			TestHost.Click(shop.GetGUIObject("legs/cycleLeft"));
			Assert.True(shop.GetGUIObject("legs/centre/NAME_RAWZOM")._object.visible);
			Assert.True(shop.GetGUIObject("legs/centre/lock")._object.visible);
			// Done goes to SpeedorShop. Head and torso are saved as Crug, while the legs, left on
			// the locked Rawzom, stay LIONFS.
			TestHost.Click(shop.GetGUIObject("doneButton"));

			Assert.Equal("SpeedorShop", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal("NAME_CRUG", Saved("head"));
			Assert.Equal("NAME_CRUG", Saved("torso"));
			Assert.Equal("NAME_LIONFS", Saved("legs"));
			// Done counts the change, then SpeedorShop's first visit of the session loads the saved statistics over it
			Assert.Equal(0.0f, Stat("characterChanged"));
		}

		[Fact]
		public void SpeedorShopBuysWhatThePlayerCanAffordAndEquipsWhatIsOwned()
		{
			TestHost.BootToIntro();
			// 120,000 studs covers Crug's 100,000 price and leaves 20,000, too few for Leonidas.
			Facades<GameDataFacade>.Instance.ModifyStuds(120000);
			Unlock(GlobalDefines.CHARACTERS.CROC_CRUG, GameDataFacade.SHOP_ITEM.SPEEDOR);
			Unlock(GlobalDefines.CHARACTERS.LION_LEONIDAS, GameDataFacade.SHOP_ITEM.SPEEDOR);
			TestHost.GoTo("SpeedorShop", "SpeedorShop");
			GUIEd_Screen shop = TestHost.Screen("SpeedorShop");
			Assert.True(Shows(shop, "equippedButton"));

			TestHost.Click(shop.GetGUIObject("cycleRight"));
			Assert.True(Shows(shop, "spaceCentre/NAME_CRUG"));
			Assert.Equal("100,000", shop.GetGUIObject("speedorPrice").textid);
			// Buying takes the price and saves the stud total and the purchased flag. It also
			// counts one speedor bought and equips the new speedor.
			TestHost.Click(shop.GetGUIObject("buyButton"));
			Assert.Equal(20000, Facades<GameDataFacade>.Instance.GetStudsValue());
			Assert.Equal("20000", Saved("STUD_POINTS"));
			Assert.Equal("1", Saved("progression/shopItems/speedorTypes/NAME_CRUG/purchased"));
			Assert.Equal(1.0f, Stat("speedorzBought"));
			Assert.Equal("NAME_CRUG", Saved("speedor"));

			TestHost.Click(shop.GetGUIObject("cycleRight"));
			Assert.True(Shows(shop, "spaceCentre/NAME_LEONIDAS"));
			// With too few studs the buy button is hidden and needStudsButton shows; clicking the
			// hidden buy button still changes nothing.
			Assert.False(Shows(shop, "buyButton"));
			Assert.True(Shows(shop, "needStudsButton"));
			TestHost.Click(shop.GetGUIObject("buyButton"));
			Assert.Equal(20000, Facades<GameDataFacade>.Instance.GetStudsValue());
			Assert.Equal("0", Saved("progression/shopItems/speedorTypes/NAME_LEONIDAS/purchased"));

			// Two steps left from Leonidas pass Crug and reach LIONFS, which is owned, so equip is
			// offered instead of buy. Equipping costs nothing and doesn't add to speedorzBought.
			TestHost.Click(shop.GetGUIObject("cycleLeft"));
			TestHost.Click(shop.GetGUIObject("cycleLeft"));
			Assert.True(Shows(shop, "spaceCentre/NAME_LIONFS"));
			Assert.True(Shows(shop, "equipButton"));
			TestHost.Click(shop.GetGUIObject("equipButton"));
			Assert.Equal("NAME_LIONFS", Saved("speedor"));
			Assert.True(Shows(shop, "equippedButton"));
			Assert.Equal(1.0f, Stat("speedorzBought"));
		}

		[Fact]
		public void ShopFrontShowsTheEquippedSpeedorAndCharacter()
		{
			TestHost.BootToIntro();
			GameDataFacade gameData = Facades<GameDataFacade>.Instance;
			// The speedor and the three parts each get a different character, so a mix-up between
			// slots would show.
			string[] equipped = { "NAME_ERIS", "NAME_CRUG", "NAME_WINZAR", "NAME_LAVAL" };
			GameDataFacade.DATA_PARAM[] parameters = { GameDataFacade.DATA_PARAM.SPEEDOR, GameDataFacade.DATA_PARAM.HEAD, GameDataFacade.DATA_PARAM.TORSO, GameDataFacade.DATA_PARAM.LEGS };
			for (int i = 0; i < parameters.Length; i++)
			{
				// Each choice is written as a text Value with ManageGameData's write flag.
				DeepThought.Value value = new DeepThought.Value(null, equipped[i]);
				gameData.ManageGameData(true, parameters[i], ref value);
			}

			TestHost.GoTo("ShopFront", "ShopFront");

			GUIEd_Screen front = TestHost.Screen("ShopFront");
			string[] paths = { "speedor", "character/head", "character/torso", "character/legs" };
			for (int i = 0; i < paths.Length; i++)
			{
				// For every known character name, only the equipped one shows in each slot.
				foreach (string name in GlobalDefines._characterNames)
				{
					Assert.Equal(name == equipped[i], Shows(front, paths[i] + "/" + name));
				}
			}
		}

		[Fact]
		public void AWonCupReachesCupWinWhichPaysItsStudsOnce()
		{
			TestHost.BootToIntro();
			GameDataFacade gameData = Facades<GameDataFacade>.Instance;
			DeepThought.Value value = new DeepThought.Value(null, string.Empty);
			// One Value is reused, its number reset each round, to give routes 1 to 5 a star each;
			// route 6 is then made current.
			for (int route = 1; route <= 5; route++)
			{
				value.setNumber(1);
				gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.STARS_EARNED, ref value, route);
			}
			value.setNumber(6);
			gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.ROUTE, ref value);
			// Studs before the race, so the reward is checked as a difference.
			int studs = gameData.GetStudsValue();

			FinishRace(100.0f);

			// Up to 300 frames for the flow to reach cupWin.
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("cupWin"), 300));
			GUIEd_Screen cupWin = TestHost.Screen("cupWin");
			Assert.True(Shows(cupWin, "tribalCupImg"));
			Assert.True(Shows(cupWin, "royalCupUnlock"));
			Assert.False(Shows(cupWin, "royalCupImg"));
			Assert.Equal("250,000", cupWin.GetGUIObject("studRewardLbl").textid);
			// The 250,000 reward is already paid when the screen shows. The total stays the same
			// after 200 more frames and after Done, so it is paid once.
			Assert.Equal(studs + 250000, gameData.GetStudsValue());
			UnityHost.RunFrames(200);
			Assert.Equal(studs + 250000, gameData.GetStudsValue());
			Assert.Equal("250,000", cupWin.GetGUIObject("navBtnsHolder/studsTotal/label").textid);
			TestHost.Click(cupWin.GetGUIObject("doneButton"));
			Assert.Equal("EndOfRace", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal(studs + 250000, gameData.GetStudsValue());
		}

		[Fact]
		public void SpeedorNoticeShowsTheUnlockedSpeedorAndMovesOn()
		{
			TestHost.BootToIntro();
			// 80 beats route 1's good time of 85, which unlocks Laval's speedor.
			FinishRace(80.0f);
			Assert.Equal(GlobalDefines.CHARACTERS.LION_LAVAL, GlobalInGameData._pUnlockedSpeedor);

			TestHost.GoTo("SpeedorSaleScreen", "SpeedorSaleScreen");

			GUIEd_Screen notice = TestHost.Screen("SpeedorSaleScreen");
			foreach (string name in GlobalDefines._characterNames)
			{
				Assert.Equal(name == "NAME_LAVAL", Shows(notice, "speedor/" + name));
			}
			TestHost.Click(notice.GetGUIObject("doneButton"));
			Assert.Equal("LevelSelect", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void FriendsScreenListsTheFriendsAndRequestsTheLegoIdEntered()
		{
			List<string> listed = new List<string>();
			// Log callbacks may come from another thread, hence the lock on listed around each
			// access.
			Action<string, LogType> onLog = (text, type) =>
			{
				lock (listed)
				{
					if (text.StartsWith("Chima Friendship facade got friendship list"))
					{
						listed.Add(text);
					}
				}
			};
			using (ServiceStandIn server = new ServiceStandIn())
			{
				server.Start();
				// Three signed-in users. Bob and Alice request each other, while Carol has no
				// request either way.
				server.SignIn("token-alice", "Alice");
				server.SignIn("token-bob", "Bob");
				server.SignIn("token-carol", "Carol");
				server.RequestFriendship("Bob", "Alice");
				server.RequestFriendship("Alice", "Bob");
				TestHost.BootToIntro();
				// The facade's url points at the server and Alice's token is stored under the
				// session pref, so the game asks as Alice.
				Facades<LEGOIDFacade>.Instance.getNeuron("ChimaFriendshipFacade/url").Value.setText(server.FriendsUrl);
				PlayerPrefs.SetString("LEGOID_SessionToken", "token-alice");
				// Subscribed only after the boot, and removed in finally so a failed assert
				// doesn't leave the handler attached.
				UnityHost.LogWritten += onLog;
				try
				{
					TestHost.Click(TestHost.Screen("Intro").GetGUIObject("friendsButton"));

					Assert.True(TestHost.RunUntilReplied(() => { lock (listed) { return listed.Count > 0; } }), "no friends list came back");
					// Alice's list holds Bob only; Carol isn't in it.
					Assert.Contains("<Neuron name=\"friends\"><Neuron name=\"0\" value=\"Bob\" /></Neuron>", listed[0]);

					GUIEd_Object field = TestHost.Screen("Friends").GetGUIObject("legoIdField");
					// The id is set on the field's text component, and clicking the field sends
					// the friend request.
					field.GetComponent<GUIEd_Textfield>().text = "Carol";
					TestHost.Click(field);

					Assert.True(TestHost.RunUntilReplied(() => server.FriendRequestsTo("Carol").Length > 0), "no friend request came");
					Assert.Equal(new string[] { "Alice" }, server.FriendRequestsTo("Carol"));
				}
				finally
				{
					UnityHost.LogWritten -= onLog;
				}
			}
		}
	}
}
