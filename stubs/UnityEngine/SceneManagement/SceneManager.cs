// Unity stand-in: UnityEngine.SceneManagement. No scene files exist: a scene is built at the next
// frame as a root GameObject named after it carrying the MonoBehaviour class of that name, with
// blank placeholders for its serialized fields (see Engine and Placeholders).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueLoad(sceneName, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.Unload(sceneName);
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null) {
                foreach (UnityEngine.Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList()) {
                    Engine.Guard(() => handler(scene, mode));
                }
            }
        }
    }
}
