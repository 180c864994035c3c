namespace Wellador
{
    /// <summary>
    /// How SceneManager loads a scene. LOAD replaces every loaded scene (Unity's Single); PUSH
    /// adds the scene on top of the current ones (Unity's Additive).
    /// </summary>
    public enum LoadSceneType
    {
        LOAD,
        PUSH
    }
}
