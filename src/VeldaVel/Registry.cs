/*
 * Shared colour constants, written as hex strings of red, green, blue and alpha pairs.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    public class Registry : MonoBehaviour
    {
        public const string COLOR_GREEN = "#008912FF";
        public const string COLOR_RED = "#FF0000FF";
        public const string COLOR_PURPLE = "#832389FF";
        public const string COLOR_BLUE = "#0E7EECFF";
    }
}
