/*
 * Drives the lighting page's preview of the card's small display and its clickable regions.
 * UpdateLcdView reads the display mode and display flags from the card when no mode is given, then
 * picks a preview image by mode. It also places three overlay shapes and matching buttons from a
 * per-mode rectangle table. The click handlers share the page's selection state, _AreaSelects and
 * _FanSelects: a click dims every colour area, lights the chosen one or the whole fan ring, loads
 * the matching settings entry into the editors and refreshes the pattern buttons. Fan indices are
 * shifted into the colour-area array by an offset that depends on the LED id's low byte, so
 * GetColorArea's order must match those offsets.
 */
using QuavaLor;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ucVga.Views
{
    /// <summary>
    /// Interaction logic for LedPage.xaml
    /// </summary>
    public partial class LedPage : UserControl
    {
        public void UpdateLcdView(int nMode = -1, UInt32 uDisplay = 0)
        {
            // Cards without the small display have nothing to lay out, so the preview is left
            // untouched.
            if (!DeviceControl.HasLcd(Vga_Controler.CurrentId))
                return;

            // A negative mode, the default, means the mode and display flags are read from the
            // card and also cached in DeviceControl.nLcdMode and DeviceControl.uDisplay for the
            // rest of the page.
            if (nMode < 0)
            {
                int nTemp = 0;
                bool bFanInit = false;
                VgaPanel vgapanel = new VgaPanel(Vga_Controler.CurrentId, DeviceControl.LedId(Vga_Controler.CurrentId));
                DeviceControl.nLcdMode = nMode = vgapanel.GetMode(ref bFanInit);
                vgapanel.GetDisplay(ref DeviceControl.uDisplay, ref nTemp);
                uDisplay = DeviceControl.uDisplay;
            }

            // Preview images are indexed by display mode, 0 to 7, and the final bits[nMode] lookup
            // relies on this order. Entries 3 and 5 come from the files LcdPage saves for those
            // modes; the rest come from packed resources.
            BitmapImage[] bits = new BitmapImage[] {
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000001.png", UriKind.Absolute)),
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000005.png", UriKind.Absolute)),
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000006.png", UriKind.Absolute)),
                Common.GetImage(LcdPage.GetSavePath(3)),
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000007.png", UriKind.Absolute)),
                Common.GetImage(LcdPage.GetSavePath(5)),
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/LCD/pet.bmp", UriKind.Absolute)),
                new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/LCD/VGA_Carousel.bmp", UriKind.Absolute)),
            };

            // For each mode with separate regions, this holds three rectangles {left, top, width,
            // height} in canvas units, in date, time, weather order. Entry n sizes both lcdArea[n]
            // and lcdButton[n].
            Dictionary<int, List<double[]>> display = new Dictionary<int, List<double[]>>()
            {
                {0,new List<double[]> {
                     new double[] {619, 788, 122, 127 },//date
                     new double[] {741, 825, 109,  28 },//time
                     new double[] {741, 854, 109,  47 },//weather
                } },
                {1,new List<double[]> {
                     new double[] {636, 830, 214, 44 },//date
                     new double[] {636, 811, 214,  22 },//time
                     new double[] {636, 869, 214,  35 },//weather
                } },
                {2,new List<double[]> {
                     new double[] {619, 788, 250, 81 },//date
                     new double[] {619, 869, 152,  23 },//time
                     new double[] {619, 892, 250,  23 },//weather
                } },
            };

            // Cards whose LED id has low byte 20 use their own layout. For example, in mode 1 the
            // date region sits at 614,820 with size 214 by 44 instead of at 636,830.
            if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
            {
                display = new Dictionary<int, List<double[]>>()
                {
                    {0,new List<double[]> {
                         new double[] {590, 780, 125, 128 },//date
                         new double[] {714, 810, 135,  32 },//time
                         new double[] {714, 844, 135,  48 },//weather
                    } },
                    {1,new List<double[]> {
                         new double[] {614, 820, 214, 44 },//date
                         new double[] {614, 795, 214,  22 },//time
                         new double[] {614, 862, 214,  35 },//weather
                    } },
                    {2,new List<double[]> {
                         new double[] {614, 780, 214, 81 },//date
                         new double[] {614, 860, 214,  22 },//time
                         new double[] {614, 882, 214,  30 },//weather
                    } },
                };
            }


            Shape[] lcdArea = GetLcdArea();
            Button[] lcdButton = GetLcdButton();
            // A nonzero display flag with a tabled mode (0, 1 or 2) shows all three regions at the
            // table's bounds.
            if (uDisplay != 0 && display.ContainsKey(nMode))
            {
                List<double[]> regions = display[nMode];
                for (int n = 0; n < 3; n++)
                {
                    Canvas.SetLeft(lcdArea[n], regions[n][0]);
                    Canvas.SetTop(lcdArea[n], regions[n][1]);
                    lcdArea[n].Width = regions[n][2];
                    lcdArea[n].Height = regions[n][3];

                    Canvas.SetLeft(lcdButton[n], regions[n][0]);
                    Canvas.SetTop(lcdButton[n], regions[n][1]);
                    lcdButton[n].Width = regions[n][2];
                    lcdButton[n].Height = regions[n][3];
                    lcdButton[n].Visibility = Visibility.Visible;
                    lcdArea[n].Visibility = Visibility.Visible;
                }
            }
            else if (uDisplay == 0 || nMode == 4)
            {
                double[] region = new double[] { 636, 793, 214, 118 };//area
                for (int n = 0; n < 3; n++)
                {
                    if (n > 0)
                    {
                        lcdButton[n].Visibility = Visibility.Hidden;
                        lcdArea[n].Visibility = Visibility.Hidden;
                        continue;
                    }
                    Canvas.SetLeft(lcdArea[n], region[0]);
                    Canvas.SetTop(lcdArea[n], region[1]);
                    lcdArea[n].Width = region[2];
                    lcdArea[n].Height = region[3];

                    Canvas.SetLeft(lcdButton[n], region[0]);
                    Canvas.SetTop(lcdButton[n], region[1]);
                    lcdButton[n].Width = region[2];
                    lcdButton[n].Height = region[3];
                }

                // With the flags zero, modes 0 to 2 preview these images instead of the ones
                // loaded above.
                bits[0] = new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000002.png", UriKind.Absolute));
                bits[1] = new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000003.png", UriKind.Absolute));
                bits[2] = new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/VGAlcd/000004.png", UriKind.Absolute));
            }
            else//none
            {
                // Any other mode with flags set gets no clickable regions; they stay where they
                // are but shrink to zero size.
                for (int n = 0; n < 3; n++)
                {
                    lcdArea[n].Width = 0;
                    lcdArea[n].Height = 0;

                    lcdButton[n].Width = 0;
                    lcdButton[n].Height = 0;
                }
            }

            // All four preview controls get the same image, so whichever one the page shows
            // matches the mode.
            N40LcdImg.Source = N307LcdImg.Source = N30LcdImg.Source = N407TAMLcdImg.Source = bits[nMode];
        }

        private void N40AllArea_Click(object sender, MouseButtonEventArgs e)
        {
            // The single selection is cleared before SelectedAllArea, so no individual area stays
            // selected.
            _AreaSelects = null;
            SelectedAllArea();
        }

        private void N40Area_Click(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the same mouse press from reaching handlers further
            // up the tree.
            N40Area_Click(sender, new RoutedEventArgs());
            e.Handled = true;
        }

        private void N40Area_Click(object sender, RoutedEventArgs e)
        {
            // A negative _Style leaves nothing to edit, so the click is ignored.
            if (_Style < 0) return;
            Shape[] colorAreas = GetColorArea();
            int n = 0;
            // Buttons and shapes both carry their area index in Tag, so n is the same whichever
            // one was clicked.
            if (sender is Control)
                n = Convert.ToInt32((sender as Control).Tag);
            else
                n = Convert.ToInt32((sender as Shape).Tag);
            for (var i = 0; i < colorAreas.Length; i++)
                colorAreas[i].Opacity = 0.3;
            colorAreas[n].Opacity = 1.0f;
            // The colour area's own Tag, not the sender's, decides whether pattern buttons are
            // built for the display area or for the fan.
            AREA area = colorAreas[n].Tag?.ToString() == "Lcd" ? AREA.Lcd : AREA.Fan;
            _AreaSelects = new int[] { n };
            // settings is offset by one from the area index, so area 0 edits settings[1], which is
            // the same entry the fan segments use.
            if (n >= 0)
                ViewProfile(settings[n + 1]);
            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), area, false);
        }

        private void N40Fan_Click(object sender, MouseButtonEventArgs e)
        {
            if (_Style < 0) return;
            Shape[] colorAreas = GetColorArea();
            // n is the segment index. It is shifted into the colour-area array by 3 when the low
            // byte is 21, by 6 when it is 20, and by 7 otherwise; for example, segment 2 on a
            // low-byte-20 card lights area 8.
            int n = Convert.ToInt32((sender as Shape).Tag);
            for (var i = 0; i < colorAreas.Length; i++)
                colorAreas[i].Opacity = 0.3;
            if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAE_Series)
                colorAreas[n + 3].Opacity = 1.0f;
            else if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
                colorAreas[n + 6].Opacity = 1.0f;
            else
                colorAreas[n + 7].Opacity = 1.0f;

            // Every fan segment edits settings[1]; the clicked segment's own colour comes from
            // fanClrArray[n].
            _FanSelects = new int[] { n };

            if (n >= 0)
                ViewProfile(settings[1]);
            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), AREA.Fan, false);
            SetColorControlColor(settings[1].fanClrArray[n]);
            var nStyle = settings[1].Style;
            // With styles 1, 2, 4 and 8 only the clicked segment becomes the selection. Any other
            // style selects the whole ring plus its extra areas through SelectAllCirle.
            if (nStyle != 1 && nStyle != 2
                && nStyle != 4 && nStyle != 8) {
                SelectAllCirle(true);
            } else { 
            if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAE_Series)
                _AreaSelects = new int[] { n + 3 };
            else if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
                _AreaSelects = new int[] { n + 6 };
            else
                _AreaSelects = new int[] { n + 7 };
            }

            // The chosen areas are lit again after the loop above dimmed everything.
            for (int i = 0; i < _AreaSelects.Length; i++)
                colorAreas[_AreaSelects[i]].Opacity = 1.0;

            e.Handled = true;
        }

        void SelectAllCirle(bool bSelected)
        {
            // Only these models have the ring this method indexes; others return without changing
            // selection or opacity.
            if (!(IsN40() || IsN407TAM() || IsN407TAE()))
                return;
            Shape[] colorAreas = GetColorArea();
            List<int> selected = new List<int>();
            // Builds 24 consecutive indices from the same offset N40Fan_Click uses: 3 to 26 for
            // low byte 21, 6 to 29 for 20, and 7 to 30 otherwise.
            for (var i = 0; i < 24; i++)
            {
                if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAE_Series)
                    selected.Add(i + 3);
                else if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
                    selected.Add(i + 6);
                else
                    selected.Add(i + 7);
            }

            // Three more areas right after the ring are added, making 27 consecutive colour areas,
            // for example 6 to 32 for low byte 20.
            if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAE_Series)
                selected.AddRange(new int[] { 27, 28, 29 });
            else if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
                selected.AddRange(new int[] { 30, 31, 32 });
            else
                selected.AddRange(new int[] { 31, 32, 33 });

            // bSelected only decides whether the list becomes _AreaSelects; the areas are lit
            // either way.
            if (bSelected)
                _AreaSelects = selected.ToArray();
            for (int i = 0; i < selected.Count; i++)
                colorAreas[selected[i]].Opacity = 1;
        }
    }
}
