// Stand-in for Unity's post-processing stack v1 (namespace UnityEngine.PostProcessing), beside the stack's MaterialFactory
// that src/UnityEngine/PostProcessing keeps; only what the game calls. The camera component holds its profile; the
// effects are not drawn here.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}

	public class PostProcessingProfile : ScriptableObject { }

	public static class GraphicsUtils
	{
		public static void Destroy(Object obj) { Object.Destroy(obj); }
	}
}
