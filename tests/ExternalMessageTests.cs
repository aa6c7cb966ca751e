using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The host page's messages to the DeepThought object, sent as the page sends them (SendMessage by name), in the booted game.
	public class ExternalMessageTests : IDisposable
	{
		private readonly ServiceStandIn _server = new ServiceStandIn();
		private readonly GameObject _deepThought;

		public ExternalMessageTests()
		{
			_server.Start();
			_deepThought = BootWithStandIn(null);
		}

		// to the Intro, with the state service setting pointed at the stand-in
		private GameObject BootWithStandIn(string prefsFile)
		{
			GameObject deepThought = TestHost.BootToIntro(prefsFile);
			StateUrl(_server.StateUrl);
			return deepThought;
		}

		private static void StateUrl(string url)
		{
			Facades<LEGOIDFacade>.Instance.tryGetNeuron("UserAccountFacade/url").Text = url;
		}

		public void Dispose()
		{
			_server.Dispose();
		}

		[Fact]
		public void ThePageClearsTheSavesAndAddsPoints()
		{
			Facades<GameDataFacade>.Instance.Save("money");
			Assert.True(PlayerPrefs.HasKey(SaveDataFacade.TITLE_SAVE_KEY));

			_deepThought.SendMessage("ClearAllSaves");
			_deepThought.SendMessage("AddSomePoints");

			Assert.False(PlayerPrefs.HasKey(SaveDataFacade.TITLE_SAVE_KEY));
			// AddSomePoints on a cleared save gives 10,000,000 studs.
			Assert.Equal(10000000, Facades<GameDataFacade>.Instance.GetStudsValue());
		}

		[Fact]
		public void AUserSignedInOnThePageOpensLoginUntilTheServiceAnswers()
		{
			_deepThought.SendMessage("UserSignedIn", 1);
			Assert.Equal("Login", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.True(BootScene.ScreenShows("Login"));

			// nobody signed in at the stand-in: the game goes back and loads the local save
			Assert.True(TestHost.RunUntilReplied(() => Facades<FlowFacade>.Instance.CurrentLocation != "Login"));
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void ASignedInPlayersBuyIsSavedOnlineAndARestartLoadsIt()
		{
			// the page's sign-in of this player's session
			PlayerPrefs.SetString("LEGOID_SessionToken", "token-alice");
			_server.SignIn("token-alice", "Alice");
			_deepThought.SendMessage("UserSignedIn", 1);
			Assert.True(TestHost.RunUntilReplied(() => BootScene.ScreenShows("Intro")));
			_deepThought.SendMessage("AddSomePoints");
			// the speedor that a race won
			int unlocked = 1;
			Facades<GameDataFacade>.Instance.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, GlobalDefines.CHARACTERS.CROC_CRUG, true, true, ref unlocked);
			TestHost.GoTo("SpeedorShop", "SpeedorShop");
			TestHost.Click(TestHost.Screen("SpeedorShop").GetGUIObject("cycleRight"));

			// the buy's saves and the equip's, in one click: a save is sent only once the one before it is answered
			List<string> calls = new List<string>();
			Action<string, LogType> onLog = (text, type) =>
			{
				if (text.StartsWith("ConfiguredRequest: saveState") || text.StartsWith("saveState.Response"))
				{
					// The answer's log line starts with "saveState" and the send's with
					// "ConfiguredRequest: saveState".
					calls.Add(text.StartsWith("saveState") ? "answered" : "sent");
				}
			};
			UnityHost.LogWritten += onLog;
			try
			{
				TestHost.Click(TestHost.Screen("SpeedorShop").GetGUIObject("buyButton"));
				Assert.True(TestHost.RunUntilReplied(() => calls.Count > 0 && calls[calls.Count - 1] == "answered"), "the save was not answered");
			}
			finally
			{
				UnityHost.LogWritten -= onLog;
			}

			// "sent sent" would mean a second save went out before the first was answered.
			Assert.DoesNotContain("sent sent", string.Join(" ", calls));
			Neuron stored = Neuron.generate(_server.LoadState("Alice"), null);
			// The state held online must match the local saved game exactly.
			Assert.Equal(Facades<SaveDataFacade>.Instance.getChild("gameDataSaved").serialize(), stored.serialize());

			// the local save cleared, a restart with the same session gets the buy from the state service
			_deepThought.SendMessage("ClearAllSaves");
			// The same prefs file keeps the session token, though ClearAllSaves removed the local
			// save, so studs read 0 until the online load.
			GameObject restarted = BootWithStandIn(UnityHost.PlayerPrefsFile);
			Assert.Equal(0, Facades<GameDataFacade>.Instance.GetStudsValue());
			restarted.SendMessage("UserSignedIn", 1);

			// 9,900,000 = the 10,000,000 added minus 100,000 spent on the buy.
			Assert.True(TestHost.RunUntilReplied(() => Facades<GameDataFacade>.Instance.GetStudsValue() == 9900000), "the online save was not loaded");
			Assert.Equal("NAME_CRUG", Facades<SaveDataFacade>.Instance.getText("gameDataSaved/speedor"));
		}

		[Fact]
		public void AFailedSignInCheckClosesLoginAndLoadsTheLocalSave()
		{
			// an empty url fails as the call starts; a path the stand-in doesn't serve answers 404
			string[] urls = new string[] { string.Empty, _server.BaseUrl + "missing" };
			for (int i = 0; i < urls.Length; ++i)
			{
				StateUrl(urls[i]);
				// Each round writes its own stud value (1, then 2), so the wait can tell this
				// round's load from the last one.
				PlayerPrefs.SetString(SaveDataFacade.TITLE_SAVE_KEY, "<node name=\"gameDataSaved\"><node name=\"STUD_POINTS\" value=\"" + (i + 1) + "\"/></node>");

				_deepThought.SendMessage("UserSignedIn", 1);

				Assert.True(TestHost.RunUntilReplied(() => Facades<GameDataFacade>.Instance.GetStudsValue() == i + 1), "the local save was not loaded: " + urls[i]);
				// Login as the previous location proves it was opened and then closed.
				Assert.Equal("Login", Facades<FlowFacade>.Instance.PreviousLocation);
				Assert.True(BootScene.ScreenShows("Intro"));
				Assert.False(Facades<UserAccountFacade>.Instance.isOnline);
			}
		}
	}
}
