/*
 * Holds a colour as one 24-bit number 0xRRGGBB and converts it to and from WPF Color and
 * SolidColorBrush.
 */
using System.Windows.Media;

namespace QuavaLor
{
    // A colour packed as 0xRRGGBB, with its WPF forms for the pages
    public class RGB
    {
        public uint value;

        public RGB(int r, int g, int b)
        {
            // Each channel is cut to its low 8 bits before shifting, e.g. r = 300 stores 44.
            value = ((uint)(r & 0xff) << 16) | ((uint)(g & 0xff) << 8) | (uint)(b & 0xff);
        }

        public RGB(uint _value)
        {
            value = _value & 0xffffff;
        }

        public RGB(Color color) : this(color.R, color.G, color.B)
        {
        }

        public RGB(SolidColorBrush brush) : this(brush.Color)
        {
        }

        public Color clr
        {
            get { return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value); }
        }

        public Brush brush
        {
            get { return new SolidColorBrush(clr); }
        }
    }
}
