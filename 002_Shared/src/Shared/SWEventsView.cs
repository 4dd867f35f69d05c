using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Shared
{
    // the list of software and device events that LogManager fills, each in the colour of its kind
    public class SWEventsView : UserControl
    {
        private readonly ListBox list = new ListBox();

        public SWEventsView()
        {
            Content = list;
        }

        public void ClearEvents()
        {
            list.Items.Clear();
        }

        /// <summary>
        /// color must be text that BrushConverter accepts, such as a colour name or #RRGGBB, or
        /// ConvertFromString throws. Call this on the control's UI thread.
        /// </summary>
        public void NewEvent(DateTime time, string text, string color)
        {
            list.Items.Add(new ListBoxItem
            {
                Content = time.ToString("dd/MM/yyyy HH:mm:ss") + "  " + text,
                Foreground = (Brush)new BrushConverter().ConvertFromString(color)
            });
        }
    }
}
