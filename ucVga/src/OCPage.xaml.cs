/*
 * Runs the overclocking page. On load it reads the current card from Vga_Controler, fills the
 * profile combo box, and loads the selected "OC" profile into an OcSetting. If that profile can't
 * be read, it builds one from live or default values instead. ViewProfile pushes that setting into
 * the working fields (_GpuClk, _MemClk, _Power, _Temp, _Vol) and the text boxes. The +/- buttons
 * and LostFocus handlers change those fields, clamp them to the card's SettingRange and refresh
 * the offset labels, and power and temperature can drive each other through SetLinkedPowerTemp
 * under the bSetting guard. OnApply reads the boxes back into setting, stores it under the
 * selected profile name and calls Apply, which writes to the card on a worker thread, while a
 * DispatcherTimer keeps live, min, max and average readings.
 */
using QuavaLor;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Panel = System.Windows.Controls.Panel;
using System.IO;

namespace ucVga.Views
{
	/// <summary>
	/// OCPage.xaml 的互動邏輯
	/// </summary>
	public partial class OCPage : System.Windows.Controls.UserControl
	{
        /// <summary>
        /// Item shown in cmbProfile. Name is bound to the item text and Index to the delete
        /// button's Tag, so Index must equal the item's position in the list; UpdateCmbProfile
        /// renumbers it after every insert or removal.
        /// </summary>
        class ProfileNames
        {
            private string name;
            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }
            private int index;
            public int Index
            {
                get { return this.index; }
                set { this.index = value; }
            }
        }

        /// <summary>
        /// Appends a timestamped "source:message" line to GCCEventlog.txt in the application
        /// folder, but only if that file already exists, because nothing here creates it. Any I/O
        /// exception is swallowed, so logging can never break the caller.
        /// </summary>
        public static void Save_to_Log(string Log_Source, string Log_Message)
        {
            try
            {
                String path = AppDomain.CurrentDomain.BaseDirectory + "\\GCCEventlog.txt";
                if (File.Exists(path))
                {
                    string createText = DateTime.Now.ToString() + ":" + Log_Source + ":" + Log_Message + "\r\n";
                    File.AppendAllText(path, createText);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Working values being edited, in the card's own units. The +/- buttons and LostFocus
        /// handlers change these and rewrite the boxes from them, while OnApply reads the boxes
        /// rather than these fields.
        /// </summary>
        private int _GpuClk = 0;
        private int _MemClk = 0;
        private int _Power = 0;
        private int _Temp = 0;
        private int _Vol = 0;
        /// <summary>
        /// Limits and step sizes for each setting, taken from Vga_Controler.Current.Range in
        /// LoadDevice only after the first profile is shown. The LostFocus handlers return at once
        /// while it is still null.
        /// </summary>
        private GvDisplay.SettingRange _Range;
        /// <summary>
        /// Stored profile names in stored order, filled by Profile.List. Position i here matches
        /// position i in the combo box list; the combo box's extra last "add" entry has no
        /// counterpart here.
        /// </summary>
        private List<string> lstProfileName = new List<string>();
        public DispatcherTimer timer;
        /// <summary>
        /// Raised while power or temperature is being written from its partner, so that
        /// txt_Temp_TextChanged and txt_Power_TextChanged return immediately if raised during that
        /// write instead of recomputing back the other way.
        /// </summary>
        private bool bSetting;
        /// <summary>
        /// The profile being edited and applied. LoadProfile, GetDefault, Import and Profile.Get
        /// replace it whole, and the worker thread started by Apply reads it.
        /// </summary>
        private OcSetting setting = new OcSetting();
        private GvDisplay.ParamRange _range = new GvDisplay.ParamRange();
        private GvDisplay.SettingRange _allRange = new GvDisplay.SettingRange();
       
        /// <summary>
        /// Starts the two-second monitor timer immediately, and MonitorTimer returns early until a
        /// card is present and the page is visible. The AppContext switch turns on WPF's
        /// pointer-based stylus and touch input for the process.
        /// </summary>
        public OCPage()
        {
            InitializeComponent();
            AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);
            timer = new DispatcherTimer();
            timer.Tick += this.MonitorTimer;
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Start();
        }

        /// <summary>
        /// Min fields start at a large sentinel and max fields at zero, so the first sample
        /// replaces both. Nothing in this class resets them, so they cover the whole lifetime of
        /// the page.
        /// </summary>
        private int nMinGpuClk = 9999999;
        private int nMaxGpuClk = 0;
        private int nMinMemClk = 9999999;
        private int nMaxMemClk = 0;
        private int nMinGpuVol = 9999999;
        private int nMaxGpuVol = 0;
        private int nMinGpuUsage = 9999999;
        private int nMaxGpuUsage = 0;
        private int nMinGpuTemp = 9999999;
        private int nMaxGpuTemp = 0;

        /// <summary>
        /// Running averages kept by UpdateMonitor. They start at zero, so the first sample is
        /// halved: a first clock of 1800 makes the average 900.
        /// </summary>
        private double nAvgGpuClk = 0;
        private double nAvgMemClk = 0;
        private double nAvgGpuVol = 0;
        private double nAvgGpuUsage = 0;
        private double nAvgGpuTemp = 0;

        /// <summary>
        /// All setup happens on Loaded, and LoadDevice's return code is not checked here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDevice();
        }

        /// <summary>
        /// Merges the language dictionary for the given culture into this control's resources; any
        /// culture other than zh-CN or zh-TW gets eng.xaml. Each call adds one more dictionary, and
        /// WPF searches later merged dictionaries first, so the most recently added language wins
        /// for shared keys.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            string culture = "eng.xaml";
            if (CurrentUICulture == "en-US")
                culture = "eng.xaml";
            else if (CurrentUICulture == "zh-CN")
                culture = "chs.xaml";
            else if (CurrentUICulture == "zh-TW")
                culture = "cht.xaml";

            ResourceDictionary languageDictionary = new ResourceDictionary();
            languageDictionary.Source = new Uri("pack://application:,,,/ucVga;component/Lang/" + culture, UriKind.Absolute);
            Resources.MergedDictionaries.Add(languageDictionary);
        }

