/*
 * Drives a WPF page that tunes an AMD card through Vga_Controler.Current in one of three modes,
 * keeps the choices in named profiles, and shows live sensor statistics. One working OcSetting,
 * setting, is shared by every handler. LoadProfile or Import fills it, ViewProfile renders it and
 * picks the mode layout, the LostFocus and step handlers write manual values into it, and Apply
 * sends it to the card before OnApply stores it under the selected profile name. Automatic and
 * preset choices live in separate fields until Apply copies them into setting. A two-second
 * DispatcherTimer started in LoadDevice polls monitor data and keeps running minimum, maximum and
 * average values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using QuavaLor;
using GvComApp;
using System.Windows.Threading;

namespace ucVga.Views
{
    /// <summary>
    /// Interaction logic for OCPage4AMD.xaml
    /// </summary>
    public partial class OCPage4AMD : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Profile names in stored order. Position i matches combo item i, while the combo holds
        /// one extra trailing add-profile item that has no entry here.
        /// </summary>
        List<string> lstProfileName = new List<string>();
        /// <summary>
        /// Combo item. Name is shown in the list and Index is bound to the delete button's Tag.
        /// Index must therefore equal the item's position, which UpdateCmbProfile restores after
        /// inserts and deletes.
        /// </summary>
        private class ProfileNames
        {
            private string name;
            private int index;
            public string Name { get => name; set => name = value; }
            public int Index { get => index; set => index = value; }
        }
        /// <summary>
        /// Working copy of the profile being shown and edited. Mode switches, Reset, Import,
        /// Default and profile selection replace it, and OnApply persists it.
        /// </summary>
        QuavaLor.OcSetting setting = new QuavaLor.OcSetting();
        GvDisplay.ParamRange _range = new GvDisplay.ParamRange();
        int _GpuClk;
        int _MemClk;
        int _Power;
        int _Temp;
        int _Vol;
        /// <summary>
        /// Cached from the card in LoadDevice. The up and down buttons read only its Step values,
        /// while clamping reads the card's Range afresh.
        /// </summary>
        GvDisplay.SettingRange _Range;
        GvDisplay.SettingRange _allRange = new GvDisplay.SettingRange();
        public DispatcherTimer timer;
        bool bSetting = false;
        /// <summary>
        /// Index of the profile whose values are loaded. DropDownClosed compares against it, so
        /// picking the same profile again does not reload it and drop unsaved edits.
        /// </summary>
        int _CurrentProfile = 0;
        int nMaxGpuClk = 0;
        /// <summary>
        /// Minimums start at 9999999 and maximums at 0, so the first sample replaces both.
        /// </summary>
        int nMinGpuClk = 9999999;
        /// <summary>
        /// Averages are kept as doubles by UpdateMonitor and truncated to int only for display.
        /// </summary>
        double nAvgGpuClk = 0;
        int nMaxMemClk = 0;
        int nMinMemClk = 9999999;
        double nAvgMemClk = 0;
        int nMaxGpuVol = 0;
        int nMinGpuVol = 9999999;
        double nAvgGpuVol = 0;
        int nMaxGpuUsage = 0;
        int nMinGpuUsage = 9999999;
        double nAvgGpuUsage = 0;
        int nMaxGpuTemp = 0;
        int nMinGpuTemp = 9999999;
        double nAvgGpuTemp = 0;
        /// <summary>
        /// Automatic and preset choices picked on the page. Apply reads them, and ViewProfile
        /// resets them from each profile it shows.
        /// </summary>
        GVDISP_CLOCK_AUTO_ID Automatic_Tuning_Mode_Value;
        GVDISP_CLOCK_PRESET_ID Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.BALANCED;

        /// <summary>
        /// Builds the XAML tree, then sets the WPF AppContext switch that selects pointer-message
        /// based stylus and touch input.
        /// </summary>
        public OCPage4AMD()
        {
            InitializeComponent();
            AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);
        }

        /// <summary>
        /// Device setup waits for Loaded so the named controls and resources exist; LoadDevice runs
        /// each time this event fires.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDevice();
        }
        /// <summary>
        /// Merges the string dictionary for the given culture. zh-CN and zh-TW get their own files,
        /// and every other culture gets eng.xaml. A dictionary is added on every call, and WPF
        /// searches merged dictionaries from last to first, so the most recently added language
        /// wins.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            string langFile = "eng.xaml";
            if (CurrentUICulture == "en-US")
            {
                langFile = "eng.xaml";
            }
            else if (CurrentUICulture == "zh-CN")
            {
                langFile = "chs.xaml";
            }
            else if (CurrentUICulture == "zh-TW")
            {
                langFile = "cht.xaml";
            }
            // The pack URI loads the dictionary compiled into the ucVga assembly under its Lang
            // folder.
            ResourceDictionary language = new ResourceDictionary
            {
                Source = new Uri(
                        "pack://application:,,,/ucVga;component/Lang/" + langFile,
                        UriKind.Absolute)
            };
            this.Resources.MergedDictionaries.Add(language);
        }
        /// <summary>
        /// Reads the OC4AMD profile names and current index from the store, rebuilds the combo with
        /// a trailing AddProfiles entry, and returns the current profile's setting. FindResource
        /// needs the language dictionary, so UICulture must run first. If Get fails or leaves
        /// GpuTuning null, the result falls back to automatic tuning with the default auto value,
        /// so ViewProfile always has a GpuTuning to read.
        /// </summary>
        public QuavaLor.OcSetting LoadProfile()
        {
            QuavaLor.OcSetting setting = new QuavaLor.OcSetting();
            // The store is opened with Vga_Controler.ProfileId, and this page's names are listed
            // under the OC4AMD group.
            QuavaLor.Profile profile = new QuavaLor.Profile(Vga_Controler.ProfileId);
            int nCurrentProfile = 0;
            // Fills lstProfileName by ref and reports which stored profile is current.
            profile.List(ref lstProfileName, ref nCurrentProfile, "OC4AMD");
            _CurrentProfile = nCurrentProfile;
            List<ProfileNames> comboItemsSource = new List<ProfileNames>();

            for (int i = 0; i < lstProfileName.Count; i++)
            {
                ProfileNames profileItem = new ProfileNames();
                profileItem.Name = lstProfileName[i];
                profileItem.Index = i;
                comboItemsSource.Add(profileItem);
            }

            // The last item is the add-profile sentinel, and its Index equals the number of real
            // profiles. For example, 3 profiles get indexes 0 to 2 and the sentinel gets 3.
            // DropDownClosed and DeleteButton_Click detect the sentinel by that last position.
            ProfileNames addprofile = new ProfileNames();
            addprofile.Name = (string)FindResource("AddProfiles");
            addprofile.Index = lstProfileName.Count;
            comboItemsSource.Add(addprofile);

            cmbProfile.ItemsSource = comboItemsSource;
            // Programmatic selection does not raise DropDownClosed, so this only marks the current
            // profile in the list.
            cmbProfile.SelectedIndex = nCurrentProfile;

            // The profile is looked up by name, not index. If the read fails, the new OcSetting is
            // patched below to automatic default.
            if (!profile.Get(ref setting, lstProfileName[nCurrentProfile]))
            {
                GvDisplay.GpuTuning gpuTuning = new GvDisplay.GpuTuning();
                gpuTuning.tuningType = GVDISP_CLOCK_TUNING_ID.AUTO;
                gpuTuning.autoVal = GVDISP_CLOCK_AUTO_ID.DEFAULT;
                setting.GpuTuning = gpuTuning;
            }
            // A stored profile may carry no GpuTuning. ViewProfile and Apply dereference it, so it
            // gets the same automatic default.
            if (setting.GpuTuning == null)
            {
                GvDisplay.GpuTuning gpuTuning = new GvDisplay.GpuTuning();
                gpuTuning.tuningType = GVDISP_CLOCK_TUNING_ID.AUTO;
                gpuTuning.autoVal = GVDISP_CLOCK_AUTO_ID.DEFAULT;
                setting.GpuTuning = gpuTuning;
            }
            return setting;
        }
        /// <summary>
        /// Sets up the page for the current card. Nothing happens, not even the monitor timer, when
        /// there is no card or it is not AMD. Order matters: the language must be merged before
        /// LoadProfile resolves AddProfiles, and the profile is shown before support checks reveal
        /// the tuning buttons.
        /// </summary>
        public void LoadDevice()
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            if (!Vga_Controler.Current.IsAmdCard)
            {
                return;
            }
            // A DispatcherTimer raises Tick on the UI thread, so MonitorTimer can write to the
            // text blocks directly. The page loads again each time its tab is shown, so the
            // earlier timer is stopped first.
            timer?.Stop();
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(MonitorTimer);
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Start();

            Device_name_text.Text = Vga_Controler.Current.info.Modelname;
            UICulture(Vga_Controler.sCurrent_lang);
            // The loaded setting becomes the working copy and is rendered, which also picks the
            // mode layout.
            setting = LoadProfile();
            ViewProfile(setting);

            // GetTuningSupport fills the list with the automatic values the card accepts. The
            // buttons start collapsed in XAML and only supported ones are shown.
            List<int> supports = new List<int>();
            Vga_Controler.Current.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.AUTO, supports);
            if (supports.Contains((int)GVDISP_CLOCK_AUTO_ID.DEFAULT))
            {
                btn_AutomaticTuning_Default.Visibility = Visibility.Visible;
            }
            if (supports.Contains((int)GVDISP_CLOCK_AUTO_ID.OVERGCLK))
            {
                btn_AutomaticTuning_OverclockGPU.Visibility = Visibility.Visible;
            }
            if (supports.Contains((int)GVDISP_CLOCK_AUTO_ID.UNDERVOLT))
            {
                btn_AutomaticTuning_UndervoltGPU.Visibility = Visibility.Visible;
            }
            if (supports.Contains((int)GVDISP_CLOCK_AUTO_ID.OVERVRAM))
            {
                btn_AutomaticTuning_OverclockVRAM.Visibility = Visibility.Visible;
            }

            // Preset support is checked with the enum values cast to int, so a preset missing from
            // the list keeps its button collapsed.
            List<int> presetSupports = new List<int>();
            Vga_Controler.Current.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.PRESET, presetSupports);
            if (presetSupports.Contains((int)GVDISP_CLOCK_PRESET_ID.POWERSAVER))
            {
                btn_PresetTuning_PowerSaver.Visibility = Visibility.Visible;
            }
            if (presetSupports.Contains((int)GVDISP_CLOCK_PRESET_ID.QUIET))
            {
                btn_PresetTuning_Quiet.Visibility = Visibility.Visible;
            }
            if (presetSupports.Contains((int)GVDISP_CLOCK_PRESET_ID.BALANCED))
            {
                btn_PresetTuning_Balanced.Visibility = Visibility.Visible;
            }
            if (presetSupports.Contains((int)GVDISP_CLOCK_PRESET_ID.TURBO))
            {
                btn_PresetTuning_Turbo.Visibility = Visibility.Visible;
            }
            if (presetSupports.Contains((int)GVDISP_CLOCK_PRESET_ID.RAGE))
            {
                btn_PresetTuning_Rage.Visibility = Visibility.Visible;
            }
            // Stored last. The step buttons read Step from it, so they depend on LoadDevice having
            // reached this line.
            _Range = Vga_Controler.Current.Range;
        }

        /// <summary>
        /// Updates the running statistics from one sample. Min and max track the extremes. Each
        /// average is halved together with the new sample, so the newest reading weighs one half,
        /// the one before it a quarter, and so on. For example, starting at 0, GPU clock samples of
        /// 1000 and 1200 give averages of 500 and then 850. GpuVol is cast to int before it is
        /// stored.
        /// </summary>
        private void UpdateMonitor(QuavaLor.GvDisplay.Monitor data)
        {
            if (data.GpuClk > nMaxGpuClk) nMaxGpuClk = data.GpuClk;
            if (data.GpuClk < nMinGpuClk) nMinGpuClk = data.GpuClk;
            nAvgGpuClk = (nAvgGpuClk + data.GpuClk) / 2;

            if (data.MemClk > nMaxMemClk) nMaxMemClk = data.MemClk;
            if (data.MemClk < nMinMemClk) nMinMemClk = data.MemClk;
            nAvgMemClk = (nAvgMemClk + data.MemClk) / 2;

            if (data.GpuVol > nMaxGpuVol) nMaxGpuVol = (int)data.GpuVol;
            if (data.GpuVol < nMinGpuVol) nMinGpuVol = (int)data.GpuVol;
            nAvgGpuVol = (nAvgGpuVol + (int)data.GpuVol) / 2;

            if (data.GpuUsage > nMaxGpuUsage) nMaxGpuUsage = data.GpuUsage;
            if (data.GpuUsage < nMinGpuUsage) nMinGpuUsage = data.GpuUsage;
            nAvgGpuUsage = (nAvgGpuUsage + data.GpuUsage) / 2;

            if (data.Temperature > nMaxGpuTemp) nMaxGpuTemp = data.Temperature;
            if (data.Temperature < nMinGpuTemp) nMinGpuTemp = data.Temperature;
            nAvgGpuTemp = (nAvgGpuTemp + data.Temperature) / 2;

        }
        /// <summary>
        /// Runs every two seconds. It skips the sample while the page is hidden, so the statistics
        /// only cover time the page is on screen.
        /// </summary>
        private void MonitorTimer(object sender, EventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }

            if (!this.IsVisible)
            {
                return;
            }
            // The id list selects which readings GetMonitorData fills. The monitor object is sized
            // by the card's fan count before the call.
            int[] ids = new int[] { (int)GvDisplay.Perf.GpuClock, (int)GvDisplay.Perf.MemClock, (int)GvDisplay.Perf.GpuVoltage, (int)GvDisplay.Perf.GpuUsage, (int)GvDisplay.Perf.Temperature };
            QuavaLor.GvDisplay.Monitor monitor = new QuavaLor.GvDisplay.Monitor(Vga_Controler.Current.FanCount);
            Vga_Controler.Current.GetMonitorData(ids, ref monitor);
            // Statistics are updated before display, so the min, max and average shown include
            // this sample.
            UpdateMonitor(monitor);
            tb_GpuClk.Text = monitor.GpuClk.ToString();
            tb_MemClk.Text = monitor.MemClk.ToString();
            // Voltage values are divided by 1000 for the volts column; for example, 1125 shows as
            // 1.125.
            tb_GpuVol.Text = (monitor.GpuVol / 1000d).ToString();
            tb_GpuUsage.Text = monitor.GpuUsage.ToString();
            tb_GpuTemp.Text = monitor.Temperature.ToString();

            tb_GpuClkMin.Text = nMinGpuClk.ToString();
            tb_MemClkMin.Text = nMinMemClk.ToString();
            tb_GpuVolMin.Text = (nMinGpuVol / 1000d).ToString();
            tb_GpuUsageMin.Text = nMinGpuUsage.ToString();
            tb_GpuTempMin.Text = nMinGpuTemp.ToString();

            tb_GpuClkMax.Text = nMaxGpuClk.ToString();
            tb_MemClkMax.Text = nMaxMemClk.ToString();
            tb_GpuVolMax.Text = (nMaxGpuVol / 1000d).ToString();
            tb_GpuUsageMax.Text = nMaxGpuUsage.ToString();
            tb_GpuTempMax.Text = nMaxGpuTemp.ToString();

            // Averages are truncated toward zero for display; for example, 849.9 shows as 849.
            tb_GpuClkAvg.Text = ((int)nAvgGpuClk).ToString();
            tb_MemClkAvg.Text = ((int)nAvgMemClk).ToString();
            tb_GpuVolAvg.Text = ((int)nAvgGpuVol / 1000d).ToString();
            tb_GpuUsageAvg.Text = ((int)nAvgGpuUsage).ToString();
            tb_GpuTempAvg.Text = ((int)nAvgGpuTemp).ToString();
        }

        /// <summary>
        /// Applies the working setting to the card, then saves it under the selected profile's name
        /// and records that index as current in the store. Apply must run first because it writes
        /// the tuning values into setting that are saved here.
        /// </summary>
        private void OnApply(object sender, RoutedEventArgs e)
        {
            Apply();
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(setting, ProfileList[cmbProfile.SelectedIndex].Name);
            Vga_Controler.Profile.UpdateList(lstProfileName, cmbProfile.SelectedIndex, "OC4AMD");
           
        }

        /// <summary>
        /// Pushes setting to the card according to setting.nMode. Modes 0 and 1 run the
        /// ADLXGPUTUning.exe helper from the GvDll folder. Mode 2 reads the manual fields and calls
        /// SetTuning and SetPerformance directly. In every mode a fresh GpuTuning replaces
        /// setting.GpuTuning, so fields set by an earlier mode are not carried over. Any other
        /// nMode does nothing.
        /// </summary>
        private void Apply()
        {
            GvDisplay.GpuTuning gpuTuning = new GvDisplay.GpuTuning();
            string sGvDllPath = Path.Combine(DeviceControl.AssemblyDirectory, "GvDll\\ADLXGPUTUning.exe");
            if (setting.nMode == 0)
            {
                // The helper's arguments are the mode digit and the integer value of the automatic
                // choice, separated by a space.
                ExecUtil.Action(sGvDllPath, "0" + " " + ((int)Automatic_Tuning_Mode_Value).ToString());
                gpuTuning.autoVal = Automatic_Tuning_Mode_Value;
                setting.GpuTuning = gpuTuning;
            }
            else if (setting.nMode == 1)
            {
                // Same helper and argument format, with mode 1 and the integer value of the preset
                // choice.
                ExecUtil.Action(sGvDllPath, "1" + " " + ((int)Preset_Tuning_Mode_Value).ToString());
                gpuTuning.presetVal = Preset_Tuning_Mode_Value;
                setting.GpuTuning = gpuTuning;
            }
            else if (setting.nMode == 2)
            {
                // Card defaults are the fallback for each value the parse below does not reach.
                int nGPUClcMax = Vga_Controler.Current.GpuDefaultMaxClk;
                int nGPUClcMin = Vga_Controler.Current.GpuDefaultMinClk;
                int nVol = Vga_Controler.Current.VolDefault;
                int nPower = Vga_Controler.Current.PowerDefault;
                int nMemClk = Vga_Controler.Current.MemDefaultClk;
                GVDISP_CLOCK_VRAM_LEVEL_ID nMemoryTiming = GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_AUTO;
                // Text is parsed as float and truncated, so 1500.7 becomes 1500. The fields are
                // read in order, and an exception ends the block silently. On a failed field, the
                // fields before it keep their parsed values and the ones after it keep the
                // defaults. For example, an empty voltage box keeps the typed clocks but uses
                // default voltage, power, memory clock and timing.
                try
                {
                    nGPUClcMax = (int)Convert.ToSingle(tb_GPUClcMax.Text);
                    nGPUClcMin = (int)Convert.ToSingle(tb_GPUClkMin.Text);
                    nVol = (int)Convert.ToSingle(tb_PowerVol.Text);
                    nPower = (int)Convert.ToSingle(tb_PowerLimit.Text);
                    // The selection marker's opacity is the memory-method flag set by
                    // MemoryMethodChange and ViewProfile. A value of 1 means the max-frequency
                    // method; otherwise 0 is stored to mean the timing-level method.
                    if (btn_MemoryAdvanced_Selected.Opacity == 1)
                    {
                        nMemClk = (int)Convert.ToSingle(tb_MemoryAdvancedCtrl.Text);
                    }
                    else
                    {
                        nMemClk = 0;
                    }
                    // The selected item's Tag holds the timing level number from XAML and is cast
                    // to the enum.
                    nMemoryTiming = (GVDISP_CLOCK_VRAM_LEVEL_ID)(Convert.ToInt32(((ComboBoxItem)cb_MemoryTiming.SelectedItem).Tag.ToString()));
                }
                catch
                {
                }

                // Only the manual path sets tuningType. Clocks and timing level travel in
                // GpuTuning, and the memory clock goes in setting.MemClk. Voltage and power are
                // not copied here, because the LostFocus handlers already stored them in
                // setting.Vol and setting.Power.
                gpuTuning.tuningType = GVDISP_CLOCK_TUNING_ID.MANUAL;
                gpuTuning.nGpuClkMax = nGPUClcMax;
                gpuTuning.nGpuClkMin = nGPUClcMin;
                gpuTuning.vramLevel = nMemoryTiming;
                setting.GpuTuning = gpuTuning;
                setting.MemClk = nMemClk;
                if (Vga_Controler.Current != null)
                {
                    // Voltage, power and memory are only pushed when SetTuning reports success,
                    // and their own results are not checked.
                    if (Vga_Controler.Current.SetTuning(gpuTuning))
                    {
                        Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuVoltage, nVol, 0);
                        Vga_Controler.Current.SetPerformance(GvDisplay.Perf.Power, nPower, 0);
                        // A memory clock of 0 marks the timing-level method, so no memory
                        // frequency is sent.
                        if (nMemClk > 0)
                        {
                            Vga_Controler.Current.SetPerformance(GvDisplay.Perf.MemClock, nMemClk, 0);
                        }
                    }
                }
                
            }
        }
        #region Automatic_Tuning_Mode
        /// <summary>
        /// Switches the layout to automatic tuning, reloads the stored profile and forces nMode 0.
        /// Unsaved edits are dropped, and the mode is not stored until OnApply. ViewProfile then
        /// marks the chosen automatic button and repeats the layout.
        /// </summary>
        private void Automatic_Tuning_Mode_Click(object sender, RoutedEventArgs e)
        {
            btn_Automatic_Tuning_Mode.IsEnabled = false;
            btn_Preset_Tuning_Mode.IsEnabled = true;
            btn_Customize_Mode.IsEnabled = true;
            
            grid_Profiles.Visibility = Visibility.Collapsed;
            grid_Setting.Visibility = Visibility.Collapsed;
            grid_Column_Status.Width = new GridLength(1700);
            grid_Details.Width = new GridLength(0);
            grid_Status.Visibility = Visibility.Visible;
            grid_Status.Height = 800;
            grid_TuningGroup.Visibility = Visibility.Visible;
            wrap_AutomaticTuning.Visibility = Visibility.Visible;
            wrap_PresetTuning.Visibility = Visibility.Collapsed;
            setting = LoadProfile();
            setting.nMode = 0;
            ViewProfile(setting);
        }
        #endregion

        /// <summary>
        /// Same flow as the automatic handler, but for preset tuning with nMode 1.
        /// </summary>
        private void Preset_Tuning_Mode_Click(object sender, RoutedEventArgs e)
        {
            btn_Automatic_Tuning_Mode.IsEnabled = true;
            btn_Preset_Tuning_Mode.IsEnabled = false;
            btn_Customize_Mode.IsEnabled = true;

            grid_Profiles.Visibility = Visibility.Collapsed;
            grid_Setting.Visibility = Visibility.Collapsed;
            grid_Column_Status.Width = new GridLength(1700);
            grid_Details.Width = new GridLength(0);
            grid_Status.Visibility = Visibility.Visible;
            grid_Status.Height = 800;
            grid_TuningGroup.Visibility = Visibility.Visible;
            wrap_AutomaticTuning.Visibility = Visibility.Collapsed;
            wrap_PresetTuning.Visibility = Visibility.Visible;
            setting = LoadProfile();
            setting.nMode = 1;
            ViewProfile(setting);
        }

        /// <summary>
        /// Shows the profile bar and manual controls, reloads the stored profile and forces nMode
        /// 2. ViewProfile then fills the fields, substituting card defaults for zero values.
        /// </summary>
        private void btn_Customize_Mode_Click(object sender, RoutedEventArgs e)
        {
            btn_Automatic_Tuning_Mode.IsEnabled = true;
            btn_Preset_Tuning_Mode.IsEnabled = true;
            btn_Customize_Mode.IsEnabled = false;

            grid_Profiles.Visibility = Visibility.Visible;
            grid_Setting.Visibility = Visibility.Visible;
            grid_Details.Width = new GridLength(800);
            grid_Column_Status.Width = new GridLength(900);
            grid_Status.Visibility = Visibility.Visible;
            grid_TuningGroup.Visibility = Visibility.Collapsed;
            setting = LoadProfile();
            setting.nMode = 2;
            ViewProfile(setting);
        }

        /// <summary>
        /// Rejects any typed text containing a character other than 0 to 9, so no minus sign or
        /// decimal point can be typed.
        /// </summary>
        void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Rejects typed text that contains any of the characters \ / : * ? " &lt; &gt; | in a
        /// profile name.
        /// </summary>
        void tb_PreviewProfileInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[\\/:*?""<>|]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Writes the working setting, including unsaved edits, to a chosen .voc.dat file.
        /// Cancelling the dialog does nothing.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Profile files (*.voc.dat)|*.voc.dat";
            if (saveFileDialog.ShowDialog() != true)
                return;
            QuavaLor.Profile.Export(setting, saveFileDialog.FileName);
            MessageBox.Show((string)this.FindResource("ExportSuccess"));
        }

        /// <summary>
        /// Replaces the working setting from a .voc.dat file and shows it. It also stores it at
        /// once under the selected profile's name, overwriting that profile without Apply. The card
        /// itself is not changed until Apply.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Profile files (*.voc.dat)|*.voc.dat";
            if (openFileDialog.ShowDialog() != true)
                return;
            QuavaLor.Profile.Import(ref setting, openFileDialog.FileName);
            ViewProfile(setting);

            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(setting, ProfileList[cmbProfile.SelectedIndex].Name);
            MessageBox.Show((string)this.FindResource("ImportSuccess"));
        }

        /// <summary>
        /// Discards unsaved edits by reloading the current profile from the store, which also
        /// rebuilds the profile list.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            setting = LoadProfile();
            ViewProfile(setting);
        }

        /// <summary>
        /// Loads the automatic default setting, shows it and pushes it to the card at once, without
        /// saving it to any profile.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            setting = GetDefault();
            ViewProfile(setting);
            Apply();
        }
        /// <summary>
        /// Builds a new setting with automatic tuning at the default value. It also sets the mode
        /// buttons so automatic mode appears chosen.
        /// </summary>
        private QuavaLor.OcSetting GetDefault()
        {
            QuavaLor.OcSetting setting = new QuavaLor.OcSetting();
            btn_Automatic_Tuning_Mode.IsEnabled = false;
            btn_Preset_Tuning_Mode.IsEnabled = true;
            btn_Customize_Mode.IsEnabled = true;

            GvDisplay.GpuTuning gpuTuning = new GvDisplay.GpuTuning();
            gpuTuning.tuningType = GVDISP_CLOCK_TUNING_ID.AUTO;
            gpuTuning.autoVal = GVDISP_CLOCK_AUTO_ID.DEFAULT;
            setting.GpuTuning = gpuTuning;
            return setting;
        }

        /// <summary>
        /// Renames the selected profile from the edit box. An empty name is refused and the old
        /// name restored. An unchanged name just leaves edit mode. A name already in lstProfileName
        /// is refused and edit mode stays open. Otherwise the name changes in both lists and in the
        /// store.
        /// </summary>
        private void SaveProfileName_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            string sOldName = ProfileList[cmbProfile.SelectedIndex].Name;
            string sNewName = txtProfile.Text.Trim();
            if(String.IsNullOrEmpty(sNewName))
            {
                MessageBox.Show((string)this.FindResource("ProfileNameCannotEmpty"));
                txtProfile.Text = sOldName;
            }
            else if(sOldName == sNewName)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
            }
            else if (lstProfileName.Contains(sNewName))
            {
                MessageBox.Show((string)this.FindResource("ProfileNameWasExsit"));
            }
            else
            {
                int cmbIndex = cmbProfile.SelectedIndex;
                ProfileList[cmbIndex].Name = sNewName;
                lstProfileName[cmbIndex] = sNewName;
                // Items are plain objects without change notification, so ItemsSource is reset to
                // make the combo show the new name. This clears the selection, which is restored
                // below.
                cmbProfile.ItemsSource = null;
                cmbProfile.ItemsSource = ProfileList;
                Vga_Controler.Profile.UpdateList(lstProfileName, cmbIndex, "OC4AMD");
                Vga_Controler.Profile.Rename(sOldName, "OC4AMD", sNewName);
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
                cmbProfile.SelectedIndex= cmbIndex;
            }
        }
        /// <summary>
        /// Renumbers Index to match each item's position, because the delete button finds its item
        /// by Index. It then rebinds the combo so it redraws.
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
        /// <summary>
        /// Acts when the drop-down closes. Choosing the last item adds a new profile before it.
        /// Choosing another profile loads it, unless it is already current.
        /// </summary>
        private void cmbProfile_DropDownClosed(object sender, EventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;

            // Example: with two profiles the combo has three items. Picking item 2 inserts Profile
            // 3 at position 2, pushes the add item to position 3, and selects the new profile.
            if (cmbProfile.SelectedIndex == cmbProfile.Items.Count - 1)
            {
                int pos = cmbProfile.Items.Count - 1;
                // The lowest unused "Profile N" (a count-based name could repeat one left after a
                // delete). The new last slot in lstProfileName lines up with position pos.
                lstProfileName.Add(Vga_Controler.Profile.NewProfileName("OC4AMD"));
                ProfileNames newProfile = new ProfileNames();
                newProfile.Name = lstProfileName[pos];
                ProfileList.Insert(pos, newProfile);
                UpdateCmbProfile(ProfileList);
                cmbProfile.SelectedIndex = pos;

                // The new profile is saved at once with automatic default settings and made
                // current.
                Vga_Controler.Profile.UpdateList(lstProfileName, pos, "OC4AMD");
                setting = GetDefault();
                Vga_Controler.Profile.Set(setting, newProfile.Name);
                _CurrentProfile = cmbProfile.SelectedIndex;
                ViewProfile(setting);
                return;
            }
            else
            {
                // A negative index means nothing is selected. The index equal to _CurrentProfile
                // is skipped, so edits in progress survive reopening the list.
                if (cmbProfile.SelectedIndex >= 0 && cmbProfile.SelectedIndex != _CurrentProfile)
                {
                    string sProfileName = ProfileList[cmbProfile.SelectedIndex].Name;

                    if (!Vga_Controler.Profile.Get(ref setting, sProfileName))
                        setting = GetDefault();
                    ViewProfile(setting);

                    _CurrentProfile = cmbProfile.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// Deletes the profile whose X was clicked, found through the button's Tag, which is bound
        /// to Index. After removal the items are renumbered, the first profile is selected, and its
        /// stored setting is loaded and shown.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Button btn_Del = sender as Button;

            // Two items means one real profile plus the add entry, so the last real profile cannot
            // be deleted.
            if(cmbProfile.Items.Count==2)
            {
                return;
            }
            // The add entry's X has a Tag equal to the last position and is ignored.
            if ((int)btn_Del.Tag != cmbProfile.Items.Count - 1)
            {
                string sProfileName = ProfileList.Find(u => u.Index == (int)btn_Del.Tag).Name;
                Vga_Controler.Profile.Remove(sProfileName, "OC4AMD");
                lstProfileName.Remove(sProfileName); // keeps the names in step with the combo items, which OnApply and rename store back
                ProfileList.RemoveAll(u => u.Index == (int)btn_Del.Tag);
                UpdateCmbProfile(ProfileList);
                // Selection moves to the first profile and its stored setting is loaded, so a
                // deleted profile does not stay shown.
                cmbProfile.SelectedIndex = 0;
                string sNewProfileName = ProfileList[cmbProfile.SelectedIndex].Name;

                if (!Vga_Controler.Profile.Get(ref setting, sNewProfileName))
                    setting = GetDefault();
                ViewProfile(setting);
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Caps the profile name at 20 characters and moves the caret to the end, since replacing
        /// Text would otherwise leave it at the start.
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
        /// Toggles between the profile combo and the rename box.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if(cmbProfile.Visibility == Visibility.Collapsed)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
            }
            else
            {
                List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;

                cmbProfile.Visibility = Visibility.Collapsed;
                ProfileEdit.Visibility = Visibility.Visible;
                // The box starts with the current name, which SaveProfileName_Click compares
                // against to detect no change.
                txtProfile.Text = ProfileList[cmbProfile.SelectedIndex].Name;
                
            }
        }
        /// <summary>
        /// Renders a setting. nMode picks the branch, and each branch marks its mode button as
        /// chosen by disabling it, fills its controls, and sets row and column sizes. Any nMode
        /// other than 0, 1 or 2 only copies values into the underscore fields. The automatic or
        /// preset value is copied into the page fields that Apply reads, so showing a profile also
        /// selects what Apply will send.
        /// </summary>
        private void ViewProfile(QuavaLor.OcSetting setting)
        {
            _GpuClk = setting.GpuClk;
            _MemClk = setting.MemClk;
            _Power = setting.Power;
            _Temp = setting.Temp;
            _Vol = setting.Vol;

            int nMode = setting.nMode;
            #region AutomaticTuning
            // Every automatic button is enabled and then the chosen one disabled, since a disabled
            // button marks the current choice. Unknown values fall back to Default.
            if (nMode == 0)
            {
                btn_Automatic_Tuning_Mode.IsEnabled = false;
                btn_Preset_Tuning_Mode.IsEnabled = true;
                btn_Customize_Mode.IsEnabled = true;

                btn_AutomaticTuning_Default.IsEnabled = true;
                btn_AutomaticTuning_OverclockGPU.IsEnabled = true;
                btn_AutomaticTuning_OverclockVRAM.IsEnabled = true;
                btn_AutomaticTuning_UndervoltGPU.IsEnabled = true;

                if (setting.GpuTuning.autoVal== GVDISP_CLOCK_AUTO_ID.DEFAULT)
                {
                    btn_AutomaticTuning_Default.IsEnabled = false;
                    Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.DEFAULT;
                }
                else if (setting.GpuTuning.autoVal == GVDISP_CLOCK_AUTO_ID.OVERGCLK)
                {
                    btn_AutomaticTuning_OverclockGPU.IsEnabled = false;
                    Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.OVERGCLK;
                }
                else if (setting.GpuTuning.autoVal == GVDISP_CLOCK_AUTO_ID.OVERVRAM)
                {
                    btn_AutomaticTuning_OverclockVRAM.IsEnabled = false;
                    Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.OVERVRAM;
                }
                else if (setting.GpuTuning.autoVal == GVDISP_CLOCK_AUTO_ID.UNDERVOLT)
                {
                    btn_AutomaticTuning_UndervoltGPU.IsEnabled = false;
                    Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.UNDERVOLT;
                }
                else
                {
                    btn_AutomaticTuning_Default.IsEnabled = false;
                    Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.DEFAULT;
                }

                // Automatic mode hides the profile row and manual settings and widens the status
                // column to fill the page.
                grid_Profiles.Visibility = Visibility.Collapsed;
                row_Profile.Height = new GridLength(0);
                row_TuningGroup.Height = new GridLength(150);
                grid_Setting.Visibility = Visibility.Collapsed;
                grid_Column_Status.Width = new GridLength(1700);
                grid_Details.Width = new GridLength(0);
                grid_Status.Visibility = Visibility.Visible;
                grid_Status.Height = 800;
                grid_TuningGroup.Visibility = Visibility.Visible;
                wrap_AutomaticTuning.Visibility = Visibility.Visible;
                wrap_PresetTuning.Visibility = Visibility.Collapsed;
                return;
            }
            #endregion
            #region PresetTuning
            else if (nMode == 1)
            {
                btn_Automatic_Tuning_Mode.IsEnabled = true;
                btn_Preset_Tuning_Mode.IsEnabled = false;
                btn_Customize_Mode.IsEnabled = true;

                btn_PresetTuning_Balanced.IsEnabled = true;
                btn_PresetTuning_Quiet.IsEnabled = true;
                btn_PresetTuning_Turbo.IsEnabled = true;
                btn_PresetTuning_Rage.IsEnabled = true;
                btn_PresetTuning_PowerSaver.IsEnabled = true;
                // Unknown preset values fall back to Balanced, which is also the field's initial
                // value.
                if (setting.GpuTuning.presetVal == GVDISP_CLOCK_PRESET_ID.BALANCED)
                {
                    btn_PresetTuning_Balanced.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.BALANCED;
                }
                else if(setting.GpuTuning.presetVal == GVDISP_CLOCK_PRESET_ID.QUIET)
                {
                    btn_PresetTuning_Quiet.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.QUIET;
                }
                else if (setting.GpuTuning.presetVal == GVDISP_CLOCK_PRESET_ID.TURBO)
                {
                    btn_PresetTuning_Turbo.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.TURBO;
                }
                else if (setting.GpuTuning.presetVal == GVDISP_CLOCK_PRESET_ID.RAGE)
                {
                    btn_PresetTuning_Rage.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.RAGE;
                }
                else if (setting.GpuTuning.presetVal == GVDISP_CLOCK_PRESET_ID.POWERSAVER)
                {
                    btn_PresetTuning_PowerSaver.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.POWERSAVER;
                }
                else
                {
                    btn_PresetTuning_Balanced.IsEnabled = false;
                    Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.BALANCED;
                }

                // Preset mode uses the same layout as automatic mode, with the preset panel shown
                // instead.
                grid_Profiles.Visibility = Visibility.Collapsed;
                row_Profile.Height = new GridLength(0);
                row_TuningGroup.Height = new GridLength(150);
                grid_Setting.Visibility = Visibility.Collapsed;
                grid_Column_Status.Width = new GridLength(1700);
                grid_Details.Width = new GridLength(0);
                grid_Status.Visibility = Visibility.Visible;
                grid_Status.Height = 800;
                grid_TuningGroup.Visibility = Visibility.Visible;
                wrap_AutomaticTuning.Visibility = Visibility.Collapsed;
                wrap_PresetTuning.Visibility = Visibility.Visible;
                return;
            }
            #endregion
            #region Customize
            else if (nMode == 2)
            {
                // Only timing levels the card reports are made visible, because the items start
                // collapsed in XAML. Collapsed items still count in Items, so when any level is
                // reported, the first item, Automatic, is preselected even if hidden. A matching
                // saved level replaces it below.
                List<int> latencySupports = new List<int>();
                Vga_Controler.Current.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.VRAM_LEVEL, latencySupports);

                foreach (int VRAMLATENCY in latencySupports)
                {
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_AUTO)
                    {
                        cb_MemoryTiming1.Visibility = Visibility.Visible;
                    }
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_HYNIX)
                    {
                        cb_MemoryTiming2.Visibility = Visibility.Visible;
                    }
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_SAMSUNG)
                    {
                        cb_MemoryTiming3.Visibility = Visibility.Visible;
                    }
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_ELPIDA)
                    {
                        cb_MemoryTiming4.Visibility = Visibility.Visible;
                    }
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_MICRON)
                    {
                        cb_MemoryTiming5.Visibility = Visibility.Visible;
                    }
                    if (VRAMLATENCY == (int)GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_AMD)
                    {
                        cb_MemoryTiming6.Visibility = Visibility.Visible;
                    }
                    if (cb_MemoryTiming.Items.Count > 0)
                    {
                        cb_MemoryTiming.SelectedIndex = 0;
                    }
                }
                

                // Manual mode shows the profile bar and puts settings and status side by side in
                // two 850-wide columns.
                btn_Automatic_Tuning_Mode.IsEnabled = true;
                btn_Preset_Tuning_Mode.IsEnabled = true;
                btn_Customize_Mode.IsEnabled = false;
                grid_Profiles.Visibility = Visibility.Visible;
                row_Profile.Height = new GridLength(50);
                row_TuningGroup.Height = new GridLength(50);

                grid_Setting.Visibility = Visibility.Visible;
                grid_Details.Width = new GridLength(850);
                grid_Column_Status.Width = new GridLength(850);
                grid_Status.Visibility = Visibility.Visible;
                grid_TuningGroup.Visibility = Visibility.Collapsed;

                // Both panels get the same height so the settings and status columns line up.
                grid_Status.Height = grid_Setting.Height = 900;

                // Card defaults fill any value that is still 0, so 0 in a setting means not set.
                // The defaults are also written back into setting, so a later save carries them.
                int nGpuDefaultMaxClk = Vga_Controler.Current.GpuDefaultMaxClk;
                int nGpuDefaultMinClk = Vga_Controler.Current.GpuDefaultMinClk;
                int nPowerDefaultVol = Vga_Controler.Current.VolDefault;
                int nPowerDefaultPower = Vga_Controler.Current.PowerDefault;
                int nPowerDefaultMemoryMaxFrequency = Vga_Controler.Current.MemDefaultClk;

                if (setting.GpuTuning.nGpuClkMax == 0)
                {
                    setting.GpuTuning.nGpuClkMax = nGpuDefaultMaxClk;
                }
                tb_GPUClcMax.Text = setting.GpuTuning.nGpuClkMax.ToString();
                if (setting.GpuTuning.nGpuClkMin == 0)
                {
                    setting.GpuTuning.nGpuClkMin = nGpuDefaultMinClk;
                }
                tb_GPUClkMin.Text = setting.GpuTuning.nGpuClkMin.ToString();
                if (setting.Vol == 0)
                {
                    setting.Vol = nPowerDefaultVol;
                }
                tb_PowerVol.Text = setting.Vol.ToString();
                if (setting.Power == 0)
                {
                    setting.Power = nPowerDefaultPower;
                }
                tb_PowerLimit.Text = setting.Power.ToString();
				
				// A MemClk of 0 means the timing-level method: the box shows the card's default
				// memory clock, and the saved level is selected by comparing Tag text with the
				// level's number. Any other MemClk selects the max-frequency method and shows its
				// offset from the default.
				if (setting.MemClk == 0)
                {
                    tb_MemoryAdvancedCtrl.Text = nPowerDefaultMemoryMaxFrequency.ToString();

                    int nVRAMLATENCY = (int)setting.GpuTuning.vramLevel;
                    for (int i = 0; i < cb_MemoryTiming.Items.Count; i++)
                    {
                        ComboBoxItem item = (ComboBoxItem)cb_MemoryTiming.Items.GetItemAt(i);
                        if (item.Tag.ToString() == nVRAMLATENCY.ToString())
                        {
                            item.IsSelected = true;
                            cb_MemoryTiming.IsEnabled = true;
                            btn_MemoryTiming_Selected.Opacity = 1;
                            btn_MemoryAdvanced_Selected.Opacity = 0;
                            break;
                        }
                    };
                    // In the timing method the max-frequency box is disabled and its offset is
                    // blank.
                    tb_MemoryAdvancedCtrl.IsEnabled = false;
                    UpdateOffsetView(tb_MemoryAdvancedCtrlOffset, 0, "MHz");
                }
                else
                {
                    // The step buttons are enabled here because XAML starts them disabled.
                    tb_MemoryAdvancedCtrl.Text = setting.MemClk.ToString();
                    tb_MemoryAdvancedCtrl.IsEnabled = true;
                    btn_MemoryTiming_Selected.Opacity = 0;
                    btn_MemoryAdvanced_Selected.Opacity = 1;
                    UpdateOffsetView(tb_MemoryAdvancedCtrlOffset, setting.MemClk - Vga_Controler.Current.MemDefaultClk, "MHz");
                    btn_MemoryAdvancedCtrlUp.IsEnabled = true;
                    btn_MemoryAdvancedCtrlDown.IsEnabled = true;
                }
				
                // Offsets are shown against the card defaults. For example, a max clock of 2600
                // with a default of 2450 shows +150MHz offset.
                UpdateOffsetView(txt_GPUMaxOffset, setting.GpuTuning.nGpuClkMax - Vga_Controler.Current.GpuDefaultMaxClk, "MHz");
                UpdateOffsetView(txt_GPUMinOffset, setting.GpuTuning.nGpuClkMin- Vga_Controler.Current.GpuDefaultMinClk, "MHz");
                UpdateOffsetView(tb_PowerVolOffset, setting.Vol - Vga_Controler.Current.VolDefault, "mV");
                UpdateOffsetView(tb_PowerLimitOffset, setting.Power - Vga_Controler.Current.PowerDefault, "%");

                return;
            }
            #endregion
        }

        #region Customize
        /// <summary>
        /// Runs on LostFocus and after the step buttons. The text is parsed and clamped into the
        /// card's GpuMaxClk range, and the box is rewritten when clamped. The offset and setting
        /// are then updated. For example, with a range of 500 to 2800 and a default of 2450, typing
        /// 3000 gives 2800 and +350MHz offset. If parsing fails, as with an empty box, value stays
        /// 0 and 0 is stored, which ViewProfile later replaces with the default.
        /// </summary>
        private void GPUClcMaxChange(object sender, RoutedEventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            long value = 0;
            try
            {
                value = Convert.ToInt32(tb_GPUClcMax.Text);


                if (value < Vga_Controler.Current.Range.GpuMaxClk.Min)
                {
                    value = Vga_Controler.Current.Range.GpuMaxClk.Min;
                    tb_GPUClcMax.Text = value.ToString();
                }
                if (value > Vga_Controler.Current.Range.GpuMaxClk.Max)
                {
                    value = Vga_Controler.Current.Range.GpuMaxClk.Max;
                    tb_GPUClcMax.Text = value.ToString();
                }
            }
            catch
            {
            }

            long offset = value - Vga_Controler.Current.GpuDefaultMaxClk;
            UpdateOffsetView(txt_GPUMaxOffset, (int)offset, "MHz");
            setting.GpuTuning.nGpuClkMax = (int)value;
        }
        /// <summary>
        /// The number in a box for the step buttons; 0 when its text does not parse, as the
        /// change handlers store it, so an emptied box steps up from the range minimum.
        /// </summary>
        private static int BoxValue(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }
        /// <summary>
        /// Adds one step from the cached range and lets the change handler clamp, so repeated
        /// clicks stop at the range maximum.
        /// </summary>
        private void GpuClkMaxBtnUp(object sender, RoutedEventArgs e)
        {
            tb_GPUClcMax.Text = (BoxValue
                 (tb_GPUClcMax.Text) + (int)_Range.GpuMaxClk.Step).ToString();
            GPUClcMaxChange(null, null);
        }
        /// <summary>
        /// Subtracts one step, and the change handler clamps at the range minimum.
        /// </summary>
        private void GpuClkMaxBtnDown(object sender, RoutedEventArgs e)
        {
            tb_GPUClcMax.Text = (BoxValue
                (tb_GPUClcMax.Text) - (int)_Range.GpuMaxClk.Step).ToString();
            GPUClcMaxChange(null, null);
        }
        /// <summary>
        /// Same parse, clamp and store flow as the max clock, against GpuMinClk and the default
        /// minimum clock. A value of 0 is stored when the text does not parse.
        /// </summary>
        private void GPUClkMinChange(object sender, RoutedEventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            long value = 0;
            try
            {
                value = Convert.ToInt32(tb_GPUClkMin.Text);
                if (value > Vga_Controler.Current.Range.GpuMinClk.Max)
                {
                    value = Vga_Controler.Current.Range.GpuMinClk.Max;
                    tb_GPUClkMin.Text = value.ToString();
                }
                if (value < Vga_Controler.Current.Range.GpuMinClk.Min)
                {
                    value = Vga_Controler.Current.Range.GpuMinClk.Min;
                    tb_GPUClkMin.Text = value.ToString();
                }
            }
            catch
            {
            }
            long offset = value - Vga_Controler.Current.GpuDefaultMinClk;
            UpdateOffsetView(txt_GPUMinOffset, (int)offset, "MHz");
            setting.GpuTuning.nGpuClkMin = (int)value;
            
        }
        /// <summary>
        /// Steps by GpuMinClk.Step, then clamps through the change handler.
        /// </summary>
        private void GpuClkMinBtnUp(object sender, RoutedEventArgs e)
        {
            tb_GPUClkMin.Text = (BoxValue
                 (tb_GPUClkMin.Text) + (int)_Range.GpuMinClk.Step).ToString();
            GPUClkMinChange(null, null);
        }
        /// <summary>
        /// Steps down by GpuMinClk.Step, and the handler clamps at the range minimum.
        /// </summary>
        private void GpuClkMinBtnDown(object sender, RoutedEventArgs e)
        {
            tb_GPUClkMin.Text = (BoxValue
                (tb_GPUClkMin.Text) - (int)_Range.GpuMinClk.Step).ToString();
            GPUClkMinChange(null, null);
        }


        /// <summary>
        /// Clamps the voltage into Range.GpuVol and stores it in setting.Vol, the value saved with
        /// the profile, while Apply reads the box itself. The offset is shown in mV; for example,
        /// 1100 against a default of 1150 gives -50mV offset in red.
        /// </summary>
        private void PowerVolChnange(object sender, RoutedEventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            long value = 0;
            try
            {
                value = Convert.ToInt32(tb_PowerVol.Text);
                if (value > Vga_Controler.Current.Range.GpuVol.Max)
                {
                    value = Vga_Controler.Current.Range.GpuVol.Max;
                    tb_PowerVol.Text = value.ToString();
                }
                if (value < Vga_Controler.Current.Range.GpuVol.Min)
                {
                    value = Vga_Controler.Current.Range.GpuVol.Min;
                    tb_PowerVol.Text = value.ToString();
                }
            }
            catch
            {
            }
            long offset = value - Vga_Controler.Current.VolDefault;
            UpdateOffsetView(tb_PowerVolOffset, (int)offset, "mV");
            setting.Vol = (int)value;
            
        }
        /// <summary>
        /// Steps up by the cached GpuVol step and re-clamps.
        /// </summary>
        private void PowerVolBtnUp(object sender, RoutedEventArgs e)
        {
            tb_PowerVol.Text = (BoxValue
                 (tb_PowerVol.Text) + (int)_Range.GpuVol.Step).ToString();
            PowerVolChnange(null, null);
        }
        /// <summary>
        /// Steps down by the cached GpuVol step and re-clamps at the minimum.
        /// </summary>
        private void PowerVolBtnDown(object sender, RoutedEventArgs e)
        {
            tb_PowerVol.Text = (BoxValue
                (tb_PowerVol.Text) - (int)_Range.GpuVol.Step).ToString();
            PowerVolChnange(null, null);
        }
        /// <summary>
        /// Clamps the power limit into Range.Power and stores it in setting.Power. The offset is in
        /// percentage points from PowerDefault; for example, 25 with a default of 10 shows +15%
        /// offset in yellow.
        /// </summary>
        private void PowerLimitChnange(object sender, RoutedEventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            long value = 0;
            try
            {
                value = Convert.ToInt32(tb_PowerLimit.Text);
                if (value > Vga_Controler.Current.Range.Power.Max)
                {
                    value = Vga_Controler.Current.Range.Power.Max;
                    tb_PowerLimit.Text = value.ToString();
                }
                if (value < Vga_Controler.Current.Range.Power.Min)
                {
                    value = Vga_Controler.Current.Range.Power.Min;
                    tb_PowerLimit.Text = value.ToString();
                }
            }

            catch
            {
            }

            long offset = value - Vga_Controler.Current.PowerDefault;
            UpdateOffsetView(tb_PowerLimitOffset, (int)offset, "%");
            setting.Power = (int)value;
            
        }
        /// <summary>
        /// Steps up by the cached Power step, and the handler clamps at the maximum.
        /// </summary>
        private void PowerLimitBtnUp(object sender, RoutedEventArgs e)
        {
            tb_PowerLimit.Text = (BoxValue
                 (tb_PowerLimit.Text) + (int)_Range.Power.Step).ToString();
            PowerLimitChnange(null, null);
        }
        /// <summary>
        /// Steps down by the cached Power step, and the handler clamps at the minimum.
        /// </summary>
        private void PowerLimitBtnDown(object sender, RoutedEventArgs e)
        {
            tb_PowerLimit.Text = (BoxValue
                (tb_PowerLimit.Text) - (int)_Range.Power.Step).ToString();
            PowerLimitChnange(null, null);
        }
        /// <summary>
        /// Clamps the memory clock into Range.MemClk and stores it in setting.MemClk. ViewProfile
        /// reads a nonzero MemClk as the max-frequency method, and a parse failure stores 0, which
        /// it reads as the timing method.
        /// </summary>
        private void MemoryAdvancedCtrlChange(object sender, RoutedEventArgs e)
        {
            if (Vga_Controler.Current == null)
            {
                return;
            }
            long value = 0;
            try
            {
                value = Convert.ToInt32(tb_MemoryAdvancedCtrl.Text);
                if (value > Vga_Controler.Current.Range.MemClk.Max)
                {
                    value = Vga_Controler.Current.Range.MemClk.Max;
                    tb_MemoryAdvancedCtrl.Text = value.ToString();
                }
                if (value < Vga_Controler.Current.Range.MemClk.Min)
                {
                    value = Vga_Controler.Current.Range.MemClk.Min;
                    tb_MemoryAdvancedCtrl.Text = value.ToString();
                }
            }
            catch
            {
            }
            long offset = value - Vga_Controler.Current.MemDefaultClk;
            UpdateOffsetView(tb_MemoryAdvancedCtrlOffset, (int)offset, "MHz");
            setting.MemClk = (int)value;
        }
        /// <summary>
        /// Steps up by the cached MemClk step and re-clamps.
        /// </summary>
        private void MemoryMaxFrequencyBtnUp(object sender, RoutedEventArgs e)
        {
            tb_MemoryAdvancedCtrl.Text = (BoxValue
                 (tb_MemoryAdvancedCtrl.Text) + (int)_Range.MemClk.Step).ToString();
            MemoryAdvancedCtrlChange(null, null);
        }
        /// <summary>
        /// Steps down by the cached MemClk step and re-clamps.
        /// </summary>
        private void MemoryMaxFrequencyBtnDown(object sender, RoutedEventArgs e)
        {
            tb_MemoryAdvancedCtrl.Text = (BoxValue
                (tb_MemoryAdvancedCtrl.Text) - (int)_Range.MemClk.Step).ToString();
            MemoryAdvancedCtrlChange(null, null);
        }
        #endregion
        #region AutomaticTuning
        /// <summary>
        /// Records Default as the automatic choice and marks it by disabling its button. Nothing
        /// reaches the card until Apply.
        /// </summary>
        private void AutomaticTuningDefault(object sender, RoutedEventArgs e)
        {
            btn_AutomaticTuning_Default.IsEnabled = false;
            btn_AutomaticTuning_UndervoltGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockVRAM.IsEnabled = true;
            Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.DEFAULT;
        }
        /// <summary>
        /// Records Overclock VRAM as the automatic choice, with its disabled button marking it.
        /// </summary>
        private void AutomaticTuningOverclockVRAM(object sender, RoutedEventArgs e)
        {
            btn_AutomaticTuning_Default.IsEnabled = true;
            btn_AutomaticTuning_UndervoltGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockVRAM.IsEnabled = false;
            Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.OVERVRAM;
        }
        #endregion

        #region MemoryMethodChange
        /// <summary>
        /// Switches the memory method according to the clicked button's Name. The marker opacities
        /// are the state Apply reads, with 1 meaning chosen, and only the chosen method's controls
        /// stay enabled. setting.MemClk is not touched here, because Apply sets it from this
        /// choice.
        /// </summary>
        private void MemoryMethodChange(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Name == "btn_MemoryAdvanced")
            {
                tb_MemoryAdvancedCtrl.IsEnabled = true;
                btn_MemoryAdvancedCtrlUp.IsEnabled = true;
                btn_MemoryAdvancedCtrlDown.IsEnabled = true;

                btn_MemoryAdvanced_Selected.Opacity = 1;
                btn_MemoryTiming_Selected.Opacity = 0;
                cb_MemoryTiming.IsEnabled = false;
            }
            if (button.Name == "btn_MemoryTiming")
            {
                btn_MemoryTiming_Selected.Opacity = 1;
                btn_MemoryAdvanced_Selected.Opacity = 0;

                tb_MemoryAdvancedCtrl.IsEnabled = false;
                btn_MemoryAdvancedCtrlUp.IsEnabled = false;
                btn_MemoryAdvancedCtrlDown.IsEnabled = false;
                cb_MemoryTiming.IsEnabled = true;
            }
        }
        #endregion

        #region AutomaticTuning
        /// <summary>
        /// Records Undervolt GPU as the automatic choice and disables its button to mark it.
        /// </summary>
        private void AutomaticTuningUndervoltGPU(object sender, RoutedEventArgs e)
        {
            btn_AutomaticTuning_Default.IsEnabled = true;
            btn_AutomaticTuning_UndervoltGPU.IsEnabled = false;
            btn_AutomaticTuning_OverclockGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockVRAM.IsEnabled = true;
            Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.UNDERVOLT;
        }
        /// <summary>
        /// Records Overclock GPU as the automatic choice and disables its button to mark it.
        /// </summary>
        private void AutomaticTuningOverclockGPU(object sender, RoutedEventArgs e)
        {
            btn_AutomaticTuning_Default.IsEnabled = true;
            btn_AutomaticTuning_UndervoltGPU.IsEnabled = true;
            btn_AutomaticTuning_OverclockGPU.IsEnabled = false;
            btn_AutomaticTuning_OverclockVRAM.IsEnabled = true;
            Automatic_Tuning_Mode_Value = GVDISP_CLOCK_AUTO_ID.OVERGCLK;
        }
        #endregion

        #region PresetTuning
        /// <summary>
        /// Records Balanced as the preset choice and disables its button to mark it. Apply sends
        /// the choice.
        /// </summary>
        private void PresetTuningBalanced(object sender, RoutedEventArgs e)
        {
            btn_PresetTuning_Balanced.IsEnabled = false;
            btn_PresetTuning_Quiet.IsEnabled = true;
            btn_PresetTuning_Turbo.IsEnabled = true;
            btn_PresetTuning_Rage.IsEnabled = true;
            btn_PresetTuning_PowerSaver.IsEnabled = true;
            Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.BALANCED;
        }
        /// <summary>
        /// Records Quiet as the preset choice, with the same button marking.
        /// </summary>
        private void PresetTuningQuiet(object sender, RoutedEventArgs e)
        {
            btn_PresetTuning_Balanced.IsEnabled = true;
            btn_PresetTuning_Quiet.IsEnabled = false;
            btn_PresetTuning_Turbo.IsEnabled = true;
            btn_PresetTuning_Rage.IsEnabled = true;
            btn_PresetTuning_PowerSaver.IsEnabled = true;
            Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.QUIET;
        }
        /// <summary>
        /// Records Rage as the preset choice, with the same button marking.
        /// </summary>
        private void PresetTuningRage(object sender, RoutedEventArgs e)
        {
            btn_PresetTuning_Balanced.IsEnabled = true;
            btn_PresetTuning_Quiet.IsEnabled = true;
            btn_PresetTuning_Turbo.IsEnabled = true;
            btn_PresetTuning_Rage.IsEnabled = false;
            btn_PresetTuning_PowerSaver.IsEnabled = true;
            Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.RAGE;
        }
        /// <summary>
        /// Records Turbo as the preset choice, with the same button marking.
        /// </summary>
        private void PresetTuningTurbo(object sender, RoutedEventArgs e)
        {
            btn_PresetTuning_Balanced.IsEnabled = true;
            btn_PresetTuning_Quiet.IsEnabled = true;
            btn_PresetTuning_Turbo.IsEnabled = false;
            btn_PresetTuning_Rage.IsEnabled = true;
            btn_PresetTuning_PowerSaver.IsEnabled = true;
            Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.TURBO;
        }
        /// <summary>
        /// Records Power Saver as the preset choice, with the same button marking.
        /// </summary>
        private void PresetTuningPowerSaver(object sender, RoutedEventArgs e)
        {
            btn_PresetTuning_Balanced.IsEnabled = true;
            btn_PresetTuning_Quiet.IsEnabled = true;
            btn_PresetTuning_Turbo.IsEnabled = true;
            btn_PresetTuning_Rage.IsEnabled = true;
            btn_PresetTuning_PowerSaver.IsEnabled = false;
            Preset_Tuning_Mode_Value = GVDISP_CLOCK_PRESET_ID.POWERSAVER;
        }
        #endregion
        #region OffsetView
        /// <summary>
        /// Formats a signed offset with its unit. For example, 150 with MHz gives +150MHz offset,
        /// and -25 with mV gives -25mV offset. A value of 0 gives an empty string, so nothing shows
        /// at the default.
        /// </summary>
        private string GetOffsetText(int nData, string sUnit)
        {
            if (nData == 0)
            {
                return "";
            }
            else
            {
                return (nData > 0 ? "+" : "-") + Math.Abs(nData).ToString() + sUnit + " offset";
            }
        }
        /// <summary>
        /// Shows the offset text and colors it by sign, yellow for positive and red for negative.
        /// Empty text for 0 leaves the previous brush, which has nothing to color.
        /// </summary>
        private void UpdateOffsetView(System.Windows.Controls.TextBlock txt, int nData, string sUnit)
        {
            txt.Text = GetOffsetText(nData, sUnit);
            if (txt.Text.StartsWith("+"))
            {
                txt.Foreground = new RGB(255, 255, 0).brush;
            }
            if (txt.Text.StartsWith("-"))
            {
                txt.Foreground = new RGB(255, 0, 0).brush;
            }
        }
        #endregion
    }
}
