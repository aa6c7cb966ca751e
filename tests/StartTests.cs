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
	}
}
