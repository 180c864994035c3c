// Unity stand-in: Time. The frame loop runs 30 frames a second of game time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 1f / Engine.FRAMES_PER_SECOND; } }

        public static float realtimeSinceStartup { get { return (float)Engine.frameCount / Engine.FRAMES_PER_SECOND; } }
    }
}
