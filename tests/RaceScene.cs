using System;
using System.Collections.Generic;
using System.Reflection;
using DeepThought;
using UnityEngine;

namespace Tests
{
	// Plays the host's part for a race: Unity would load the race scene; here its objects are put in place in code, with
	// the inspector's values set on their components. The track runs along +z from the origin.
	public static class RaceScene
	{
		#region Public Variables
		public static readonly List<string> errors = new List<string>();
		#endregion

		// boots the services, as the game has them when a race loads, and keeps the errors and exceptions the scripts log
		public static void Boot()
		{
			TestHost.Boot();
			errors.Clear();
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
			root.SetActive(false);
			root.tag = "Vehicle";
			root.layer = LayerMask.NameToLayer("Player");
			root.transform.position = position;
			root.AddComponent<Rigidbody>();
			BoxCollider box = root.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2.0f, 1.5f, 4.0f);
			Child(root, "COLLISIONCOLLIDER", Vector3.zero).AddComponent<BoxCollider>().size = box.size;
			VehicleCollisionHandler collisions = root.AddComponent<VehicleCollisionHandler>();
			typeof(VehicleCollisionHandler).GetField("_collisionHandlingEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(collisions, true);

			VehicleEngine engine = root.AddComponent<VehicleEngine>();
			engine._model = Child(root, "model", Vector3.zero).transform;
			List<VehicleEngine.Wheel> wheels = new List<VehicleEngine.Wheel>();
			foreach (Vector3 at in new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) })
			{
				VehicleEngine.Wheel wheel = (VehicleEngine.Wheel)Activator.CreateInstance(typeof(VehicleEngine.Wheel), true);
				wheel._collider = Child(root, "wheel", at).AddComponent<WheelCollider>();
				wheel._driveWheel = at.z < 0.0f;
				wheel._steerWheel = at.z > 0.0f;
				wheels.Add(wheel);
			}
			engine._aWheels = wheels.ToArray();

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

		// the HUD's boost button, which the player presses to pull the cord and to boost (the button's object sits out of the
		// frames: the controller reads only its active flag)
		public static BoostController BoostButton()
		{
			GameObject button = new GameObject("Boost");
			button.SetActive(false);
			GUIEd_Object edObject = button.AddComponent<GUIEd_Object>();
			edObject._object = new GUIObject(null, new CreationParameters { param = edObject });
			BoostController boost = new GameObject("Hud").AddComponent<BoostController>();
			boost.button = edObject;
			return boost;
		}

		private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject child = new GameObject(name);
			child.layer = parent.layer;
			child.transform.parent = parent.transform;
			child.transform.localPosition = localPosition;
			return child;
		}
	}
}
