using System;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

// the game keeps its state in statics, as Unity games do: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Registers what GameApplicationBinder registers of the services, until that binder joins the build.
	public class ServicesBinder : DeepThoughtApplicationBinder
	{
		protected override void BindApplicationNeurons()
		{
			base.BindApplicationNeurons();
			NeuronFactoryStore.add<SaveDataFacade>("SaveDataFacade");
			NeuronFactoryStore.add<GameDataFacade>("GameDataFacade");
		}
	}

	// Plays the host's part: an empty scene, a fresh PlayerPrefs file, then the DeepThought object waking as the boot scene loads.
	public static class TestHost
	{
		public static string NewPrefsFile()
		{
			return Path.Combine(Path.GetTempPath(), "chima-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		}

		public static GameObject Boot<TBinder>(string prefsFile = null) where TBinder : DeepThoughtApplicationBinder
		{
			UnityHost.Reset();
			UnityHost.PlayerPrefsFile = prefsFile ?? NewPrefsFile();
			GlobalInGameData.ResetGameData();
			SaveDataFacade.TITLE_SAVE_KEY = "chima2012";

			GameObject deepThought = new GameObject("DeepThought");
			deepThought.SetActive(false);
			deepThought.AddComponent<TBinder>();
			deepThought.AddComponent<DeepThoughtBehaviour>();
			deepThought.SetActive(true);
			return deepThought;
		}
	}
}
