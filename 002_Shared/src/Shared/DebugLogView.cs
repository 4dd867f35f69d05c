using System;
using System.Windows.Controls;

namespace Shared
{
    // the debug log viewer that LogManager fills: one line per message
    public class DebugLogView : UserControl
    {
        private readonly TextBox text = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public DebugLogView()
        {
            Content = text;
        }

        public void UpdateUI(string str, bool bNewLine)
        {
            text.AppendText(bNewLine ? str + Environment.NewLine : str);
            text.ScrollToEnd();
        }
    }
}
