// Stand-in for UnityEngine.Rigidbody (Unity engine): keeps its velocities; the host moves it by its velocity each fixed step (no gravity, no contacts).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		#region -variables
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1.0f;
		public float drag;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		private bool _sleeping;
		#endregion

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// The velocity changes at once here, even on a kinematic body; Unity applies forces in
			// its next physics step and ignores them on kinematic bodies.
			switch (mode)
			{
			case ForceMode.Force:
				velocity += force * (Time.fixedDeltaTime / mass);
				break;
			case ForceMode.Acceleration:
				velocity += force * Time.fixedDeltaTime;
				break;
			case ForceMode.Impulse:
				velocity += force * (1.0f / mass);
				break;
			case ForceMode.VelocityChange:
				velocity += force;
				break;
			}
			_sleeping = false;
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			// Measured from transform.position, whereas Unity measures from the body's world
			// centre of mass.
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
		}

		public void WakeUp()
		{
			_sleeping = false;
		}

		public void Sleep()
		{
			_sleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		// one fixed step: drag, then the move by the velocity, as the constraints allow
		internal void Step(float dt)
		{
			if (isKinematic || _sleeping)
			{
				return;
			}
			velocity *= Mathf.Clamp01(1.0f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0.0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0.0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0.0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0.0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0.0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0.0f;
			transform.position += velocity * dt;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0.0f)
			{
				transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
			}
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}
}