        /// <summary>
        /// Fills the combo box from the stored "OC" profile list and returns the setting of the
        /// selected profile. When the stored setting can't be read, it builds one from the card's
        /// current performance values plus copies of the default clock and temperature curves. Any
        /// exception falls back to GetDefault and a single placeholder entry. One such exception is
        /// an empty name list, where lstProfileName[targetIndex] throws.
        /// </summary>
        public OcSetting LoadProfile()
        {
            OcSetting setting = new OcSetting();
            List<ProfileNames> source_ProfileNames = new List<ProfileNames>();
            try
            {
                // A fresh Profile keyed by Vga_Controler.ProfileId. List fills lstProfileName and
                // sets targetIndex to the position of the stored selection.
                Profile Ocprofile = new Profile(Vga_Controler.ProfileId);
                Int32 targetIndex = 0;     
                Ocprofile.List(ref lstProfileName, ref targetIndex, "OC");
                // Remembered so that cmbProfile_DropDownClosed can tell a real switch from
                // reselecting the profile already shown.
                _CurrentProfile = targetIndex;
                for (int i = 0; i < lstProfileName.Count; i++)
                {
                    ProfileNames profile_info = new ProfileNames();
                    profile_info.Name = lstProfileName[i];
                    profile_info.Index = i;
                    source_ProfileNames.Add(profile_info);
                }
                // The extra last entry works as the add-profile command. Its Index equals the
                // count of real names, which is how DeleteButton_Click and
                // cmbProfile_DropDownClosed recognise it.
                ProfileNames profile_bt = new ProfileNames();
                profile_bt.Name = (string)FindResource("AddProfiles");
                profile_bt.Index = lstProfileName.Count;
                source_ProfileNames.Add(profile_bt);

                this.cmbProfile.ItemsSource = source_ProfileNames;
                this.cmbProfile.SelectedIndex = targetIndex;
                // When Get fails, the live performance values are read into the working fields and
                // copied into setting, in gaming mode (nMode 1) with scanner and temperature curve
                // off.
                if (!Ocprofile.Get(ref setting, lstProfileName[targetIndex]))
                {
                    Vga_Controler.Current.GetPerformance(GvDisplay.Perf.GpuClock, ref _GpuClk, 0);
                    Vga_Controler.Current.GetPerformance(GvDisplay.Perf.MemClock, ref _MemClk, 0);
                    Vga_Controler.Current.GetPerformance(GvDisplay.Perf.Power, ref _Power, 0);
                    Vga_Controler.Current.GetPerformance(GvDisplay.Perf.Temperature, ref _Temp, 0);
                    Vga_Controler.Current.GetPerformance(GvDisplay.Perf.GpuVoltage, ref _Vol, 0);

                    setting.GpuClk = _GpuClk;
                    setting.MemClk = _MemClk;
                    setting.Power = _Power;
                    setting.Temp = _Temp;
                    setting.Vol = _Vol;
                    setting.nMode = 1;
                    setting.bOc = false;
                    setting.bTempCurve = false;
                    // The clock curve is copied point by point from clkDefaultCurve, so the
                    // setting holds its own OcVFPoint objects rather than the controller's.
                    setting.vfs = new OcVFPoint[Vga_Controler.Current.clkDefaultCurve.nNumVFPoints];
                    for (int i = 0; i < Vga_Controler.Current.clkDefaultCurve.nNumVFPoints; i++)
                    {
                        setting.vfs[i] = new OcVFPoint();
                        setting.vfs[i].Clock = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nClock;
                        setting.vfs[i].Voltage = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nVoltage;
                    }
                    // Exactly three temperature-clock points are built, each taken from
                    // TempDefaultCurve after the GetTempClockCurve call.
                    setting.tfs = new TempClockPoint[Define.GVDISP_TFPT_MAXNUM];
                    GVDISP_THERMAL_TFPTS pPoints = new GVDISP_THERMAL_TFPTS();
                    Vga_Controler.Current.GetTempClockCurve(ref pPoints, true);
                    for (int i = 0; i < Define.GVDISP_TFPT_MAXNUM; i++)
                    {
                        setting.tfs[i] = new TempClockPoint();
                        setting.tfs[i].Clock = Vga_Controler.Current.TempDefaultCurve.value[i].nClock;
                        setting.tfs[i].Temp = Vga_Controler.Current.TempDefaultCurve.value[i].nTemperature;
                    }
                }
            }
            catch
            {
                // The placeholder profile exists only in the combo box: its name is the localised
                // PROFILES text plus " 1", and nothing is written to storage here. Entries the
                // try block had added are dropped first.
                source_ProfileNames.Clear();
                setting = GetDefault();
                ProfileNames profile_info = new ProfileNames();
                profile_info.Name = (string)FindResource("PROFILES") + " 1";
                profile_info.Index = 0;
                source_ProfileNames.Add(profile_info);
                profile_info = new ProfileNames();
                profile_info.Name =(string)FindResource("AddProfiles");
                profile_info.Index = lstProfileName.Count;
                source_ProfileNames.Add(profile_info);

                this.cmbProfile.ItemsSource = source_ProfileNames;
                this.cmbProfile.SelectedIndex = 0;
            }
            return setting;
        }

        /// <summary>
        /// Sets up the page for Vga_Controler.Current and reports how far it got. It returns 0 with
        /// nothing shown when there is no card or IsNvCard is false, and -1 after logging when
        /// loading or showing the profile throws. Otherwise it returns 1. The order matters: the
        /// profile is shown before _Range is taken and the language dictionary merged.
        /// </summary>
        public int LoadDevice()
        {
            if (Vga_Controler.Current == null)
                return 0;

            if (Vga_Controler.Current.IsNvCard == false)
            {
                return 0;
            }

            // The same model name fills both the page heading and the profile row label.
            this.txt_ModelName.Text = Device_name_text.Text = Vga_Controler.Current.info.Modelname;
            // Only models whose name starts with this prefix get the ERP row and its sleep timer;
            // the rows and memory box are resized to make room, and every other model gets a
            // zero-height ERP row.
            if (Vga_Controler.Current.info.Modelname.StartsWith("GV-N4090IXEB-24GD"))
            {
                row_ERP.Height = new GridLength(250);
                row_Memory.Height = new GridLength(200);
                this.grid_Memory.Margin = new Thickness(100, 20, 25, 0);

                int sleepTime = 0;

                // The controls are updated only when the LED API returns 0. A positive sleep time
                // fills the box and marks Enable, zero marks Disable, and any other return code
                // leaves the images as the markup set them.
                if (InvkGvLedApi.GvGetN4090IXEBSleepTime(DeviceControl.LedId(Vga_Controler.CurrentId), ref sleepTime) == 0)
                {
                    if (sleepTime > 0)
                    {
                        txt_EnableERP.Text = sleepTime.ToString();
                        imgERPEnableC.Opacity = 1;
                        imgERPDisableC.Opacity = 0;
                    }
                    else
                    {
                        imgERPEnableC.Opacity = 0;
                        imgERPDisableC.Opacity = 1;
                    }
                }
            }
            else
            {
                row_ERP.Height = new GridLength(0);
                row_Memory.Height = new GridLength(300);
            }
            try
            {
                setting = LoadProfile();
                ViewProfile(setting);
            }
            catch (Exception exc)
            {
                Save_to_Log("ucVga:OCPage Profile Fail", exc.Message);
                return -1;
            }
            // _Range is assigned only after the profile is shown, so no clamp runs against a
            // missing range during that first display.
            _Range = Vga_Controler.Current.Range;
            UICulture(Vga_Controler.sCurrent_lang);

            if (Vga_Controler.Current.IsNvCard == false)
            {
                this.grid_GpuBoostClock.Visibility = Visibility.Visible;
                if (_Range.Power == null)
                    this.grid_PowerTemperature.Visibility = Visibility.Hidden;
                this.toggle_Lock.Visibility = Visibility.Hidden;
                this.GpuVolLabel.Visibility = Visibility.Hidden;
                this.GpuVolGrid.Visibility = Visibility.Hidden;
                this.LinkImage.Visibility = Visibility.Hidden;
                this.TempLabel.Visibility = Visibility.Hidden;
                this.btn_tempersture_custom.Visibility = Visibility.Hidden;
                this.TempGrid.Visibility = Visibility.Hidden;
                this.toggle_Link.Visibility = Visibility.Hidden;
                this.OC_Scan_Stack.Visibility = Visibility.Hidden;
                this.toggle_Link.IsChecked = true;
            }
            else
            {
                // The temperature-curve button and the OC scanner group are both shown only when
                // the card reports TempCurve support; Collapsed removes them from the layout
                // rather than just hiding them.
                this.grid_GpuBoostClock.Visibility = Visibility.Visible;
                this.grid_PowerTemperature.Visibility = Visibility.Visible;
                this.toggle_Lock.Visibility = Visibility.Visible;
                this.GpuVolLabel.Visibility = Visibility.Visible;
                this.GpuVolGrid.Visibility = Visibility.Visible;
                this.LinkImage.Visibility = Visibility.Visible;
                this.TempLabel.Visibility = Visibility.Visible;
                this.btn_tempersture_custom.Visibility = Vga_Controler.Current.info.IsSupport(GvDisplay.Feature.TempCurve) ? Visibility.Visible : Visibility.Collapsed;
                this.TempGrid.Visibility = Visibility.Visible;
                this.toggle_Link.Visibility = Visibility.Visible;
                this.OC_Scan_Stack.Visibility = Vga_Controler.Current.info.IsSupport(GvDisplay.Feature.TempCurve) ? Visibility.Visible : Visibility.Collapsed;
            }

            return 1;
        }

