// Unity stand-in: MonoBehaviour, the base of the game's scripts. The frame loop (Engine) calls
// their Awake, Start, Update, LateUpdate and OnDestroy as Unity does.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
    }
}
