// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (engine): replace the loaded scene.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
	}
}
