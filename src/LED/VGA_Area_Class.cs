/*
 * A plain data holder for one VGA area: its index, solid and gradient brushes, pattern, speed,
 * brightness and a selection flag.
 */
using System.Windows.Media;

namespace MB.CPNT.Internal.LED
{
    public class VGA_Area_Class
    {
        public int Area_Index { get; set; }
        public SolidColorBrush BG_Solid { get; set; }
        public LinearGradientBrush BG_Liner { get; set; }
        public int Patterm { get; set; }
        public int Speed { get; set; }
        public int Brightness { get; set; }
        public bool Selected { get; set; }

        public VGA_Area_Class()
        {
            Selected = false;
        }

        /// <summary>
        /// Copies each argument straight into the matching property; like the parameterless
        /// constructor, it starts the area unselected.
        /// </summary>
        public VGA_Area_Class(int mArea_Index, SolidColorBrush mBG_Solid, LinearGradientBrush mBG_Liner, int mPatterm, int mSpeed, int mBrightness)
        {
            Area_Index = mArea_Index;
            BG_Solid = mBG_Solid;
            BG_Liner = mBG_Liner;
            Patterm = mPatterm;
            Speed = mSpeed;
            Brightness = mBrightness;
            Selected = false;
        }
    }
}
