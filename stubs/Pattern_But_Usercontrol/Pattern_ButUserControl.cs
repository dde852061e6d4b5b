// Stand-in for the maker's pattern button control (not to be had): one button per pattern; a click
// raises OnRGBPatternChange with the pattern's type.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pattern_But_Usercontrol
{
    public class Pattern_Info
    {
        public int PatternType { get; set; }
        public string PatternName { get; set; }
    }

    public class PatternEvent : EventArgs
    {
        public int Pattern_Type { get; set; }
    }

    public delegate void PatternChangeEventHandler(object sender, PatternEvent e);

    public class Pattern_ButUserControl : UserControl
    {
        private readonly WrapPanel buttons = new WrapPanel();
        private ObservableCollection<Pattern_Info> patterns = new ObservableCollection<Pattern_Info>();

        public Pattern_ButUserControl()
        {
            Content = buttons;
        }

        public event PatternChangeEventHandler OnRGBPatternChange;

        public ObservableCollection<Pattern_Info> Pattern_List_Property
        {
            get { return patterns; }
            set
            {
                patterns = value ?? new ObservableCollection<Pattern_Info>();
                buttons.Children.Clear();
                foreach (Pattern_Info pattern in patterns)
                {
                    ToggleButton button = new ToggleButton { Content = pattern.PatternName, Tag = pattern.PatternType };
                    button.Click += (s, e) =>
                    {
                        Set_But_Selected((int)button.Tag);
                        OnRGBPatternChange?.Invoke(this, new PatternEvent { Pattern_Type = (int)button.Tag });
                    };
                    buttons.Children.Add(button);
                }
            }
        }

        /// <summary>Marks the pattern's button as the selected one, without raising the event.</summary>
        public void Set_But_Selected(int patternType)
        {
            foreach (ToggleButton button in buttons.Children)
                button.IsChecked = (int)button.Tag == patternType;
        }

        public void Set_Lang(string cultureName)
        {
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(string.IsNullOrEmpty(cultureName) ? "en-US" : cultureName);
        }
    }
}
