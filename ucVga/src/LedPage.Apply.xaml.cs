/*
 * Turns the page's controls into LED configurations and sends them to the current card. Pattern
 * buttons are built per device and area, and each pattern type is mapped to a style value. Most
 * control handlers end in Apply. Apply fills settingTmp from the shared fields (_Style, _Color,
 * _ColorIndex, nColors, _AreaSelects) and writes it into the settings array, either to every entry
 * or only to the selected areas, and then passes the result to DeviceControl.Led(...).Set. The
 * custom colour handlers edit lstCustomClr[_Style] in place, copy it into nColors, and then call
 * Apply, so Apply always sends the latest colour list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Win32;
using QuavaLor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace ucVga.Views
{
    /// <summary>
    /// LedPage.xaml 的互動邏輯
    /// </summary>
    public partial class LedPage : UserControl
    {        
        #region Event
        /// <summary>
        /// bUpdateClr is false when only brightness or speed changed, so each entry keeps its
        /// previous colour. bLoadProfile lets ring devices keep each area's stored style, colour,
        /// brightness and speed. bSave sends the same buffer a second time with true.
        /// </summary>
        private void Apply(bool bSave = false, bool bUpdateClr = true, bool bLoadProfile = false)
        {                    
            // All edits go to settingTmp; the field setting is never assigned in this method.
            LedCfg settingTmp = setting.Clone();
            settingTmp.Bright = Convert.ToInt32(sliderBright.Value);
            settingTmp.Speed = Convert.ToInt32(sliderSpeed.Value);            
            settingTmp.Color = _Color;
            // Starts at 8 and is later cut to 1 for single-colour styles, or set to nColors.Length
            // when a colour list exists.
            settingTmp.ClrCount = 8; // Should be 8 Colors

            settingTmp.Style = _Style;
            settingTmp.Angle = GetDirction(_Style);
            // These assignments overwrite the shared _ColorIndex field, so the custom colour add
            // and remove handlers later count from 3 (style 11, non-ring) or 2 (style 5).
            if (_Style == 11 && !Is3Ring() && !Is3RingWithBk())
            {
                _ColorIndex = 3;
            }
            if (_Style == 5)
            {
                _ColorIndex = 2;
            }
            settingTmp.ColorIndex = _ColorIndex;

            // For Restore Color Shift and Color direction setting
            settingTmp.CmbIndex = GetColorIndex(_Style);


            // Only styles 6, 7, 9, 10, 11 and 13 carry a colour list; every other style sends
            // clrArray[0] = Color with a count of 1.
            if (settingTmp.Style != 6 && settingTmp.Style != 10 &&
                settingTmp.Style != 11 && settingTmp.Style != 13 &&
                settingTmp.Style != 9 && settingTmp.Style != 7)
            {
                settingTmp.ClrCount = 1;
                settingTmp.clrArray[0] = settingTmp.Color;
            }
            else
            {
                // When nColors is null, clrArray and the count of 8 stay as Clone() left them.
                // Otherwise at most clrArray.Length entries are copied.
                if (nColors != null)
                {
                    //New logo have 8 Colors
                    for (int i = 0; i < nColors.Length && i < settingTmp.clrArray.Length; i++)
                    {
                        settingTmp.clrArray[i] = nColors[i];
                    }
                    settingTmp.ClrCount = nColors.Length;
                }
            }

            // A collapsed row means the pattern has no control for that value, so the slider
            // maximum is sent instead of whatever the slider last held.
            if (grid_brightness.Height.Value <= 0) // Flash Pattern which have no brightness adjustable
            {
                settingTmp.Bright = (int)sliderBright.Maximum;
            }
            if (grid_speed.Height.Value <= 0) // Static Style which have no speed adjustable
            {
                settingTmp.Speed = (int)sliderSpeed.Maximum;
            }
            // Style 0 is the value Style_Pattern_Button maps to OFF, so only that pattern turns
            // the lighting off.
            settingTmp.On = (_Style != 0);
            settingTmp.Mode = DeviceControl.nLcdMode;
            // A negative style comes from the INTELLIGENT pattern, which maps to -1. Every entry
            // gets the same configuration, and the monitoring item is stored both as CmbIndex and
            // in lstCardStyle for the card.
            if (settingTmp.Style < 0) //Temperature Pattern
            {
                settingTmp.CmbIndex = cb_monitoring_item.SelectedIndex;
                lstCardStyle[Vga_Controler.CurrentId] = cb_monitoring_item.SelectedIndex;
                settings[0] = settingTmp.Clone();

                for (int i = 0; i < settings.Length; i++)
                {
                    settings[i] = settingTmp.Clone();
                }
            }
            else
            {
                // -1 in lstCardStyle marks the card as not using a monitoring pattern.
                lstCardStyle[Vga_Controler.CurrentId] = -1;


                // On a slider change with no selection, every area index is selected whenever the
                // device shows more than one area. For example, 4 shapes give _AreaSelects
                // {0,1,2,3}. This routes the change through the per-area path and leaves the
                // selection in the field for later calls.
                if (!bUpdateClr && (_AreaSelects == null || _AreaSelects.Length == 0))
                {
                    int iSelectedCnt = this.GetColorArea().Length;
                    if (iSelectedCnt > 1)
                    {
                        _AreaSelects = new int[iSelectedCnt];
                        for (int i = 0; i < this._AreaSelects.Length; i++)
                        {
                            _AreaSelects[i] = i;
                        }
                    }
                }

                // Global path: settings[0] is the global entry and entry i describes area i.
                if (_AreaSelects == null || _AreaSelects.Length == 0)
                {
                    LedCfg[] bufX = new LedCfg[settings.Length];
                    settingTmp.GlobalClr = true;
                    settingTmp.Area = 0;
                    for (int i = 0; i < settings.Length; i++)
                    {
                        // The old style and colour are read before the entry is replaced, so the
                        // device-specific rules below can put them back.
                        int nStyle = settings[i].Style;
                        uint iColor = settings[i].Color;
                        settings[i] = settingTmp.Clone();
                        settings[i].Area = i;

                        //if For Color shift setting
                        if (!bUpdateClr)
                        {
                            settings[i].Color = iColor;
                        }

                        // On these devices the higher-index entries keep their previous style and
                        // are not moved to the new pattern.
                        if (IsN40() && i > 4)
                        {
                            settings[i].Style = nStyle;
                        }
                        if (IsN407TAM() && i > 3)
                        {
                            settings[i].Style = nStyle;
                        }
                        
                        // The device check sits in the loop condition, so the 24 fan colours are
                        // filled only on these devices; on others the loop body never runs.
                        for(int j = 0; j < 24 && (IsN40() || IsN407TAM() || IsN407TAE()); j++)
                        {
                            settings[i].fanClrArray[j] = settingTmp.Color;
                        }                        

                        // Only entry 0 stays global. On ring devices, styles other than 1, 2, 4
                        // and 8 keep each area's old colour.
                        if (i > 0)
                        {
                            settings[i].GlobalClr = false;

                            if ((Is3Ring() || Is3RingWithBk()) && _Style != 1 && _Style != 2 
                                && _Style != 4 && _Style != 8)
                            {
                                settings[i].Color = iColor;
                            }
                        }
                    }
                    
                    // Entry 0 is rebuilt after the loop, so it always matches settingTmp, even
                    // when bUpdateClr is false.
                    settings[0] = settingTmp.Clone();
                    // Array assignment copies the reference, so the device receives the settings
                    // array itself and the array allocated above is not used.
                    bufX = settings;
                    DeviceControl.Led(Vga_Controler.CurrentId).Set(bufX, false);
                    if (bSave)
                        DeviceControl.Led(Vga_Controler.CurrentId).Set(bufX, true);
                }
                else
                {
                    // Per-area path: area n is stored at settings[n + 1] because settings[0] holds
                    // the template entry. Only the selected areas go into bufX.
                    settingTmp.GlobalClr = false;
                    int[] areaSel = GetAreas(settingTmp);
                    LedCfg[] bufX = new LedCfg[areaSel.Length];
                    settings[0] = settingTmp.Clone();
                    settings[0].GlobalClr = false;
                    if (Is3Ring() || Is3RingWithBk())
                    {
                        // Ring devices label the template entry with the first selected area.
                        settings[0].Area = areaSel[0];
                    }                                                            

                    for (int i = 0; i < areaSel.Length; i++)
                    {
                        bufX[i] = new LedCfg();
                        // Old values are captured before the slot is overwritten, so the
                        // bUpdateClr and profile-load branches can restore them.
                        uint iColor = settings[areaSel[i] + 1].Color; // Preserve temporarily
                        int nStyle = settings[areaSel[i] + 1].Style;
                        int nBright = settings[areaSel[i] + 1].Bright;
                        int nSpeed = settings[areaSel[i] + 1].Speed;
                        settings[areaSel[i] + 1] = settingTmp.Clone();
                        settings[areaSel[i] + 1].Area = areaSel[i] + 1;

                        //if For Color shift setting
                        if (!bUpdateClr)
                        {
                            settings[areaSel[i] + 1].Color = iColor;
                        }

                        // When a profile is loaded on a ring device, the slot keeps its stored
                        // colour, style, brightness and speed; it takes only the remaining fields
                        // from settingTmp.
                        if ((Is3Ring() || Is3RingWithBk()) && bLoadProfile)
                        {
                            settings[areaSel[i] + 1].Color = iColor;
                            settings[areaSel[i] + 1].Style = nStyle;
                            settings[areaSel[i] + 1].Bright = nBright;
                            settings[areaSel[i] + 1].Speed = nSpeed;
                        }

                        // With fewer than all ring areas selected, choosing any of the first three
                        // rings spreads brightness, speed and style to settings[1..3]. For
                        // example, on Is3Ring with areaSel {0}, all three rings change, although
                        // only settings[1] goes into bufX.
                        if ((Is3Ring() && areaSel.Length < 4) || (Is3RingWithBk() && areaSel.Length < 5)) // 3RingWithBk have 5 Areas, And include backplate 
                        {   //Current Arrea is not true Area while the area setting less than 4
                            if (areaSel[i] < 3)
                            {
                                settings[1].Bright = settingTmp.Bright;
                                settings[2].Bright = settingTmp.Bright;
                                settings[3].Bright = settingTmp.Bright;
                                settings[1].Speed = settingTmp.Speed;
                                settings[2].Speed = settingTmp.Speed;
                                settings[3].Speed = settingTmp.Speed;
                                settings[1].Style = settingTmp.Style;
                                settings[2].Style = settingTmp.Style;
                                settings[3].Style = settingTmp.Style;
                            }
                        }

                        // Style 2 (PULSE in the style map) always sends a brightness of 10 for the
                        // area, whatever the slider says.
                        if (settings[areaSel[i] + 1].Style == 2)
                        {
                            settings[areaSel[i] + 1].Bright = 10;
                        }

                        // bufX entries are clones in the order of areaSel, so later edits to
                        // settings do not change the buffer just sent.
                        bufX[i] = settings[areaSel[i] + 1].Clone();
                    }
                    DeviceControl.Led(Vga_Controler.CurrentId).Set(bufX, false);
                    if (bSave)
                        DeviceControl.Led(Vga_Controler.CurrentId).Set(bufX, true);
                }                
            }            
        }

        /// <summary>
        /// Rebuilds the pattern buttons for the device and area. When bUpdateStyleList is true it
        /// also refills Styles, which maps each button's PatternType to the style value Apply works
        /// with. The order of the Add calls is the order of the buttons.
        /// </summary>
        private void Style_Pattern_Button(int DeviceId, AREA Area = AREA.All, bool bUpdateStyleList = false)
        {
            // The same collection is cleared and reused, so anything already bound to it sees the
            // new list.
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            if (bUpdateStyleList)
            {
                Styles.Clear();
            }

            Pattern_But_Usercontrol.Pattern_Info Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
            Pattern_SingleInfo.PatternType = 0;
            // FindResource throws if the key is missing, so every pattern name must exist as a
            // resource.
            Pattern_SingleInfo.PatternName = (string)FindResource("STATIC");
            Sync_But.Add(Pattern_SingleInfo);
            if (bUpdateStyleList)
            {
                Styles.Add(Pattern_SingleInfo.PatternType, 1);
            }

            // The LCD area skips pulse, flash and the second flash pattern, and also colour shift
            // and OFF further down.
            if (Area != AREA.Lcd)
            {
                Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                Pattern_SingleInfo.PatternType = 1;
                Pattern_SingleInfo.PatternName = (string)FindResource("PULSE");
                Sync_But.Add(Pattern_SingleInfo);
                if (bUpdateStyleList)
                {
                    Styles.Add(Pattern_SingleInfo.PatternType, 2);
                }

                Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                Pattern_SingleInfo.PatternType = 4;
                Pattern_SingleInfo.PatternName = (string)FindResource("FLASH");
                Sync_But.Add(Pattern_SingleInfo);
                if (bUpdateStyleList)
                {
                    Styles.Add(Pattern_SingleInfo.PatternType, 4);
                }

                Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                Pattern_SingleInfo.PatternType = 11;
                Pattern_SingleInfo.PatternName = (string)FindResource("DFLASH");
                Sync_But.Add(Pattern_SingleInfo);
                if (bUpdateStyleList)
                {
                    // The same pattern maps to style 5 on a gaming box and to 8 elsewhere; later
                    // entries swap values the same way.
                    Styles.Add(Pattern_SingleInfo.PatternType, IsGamingBox() ? 5 : 8);
                }
            }

            // Everything past this point, including OFF, is skipped for the fan area, which offers
            // only static, pulse, flash and the second flash pattern.
            if (Area != AREA.Fan)
            {
                Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                Pattern_SingleInfo.PatternType = 44;
                Pattern_SingleInfo.PatternName = (string)FindResource("CYCLE");
                Sync_But.Add(Pattern_SingleInfo);
                if (bUpdateStyleList)
                {
                    Styles.Add(Pattern_SingleInfo.PatternType, 3);
                }

                if (Area != AREA.Lcd)
                {
                    // Colour shift is offered for whole-device selections or for the listed device
                    // families, but never when IsVGA() is true.
                    if (Area == AREA.All || Area == AREA.AllFan || IsN40() || IsN407TAM() || IsN407TAE() || IsSingle() || IsWater() || IsGamingBox())
                    {
                        if (!IsVGA())
                        {
                            Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                            Pattern_SingleInfo.PatternType = 52;
                            Pattern_SingleInfo.PatternName = (string)FindResource("COLORSHIFT");
                            Sync_But.Add(Pattern_SingleInfo);
                            if (bUpdateStyleList)
                            {
                                Styles.Add(Pattern_SingleInfo.PatternType, IsGamingBox() ? 7 : 6);
                            }
                        }
                    }
                }

                if (!IsVGA())
                {
                    Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                    Pattern_SingleInfo.PatternType = 38;
                    Pattern_SingleInfo.PatternName = (string)FindResource("GRADIENT");
                    Sync_But.Add(Pattern_SingleInfo);
                    if (bUpdateStyleList)
                    {
                        Styles.Add(Pattern_SingleInfo.PatternType, IsGamingBox() ? 6 : 5);
                    }

                    Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                    Pattern_SingleInfo.PatternType = 6;
                    Pattern_SingleInfo.PatternName = (string)FindResource("WAVE");
                    Sync_But.Add(Pattern_SingleInfo);
                    if (bUpdateStyleList)
                    {
                        Styles.Add(Pattern_SingleInfo.PatternType, IsGamingBox() ? 8 : 7);
                    }
                }

                // Only the low byte of DeviceId is compared. For example, 0x0112 has low byte 0x12
                // = 18 and gets Dazzle mapped to style 11 when all areas are selected.
                if (((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N3Ring) || ((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N3R_with_BK))
                {
                    if (Area == AREA.All)
                    {
                        Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                        Pattern_SingleInfo.PatternType = 58;
                        Pattern_SingleInfo.PatternName = (string)FindResource("Dazzle");
                        Sync_But.Add(Pattern_SingleInfo);
                        if (bUpdateStyleList)
                        {
                            Styles.Add(Pattern_SingleInfo.PatternType, 11);
                        }
                    }
                }

                // Tricolor always appears on a gaming box. Elsewhere it is excluded for low byte
                // 13, ring devices and VGA, and the N40 family gets it only for All or AllFan.
                if (IsGamingBox() ||
                    (!((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N30 || Is3Ring() || Is3RingWithBk() || IsVGA()) &&
                    (Area == AREA.All || Area == AREA.AllFan || !(IsN40() || IsN407TAE() || IsN407TAM()))))
                {
                    Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                    Pattern_SingleInfo.PatternType = 50;
                    Pattern_SingleInfo.PatternName = (string)FindResource("Tricolor");
                    Sync_But.Add(Pattern_SingleInfo);
                    if (bUpdateStyleList)
                    {
                        Styles.Add(Pattern_SingleInfo.PatternType, 11);
                    }
                }

                // The whole-device patterns below appear only when all areas or all fans are
                // selected.
                if (Area == AREA.All || Area == AREA.AllFan)
                {

                    // Low bytes 19, 20 and 21 get Rainbow (10), Claws (9) and Dazzle (13) in that
                    // order.
                    if ((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N40_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAM_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAE_Series)
                    {
                        Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                        Pattern_SingleInfo.PatternType = 41;
                        Pattern_SingleInfo.PatternName = (string)FindResource("Rainbow");
                        Sync_But.Add(Pattern_SingleInfo);
                        if (bUpdateStyleList)
                        {
                            Styles.Add(Pattern_SingleInfo.PatternType, 10);
                        }
                    }

                    if ((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N40_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAM_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAE_Series)
                    {
                        Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                        Pattern_SingleInfo.PatternType = 40;
                        Pattern_SingleInfo.PatternName = (string)FindResource("Claws");
                        Sync_But.Add(Pattern_SingleInfo);
                        if (bUpdateStyleList)
                        {
                            Styles.Add(Pattern_SingleInfo.PatternType, 9);
                        }
                    }

                    if ((DeviceId & 0xFF) == (int)DeviceDefs.LgId.N40_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAM_Series || (DeviceId & 0xFF) == (int)DeviceDefs.LgId.N407TAE_Series)
                    {
                        Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                        Pattern_SingleInfo.PatternType = 58;
                        Pattern_SingleInfo.PatternName = (string)FindResource("Dazzle");
                        Sync_But.Add(Pattern_SingleInfo);
                        if (bUpdateStyleList)
                        {
                            Styles.Add(Pattern_SingleInfo.PatternType, 13);
                        }
                    }

                    // INTELLIGENT maps to -1, which sends Apply into its monitoring branch. It is
                    // offered only for All on devices other than the gaming box.
                    if (!IsGamingBox() && Area != AREA.AllFan)
                    {
                        Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                        Pattern_SingleInfo.PatternType = 63;
                        Pattern_SingleInfo.PatternName = (string)FindResource("INTELLIGENT");
                        Sync_But.Add(Pattern_SingleInfo);
                        if (bUpdateStyleList)
                        {
                            Styles.Add(Pattern_SingleInfo.PatternType, -1);
                        }
                    }

                }

                // OFF maps to style 0, which Apply sends with On set to false.
                if (Area != AREA.Lcd)
                {
                    Pattern_SingleInfo = new Pattern_But_Usercontrol.Pattern_Info();
                    Pattern_SingleInfo.PatternType = 8;
                    Pattern_SingleInfo.PatternName = (string)FindResource("OFF");
                    Sync_But.Add(Pattern_SingleInfo);
                    if (bUpdateStyleList)
                    {
                        Styles.Add(Pattern_SingleInfo.PatternType, 0);
                    }
                }
            }
            // Publishing the list to the pattern control happens only here, after all buttons are
            // added.
            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Custom colour buttons are highlighted only in the custom modes: colour shift index 1 or
        /// tricolor index 2. The colour button handlers use the same test.
        /// </summary>
        private void CusColorButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Button CusColorBtn = sender as Button;
            if (CusColorBtn == null)
                return;
            if (cb_ColorShift.Visibility == Visibility.Visible && cb_ColorShift.SelectedIndex == 1 ||
                cb_TriColor.Visibility == Visibility.Visible && cb_TriColor.SelectedIndex == 2)
                CusColorBtn.Opacity = 1;
            else
                return;            
        }

        private void CusColorButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Button CusColorBtn = sender as Button;
            if (CusColorBtn == null)
                return;
            // Button names end in a 1-based digit. For example, btn_CusColor3 stays fully opaque
            // while iCusColorSelected is 2. A name not ending in a digit makes Convert.ToInt32
            // throw.
            if (Convert.ToInt32(CusColorBtn.Name.Substring(CusColorBtn.Name.Length - 1)) == iCusColorSelected + 1)
                return;
            CusColorBtn.Opacity = 0.5;
        }

        /// <summary>
        /// Restores the colour controls from a stored CmbIndex, as the counterpart of
        /// GetColorIndex. For style 5, a negative index selects customized mode and leaves the
        /// gradient combo unchanged.
        /// </summary>
        private void SetColorIndex(int nStyle, int nIndex)
        {
            if (nStyle == 5)
            {
                imgDefaultC.Opacity = nIndex >= 0 ? 1 : 0;
                imgDefaultN.Opacity = 1;

                imgCustomizedC.Opacity = nIndex < 0 ? 1 : 0;
                imgCustomizedN.Opacity = 1;
                if (nIndex >= 0)
                {
                    cb_gradient.SelectedIndex = nIndex;
                }
                // The preset combo is enabled only in default gradient mode, which is tracked
                // through imgDefaultC opacity.
                cb_gradient.IsEnabled = (imgDefaultC.Opacity == 1 ? true : false);
            }

            if (nStyle == 6)
            {
                cb_ColorShift.SelectedIndex = nIndex;
            }
            if (nStyle == 9)
            {
                cb_ColorShift.SelectedIndex = nIndex;
            }
            if (nStyle == 13)
            {
                cb_ColorShift.SelectedIndex = nIndex;
            }
            // Style 11 writes whichever of the two combos is visible, or both if both are.
            if ((nStyle == 11) && cb_TriColor.Visibility == Visibility.Visible) // For Tricolor setting
            {
                cb_TriColor.SelectedIndex = nIndex;
            }
            if ((nStyle == 11) && cb_ColorShift.Visibility == Visibility.Visible) // For enable Color shift and pulse
            {
                cb_ColorShift.SelectedIndex = nIndex;
            }
        }

        /// <summary>
        /// Picks the combo value that Apply stores as CmbIndex. Style 5 returns -1 in customized
        /// mode, style 11 checks colour shift before tricolor, and any unlisted style returns 0.
        /// </summary>
        private int GetColorIndex(int nStyle)
        {
            if (imgDefaultC.Opacity == 1 && nStyle == 5)
            {
                return cb_gradient.SelectedIndex;
            }
            else if (nStyle == 5)
            {
                return -1;
            }

            if (nStyle == 6)
            {
                return cb_ColorShift.SelectedIndex;
            }
            if (nStyle == 9)
            {
                return cb_ColorShift.SelectedIndex;
            }
            if (nStyle == 13)
            {
                return cb_ColorShift.SelectedIndex;
            }
            if ((nStyle == 11) && cb_ColorShift.Visibility == Visibility.Visible) // For enable Color shift and pulse
            {
                return cb_ColorShift.SelectedIndex;
            }
            if ((nStyle == 11) && cb_TriColor.Visibility == Visibility.Visible) // For Tricolor setting
            {
                return cb_TriColor.SelectedIndex;
            }
            if (nStyle == -1)
            {
                return cb_monitoring_item.SelectedIndex;
            }
            return 0;
        }

        /// <summary>
        /// Switches to preset gradients and locks the custom colour area. It applies only when a
        /// preset is selected, since SelectedIndex -1 means none.
        /// </summary>
        private void btnDefault(object sender, RoutedEventArgs e)
        {
            imgDefaultC.Opacity = 1;
            imgCustomizedC.Opacity = 0;

            Color_Area_Control.IsEnabled = false;
            Color_Area_Control.Opacity = 0.5;
            cb_gradient.IsEnabled = true;
            icb_gradientSelected = cb_gradient.SelectedIndex;
            if (icb_gradientSelected != -1)
            {
                Updategradient();
                Apply(false, true, false);
            }
        }

        /// <summary>
        /// Unlocks the custom colour area but does not call Apply, so the device changes only on
        /// the next colour edit.
        /// </summary>
        private void btnCustomized(object sender, RoutedEventArgs e)
        {
            imgDefaultN.Opacity = 1;
            imgDefaultC.Opacity = 0;

            imgCustomizedC.Opacity = 1;


            Color_Area_Control.IsEnabled = true;
            Color_Area_Control.Opacity = 1;

            cb_gradient.IsEnabled = false;
            Updategradient();
        }

        /// <summary>
        /// Each call returns a new eight-entry array, so callers may change it freely. Styles 11
        /// and 13 use alternating pairs of colours, with non-ring devices changing the third entry
        /// for style 11. All other styles get eight separate colours.
        /// </summary>
        private uint[] GetCustomColor(int nStyle)
        {
            switch (nStyle)
            {
                case 11:
                    {
                        return Is3Ring() || Is3RingWithBk() ? new uint[] { 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF }
                        : new uint[] { 0xFF00FF, 0x00FFFF, 0xFFFF00, 0x00FFFF, 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF };
                    }
                case 13:
                    {
                        return new uint[] { 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF, 0xFF00FF, 0x00FFFF };
                    }
                default:
                    {
                        return new uint[] { 0xFF0000, 0xFF7200, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFF8080 };
                    }
            }
        }

        /// <summary>
        /// Hidden combos are ignored, so changes made from code on a collapsed combo do not
        /// recolour anything.
        /// </summary>
        private void cb_ColorDropDownClosed(object sender, EventArgs e)
        {
            if (((ComboBox)sender).Visibility == Visibility.Collapsed)
                return;
            UpdateColor();
        }

        /// <summary>
        /// Passes bUpdateClr false so a brightness or speed change keeps each area's stored colour.
        /// </summary>
        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Apply(false, false, false);
        }

        /// <summary>
        /// Caps profile names at 20 characters and moves the caret to the end. For example, a
        /// 25-character paste keeps the first 20. The change raises this handler again, and that
        /// call only takes the same 20 characters.
        /// </summary>
        private void txtProfile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfile.Text.Length >= 20)
            {
                txtProfile.Text = txtProfile.Text.Substring(0, 20);
                txtProfile.SelectionStart = txtProfile.Text.Length;
            }
        }

        /// <summary>
        /// Rejects typed text containing \ / : * ? " &lt; &gt; |, characters not allowed in Windows
        /// file names.
        /// </summary>
        private void tb_PreviewProfileInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[\\/:*?""<>|]+");
            e.Handled = regex.IsMatch(e.Text);
        }       

        #region 方向
        /// <summary>
        /// The two direction toggles act as a pair: checking one unchecks the other. While the grid
        /// is hidden, the check returns early so changes made from code do not call Apply.
        /// </summary>
        private void btn_Clock_TriColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!grid_TriColor_direction.IsVisible) return;
            btn_AntiClock_TriColor.IsChecked = false;
            Apply(false, true, false);
        }

        private void btn_AntiClock_TriColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!grid_TriColor_direction.IsVisible) return;
            btn_Clock_TriColor.IsChecked = false;
            Apply(false, true, false);
        }

        /// <summary>
        /// A row height of 0 marks the direction controls as collapsed for the current pattern.
        /// </summary>
        private void btn_Clock_Checked(object sender, RoutedEventArgs e)
        {
            if (grid_direction.Height.Value == 0) return;
            btn_AntiClock.IsChecked = false;
            Apply(false, true, false);
        }

        private void btn_AntiClock_Checked(object sender, RoutedEventArgs e)
        {
            if (grid_direction.Height.Value == 0) return;
            btn_Clock.IsChecked = false;
            Apply(false, true, false);
        }
        #endregion

        #region ColorShift

        private void cb_direction_DropDownClosed(object sender, EventArgs e)
        {
            Apply(false, true, false);
        }

        /// <summary>
        /// Removes the last custom colour but always keeps at least two. For example, with
        /// _ColorIndex 4, btn_CusColor4 turns black and is disabled, _ColorIndex becomes 3, and
        /// slot 3 is zeroed.
        /// </summary>
        private void qscButton_DecreaseClick(object sender, RoutedEventArgs e)
        {
            if ((cb_ColorShift.Visibility == Visibility.Visible && cb_ColorShift.SelectedIndex == 1) ||
                (cb_TriColor.Visibility == Visibility.Visible && cb_TriColor.SelectedIndex == 2))// For Enable Color shift and Pulse
            {
                if (_ColorIndex < 3)
                    return;
                Button btnCusColor = (Button)this.FindName("btn_CusColor" + (_ColorIndex));
                if (btnCusColor == null)
                    return;
                btnCusColor.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                btnCusColor.IsEnabled = false;
                _ColorIndex--;
                // customColors is the array stored in lstCustomClr, not a copy, so the zeroed slot
                // stays in the saved list.
                uint[] customColors = this.lstCustomClr[_Style];
                customColors[_ColorIndex] = 0;
                
                Shape[] areaShapes = this.GetColorArea();
                if (areaShapes == null)
                    return;


                if (_AreaSelects == null)
                {
                    // The last argument is the live colour count while colour shift is visible,
                    // and a fixed 3 for tricolor.
                    SetAreaColorList(areaShapes, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }
                else
                {
                    SetAreaColorList(_AreaSelects, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }
                // Apply reads nColors, so the clone taken here is what the next send uses.
                nColors = (uint[])customColors.Clone();
                Apply(false, true, false);
            }
        }

        /// <summary>
        /// Adds the current colour as the next slot, up to 8 colours. For example, with _ColorIndex
        /// 2, slot 2 gets _Color, the count becomes 3, and btn_CusColor3 shows the colour, because
        /// button n holds slot n - 1.
        /// </summary>
        private void qscButton_AddClick(object sender, RoutedEventArgs e)
        {
            if ((cb_ColorShift.Visibility == Visibility.Visible && cb_ColorShift.SelectedIndex == 1) ||
                (cb_TriColor.Visibility == Visibility.Visible && cb_TriColor.SelectedIndex == 2))// For Enable Color shift and Pulse
            {
                if (_ColorIndex > 7)
                    return;
                uint[] customColors = this.lstCustomClr[_Style];
                customColors[_ColorIndex] = _Color;
                _ColorIndex++;
                Button btnCusColor = (Button)this.FindName("btn_CusColor" + (_ColorIndex));
                if (btnCusColor == null)
                    return;
                // Colours are packed as 0xRRGGBB. For example, 0x12AB34 gives red 0x12, green 0xAB
                // and blue 0x34.
                btnCusColor.Background = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)((_Color >> 8) & 0xFF), (byte)(_Color & 0xFF)));
                btnCusColor.IsEnabled = true;

                Shape[] areaShapes = this.GetColorArea();
                if (areaShapes == null)
                    return;

                if (_AreaSelects == null)
                {
                    SetAreaColorList(areaShapes, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }
                else
                {
                    SetAreaColorList(_AreaSelects, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }

                nColors = (uint[])customColors.Clone();
                Apply(false, true, false);
            }
        }
        #endregion

        #region Gradient
        /// <summary>
        /// Applies a preset gradient: it builds a horizontal brush from white to the preset colour
        /// for the preview and sets _Color to match. An index outside 0..7, such as -1, returns
        /// before anything changes.
        /// </summary>
        private void cb_gradient_DropDownClosed(object sender, EventArgs e)
        {
            Shape[] areaShapes = this.GetColorArea();
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new Point(0, 0.5);
            lgb.EndPoint = new Point(1, 0.5);
            lgb.GradientStops.Add(new GradientStop(Colors.White, 0));
            int nRow = cb_gradient.SelectedIndex;
            switch (nRow)
            {
                case 0:
                    {
                        lgb.GradientStops.Add(new GradientStop(Colors.Red, 1));
                        // Each case's integer is the stop colour packed as 0xRRGGBB, so the
                        // preview and the device colour agree.
                        _Color = 16711680;
                        break;
                    }
                case 1:
                    {
                        lgb.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF9900"), 1));
                        _Color = 16750848;
                        break;
                    }
                case 2:
                    {
                        lgb.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFF700"), 1));
                        _Color = 16774912;
                        break;
                    }

                case 3:
                    {
                        lgb.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#5DFF00"), 1));
                        _Color = 6160128;
                        break;
                    }
                case 4:
                    {
                        lgb.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#00D3FF"), 1));
                        _Color = 54271;
                        break;
                    }
                case 5:
                    {
                        lgb.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#002BFF"), 1));
                        _Color = 11263;
                        break;
                    }
                case 6:
                    {
                        lgb.GradientStops.Add(new GradientStop(Colors.White, 1));
                        _Color = 16777215;
                        break;
                    }
                case 7:
                    {
                        lgb.GradientStops.Add(new GradientStop(Colors.Black, 1));
                        _Color = 0;
                        break;
                    }
                default:
                    return;
            }

            SetColorControlColor(_Color);
            icb_gradientSelected = cb_gradient.SelectedIndex;
            if (areaShapes == null)
                return;

            if (_AreaSelects == null)
            {
                foreach (var areaShape in areaShapes)
                {
                    // On N40 and N407TAM, shapes tagged "Lcd" are painted only for styles 1, 3, 5
                    // and 7. On other devices every shape is painted.
                    if ((!IsN40() && !IsN407TAM() || (areaShape.Tag == null || areaShape.Tag.ToString() != "Lcd" || _Style == 1 || _Style == 3 || _Style == 5 || _Style == 7)))
                        areaShape.Fill = lgb;
                }
            }
            else
            {
                Shape[] s = GetColorArea();
                for (int i = 0; i < _AreaSelects.Length; i++)
                {
                    // Selected indices refer to positions in GetColorArea, so only those shapes
                    // get the preview.
                    s[_AreaSelects[i]].Fill = lgb;
                }
            }
            Apply(false, true, false);
        }
        #endregion

        #region 溫度控制再分
        /// <summary>
        /// Marking the release as handled stops it from bubbling to handlers on parent elements.
        /// </summary>
        private void Polygon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Sets the three range labels for the chosen item: 0 temperature, 1 usage, 2 fan speed.
        /// Other values leave the labels as they were. The monitoring index is always stored for
        /// the current card.
        /// </summary>
        private void UpdateMonitorText(int nType)
        {
            //0 Temp, 1 Usage, 2 Fan
            switch (nType)
            {
                case 0:
                    {
                        txt_monitor1.Text = "< 40°C";
                        txt_monitor2.Text = "41°C ~ 70°C";
                        txt_monitor3.Text = "> 71°C";
                        break;
                    }
                case 1:
                    {
                        txt_monitor1.Text = "< 40%";
                        txt_monitor2.Text = "41% ~ 70%";
                        txt_monitor3.Text = "> 71%";
                        break;
                    }
                case 2:
                    {
                        txt_monitor1.Text = "< 1500";
                        txt_monitor2.Text = "1500 ~ 2200";
                        txt_monitor3.Text = "> 2200";
                        break;
                    }

            }
            lstCardStyle[Vga_Controler.CurrentId] = cb_monitoring_item.SelectedIndex;
        }

        /// <summary>
        /// Labels are updated first, then the monitor timer handler runs once straight away, and
        /// only then does Apply send the monitoring pattern.
        /// </summary>
        private void cb_monitoring_item_DropDownClosed(object sender, EventArgs e)
        {
            //0 Temp, 1 Usage, 2 Fan
            UpdateMonitorText(cb_monitoring_item.SelectedIndex);
            LedMonitorTimer(null, null);
            Apply(false, true, false);
        }
        #endregion

        /// <summary>
        /// Writes the current colour into the clicked slot and marks it as selected. For example, a
        /// click on btn_CusColor5 sets iCusColorSelected to 4 and slot 4 to _Color.
        /// </summary>
        private void qscButton_Click(object sender, RoutedEventArgs e)
        {
            if ((cb_ColorShift.Visibility == Visibility.Visible && cb_ColorShift.SelectedIndex == 1) ||
                (cb_TriColor.Visibility == Visibility.Visible && cb_TriColor.SelectedIndex == 2))// For Enable Color shift and Pulse)
            {
                Button qscButton = sender as Button;
                if (qscButton == null)
                    return;
                // The previous button is dimmed before the index changes, so only one slot appears
                // selected.
                unselect_CusColorBtn(iCusColorSelected);
                iCusColorSelected = Convert.ToInt32(qscButton.Name.Substring(qscButton.Name.Length - 1)) - 1;

                uint[] customColors = this.lstCustomClr[_Style];
                customColors[iCusColorSelected] = _Color;
                qscButton.Background = new SolidColorBrush(Color.FromRgb((byte)(_Color >> 16), (byte)((_Color >> 8) & 0xFF), (byte)(_Color & 0xFF)));

                Shape[] areaShapes = this.GetColorArea();
                if (areaShapes == null)
                    return;

                if (this._AreaSelects == null)
                {
                    SetAreaColorList(areaShapes, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }
                else
                {
                    SetAreaColorList(this._AreaSelects, customColors, grid_ColorShift.Visibility == Visibility.Visible ? _ColorIndex : 3);
                }

                nColors = (uint[])customColors.Clone();
                Apply(false, true, false);
            }
        }

        /// <summary>
        /// Dims the custom colour button whose 1-based name matches the given 0-based slot.
        /// </summary>
        private void unselect_CusColorBtn(int iSelected)
        {
            (FindName("btn_CusColor" + (iSelected + 1).ToString()) as Button).Opacity = 0.5;
        }

        /// <summary>
        /// Returns the LCD shapes of whichever model grid is visible, or null when none is, so
        /// callers can skip LCD handling.
        /// </summary>
        private Shape[] GetLcdArea()
        {
            Dictionary<Grid, Shape[]> dicArea = new Dictionary<Grid, Shape[]>();
            dicArea.Add(N30_Grid, _N30LcdAreas);
            dicArea.Add(N307_Grid, _N307LcdAreas);
            dicArea.Add(N40_Grid, _N40LcdAreas);
            dicArea.Add(N407TAM_Grid, _N407TAMLcdAreas);
            foreach(KeyValuePair<Grid, Shape[]> kvp in dicArea)
            {
                if (kvp.Key.Visibility == Visibility.Visible)
                    return kvp.Value;
            }
            return null;
        }

        /// <summary>
        /// Does the same for the LCD buttons, using the same grids as GetLcdArea.
        /// </summary>
        private Button[] GetLcdButton()
        {
            Dictionary<Grid, Button[]> dicArea = new Dictionary<Grid, Button[]>();
            dicArea.Add(N30_Grid, _N30LcdButton);
            dicArea.Add(N307_Grid, _N307LcdButton);
            dicArea.Add(N40_Grid, _N40LcdButton);
            dicArea.Add(N407TAM_Grid, _N407TAMLcdButton);
            foreach (KeyValuePair<Grid, Button[]> kvp in dicArea)
            {
                if (kvp.Key.Visibility == Visibility.Visible)
                    return kvp.Value;
            }
            return null;
        }
        #endregion
    }
}
