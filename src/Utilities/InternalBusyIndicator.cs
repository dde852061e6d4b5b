using System.Windows;
using System.Windows.Controls;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// A borderless window with a running progress bar, shown while a scan or erase is busy.
    /// </summary>
    class InternalBusyIndicator : Window
    {
        public InternalBusyIndicator()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new ProgressBar { IsIndeterminate = true, Width = 240, Height = 16, Margin = new Thickness(16) };
        }
    }
}
