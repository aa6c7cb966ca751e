using System;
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
			_deepThought = TestHost.BootToIntro();
			StateUrl(_server.StateUrl);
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
		public void AFailedSignInCheckClosesLoginAndLoadsTheLocalSave()
		{
			// an empty url fails as the call starts; a path the stand-in doesn't serve answers 404
			string[] urls = new string[] { string.Empty, _server.BaseUrl + "missing" };
			for (int i = 0; i < urls.Length; ++i)
			{
				StateUrl(urls[i]);
				PlayerPrefs.SetString(SaveDataFacade.TITLE_SAVE_KEY, "<node name=\"gameDataSaved\"><node name=\"STUD_POINTS\" value=\"" + (i + 1) + "\"/></node>");

				_deepThought.SendMessage("UserSignedIn", 1);

				Assert.True(TestHost.RunUntilReplied(() => Facades<GameDataFacade>.Instance.GetStudsValue() == i + 1), "the local save was not loaded: " + urls[i]);
				Assert.Equal("Login", Facades<FlowFacade>.Instance.PreviousLocation);
				Assert.True(BootScene.ScreenShows("Intro"));
				Assert.False(Facades<UserAccountFacade>.Instance.isOnline);
			}
		}
	}
}
