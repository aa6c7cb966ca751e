/*
 * Plays a race on route 1 frame by frame through UnityHost. Grid builds the race with RaceScene
 * and keeps the player's VehicleEngine in _engine. Each test then usually pulls the rip cord with
 * RaceScene.Go and checks the start, driving, boost, checkpoints, pause, collisions, cameras and
 * finish against the frames it runs. RaceScene.Boot collects logged errors and exceptions, and
 * every race test ends by asserting there were none. The last test checks the SoundManager on its
 * own, after a plain boot.
 */
using System;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// A race through the stand-in's frames: the vehicle on a straight racing line along +z, started by its rip cord.
	public class RaceTests
	{
		#region Test Scripts
		// a script on a checkpoint's object, as the finish's DuelController is
		public class EntryRecorder : MonoBehaviour
		{
			/// <summary>
			/// Counts the OnPlayerEnter messages this object receives, the same message the
			/// finish's DuelController gets. The restart test uses it to tell a forward crossing
			/// from a backward one.
			/// </summary>
			public int entries;

			private void OnPlayerEnter()
			{
				entries++;
			}
		}
		#endregion

		#region Private Variables
		/// <summary>
		/// Set by Grid at the start of each test. xUnit creates a new instance for each test, so
		/// the value never carries over from another test.
		/// </summary>
		private VehicleEngine _engine;
		#endregion

		// the start: the race on route 1, its finish at finishZ; the vehicle on the grid, over the start's rip point, which begins
		// a one second count down
		private void Grid(float finishZ = 1000.0f)
		{
			// Boots the game, registers route 1's scene with its finish at finishZ, goes through
			// Loading to Game_Web, and moves the vehicle over the start rip point.
			_engine = RaceScene.Grid(finishZ);
		}

		[Fact]
		public void PullingTheRipCordOnGoStartsTheRaceAndItsTimer()
		{
			Grid();
			// Fifteen frames into the one-second count down, the race has not started and the
			// vehicle is still held at z 1, where OnTheGrid put it.
			UnityHost.RunFrames(15);
			Assert.False(GlobalInGameData._pRaceStarted);
			Assert.Equal(1.0f, _engine.transform.position.z);

			RaceScene.Go();

			Assert.True(GlobalInGameData._pRaceStarted);
			Assert.True(_engine._pIsBoosting);
			// Go waits until the cord proportion is at most 0.05 before pressing boost. That press
			// counts as a perfect rip, so after one start the stat is exactly 1.
			Assert.Equal(1.0f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("game", "perfectRip").StatValue);
			UnityHost.RunFrames(75);
			Assert.Equal(2.0f, GlobalInGameData._pRaceTime);
			Assert.True(_engine.transform.position.z > 30.0f);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void TheVehicleDrivesUnderThrottleAndTurnsWithSteering()
		{
			Grid();
			RaceScene.Go();
			UnityHost.SetAxis("Vertical", 1.0f);
			UnityHost.RunFrames(90);
			// Under full throttle the speed stays between the bottom speed and the boosted top
			// speed. With no steering, the heading stays on +z to three decimals.
			Assert.InRange(_engine._pCurrentSpeed, _engine._bottomSpeed, _engine._topSpeedBoost);
			Assert.True(_engine.transform.position.z > 60.0f);
			Assert.Equal(0.0f, _engine.transform.forward.x, 3);

			UnityHost.SetAxis("Horizontal", 1.0f);
			UnityHost.RunFrames(30);
			// One second of right steering turns both the move vector and the heading towards +x.
			// The left turn gets 75 frames because it must first undo the right turn.
			Assert.True(_engine._pMoveVector.x > 0.3f && _engine.transform.forward.x > 0.1f);
			UnityHost.SetAxis("Horizontal", -1.0f);
			UnityHost.RunFrames(75);
			Assert.True(_engine._pMoveVector.x < -0.3f && _engine.transform.forward.x < -0.1f);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void BoostSpendsChiAndSpeedsTheVehicleUp()
		{
			Grid();
			RaceScene.Go();
			UnityHost.RunFrames(120);
			float cruising = _engine._pCurrentSpeed;
			Assert.False(_engine._pIsBoosting);
			// Once the start boost has worn off, the vehicle cruises with one chi. Its speed then
			// is the baseline that the boost must beat by more than 5.
			Assert.Equal(1, GlobalInGameData._pChiCurrent);

			UnityHost.SetButton("Boost", true);
			UnityHost.RunFrames(30);
			UnityHost.SetButton("Boost", false);

			Assert.Equal(0, GlobalInGameData._pChiCurrent);
			Assert.True(_engine._pIsBoosting);
			Assert.True(_engine._pCurrentSpeed > cruising + 5.0f);
			// A boost press with no chi left must not push the count below zero.
			UnityHost.SetButton("Boost", true);
			UnityHost.RunFrame();
			Assert.Equal(0, GlobalInGameData._pChiCurrent);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void CrossingACheckpointOrARipPointForwardsIsRegistered()
		{
			Grid();
			// The checkpoint at z 40 lies between the start and the restart trigger at z 80. The
			// trigger sends the vehicle back to z 20, behind the checkpoint.
			EntryRecorder checkpoint = RaceScene.Across<CheckPoint>("CheckPoint", 40.0f).gameObject.AddComponent<EntryRecorder>();
			RestartTrigger restart = RaceScene.Box("RestartTrigger", "Default", new Vector3(0.0f, 0.0f, 80.0f), new Vector3(20.0f, 10.0f, 2.0f), true).AddComponent<RestartTrigger>();
			restart._restartPoint = new GameObject("RestartPoint").transform;
			restart._restartPoint.position = new Vector3(0.0f, 0.0f, 20.0f);
			UnityHost.RunFrames(6);

			// Six frames in, the rip point is waiting for the pull and the cord is partway through
			// its sweep, between 0.5 and 0.9.
			Assert.True(_engine._pRip._waitingForRip);
			Assert.InRange(GlobalInGameData._pRipCordProportion, 0.5f, 0.9f);
			RaceScene.Go();
			Assert.True(UnityHost.RunUntil(() => _engine.transform.position.z > 60.0f, 150));
			Assert.Equal(1, checkpoint.entries);

			// the restart trigger puts the vehicle back behind the checkpoint: going back across it is no entry, going on again is
			Assert.True(UnityHost.RunUntil(() => _engine.transform.position.z < 30.0f, 60));
			// One more frame runs after the vehicle gets back below z 30, so any entry from the
			// backward move would already be counted before the check.
			UnityHost.RunFrame();
			Assert.Equal(1, checkpoint.entries);
			Assert.True(UnityHost.RunUntil(() => _engine.transform.position.z > 60.0f, 150));
			Assert.Equal(2, checkpoint.entries);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void ThePauseButtonStopsTheRaceAndReturnLetsItGoOn()
		{
			Grid();
			RaceScene.Go();
			UnityHost.RunFrames(30);

			TestHost.Click(TestHost.Screen("Game_Web").GetGUIObject("pauseButton"));
			Assert.True(BootScene.ScreenShows("Pause_Mobile"));
			float pausedAt = Time.time;
			float z = _engine.transform.position.z;
			UnityHost.RunFrames(10);
			// While paused the time scale is 0, so over ten frames neither Time.time nor the
			// vehicle moves. Return sets the scale back to 1.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(pausedAt, Time.time);
			Assert.Equal(z, _engine.transform.position.z);

			TestHost.Click(TestHost.Screen("Pause_Mobile").GetGUIObject("returnButton"));
			Assert.True(BootScene.ScreenShows("Game_Web"));
			Assert.Equal(1f, Time.timeScale);
			UnityHost.RunFrames(10);
			Assert.True(_engine.transform.position.z > z + 1.0f);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void ACollisionDropsStudsAndDeflectsTheVehicle()
		{
			Grid();
			RaceScene.Box("Wall", "InvisibleWalls", new Vector3(3.5f, 1.0f, 200.0f), new Vector3(4.0f, 4.0f, 400.0f), false);
			RaceScene.Go();
			UnityHost.RunFrames(75);	// no studs are dropped for two seconds after a boost
			GlobalInGameData._pStudsCurrent = 1500;	// picked up on the way
			UnityHost.SetAxis("Horizontal", 1.0f);	// into the wall on the right

			float intoWall = 0.0f;
			// Steps one frame at a time until the studs change, keeping the sideways move from the
			// frame just before the hit. The deflection is measured against that value, and 120
			// frames bound the wait.
			for (int frame = 0; frame < 120 && GlobalInGameData._pStudsCurrent == 1500; ++frame)
			{
				intoWall = _engine._pMoveVector.x;
				UnityHost.RunFrame();
			}
			// Some studs are dropped, but never all of the 1500.
			Assert.InRange(GlobalInGameData._pStudsCurrent, 1, 1499);
			Assert.True(_engine._pJustCollided);
			Assert.True(_engine._pMoveVector.x < intoWall - 0.1f);

			// still steering into the wall past the two seconds: the one collision drops no more studs
			int studs = GlobalInGameData._pStudsCurrent;
			UnityHost.RunFrames(75);
			Assert.Equal(studs, GlobalInGameData._pStudsCurrent);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void AWallBesideTheVehiclesTailIsACollision()
		{
			Grid();
			RaceScene.Box("Wall", "InvisibleWalls", new Vector3(2.9f, 1.0f, -14.5f), new Vector3(4.0f, 4.0f, 31.0f), false);	// beside the grid, ending at the vehicle's middle: only its back half touches it
			UnityHost.RunFrames(2);
			Assert.True(_engine._pJustCollided);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void TheCamerasFollowTheVehicle()
		{
			Grid();
			// The top-camera volume spans z 130 to 170. Inside it the camera is expected 3 above
			// the vehicle; after it the chase camera takes over.
			RaceScene.Box("TopCameraVolume", "Default", new Vector3(0.0f, 0.0f, 150.0f), new Vector3(20.0f, 10.0f, 40.0f), true).AddComponent<CameraVolume>()._typeToChangeTo = BaseCamera.eCameraType.TOP;
			Transform camera = _engine.GetComponentInChildren<Camera>().transform;
			RaceScene.Go();
			UnityHost.RunFrames(60);

			// The camera's position in the vehicle's own space must be more than 2 behind and more
			// than 1 above. A dot product above 0.9 keeps its view within about 26 degrees of the
			// vehicle.
			Vector3 behind = _engine.transform.InverseTransformPoint(camera.position);
			Assert.True(behind.z < -2.0f && behind.y > 1.0f);
			Assert.True(Vector3.Dot(camera.forward, (_engine.transform.position - camera.position).normalized) > 0.9f);

			Assert.True(UnityHost.RunUntil(() => _engine.transform.position.z > 140.0f, 150));
			Assert.Equal(BaseCamera.eCameraType.TOP, _engine.GetComponentInChildren<VehicleCamera>().CurrentCameraType);
			Assert.Equal(3.0f, (camera.position - _engine.transform.position).y, 3);
			Assert.True(UnityHost.RunUntil(() => _engine.transform.position.z > 175.0f, 150));
			Assert.Equal(BaseCamera.eCameraType.FIRST, _engine.GetComponentInChildren<VehicleCamera>().CurrentCameraType);
			Assert.True(Vector3.Distance(camera.position, _engine.transform.position) < 5.0f, "the chase camera takes over from where the top camera was");
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void ReachingTheFinishEndsTheRaceAndRecordsTheResult()
		{
			Grid(100.0f);
			RaceScene.Go();

			// Reaching the finish at z 100 ends the race, deactivates the vehicle and counts a win
			// before any cutscene.
			Assert.True(UnityHost.RunUntil(() => !GlobalInGameData._pRaceStarted, 300));
			float raceTime = GlobalInGameData._pRaceTime;
			Assert.False(_engine.gameObject.activeSelf);
			Assert.Equal(1.0f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("game", "racesWon").StatValue);
			// Eighty frames let the cutscene start, then space skips it. The saved best time and
			// the move to EndOfRace are checked after the skip.
			UnityHost.RunFrames(80);
			UnityHost.SetButton("space", true);
			UnityHost.RunFrame();

			Assert.Equal(raceTime, Facades<GameDataFacade>.Instance.getNumber("gameDataSaved/progression/routes/route1/bestTime"));
			Assert.Equal("EndOfRace", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Empty(RaceScene.errors);
		}

		[Fact]
		public void SoundManagerPlaysAndMutesClipsByName()
		{
			RaceScene.Boot();
			GameObject go = new GameObject("SoundManager");
			go.SetActive(false);
			SoundManager sound = go.AddComponent<SoundManager>();
			// The clips are set while the object is inactive, so they are in place before the
			// component first runs when the object is activated.
			sound.allSFXClips = new[] { new AudioClip("Veh_Rip_01", 1.0f), new AudioClip("Obj_Collision_01", 1.0f) };
			sound.allMusic = new[] { new AudioClip("MusicVeh_EnterArena", 60.0f) };
			go.SetActive(true);
			Func<string, int> playing = name => Array.FindAll(go.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == name).Length;

			sound.PlayOneShot3DSound("Veh_Rip_01", Vector3.zero);
			sound.PlayOneShot3DSound("Veh_Rip_01", Vector3.zero);
			// An unknown clip name is expected to play nothing, so only the two Veh_Rip_01 sources
			// count.
			sound.PlayOneShot3DSound("NoSuchClip", Vector3.zero);
			sound.PlayMusic("MusicVeh_EnterArena");
			Assert.Equal(2, playing("Veh_Rip_01"));
			Assert.Equal("MusicVeh_EnterArena", sound.CurrentMusic);
			// Thirty-one frames outlast the one-second clip, after which no source still plays it.
			UnityHost.RunFrames(31);
			Assert.Equal(0, playing("Veh_Rip_01"));

			sound.Mute = true;
			Assert.All(go.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
			// Muting also stores 0 under gameDataSaved/sound in the save data.
			Assert.Equal(0.0f, Facades<GameDataFacade>.Instance.getNumber("gameDataSaved/sound"));
			Assert.Empty(RaceScene.errors);
		}
	}
}
