/*
 * A modal message window built in code: a header that also sets the window title, a scrollable
 * flow document filled by AddText, and yes and no buttons that set DialogResult to true and false.
 * DisplayButton sets the default captions and whether the second button shows. YesContent and
 * NoContent replace a caption, so they must be set after DisplayButton, which would overwrite
 * them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// The library's own message dialog: a header, rich text paragraphs and one or two buttons.
    /// ShowDialog returns true for Yes/OK and false for No/Cancel.
    /// </summary>
    class InternalMessageBox : Window
    {
        private readonly TextBlock m_header = new TextBlock { FontSize = 20, Margin = new Thickness(0, 0, 0, 8) };
        private readonly FlowDocument m_document = new FlowDocument();
        /// <summary>
        /// IsDefault lets Enter press the yes button; IsCancel lets Escape press the no button.
        /// </summary>
        private readonly Button m_yesButton = new Button { MinWidth = 80, Margin = new Thickness(4), IsDefault = true };
        private readonly Button m_noButton = new Button { MinWidth = 80, Margin = new Thickness(4), IsCancel = true };

        public InternalMessageBox()
        {
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel root = new DockPanel { Margin = new Thickness(12) };

            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            buttons.Children.Add(m_yesButton);
            buttons.Children.Add(m_noButton);
            DockPanel.SetDock(m_header, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(m_header);
            root.Children.Add(buttons);
            // The text area scrolls once it grows past 480 units in height.
            root.Children.Add(new FlowDocumentScrollViewer { Document = m_document, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 480, MinWidth = 360 });
            Content = root;

            // Setting DialogResult closes the dialog; closing it any other way makes ShowDialog
            // return false.
            m_yesButton.Click += (sender, e) => DialogResult = true;
            m_noButton.Click += (sender, e) => DialogResult = false;
            // The window starts with the one-button OK layout.
            DisplayButton = MessageBoxButton.OK;
        }

        public string Header
        {
            get { return m_header.Text; }
            set { m_header.Text = value; Title = value; }
        }

        public MessageBoxImage DisplayIcon { get; set; }

        /// <summary>
        /// Sets both buttons' captions to the standard ones of the layout; a one-button layout hides
        /// the second button.
        /// </summary>
        public MessageBoxButton DisplayButton
        {
            get { return m_displayButton; }
            set
            {
                m_displayButton = value;
                // YesNoCancel is treated like YesNo, since only two buttons exist. OKCancel gives
                // OK and Cancel, and only the OK layout hides the second button.
                bool isYesNo = value == MessageBoxButton.YesNo || value == MessageBoxButton.YesNoCancel;
                m_yesButton.Content = isYesNo ? "Yes" : "OK";
                m_noButton.Content = isYesNo ? "No" : "Cancel";
                m_noButton.Visibility = value == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        private MessageBoxButton m_displayButton;

        public object YesContent
        {
            get { return m_yesButton.Content; }
            set { m_yesButton.Content = value; }
        }

        public object NoContent
        {
            get { return m_noButton.Content; }
            set { m_noButton.Content = value; }
        }

        public void AddText(List<Paragraph> paragraphs)
        {
            // Paragraphs are added after any already there; nothing here clears the document.
            m_document.Blocks.AddRange(paragraphs);
        }
    }
}
