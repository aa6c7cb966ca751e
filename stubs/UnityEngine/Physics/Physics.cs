// Stand-in for UnityEngine.Physics and its hit types (Unity engine): Raycast hits nothing, RaycastAll hits the world bounds
// of the colliders on its layers, and no collision has contacts.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// RaycastAll clips the ray against each enabled collider's world box axis by axis, so hit
	/// points and normals lie on boxes, not on Unity's real shapes.
	/// </summary>
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0.0f, -9.81f, 0.0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		// each collider on the mask's layers whose world bounds the ray enters within the distance (not those it starts in)
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { dir.x, dir.y, dir.z };
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)found;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Vector3 min, max;
				c.GetWorldBounds(out min, out max);
				float[] lo = { min.x, min.y, min.z };
				float[] hi = { max.x, max.y, max.z };
				float enter = 0.0f;
				float exit = distance;
				int axis = -1;
				for (int i = 0; i < 3 && enter <= exit; ++i)
				{
					if (d[i] == 0.0f)
					{
						exit = o[i] < lo[i] || o[i] > hi[i] ? -1.0f : exit;
						continue;
					}
					float t1 = ((d[i] > 0.0f ? lo[i] : hi[i]) - o[i]) / d[i];
					float t2 = ((d[i] > 0.0f ? hi[i] : lo[i]) - o[i]) / d[i];
					if (t1 > enter)
					{
						enter = t1;
						axis = i;
					}
					exit = Mathf.Min(exit, t2);
				}
				if (axis < 0 || enter > exit)
				{
					continue;
				}
				float[] n = new float[3];
				n[axis] = d[axis] > 0.0f ? -1.0f : 1.0f;
				hits.Add(new RaycastHit { point = origin + dir * enter, normal = new Vector3(n[0], n[1], n[2]), distance = enter, collider = c });
			}
			return hits.ToArray();
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Vector3 barycentricCoordinate;
		public int triangleIndex;
		public float distance;
		public Collider collider;

		/// <summary>
		/// Always the collider's own transform; Unity gives the attached rigidbody's transform when
		/// there is one.
		/// </summary>
		public Transform transform
		{
			get { return collider == null ? null : collider.transform; }
		}
	}

	public class Collision
	{
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider;

		public GameObject gameObject
		{
			get { return collider == null ? null : collider.gameObject; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}
}
