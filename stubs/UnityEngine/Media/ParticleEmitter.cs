// Stand-in for UnityEngine.ParticleEmitter (Unity engine, legacy particles): keeps its settings; no particle is made.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		#region -variables
		public Vector3 localVelocity;
		#endregion
	}
}
