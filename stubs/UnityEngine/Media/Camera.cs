// Stand-in for UnityEngine.Camera (Unity engine): keeps its field of view and does the projection maths; renders nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		#region -variables
		private const string _cMainCameraTag = "MainCamera";
		public float fieldOfView = 60.0f;
		#endregion

		#region Properties
		// the first enabled camera tagged "MainCamera", as Unity finds it
		public static Camera main
		{
			get
			{
				foreach (Object found in FindObjectsOfType(typeof(Camera)))
				{
					Camera cam = found as Camera;
					if (cam != null && cam.enabled && cam.gameObject.tag == _cMainCameraTag)
					{
						return cam;
					}
				}
				return null;
			}
		}
		#endregion

		#region -projection
		// screen pixels (origin bottom left) and a depth in world units in front of the camera -> world space;
		// a perspective camera that covers the whole screen
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float width = Math.Max(1, Screen.width);
			float height = Math.Max(1, Screen.height);
			float halfHeight = position.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float halfWidth = halfHeight * (width / height);
			Vector3 local = new Vector3(
				(position.x / width * 2.0f - 1.0f) * halfWidth,
				(position.y / height * 2.0f - 1.0f) * halfHeight,
				position.z);
			return transform.position + transform.rotation * local;
		}
		#endregion
	}
}
