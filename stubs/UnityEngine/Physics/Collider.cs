// Stand-in for the Unity engine's colliders: world bounds for trigger overlaps; there is no contact solver.
namespace UnityEngine
{
	/// <summary>
	/// Colliders here are only boxes for RaycastAll: box and sphere colliders give the world box
	/// around their corners, while mesh and wheel colliders give a single point, not Unity's real
	/// shapes.
	/// </summary>
	public class Collider : Component
	{
		#region -variables
		private bool _enabled = true;
		public bool isTrigger;
		#endregion

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.rigidbody;
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		// the world-space box that holds the collider: min and max corners
		internal virtual void GetWorldBounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
		}

		internal static void BoxBounds(Transform t, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; ++i)
			{
				Vector3 corner = center + new Vector3(((i & 1) == 0 ? -0.5f : 0.5f) * size.x, ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
				Vector3 w = t.TransformPoint(corner);
				min = Vector3.Min(min, w);
				max = Vector3.Max(max, w);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1.0f, 1.0f, 1.0f);

		internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
		{
			BoxBounds(transform, center, size, out min, out max);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
		{
			BoxBounds(transform, center, new Vector3(2.0f * radius, 2.0f * radius, 2.0f * radius), out min, out max);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public WheelFrictionCurve forwardFriction;
		public WheelFrictionCurve sidewaysFriction;

		// wheels always stand on the ground: there is no terrain to leave
		public bool isGrounded
		{
			get { return true; }
		}

		/// <summary>
		/// Always returns true, with a point one radius below the wheel and the wheel itself as
		/// collider; Unity returns false off the ground.
		/// </summary>
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			hit.point = transform.position - transform.up * radius;
			hit.normal = transform.up;
			hit.collider = this;
			return true;
		}
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip;
		public float extremumValue;
		public float asymptoteSlip;
		public float asymptoteValue;
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}
}
