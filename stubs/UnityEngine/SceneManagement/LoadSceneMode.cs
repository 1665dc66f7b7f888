// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (engine): replace the loaded scene or add to it.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}
}
