// Unity stand-in: Behaviour, a component that can be enabled or disabled; a disabled behaviour
// gets no Start or Update.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