        /// <summary>
        /// Folds one sample into the min, max and average figures. Voltage is truncated to int
        /// before it is compared and averaged. Each average becomes (old + new) / 2, so the newest
        /// sample weighs half and older samples halve on every tick: an average of 900 followed by
        /// a sample of 1800 gives 1350.
        /// </summary>
        private void UpdateMonitor(GvDisplay.Monitor data)
        {
            if (data.GpuClk > nMaxGpuClk)
                nMaxGpuClk = data.GpuClk;
            if (data.GpuClk < nMinGpuClk)
                nMinGpuClk = data.GpuClk;
            nAvgGpuClk = (nAvgGpuClk + data.GpuClk) / 2;

            if (data.MemClk > nMaxMemClk)
                nMaxMemClk = data.MemClk;
            if (data.MemClk < nMinMemClk)
                nMinMemClk = data.MemClk;
            nAvgMemClk = (nAvgMemClk + data.MemClk) / 2;

            if (data.GpuVol > nMaxGpuVol)
                nMaxGpuVol = (int)data.GpuVol;
            if (data.GpuVol < nMinGpuVol)
                nMinGpuVol = (int)data.GpuVol;
            nAvgGpuVol = (nAvgGpuVol + (int)data.GpuVol) / 2;

            if (data.GpuUsage > nMaxGpuUsage)
                nMaxGpuUsage = data.GpuUsage;
            if (data.GpuUsage < nMinGpuUsage)
                nMinGpuUsage = data.GpuUsage;
            nAvgGpuUsage = (nAvgGpuUsage + data.GpuUsage) / 2;

            if (data.Temperature > nMaxGpuTemp)
                nMaxGpuTemp = data.Temperature;
            if (data.Temperature < nMinGpuTemp)
                nMinGpuTemp = data.Temperature;
            nAvgGpuTemp = (nAvgGpuTemp + data.Temperature) / 2;
        }
        /// <summary>
        /// Every two seconds, reads GPU clock, memory clock, voltage, usage and temperature for the
        /// current card and refreshes the Current, Min, Max and Avg columns. Hidden time is
        /// skipped, so it adds no samples.
        /// </summary>
        private void MonitorTimer(object sender, EventArgs e)
        {
            if (Vga_Controler.Current == null || !this.IsVisible)
                return;

            GvDisplay.Perf[] perfs = { GvDisplay.Perf.GpuClock, GvDisplay.Perf.MemClock, GvDisplay.Perf.GpuVoltage, GvDisplay.Perf.GpuUsage, GvDisplay.Perf.Temperature };
            GvDisplay.Monitor data = new GvDisplay.Monitor(Vga_Controler.Current.FanCount);
            Vga_Controler.Current.GetMonitorData(Array.ConvertAll(perfs, p => (int)p), ref data);

            UpdateMonitor(data);
            tb_GpuClk.Text = data.GpuClk.ToString();
            tb_MemClk.Text = data.MemClk.ToString();
            // Voltage arrives in thousandths and is shown in volts: 1050 shows as 1.05.
            tb_GpuVol.Text = (data.GpuVol/1000.0).ToString();
            tb_GpuUsage.Text = data.GpuUsage.ToString();
            tb_GpuTemp.Text = data.Temperature.ToString();

            tb_GpuClkMin.Text = nMinGpuClk.ToString();
            tb_MemClkMin.Text = nMinMemClk.ToString();
            tb_GpuVolMin.Text = (nMinGpuVol/1000.0).ToString();
            tb_GpuUsageMin.Text = nMinGpuUsage.ToString();
            tb_GpuTempMin.Text = nMinGpuTemp.ToString();

            tb_GpuClkMax.Text = nMaxGpuClk.ToString();
            tb_MemClkMax.Text = nMaxMemClk.ToString();
            tb_GpuVolMax.Text = (nMaxGpuVol/1000.0).ToString();
            tb_GpuUsageMax.Text = nMaxGpuUsage.ToString();
            tb_GpuTempMax.Text = nMaxGpuTemp.ToString();

            // Averages are truncated for display. The voltage average is truncated to thousandths
            // and shown in volts like the other voltage columns, so 1050 shows as 1.05.
            tb_GpuClkAvg.Text = ((int)nAvgGpuClk).ToString();
            tb_MemClkAvg.Text = ((int)nAvgMemClk).ToString();
            tb_GpuVolAvg.Text = ((int)nAvgGpuVol/1000.0).ToString();
            tb_GpuUsageAvg.Text = ((int)nAvgGpuUsage).ToString();
            tb_GpuTempAvg.Text = ((int)nAvgGpuTemp).ToString();
        }

        /// <summary>
        /// Raises power by one range step, capped at the maximum, and shows the offset from
        /// PowerDefault in percent. When toggle_Link is unchecked, temperature is recomputed from
        /// the new power by SetLinkedPowerTemp, with bSetting raised around the write to txt_Temp.
        /// </summary>
        private void PowerBtnUp(object sender, RoutedEventArgs e)
        {
            _Power += (int)_Range.Power.Step;
            if (_Power > _Range.Power.Max)
                _Power = (int)_Range.Power.Max;
            txt_Power.Text = _Power.ToString();
            UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
            if (toggle_Link.IsChecked == false)
            {
                bSetting = true;
                _Temp = SetLinkedPowerTemp(GvDisplay.Perf.Power, _Power);
                txt_Temp.Text = _Temp.ToString();
                bSetting = false;
                UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
            }
        }

        /// <summary>
        /// Mirror of PowerBtnUp: lowers power one step, floored at the range minimum, and moves
        /// temperature with it under the same toggle_Link condition.
        /// </summary>
        private void PowerBtnDown(object sender, RoutedEventArgs e)
        {
            _Power -= (int)_Range.Power.Step;
            if (_Power < _Range.Power.Min)
                _Power = (int)_Range.Power.Min;
            txt_Power.Text = _Power.ToString();
            UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
            if (toggle_Link.IsChecked == false)
            {
                bSetting = true;
                _Temp = SetLinkedPowerTemp(GvDisplay.Perf.Power, _Power);
                txt_Temp.Text = _Temp.ToString();
                bSetting = false;
                UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
            }
        }

        /// <summary>
        /// Raises the temperature limit one step, capped at the maximum, and shows the offset in
        /// °C. With toggle_Link unchecked, power follows through SetLinkedPowerTemp.
        /// </summary>
        private void TempBtnUp(object sender, RoutedEventArgs e)
        {
            _Temp += (int)_Range.Temp.Step;
            if (_Temp > _Range.Temp.Max)
                _Temp = (int)_Range.Temp.Max;
            txt_Temp.Text = _Temp.ToString();
            UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
            if (toggle_Link.IsChecked == false)
            {
                bSetting = true;
                _Power = SetLinkedPowerTemp(GvDisplay.Perf.Temperature, _Temp);
                txt_Power.Text = _Power.ToString();
                bSetting = false;
                UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
            }
        }

