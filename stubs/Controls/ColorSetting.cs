// Stand-in for the outside colour picker control (not vendor code): red, green and blue sliders
// with a swatch; a change by the user raises OnColorChange with the colour as 0xRRGGBB.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Color_Setting_Usercontrol
{
    public class ColorEvent : EventArgs
    {
        public uint Color_Value { get; set; }
    }

    public class UserControl1 : UserControl
    {
        private readonly Slider[] sliders = new Slider[3];
        private readonly Rectangle swatch = new Rectangle { Height = 24, Stroke = Brushes.Gray };
        private bool setting;

        public event EventHandler<ColorEvent> OnColorChange;

        public UserControl1()
        {
            var stack = new StackPanel();
            stack.Children.Add(swatch);
            for (int i = 0; i < 3; i++)
            {
                sliders[i] = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1 };
                sliders[i].ValueChanged += Slider_ValueChanged;
                stack.Children.Add(sliders[i]);
            }
            Content = stack;
            SetColor(Colors.Black);
        }

        /// <summary>Shows the colour; raises no event.</summary>
        public void SetColor(Color color)
        {
            setting = true;
            sliders[0].Value = color.R;
            sliders[1].Value = color.G;
            sliders[2].Value = color.B;
            setting = false;
            swatch.Fill = new SolidColorBrush(color);
        }

        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (setting) return;
            byte r = (byte)sliders[0].Value, g = (byte)sliders[1].Value, b = (byte)sliders[2].Value;
            swatch.Fill = new SolidColorBrush(Color.FromRgb(r, g, b));
            OnColorChange?.Invoke(this, new ColorEvent { Color_Value = (uint)(r << 16 | g << 8 | b) });
        }
    }
}
