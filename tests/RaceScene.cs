using System;
using System.Collections.Generic;
using System.Reflection;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Plays the host's part for a race: Unity would load the race scene; here its objects are put in place in code, with
	// the inspector's values set on their components, when the game loads the route's scene. The track runs along +z from
	// the origin.
	public static class RaceScene
	{
		#region Public Variables
		/// <summary>
		/// Shared by every race test and cleared on each Boot.
		/// </summary>
		public static readonly List<string> errors = new List<string>();
		#endregion

		// boots the game to its Intro and keeps the errors and exceptions the scripts log
		public static void Boot()
		{
			TestHost.BootToIntro();
			errors.Clear();
			// The assignment replaces whatever handler was set before, rather than adding to it.
			UnityHost.LogWritten = (text, type) =>
			{
				if (type == LogType.Error || type == LogType.Exception)
				{
					errors.Add(text);
				}
			};
		}

		// the player's speedor: the root body with its trigger box and scripts, the hard collider, the model, four wheels and the chase camera
		public static VehicleEngine Vehicle(Vector3 position)
		{
			GameObject root = new GameObject(GlobalDefines._cPlayerName);
			// The root is kept inactive while it is built, so its scripts wake only once every
			// child and field is in place.
			root.SetActive(false);
			root.tag = "Vehicle";
			root.layer = LayerMask.NameToLayer("Player");
			root.transform.position = position;
			root.AddComponent<Rigidbody>();
			BoxCollider box = root.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2.0f, 1.5f, 4.0f);
			// The hard collider has the same size as the trigger box.
			Child(root, "COLLISIONCOLLIDER", Vector3.zero).AddComponent<BoxCollider>().size = box.size;
			VehicleCollisionHandler collisions = root.AddComponent<VehicleCollisionHandler>();
			// This is an inspector value with no public setter, so it is set by reflection.
			typeof(VehicleCollisionHandler).GetField("_collisionHandlingEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(collisions, true);

			VehicleEngine engine = root.AddComponent<VehicleEngine>();
			engine._model = Child(root, "model", Vector3.zero).transform;
			List<VehicleEngine.Wheel> wheels = new List<VehicleEngine.Wheel>();
			foreach (Vector3 at in new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) })
			{
				// Wheel has no public constructor, so nonPublic is passed as true.
				VehicleEngine.Wheel wheel = (VehicleEngine.Wheel)Activator.CreateInstance(typeof(VehicleEngine.Wheel), true);
				wheel._collider = Child(root, "wheel", at).AddComponent<WheelCollider>();
				// The rear wheels (z below 0) drive and the front ones steer.
				wheel._driveWheel = at.z < 0.0f;
				wheel._steerWheel = at.z > 0.0f;
				wheels.Add(wheel);
			}
			engine._aWheels = wheels.ToArray();

			// 1.5 up and 2.25 behind; the camera test expects the camera below z -2 and above y 1
			// in the vehicle's space.
			GameObject camera = Child(root, "Camera", new Vector3(0.0f, 1.5f, -2.25f));
			camera.AddComponent<Camera>();
			camera.AddComponent<VehicleCamera>();

			root.SetActive(true);
			return engine;
		}

		// a racing line through the points, open, with its borders 10 m either side
		public static RacingLine Line(params Vector3[] points)
		{
			GameObject go = new GameObject("RacingLine");
			go.SetActive(false);
			RacingLine line = go.AddComponent<RacingLine>();
			line.isClosedPath = false;
			List<RacingLineNode> nodes = line.nodes;
			// Any nodes the component starts with are dropped before the given points are added.
			nodes.Clear();
			foreach (Vector3 p in points)
			{
				nodes.Add(new RacingLineNode { position = p });
			}
			go.SetActive(true);
			return line;
		}

		// an object across the track at z, facing along it, with a component of its own
		public static T Across<T>(string name, float z) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.position = new Vector3(0.0f, 0.0f, z);
			return go.AddComponent<T>();
		}

		// a box on a layer: a trigger volume, or a wall
		public static GameObject Box(string name, string layer, Vector3 position, Vector3 size, bool trigger)
		{
			GameObject go = new GameObject(name);
			go.layer = LayerMask.NameToLayer(layer);
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return go;
		}

		// the scene of a route, built as the game loads it: the vehicle on the grid behind the start's rip point (a one second
		// count down), the racing line, the race's clock, and the finish at finishZ with its DuelController
		public static void OnLoad(int route, float finishZ)
		{
			// The builder is keyed by the route's scene name and runs when the game loads that
			// scene.
			UnityHost.Scenes[GlobalDefines._cRoutePrefabNameBase + route] = () =>
			{
				Vehicle(new Vector3(0.0f, 0.0f, -1.0f));
				Line(new Vector3(0, 0, -50), new Vector3(0, 0, 0), new Vector3(0, 0, 100), new Vector3(0, 0, 200), new Vector3(0, 0, 300), new Vector3(0, 0, 400));
				Across<RipPoint>("StartRipPoint", 0.0f)._countDownLength = 1.0f;
				new GameObject("GameTimer").AddComponent<GameTimer>();
				GameObject cutscene = new GameObject("WinCutscene");
				cutscene.AddComponent<CutsceneHandler>();
				DuelController duel = Across<CheckPoint>("Finish", finishZ).gameObject.AddComponent<DuelController>();
				// The win and the lose cutscene are the same object.
				duel._winCutscenePrefabs = duel._looseCutscenePrefabs = new[] { cutscene };
			};
		}

		// the game from its boot into the race on route 1 (its finish at finishZ) through the Loading screen, the vehicle on the grid
		public static VehicleEngine Grid(float finishZ)
		{
			Boot();
			OnLoad(1, finishZ);
			TestHost.GoTo("Loading", "Game_Web");
			return OnTheGrid();
		}

		// the race has loaded: a stationary start holds the vehicle still, so the host puts it over the start's rip point,
		// which begins the count down
		public static VehicleEngine OnTheGrid()
		{
			VehicleEngine engine = VehicleEngine.Instance;
			engine.transform.position = new Vector3(0.0f, 0.0f, 1.0f);
			UnityHost.RunFrame();
			return engine;
		}

		// the player presses the HUD's boost button on "go", which pulls the cord
		public static void Go()
		{
			// Waits up to 60 frames for the cord to come down to 0.05, which counts as "go".
			Assert.True(UnityHost.RunUntil(() => GlobalInGameData._pRipCordProportion <= 0.05f, 60));
			TestHost.Click(TestHost.Screen("Game_Web").GetGUIObject("boostButton"));
		}

		// the race from the grid to its end: the pull on "go", the drive to the finish, and a key that skips the cutscene
		public static void Race()
		{
			OnTheGrid();
			Go();
			// Waits up to 300 frames for the finish, then 80 frames for the cutscene before the
			// key is pressed for one frame.
			Assert.True(UnityHost.RunUntil(() => !GlobalInGameData._pRaceStarted, 300));
			UnityHost.RunFrames(80);
			UnityHost.SetButton("space", true);
			UnityHost.RunFrame();
			UnityHost.SetButton("space", false);
		}

		private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject child = new GameObject(name);
			// Children share the parent's layer, so the vehicle's colliders are all on Player.
			child.layer = parent.layer;
			child.transform.parent = parent.transform;
			child.transform.localPosition = localPosition;
			return child;
		}
	}
}