        /// <summary>
        /// Mirror of TempBtnUp: one step down, floored at the minimum, with power following under
        /// the same toggle_Link condition.
        /// </summary>
        private void TempBtnDown(object sender, RoutedEventArgs e)
        {
            _Temp -= (int)_Range.Temp.Step;
            if (_Temp < _Range.Temp.Min)
                _Temp = (int)_Range.Temp.Min;
            txt_Temp.Text = _Temp.ToString();
            UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
            if (toggle_Link.IsChecked == false)
            {
                bSetting = true;
                _Power = SetLinkedPowerTemp(GvDisplay.Perf.Temperature, _Temp);
                txt_Power.Text = _Power.ToString();
                bSetting = false;
                UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
            }
        }

        /// <summary>
        /// Raises the memory clock one step, capped at the range maximum, with the offset shown in
        /// MHz from MemDefaultClk.
        /// </summary>
        private void MemBtnUp(object sender, RoutedEventArgs e)
        {
            _MemClk += (int)_Range.MemClk.Step;
            if (_MemClk > _Range.MemClk.Max)
                _MemClk = (int)_Range.MemClk.Max;
            txt_MemClk.Text = _MemClk.ToString();
            UpdateOffsetView(txt_MemClkOffset, _MemClk - Vga_Controler.Current.MemDefaultClk, "MHz");
        }

        /// <summary>
        /// Lowers the memory clock one step, floored at the range minimum.
        /// </summary>
        private void MemBtnDown(object sender, RoutedEventArgs e)
        {
            _MemClk -= (int)_Range.MemClk.Step;
            if (_MemClk < _Range.MemClk.Min)
                _MemClk = (int)_Range.MemClk.Min;
            txt_MemClk.Text = _MemClk.ToString();
            UpdateOffsetView(txt_MemClkOffset, _MemClk - Vga_Controler.Current.MemDefaultClk, "MHz");
        }

        /// <summary>
        /// Commits the page. It first runs the LostFocus handlers so typed values are clamped to
        /// range, then copies the boxes and toggles into setting, saves the list order and the
        /// setting under the selected name, and applies it.
        /// </summary>
        private void OnApply(object sender, RoutedEventArgs e)
        {
            txt_GpuClk.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            txt_MemClk.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            txt_GpuVol.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            // Power and temperature are revalidated only when focused, because their handlers can
            // rewrite each other through the link.
            if (txt_Power.IsFocused)
            {
                txt_Power.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            }
            if (txt_Temp.IsFocused)
            {
                txt_Temp.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            }

            setting.GpuClk = Convert.ToInt32(txt_GpuClk.Text);
            setting.MemClk = Convert.ToInt32(txt_MemClk.Text);
            setting.Vol = Convert.ToInt32(txt_GpuVol.Text);
            setting.Power = Convert.ToInt32(txt_Power.Text);
            setting.Temp = Convert.ToInt32(txt_Temp.Text);
            setting.bLink = toggle_Link.IsChecked == true;
            setting.bLock = toggle_Lock.IsChecked == true;
            setting.bTempCurve = btn_tempersture_custom.IsChecked == true;
            // The OC scanner counts as chosen exactly when its selected image is fully opaque, the
            // marker set by btnOCScanner and cleared by btnBoostClock.
            setting.bOc = imgOCScannerC.Opacity == 1;
            // The mode is read back from which mode button is disabled, because each mode handler
            // disables only its own button. With none disabled the mode is Custom (3).
            if (btn_OC_Mode.IsEnabled == false) setting.nMode = 0;
            else if (btn_Gaming_Mode.IsEnabled == false) setting.nMode = 1;
            else if (btn_Slient_Mode.IsEnabled == false) setting.nMode = 2;
            else setting.nMode = 3;
            List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.UpdateList(lstProfileName, cmbProfile.SelectedIndex, "OC");
            Vga_Controler.Profile.Set(setting, source_ProfileNames[this.cmbProfile.SelectedIndex].Name);
            
            Apply();
        }

