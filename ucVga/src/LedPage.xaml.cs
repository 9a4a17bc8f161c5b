/*
 * Updates the LED page's colour buttons and lit-area shapes to match the active colour mode, and
 * paints those shapes with a white-to-colour gradient. UpgradeColorView branches on which combo
 * box is visible (cb_ColorShift or cb_TriColor) and its selection. It fills the btn_CusColorN
 * buttons from a preset array or from the per-style custom list, then hands the same colours to
 * SetAreaColorList and copies them into nColors. Updategradient reads or overwrites _Color and
 * fills the shapes from GetColorArea. Both methods paint every shape unless _AreaSelects holds a
 * subset of shape indices.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using QuavaLor;

namespace ucVga.Views
{
    public partial class LedPage : UserControl
    {
        private void UpgradeColorView()
        {
            // The custom colours for a style are cached on first visit, so edits made through the
            // buttons survive later refreshes of the same style.
            if (!lstCustomClr.ContainsKey(_Style)) lstCustomClr.Add(_Style, GetCustomColor(_Style));
            if (cb_ColorShift.Visibility == Visibility.Visible)
            {
                if (cb_ColorShift.SelectedIndex == 0)
                {
                    btn_CusColorDecrease.Visibility = Visibility.Hidden;
                    btn_CusColorAdd.Visibility = Visibility.Hidden;
                    unselect_CusColorBtn(iCusColorSelected);
                    // Each packed colour keeps red in bits 16–23, green in 8–15 and blue in 0–7.
                    // For example, 0x123456 gives R 0x12, G 0x34 and B 0x56.
                    var clrList = mColors.Clone() as uint[];
                    for (var i = 0; i < clrList.Length; i++)
                    {
                        var btn = (Button)FindName("btn_CusColor" + (i + 1));
                        btn.Background = new SolidColorBrush(Color.FromRgb((byte)(clrList[i] >> 16 & 255U),
                            (byte)(clrList[i] >> 8 & 255U), (byte)(clrList[i] & 255U)));
                        btn.IsEnabled = false;
                    }

                    var shapes = GetColorArea();

                    Color_Area_Control.IsEnabled = false;
                    Color_Area_Control.Opacity = 0.5;
                    // Returning here leaves nColors at its previous value when there are no
                    // shapes, although the buttons and the colour control have already been
                    // updated.
                    if (shapes == null) return;
                    nColors = clrList.Clone() as uint[];

                    // A null _AreaSelects means every shape from GetColorArea is coloured;
                    // otherwise only the selected subset is coloured.
                    if (_AreaSelects == null)
                        SetAreaColorList(shapes, nColors);
                    else
                        SetAreaColorList(_AreaSelects, nColors);
                    return;
                }

                if (cb_ColorShift.SelectedIndex == 1)
                {
                    // With no braces, the add and remove buttons are shown only for style 6 on
                    // models where IsN40, IsN407TAM or IsN407TAE is true. In every other case they
                    // keep whatever visibility they had, for example hidden by the preset branch.
                    if (_Style == 6)
                        if (IsN40() || IsN407TAM() || IsN407TAE())
                        {
                            btn_CusColorDecrease.Visibility = Visibility.Visible;
                            btn_CusColorAdd.Visibility = Visibility.Visible;
                        }

                    var btn = (Button)FindName("btn_CusColor" + (iCusColorSelected + 1));
                    btn.Opacity = 1.0;
                    Color_Area_Control.IsEnabled = true;
                    Color_Area_Control.Opacity = 1.0;
                    // This is the cached array itself, so changes made through it change
                    // lstCustomClr. nColors receives a clone at the end instead.
                    var clrList = lstCustomClr[_Style];
                    for (var i = 0; i < clrList.Length; i++)
                    {
                        btn = (Button)FindName("btn_CusColor" + (i + 1));
                        btn.Background = new SolidColorBrush(Color.FromRgb((byte)(clrList[i] >> 16 & 255U),
                            (byte)(clrList[i] >> 8 & 255U), (byte)(clrList[i] & 255U)));
                        btn.IsEnabled = true;
                        // On those models only the first _ColorIndex buttons stay usable. With
                        // _ColorIndex 3, buttons 4 and up are disabled.
                        if ((IsN40() || IsN407TAM() || IsN407TAE()) && i >= _ColorIndex) btn.IsEnabled = false;
                    }

                    var shapes = GetColorArea();
                    if (shapes == null) return;
                    // The third argument is 8, or _ColorIndex on those models, which matches the
                    // limit applied to the buttons above.
                    if (_AreaSelects == null)
                        SetAreaColorList(shapes, clrList,
                            IsN40() || IsN407TAM() || IsN407TAE() ? _ColorIndex : 8);
                    else
                        SetAreaColorList(_AreaSelects, clrList,
                            IsN40() || IsN407TAM() || IsN407TAE() ? _ColorIndex : 8);

                    nColors = clrList.Clone() as uint[];
                    return;
                }
            }
            else if (cb_TriColor.Visibility == Visibility.Visible)
            {
                // Tri-colour selections 0 and 1 are fixed sets shown on disabled buttons, while
                // selection 2 is the editable custom set.
                if (cb_TriColor.SelectedIndex == 0 || cb_TriColor.SelectedIndex == 1)
                {
                    unselect_CusColorBtn(iCusColorSelected);
                    // Selection 0 reads field dColors1 and selection 1 reads dColors2 by
                    // reflection. GetField(string) only finds public instance fields, so those
                    // fields must stay public.
                    var clrList = (uint[])GetType().GetField("dColors" + (cb_TriColor.SelectedIndex + 1)).GetValue(this);
                    var count = clrList.Length;
                    var i = 0;
                    while (i < count)
                    {
                        var btn = (Button)FindName("btn_CusColor" + (i + 1));
                        btn.Background = new SolidColorBrush(Color.FromRgb((byte)(clrList[i] >> 16 & 255U),
                            (byte)(clrList[i] >> 8 & 255U), (byte)(clrList[i] & 255U)));
                        btn.IsEnabled = false;
                        i++;
                    }

                    var shapes = GetColorArea();
                    if (shapes == null) return;
                    if (_AreaSelects == null)
                        SetAreaColorList(shapes, clrList, 3);
                    else
                        SetAreaColorList(_AreaSelects, clrList, 3);

                    nColors = clrList.Clone() as uint[];
                    return;
                }

                if (cb_TriColor.SelectedIndex == 2)
                {
                    Color_Area_Control.IsEnabled = true;
                    Color_Area_Control.Opacity = 1.0;
                    // Tri-colour mode uses only the first three buttons, so a selection left over
                    // from another mode is reset. For example, iCusColorSelected 5 becomes 0 and
                    // selects btn_CusColor1.
                    if (iCusColorSelected > 2) iCusColorSelected = 0;
                    var btn = (Button)FindName("btn_CusColor" + (iCusColorSelected + 1));
                    btn.Opacity = 1.0;
                    var clrList = lstCustomClr[_Style];
                    // Every entry in the cached list is enabled, while SetAreaColorList is passed
                    // 3 below.
                    for (var i = 0; i < clrList.Length; i++)
                    {
                        btn = (Button)FindName("btn_CusColor" + (i + 1));
                        btn.Background = new SolidColorBrush(Color.FromRgb((byte)(clrList[i] >> 16 & 255U),
                            (byte)(clrList[i] >> 8 & 255U), (byte)(clrList[i] & 255U)));
                        btn.IsEnabled = true;
                    }

                    var shapes = GetColorArea();
                    if (shapes == null) return;
                    if (_AreaSelects == null)
                        SetAreaColorList(shapes, clrList, 3);
                    else
                        SetAreaColorList(_AreaSelects, clrList, 3);
                    nColors = clrList.Clone() as uint[];
                }
            }
        }

        /// <summary>
        /// Builds a horizontal gradient from white to one end colour and applies it to the lit
        /// areas. In preset mode the end colour comes from cb_gradient and replaces _Color;
        /// otherwise the current _Color is used.
        /// </summary>
        private void Updategradient()
        {
            var shapes = GetColorArea();
            var linearGradientBrush = new LinearGradientBrush();
            // A start point at (0, 0.5) and an end point at (1, 0.5) run the gradient left to
            // right along the vertical middle.
            linearGradientBrush.StartPoint = new Point(0.0, 0.5);
            linearGradientBrush.EndPoint = new Point(1.0, 0.5);
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            var color = Color.FromRgb((byte)(_Color >> 16 & 255U), (byte)(_Color >> 8 & 255U),
                (byte)(_Color & 255U));
            // Full opacity on imgDefaultC is what marks preset mode here; any other opacity falls
            // through to the custom colour.
            if (imgDefaultC.Opacity == 1.0)
            {
                switch (cb_gradient.SelectedIndex)
                {
                    case 0:
                        linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 1.0));
                        color = Colors.Red;
                        // _Color is overwritten with the packed form of the preset, so later reads
                        // of _Color see the preset rather than the last custom colour.
                        _Color = 16711680U;
                        break;
                    case 1:
                        linearGradientBrush.GradientStops.Add(new GradientStop(
                            (Color)ColorConverter.ConvertFromString("#FF9900"), 1.0));
                        color = (Color)ColorConverter.ConvertFromString("#FF9900");
                        _Color = 16750848U;
                        break;
                    case 2:
                        linearGradientBrush.GradientStops.Add(new GradientStop(
                            (Color)ColorConverter.ConvertFromString("#FFF700"), 1.0));
                        color = (Color)ColorConverter.ConvertFromString("#FFF700");
                        _Color = 16774912U;
                        break;
                    case 3:
                        linearGradientBrush.GradientStops.Add(new GradientStop(
                            (Color)ColorConverter.ConvertFromString("#5DFF00"), 1.0));
                        color = (Color)ColorConverter.ConvertFromString("#5DFF00");
                        _Color = 6160128U;
                        break;
                    case 4:
                        linearGradientBrush.GradientStops.Add(new GradientStop(
                            (Color)ColorConverter.ConvertFromString("#00D3FF"), 1.0));
                        color = (Color)ColorConverter.ConvertFromString("#00D3FF");
                        _Color = 54271U;
                        break;
                    case 5:
                        linearGradientBrush.GradientStops.Add(new GradientStop(
                            (Color)ColorConverter.ConvertFromString("#002BFF"), 1.0));
                        color = (Color)ColorConverter.ConvertFromString("#002BFF");
                        _Color = 11263U;
                        break;
                    case 6:
                        linearGradientBrush.GradientStops.Add(new GradientStop(Colors.White, 1.0));
                        color = Colors.White;
                        _Color = 16777215U;
                        break;
                    case 7:
                        linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Black, 1.0));
                        color = Colors.Black;
                        _Color = 0U;
                        break;
                    default:
                        // An unknown selection, including -1 when nothing is selected, returns
                        // before anything is painted and leaves _Color unchanged.
                        return;
                }

                // Passes the preset to the colour control so that its display matches the gradient
                // end.
                SetColorControlColor(new QuavaLor.RGB(color).value);
            }
            else
            {
                // The end stop is unpacked from _Color in the same 8-bit-per-channel layout used
                // above.
                linearGradientBrush.GradientStops.Add(
                    new GradientStop(Color.FromRgb((byte)(_Color >> 16 & 255U), (byte)(_Color >> 8 & 255U),
                        (byte)(_Color & 255U)), 1.0));
            }

            // With no shapes, _Color and the colour control have still been updated.
            if (shapes == null) return;
            if (_AreaSelects == null)
            {
                // Because && binds tighter than ||, a shape is skipped only when IsN40 or
                // IsN407TAM is true, its Tag reads "Lcd", and _Style is not 1, 3, 5 or 7. For
                // example, an "Lcd" shape on an IsN40 model is skipped for style 2 and filled for
                // style 3.
                foreach (var shape in shapes)
                    if (!IsN40() && !IsN407TAM() || shape.Tag == null || shape.Tag.ToString() != "Lcd" ||
                        _Style == 1 || _Style == 3 || _Style == 5 || _Style == 7)
                        shape.Fill = linearGradientBrush;
            }
            else
            {
                // Each value in _AreaSelects is used as an index into the shape list, so it must
                // be within range. One brush instance is shared by all the filled shapes.
                var shapes2 = GetColorArea();
                for (var index = 0; index < _AreaSelects.Length; index++)
                    shapes2[_AreaSelects[index]].Fill = linearGradientBrush;
            }
        }
    }
}
