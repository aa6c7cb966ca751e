/*
 * Boots the game's facades through TestHost, drives GameDataFacade and FlowFacade directly, and
 * reads the results back. Results come from the saved-data tree under gameDataSaved/, from
 * GlobalInGameData's static fields and from StatisticsFacade. Each test boots first through
 * BootGameData, and the Facades<T>.Instance lookups after that read the booted facades.
 * FlowListener is added as a location change target and records one line per message it gets, so
 * the order of location changes can be asserted.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ServicesTests
	{
		// a location change target, as GUILayoutFacade is for the game
		private class FlowListener : Neuron
		{
			public List<string> changes = new List<string>();

			public FlowListener() : base(null, new CreationParameters())
			{
			}

			public override void onMessage(Neuron messageItem, Neuron resultItem)
			{
				// The format is name:previous>current/link; an empty field leaves nothing between
				// its separators.
				changes.Add(messageItem.getName() + ":" + messageItem.getText("previousLocation") + ">" + messageItem.getText("currentLocation") + "/" + messageItem.getText("link"));
			}
		}

		/// <summary>
		/// prefsFile goes through to TestHost.Boot. The restart test passes the same file to two
		/// boots, so data saved in the first can be loaded in the second.
		/// </summary>
		private static GameDataFacade BootGameData(string prefsFile = null)
		{
			TestHost.Boot(prefsFile);
			return Facades<GameDataFacade>.Instance;
		}

		private static float SavedNumber(string path)
		{
			return Facades<GameDataFacade>.Instance.getNumber("gameDataSaved/" + path);
		}

		[Fact]
		public void StudsChangeAndAreReadBack()
		{
			GameDataFacade gameData = BootGameData();

			// +500 then -200 leaves 300, from the zero studs a fresh boot gives (the restart test
			// shows zero after a boot).
			gameData.ModifyStuds(500);
			gameData.ModifyStuds(-200);

			Assert.Equal(300, gameData.GetStudsValue());
		}

		[Fact]
		public void AShopItemIsUnlockedThenPurchased()
		{
			GameDataFacade gameData = BootGameData();
			int one = 1;
			int unlocked = 0;
			int purchased = 0;

			// The first flag chooses the unlocked field over the purchased one, and the second
			// chooses a write over a read. The int passed by ref is the value written or the slot
			// read into. Here the write returns true.
			Assert.True(gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRAGGER, true, true, ref one));
			gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRAGGER, true, false, ref unlocked);
			gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRAGGER, false, false, ref purchased);
			// Unlocking alone leaves purchased at 0.
			Assert.Equal((1, 0), (unlocked, purchased));

			gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRAGGER, false, true, ref one);
			gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRAGGER, false, false, ref purchased);
			Assert.Equal(1, purchased);
			// NUM_CHARACTERS is not taken as a character, so the call returns false.
			Assert.False(gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.NUM_CHARACTERS, true, false, ref purchased));
		}

		[Fact]
		public void AWonRaceIsRecordedAndFlowsToEndOfRace()
		{
			GameDataFacade gameData = BootGameData();
			FlowListener listener = new FlowListener();
			Facades<FlowFacade>.Instance.AddLocationChangeTarget(listener);
			GlobalInGameData._pRaceTime = 60.0f;	// route 1: good 85, better 70, best 55

			gameData.EndLevel();

			// 60 beats good and better (85, 70) but not best (55), hence two stars. Winning route
			// 1 unlocks route 2, the Laval legs and torso but not the head, and the Laval speedor.
			Assert.Equal(60.0f, SavedNumber("progression/routes/route1/bestTime"));
			Assert.Equal(2.0f, SavedNumber("progression/routes/route1/starsEarned"));
			Assert.Equal(1.0f, SavedNumber("progression/routes/route2/unlocked"));
			Assert.Equal(2, GlobalInGameData._pUnlockedRoute);
			Assert.Equal(1.0f, SavedNumber("progression/shopItems/legTypes/NAME_LAVAL/unlocked"));
			Assert.Equal(1.0f, SavedNumber("progression/shopItems/torsoTypes/NAME_LAVAL/unlocked"));
			Assert.Equal(0.0f, SavedNumber("progression/shopItems/headTypes/NAME_LAVAL/unlocked"));
			Assert.Equal(GlobalDefines.CHARACTERS.LION_LAVAL, GlobalInGameData._pUnlockedSpeedor);
			Assert.Equal(2.0f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("game", "starsGained").StatValue);
			Assert.Equal("EndOfRace", Facades<FlowFacade>.Instance.CurrentLocation);
			// The first change has no previous location, so nothing stands between ':' and '>'.
			Assert.Equal("onLocationChange:>EndOfRace/EndOfRace", listener.changes[0]);
		}

		[Fact]
		public void TheSixthStarredRouteWinsTheCup()
		{
			GameDataFacade gameData = BootGameData();
			// Routes 1 to 5 each get one star and the current route becomes 6. 100 beats route 6's
			// good time of 110, so six starred routes complete stage 1 and the flow goes to cupWin
			// rather than EndOfRace.
			for (int route = 1; route <= 5; route++)
			{
				gameData.setValue("gameDataSaved/progression/routes/route" + route + "/starsEarned", 1);
			}
			gameData.setValue("gameDataSaved/route", 6);
			GlobalInGameData._pRaceTime = 100.0f;	// route 6: good 110

			gameData.EndLevel();

			Assert.Equal(1, GlobalInGameData._pCompletedStage);
			Assert.Equal(1.0f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("game", "stagesComplete").StatValue);
			Assert.Equal("cupWin", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void SavedGameDataIsBackAfterARestart()
		{
			// A new prefs file, so nothing saved by another test is read back.
			string prefs = TestHost.NewPrefsFile();
			GameDataFacade gameData = BootGameData(prefs);
			gameData.ModifyStuds(1234);
			// Save takes a section name; money and routes are saved separately. The stud added
			// after the saves is never saved, so 1234 comes back, not 1235.
			gameData.Save("money");
			gameData.setValue("gameDataSaved/progression/routes/route4/starsEarned", 3);
			gameData.Save("routes");
			gameData.ModifyStuds(1);

			// The second boot on the same file shows zero studs until SaveDataFacade.LoadAll reads
			// the file back.
			BootGameData(prefs);
			Assert.Equal(0, Facades<GameDataFacade>.Instance.GetStudsValue());
			Facades<SaveDataFacade>.Instance.LoadAll();

			Assert.Equal(1234, Facades<GameDataFacade>.Instance.GetStudsValue());
			Assert.Equal(3.0f, SavedNumber("progression/routes/route4/starsEarned"));
		}

		[Fact]
		public void AFlowLinkMovesTheLocationAndGoBackReturns()
		{
			BootGameData();
			FlowFacade flow = Facades<FlowFacade>.Instance;
			FlowListener listener = new FlowListener();
			flow.AddLocationChangeTarget(listener);

			// The link name and the location it reaches can differ, as Game reaches Game_Web. An
			// unknown link leaves the location as it was and sends no change.
			flow.FollowLink("Intro");
			flow.FollowLink("Game");
			flow.FollowLink("NoSuchLink");
			Assert.Equal("Game_Web", flow.CurrentLocation);
			// GoBack with an empty string returns to the previous location; its message carries an
			// empty link, and the location left becomes PreviousLocation.
			flow.GoBack(string.Empty);

			Assert.Equal("Intro", flow.CurrentLocation);
			Assert.Equal("Game_Web", flow.PreviousLocation);
			Assert.Equal(new List<string> { "onLocationChange:>Intro/Intro", "onLocationChange:Intro>Game_Web/Game", "onLocationChange:Game_Web>Intro/" }, listener.changes);
		}
	}
}