        /// <summary>
        /// Writes setting to the card on a new thread, so the one-second pause doesn't block the
        /// UI. Modes 0, 1 and 2 set only the GPU clock: default plus 25, the default, or default
        /// minus 25. Custom writes voltage and power first, then the fixed clock or the scanner
        /// curve, the memory clock, and the fixed temperature limit or the temperature curve.
        /// </summary>
        private void Apply()
        {
            new Thread(delegate ()
            {
                if (setting.nMode == 0)
                {
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk + 25);
                }
                else if (setting.nMode == 1)
                {
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk);
                }
                else if (setting.nMode == 2)
                {
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk - 25);
                }
                else
                {
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuVoltage, setting.Vol);
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.Power, setting.Power);
                    // The wait gives the voltage and power writes a second before any clock or
                    // curve is set.
                    Thread.Sleep(1000);
                    if (setting.bOc == false)
                        Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, setting.GpuClk);
                    else
                        Vga_Controler.Current.SetClockCurve(setting.toVfs());
                    Vga_Controler.Current.SetPerformance(GvDisplay.Perf.MemClock, setting.MemClk);
                    if (setting.bTempCurve == false)
                        Vga_Controler.Current.SetPerformance(GvDisplay.Perf.Temperature, setting.Temp);
                    else
                        Vga_Controler.Current.SetTempCurve(setting.toTfs());
                }
            }).Start();

            // The ERP sleep time is sent straight away on the calling thread, not on the worker.
            // Disable selected sends 0, otherwise the number in the box is sent (10, as the step
            // buttons take it, when the box holds no number).
            if (Vga_Controler.Current.info.Modelname.StartsWith("GV-N4090IXEB-24GD"))
            {
                int sleepTime = int.TryParse(txt_EnableERP.Text.Trim(), out sleepTime) ? sleepTime : 10;
                if (imgERPDisableC.Opacity == 1) sleepTime = 0;

                InvkGvLedApi.GvSetN4090IXEBSleepTime(DeviceControl.LedId(Vga_Controler.CurrentId), sleepTime);
            }
        }

        /// <summary>
        /// Preset modes narrow the detail column to 100, and that grid clips its content, so the
        /// custom controls drop out of view. Each handler disables only its own button so OnApply
        /// can read the mode back, and writes the GPU clock at once without saving the profile.
        /// </summary>
        private void btn_OC_Mode_Click(object sender, RoutedEventArgs e)
        {
            grid_Details.Width = new GridLength(100);
            btn_Customize_Mode.IsEnabled = true;
            btn_Slient_Mode.IsEnabled = true;
            btn_Gaming_Mode.IsEnabled = true;
            btn_OC_Mode.IsEnabled = false;
            grid_Status.Visibility = Visibility.Visible;
            setting.nMode = 0;
            Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk + 25);
        }

        /// <summary>
        /// Gaming preset: puts the GPU clock back to GpuDefaultClk.
        /// </summary>
        private void btn_Gaming_Mode_Click(object sender, RoutedEventArgs e)
        {
            grid_Details.Width = new GridLength(100);
            btn_Customize_Mode.IsEnabled = true;
            btn_Slient_Mode.IsEnabled = true;
            btn_Gaming_Mode.IsEnabled = false;
            btn_OC_Mode.IsEnabled = true;
            grid_Status.Visibility = Visibility.Visible;
            setting.nMode = 1;
            Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk);
        }

        /// <summary>
        /// Silent preset: sets the GPU clock to GpuDefaultClk minus 25.
        /// </summary>
        private void btn_Slient_Mode_Click(object sender, RoutedEventArgs e)
        {
            grid_Details.Width = new GridLength(100);
            btn_Customize_Mode.IsEnabled = true;
            btn_Slient_Mode.IsEnabled = false;
            btn_Gaming_Mode.IsEnabled = true;
            btn_OC_Mode.IsEnabled = true;
            grid_Status.Visibility = Visibility.Visible;
            setting.nMode = 2;
            Vga_Controler.Current.SetPerformance(GvDisplay.Perf.GpuClock, Vga_Controler.Current.GpuDefaultClk - 25);
        }

        /// <summary>
        /// Custom restores the full detail column width and sets nMode 3, but writes nothing to the
        /// card until Apply.
        /// </summary>
        private void btn_Customize_Mode_Click(object sender, RoutedEventArgs e)
        {
            grid_Details.Width = new GridLength(1061);
            btn_Customize_Mode.IsEnabled = false;
            btn_Slient_Mode.IsEnabled = true;
            btn_Gaming_Mode.IsEnabled = true;
            btn_OC_Mode.IsEnabled = true;
            setting.nMode = 3;
        }

        /// <summary>
        /// Rejects any typed text containing a non-digit, so minus signs and decimal points can't
        /// be typed into the numeric boxes.
        /// </summary>
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex("[^0-9]+");

            e.Handled = reg.IsMatch(e.Text);
        }

        /// <summary>
        /// Rejects typed backslash, slash, colon, asterisk, question mark, double quote, angle brackets and
        /// bar in profile names.
        /// </summary>
        private void tb_PreviewProfileInput(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex(@"[\\/:*?""<>|]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        /// <summary>
        /// Raises the boost clock one step, capped at the range maximum, with the offset shown in
        /// MHz from GpuDefaultClk.
        /// </summary>
        private void GpuClkBtnUp(object sender, RoutedEventArgs e)
        {
            _GpuClk += (int)_Range.GpuClk.Step;
            if (_GpuClk > _Range.GpuClk.Max)
                _GpuClk = (int)_Range.GpuClk.Max;
            txt_GpuClk.Text = _GpuClk.ToString();
            UpdateOffsetView(txt_GpuClkOffset, _GpuClk - Vga_Controler.Current.GpuDefaultClk, "MHz");
        }

        /// <summary>
        /// Lowers the boost clock one step, floored at the range minimum.
        /// </summary>
        private void GpuClkBtnDown(object sender, RoutedEventArgs e)
        {
            _GpuClk -= (int)_Range.GpuClk.Step;
            if (_GpuClk < _Range.GpuClk.Min)
                _GpuClk = (int)_Range.GpuClk.Min;
            txt_GpuClk.Text = _GpuClk.ToString();
            UpdateOffsetView(txt_GpuClkOffset, _GpuClk - Vga_Controler.Current.GpuDefaultClk, "MHz");
        }

        /// <summary>
        /// Raises the voltage one step, capped at the maximum. These buttons are enabled only while
        /// toggle_Lock is checked, and the offset is shown as percent from VolDefault.
        /// </summary>
        private void GpuVolBtnUp(object sender, RoutedEventArgs e)
        {
            _Vol += (int)_Range.GpuVol.Step;
            if (_Vol > _Range.GpuVol.Max)
                _Vol = (int)_Range.GpuVol.Max;
            txt_GpuVol.Text = _Vol.ToString();
            UpdateOffsetView(txt_GpuVolOffset, _Vol - Vga_Controler.Current.VolDefault, "%");
        }

        /// <summary>
        /// Lowers the voltage one step, floored at the range minimum.
        /// </summary>
        private void GpuVolBtnUDown(object sender, RoutedEventArgs e)
        {
            _Vol -= (int)_Range.GpuVol.Step;
            if (_Vol < _Range.GpuVol.Min)
                _Vol = (int)_Range.GpuVol.Min;
            txt_GpuVol.Text = _Vol.ToString();
            UpdateOffsetView(txt_GpuVolOffset, _Vol - Vga_Controler.Current.VolDefault, "%");
        }

        /// <summary>
        /// Selects fixed boost-clock mode. The choice is marked by image opacity, which OnApply and
        /// ViewProfile rely on. It also re-enables the clock box, restores the scanner button text,
        /// disables Open and unchecks the custom temperature curve.
        /// </summary>
        private void btnBoostClock(object sender, RoutedEventArgs e)
        {
            imgBoostClockC.Opacity = 1;
            imgOCScannerC.Opacity = 0;
            grid_Status.Visibility = Visibility.Visible;
            btn_oc_scnner_open.Content = (string)FindResource("OPEN");
            btn_tempersture_custom.IsChecked = false;
            grid_BoostClock.IsEnabled = true;
            btn_oc_scnner_open.IsEnabled = false;
        }

        /// <summary>
        /// Selects scanner mode by opacity and locks the fixed clock box. The curve itself changes
        /// only through the Open dialog.
        /// </summary>
        private void btnOCScanner(object sender, RoutedEventArgs e)
        {
            imgBoostClockC.Opacity = 0;
            imgOCScannerC.Opacity = 1;
            btn_oc_scnner_open.IsEnabled = true;
            grid_BoostClock.IsEnabled = false;
        }

        /// <summary>
        /// Opens ScannerPage seeded with the current curve. On OK the edited points replace
        /// setting.vfs and bOc is set, but nothing is stored or sent to the card until Apply.
        /// </summary>
        private void btn_oc_scnner_open_Click(object sender, RoutedEventArgs e)
        {
            if (imgOCScannerC.Opacity == 1)
            {
                ScannerPage s = new ScannerPage();
                s.SetPoint(setting.toVfs());
                if (s.ShowDialog() == true)
                {
                    setting.vfs = s.vfs;
                    setting.bOc = true;
                }
            }
        }


        /// <summary>
        /// Exports the in-memory setting. It includes curve edits made in the dialogs, but not box
        /// values typed since the last Apply, because only OnApply copies the boxes into setting.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Profile files (*.voc.dat)|*.voc.dat";
            if (sfd.ShowDialog() == true)
            {
                Profile.Export(setting, sfd.FileName);
                System.Windows.MessageBox.Show((string)FindResource("ExportSuccess"));
            }
        }

        /// <summary>
        /// Loads a file into setting, shows it, and stores it right away under the selected profile
        /// name. The card itself is not changed until Apply.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Profile files (*.voc.dat)|*.voc.dat";
            if (ofd.ShowDialog() == true)
            {
                Profile.Import(ref setting, ofd.FileName);
                ViewProfile(setting);
                List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
                Vga_Controler.Profile.Set(setting, source_ProfileNames[this.cmbProfile.SelectedIndex].Name);
                System.Windows.MessageBox.Show((string)FindResource("ImportSuccess"));
            }
        }

        /// <summary>
        /// Drops unsaved edits by rereading the stored profile list and the selected profile, then
        /// showing it.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            setting = LoadProfile();
            ViewProfile(setting);
        }

        /// <summary>
        /// Builds a setting from the card's default clocks, power, temperature and voltage, in
        /// gaming mode with link, lock, scanner and temperature curve off. It also takes fresh
        /// copies of the default clock curve and the three-point temperature curve.
        /// </summary>
        private OcSetting GetDefault()
        {
            OcSetting Setting = new OcSetting();
            Setting.GpuClk = Vga_Controler.Current.GpuDefaultClk;
            Setting.MemClk = Vga_Controler.Current.MemDefaultClk;
            Setting.Power = Vga_Controler.Current.PowerDefault;
            Setting.Temp = Vga_Controler.Current.TempDefault;
            Setting.Vol = Vga_Controler.Current.VolDefault;
            Setting.nMode = 1;
            Setting.bOc = false;
            Setting.bTempCurve = false;

            Setting.bLink = false;
            Setting.bLock = false;
            Setting.vfs = new OcVFPoint[Vga_Controler.Current.clkDefaultCurve.nNumVFPoints];
            for (int i = 0; i < Vga_Controler.Current.clkDefaultCurve.nNumVFPoints; i++)
            {
                Setting.vfs[i] = new OcVFPoint();
                Setting.vfs[i].Clock = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nClock;
                Setting.vfs[i].Voltage = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nVoltage;
            }
            Setting.tfs = new TempClockPoint[Define.GVDISP_TFPT_MAXNUM];
            GVDISP_THERMAL_TFPTS pPoints = new GVDISP_THERMAL_TFPTS();
            Vga_Controler.Current.GetTempClockCurve(ref pPoints, true);
            for (int i = 0; i < Define.GVDISP_TFPT_MAXNUM; i++)
            {
                Setting.tfs[i] = new TempClockPoint();
                Setting.tfs[i].Clock = Vga_Controler.Current.TempDefaultCurve.value[i].nClock;
                Setting.tfs[i].Temp = Vga_Controler.Current.TempDefaultCurve.value[i].nTemperature;
            }
            return Setting;
        }

        /// <summary>
        /// Shows the defaults and applies them at once, leaving the stored profile untouched.
        /// ViewProfile switches the page to Custom, which sets nMode to 3, so Apply writes every
        /// value.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            setting = GetDefault();
            ViewProfile(setting);
            Apply();
        }

        /// <summary>
        /// Deletes the profile whose X was clicked. Nothing happens when only one real profile is
        /// left (two items counting the add entry) or when the X belongs to the add entry. After
        /// removal the stored list is reread, indices are renumbered, and the profile that
        /// Profile.List reports as selected is loaded and shown.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
            Button btn_Del = sender as Button;
            if (this.cmbProfile.Items.Count == 2) return;
            if ((int)btn_Del.Tag != this.cmbProfile.Items.Count - 1)
            {
                Int32 targetIndex = 0;
                // The entry is found by Index rather than by position, because Tag holds the Index
                // bound when the item was displayed.
                Vga_Controler.Profile.Remove(source_ProfileNames.Find(u => u.Index == (int)btn_Del.Tag).Name, "OC");
                Vga_Controler.Profile.List(ref lstProfileName, ref targetIndex, "OC");
                source_ProfileNames.RemoveAll(u => u.Index == (int)btn_Del.Tag);
                UpdateCmbProfile(source_ProfileNames);
                this.cmbProfile.SelectedIndex = targetIndex;
                string profile_name = source_ProfileNames[this.cmbProfile.SelectedIndex].Name;
                if (!Vga_Controler.Profile.Get(ref setting, profile_name))
                    setting = GetDefault();
                ViewProfile(setting);
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        private void OnOffsetChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine("");
        }

        /// <summary>
        /// Keeps profile names to at most 20 characters and moves the caret to the end after
        /// cutting. Setting Text raises this handler again, which finds exactly 20 and cuts
        /// harmlessly: 25 pasted characters become the first 20.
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
        /// Renames the selected profile from the edit box. An empty or blank name is refused and
        /// the old name restored; an unchanged name just leaves edit mode. A name already in
        /// lstProfileName is refused and the editor stays open. Otherwise both lists are updated,
        /// the combo box is rebound, and the order and the rename are stored.
        /// </summary>
        private void SaveProfileName_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
            string currentName = source_ProfileNames[this.cmbProfile.SelectedIndex].Name;
            //輸入空值，恢復名稱
            string newName = txtProfile.Text.Trim();
            if (string.IsNullOrEmpty(newName))
            {
                System.Windows.MessageBox.Show((string)FindResource("ProfileNameCannotEmpty"));
                txtProfile.Text = currentName;
                return;
            }

            int nSeletIndex = cmbProfile.SelectedIndex;
            //名稱未作更變
            if (currentName == newName)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Hidden;
                return;
            }

            if (lstProfileName.Contains(newName))
            {
                System.Windows.MessageBox.Show((string)FindResource("ProfileNameWasExsit"));
                return;
            }

            source_ProfileNames[nSeletIndex].Name = newName;
            lstProfileName[nSeletIndex] = newName;
            // Assigning the same list instance again would not refresh the items, so the binding
            // goes through null first.
            this.cmbProfile.ItemsSource = null;
            this.cmbProfile.ItemsSource = source_ProfileNames;

            Vga_Controler.Profile.UpdateList(lstProfileName, nSeletIndex, "OC");
            Vga_Controler.Profile.Rename(currentName, "OC", newName);
            cmbProfile.Visibility = Visibility.Visible;
            ProfileEdit.Visibility = Visibility.Hidden;
            // Clearing ItemsSource drops the selection, so the selected position is restored last.
            this.cmbProfile.SelectedIndex = nSeletIndex;
        }

        /// <summary>
        /// Renumbers Index to match list positions, keeping delete-button Tags and the add entry in
        /// line with the items, then rebinds through null so the combo box rereads the list.
        /// </summary>
        private void UpdateCmbProfile(List<ProfileNames> ProfileList)
        {
            for (int i = 0; i < ProfileList.Count; i++)
            {
                ProfileList[i].Index = i;
            }
            this.cmbProfile.ItemsSource = null;
            this.cmbProfile.ItemsSource = ProfileList;
        }

        /// <summary>
        /// Runs on LostFocus and from OnApply. It parses the box, clamps the value to the memory
        /// range and rewrites the box. Text that fails to parse or overflows int leaves _MemClk
        /// unchanged and puts it back in the box, so OnApply always reads a number.
        /// </summary>
        private void txt_MemClk_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_Range == null) return;
            try
            {
                _MemClk = Convert.ToInt32(txt_MemClk.Text);
                if (_MemClk > _Range.MemClk.Max)
                    _MemClk = (int)_Range.MemClk.Max;
                if (_MemClk < _Range.MemClk.Min)
                    _MemClk = (int)_Range.MemClk.Min;
                txt_MemClk.Text = _MemClk.ToString();
                UpdateOffsetView(txt_MemClkOffset, _MemClk - Vga_Controler.Current.MemDefaultClk, "MHz");
            }
            catch (Exception exc)
            {
                txt_MemClk.Text = _MemClk.ToString();
                return;
            }
        }

        /// <summary>
        /// Same clamp for the temperature limit; then, with toggle_Link unchecked, it recomputes
        /// power. It returns at once while bSetting is raised, so a partner write can't bounce
        /// back.
        /// </summary>
        private void txt_Temp_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_Range == null || bSetting == true) return;
            try
            {
                _Temp = Convert.ToInt32(txt_Temp.Text);
                if (_Temp > _Range.Temp.Max)
                    _Temp = (int)_Range.Temp.Max;
                if (_Temp < _Range.Temp.Min)
                    _Temp = (int)_Range.Temp.Min;
                txt_Temp.Text = _Temp.ToString();
                UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
                if (toggle_Link.IsChecked == false)
                {
                    bSetting = true;
                    _Power = SetLinkedPowerTemp(GvDisplay.Perf.Temperature, _Temp);
                    txt_Power.Text = _Power.ToString();
                    bSetting = false;
                    UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
                }
            }
            catch (Exception exc)
            {
                txt_Temp.Text = _Temp.ToString();
                return;
            }
        }

        /// <summary>
        /// Same clamp for power, then temperature follows when toggle_Link is unchecked, guarded by
        /// bSetting the same way.
        /// </summary>
        private void txt_Power_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_Range == null || bSetting == true) return;
            try
            {
                _Power = Convert.ToInt32(txt_Power.Text);
                if (_Power > _Range.Power.Max)
                    _Power = (int)_Range.Power.Max;
                if (_Power < _Range.Power.Min)
                    _Power = (int)_Range.Power.Min;
                txt_Power.Text = _Power.ToString();
                UpdateOffsetView(txt_PowerOffset, _Power - Vga_Controler.Current.PowerDefault, "%");
                if (toggle_Link.IsChecked == false)
                {
                    bSetting = true;
                    _Temp = SetLinkedPowerTemp(GvDisplay.Perf.Power, _Power);
                    txt_Temp.Text = _Temp.ToString();
                    bSetting = false;
                    UpdateOffsetView(txt_TempOffset, _Temp - Vga_Controler.Current.TempDefault, "°C");
                }
            }
            catch (Exception exc)
            {
                txt_Power.Text = _Power.ToString();
                return;
            }
        }

        /// <summary>
        /// Clamps a typed voltage to the GpuVol range, for example a value above Max becomes Max,
        /// and shows the percent offset from VolDefault.
        /// </summary>
        private void txt_GpuVol_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_Range == null) return;
            try
            {
                _Vol = Convert.ToInt32(txt_GpuVol.Text);
                if (_Vol > _Range.GpuVol.Max)
                    _Vol = (int)_Range.GpuVol.Max;
                if (_Vol < _Range.GpuVol.Min)
                    _Vol = (int)_Range.GpuVol.Min;
                txt_GpuVol.Text = _Vol.ToString();
                UpdateOffsetView(txt_GpuVolOffset, _Vol - Vga_Controler.Current.VolDefault, "%");
            }
            catch (Exception exc)
            {
                txt_GpuVol.Text = _Vol.ToString();
                return;
            }
        }

        /// <summary>
        /// Clamps a typed boost clock to the GpuClk range. If Max is 150 and 400 is typed, the box
        /// shows 150.
        /// </summary>
        private void txt_GpuClk_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_Range == null) return;
            try
            {
                _GpuClk = Convert.ToInt32(txt_GpuClk.Text);
                if (_GpuClk > _Range.GpuClk.Max)
                    _GpuClk = (int)_Range.GpuClk.Max;
                if (_GpuClk < _Range.GpuClk.Min)
                    _GpuClk = (int)_Range.GpuClk.Min;
                txt_GpuClk.Text = _GpuClk.ToString();
                UpdateOffsetView(txt_GpuClkOffset, _GpuClk - Vga_Controler.Current.GpuDefaultClk, "MHz");
            }
            catch (Exception exc)
            {
                txt_GpuClk.Text = _GpuClk.ToString();
                return;
            }
        }

        /// <summary>
        /// Maps power onto temperature, or the reverse, by straight-line interpolation about the
        /// defaults. Above the default, the fraction of the way from default to max is carried onto
        /// the other value's default-to-max span. At or below the default, the fraction toward min
        /// is carried onto its default-to-min span. Example: power default 100, max 150,
        /// temperature default 83, max 90; power 125 gives 83 + 0.5 * 7 = 86.5, returned as 86.
        /// </summary>
        private int SetLinkedPowerTemp(GvDisplay.Perf dwPerfs, int nValue)
        {
            float nOtherValue;
            if (dwPerfs == GvDisplay.Perf.Power)
            {
                if (nValue > Vga_Controler.Current.PowerDefault)
                {
                    nOtherValue = (float)Vga_Controler.Current.TempDefault + (((float)(nValue - Vga_Controler.Current.PowerDefault) / (_Range.Power.Max - Vga_Controler.Current.PowerDefault)) * (_Range.Temp.Max - Vga_Controler.Current.TempDefault));
                    nOtherValue = nOtherValue > _Range.Temp.Max ? _Range.Temp.Max : nOtherValue;
                }
                else
                {
                    nOtherValue = (float)Vga_Controler.Current.TempDefault - (((float)(Vga_Controler.Current.PowerDefault - nValue) / (Vga_Controler.Current.PowerDefault - _Range.Power.Min)) * (Vga_Controler.Current.TempDefault - _Range.Temp.Min));
                    nOtherValue = nOtherValue < _Range.Temp.Min ? _Range.Temp.Min : nOtherValue;
                }
            }
            else
            {
                if (nValue > Vga_Controler.Current.TempDefault)
                {
                    nOtherValue = (float)Vga_Controler.Current.PowerDefault + (((float)(nValue - Vga_Controler.Current.TempDefault) / (_Range.Temp.Max - Vga_Controler.Current.TempDefault)) * (_Range.Power.Max - Vga_Controler.Current.PowerDefault));
                    nOtherValue = nOtherValue > _Range.Power.Max ? _Range.Power.Max : nOtherValue;
                }
                else
                {
                    nOtherValue = (float)Vga_Controler.Current.PowerDefault - (((float)(Vga_Controler.Current.TempDefault - nValue) / (Vga_Controler.Current.TempDefault - _Range.Temp.Min)) * (Vga_Controler.Current.PowerDefault - _Range.Power.Min));
                    nOtherValue = nOtherValue < _Range.Power.Min ? _Range.Power.Min : nOtherValue;
                }
            }
            // The float result is clamped to the other range above, then truncated toward zero by
            // the cast.
            return (int)nOtherValue;
        }

        /// <summary>
        /// When checked, voltage editing is unlocked: the box becomes writable and its +/- buttons
        /// are enabled. When unchecked, all three are locked again. ViewProfile raises this click
        /// so the controls match a loaded profile's bLock.
        /// </summary>
        private void toggle_Lock_Click(object sender, RoutedEventArgs e)
        {
            if (toggle_Lock.IsChecked == true)
            {
                txt_GpuVol.IsReadOnly = false;
                btn_gpu_voltage_up.IsEnabled = true;
                btn_gpu_voltage_down.IsEnabled = true;
            }
            else
            {
                txt_GpuVol.IsReadOnly = true;
                btn_gpu_voltage_up.IsEnabled = false;
                btn_gpu_voltage_down.IsEnabled = false;
            }
            toggle_Lock.ToolTip = toggle_Lock.IsChecked == true ? FindResource("Lock") : FindResource("Unlock");
        }

        private void btn_tempersture_custom_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checking opens TemperaturePage seeded from setting's curve, and OK stores the edited
        /// points. Cancel leaves the button checked and bTempCurve true with the old points.
        /// Unchecking only clears bTempCurve.
        /// </summary>
        private void btn_tempersture_custom_Click(object sender, RoutedEventArgs e)
        {
            setting.bTempCurve = btn_tempersture_custom.IsChecked == true;
            if (btn_tempersture_custom.IsChecked == true)
            {
                TemperaturePage temperaturePage = new TemperaturePage();
                temperaturePage.SetPoint(Vga_Controler.Current.ToCurve(setting.toTfs()));
                if (temperaturePage.ShowDialog() == true)
                {
                    btn_tempersture_custom.IsChecked = true;
                    setting.bTempCurve = true;
                    setting.tfs = temperaturePage.tfs;
                }
            }
        }

        /// <summary>
        /// Shared by Enable and Disable, told apart by Name. The choice is shown by swapping normal
        /// and selected images, and Apply reads imgERPDisableC's opacity to decide whether to send
        /// 0. The sleep-time box and its buttons are usable only while Enable is chosen.
        /// </summary>
        private void btn_ERPClick(Object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Name == "btn_erp_enable")
            {
                imgERPEnableN.Opacity = 0;
                imgERPEnableC.Opacity = 1;
                imgERPDisableN.Opacity = 1;
                imgERPDisableC.Opacity = 0;
                txt_EnableERP.IsEnabled = true;
                btn_enable_up.IsEnabled = true;
                btn_enable_down.IsEnabled = true;             
            }
            else if (button.Name == "btn_erp_disable")
            {
                imgERPEnableN.Opacity = 1;
                imgERPEnableC.Opacity = 0;
                imgERPDisableN.Opacity = 0;
                imgERPDisableC.Opacity = 1;
                txt_EnableERP.IsEnabled = false;
                btn_enable_up.IsEnabled = false;
                btn_enable_down.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds one to the sleep time with no upper limit. Text that doesn't parse resets to 10.
        /// </summary>
        private void ERPEnableBtnUp(object sender, RoutedEventArgs e)
        {
            int DefaultMinTime = 10;
            int sleep_time = 10;
            try
            {
                sleep_time = Convert.ToInt32(txt_EnableERP.Text.Trim());
                sleep_time++;
            }
            catch
            {
                sleep_time = DefaultMinTime;
            }
            txt_EnableERP.Text = sleep_time.ToString();
        }

        /// <summary>
        /// Subtracts one but never goes below 1, so 1 stays 1 and 5 becomes 4. Text that doesn't
        /// parse resets to 10.
        /// </summary>
        private void ERPEnableDown(object sender, RoutedEventArgs e)
        {
            int DefaultMinTime = 10;
            int sleep_time = 10;
            try
            {
                sleep_time = Convert.ToInt32(txt_EnableERP.Text.Trim());
                sleep_time--;
                if (sleep_time <= 1)
                    sleep_time = 1;
            }
            catch
            {
                sleep_time = DefaultMinTime;
            }
            txt_EnableERP.Text = sleep_time.ToString();
        }

        /// <summary>
        /// Switches the tip icon to its on image and shows the ERP dialog modally at a fixed
        /// position on screen.
        /// </summary>
        private void OnClick_ErpDialog(object sender, MouseButtonEventArgs e)
        {
            image_ErpTipOff.Opacity = 0;
            image_ErpTipOn.Opacity = 1;

            ERPMsgDialog d = new ERPMsgDialog();
            d.Left = 400;
            d.Top = 380;
            d.ShowDialog();
        }
        // For profile switch
        private int _CurrentProfile = 0;
        /// <summary>
        /// Acts on the choice when the drop-down closes. Picking the last entry creates a profile
        /// named by NewProfileName, inserts it before the add entry, selects it, and stores the
        /// order and a default setting under it. Picking another real profile loads and shows its
        /// stored setting. Reselecting the current one does nothing, so on-screen edits are kept.
        /// </summary>
        private void cmbProfile_DropDownClosed(object sender, EventArgs e)
        {
            List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
            if (cmbProfile.SelectedIndex == cmbProfile.Items.Count - 1)
            {              
                int nInsert_index = cmbProfile.Items.Count - 1;
                string strProfile = Vga_Controler.Profile.NewProfileName("OC");
                lstProfileName.Add(strProfile);
                ProfileNames profile_info = new ProfileNames();
                profile_info.Name = strProfile;
                source_ProfileNames.Insert(nInsert_index, profile_info);
                UpdateCmbProfile(source_ProfileNames);
                this.cmbProfile.SelectedIndex = nInsert_index;
                // UpdateList stores the new order with the new entry recorded as the selected one.
                Vga_Controler.Profile.UpdateList(lstProfileName, nInsert_index, "OC");

                setting = GetDefault();

                 Vga_Controler.Profile.Set(setting, profile_info.Name);//新增時才額外呼叫，因為在list時又會去抓取第一個進行get，這樣會導致狀態錯誤。
                _CurrentProfile = cmbProfile.SelectedIndex;
                ViewProfile(setting);
            }
            else if (cmbProfile.SelectedIndex >= 0 && cmbProfile.SelectedIndex != _CurrentProfile)
            {
                string profile_name = source_ProfileNames[this.cmbProfile.SelectedIndex].Name;             
                if (!Vga_Controler.Profile.Get(ref setting, profile_name))//get profile data at show
                    setting = GetDefault();

                ViewProfile(setting);
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Only the tooltip changes here; the power and temperature handlers read the link state
        /// straight from IsChecked.
        /// </summary>
        private void toggle_Link_Click(object sender, RoutedEventArgs e)
        {
            toggle_Link.ToolTip = toggle_Link.IsChecked == true ? FindResource("Link") : FindResource("Unlink");
        }

        /// <summary>
        /// Formats a signed offset with its unit, or returns empty for zero: 25 with "MHz" gives
        /// "+25MHz offset", and -3 with "°C" gives "-3°C offset".
        /// </summary>
        string GetOffsetText(int nData, string sUnit)
        {
            if (nData == 0) return "";
            return (nData > 0 ? "+" : "-") + Math.Abs(nData) + sUnit + " offset";
        }

        /// <summary>
        /// Positive offsets are painted yellow and negative ones red. A zero offset empties the
        /// text and keeps its previous colour.
        /// </summary>
        void UpdateOffsetView(TextBlock txt, int nData, string sUnit)
        {
            txt.Text = GetOffsetText(nData, sUnit);
            if (txt.Text.StartsWith("+")) txt.Foreground = new RGB(255, 255, 0).brush;
            if (txt.Text.StartsWith("-")) txt.Foreground = new RGB(255, 0, 0).brush;
        }

        /// <summary>
        /// Pushes a setting into the working fields, boxes, offset labels and toggles, then raises
        /// clicks to sync dependent controls: Lock for voltage editing, Boost Clock or OC Scanner
        /// according to bOc, and Custom mode. That last click sets this.setting.nMode to 3,
        /// whichever setting was passed in.
        /// </summary>
        private void ViewProfile(OcSetting setting)
        {
            _GpuClk = setting.GpuClk;
            _MemClk = setting.MemClk;
            _Power = setting.Power;
            _Temp = setting.Temp;
            _Vol = setting.Vol;
            txt_GpuClk.Text = setting.GpuClk.ToString();
            txt_MemClk.Text = setting.MemClk.ToString();
            txt_GpuVol.Text = setting.Vol.ToString();
            txt_Power.Text = setting.Power.ToString();
            txt_Temp.Text = setting.Temp.ToString();
            UpdateOffsetView(txt_GpuClkOffset, setting.GpuClk - Vga_Controler.Current.GpuDefaultClk, "MHz");
            UpdateOffsetView(txt_MemClkOffset, setting.MemClk - Vga_Controler.Current.MemDefaultClk, "MHz");
            UpdateOffsetView(txt_GpuVolOffset, setting.Vol- Vga_Controler.Current.VolDefault, "%");
            UpdateOffsetView(txt_PowerOffset, setting.Power - Vga_Controler.Current.PowerDefault, "%");
            UpdateOffsetView(txt_TempOffset, setting.Temp - Vga_Controler.Current.TempDefault, "°C");
            toggle_Link.IsChecked = setting.bLink;
            toggle_Lock.IsChecked = setting.bLock;
            toggle_Lock.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            toggle_Link.ToolTip = toggle_Link.IsChecked == true ? FindResource("Link") : FindResource("Unlink");
            toggle_Lock.ToolTip = toggle_Lock.IsChecked == true ? FindResource("Lock") : FindResource("Unlock");
            // Raising Boost Clock also unchecks the temperature-curve button, which is why
            // bTempCurve is assigned only after this step.
            if (setting.bOc == true)
                btnOcScan.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                btnBoostClk.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            btn_tempersture_custom.IsChecked = setting.bTempCurve;
            btn_Customize_Mode.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Opens the rename editor over the combo box, filled with the selected profile's name, and
        /// a second click closes it; SaveProfileName_Click switches back to the combo box once a
        /// valid or unchanged name is saved.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (cmbProfile.Visibility != Visibility.Visible)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Hidden;
            }
            else
            {
                List<ProfileNames> source_ProfileNames = this.cmbProfile.ItemsSource as List<ProfileNames>;
                cmbProfile.Visibility = Visibility.Hidden;
                ProfileEdit.Visibility = Visibility.Visible;
                txtProfile.Text = source_ProfileNames[this.cmbProfile.SelectedIndex].Name;
            }
        }

    }
}
