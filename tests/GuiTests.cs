/*
 * Builds screens in code the way a prefab holds them and lets a frame run so the layout picks them
 * up. It then sends GUILayoutFacade the onLocationChange messages that FlowFacade would send, and
 * drives the mouse through UnityHost. The constructor fixes a 1024x768 windowed screen with
 * low-memory mode off before each test.
 */
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The GUI through GUILayoutFacade: screens are GameObjects with a GUIEd_Screen, a controller and GUIEd_Objects on
	// their children, as a prefab holds them, in the booted application.
	public class GuiTests
	{
		#region Test Scripts
		// A screen's controller that records what the GUI tells it.
		public class RecordingScreenController : ScreenController
		{
			/// <summary>
			/// Counters and the last location info, read by the tests after flow changes and
			/// clicks.
			/// </summary>
			public int activations;
			public int deactivations;
			public string[] locationInfo;
			public int presses;
			public int releases;

			protected override void OnScreenActivatedInherited()
			{
				activations++;
			}

			protected override void OnScreenDeactivatedInherited()
			{
				deactivations++;
			}

			protected override void OnInitialiseInherited()
			{
			}

			protected override void OnUpdateInherited()
			{
			}

			/// <summary>
			/// info carries the previous and the current location, e.g. { "Intro", "LevelSelect" }.
			/// </summary>
			protected override void OnLocationChangeInherited(string[] info)
			{
				locationInfo = info;
			}

			/// <summary>
			/// These handlers are private; GUIEd_Event names them by string, and the click test
			/// expects them to be reached that way.
			/// </summary>
			private void OnStartPressed()
			{
				presses++;
			}

			private void OnStartReleased()
			{
				releases++;
			}
		}
		#endregion

		#region Private Variables
		private GUILayoutFacade _layout;
		#endregion

		public GuiTests()
		{
			TestHost.Boot();
			UnityHost.SetScreenSize(1024, 768);
			Screen.fullScreen = false;
			GUILayoutFacade.IS_LOW_MEMORY_MODE = false;
			_layout = Facades<GUILayoutFacade>.Instance;
		}

		[Fact]
		public void FlowChangeShowsTheNamedScreenAndHidesTheOther()
		{
			RecordingScreenController intro = MakeScreen("Intro");
			RecordingScreenController levelSelect = MakeScreen("LevelSelect");
			// The frame lets the new screens register; both stay hidden until a location change
			// names one.
			UnityHost.RunFrame();
			Assert.False(intro.gameObject.activeSelf);
			Assert.False(levelSelect.gameObject.activeSelf);

			// From nothing to Intro, then on to LevelSelect. Intro ends with one activation and
			// one deactivation, and LevelSelect with one activation and its dock active.
			ChangeLocation("", "Intro", "Intro");
			ChangeLocation("Intro", "LevelSelect", "LevelSelect");

			Assert.True(levelSelect.gameObject.activeSelf);
			Assert.True(_layout.GetDock("LevelSelect").active);
			Assert.Equal(1, levelSelect.activations);
			Assert.Equal(new string[] { "Intro", "LevelSelect" }, levelSelect.locationInfo);
			Assert.False(intro.gameObject.activeSelf);
			Assert.False(_layout.GetDock("Intro").active);
			Assert.Equal(1, intro.activations);
			Assert.Equal(1, intro.deactivations);
		}

		[Fact]
		public void ClickOnAButtonCallsItsHandlerOnTheScreen()
		{
			RecordingScreenController intro = MakeScreen("Intro");
			GUIEd_Object start = AddElement(intro.gameObject, "startBtn", 100f, 200f, 150f, 50f);
			start.onPressEvents = new GUIEd_Event[] { new GUIEd_Event { method = "OnStartPressed" } };
			start.onReleaseEvents = new GUIEd_Event[] { new GUIEd_Event { method = "OnStartReleased" } };
			start.onPressAnimation = new AnimationClip { name = "pulse" };
			// With an Animation component present, a press is expected to add the press clip as
			// "pulse_startBtn", the clip name joined to the element name.
			start.gameObject.AddComponent<Animation>();	// as an editor's clip preview leaves one on a prefab
			UnityHost.RunFrame();
			ChangeLocation("", "Intro", "Intro");

			// (90, 225) lies just left of the 100 x offset, and the test expects it to reach
			// neither handler.
			Click(new Vector2(90f, 225f));
			Assert.Equal(0, intro.presses + intro.releases);

			Rect bounds = start._object.screenBounds;
			// screenBounds counts y from the top and the mouse from the bottom, so y is flipped
			// against the screen height; a centre at y 225 becomes 768 - 225 = 543.
			UnityHost.SetMousePosition(new Vector3(bounds.center.x, Screen.height - bounds.center.y, 0f));
			UnityHost.SetButton("mouse 0", true);
			// Press and release take separate frames: the press handler fires on the down frame
			// and the release handler on the up frame.
			UnityHost.RunFrame();
			Assert.Equal(1, intro.presses);
			Assert.NotNull(start.animation["pulse_startBtn"]);
			Assert.Equal(0, intro.releases);
			UnityHost.SetButton("mouse 0", false);
			UnityHost.RunFrame();
			Assert.Equal(1, intro.releases);
		}

		[Fact]
		public void ALabelShowsItsLocalisedString()
		{
			RecordingScreenController endRace = MakeScreen("EndOfRace");
			GUIEd_Object panel = AddElement(endRace.gameObject, "panel", 0f, 0f, 1f, 1f);
			// Percent units size the panel relative to its parent; its children are then found
			// under paths such as "panel/result".
			panel.widthunit = MeasurementUnit.Percent;
			panel.heightunit = MeasurementUnit.Percent;
			GUIEd_Object result = AddElement(panel.gameObject, "result", 10f, 10f, 200f, 40f);
			result.textid = "WIN";
			GUIEd_Object note = AddElement(panel.gameObject, "note", 10f, 60f, 200f, 40f);
			UnityHost.RunFrame();
			ChangeLocation("", "EndOfRace", "EndOfRace");

			GUIObject label = _layout.GetDock("EndOfRace").tryGetNeuron("panel/result") as GUIObject;
			// The runtime GUIObject in the dock is the same object that the editor object's
			// _object holds.
			Assert.Same(endRace.GetComponent<GUIEd_Screen>().GetGUIObject("panel/result")._object, label);
			// textid "WIN" shows as its localised string, and textLength follows the shown text.
			Assert.Equal("You win!", label.textData.GetLocalisedText());
			Assert.Equal("You win!".Length, label.textLength);

			// A text with no localisation entry shows as set, after one frame.
			label.guiText = "1:02.50";
			UnityHost.RunFrame();
			Assert.Equal("1:02.50", label.textData.GetLocalisedText());
			Assert.Equal("1:02.50".Length, label.textLength);

			// a label with no text at first
			note._object.guiText = "WIN";
			UnityHost.RunFrame();
			// guiText set to the key "WIN" is looked up as well, so the note shows the localised
			// string.
			Assert.Equal("You win!", note._object.textData.GetLocalisedText());
		}

		#region Helpers
		private static RecordingScreenController MakeScreen(string location)
		{
			return new GameObject(location).AddComponent<RecordingScreenController>();
		}

		/// <summary>
		/// Parenting under the given object is what builds paths such as "panel/result".
		/// </summary>
		private static GUIEd_Object AddElement(GameObject parent, string name, float x, float y, float width, float height)
		{
			GameObject element = new GameObject(name);
			element.transform.parent = parent.transform;
			GUIEd_Object editorObject = element.AddComponent<GUIEd_Object>();
			editorObject.xoffset = x;
			editorObject.yoffset = y;
			editorObject.width = width;
			editorObject.height = height;
			return editorObject;
		}

		// As FlowFacade tells its location change targets.
		private void ChangeLocation(string previous, string current, string link)
		{
			// The message carries the previous location, the current location and the link. The
			// frame afterwards lets the change take effect.
			Neuron messageItem = Extensions.CreateMessage("onLocationChange", null);
			messageItem.addChild("previousLocation", previous);
			messageItem.addChild("currentLocation", current);
			messageItem.addChild("link", link);
			_layout.message(messageItem);
			UnityHost.RunFrame();
		}

		// layoutPoint: pixels from the top left, as screen bounds are; the mouse counts from the bottom left.
		private static void Click(Vector2 layoutPoint)
		{
			// Down on one frame and up on the next, so a press and a release are each seen once.
			UnityHost.SetMousePosition(new Vector3(layoutPoint.x, Screen.height - layoutPoint.y, 0f));
			UnityHost.SetButton("mouse 0", true);
			UnityHost.RunFrame();
			UnityHost.SetButton("mouse 0", false);
			UnityHost.RunFrame();
		}
		#endregion
	}
}
