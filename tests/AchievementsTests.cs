/*
 * Boots the game through TestHost and changes statistics only through StatisticsFacade. It then
 * checks where the achievements land: each achievement's ValueNode, the race's completed list in
 * GameDataFacade, the log and the lookup tables. Achievements are fetched by "category.NAME" keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AchievementsTests
	{
		private static AchievementsFacade BootAchievements()
		{
			TestHost.Boot();
			return Facades<AchievementsFacade>.Instance;
		}

		private static void RaiseStat(string stat)
		{
			// Every change made here goes to the "game" group, with an amount of 1.
			Facades<StatisticsFacade>.Instance.modifyStat("game", stat, 1);
		}

		[Fact]
		public void ARaisedStatisticCompletesItsAchievementAndIssuesTheReward()
		{
			AchievementsFacade achievements = BootAchievements();
			Achievement firstWin = achievements.GetAchievementByKey("wins.FIRST_WIN");
			// Checked unset first, so a true value afterwards follows from the raise.
			Assert.False(firstWin.ValueNode.Boolean);

			RaiseStat("racesWon");

			Assert.True(firstWin.ValueNode.Boolean);
			Assert.Contains(firstWin, Facades<GameDataFacade>.Instance.GetAchievementsCompletedThisRace());
			// One win also completes the vault variant, while WIN_10 stays open after a single
			// win.
			Assert.True(achievements.GetAchievementByKey("wins.VAULT_FIRST_WIN").ValueNode.Boolean);
			Assert.False(achievements.GetAchievementByKey("wins.WIN_10").ValueNode.Boolean);
		}

		[Fact]
		public void TheBootScenesNotificationLogsAnAchievementMet()
		{
			TestHost.BootToIntro();
			List<string> logged = new List<string>();
			Action<string, LogType> onLog = (text, type) => logged.Add(text);
			UnityHost.LogWritten += onLog;
			try
			{
				RaiseStat("racesWon");	// a first race won, as the finish counts it
			}
			finally
			{
				// Removed in finally, so the handler is gone even when the raise throws, and later
				// boots don't write into this list.
				UnityHost.LogWritten -= onLog;
			}

			Assert.Contains("ACHI Met: FIRST_WIN", logged);
		}

		[Fact]
		public void AnAchievementOfSeveralRequirementsNeedsThemAll()
		{
			Achievement perfect = BootAchievements().GetAchievementByKey("wins.PERFECT_RACER");

			RaiseStat("perfectBoulder");
			RaiseStat("perfectTower");
			// Two of the three perfect stats are not enough.
			Assert.False(perfect.ValueNode.Boolean);
			RaiseStat("perfectCrows");

			Assert.True(perfect.ValueNode.Boolean);
		}

		[Fact]
		public void TheLookupListsEveryDefinedAchievement()
		{
			AchievementsFacade achievements = BootAchievements();
			List<string> categories = new List<string>();
			foreach (Achievement achievement in achievements.AchievementLookup.Values)
			{
				categories.Add(achievement.Category);
			}

			// There are 14 achievements over 8 categories. The SortedSet drops duplicates and
			// sorts the rest, and exactly one achievement has the showSubRequirements tag.
			Assert.Equal(14, achievements.AchievementLookup.Count);
			Assert.Equal(new string[] { "chi", "customisation", "friends", "speedorz", "stages", "stars", "studs", "wins" }, new SortedSet<string>(categories));
			Assert.Single(achievements.GetAchievementsByTag("showSubRequirements"));
		}
	}
}
