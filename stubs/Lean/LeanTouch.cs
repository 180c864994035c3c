// Lean Touch replacement: the dampening factor, 1 - e^(-dampening * deltaTime), the share of the
// remaining movement applied in one frame (a negative dampening applies it all at once).
using System;

namespace Lean.Touch
{
    public static class LeanTouch
    {
        public static float GetDampenFactor(float dampening, float deltaTime)
        {
            if (dampening < 0f) {
                return 1f;
            }
            return 1f - (float)Math.Exp(-dampening * deltaTime);
        }
    }
}
