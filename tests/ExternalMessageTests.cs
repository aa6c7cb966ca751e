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
			Facades<LEGOIDFacade>.Instance.tryGetNeuron("UserAccountFacade/url").Text = _server.StateUrl;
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

			// nobody signed in at the stand-in: the game goes back and loads the local save
			Assert.True(TestHost.RunUntilReplied(() => Facades<FlowFacade>.Instance.CurrentLocation != "Login"));
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}
}
