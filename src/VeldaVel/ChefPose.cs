namespace VeldaVel
{
    /// <summary>
    /// Poses a chef can strike on a postcard. The lower-cased name is the pose part of a pose
    /// sprite id.
    /// </summary>
    public enum ChefPose
    {
        NEUTRAL
    }
}
