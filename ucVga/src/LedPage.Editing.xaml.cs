/*
 * Handles the lighting page's editing flow: the colour picker, the pattern buttons, the zone
 * shapes and the sliders all change shared page state and then call Apply or ApplyArea. The shared
 * state is _Color (a packed 0xRRGGBB value), _Style, _AreaSelects (null means every zone),
 * nColors, lstCustomClr and the settings array of per-area LedCfg entries. A pattern change runs
 * RefreshStyle, which first collapses every option panel and then opens only the rows that pattern
 * uses. LoadDevice must run first. It sets the model name that RefreshView and RefreshStyle read,
 * picks the card layout, loads the saved profile or builds defaults, and applies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using QuavaLor;
using Newtonsoft.Json.Linq;

namespace ucVga.Views
{
    /// <summary>
    /// Interaction logic for LedPage.xaml
    /// </summary>
    public partial class LedPage
    {
        /// <summary>
        /// Takes a new colour from the picker. When a custom colour slot is being edited, the
        /// colour goes into that slot and the whole list is pushed to the zones. Otherwise it
        /// repaints the selected zones (or the gradient) and applies. Every path that gets past the
        /// early returns ends with Apply(false, true, false).
        /// </summary>
        private void UserControl1_OnColorChange(object sender, Color_Setting_Usercontrol.ColorEvent e)
        {
            _Color = e.Color_Value;
            var color_Area = GetColorArea();
            if (color_Area == null) return;
            // grid_customized is set to 100 high only by RefreshStyle for the customised patterns,
            // and Collapsed_All sets it to 0, so this test means a customised-colour panel is
            // open.
            if (grid_customized.Height.Value >= 100)
            {

                if (cb_ColorShift.Visibility == Visibility.Visible || cb_TriColor.Visibility == Visibility.Visible)
                {
                    if (st_customized.Visibility == Visibility.Visible)
                    {
                        Button btnCustomize;
                        // Colour-shift index 1 edits one custom slot. The slot button's name is
                        // 1-based (btn_CusColor1 for slot 0), so iCusColorSelected + 1 is used.
                        if (cb_ColorShift.Visibility == Visibility.Visible && cb_ColorShift.SelectedIndex == 1)
                        {
                            btnCustomize = this.FindName("btn_CusColor" + (iCusColorSelected + 1)) as Button;
                            // A disabled slot button ends the handler here, without storing the
                            // colour and without calling Apply.
                            if (btnCustomize.IsEnabled == false) return;
                            // Splits the packed colour into bytes. The byte casts keep only the
                            // low eight bits, so for example 0x123456 gives R 0x12, G 0x34, B
                            // 0x56.
                            btnCustomize.Background = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                            // ColorArry is the array held in lstCustomClr, not a copy, so writing
                            // the slot also updates the stored list for this style.
                            var ColorArry = lstCustomClr[_Style];
                            ColorArry[iCusColorSelected] = _Color;
                            if (_AreaSelects == null)
                                SetAreaColorList(color_Area, ColorArry, _ColorIndex);
                            else
                                SetAreaColorList(_AreaSelects, ColorArry, _ColorIndex);
                            // nColors gets its own copy, so later slot edits in lstCustomClr do
                            // not change it until this line runs again.
                            nColors = ColorArry.Clone() as uint[];
                        }
                        else if (cb_TriColor.Visibility == Visibility.Visible && cb_TriColor.SelectedIndex == 2)
                        {

                            btnCustomize = this.FindName("btn_CusColor" + (iCusColorSelected + 1)) as Button;



                            btnCustomize.Background = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                            var ColorArry = lstCustomClr[_Style];
                            ColorArry[iCusColorSelected] = _Color;
                            if (_AreaSelects == null)
                                SetAreaColorList(color_Area, ColorArry, 3);
                            else
                                SetAreaColorList(_AreaSelects, ColorArry, 3);
                            nColors = ColorArry.Clone() as uint[];
                        }
                        // Returns after applying, so the single-colour fill below does not
                        // overwrite the per-slot colours just set.
                        Apply(false, true, false);
                        return;
                    }

                }
            }

            // The gradient panel (pattern 38) rebuilds its gradient instead of filling the zones
            // with one flat colour.
            if (grid_customized.Height.Value >= 100 && st_customized_gradient.Visibility == Visibility.Visible)
            {
                Updategradient();
            }
            else
            {
                // With no selection every zone shape is filled. Otherwise only the indices in
                // _AreaSelects are filled, and they must be valid indices into color_Area.
                if (_AreaSelects == null)
                    foreach (Shape s in color_Area)
                    {

                        s.Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                            (byte)(_Color & 0xff)));
                    }
                else
                    foreach (var i in _AreaSelects)
                    {
                        color_Area[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                            (byte)(_Color & 0xff)));
                    }
            }
            Apply(false, true, false);
        }

        /// <summary>
        /// Resets the option area to a neutral state before RefreshStyle opens the rows a pattern
        /// needs. It re-enables the picker and restores its full opacity, because several patterns
        /// disable and dim it.
        /// </summary>
        private void Collapsed_All()
        {
            Color_Area_Control.IsEnabled = true;
            cb_TriColor.Visibility = Visibility.Collapsed;
            cb_ColorShift.Visibility = Visibility.Collapsed;
            grid_ColorShift.Visibility = Visibility.Collapsed;
            st_customized_gradient.Visibility = Visibility.Collapsed;
            st_customized.Visibility = Visibility.Collapsed;
            cb_direction.Visibility = Visibility.Collapsed;
            grid_TriColor_direction.Visibility = Visibility.Collapsed;
            btn_Clock.Visibility = Visibility.Collapsed;
            btn_AntiClock.Visibility = Visibility.Collapsed;
            grid_customized.Height = new GridLength(0);
            grid_speed.Height = new GridLength(0);
            grid_direction.Height = new GridLength(0);
            grid_intelligent.Height = new GridLength(0);
            grid_brightness.Height = new GridLength(0);
            grid_speed.Height = new GridLength(0);
            Color_Area_Control.Opacity = 1;
        }

        /// <summary>
        /// Returns true only on N40 or N407TAM cards when every selected zone index lies in 4..6.
        /// For example {4, 6} gives true and {3, 5} gives false. A null selection gives false. An
        /// empty array passes the loop and gives true.
        /// </summary>
        private bool IsOnlyLcdArea()
        {
            if (!(IsN40() || IsN407TAM()) || _AreaSelects == null)
                return false;
            for (int i = 0; i < _AreaSelects.Length; i++)
            {
                if ((_AreaSelects[i] > 6 || _AreaSelects[i] < 4))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The attribute lets the catch below also receive corrupted-state exceptions on .NET
        /// Framework. Any failure is only written to the log and the page keeps running.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void UserControl1_OnPatternChange(object sender, Pattern_But_Usercontrol.PatternEvent e)
        {
            try
            {
                // Styles maps a pattern button type to the style value that is stored.
                // N30Area_Click searches it in the other direction.
                _Style = Styles[e.Pattern_Type];
                CheckModeUpdate(true);
                // The combo boxes and _ColorIndex go back to their first entries, and this style's
                // custom list goes back to a copy of mColors, before RefreshStyle opens the
                // panels. A new pattern therefore always starts from default colours.
                cb_ColorShift.SelectedIndex = 0;
                cb_TriColor.SelectedIndex = 0;
                _ColorIndex = 8;
                lstCustomClr[_Style] = mColors.Clone() as uint[];
                btn_CusColorAdd.Visibility = Visibility.Collapsed;
                btn_CusColorDecrease.Visibility = Visibility.Collapsed;
                RefreshStyle(e.Pattern_Type);
                Apply(false, true, false);
                ViewFanColor();
            }
            catch (Exception ex)
            {
                Save_to_Log("VGA_LEDPage", ex.Message);
            }


        }

        /// <summary>
        /// Keeps _Color and the picker control in step. The picker receives the colour as a
        /// QuavaLor.RGB built from the packed value.
        /// </summary>
        private void SetColorControlColor(uint uColor)
        {
            _Color = uColor;
            Color_Area_Control.SetColor(new QuavaLor.RGB(uColor).clr);
        }

        /// <summary>
        /// Pattern_Type is the button type, not the stored style. After Collapsed_All, each case
        /// opens its own rows at height 100 (200 for the monitoring row). The cases that return
        /// early when no zone shapes exist also skip the final button highlight.
        /// </summary>
        private void RefreshStyle(int Pattern_Type)
        {
            Collapsed_All();
            var color_Area = GetColorArea();
            CheckModeUpdate(false);
            switch (Pattern_Type)
            {
                case 0:
                    mainCanvas.IsEnabled = true;
                    grid_brightness.Height = new GridLength(100);
                    // Static colour: brightness only, no speed row, with the zones painted in the
                    // current colour.
                    if (color_Area == null) return;
                    if (_AreaSelects == null)
                        foreach (Shape s in color_Area)
                        {
                            s.Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    else
                        foreach (var i in _AreaSelects)
                        {
                            color_Area[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    break;
                case 1:
                    grid_brightness.Height = new GridLength(0);
                    grid_speed.Height = new GridLength(100);
                    mainCanvas.IsEnabled = true;
                    if (color_Area == null) return;
                    if (_AreaSelects == null)
                        foreach (Shape s in color_Area)
                        {
                            s.Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    else
                        foreach (var i in _AreaSelects)
                        {
                            color_Area[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    break;
                // Types 4 and 11 share brightness and speed rows and a flat fill with the current
                // colour.
                case 4:
                case 11:
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    mainCanvas.IsEnabled = true;
                    if (color_Area == null) return;
                    if (_AreaSelects == null)
                        foreach (Shape s in color_Area)
                        {
                            s.Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    else
                        foreach (var i in _AreaSelects)
                        {
                            color_Area[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    break;
                // Multi-colour cycle. The picker is dimmed and the zones get a fresh copy of
                // mColors. The three ring overlays are shown unless the selection covers only the
                // LCD zones.
                case 44:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    if (!IsOnlyLcdArea())
                    {
                        N40Cirle.Visibility = Visibility.Visible;
                        N407TAECirle.Visibility = Visibility.Visible;
                        N407TAMCirle.Visibility = Visibility.Visible;
                    }
                    if (color_Area == null) return;
                    nColors = mColors.Clone() as UInt32[];
                    if (_AreaSelects == null)
                        SetAreaColorList(color_Area, nColors, nColors.Length);
                    else
                        SetAreaColorList(_AreaSelects, nColors, nColors.Length);
                    break;
                case 50:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    st_customized.Visibility = Visibility.Visible;
                    cb_TriColor.Visibility = Visibility.Visible;
                    // The tri-colour direction row is hidden on N40, N407TAM, N407TAE and gaming
                    // box devices.
                    grid_TriColor_direction.Visibility = (IsN40() || IsN407TAM() || IsN407TAE() || IsGamingBox()) ? Visibility.Collapsed : Visibility.Visible;
                    grid_customized.Height = new GridLength(100);
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    UpgradeColorView();
                    break;
                case 6:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    // The direction row gets height 0 on the listed device kinds. The clock and
                    // anticlockwise buttons appear only when that row is visible.
                    grid_direction.Height = new GridLength((IsN40()|| IsN407TAM() || IsN407TAE() || IsVGA() || Is3Ring() || Is3RingWithBk() || IsSingle() || IsGamingBox()) ? 0 : 100);
                    if (grid_direction.Height.Value > 0)
                    {
                        btn_Clock.Visibility = Visibility.Visible;
                        btn_AntiClock.Visibility = Visibility.Visible;
                    }
                    if (color_Area == null) return;
                    nColors = mColors.Clone() as UInt32[];
                    if (_AreaSelects == null)
                        SetAreaColorList(color_Area, nColors, nColors.Length);
                    else
                        SetAreaColorList(_AreaSelects, nColors, nColors.Length);
                    break;
                case 41:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    grid_direction.Height = new GridLength((IsN40() || IsN407TAM() || IsN407TAE() || IsVGA() || Is3Ring() || Is3RingWithBk() || IsSingle() || IsGamingBox()) ? 0 : 100);
                    if (grid_direction.Height.Value > 0)
                    {
                        btn_Clock.Visibility = Visibility.Visible;
                        btn_AntiClock.Visibility = Visibility.Visible;
                    }
                    if (color_Area == null) return;
                    nColors = mColors.Clone() as UInt32[];
                    if (_AreaSelects == null)
                        SetAreaColorList(color_Area, nColors, nColors.Length);
                    else
                        SetAreaColorList(_AreaSelects, nColors, nColors.Length);
                    break;
                // Colour shift with direction: opens the custom panel and the colour-shift combo,
                // and the direction row follows the same device rule as the other cases.
                case 52:
                    st_customized.Visibility = Visibility.Visible;
                    cb_ColorShift.Visibility = Visibility.Visible;
                    grid_ColorShift.Visibility = Visibility.Visible;
                    grid_customized.Height = new GridLength(100);
                    grid_direction.Height = new GridLength(IsN40()|| IsN407TAM() || IsN407TAE() || IsVGA() || Is3Ring() || Is3RingWithBk() || IsSingle() || IsGamingBox() ? 0 : 100);
                    if (grid_direction.Height.Value > 0)
                    {
                        btn_Clock.Visibility = Visibility.Visible;
                        btn_AntiClock.Visibility = Visibility.Visible;
                    }
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    UpgradeColorView();
                    break;
                // Types 58 and 40 use the colour-shift panel but never show a direction row.
                case 58:
                case 40:
                    st_customized.Visibility = Visibility.Visible;
                    cb_ColorShift.Visibility = Visibility.Visible;
                    grid_ColorShift.Visibility = Visibility.Visible;
                    grid_customized.Height = new GridLength(100);
                    grid_direction.Height = new GridLength(0);
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    UpgradeColorView();
                    break;
                case 38:
                    st_customized_gradient.Visibility = Visibility.Visible;
                    grid_customized.Height = new GridLength(100);
                    grid_direction.Height = new GridLength((IsN40()|| IsN407TAM() || IsN407TAE() || IsVGA() || Is3Ring() || Is3RingWithBk() || IsSingle() || IsGamingBox()) ? 0 : 100);
                    if (grid_direction.Height.Value > 0)
                    {
                        btn_Clock.Visibility = Visibility.Visible;
                        btn_AntiClock.Visibility = Visibility.Visible;
                    }
                    grid_brightness.Height = new GridLength(100);
                    grid_speed.Height = new GridLength(100);
                    // imgDefaultC at full opacity means the preset gradient is chosen. The picker
                    // is then disabled and cb_gradient enabled. Otherwise imgDefaultN is brought
                    // to full opacity and cb_gradient stays disabled.
                    if (imgDefaultC.Opacity == 1)
                    {
                        Color_Area_Control.IsEnabled = false;
                        Color_Area_Control.Opacity = 0.5;

                    }
                    else
                    {
                        imgDefaultN.Opacity = 1;
                    }
                    cb_gradient.IsEnabled = imgDefaultC.Opacity == 1;
                    Updategradient();
                    break;
                // Monitoring mode: the picker is disabled and the taller monitoring row is shown.
                case 63:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    grid_intelligent.Height = new GridLength(200);
                    // On "WB-" models the third entry of the monitoring item list is removed (once).
                    if (txt_ModelName.Text.Contains("WB-") && cb_monitoring_item.Items.Count > 2)
                        cb_monitoring_item.Items.RemoveAt(2);

                    if (color_Area == null) return;

                    UpdateMonitorText(cb_monitoring_item.SelectedIndex);

                    // Runs one update at once so the zones change without waiting for the first
                    // tick. Any earlier timer is stopped before a new one is made, so only one
                    // 2-second timer drives LedMonitorTimer.
                    LedMonitorTimer(null, null);
                    timer?.Stop();
                    timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(2), IsEnabled = true };
                    timer.Tick += LedMonitorTimer;
                    timer.Start();
                    break;

                // Off: the zones are painted transparent. The selection is overwritten: it becomes
                // null (every zone) except on 3-ring cards, where it is fixed to zones 0 to 3, or
                // 0 to 4 with the backlight.
                case 8:
                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    if (color_Area == null) return;
                    _AreaSelects = null;
                    if (Is3Ring()) _AreaSelects = new int[] { 0, 1, 2, 3 };
                    if (Is3RingWithBk()) _AreaSelects = new int[] { 0, 1, 2, 3, 4 };
                    if (_AreaSelects == null)
                        foreach (Shape s in color_Area)
                        {
                            s.Fill = new SolidColorBrush(Colors.Transparent);
                        }
                    else
                        foreach (var i in _AreaSelects)
                        {
                            color_Area[i].Fill = new SolidColorBrush(Colors.Transparent);
                        }
                    break;

                // Any other type shows only the brightness row and a flat fill with the current
                // colour.
                default:
                    grid_brightness.Height = new GridLength(100);
                    if (color_Area == null) return;
                    if (_AreaSelects == null)
                        foreach (Shape s in color_Area)
                        {
                            s.Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    else
                        foreach (var i in _AreaSelects)
                        {
                            color_Area[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)(_Color >> 8 & 0xff),
                                (byte)(_Color & 0xff)));
                        }
                    break;
            }
            Pattern_Obj.Set_But_Selected(Pattern_Type);
        }

        /// <summary>
        /// Any change to a brightness or speed slider reapplies with Apply(false, false, false).
        /// </summary>
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Apply(false, false, false);
        }

        /// <summary>
        /// Lets a mouse click on a zone shape reuse the routed click handler below.
        /// </summary>
        private void N30Area_Click(object sender, MouseButtonEventArgs e)
        {
            N30Area_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Selects one zone. It dims every shape to 0.3 and shows the clicked one fully, loads that
        /// zone's saved settings into the controls, rebuilds the pattern buttons for that zone
        /// kind, and highlights the button that matches the zone's stored style.
        /// </summary>
        private void N30Area_Click(object sender, RoutedEventArgs e)
        {
            // A negative _Style means no pattern is active, so clicks are ignored. N30 Aorus cards
            // also ignore zone clicks while style 6 is active.
            if (_Style < 0) return;
            if (IsN30Aorus() && _Style == 6) return;
            var color_Area = GetColorArea();
            Control ctl = sender as Control;
            // The zone index comes from the sender's Tag. Its shape's Tag decides whether the zone
            // offers LCD patterns or fan patterns.
            var nIndex = Convert.ToInt32(ctl.Tag);
            for (var i = 0; i < color_Area.Length; i++)
            {
                color_Area[i].Opacity = 0.3;
            }
            color_Area[nIndex].Opacity = 1;
            var area = color_Area[nIndex].Tag?.ToString() == "Lcd" ? AREA.Lcd : AREA.Fan;
            _AreaSelects = new int[] { nIndex };
            if (nIndex >= 0)
                ViewProfile(settings[nIndex + 1]);
            if (Is3Ring() || Is3RingWithBk())
            {
                // On 3-ring cards, zones 0 to 2 are treated as one group while style 3, 5, 6 or 7
                // is active. All three become selected and shown fully. Other styles keep the
                // single selection with fan buttons.
                if (nIndex < 3)
                {
                    switch (_Style)
                    {
                        case 3:
                        case 5:
                        case 6:
                        case 7:
                            _AreaSelects = new int[] { 0, 1, 2 };
                            color_Area[0].Opacity = 1;
                            color_Area[1].Opacity = 1;
                            color_Area[2].Opacity = 1;
                            break;
                        default:
                            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), AREA.Fan);
                            break;
                    }
                }
                else
                {
                    Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), area);
                }
            }
            else
            {
                Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), area);
            }
            // Finds the button type whose stored style equals the zone's style. With no match
            // FirstOrDefault gives the default key 0. A zone that is switched off always shows
            // button 8, the off pattern in RefreshStyle.
            var patternType = Styles.FirstOrDefault(s => s.Value == settings[nIndex + 1].Style).Key;
            if (!settings[nIndex + 1].On)
            {
                patternType = 8;
            }
            Pattern_Obj.Set_But_Selected(patternType);
        }

        #region static private function

        /// <summary>
        /// Hides every layout grid, then shows only the one that matches the device. Gaming boxes
        /// use the NIXEB grid. Other cards use the low byte of the LED id, so an id of 0x1234 is
        /// matched as 0x34. An id with no matching case leaves every grid hidden.
        /// </summary>
        private void RefreshView(int nLedId)
        {
            foreach (var gd in new[] {N30WO_Grid, N30WC_Grid, N30_Grid, VGA_Grid, VGA_NIXEBGrid, VGA2Fan_Grid, N307_Grid, N3Ring_Grid, N40_Grid, N40WC_Grid, N40WO_Grid, VGA_N40Grid, N407TAE_Grid, N407TAM_Grid, N3RingWithBK_Grid })
            {
                gd.Visibility = Visibility.Collapsed;
            }

            if (IsGamingBox())
            {
                VGA_NIXEBGrid.Visibility = Visibility.Visible;
                // The 4090 NIXEB model swaps in its own picture and moves the zone rectangle and
                // its button together to a 160 by 160 square at 440, 190, so the hit area matches
                // the drawn zone.
                if(nLedId == (int)DeviceDefs.LgId.NVIDIA_4090_NIXEB)
                {
                    image_NIXEB.Source = new BitmapImage(new Uri("pack://application:,,,/ucVga;component/Resources/default/4090IXEB.png", UriKind.Absolute));
                    this.rt_NIXEBRectList.Width = 160;
                    this.rt_NIXEBRectList.Height = 160;
                    Canvas.SetLeft(rt_NIXEBRectList, 440);
                    Canvas.SetTop(rt_NIXEBRectList, 190);
                    this.btn_NIXEBRectList.Width = 160;
                    this.btn_NIXEBRectList.Height = 160;
                    Canvas.SetLeft(btn_NIXEBRectList, 440);
                    Canvas.SetTop(btn_NIXEBRectList, 190);
                }
            }
            else
            {
                var Light = nLedId & 0xff;
                switch (Light)
                {
                    case (int)DeviceDefs.LgId.N30:
                        VGA2Fan_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N30_Master:
                    case (int)DeviceDefs.LgId.RX590_N30:
                        // Some layouts depend on the model name text as well as the LED id, so
                        // txt_ModelName must already be set, as LoadDevice does.
                        var isN40Model = txt_ModelName.Text.IndexOf("GV-N40") > -1;
                        var isR79Model = txt_ModelName.Text.IndexOf("GV-R79") > -1;
                        if (isN40Model || isR79Model)
                        {
                            VGA_N40Grid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            VGA_Grid.Visibility = Visibility.Visible;
                        }
                        break;
                    case (int)DeviceDefs.LgId.N30WO_Master:
                        if (txt_ModelName.Text.IndexOf("GV-N40") < 0)
                            N30WO_Grid.Visibility = Visibility.Visible;
                        else
                            N40WO_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N30WC_Master:
                        if (txt_ModelName.Text.IndexOf("GV-N40") < 0)
                            N30WC_Grid.Visibility = Visibility.Visible;
                        else
                            N40WC_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N30_Series:
                        N30_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N307_Series:
                        N307_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N3Ring:
                        N3Ring_Grid.Visibility = Visibility.Visible;
                        var selectAorus = txt_ModelName.Text.IndexOf("GV-N40") < 0;
                        ThreeRingGBT.Visibility = (selectAorus) ? Visibility.Collapsed : Visibility.Visible;
                        ThreeRingAorus.Visibility = (selectAorus) ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case (int)DeviceDefs.LgId.N40_Series:
                        N40_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N407TAM_Series:
                        N407TAM_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N407TAE_Series:
                        N407TAE_Grid.Visibility = Visibility.Visible;
                        break;
                    case (int)DeviceDefs.LgId.N3R_with_BK:
                        N3RingWithBK_Grid.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Fallback style used when the device gives no default: 11 for 3-ring cards, 13 for the
        /// N40 series, 7 for any other low-byte LED id.
        /// </summary>
        private int GetDefaultStyle()
        {
            switch (DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff)
            {
                case (int)DeviceDefs.LgId.N3Ring:
                    return 11;
                case (int)DeviceDefs.LgId.N40_Series:
                    return 13;
            }
            return 7;
        }

        /// <summary>
        /// Returns a copy, so callers may change the list without changing dazzColors or mColors.
        /// </summary>
        private UInt32[] GetDefaultColorList()
        {
            switch (DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff)
            {
                case (int)DeviceDefs.LgId.N3Ring:
                    return dazzColors.Clone() as UInt32[];
                case (int)DeviceDefs.LgId.N40_Series:
                    return dazzColors.Clone() as UInt32[];
                default:
                    return mColors.Clone() as UInt32[];
            }
        }
        private UInt32 GetDefaultColor()
        {
            return 0xFF6600;
        }

        /// <summary>
        /// Asks LedApi for the product's default lighting. The modes come back through the ref
        /// parameters and the colours are written into the given arrays.
        /// </summary>
        private UInt32 GetVGADefaultStyle(int nIndex, ref int iMode, UInt32[] iColorArray, ref int iMode2, UInt32[] iColor2Array)
        {
            return LedApi.GvGetProductDefaultLed(nIndex, ref iMode, iColorArray, ref iMode2, iColor2Array);
        }



        /// <summary>
        /// Builds a default LedCfg for one area. It uses the current card's lighting device's defaults when that
        /// query returns 0, and the page's own default style and colours when the query returns
        /// non-zero. With no devices both stay at mode 0 and zero colours.
        /// </summary>
        private LedCfg DefaultProfile(int nArea)
        {
            int iMode = 0, iMode2 = 0;
            uint[] color = new uint[8], color2 = new uint[8];

            int[] devices = LedApi.GetVgaDevices();
            if (devices.Length != 0 && GetVGADefaultStyle(DeviceControl.LedId(Vga_Controler.CurrentId), ref iMode, color, ref iMode2, color2) != 0)
            {
                color = GetDefaultColorList();
                iMode = GetDefaultStyle();
            }

            var profile = new LedCfg
            {
                Bright = 10,
                Speed = 5,
                Style = (IsN40() && nArea > 4) ? 1 : (IsN407TAM() && nArea > 3) ? 1 : iMode,
                Color = color[0] != 0 ? color[0] : GetDefaultColor(),
                On = true,
                GlobalClr = (nArea == (int)AREA.All) ? true : false,
                clrArray = new UInt32[10],
                fanClrArray = new UInt32[30],
                Area = nArea,
                ClrCount = 8,
                ColorIndex = 8
            };

            // Only the first eight colours are copied. The last two of the ten slots in clrArray
            // stay 0, which matches ClrCount 8.
            profile.clrArray[0] = color[0];
            profile.clrArray[1] = color[1];
            profile.clrArray[2] = color[2];
            profile.clrArray[3] = color[3];
            profile.clrArray[4] = color[4];
            profile.clrArray[5] = color[5];
            profile.clrArray[6] = color[6];
            profile.clrArray[7] = color[7];
            return profile;
        }
        #endregion static private function

        /// <summary>
        /// Lists the "Leds" profile names and fills cmbProfile with them, plus one last
        /// "AddProfiles" entry whose Index equals the profile count. It then reads the default
        /// profile into settings. settings must already be allocated, because its length decides
        /// how many defaults are built.
        /// </summary>
        private LedCfg[] LoadProfile()
        {
            int nDefIndex = 0;
            Vga_Controler.Profile.List(ref lstProfileName, ref nDefIndex, "Leds");
            _CurrentProfile = nDefIndex;
            List<ProfileNames> ProfileList = new List<ProfileNames>();
            for (int i = 0; i < lstProfileName.Count; i++)
            {
                ProfileNames profileName = new ProfileNames();
                profileName.Name = lstProfileName[i];
                profileName.Index = i;
                ProfileList.Add(profileName);
            }
            ProfileNames addProfileItem = new ProfileNames();
            addProfileItem.Name = (string)this.FindResource("AddProfiles");
            addProfileItem.Index = lstProfileName.Count;
            ProfileList.Add(addProfileItem);
            cmbProfile.ItemsSource = ProfileList;
            cmbProfile.SelectedIndex = nDefIndex;
            // When reading fails, every element is rebuilt with DefaultProfile(i), so element i
            // gets area i. The same array is returned.
            if (!Vga_Controler.Profile.Get(ref settings, lstProfileName[nDefIndex]))
            {
                // no profile tag or no matching profile or corrupted profile, then make up defaut profile
                for (var i = 0; i < settings.Length; i++)
                {
                    settings[i] = DefaultProfile(i);
                }
            }
            return settings;
        }

        /// <summary>
        /// Runs each time the lighting tab is shown, so the preview follows the mode and sensors
        /// the LCD page last set.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLcdView(DeviceControl.nLcdMode, DeviceControl.uDisplay);
        }

        /// <summary>
        /// The order matters. The model name is set before RefreshView and the style refresh read
        /// it. The profile is loaded before anything is shown. Apply runs last. Nothing happens
        /// when no device is current.
        /// </summary>
        public void LoadDevice()
        {
            if (Vga_Controler.Current == null) return;
            UICulture(Vga_Controler.sCurrent_lang);
            txt_ModelName.Text = Vga_Controler.Current.info.Modelname;
            RefreshView(DeviceControl.LedId(Vga_Controler.CurrentId));
            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), AREA.All, true);
            UpdateLcdView(DeviceControl.nLcdMode, DeviceControl.uDisplay);
            cb_ColorShift.SelectedIndex = 0;
            cb_TriColor.SelectedIndex = 0;
            cb_gradient.SelectedIndex = 0;
            cb_monitoring_item.SelectedIndex = 0;
            btn_Clock.IsChecked = true;
            btn_Clock_TriColor.IsChecked = true;
            settings = LoadProfile();
            // N40 and N407 cards keep only the first eight entries. Later zone lookups use
            // settings[nIndex + 1], so zone indices must stay below 7 on these cards.
            if (IsN40() || IsN407TAM() || IsN407TAE()) //Remove N40 Lcd Settings
            {
                var resettings = new QuavaLor.LedCfg[8];
                for (int i= 0 ; i < resettings.Length; i++ )
                    resettings[i] = settings[i];
                settings = resettings;
            }
            // A clone is edited instead of settings[0], so page edits do not change the loaded
            // array until it is written back.
            setting = settings[0].Clone();
            ViewProfile(setting);
            ViewAreaColor(settings);
            // Global-colour profiles and 3-ring cards are applied as a whole. Otherwise each
            // area's entry is applied separately through ApplyArea.
            if (setting.GlobalClr || Is3RingWithBk() || Is3Ring())
                Apply(false, false, false);
            else
                ApplyArea(settings);
        }
        /// <summary>
        /// Renumbers Index to match each entry's position after the list changes. ItemsSource is
        /// cleared first, because setting the same list instance again would not make the ComboBox
        /// rebuild its items.
        /// </summary>
        private void UpdateCmbProfile(List<ProfileNames> ProfileList)
        {
            for (int i = 0; i < ProfileList.Count; i++)
            {
                ProfileList[i].Index = i;
            }
            cmbProfile.ItemsSource = null;
            cmbProfile.ItemsSource = ProfileList;
        }
    }
}
