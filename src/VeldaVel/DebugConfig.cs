using UnityEngine;

namespace VeldaVel
{
    /// <summary>
    /// Debug settings set in the inspector on the Game object. dayOffset shifts the date the game
    /// reads by that many days; speedUpTime makes chefs travel 120 times faster.
    /// </summary>
    public class DebugConfig : MonoBehaviour
    {
        public int dayOffset;
        public bool speedUpTime;
    }
}
