/*
 * Tests challenges, the AI's racing-line swap, racing-line JSON round trips with lap timing,
 * driver dressing, and the scene-loading, fog, portal and cutscene components. Each test builds
 * the objects it needs in code and steps UnityHost frames. The helpers do what a scene's
 * serialized data would: Add sets public, private and inherited fields by reflection, and Box,
 * Player, Vehicle, Line and Part make the common objects. ContactReporter turns the player's
 * trigger contacts into collision messages. Objects are often built inactive and activated last,
 * so every field is set before their components first run. Each test boots the host itself, then
 * checks stats, globals and logs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Challenges, the AI, racing line files, the lap kit, the driver's dress and the scene tools, run through the stand-in's frames.
	// The race scene is not written: the helpers put its objects in place as the scene would, inspector fields and all.
	public class RaceToolsTests
	{
		#region Host

		// the contact solver's part, which the stand-in doesn't play: a solid body the player's bounds meet is told of the collision
		private class ContactReporter : MonoBehaviour
		{
			/// <summary>
			/// Sits on the player's trigger box. For each solid collider with a rigidbody that it
			/// enters, it sends OnCollisionEnter to that object with a Collision naming the
			/// player's collider, so a boulder reacts as if it were hit. Triggers and bodiless
			/// colliders get nothing.
			/// </summary>
			void OnTriggerEnter(Collider other)
			{
				if (!other.isTrigger && other.rigidbody != null)
				{
					other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = collider }, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// <summary>
		/// Resolved once for the class. Player and Vehicle both put their objects on this layer.
		/// </summary>
		private static readonly int _playerLayer = LayerMask.NameToLayer("Player");

		private static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return go;
		}

		/// <summary>
		/// Adds the component, then sets each named field. The search walks from T up through its
		/// base types, because GetField with NonPublic does not return private fields declared in a
		/// base class. A name found nowhere leaves info null, and SetValue then throws, failing the
		/// test.
		/// </summary>
		private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
		{
			T component = go.AddComponent<T>();
			foreach ((string field, object value) in fields)
			{
				FieldInfo info = null;
				for (Type t = typeof(T); info == null && t != null; t = t.BaseType)
				{
					info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				}
				info.SetValue(component, value);
			}
			return component;
		}

		// the player's speedor as the challenges see it: layer Player, its name, a body, a trigger box and the collision collider
		private static GameObject Player(Vector3 position, Vector3 velocity)
		{
			// The trigger box and its solid child are the same 1 by 1 by 2 size at the same place.
			// The child carries the collision collider's name and the Player layer as well.
			GameObject player = Box("controllableSpeedor", position, new Vector3(1f, 1f, 2f), true);
			player.layer = _playerLayer;
			// No engine drives this object: the given velocity is the only thing that moves the
			// player, for example 30 along +z through a challenge or a portal.
			player.AddComponent<Rigidbody>().velocity = velocity;
			player.AddComponent<ContactReporter>();
			Box(GlobalDefines._cCollisionCollider, position, new Vector3(1f, 1f, 2f), false, player.transform).layer = _playerLayer;
			return player;
		}

		// a vehicle as the race scene holds it, with no wheels; the AI's route follower gets what Unity's serializer would give it
		private static VehicleEngine Vehicle<T>(Vector3 position) where T : VehicleEngine
		{
			GameObject go = new GameObject("controllableSpeedor");
			go.SetActive(false);
			go.tag = "Vehicle";
			go.layer = _playerLayer;
			go.transform.position = position;
			go.AddComponent<Rigidbody>();
			// The wheels are set to an empty array before activation, so the field is never null
			// when the engine starts. For the AI, the route follower gets a fresh
			// RacingLineManager and DriverTraits, as deserialization would fill them.
			T engine = Add<T>(go, ("_aWheels", new VehicleEngine.Wheel[0]));
			if (engine is VehicleEngineAI ai)
			{
				ai._routeFollower.racingLines = new RacingLineManager();
				ai._routeFollower.traits = new DriverTraits();
			}
			go.SetActive(true);
			return engine;
		}

		private static BaseRacingLine Line(bool closed, params Vector3[] positions)
		{
			GameObject go = new GameObject("RacingLine");
			go.SetActive(false);
			List<RacingLineNode> nodes = new List<RacingLineNode>();
			foreach (Vector3 position in positions)
			{
				// Every node gets borders 3 either side and walls 6 either side.
				nodes.Add(new RacingLineNode { position = position, leftBorderDistance = 3f, rightBorderDistance = 3f, leftWallDistance = 6f, rightWallDistance = 6f });
			}
			// The node list is put into _nodes by reflection while the object is still inactive.
			RacingLine line = Add<RacingLine>(go, ("isClosedPath", closed), ("_nodes", nodes));
			go.SetActive(true);
			return line;
		}

		private static Material Mat(string name)
		{
			// Activator builds the material through its parameterless constructor, public or not.
			// Only the name matters here, since Dress reads it back.
			Material material = (Material)Activator.CreateInstance(typeof(Material), true);
			material.name = name;
			return material;
		}

		private static GameObject Part(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.AddComponent<MeshRenderer>();
			return go;
		}

		private static float Stat(string name)
		{
			return Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("game", name).StatValue;
		}

		#endregion

		#region Challenges

		// a challenge's piece at a place on the player's way or off it, as the challenge's prefab holds it
		private static void Piece(GlobalDefines.CHALLENGES type, ChallengeManager manager, Vector3 position)
		{
			// Boulders are solid bodies that ContactReporter reports hits on, while towers, crows
			// and hammers are triggers. Any other type, the slalom here, becomes a gate with a
			// trigger Chi box under it and a monitor pointing at the manager.
			GameObject parent = manager.gameObject;
			Vector3 size = new Vector3(2f, 2f, 2f);
			switch (type)
			{
			case GlobalDefines.CHALLENGES.ENDURANCE_BOULDERS:
				GameObject boulder = Box("Boulder", position, size, false, parent.transform);
				boulder.AddComponent<Rigidbody>();
				// _parent ties the piece to the challenge's root object, which holds the manager.
				Add<EnduranceBoulderMonitor>(boulder, ("_parent", parent));
				break;
			case GlobalDefines.CHALLENGES.ENDURANCE_TOWERS:
				GameObject tower = Box("Tower", position, size, true, parent.transform);
				Add<EnduranceTowerMonitor>(tower, ("_parent", parent), ("_towerPieces", new[] { Part("Piece", tower.transform) }));
				break;
			case GlobalDefines.CHALLENGES.TARGET_CROWS:
				Add<TargetCrowMonitor>(Box("Crow", position, size, true, parent.transform), ("_parent", parent));
				break;
			case GlobalDefines.CHALLENGES.TARGET_HAMMERS:
				Add<TargetHammerMonitor>(Box("Hammer", position, size, true, parent.transform), ("_parent", parent));
				break;
			default:
				GameObject gate = new GameObject("Gate");
				gate.transform.parent = parent.transform;
				gate.transform.position = position;
				Add<SlalomMonitor>(gate, ("_manager", manager));
				Add<SlalomMonitorChi>(Box("Chi", position, size, true, gate.transform));
				break;
			}
		}

		// four pieces, the first ones on the player's way; the challenge's box collider is its exit, a crate stands between
		[Theory]
		[InlineData(GlobalDefines.CHALLENGES.ENDURANCE_BOULDERS, 4, 3, "perfectBoulder")]
		[InlineData(GlobalDefines.CHALLENGES.ENDURANCE_BOULDERS, 2, 1, "perfectBoulder")]
		[InlineData(GlobalDefines.CHALLENGES.ENDURANCE_TOWERS, 4, 3, "perfectTower")]
		[InlineData(GlobalDefines.CHALLENGES.ENDURANCE_TOWERS, 3, 2, "perfectTower")]
		[InlineData(GlobalDefines.CHALLENGES.TARGET_CROWS, 4, 3, "perfectCrows")]
		[InlineData(GlobalDefines.CHALLENGES.TARGET_CROWS, 1, 0, "perfectCrows")]
		[InlineData(GlobalDefines.CHALLENGES.TARGET_HAMMERS, 4, 3, "perfectHammers")]
		[InlineData(GlobalDefines.CHALLENGES.SLALOM_GATES, 4, 3, "perfectGates")]
		[InlineData(GlobalDefines.CHALLENGES.SLALOM_GATES, 3, 2, "perfectGates")]
		public void AChallengeAwardsChiByWhatThePlayerHits(GlobalDefines.CHALLENGES type, int hits, int chi, string perfectStat)
		{
			TestHost.Boot();
			bool slalom = type == GlobalDefines.CHALLENGES.SLALOM_GATES;
			GameObject root = new GameObject("Challenge");
			root.SetActive(false);
			// The slalom manager is told how many chi it can give, here 4. Every other type uses
			// the plain ChallengeManager.
			ChallengeManager manager = slalom ? Add<ChallengeManagerSlalom>(root, ("_possibleNumberOfChi", 4f)) : Add<ChallengeManager>(root);
			manager._type = type;
			// The manager's object already carries a BoxCollider, and the code turns it into the
			// exit trigger spanning z 39 to 41.
			BoxCollider exit = root.GetComponent<BoxCollider>();
			exit.isTrigger = true;
			exit.center = new Vector3(0f, 0f, 40f);
			exit.size = new Vector3(10f, 4f, 2f);
			if (slalom)
			{
				Add<ChallengeStarterSlalom>(Box("Starter", new Vector3(0f, 0f, 4f), new Vector3(10f, 4f, 1f), true), ("_manager", manager));
			}
			for (int i = 0; i < 4; ++i)
			{
				// The pieces sit at z 10, 14, 18 and 22. The first hits of them are on the
				// player's line at x 0 and the rest at x 20, out of reach; for example, hits 2
				// puts two at x 0 and two at x 20.
				Piece(type, manager, new Vector3(i < hits ? 0f : 20f, 0f, 10f + 4f * i));
			}
			// The crate at z 28 is collateral with no bits and is destroyed half a second after it
			// is hit.
			GameObject crate = Add<Collateral>(Box("Crate", new Vector3(0f, 0f, 28f), new Vector3(1f, 1f, 1f), true), ("explodableBits", new GameObject[0]), ("destroyDelay", 0.5f)).gameObject;
			root.SetActive(true);
			GameObject player = Player(Vector3.zero, new Vector3(0f, 0f, 30f));

			UnityHost.RunUntil(() => player.transform.position.z > 30f, 60);
			// Past z 30 the player has cleared the pieces and the crate but not the exit, so only
			// the slalom, opened by its starter at z 4, still has the player in its zone.
			Assert.Equal(slalom, GlobalInGameData._inChallengeZone);
			UnityHost.RunFrames(30);

			// The expected count is the one chi the player starts with plus the chi awarded. For
			// example, 4 hits give 3 chi for a total of 4, and only all four hits set the perfect
			// stat to 1.
			Assert.Equal(1 + chi, GlobalInGameData._pChiCurrent);
			Assert.Equal(hits == 4 ? 1f : 0f, Stat(perfectStat));
			Assert.False(crate, "the crate bursts and is gone, for no chi");
		}

		// the chooser's pool holds a slalom, which a location takes as it starts and gets back when the player clears it, all
		// session long; a location that starts before the chooser has woken places none
		[Fact]
		public void ALocationTakesItsChallengeFromThePoolAndClearingItGivesItBack()
		{
			TestHost.Boot();
			List<string> errors = new List<string>();
			UnityHost.LogWritten = (text, type) =>
			{
				if (type == LogType.Error || type == LogType.Exception)
				{
					errors.Add(text);
				}
			};
			// Adds a location and runs one frame, so its start has run before the location is
			// returned.
			Func<ChallengeLocation> location = () =>
			{
				ChallengeLocation placed = new GameObject("ChallengeLocation").AddComponent<ChallengeLocation>();
				UnityHost.RunFrame();
				return placed;
			};
			// This first location starts before any chooser exists, so as the test's rule says it
			// places nothing, and the slalom built next is still free.
			location();

			GameObject slalom = new GameObject("Slalom");
			slalom.SetActive(false);
			ChallengeManagerSlalom manager = Add<ChallengeManagerSlalom>(slalom, ("_possibleNumberOfChi", 4f));
			BoxCollider exit = slalom.GetComponent<BoxCollider>();
			exit.isTrigger = true;
			exit.center = new Vector3(0f, 0f, 40f);
			exit.size = new Vector3(10f, 4f, 2f);
			Add<ChallengeStarterSlalom>(Box("Starter", new Vector3(0f, 0f, 4f), new Vector3(10f, 4f, 1f), true, slalom.transform), ("_manager", manager));
			for (int i = 0; i < 4; ++i)
			{
				Piece(GlobalDefines.CHALLENGES.SLALOM_GATES, manager, new Vector3(0f, 0f, 10f + 4f * i));
			}
			slalom.SetActive(true);
			GameObject pool = new GameObject("ChallengeChooser");
			pool.SetActive(false);
			// The slalom goes into the chooser's pool, and activating the chooser is expected to
			// deactivate it until a location takes it.
			pool.AddComponent<ChallengeChooser>()._childList.Add(new ChallengeChooser.ChallengeChild { _useThis = true, _gameObject = slalom });
			pool.SetActive(true);
			Assert.False(slalom.activeSelf, "the slalom waits in the pool");

			GameObject player = Player(new Vector3(0f, 0f, -10f), new Vector3(0f, 0f, 30f));
			ChallengeLocation placed = location();
			Assert.True(slalom.activeSelf);
			// A destroyed Unity object converts to false, so !placed becomes true once clearing
			// the slalom has destroyed the location.
			Assert.True(UnityHost.RunUntil(() => !placed, 90), "clearing the slalom finishes its location");
			Assert.True(slalom && !slalom.activeSelf, "the slalom is back in the pool");

			// The velocity is zeroed so that the loop moves the player only by setting its
			// position: first before the starter, then past the exit at z 40.
			player.rigidbody.velocity = Vector3.zero;
			// Places and clears the slalom a hundred times, checking each round that the pool
			// gives it back and that nothing logs an error.
			for (int cleared = 1; cleared <= 100; ++cleared)
			{
				player.transform.position = new Vector3(0f, 0f, -10f);
				location();
				Assert.True(slalom.activeSelf, "placed again after " + cleared + " clearings");
				player.transform.position = new Vector3(0f, 0f, 40f);
				UnityHost.RunFrame();
			}
			Assert.Empty(errors);
		}

		#endregion

		#region AI

		[Fact]
		public void TheAiSteersForTheRacingLineWhileASwapTriggerHasItOn()
		{
			TestHost.Boot();
			// Makes a straight line along +z at the given x, with nodes every 50 up to z 150.
			Func<float, BaseRacingLine> straight = x => Line(false, new Vector3(x, 0f, 0f), new Vector3(x, 0f, 50f), new Vector3(x, 0f, 100f), new Vector3(x, 0f, 150f));
			straight(-10f);	// the main line, which the vehicle tends to first
			BaseRacingLine branch = straight(0f);
			VehicleEngineAI car = (VehicleEngineAI)Vehicle<VehicleEngineAI>(new Vector3(5f, 0f, 20f));	// right of the branch, past its border: no pull from the tending
			// The trigger is centred on the car, so the car is inside it at once, and it switches
			// the AI onto the branch line at x 0.
			Add<RacingLineSwapTrigger>(Box("AiOn", car.transform.position, new Vector3(3f, 3f, 3f), true), ("alternativeRacingLine", branch));
			UnityHost.SetAxis("Horizontal", 1f);	// the player steers right all along
			UnityHost.RunFrame();
			GlobalInGameData._pRaceStarted = true;	// the rip cord's part; the vehicle stays put and turns on the spot
			UnityHost.RunFrame();

			RouteFollower.InputParameters input = new RouteFollower.InputParameters();
			car._routeFollower.GetInput(input);
			// The branch lies to the car's left at x 0, so the route follower asks for full
			// throttle, no brake and full left steering, overriding the player's right.
			Assert.Equal((1f, 0f, -1f), (input.throttle, input.brake, input.steering));
			UnityHost.RunFrame();
			Assert.True(MathHelper.GetAngle(Vector3.forward, car._pInputVector, Vector3.up) < 0f, "the AI turns left for the line, over the player");
			// The tending handler's spline position is on the branch at x 0, not on the main line
			// at x -10.
			Assert.Equal(0f, car._pTendingHandler._pCurrentSplinePositionActual.x, 0.01f);

			// A second swap trigger with no alternative line turns the AI off. One frame later the
			// input turns right of the last AI input, because the player's steering is back.
			Add<RacingLineSwapTrigger>(Box("AiOff", car.transform.position, new Vector3(3f, 3f, 3f), true));
			UnityHost.RunFrame();
			Vector3 handedBack = car._pInputVector;
			UnityHost.RunFrame();
			Assert.True(MathHelper.GetAngle(handedBack, car._pInputVector, Vector3.up) > 0f, "the player steers again");
		}

		#endregion

		#region Racing line and lap kit

		[Fact]
		public void ARacingLineLoadsBackFromJsonAndCheckpointsTimeTheLapsOnIt()
		{
			UnityHost.Reset();
			// A closed diamond of four nodes, 30 from the origin along each axis.
			BaseRacingLine saved = Line(true, new Vector3(30f, 0f, 0f), new Vector3(0f, 0f, 30f), new Vector3(-30f, 0f, 0f), new Vector3(0f, 0f, -30f));
			saved.nodes[1].banking = 10f;
			saved.nodes[2].rightWallDistance = 9f;
			saved.sectors[0].percentageEndOfSector = 0.5f;
			saved.sectors.Add(new TrackSector { lookAheadDistance = 0.05f });
			saved.ApplyChanges();
			string json = BaseRacingLine.ToJson(saved);

			BaseRacingLine loaded = BaseRacingLine.FromJson(json, new GameObject("Loaded"));

			Assert.IsType<RacingLine>(loaded);
			Assert.Equal((4, 2), (loaded.nodes.Count, loaded.sectors.Count));
			// Serializing the loaded line gives the same text, and a point a third of the way
			// round matches within a millimetre, so the round trip keeps the nodes, the sectors
			// and their interpolation.
			Assert.Equal(json, BaseRacingLine.ToJson(loaded));
			Assert.True(Vector3.Distance(saved.GetNode(0.3f).position, loaded.GetNode(0.3f).position) < 0.001f);

			// three checkpoints on the loaded line, the last on the start line, where the start collider is; a 3 s lap, then a 2 s one
			Rigidbody car = Box("Car", loaded.GetNode(0f).position, new Vector3(1f, 1f, 1f), false).AddComponent<Rigidbody>();
			car.isKinematic = true;
			List<Collider> checkpoints = new List<Collider>();
			// Checkpoints stand at one third and two thirds of the way round and at t 0, so each
			// lap's last checkpoint is also the start.
			foreach (float t in new[] { 1f / 3f, 2f / 3f, 0f })
			{
				checkpoints.Add(Box("Checkpoint", loaded.GetNode(t).position, new Vector3(4f, 4f, 4f), false).collider);
			}
			// The lap kit's vehicles, checkpoints and start collider are set by reflection. The
			// car is kinematic and is moved by hand each frame.
			BaseCheckpointManager lapKit = Add<BaseCheckpointManager>(new GameObject("CheckpointManager"), ("vehicles", new List<Rigidbody> { car }), ("checkpoints", checkpoints),
				("startTimeCollider", Box("Start", loaded.GetNode(0f).position, new Vector3(4f, 4f, 4f), false).collider));
			// Two laps along the loaded line, the first in 90 frames and the second in 60. The
			// expected times of 3 s and 2 s mean 30 frames a second. A sector is then a third of
			// the lap, 1 s on the first lap and about 0.67 s on the second, and the total for both
			// laps is 3 + 2 = 5 s.
			foreach (int frames in new[] { 90, 60 })
			{
				for (int frame = 0; frame < frames; ++frame)
				{
					car.transform.position = loaded.GetNode((float)frame / frames).position;
					UnityHost.RunFrame();
				}
			}

			// Laps are numbered from 0, so lap 1, the 2 s lap, is both the last completed lap and
			// the best one.
			Assert.Equal((1, 1), (lapKit.GetLastCompletedLap(car), lapKit.GetBestLap(car)));
			Assert.Equal(3.0, lapKit.GetLapTime(car, 0).Value, 0.1);
			Assert.Equal(2.0, lapKit.GetLapTime(car, 1).Value, 0.1);
			Assert.Equal(1.0, lapKit.GetSectorTime(car, 0, 1).Value, 0.1);
			Assert.Equal(2.0 / 3.0, lapKit.GetSectorTime(car, 1, 2).Value, 0.1);
			Assert.Equal(5.0, lapKit.GetTotalTime(car, 1, 2).Value, 0.1);
		}

		#endregion

		#region Driver

		private static CharacterHandler Driver(string name, bool enemy, Material[] characters, Material[] speedors, Material[] wings)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			Transform t = go.transform;
			// Makes count renderer parts named after the part, each a child of the driver. The
			// argument order makes the children head, torso, legs, wings, five helmets and five
			// speedors, which is the order Dress reads back.
			Func<string, int, GameObject[]> parts = (part, count) => Array.ConvertAll(new GameObject[count], g => Part(part, t));
			Add<CharacterHandler>(go, ("_enemy", enemy), ("_headParts", parts("Head", 1)), ("_torsoParts", parts("Torso", 1)), ("_legParts", parts("Legs", 1)),
				("_wingParts", parts("Wings", 1)), ("_helmets", parts("Helmet", 5)), ("_speedors", parts("Speedor", 5)),
				("_materialsCharacter", characters), ("_materialsSpeedors", speedors), ("_materialWings", wings));
			go.SetActive(true);
			return go.GetComponent<CharacterHandler>();
		}

		// each part, in order: the material it wears, or "-" when it is hidden
		private static string Dress(CharacterHandler driver)
		{
			List<string> parts = new List<string>();
			foreach (Transform part in driver.transform)
			{
				// The material is read only from active parts; a hidden part shows as "-".
				parts.Add(part.gameObject.activeSelf ? part.renderer.material.name : "-");
			}
			return string.Join(" ", parts);
		}

		[Fact]
		public void TheDriverIsDressedFromTheSaveOrAsTheRoutesResident()
		{
			TestHost.Boot();
			GameDataFacade gameData = Facades<GameDataFacade>.Instance;
			gameData.setValue("gameDataSaved/head", "NAME_CRAGGER");
			gameData.setValue("gameDataSaved/torso", "NAME_ERIS");
			gameData.setValue("gameDataSaved/legs", "NAME_WORRIS");
			gameData.setValue("gameDataSaved/speedor", "NAME_WINZAR");
			gameData.setValue("gameDataSaved/route", 4);	// its resident: NAME_WORRIS
			// Seventeen materials, c0 to c16 and s0 to s16, so Dress shows which index each part
			// got.
			Material[] characters = new Material[17];
			Material[] speedors = new Material[17];
			for (int i = 0; i < 17; ++i)
			{
				characters[i] = Mat("c" + i);
				speedors[i] = Mat("s" + i);
			}
			Material[] wings = { Mat("eagleWings"), Mat("ravenWings") };

			CharacterHandler player = Driver("Player", false, characters, speedors, wings);
			CharacterHandler rival = Driver("Rival", true, characters, speedors, wings);
			UnityHost.RunFrame();

			// head, torso, legs, wings, the five species' helmets and speedors
			Assert.Equal("c7 c12 c14 eagleWings - c7 - - - - - - s15 -", Dress(player));
			// The rival, an enemy, ignores the save. Its head, torso and legs all wear c14, the
			// material the player's legs get from the saved route 4 resident, and it has no wings.
			Assert.Equal("c14 c14 c14 - - - - c14 - - - - s14 -", Dress(rival));
			// Dressing the player also sets the current speedor global from the saved speedor.
			Assert.Equal(GlobalDefines.CHARACTERS.WOLF_WINZAR, GlobalInGameData._currentSpeedor);
		}

		#endregion

		#region Scene tools

		[Fact]
		public void TheSceneToolsLoadScenesCullFogAndEndTheCutscene()
		{
			TestHost.Boot();
			List<string> scenesLoaded = new List<string>();
			VehicleEngine vehicle = Vehicle<VehicleEngine>(Vector3.zero);
			// Switched off, so the test can see the loader's completion signal switch it back on.
			vehicle._pCanUpdate = false;

			// scenes loaded on start, the high priority resources before them, the others after; a scene loaded on a signal, which tells the vehicle
			GameObject loaders = new GameObject("SceneLoaders");
			loaders.SetActive(false);
			// Adding this loader brings a ResourceLoader along with it, which is fetched next as
			// the low-priority loader.
			Add<AdditiveSceneLoaderOnStart>(loaders, ("levelNames", new[] { "Arena" }), ("initialDelay", 0.5f));
			ResourceLoader later = loaders.GetComponent<ResourceLoader>();
			later.resourceNames = new[] { "Achievements" };
			ResourceLoader first = Add<ResourceLoader>(loaders, ("highPriorityList", true), ("resourceNames", new[] { "Strings" }));
			ReceiverItem toVehicle = new ReceiverItem { receiver = vehicle.gameObject };
			Add<AdditiveSceneLoader>(loaders, ("levelName", "Track"), ("onLoadComplete", new SignalSender { receivers = new[] { toVehicle } }));
			UnityHost.LogWritten = (text, type) =>
			{
				if (text.StartsWith("Application::LoadLevelAdditive"))
				{
					// Records each additive load's scene name, taken as the last word of the log
					// line, tagged with whichever resource loaders had finished by then.
					scenesLoaded.Add(text.Substring(text.LastIndexOf(' ') + 1) + (first.LoadComplete ? "+first" : "") + (later.LoadComplete ? "+later" : ""));
				}
			};
			loaders.SetActive(true);
			loaders.SendMessage("OnSignal");
			UnityHost.RunFrames(30);
			UnityHost.LogWritten = null;
			// The signalled Track loads first. Arena waits out its 0.5 s delay and loads after the
			// high-priority Strings but before Achievements.
			Assert.Equal(new[] { "Track", "Arena+first" }, scenesLoaded);
			Assert.True(later.LoadComplete && vehicle._pCanUpdate);

			// the fog this platform's settings ask for
			RenderSettings.fog = true;
			GameObject environment = new GameObject("Environment");
			environment.SetActive(false);
			// Fog is asked for on every listed platform except others. The expected fog off
			// therefore means the running platform falls under others.
			Add<PerPlatformEnvironmentSettings>(environment, ("fog", new PerPlatformEnvironmentSettings.FogSettings { iPhone = true, android = true, editor = true, webplayer = true, others = false }));
			environment.SetActive(true);
			Assert.False(RenderSettings.fog);

			// a portal the player passes shows what lies behind it, a renderer at a time
			GameObject building = new GameObject("Building");
			MeshRenderer[] renderers = { Part("Wall", building.transform).GetComponent<MeshRenderer>(), Part("Roof", building.transform).GetComponent<MeshRenderer>() };
			renderers[0].enabled = renderers[1].enabled = false;
			// The portal at z 60 switches the building's renderers on one at a time, half a second
			// apart. The player starts at z 50, moving 30 along +z.
			Add<PortalCullEnable>(Box("Portal", new Vector3(0f, 0f, 60f), new Vector3(10f, 4f, 1f), true), ("gameObjectsToEnable", new[] { building }), ("delayBetweenRenderers", 0.5f));
			Player(new Vector3(0f, 0f, 50f), new Vector3(0f, 0f, 30f));
			Assert.True(UnityHost.RunUntil(() => renderers[0].enabled, 30));
			Assert.False(renderers[1].enabled);
			// Sixteen more frames cover the 0.5 s gap before the roof's renderer comes on.
			UnityHost.RunFrames(16);
			Assert.True(renderers[1].enabled);

			// the finish starts the win cutscene; its last animation event ends it, and the level
			GameObject cutscene = new GameObject("WinCutscene");
			cutscene.AddComponent<CutsceneHandler>();
			DuelController duel = Add<DuelController>(new GameObject("Duel"), ("_winCutscenePrefabs", new[] { cutscene }), ("_looseCutscenePrefabs", new GameObject[0]));
			// OnPlayerEnter on the duel spawns a copy of the win cutscene, found by the "(Clone)"
			// suffix Unity adds to an instantiated object's name.
			duel.SendMessage("OnPlayerEnter");
			GameObject playing = GameObject.Find("WinCutscene(Clone)");
			playing.SendMessage("OnCutsceneComplete");
			UnityHost.RunFrame();
			// The finished cutscene object is destroyed, so the reference tests false, and the
			// flow has moved to EndOfRace.
			Assert.False(playing);
			Assert.Equal("EndOfRace", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		#endregion
	}
}
