// TextMesh Pro stand-in: a font asset, a blank placeholder loaded by name.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
