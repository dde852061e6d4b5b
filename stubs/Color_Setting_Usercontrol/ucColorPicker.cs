// Stand-in for the maker's colour picker (not to be had): red, green and blue sliders; moving one
// raises OnColorChange with the colour as 0xRRGGBB.
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Color_Setting_Usercontrol
{
    public class ColorEvent : EventArgs
    {
        public uint Color_Value { get; set; }
    }

    public delegate void ColorChangeEventHandler(object sender, ColorEvent e);

    public class ucColorPicker : UserControl
    {
        private readonly Slider[] channels = new Slider[3];
        private bool setting;

        public ucColorPicker()
        {
            StackPanel panel = new StackPanel();
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1 };
                channels[i].ValueChanged += (s, e) =>
                {
                    if (!setting)
                        OnColorChange?.Invoke(this, new ColorEvent { Color_Value = (uint)channels[0].Value << 16 | (uint)channels[1].Value << 8 | (uint)channels[2].Value });
                };
                panel.Children.Add(channels[i]);
            }
            Content = panel;
        }

        public event ColorChangeEventHandler OnColorChange;

        /// <summary>Shows the colour without raising OnColorChange.</summary>
        public void SetColor(Color color)
        {
            setting = true;
            channels[0].Value = color.R;
            channels[1].Value = color.G;
            channels[2].Value = color.B;
            setting = false;
        }

        /// <summary>Shows a 0xRRGGBB colour without raising OnColorChange.</summary>
        public void SetColor(uint color)
        {
            SetColor(Color.FromRgb((byte)(color >> 16), (byte)(color >> 8), (byte)color));
        }
    }
}
