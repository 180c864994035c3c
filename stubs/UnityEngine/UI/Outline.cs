// Unity stand-in: UnityEngine.UI.Outline, an effect that is only enabled or disabled here.
namespace UnityEngine.UI
{
    public class Outline : MonoBehaviour
    {
    }
}
