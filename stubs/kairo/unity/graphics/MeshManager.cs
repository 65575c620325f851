// Stand-in for the kairo framework's MeshManager (depth sorting of drawn meshes): nothing to sort.
namespace kairo.unity.graphics
{
	public class MeshManager
	{
		public void SetDepth(int depth, bool absolute) { }
		public void SetDepthLayer(int layer) { }
	}
}
