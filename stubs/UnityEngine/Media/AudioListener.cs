// Stand-in for UnityEngine.AudioListener (Unity engine): the scene's ears; only its enabled state is kept, nothing is heard.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
