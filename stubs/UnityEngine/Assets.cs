// Unity stand-in: the asset types the game loads. Missing art is a blank placeholder: a zero-byte
// file gives a Sprite, AudioClip or other asset that carries only its name.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; } = "";
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }
}
