using System;
using System.Windows.Media;

namespace Shared
{
    // the two colours a pin is drawn with in one state, and its default ones
    public class PinColorInfo
    {
        public PinObjStatus ID;
        public string label;
        public Color Color1;
        public Color Color2;
        private readonly Color default1;
        private readonly Color default2;

        public PinColorInfo(PinObjStatus id, string name, Color color1, Color color2)
        {
            ID = id;
            label = name;
            Color1 = default1 = color1;
            Color2 = default2 = color2;
        }

        public void RestoreDefault()
        {
            Color1 = default1;
            Color2 = default2;
        }
    }
}
