// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): at the end of the frame every
// object not kept by DontDestroyOnLoad is destroyed and the builder that the start registered for
// the scene's name builds it.
using UnityStub;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
