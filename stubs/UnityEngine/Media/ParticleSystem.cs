// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its emission settings; no particle is made.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		#region -variables
		public float emissionRate = 10.0f;
		public bool enableEmission = true;
		public float startSpeed = 5.0f;
		#endregion
	}
}
