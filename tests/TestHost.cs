using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using DeepThought;
using UnityEngine;
using Xunit;

// the game keeps its state in statics, as Unity games do: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Plays the host's part: an empty scene and a fresh PlayerPrefs file, then the DeepThought object waking as the boot scene
	// loads (Boot), or the whole boot scene of the example (BootGame).
	public static class TestHost
	{
		public static string NewPrefsFile()
		{
			// A new file for each boot means no test reads PlayerPrefs written by another.
			return Path.Combine(Path.GetTempPath(), "chima-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		}

		private static void Fresh(string prefsFile)
		{
			UnityHost.Reset();
			UnityHost.PlayerPrefsFile = prefsFile ?? NewPrefsFile();
			// Open generic types have no statics to set, so they are skipped. Each Neuron type's
			// closed Facades<T> is reset instead.
			foreach (Type type in typeof(GlobalInGameData).Assembly.GetTypes())
			{
				if (!type.ContainsGenericParameters)
				{
					NewProcessStatics(type);
					if (typeof(Neuron).IsAssignableFrom(type))
					{
						NewProcessStatics(typeof(Facades<>).MakeGenericType(type));
					}
				}
			}
			// This is set after the reset, which would otherwise put it back to what the
			// initialiser gives.
			SaveDataFacade.TITLE_SAVE_KEY = "chima2012";
		}

		// the statics of a type as a new process starts them: each at its default, then the type's initialiser run again
		// (reflection's Invoke of it does nothing once it has run; the generic Facades<T> initialises only to defaults)
		private static unsafe void NewProcessStatics(Type type)
		{
			// The initialiser is run first. That way the runtime never runs it later, on first
			// access, over the values set below.
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Constants and readonly statics keep their values.
				if (!field.IsLiteral && !field.IsInitOnly)
				{
					// For a value-type field, null sets the type's default.
					field.SetValue(null, null);
				}
			}
			if (type.TypeInitializer != null && !type.IsGenericType)
			{
				((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
			}
		}

		public static GameObject Boot(string prefsFile = null)
		{
			Fresh(prefsFile);
			GameObject deepThought = new GameObject("DeepThought");
			// The object stays inactive while both components are added, so neither wakes before
			// the other is on it.
			deepThought.SetActive(false);
			deepThought.AddComponent<DeepThoughtBehaviour>();
			deepThought.AddComponent<GameApplicationBinder>();
			deepThought.SetActive(true);
			return deepThought;
		}

		public static GameObject BootGame(string prefsFile = null)
		{
			Fresh(prefsFile);
			return BootScene.Build();
		}

		// the whole game, run through the splash until the Intro screen shows
		public static GameObject BootToIntro(string prefsFile = null)
		{
			GameObject deepThought = BootGame(prefsFile);
			// The splash is given up to 900 frames to reach Intro.
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), 900));
			return deepThought;
		}

		// the screen object of a location's dock
		public static GUIEd_Screen Screen(string location)
		{
			return Facades<GUILayoutFacade>.Instance.GetDock(location).MonoScreen;
		}

		// runs frames while a service's replies come over the network, for as long as a reply may take
		public static bool RunUntilReplied(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Frames run one at a time, with a short sleep between them, so network replies have
			// real time to arrive. The limit is 10 seconds of clock time, not a number of frames.
			while (!UnityHost.RunUntil(condition, 1))
			{
				if (watch.Elapsed > TimeSpan.FromSeconds(10))
				{
					return false;
				}
				Thread.Sleep(2);
			}
			return true;
		}

		// follows a link as the game does, and runs frames until its screen shows
		public static void GoTo(string link, string location)
		{
			Facades<FlowFacade>.Instance.FollowLink(link);
			Assert.True(UnityHost.RunUntil(() => BootScene.ScreenShows(location), 300), location + " did not show");
		}

		// a click at the element's centre, as a player's: press for a frame, then release
		public static void Click(GUIEd_Object element)
		{
			Rect bounds = element._object.screenBounds;
			// screenBounds counts y from the top and the mouse position counts from the bottom,
			// hence the flip.
			UnityHost.SetMousePosition(new Vector3(bounds.center.x, UnityEngine.Screen.height - bounds.center.y, 0.0f));
			// The press and the release fall in separate frames, so the game sees both a down and
			// an up.
			UnityHost.SetButton("mouse 0", true);
			UnityHost.RunFrame();
			UnityHost.SetButton("mouse 0", false);
			UnityHost.RunFrame();
		}

		// clicks on the buttons at these paths, each on the screen of its location: "Intro/startButton"
		public static void Click(params string[] buttons)
		{
			foreach (string button in buttons)
			{
				// The text before the first slash names the location and the rest is the element's
				// path. A button string with no slash throws in Substring.
				int slash = button.IndexOf('/');
				Click(Screen(button.Substring(0, slash)).GetGUIObject(button.Substring(slash + 1)));
			}
		}
	}
}
