using System;
using Shared;

namespace NUCoreCommunication
{
    public partial class NUCoreCommClass
    {
        private void Handle(GUIMessage msg)
        {
        }
    }
}
