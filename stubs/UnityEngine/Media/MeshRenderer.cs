// Stand-in for UnityEngine.MeshRenderer (Unity engine): a Renderer that keeps its state and draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
