// Unity stand-in: ScriptableObject, the base of data assets (fonts, skeleton data).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
