/*
 * A profile picker for a lighting panel, built in code: a combo box bound to Configurations, a
 * name box, and add, edit, remove, import and export buttons. Each button builds its proposed
 * change and raises a bubbling routed event that carries it. For add, edit and remove,
 * Configurations and the selection change only if some handler set Handled. Import and export only
 * pass on the path chosen in the file dialog and leave the list as it is. The inner combo box's
 * selection change is stopped and raised again as this control's own SelectionChanged, after the
 * name box shows the new entry's description.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gigabyte.IC.Profile;
using Microsoft.Win32;

namespace MB.CPNT.Internal.LED
{
    /// <summary>
    /// Raised before an add: SourceItem is the selected entry, and DestinationItem is its copy with
    /// the new key, name and creation time, not yet in the list.
    /// </summary>
    public class ProfileAddButtonClickRoutedEventArgs : RoutedEventArgs
    {
        public ProfileAddButtonClickRoutedEventArgs(RoutedEvent e, object source) : base(e, source) { }
        public ICFileInfoIndex SourceItem { get; set; }
        public ICFileInfoIndex DestinationItem { get; set; }
    }

    /// <summary>
    /// Raised before a rename: NewItem is a copy of the selected entry that already carries the new
    /// description, while the selected entry still has the old one.
    /// </summary>
    public class ProfileEditButtonClickRoutedEventArgs : RoutedEventArgs
    {
        public ProfileEditButtonClickRoutedEventArgs(RoutedEvent e, object source) : base(e, source) { }
        public ICFileInfoIndex NewItem { get; set; }
    }

    public class ProfileRemoveButtonClickRoutedEventArgs : RoutedEventArgs
    {
        public ProfileRemoveButtonClickRoutedEventArgs(RoutedEvent e, object source) : base(e, source) { }
        /// <summary>The entry that stays current once the removed ones are gone.</summary>
        public ICFileInfoIndex CurrentItem { get; set; }
        /// <summary>Empty when the first entry is selected: it cannot be removed.</summary>
        public IList<ICFileInfoIndex> RemovedItems { get; set; } = new List<ICFileInfoIndex>();
    }

    /// <summary>
    /// Carries the path picked in the open dialog; the control never changes its list on import, so
    /// reading the file is left to the handler.
    /// </summary>
    public class ProfileImportButtonClickRoutedEventArgs : RoutedEventArgs
    {
        public ProfileImportButtonClickRoutedEventArgs(RoutedEvent e, object source) : base(e, source) { }
        public string NewFilePath { get; set; }
    }

    /// <summary>
    /// Carries the path picked in the save dialog; any writing of the file is done by whichever
    /// handler takes the event.
    /// </summary>
    public class ProfileExportButtonClickRoutedEventArgs : RoutedEventArgs
    {
        public ProfileExportButtonClickRoutedEventArgs(RoutedEvent e, object source) : base(e, source) { }
        public string NewFilePath { get; set; }
    }

    /// <summary>
    /// The profile list of a lighting panel: a combo box of profile entries (Configurations), a
    /// name box, and the add, edit, remove, import and export buttons. Each button raises its
    /// routed event; the panel applies it to the profile store and marks the event handled, and
    /// only then is the list itself changed.
    /// </summary>
    public class ProfileComboBox : UserControl
    {
        /// <summary>
        /// This control's own selection event, separate from the inner combo box's event; the
        /// constructor explains why the inner one is stopped.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = Register<SelectionChangedEventHandler>("SelectionChanged");
        public static readonly RoutedEvent AddButtonClickEvent = Register<EventHandler<ProfileAddButtonClickRoutedEventArgs>>("AddButtonClick");
        public static readonly RoutedEvent EditButtonClickEvent = Register<EventHandler<ProfileEditButtonClickRoutedEventArgs>>("EditButtonClick");
        public static readonly RoutedEvent RemoveButtonClickEvent = Register<EventHandler<ProfileRemoveButtonClickRoutedEventArgs>>("RemoveButtonClick");
        public static readonly RoutedEvent ImportButtonClickEvent = Register<EventHandler<ProfileImportButtonClickRoutedEventArgs>>("ImportButtonClick");
        public static readonly RoutedEvent ExportButtonClickEvent = Register<EventHandler<ProfileExportButtonClickRoutedEventArgs>>("ExportButtonClick");

        /// <summary>
        /// Both file dialogs list only .xml files.
        /// </summary>
        private const string FileFilter = "Profile (*.xml)|*.xml";
        private readonly ComboBox m_comboBox = new ComboBox();
        private readonly TextBox m_nameBox = new TextBox();
        private readonly Button m_addButton = new Button { Content = "+" };

        public ProfileComboBox()
        {
            Configurations = new ObservableCollection<ICFileInfoIndex>();
            m_comboBox.ItemsSource = Configurations;
            // Marking the inner event handled keeps the combo box's selection change from bubbling
            // past this control. Ancestors then hear only the event raised again below, with the
            // same removed and added items.
            m_comboBox.SelectionChanged += (s, e) =>
            {
                e.Handled = true;
                // The name box follows the selection and is emptied when nothing is selected;
                // OnAdd and OnEdit later read it.
                m_nameBox.Text = (m_comboBox.SelectedItem as ICFileInfoIndex)?.Description ?? string.Empty;
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
            };
            m_addButton.Click += (s, e) => OnAdd();
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_comboBox);
            panel.Children.Add(m_nameBox);
            panel.Children.Add(m_addButton);
            panel.Children.Add(NewButton("Edit", OnEdit));
            panel.Children.Add(NewButton("-", OnRemove));
            panel.Children.Add(NewButton("Import", OnImport));
            panel.Children.Add(NewButton("Export", OnExport));
            Content = panel;
        }

        public ObservableCollection<ICFileInfoIndex> Configurations { get; }

        /// <summary>
        /// Setting this moves the combo box selection, which runs the constructor's handler: the
        /// name box is refreshed and SelectionChanged is raised.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_comboBox.SelectedIndex; }
            set { m_comboBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Only the add button can be disabled from outside; the other buttons stay enabled.
        /// </summary>
        public bool IsEnabledAddButton
        {
            get { return m_addButton.IsEnabled; }
            set { m_addButton.IsEnabled = value; }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event EventHandler<ProfileAddButtonClickRoutedEventArgs> AddButtonClick
        {
            add { AddHandler(AddButtonClickEvent, value); }
            remove { RemoveHandler(AddButtonClickEvent, value); }
        }

        public event EventHandler<ProfileEditButtonClickRoutedEventArgs> EditButtonClick
        {
            add { AddHandler(EditButtonClickEvent, value); }
            remove { RemoveHandler(EditButtonClickEvent, value); }
        }

        public event EventHandler<ProfileRemoveButtonClickRoutedEventArgs> RemoveButtonClick
        {
            add { AddHandler(RemoveButtonClickEvent, value); }
            remove { RemoveHandler(RemoveButtonClickEvent, value); }
        }

        public event EventHandler<ProfileImportButtonClickRoutedEventArgs> ImportButtonClick
        {
            add { AddHandler(ImportButtonClickEvent, value); }
            remove { RemoveHandler(ImportButtonClickEvent, value); }
        }

        public event EventHandler<ProfileExportButtonClickRoutedEventArgs> ExportButtonClick
        {
            add { AddHandler(ExportButtonClickEvent, value); }
            remove { RemoveHandler(ExportButtonClickEvent, value); }
        }

        /// <summary>
        /// The bubbling strategy lets a panel that holds this control catch these events with
        /// AddHandler on itself; THandler only fixes the delegate type each event accepts.
        /// </summary>
        private static RoutedEvent Register<THandler>(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(THandler), typeof(ProfileComboBox));
        }

        private static Button NewButton(string text, Action action)
        {
            Button button = new Button { Content = text };
            button.Click += (s, e) => action();
            return button;
        }

        /// <summary>
        /// Null when nothing is selected or the item is not an ICFileInfoIndex; add, edit and
        /// remove then do nothing.
        /// </summary>
        private ICFileInfoIndex Selected
        {
            get { return m_comboBox.SelectedItem as ICFileInfoIndex; }
        }

        /// <summary>Copies the selected profile into a new entry with the next free key.</summary>
        private void OnAdd()
        {
            if (Selected == null)
            {
                return;
            }
            ICFileInfoIndex destination = (ICFileInfoIndex)Selected.Clone();
            // The new key is one above the highest existing key, not the first gap: keys 0, 1 and
            // 4 give 5.
            destination.KeyIndex = Configurations.Max(item => item.KeyIndex) + 1;
            // A blank name box, or one still showing the source's description, gives a generated
            // name such as Profile 5; any other text is taken as typed.
            destination.Description = string.IsNullOrWhiteSpace(m_nameBox.Text) || m_nameBox.Text == Selected.Description
                ? string.Format("Profile {0}", destination.KeyIndex) : m_nameBox.Text;
            destination.CreatedTime = DateTime.Now;
            destination.IsSelected = false;
            var args = new ProfileAddButtonClickRoutedEventArgs(AddButtonClickEvent, this) { SourceItem = Selected, DestinationItem = destination };
            // Nothing changes unless a handler sets Handled, and without that the copy is dropped.
            // Selecting the added entry raises SelectionChanged and fills the name box with its
            // description.
            RaiseEvent(args);
            if (args.Handled)
            {
                Configurations.Add(destination);
                m_comboBox.SelectedItem = destination;
            }
        }

        /// <summary>Renames the selected profile to the text of the name box.</summary>
        private void OnEdit()
        {
            // A blank name is refused before any event is raised.
            if (Selected == null || string.IsNullOrWhiteSpace(m_nameBox.Text))
            {
                return;
            }
            ICFileInfoIndex newItem = (ICFileInfoIndex)Selected.Clone();
            newItem.Description = m_nameBox.Text;
            var args = new ProfileEditButtonClickRoutedEventArgs(EditButtonClickEvent, this) { NewItem = newItem };
            RaiseEvent(args);
            // The name is copied onto the selected entry only after a handler accepts it, and the
            // refresh redraws the items so the combo box shows the new text.
            if (args.Handled)
            {
                Selected.Description = newItem.Description;
                m_comboBox.Items.Refresh();
            }
        }

        /// <summary>Removes the selected profile; the first one stays and becomes current.</summary>
        private void OnRemove()
        {
            if (Selected == null || Configurations.Count == 0)
            {
                return;
            }
            // The first entry is always kept and proposed as the entry to select afterwards. With
            // entries A, B and C and C selected, RemovedItems is [C] and CurrentItem is A. With A
            // selected, RemovedItems is empty, but the event is still raised.
            var args = new ProfileRemoveButtonClickRoutedEventArgs(RemoveButtonClickEvent, this) { CurrentItem = Configurations[0] };
            if (SelectedIndex > 0)
            {
                args.RemovedItems.Add(Selected);
            }
            RaiseEvent(args);
            if (args.Handled)
            {
                // The list follows the args rather than the selection, so a handler may change
                // RemovedItems or CurrentItem before it sets Handled.
                foreach (ICFileInfoIndex item in args.RemovedItems)
                {
                    Configurations.Remove(item);
                }
                m_comboBox.SelectedItem = args.CurrentItem;
            }
        }

        private void OnImport()
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = FileFilter };
            // Import and export raise their event only when the dialog is confirmed, and neither
            // looks at Handled.
            if (dialog.ShowDialog() == true)
            {
                RaiseEvent(new ProfileImportButtonClickRoutedEventArgs(ImportButtonClickEvent, this) { NewFilePath = dialog.FileName });
            }
        }

        private void OnExport()
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = FileFilter };
            if (dialog.ShowDialog() == true)
            {
                RaiseEvent(new ProfileExportButtonClickRoutedEventArgs(ExportButtonClickEvent, this) { NewFilePath = dialog.FileName });
            }
        }
    }
}
