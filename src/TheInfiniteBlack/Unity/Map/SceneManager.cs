/*
 * Scene singleton that loads the scene named by loginSceneName through Unity's scene loader.
 */
using TheInfiniteBlack.Unity.UI;

namespace TheInfiniteBlack.Unity.Map
{
    public class SceneManager : PreInstantiatedSingleton<SceneManager>
    {
        public string loginSceneName = "login";

        public void GotoLoginScene()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(loginSceneName);
        }
    }
}
