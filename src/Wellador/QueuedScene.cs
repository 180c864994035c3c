namespace Wellador
{
    /// <summary>
    /// The arguments of a SceneManager.QueueScene call, kept until the scene on top closes.
    /// </summary>
    public class QueuedScene
    {
        public string sceneName;
        public SceneParameters parameters;
        public BundleLoadingParameters bundleLoadingParams;
        public LoadSceneType loadSceneType;
    }
}
