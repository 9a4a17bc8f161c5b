/*
 * Drives the lighting settings page: a profile combo box whose last entry creates a new profile,
 * buttons to rename, delete, reset, restore defaults, import, export and apply, and helpers that
 * push a LedCfg array into the controls. The shared state is the settings array, where index 0
 * feeds the main controls and index i + 1 feeds colour area i, plus setting, a working clone of
 * settings[0]. Most handlers follow the same order: load or build settings, clone settings[0] into
 * setting, call ViewProfile and then ViewAreaColor to refresh the controls, then send to the
 * hardware with Apply when GlobalClr is set or with ApplyArea per area otherwise. Profile names
 * live both in the combo's ProfileNames list and in lstProfileName, and both are kept in step with
 * Vga_Controler.Profile.
 */
using QuavaLor;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ucVga.Views
{
    /// <summary>
    /// Interaction logic for LedPage.xaml
    /// </summary>
    public partial class LedPage : UserControl
    {
        /// <summary>
        /// Runs when the profile list closes. The last combo entry is a create-new slot: picking it
        /// makes a new name, inserts it just before that slot, fills every settings entry with
        /// DefaultProfile, and stores and applies the result. Picking any other entry that differs
        /// from _CurrentProfile loads that profile instead. Reselecting the current one, or having
        /// no selection, does nothing.
        /// </summary>
        private void cmbProfile_DropDownClosed(object sender, EventArgs e)
        {
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            if (cmbProfile.SelectedIndex == cmbProfile.Items.Count - 1)
            {
                // index is the position of the create slot, and inserting there pushes the slot
                // down by one so the new profile takes its place. For example, with A, B and the
                // slot (count 3), the new name lands at index 2 and the slot moves to 3.
                int index = cmbProfile.Items.Count - 1;
                var newName = Vga_Controler.Profile.NewProfileName("Leds");
                lstProfileName.Add(newName);
                var item = new ProfileNames();
                item.Name = newName;
                items.Insert(index, item);
                UpdateCmbProfile(items);
                cmbProfile.SelectedIndex = index;

                // The stored list is updated with the new entry marked as current before the
                // defaults are written under its name.
                Vga_Controler.Profile.UpdateList(lstProfileName, index, "Leds");
                for (int i = 0; i < settings.Length; i++)
                {
                    settings[i] = DefaultProfile(i);
                }
                Vga_Controler.Profile.Set(settings, newName);
                // setting is a clone, so later edits to setting leave settings[0] untouched.
                this.setting = settings[0].Clone();
                ViewProfile(setting);
                ViewAreaColor(settings);
                // New defaults always go out through Apply, without checking GlobalClr as the
                // branch below does.
                Apply(false, true, false);

                // Recording the index lets the else-if branch skip reloading when the same profile
                // is picked again.
                _CurrentProfile = cmbProfile.SelectedIndex;

            }
            else if (cmbProfile.SelectedIndex >= 0 && cmbProfile.SelectedIndex != _CurrentProfile)
            {   // Exists Name
                string profilename = items[cmbProfile.SelectedIndex].Name;
                // Get fills settings by ref from the stored profile with that name; nothing stored gives the defaults.
                if (!Vga_Controler.Profile.Get(ref settings, profilename) || settings[0] == null)
                    for (int i = 0; i < settings.Length; i++)
                        settings[i] = DefaultProfile(i);
                this.setting = settings[0].Clone();
                ViewProfile(setting);
                ViewAreaColor(settings);
                // GlobalClr picks the hardware path: one Apply call for the whole card, or
                // ApplyArea writing each area's entry on a background thread.
                if (setting.GlobalClr)
                {
                    Apply(false, true, false);
                }
                else
                {
                    ApplyArea(settings);
                }
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Deletes the profile whose row button was clicked; the button's Tag holds that item's
        /// Index. It refuses when only two entries remain and when the Tag points at the create
        /// slot. Otherwise it reloads whichever profile the stored list reports as current and
        /// applies it.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            var btn_Del = sender as Button;
            // Count 2 means a single real profile plus the create-new slot, so the last profile
            // can't be removed.
            if (cmbProfile.Items.Count == 2)
                return;

            if ((int)(btn_Del.Tag) == cmbProfile.Items.Count - 1)//最后一个
            {
                return;
            }
            else
            {
                int currentItem = 0;
                // The name is looked up by Index rather than by list position, because Tag carries
                // the item's Index value.
                Vga_Controler.Profile.Remove(items.Find(u => u.Index == (int)btn_Del.Tag).Name, "Leds");
                // List reloads lstProfileName and reports through currentItem which profile is
                // current after the removal; that index is selected below.
                Vga_Controler.Profile.List(ref lstProfileName, ref currentItem, "Leds");
                // Removing the entry from the combo's own list keeps it aligned with
                // lstProfileName before UpdateCmbProfile rebuilds the view.
                items.RemoveAll(u => u.Index == (int)btn_Del.Tag);
                UpdateCmbProfile(items);

                cmbProfile.SelectedIndex = currentItem;
                string profilename = items[cmbProfile.SelectedIndex].Name;
                if (!Vga_Controler.Profile.Get(ref settings, profilename) || settings[0] == null)
                    for (int i = 0; i < settings.Length; i++)
                        settings[i] = DefaultProfile(i);
                this.setting = settings[0].Clone();
                ViewProfile(setting);
                ViewAreaColor(settings);

                if (setting.GlobalClr)
                {
                    Apply(false, true, false);
                }
                else
                {
                    ApplyArea(settings);
                }
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Paints each colour-area shape from cfgs and restores per-area style state. Shape i takes
        /// cfgs[i + 1], so the loop stops at cfgs.Length - 1; for example, with 7 configs and 9
        /// shapes only shapes 0 to 5 are painted here. For N40, areas above 3 are skipped in the
        /// loop, and for N407TAM or N407TAE areas above 2; those areas are handled by the blocks
        /// below.
        /// </summary>
        private void ViewAreaColor(LedCfg[] cfgs)
        {
            Shape[] shapes = GetColorArea();
            // GetColorArea returns null when there are no area shapes, and then nothing is painted
            // or refreshed.
            if (shapes == null) return;
            for (int i = 0; i < shapes.Length && i < cfgs.Length - 1; i++)
            {
                if (IsN40() && i > 3) continue;
                if (IsN407TAM() && i > 2) continue;
                if ((IsN407TAE() && i > 2)) continue;
                var cfg = cfgs[i + 1];
                uint clr = cfg.Color;
                // Color packs RGB as 0xRRGGBB. For example, 0x3366CC gives R 0x33, G 0x66 and B
                // 0xCC.
                shapes[i].Fill = new SolidColorBrush(Color.FromRgb((byte)(clr >> 16), (byte)((clr >> 8) & 0xff), (byte)(clr & 0xff)));
                // Styles maps a button key to a style value. The reverse lookup finds the key, and
                // a style with no entry gives 0.
                int patternType = Styles.FirstOrDefault(s => s.Value == cfg.Style).Key;
                // A switched-off area is shown with style key 8, the same key ViewProfile uses for
                // off.
                if (!cfg.On)
                {
                    patternType = 8;
                }
                // _AreaSelects and _Color are narrowed to this one area so that SetColorIndex and
                // RefreshStyle act on it alone; the selection is reset to null after the loop.
                _AreaSelects = new int[] { i };
                _Color = clr;
                // customColors is sized 8, matching nColors as ViewProfile sets it up. It takes the
                // area's first nColors.Length colours and becomes the custom colour list for that
                // area's style.
                var customColors = new uint[8];
                for (int j = 0; j < nColors.Length; j++)
                {
                    customColors[j] = cfg.clrArray[j];
                }
                lstCustomClr[cfg.Style] = customColors;
                SetColorIndex(cfg.Style, cfg.CmbIndex);
                RefreshStyle(patternType);
            }
            // Clearing the selection puts later handlers back into all-areas mode.
            _AreaSelects = null;
            if (Is3Ring())
            {
                // The ring control is disabled while cfgs[0] uses style 11, 0, -1 or 6.
                N3RingControl.IsEnabled = cfgs[0].Style != 11 && cfgs[0].Style != 0 && cfgs[0].Style != -1 && cfgs[0].Style != 6;
            }
            if (Is3RingWithBk())
            {
                N3RingWithBKControl.IsEnabled = cfgs[0].Style != 11 && cfgs[0].Style != 0 && cfgs[0].Style != -1 && cfgs[0].Style != 6;
            }
            if (IsN40())
            {
                // Enabling follows _Style, which ViewProfile took from the main config.
                N40Control.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;

                // Ids 31, 32 and 33 are given the colour list of cfgs[1]. The clone keeps the
                // rearranging below off the stored config.
                int[] circleAreas = new int[] { 31, 32, 33 };
                LedCfg lf = cfgs[1].Clone();
                // For style 5 the list is rearranged on the clone: the first colour moves to slot
                // 1, slot 0 becomes white (0xffffff), and a count of 2 is passed. For example,
                // {red, green, ...} becomes {white, red, ...}.
                if (lf.Style == 5)
                {
                    lf.clrArray[1] = lf.clrArray[0];
                    lf.clrArray[0] = 0xffffff;
                    SetAreaColorList(circleAreas, lf.clrArray, 2);
                }
                else
                    SetAreaColorList(circleAreas, lf.clrArray, lf.ColorIndex);
                // Areas 4 to 6 are painted here, each from cfgs[area + 1]. Styles 1, 2, 4 and 8
                // fill the shape with the single Color, style 5 gets the white-first two-colour
                // list, and any other style gets its own list with ColorIndex.
                int[] lcdAreas = new int[] { 4, 5, 6 };
                for (int i = 0; i < lcdAreas.Length; i++)
                {
                    LedCfg cfg = cfgs[lcdAreas[i] + 1].Clone();
                    if (new int[] { 1, 2, 4, 8 }.Contains(cfg.Style))
                    {
                        shapes[lcdAreas[i]].Fill = new SolidColorBrush(Color.FromRgb((byte)(cfg.Color >> 16), (byte)((cfg.Color >> 8) & 0xff), (byte)(cfg.Color & 0xff)));
                    }
                    else if (cfg.Style == 5)
                    {
                        cfg.clrArray[1] = cfg.clrArray[0];
                        cfg.clrArray[0] = 0xffffff;
                        SetAreaColorList(new int[] { lcdAreas[i] }, cfg.clrArray, 2);
                    }
                    else
                        SetAreaColorList(new int[] { lcdAreas[i] }, cfg.clrArray, cfg.ColorIndex);
                }
            }
            if (IsN407TAM())
            {
                N407TAMControl.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;

                // Same handling as the N40 block, using ids 30 to 32 and areas 3 to 5.
                int[] circleAreas = new int[] { 30, 31, 32 };
                LedCfg lf = cfgs[1].Clone();
                if (lf.Style == 5)
                {
                    lf.clrArray[1] = lf.clrArray[0];
                    lf.clrArray[0] = 0xffffff;
                    SetAreaColorList(circleAreas, lf.clrArray, 2);
                }
                else
                    SetAreaColorList(circleAreas, lf.clrArray, lf.ColorIndex);
                int[] lcdAreas = new int[] { 3, 4, 5 };
                for (int i = 0; i < lcdAreas.Length; i++)
                {
                    LedCfg cfg = cfgs[lcdAreas[i] + 1].Clone();
                    if (new int[] { 1, 2, 4, 8 }.Contains(cfg.Style))
                    {
                        shapes[lcdAreas[i]].Fill = new SolidColorBrush(Color.FromRgb((byte)(cfg.Color >> 16), (byte)((cfg.Color >> 8) & 0xff), (byte)(cfg.Color & 0xff)));
                    }
                    else if (cfg.Style == 5)
                    {
                        cfg.clrArray[1] = cfg.clrArray[0];
                        cfg.clrArray[0] = 0xffffff;
                        SetAreaColorList(new int[] { lcdAreas[i] }, cfg.clrArray, 2);
                    }
                    else
                        SetAreaColorList(new int[] { lcdAreas[i] }, cfg.clrArray, cfg.ColorIndex);
                }
            }

            if (IsN407TAE())
            {
                N407TAEControl.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;

                // Like the blocks above, style 5's white is put in front on a clone, so the
                // stored colours stay as they are.
                LedCfg lf = cfgs[1].Clone();
                if (lf.Style == 5)
                {
                    lf.clrArray[1] = lf.clrArray[0];
                    lf.clrArray[0] = 0xffffff;
                }
                // Ids 27, 28 and 29 take the first area's colour list with its ColorIndex; unlike
                // the blocks above, no per-area shapes are painted here.
                int[] circleAreas = new int[] { 27, 28, 29 };
                SetAreaColorList(circleAreas, lf.clrArray, lf.ColorIndex);
            }

            // Once painting is done, all areas are selected again and the fan colours are
            // refreshed.
            SelectedAllArea();
            ViewFanColor();
        }

        /// <summary>
        /// Loads one config into the main controls and fields: the style, the colour, the
        /// brightness and speed sliders, the direction buttons, the custom colour list and the area
        /// selection. It then highlights the matching pattern button. Negative styles drive
        /// cb_monitoring_item from CmbIndex; any other style resets lstCardStyle for the current
        /// card to -1.
        /// </summary>
        private void ViewProfile(LedCfg led)
        {
            _Style = led.Style;
            _Color = led.Color;
            sliderBright.Value = led.Bright;
            sliderSpeed.Value = led.Speed;
            _ColorIndex = led.ColorIndex;
            ViewDirction(led.Style, led.Angle);
            if (led.Style < 0)
            {// CPU Temp / Fan Speed
                cb_monitoring_item.SelectedIndex = led.CmbIndex;
                UpdateMonitorText(led.CmbIndex);
            }
            else
            {
                lstCardStyle[Vga_Controler.CurrentId] = -1;
            }

            // nColors and ncs both take the first 8 colours of clrArray. ncs is stored as the
            // custom list for this style, and nColors is replaced by a separate copy, so later
            // edits to one don't reach the other.
            nColors = new uint[8];
            var ncs = new uint[8];
            for (int i = 0; i < nColors.Length; i++)
            {
                ncs[i] = nColors[i] = led.clrArray[i];
            }
            nColors = ncs.Clone() as uint[];
            lstCustomClr[led.Style] = ncs;
            // Global configs, and those with Area 0, select every area (null). Otherwise Area is
            // 1-based; for example, Area 3 selects area index 2.
            if (led.GlobalClr || led.Area == 0)
            {
                _AreaSelects = null;
            }
            else
            {
                _AreaSelects = new int[] { led.Area - 1 };
            }
            SetColorControlColor(_Color);
            int patternType = Styles.FirstOrDefault(s => s.Value == led.Style).Key;
            // An off config overrides the style key with 8 before the pattern button is chosen.
            if (!led.On)
            {
                patternType = 8;
            }
            this.SetColorIndex(led.Style, led.CmbIndex);
            RefreshStyle(patternType);

            // Pattern buttons are rebuilt for the current LED id across all areas, and then the
            // button for patternType is marked selected.
            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), AREA.All, false);
            Pattern_Obj.Set_But_Selected(patternType);
        }

        /// <summary>
        /// Toggles between the profile combo and the rename box. On entering edit mode, the box is
        /// filled with the selected profile's name.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            if (cmbProfile.Visibility == Visibility.Collapsed)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
            }
            else
            {
                cmbProfile.Visibility = Visibility.Collapsed;
                ProfileEdit.Visibility = Visibility.Visible;
                this.txtProfile.Text = items[cmbProfile.SelectedIndex].Name;
            }
        }

        /// <summary>
        /// Renames the selected profile. A blank name is rejected, an unchanged name just closes
        /// the editor, and a name already in lstProfileName is rejected, so two profiles never
        /// share a name this way. On success, both name lists, the stored list and the stored
        /// profile are updated.
        /// </summary>
        private void SaveProfileName_Click(object sender, RoutedEventArgs e)
        {
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            var newName = txtProfile.Text.Trim();
            if (string.IsNullOrEmpty(newName))
            {
                MessageBox.Show((string)FindResource("ProfileNameCannotEmpty"));
                return;
            }
            var selectIndex = cmbProfile.SelectedIndex;
            var oldName = items[cmbProfile.SelectedIndex].Name;
            if (oldName == newName)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
                return;
            }
            if (lstProfileName.Contains(newName))
            {
                MessageBox.Show((string)FindResource("ProfileNameWasExsit"));
                return;
            }
            items[selectIndex].Name = newName;

            // lstProfileName is indexed like the combo list, so the same position is updated.
            lstProfileName[selectIndex] = newName;
            // Setting ItemsSource to null first forces the combo to redisplay the changed Name,
            // because the list object itself is the same.
            cmbProfile.ItemsSource = null;
            cmbProfile.ItemsSource = items;
            Vga_Controler.Profile.UpdateList(lstProfileName, selectIndex, "Leds");
            Vga_Controler.Profile.Rename(oldName, "Leds", newName);
            cmbProfile.Visibility = Visibility.Visible;
            ProfileEdit.Visibility = Visibility.Collapsed;


            // Reassigning ItemsSource clears the selection, so the selection is restored here.
            cmbProfile.SelectedIndex = selectIndex;
        }
        /// <summary>
        /// Sends the current controls to the hardware first, then saves settings under the selected
        /// profile and marks it as current in the stored list.
        /// </summary>
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            Apply(true, true, false);

            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(settings, items[cmbProfile.SelectedIndex].Name);
            Vga_Controler.Profile.UpdateList(lstProfileName, cmbProfile.SelectedIndex, "Leds");
        }

        /// <summary>
        /// Writes settings to a .vled.dat file the user chooses. Cancelling the dialog leaves
        /// everything unchanged.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sd = new SaveFileDialog();
            sd.Filter = "Profile files (*.vled.dat)|*.vled.dat";
            if (sd.ShowDialog() != true)
                return;
            Profile.Export(settings, sd.FileName);
            MessageBox.Show((string)FindResource("ExportSuccess"));
        }

        /// <summary>
        /// Reverts to the stored version of the selected profile, dropping unsaved edits, and
        /// reapplies it. For the ring boards, Apply is used even when GlobalClr is false.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            settings = OnReset();
            ViewProfile(setting);
            ViewAreaColor(settings);

            if (setting.GlobalClr || Is3RingWithBk() || Is3Ring())
            {
                Apply(false, false, true);
            }
            else
            {
                ApplyArea(settings);
            }
        }

        /// <summary>
        /// Reloads the stored settings for a profile. With nDeviceId 0 or more, it makes sure
        /// Vga_Controler.Profile exists for sProfileId (by default Vga_Controler.ProfileId) and
        /// uses the list's current profile. With the default -1, it uses the profile selected in
        /// the combo and refreshes the view for the current card. When the stored data has no first
        /// entry, defaults are built.
        /// </summary>
        public LedCfg[] OnReset(int nDeviceId = -1, string sProfileId = "")
        {
            if (string.IsNullOrEmpty(sProfileId))
            {
                sProfileId = Vga_Controler.ProfileId;
            }
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            string profile = "";
            if (nDeviceId >= 0)
            {
                int currentItem = 0;
                if (Vga_Controler.Profile == null)
                    Vga_Controler.Profile = new Profile(sProfileId);
                Vga_Controler.Profile.List(ref lstProfileName, ref currentItem, "Leds");
                // currentItem comes back from List as the index of the current profile.
                profile = lstProfileName[currentItem];
            }
            else
            {
                nDeviceId = Vga_Controler.CurrentId;
                profile = items[cmbProfile.SelectedIndex].Name;
                RefreshView(DeviceControl.LedId(Vga_Controler.CurrentId));
            }
            // A failed read or a null settings[0] means nothing usable was stored, so every
            // entry is filled with defaults.
            if (!Vga_Controler.Profile.Get(ref settings, profile) || settings[0] == null)
            {
                for (int i = 0; i < settings.Length; i++)
                {
                    settings[i] = DefaultProfile(i);
                }
            }
            this.setting = settings[0].Clone();
            return settings;
        }

        /// <summary>
        /// Replaces every entry with DefaultProfile, resets the colour-shift choice to its first
        /// item, redraws and applies. Nothing is written to the stored profile here; BtnApply_Click
        /// does that.
        /// </summary>
        private void btndefault_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < settings.Length; i++)
            {
                settings[i] = DefaultProfile(i);
            }
            this.setting = settings[0].Clone();

            this.cb_ColorShift.SelectedIndex = 0;
            ViewProfile(setting);
            ViewAreaColor(settings);
            Apply(false, true, false);
        }

        /// <summary>
        /// Loads settings from a .vled.dat file, shows them, saves them over the selected profile
        /// and applies them. A wait cursor is shown in the meantime.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Profile files (*.vled.dat)|*.vled.dat";
            if (ofd.ShowDialog() != true)
                return;
            // The previous override is kept so it can be put back afterwards rather than simply
            // cleared.
            System.Windows.Input.Cursor tempCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            Profile.Import(ref settings, ofd.FileName);

            ViewProfile(settings[0]);
            ViewAreaColor(settings);
            this.setting = settings[0].Clone();
            var items = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(settings, items[cmbProfile.SelectedIndex].Name);
            if (setting.GlobalClr)
            {
                Apply(false, true, false);
            }
            else
            {
                ApplyArea(settings);
            }
            System.Windows.Input.Mouse.OverrideCursor = tempCursor;
            MessageBox.Show((string)FindResource("ImportSuccess"));
        }

        /// <summary>
        /// Sends each area's config (entries 1 onward) to the current card's LEDs one at a time,
        /// with a 100 ms pause between writes. At most Area.Length entries go out; for example, 7
        /// configs and 4 shapes send entries 1 to 4. Each entry's Mode is set to
        /// DeviceControl.nLcdMode before it is sent.
        /// </summary>
        private void ApplyArea(LedCfg[] cfgs)
        {
            var Area = GetColorArea();
            // The background thread lets the handler return at once instead of blocking the UI
            // through the pauses.
            new Thread(() =>
            {
                for (int i = 1; i < cfgs.Length && i <= Area.Length; i++)
                {
                    cfgs[i].Mode = DeviceControl.nLcdMode;
                    DeviceControl.Led(Vga_Controler.CurrentId).Set(new LedCfg[] { cfgs[i] }, false);
                    Thread.Sleep(100);
                }
            }).Start();
        }

        /// <summary>
        /// Sets the direction toggle buttons from a stored Angle, and the codes depend on the
        /// style. Style 7 uses 0 and 1, style 5 uses 3 and 4, style 6 uses the same codes swapped,
        /// and style 11 uses the tri-colour buttons. Negative angles count as 0, and other styles
        /// leave the buttons untouched.
        /// </summary>
        private void ViewDirction(int nStyle, int nDirt)
        {
            if (nDirt < 0)
            {
                nDirt = 0;
            }
            if (nStyle == 7)
            {
                this.btn_Clock.IsChecked = nDirt == 0;
                this.btn_AntiClock.IsChecked = nDirt == 1;
            }
            else if (nStyle == 5)
            {
                this.btn_Clock.IsChecked = nDirt == 3;
                this.btn_AntiClock.IsChecked = nDirt == 4;
            }
            else if (nStyle == 6)
            {
                this.btn_Clock.IsChecked = nDirt == 4;
                this.btn_AntiClock.IsChecked = nDirt == 3;
            }
            else if (nStyle == 11)
            {
                this.btn_Clock_TriColor.IsChecked = nDirt == 4;
                this.btn_AntiClock_TriColor.IsChecked = nDirt == 3;
            }
        }

        /// <summary>
        /// Reads the toggle buttons back into the angle code for the style, the codes ViewDirction
        /// shows, so style 6 with btn_Clock checked gives 4. A null or unchecked button gives the
        /// other code; for example, style 5 with btn_Clock unchecked gives 4. Styles not listed
        /// give 0.
        /// </summary>
        private int GetDirction(int nStyle)
        {
            if (nStyle == 7)
            {
                return this.btn_Clock.IsChecked == true ? 0 : 1;
            }
            else if (nStyle == 5)
            {
                return this.btn_Clock.IsChecked == true ? 3 : 4;
            }
            else if (nStyle == 6)
            {
                return this.btn_Clock.IsChecked == true ? 4 : 3;
            }
            else if (nStyle == 11)
            {
                return this.btn_AntiClock_TriColor.IsChecked == true ? 3 : 4;
            }
            return 0;
        }

        /// <summary>
        /// Turns the area selection into the area list used on the N40, N407TAM and N407TAE boards.
        /// Indices below the board's threshold are kept as they are: 3 when the LED id's low byte
        /// is 0x15, 6 for 0x14, and 7 otherwise. An index at or above the threshold is a fan slot:
        /// it adds area 0 once and, when cfg is given, writes cfg.Color into fanClrArray at the
        /// index minus the threshold. For example, on the 0x15 board {1, 4} gives {1, 0} and sets
        /// fanClrArray[1]. Other boards get a plain copy of _AreaSelects.
        /// </summary>
        private int[] GetAreas(LedCfg cfg)
        {
            int[] clone = _AreaSelects.Clone() as int[];
            if (IsN40() || IsN407TAM() || IsN407TAE())
            {
                List<int> areas = new List<int>();
                if (cfg != null)
                    cfg.fanClrArray = settings[1].fanClrArray.Clone() as uint[];
                for (int i = 0; i < clone.Length; i++)
                {
                    if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAE_Series)
                    {
                        if (clone[i] < 3)
                        {
                            areas.Add(clone[i]);
                        }
                        else
                        {
                            {
                                if (!areas.Contains(0))
                                    areas.Add(0);
                            }
                        }
                        if (clone[i] >= 3 && cfg != null)
                        {
                            cfg.fanClrArray[clone[i] - 3] = cfg.Color;
                        }
                    }
                    else if ((DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff) == (int)DeviceDefs.LgId.N407TAM_Series)
                    {
                        if (clone[i] < 6)
                        {
                            areas.Add(clone[i]);
                        }
                        else
                        {
                            {
                                if (!areas.Contains(0))
                                    areas.Add(0);
                            }
                        }
                        if (clone[i] >= 6 && cfg != null)
                        {
                            cfg.fanClrArray[clone[i] - 6] = cfg.Color;
                        }
                    }
                    else
                    {//N40
                        if (clone[i] < 7)
                        {
                            areas.Add(clone[i]);
                        }
                        else
                        {
                            {
                                if (!areas.Contains(0))
                                    areas.Add(0);
                            }
                        }
                        if (clone[i] >= 7 && cfg != null)
                        {
                            cfg.fanClrArray[clone[i] - 7] = cfg.Color;
                        }
                    }
                }
                clone = areas.ToArray();
            }
            return clone;
        }

        /// <summary>
        /// True when the area list for those boards includes area 0, whether it was picked directly
        /// or added through a fan slot. Passing null keeps GetAreas from touching any fanClrArray.
        /// </summary>
        private bool IsFanSelect()
        {
            if (IsN40() || IsN407TAM() || IsN407TAE())
            {
                return Array.IndexOf<int>(GetAreas(null), 0) >= 0;
            }
            return false;
        }

        /// <summary>
        /// Brings the area selection and the area controls into line with _Style. On the ring
        /// boards, style 11 or -1 clears the selection to all areas at full opacity. The N40-family
        /// controls are enabled unless the style is 13, -1, 0, 6, 10 or 9. On cards with an LCD,
        /// the selection is rebuilt from the shapes, and dimmed shapes show which areas are left
        /// out.
        /// </summary>
        private void CheckModeUpdate(bool bStyleChange = false)
        {
            if (Is3Ring())
            {
                // Only a selection whose first index is below 3 is adjusted. More than 3 areas
                // snaps to areas 0 to 3, and on a style change a smaller selection snaps to the
                // first three areas; the chosen areas are shown at full opacity.
                if (_AreaSelects != null && _AreaSelects[0] < 3)
                {
                    if (_Style == 11)
                    {
                        _AreaSelects = null;
                    }
                    else if (_AreaSelects.Length > 3)
                    {
                        _AreaSelects = new[] { 0, 1, 2, 3 };
                        _N3RingAreas[0].Opacity = 1;
                        _N3RingAreas[1].Opacity = 1;
                        _N3RingAreas[2].Opacity = 1;
                        _N3RingAreas[3].Opacity = 1;
                    }
                    else if (bStyleChange)
                    {
                        _AreaSelects = new[] { 0, 1, 2 };
                        _N3RingAreas[0].Opacity = 1;
                        _N3RingAreas[1].Opacity = 1;
                        _N3RingAreas[2].Opacity = 1;
                    }
                }
                if (_Style == 11 || _Style == -1)
                {
                    _AreaSelects = null;
                    _N3RingAreas[0].Opacity = 1;
                    _N3RingAreas[1].Opacity = 1;
                    _N3RingAreas[2].Opacity = 1;
                    _N3RingAreas[3].Opacity = 1;
                }
                N3RingControl.IsEnabled = _Style != 11 && _Style != -1 && _Style != 0 && _Style != 6;
            }
            if (Is3RingWithBk())
            {
                // Same rules with five areas: more than 4 selected snaps to areas 0 to 4.
                if (_AreaSelects != null && _AreaSelects[0] < 3)
                {
                    if (_Style == 11)
                    {
                        _AreaSelects = null;
                    }
                    else if (_AreaSelects.Length > 4)
                    {
                        _AreaSelects = new[] { 0, 1, 2, 3, 4 };
                        _N3RingWithBKAreas[0].Opacity = 1;
                        _N3RingWithBKAreas[1].Opacity = 1;
                        _N3RingWithBKAreas[2].Opacity = 1;
                        _N3RingWithBKAreas[3].Opacity = 1;
                        _N3RingWithBKAreas[4].Opacity = 1;
                    }
                    else if (bStyleChange)
                    {
                        _AreaSelects = new[] { 0, 1, 2 };
                        _N3RingWithBKAreas[0].Opacity = 1;
                        _N3RingWithBKAreas[1].Opacity = 1;
                        _N3RingWithBKAreas[2].Opacity = 1;
                    }
                }
                if (_Style == 11 || _Style == -1)
                {
                    _AreaSelects = null;
                    _N3RingWithBKAreas[0].Opacity = 1;
                    _N3RingWithBKAreas[1].Opacity = 1;
                    _N3RingWithBKAreas[2].Opacity = 1;
                    _N3RingWithBKAreas[3].Opacity = 1;
                    _N3RingWithBKAreas[4].Opacity = 1;
                }
                N3RingWithBKControl.IsEnabled = _Style != 11 && _Style != -1 && _Style != 0 && _Style != 6;
            }
            if (IsN40() || IsN407TAM() || IsN407TAE())
            {
                // All three controls are set together, whichever of the boards is present.
                N40Control.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;
                N407TAMControl.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;
                N407TAEControl.IsEnabled = _Style != 13 && _Style != -1 && _Style != 0 && _Style != 6 && _Style != 10 && _Style != 9;

            }
            // On LCD cards, styles other than 1, 3, 5 and 7 leave out shapes tagged Lcd. Every
            // shape is dimmed to 0.3, and selected shapes that aren't tagged Lcd go back to full
            // opacity and are collected.
            if (DeviceControl.HasLcd(Vga_Controler.CurrentId) && !(new int[] { 1, 3, 5, 7 }).Contains(_Style))
            {
                var shapes = GetColorArea();
                List<int> selection = new List<int>();
                for (int i = 0; i < shapes.Length; i++)
                {
                    shapes[i].Opacity = 0.3;
                    if (_AreaSelects == null || _AreaSelects.Contains(i))
                    {
                        if (shapes[i]?.Tag?.ToString() != "Lcd")
                        {
                            selection.Add(i);
                            shapes[i].Opacity = 1;
                        }

                    }
                }
                // Styles -1, 0 and 6 ignore the selection and take every shape not tagged Lcd; for
                // example, tags {null, Lcd, null} give {0, 2}.
                if (_Style == -1 || _Style == 0 || _Style == 6)
                {
                    selection.Clear();
                    for (int i = 0; i < shapes.Length; i++)
                    {
                        if (shapes[i]?.Tag?.ToString() != "Lcd")
                        {
                            selection.Add(i);
                            shapes[i].Opacity = 1;
                        }
                    }
                }
                // The result becomes an explicit selection, so _AreaSelects is never null after
                // this branch.
                _AreaSelects = selection.ToArray();
            }
            else if (DeviceControl.HasLcd(Vga_Controler.CurrentId) && (new int[] { 1, 3, 5, 7 }).Contains(_Style))
            {
                // For styles 1, 3, 5 and 7, Lcd shapes can be selected like any other shape, and a
                // null selection takes every shape.
                var shapes = GetColorArea();
                List<int> selection = new List<int>();
                for (int i = 0; i < shapes.Length; i++)
                {
                    shapes[i].Opacity = 0.3;
                    if (_AreaSelects == null || _AreaSelects.Contains(i))
                    {
                        shapes[i].Opacity = 1;
                        selection.Add(i);
                    }
                }
                _AreaSelects = selection.ToArray();
            }
        }
    }
}
