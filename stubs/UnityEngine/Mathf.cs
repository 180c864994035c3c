// Unity stand-in: Mathf, the float helpers the game and the stand-in use.
namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }
    }
}
