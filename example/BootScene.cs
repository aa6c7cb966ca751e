/*
 * Builds the boot scene and reports whether a screen shows. Build makes the DeepThought GameObject
 * with its five framework components, spawns the SoundManager and AchievementNotification prefabs,
 * then spawns each screen prefab named by a .view file in the Resources folder beside the program.
 * ScreenShows then asks GUILayoutFacade about a dock.
 */
using System;
using System.IO;
using DeepThought;
using UnityEngine;

// The boot scene that Unity would load, built by the host: the DeepThought object, the SoundManager and AchievementNotification
// objects and the screens.
public static class BootScene
{
	public static GameObject Build()
	{
		GameObject deepThought = new GameObject("DeepThought");
		// Kept inactive so no Awake runs until all five components are attached, since
		// DeepThoughtBehaviour finds the binder and GameSceneInitialise with GetComponent.
		deepThought.SetActive(false);
		deepThought.AddComponent<DeepThoughtBehaviour>();
		deepThought.AddComponent<GameApplicationBinder>();
		deepThought.AddComponent<GameSceneInitialise>();
		deepThought.AddComponent<FlowLoader>();
		deepThought.AddComponent<ExternalMessageHandler>();
		deepThought.SetActive(true);

		UnityEngine.Object.Instantiate(Resources.Load("SoundManager"));
		UnityEngine.Object.Instantiate(Resources.Load("AchievementNotification"));
		foreach (string view in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.view"))
		{
			GameObject prefab = Resources.Load(Path.GetFileNameWithoutExtension(view)) as GameObject;
			// Only prefabs carrying a GUIEd_Screen are instantiated; other .view files are
			// skipped.
			if (prefab.GetComponent<GUIEd_Screen>() != null)
			{
				UnityEngine.Object.Instantiate(prefab);
			}
		}
		return deepThought;
	}

	public static bool ScreenShows(string location)
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		GUIScreenDock dock = layout == null ? null : layout.GetDock(location);
		// False when there is no layout facade, no dock at that location, or the dock's screen
		// object is inactive.
		return dock != null && dock.active && dock.MonoScreen.gameObject.activeInHierarchy;
	}
}
