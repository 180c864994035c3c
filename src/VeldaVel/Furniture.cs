/*
 * Furniture record parsed from an underscore-separated store id: its second segment becomes the
 * theme and its third becomes the name.
 */
using System;

namespace VeldaVel
{
    [Serializable]
    public class Furniture
    {
        public string id;
        public string name;
        public string theme;

        public Furniture(string id)
        {
            string[] splitProps = id.Split('_');
            this.id = id;
            theme = splitProps[1];
            name = splitProps[2];
        }
    }
}
