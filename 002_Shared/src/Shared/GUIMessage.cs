using System;

namespace Shared
{
    // a message between the program and its communication core: what it is, by its type
    public class GUIMessage
    {
        public GUIEventTypeEnum type;

        /// <summary>
        /// Leaves type at its default value for callers that set it afterwards.
        /// </summary>
        public GUIMessage()
        {
        }

        public GUIMessage(GUIEventTypeEnum _type)
        {
            type = _type;
        }
    }
}
