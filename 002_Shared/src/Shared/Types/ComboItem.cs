using System;

namespace Shared
{
    // an entry of a combo box: the text shown and its value
    public class ComboItem
    {
        public string label = string.Empty;
        public int tag;
    }
}
