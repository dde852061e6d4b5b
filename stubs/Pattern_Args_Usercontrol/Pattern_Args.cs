// Stand-in for the maker's pattern argument control (not to be had): a slider for a brightness or
// speed level that raises ValueChanged when it moves.
using System.Windows;
using System.Windows.Controls;

namespace Pattern_Args_Usercontrol
{
    public class Pattern_Args : UserControl
    {
        private readonly Slider slider = new Slider { Minimum = 0, Maximum = 10, IsSnapToTickEnabled = true, TickFrequency = 1 };

        public Pattern_Args()
        {
            Content = slider;
            slider.ValueChanged += (s, e) => ValueChanged?.Invoke(this, e);
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return slider.Value; }
            set { slider.Value = value; }
        }

        public double Maximum
        {
            get { return slider.Maximum; }
            set { slider.Maximum = value; }
        }

        public string LocaleName { get; set; }
    }
}
