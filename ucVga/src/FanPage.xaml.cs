/*
 * Runs a fan-control page with two parts: a two-second DispatcherTimer that writes live fan RPM
 * into text blocks, and a canvas that shows a temperature-to-speed curve as draggable ellipses.
 * The point positions are kept in _ptDatas as percentages, with X as temperature and Y as 100
 * minus speed. LoadDevice must run first: it reads each fan's default curve into _defaultCurves,
 * derives _nMaxRpm and _nMinRpm, picks _defaultCurve, loads the stored profile into settings and
 * pushes it to the card. The mode buttons set _Mode and redraw through ViewCurve, and the drag
 * handlers clamp each point and write both _ptDatas and _curve. Apply, ApplyFan and the profile
 * combo box send settings to the card, and the combo box also stores named sets under the "Fans"
 * key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Input;
using static QuavaLor.GvDisplay;
using QuavaLor;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ucVga.Views
{
    /// <summary>
    /// FanPage.xaml 的互動邏輯
    /// </summary>
    public partial class FanPage : UserControl
    {
        /// <summary>
        /// Profile names in the order Profile.List returns them; position i here matches combo item
        /// i, and the combo also has one extra trailing "add" entry that this list lacks.
        /// </summary>
        List<string> lstProfileName = new List<string>();

        /// <summary>
        /// One ellipse per visible curve point; ViewCurve and CanvasGrid_Loaded rebuild it, and the
        /// drag handlers find neighbours by index in it.
        /// </summary>
        private Ellipse[] _ptMoves = null;           // 拖曳控制點
        /// <summary>
        /// Percent coordinates (0–100) of each point: X is temperature, and Y is measured from the
        /// top, so the speed is 100 - Y; multiply by canvas width or height to get pixels.
        /// </summary>
        private Point[] _ptDatas = null;             // 曲線座標點資料
        /// <summary>
        /// Ellipses are 2 * _radius wide and are placed at centre minus _radius, so Canvas.Left +
        /// Width / 2 gives back the centre the handlers compare against.
        /// </summary>
        private int _radius = 9;                     // 半徑長度

        /// <summary>
        /// Set only in CanvasGrid_Loaded; until then every percent-to-pixel conversion gives 0.
        /// </summary>
        private double _nCanvasWidth = 0;            // 畫布寬
        private double _nCanvasHeight = 0;           // 畫布高
        /// <summary>
        /// Index of the point being dragged, parsed from its "PointN" name; -1 until the first
        /// press.
        /// </summary>
        private int _currentMove = -1;               //當前移動座標軸
        /// <summary>
        /// Working curve that ViewCurve and the drag handlers write and LoadSetting stores; it must
        /// have at least as many points as any curve passed to ViewCurve, since both index it by
        /// the same i.
        /// </summary>
        private FanCurve _curve;            //風扇設定曲線列表
        /// <summary>
        /// Indexed by hardware fan index (the values in m_nFanRealIndex), not by button;
        /// LoadProfile replaces the one-element start array with one entry per fan.
        /// </summary>
        private FanSetting[] settings = new FanSetting[1];           //風扇設定曲線列表
        private FanCurve _defaultCurve = null;       //預設曲線列表
        /// <summary>
        /// Per-fan curves read from the card in LoadDevice; _defaultCurve is the one
        /// GetMinDefaultFanCurve picks from these.
        /// </summary>
        private FanCurve[] _defaultCurves = null;       //預設曲線列表
        /// <summary>
        /// Fan control range from the card; Min is the speed stored for auto and curve modes and is
        /// the start value of _Percent.
        /// </summary>
        private ParamRange _range = new ParamRange();
        private SettingRange _allRange = new SettingRange();

        /// <summary>
        /// 0 = auto, 1 = fixed speed, 2 = custom curve; Apply and LoadSetting cast it straight to
        /// FanSetting.FanMode, so these numbers must match that enum's values.
        /// </summary>
        private int _Mode;               //風扇模式
        /// <summary>
        /// Fixed-mode speed in percent; btnFixedClick raises it to GetMinPercent, and dragging in
        /// fixed or curve mode sets it to 100 minus the dragged point's Y.
        /// </summary>
        private int _Percent = 30;               //風扇固定速度模式，選定速度量
        /// <summary>
        /// Hardware indices of the fans whose toggles are on; GetMaxRpm, GetMinRpm and
        /// GetMinPercent each rebuild it from the toggle states as a side effect.
        /// </summary>
        private List<int> _FanIndex = new List<int>();
        /// <summary>
        /// Maps toggle position to hardware fan: entry 0 belongs to btn_both_fan and entry 1 to
        /// btn_center_fan. LoadDevice swaps it to {1, 0} for cards listed in lstLeftFan.
        /// </summary>
        private int[] m_nFanRealIndex = { 0, 1 };

        public DispatcherTimer timer;
        /// <summary>
        /// Appends one line to GCCEventlog.txt in the app folder, but only when that file already
        /// exists; it never creates the file, and any I/O exception is dropped so logging never
        /// stops the caller.
        /// </summary>
        public static void Save_to_Log(string Log_Source, string Log_Message)
        {
            try
            {
                //加入 eventlog 紀錄
                String f_logFilePathName = AppDomain.CurrentDomain.BaseDirectory + "\\GCCEventlog.txt";

                if (System.IO.File.Exists(f_logFilePathName))
                {
                    // Line layout is "time:source:message" followed by CRLF, with the time in the
                    // current culture's DateTime format.
                    String Log_Line = "" + DateTime.Now.ToString() + ":" + Log_Source + ":" + Log_Message + "\r\n";
                    System.IO.File.AppendAllText(f_logFilePathName, Log_Line);
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Seeds three placeholder points so _ptMoves and the first canvas load have data;
        /// ViewCurve later replaces both arrays with the card's curve.
        /// </summary>
        public FanPage()
        {
            this.InitializeComponent();
            // Turns on the WPF pointer (WM_POINTER) touch and stylus switch for the app domain.
            AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);
            _ptDatas = new Point[] {
                 new Point { X = 20, Y = 60 },
                 new Point { X = 40, Y = 50 },
                 new Point { X = 70, Y = 30 },
             };
            _ptMoves = new Ellipse[_ptDatas.Length];
        }

        /// <summary>
        /// Timer tick: skips when there is no card or the page is hidden, reads only the FanRpm
        /// monitor item, then writes either one combined readout or the per-button text boxes.
        /// </summary>
        private void MonitorTimer(object sender, EventArgs e)
        {
            if (Vga_Controler.Current == null || !IsVisible)
                return;

            Monitor monitor = new Monitor(Vga_Controler.Current.FanCount);
            Vga_Controler.Current.GetMonitorData(new int[] { (int)Perf.FanRpm }, ref monitor);

            // With the page visible, this holds when All_fan_text is also Visible, which
            // LoadDevice arranges for single-fan cards and the three single-readout SSIDs.
            if (this.All_fan_text.Visibility == this.Visibility)
            {
                // The "W4Fan1" tag shows whichever of the two readings is nonzero, and the second
                // one wins when both are. For example, 1200 and 0 shows 1200, while 1200 and 1300
                // shows 1300.
                if (this.All_fan_text.Tag?.ToString() == "W4Fan1")
                {
                    int rpm = 0;
                    int fan0 = monitor.FanRpm[0];
                    int fan1 = monitor.FanRpm[1];
                    if (fan0 > 0)
                        rpm = fan0;
                    if (fan1 > 0)
                        rpm = fan1;

                    this.All_fan_text.Text = rpm.ToString();
                }
                else
                {
                    // Otherwise shows fan 0, or "a/b" when there are two fans; for example 1500
                    // and 1480 becomes "1500/1480 RPM".
                    this.All_fan_text.Text = monitor.FanRpm[0].ToString();
                    // show both fan
                    if (Vga_Controler.Current.FanCount > 1)
                        this.All_fan_text.Text += "/" + monitor.FanRpm[1].ToString();
                }
                this.All_fan_text.Text += " RPM";
            }
            else
            {
                // The button style set in LoadDevice decides the layout. All three boxes first get
                // the first mapped fan, then the box under the second button gets the second
                // mapped fan. In the side layout that box is txt_fan_rpm3, and in the both and
                // centre layouts it is txt_fan_rpm2. Styles are compared by reference to the
                // resource instance.
                if (this.btn_both_fan.Style == this.FindResource("ToggleSideFanStyle") as Style)         //Side fan
                {
                    this.txt_fan_rpm1.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    //show both fan
                    if (Vga_Controler.Current.FanCount > 1)
                        this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[1]].ToString();
                }
                if (this.btn_both_fan.Style == this.FindResource("ToggleBothFanStyle") as Style)        //both fan
                {
                    this.txt_fan_rpm1.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    //show both fan
                    if (Vga_Controler.Current.FanCount > 1)
                        this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[1]].ToString();
                }
                if (this.btn_both_fan.Style == this.FindResource("ToggleCenterFanStyle") as Style)         //center fan
                {
                    this.txt_fan_rpm1.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    //show both fan
                    if (Vga_Controler.Current.FanCount > 1)
                        this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[1]].ToString();
                }
                // The right-hand layout puts the second fan under both of the right two boxes.
                if (this.btn_both_fan.Style == this.FindResource("ToggleRightFanStyle")as Style)
                {
                    this.txt_fan_rpm1.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();
                    this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[0]].ToString();

                    //show both fan
                    if (Vga_Controler.Current.FanCount > 1)
                    {
                        this.txt_fan_rpm2.Text = monitor.FanRpm[m_nFanRealIndex[1]].ToString();
                        this.txt_fan_rpm3.Text = monitor.FanRpm[m_nFanRealIndex[1]].ToString();
                    }
                }
            }

        }

        /// <summary>
        /// Top RPM used to turn RPM into percent; 4500 holds only until GetMaxRpm or a single-fan
        /// toggle sets it from a curve's last point.
        /// </summary>
        private int _nMaxRpm = 4500;
        /// <summary>
        /// Lowest nonzero RPM the card's curve allows; ViewCurve and GetMinPercent use it as the
        /// speed floor for IsNvCard cards.
        /// </summary>
        private int _nMinRpm = 0;
        /// <summary>
        /// Left fan toggle. When both toggles end up on, it shows _defaultCurve scaled by the
        /// smaller top RPM. With one fan on, it reads that fan's curve, takes _nMaxRpm from its
        /// last point and _nMinRpm from its first nonzero point. For example, RPMs {0, 0, 1500,
        /// 3000} give a max of 3000 and a min of 1500.
        /// </summary>
        private void btnBothFan(object sender, RoutedEventArgs e)
        {
            _FanIndex.Clear();
            if ((bool)btn_both_fan.IsChecked)
            {
                if ((bool)btn_center_fan.IsChecked)
                    tb_Fan.Text = (string)FindResource("ALL FAN");
                else
                    tb_Fan.Text = (string)FindResource("SELECTED FAN");

                _FanIndex.Add(m_nFanRealIndex[0]);
            }
            else
                _FanIndex.Remove(m_nFanRealIndex[0]);

            if ((bool)btn_center_fan.IsChecked)
                _FanIndex.Add(m_nFanRealIndex[1]);

            foreach (int i in _FanIndex)
            {
                FanCurve fanCurve = new FanCurve(4);
                // Both fans share one displayed curve, so the method draws once and returns on the
                // first pass.
                if (_FanIndex.Count > 1)
                {
                    GetMaxRpm();
                    fanCurve = _defaultCurve.DeepClone();
                    ViewCurve(fanCurve, fanCurve.curve.Length);
                    return;
                }
                else
                {
                    // The curve read here sets both RPM limits before ViewCurve, because ViewCurve
                    // converts RPM to percent with them.
                    Vga_Controler.Current.GetFanCurve(ref fanCurve, i, true);
                    _nMaxRpm = fanCurve.curve[fanCurve.curve.Length - 1].Rpm;
                    for (int j = 0; j < fanCurve.curve.Length; j++)
                    {
                        if (fanCurve.curve[j].Rpm > 0)
                        {
                            _nMinRpm = fanCurve.curve[j].Rpm;
                            break;
                        }
                    }
                    ViewCurve(fanCurve, fanCurve.curve.Length);
                }
            }
        }

        /// <summary>
        /// Right fan toggle; it mirrors btnBothFan with the roles of the two buttons swapped, and
        /// the same single-fan RPM limits are derived from the chosen fan's curve.
        /// </summary>
        private void btnCenterFan(object sender, RoutedEventArgs e)
        {
            _FanIndex.Clear();

            if ((bool)btn_both_fan.IsChecked)
                _FanIndex.Add(m_nFanRealIndex[0]);

            if ((bool)btn_center_fan.IsChecked)
            {
                if ((bool)btn_both_fan.IsChecked)
                    tb_Fan.Text = (string)FindResource("ALL FAN");
                else
                    tb_Fan.Text = (string)FindResource("SELECTED FAN");

                _FanIndex.Add(m_nFanRealIndex[1]);
            }
            else
                _FanIndex.Remove(m_nFanRealIndex[1]);

            foreach (int i in _FanIndex)
            {
                FanCurve fanCurve = new FanCurve(4);

                if (_FanIndex.Count > 1)
                {
                    fanCurve = _defaultCurve.DeepClone();
                    GetMaxRpm();
                    ViewCurve(fanCurve, fanCurve.curve.Length);
                    return;
                }
                else
                {
                    Vga_Controler.Current.GetFanCurve(ref fanCurve, i, true);
                    _nMaxRpm = fanCurve.curve[fanCurve.curve.Length - 1].Rpm;
                    for (int j = 0; j < fanCurve.curve.Length; j++)
                    {
                        if (fanCurve.curve[j].Rpm > 0)
                        {
                            _nMinRpm = fanCurve.curve[j].Rpm;
                            break;
                        }
                    }
                    ViewCurve(fanCurve, fanCurve.curve.Length);
                }
            }
        }

        /// <summary>
        /// Auto mode forces both fans on and disables fan selection, the canvas and the sub-mode
        /// buttons. The C images' Opacity doubles as state: imgAutoModeC at 1 means auto, and other
        /// handlers read that value.
        /// </summary>
        private void btnAutoMode(object sender, RoutedEventArgs e)
        {
            btn_center_fan.IsChecked = true;
            btn_both_fan.IsChecked = true;
            grid_Fan.IsEnabled = false;

            CanvasFan.IsEnabled = false;
            btnDynamic.IsEnabled = false;
            btnFixed.IsEnabled = false;

            imgAutoModeC.Opacity = 1;
            imgToggleC.Opacity = 0;

            imgAutoC.Opacity = 1;
            imgFixedC.Opacity = 0;

            _Mode = 0;
            ViewCurve(_defaultCurve, _defaultCurve.curve.Length);
        }

        private void btnToggle(object sender, RoutedEventArgs e)
        {
            // By operator precedence this reads FanCount > 2 ? false : (FanCount > 1), so
            // selection is enabled only for exactly two fans: 2 gives true, and 1 or 3 give false.
            grid_Fan.IsEnabled = Vga_Controler.Current.FanCount > 2 ? false : true && Vga_Controler.Current.FanCount > 1;
            // Restores the custom sub-mode from the first stored setting: fixed if it was
            // Manual, the curve otherwise.
            _Mode = settings[0].Mode == FanSetting.FanMode.Manual ? 1 : 2;

            CanvasFan.IsEnabled = true;
            btnDynamic.IsEnabled = true;
            btnFixed.IsEnabled = true;

            imgAutoModeC.Opacity = 0;
            imgToggleC.Opacity = 1;

            imgAutoC.Opacity = _Mode == 2 ? 1 : 0;
            imgFixedC.Opacity = _Mode == 1 ? 1 : 0;

            if (_Mode == 2)
            {
                // In curve mode it shows the curve of the fan that has the smallest top RPM.
                FanSetting setting = GetMinFanSetting(settings);
                ViewCurve(setting.Curve, setting.Curve.curve.Length);
            }
            else
                btnFixed.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // Stores the page state into settings for each selected fan; the entries are indexed
            // by hardware fan index.
            foreach (int i in _FanIndex)
            {
                settings[i] = LoadSetting();
            }
        }

        /// <summary>
        /// Curve sub-mode restarts from a copy of _defaultCurve, so earlier drags are discarded.
        /// _Mode becomes 2 only when the auto image is not lit.
        /// </summary>
        private void btnDynamicClick(object sender, RoutedEventArgs e)
        {
            imgAutoC.Opacity = 1;
            imgFixedC.Opacity = 0;
            grid_Fan.IsEnabled = true;

            _curve = _defaultCurve.DeepClone();
            ViewCurve(_curve, _curve.curve.Length);
            _Mode = imgAutoModeC.Opacity == 1 ? 0 : 2;
            foreach (int i in _FanIndex)
            {
                settings[i] = LoadSetting();
            }

            DrawCustomFanLine();
        }

        /// <summary>
        /// Fixed sub-mode forces both fans on, lifts _Percent to at least the minimum percent and
        /// draws one point at that speed.
        /// </summary>
        private void btnFixedClick(object sender, RoutedEventArgs e)
        {
            imgAutoC.Opacity = 0;
            imgFixedC.Opacity = 1;

            btn_center_fan.IsChecked = true;
            btn_both_fan.IsChecked = true;
            grid_Fan.IsEnabled = false;

            int nMin = (int)GetMinPercent();
            if (_Percent < nMin)
                _Percent = nMin;

            ViewSpeed(_Percent);
            _Mode = 1;

            foreach (int i in _FanIndex)
            {
                settings[i] = LoadSetting();
            }

            DrawCustomFanLine();
        }

        /// <summary>
        /// Turns _ptDatas into a curve: speed = 100 - Y, RPM 0 and temperature = X, with Y and X
        /// truncated. For example, (40, 50) becomes speed 50 at 40 °C.
        /// </summary>
        private FanCurve toCurve()
        {
            FanCurve curve = new FanCurve(_ptDatas.Length);
            for (int i = 0; i < _ptDatas.Length; i++)
            {
                curve.curve[i] = new FanPoint(100 - (int)_ptDatas[i].Y, 0, (int)_ptDatas[i].X);
            }
            return curve;
        }

        /// <summary>
        /// Redraws the polyline on rgbGrid2. It starts at x = 0 at the first point's height, passes
        /// through every point, and ends at the right edge at the last point's height, so the curve
        /// is flat outside the points. On a 400x200 canvas, (20, 60) draws at (80, 120).
        /// </summary>
        private void DrawCustomFanLine()
        {
            Polyline line = new Polyline();
            line.Stroke = new SolidColorBrush(Color.FromRgb(255, 100, 0));
            line.StrokeThickness = 2;
            line.Points.Add(new Point(0, _ptDatas[0].Y * _nCanvasHeight / 100));

            for (int i = 0; i < _ptDatas.Length; i++)
            {
                line.Points.Add(new Point((_ptDatas[i].X * _nCanvasWidth) / 100, (_ptDatas[i].Y * _nCanvasHeight) / 100));
            }
            line.Points.Add(new Point(_nCanvasWidth, _ptDatas[_ptDatas.Length - 1].Y * _nCanvasHeight / 100));

            rgbGrid2.Children.Clear();
            rgbGrid2.Children.Add(line);
        }


        /// <summary>
        /// The ellipse being dragged; it is set on press and cleared on release, on a move without
        /// the left button, or on leaving without the button held.
        /// </summary>
        Ellipse eLastPoint;
        /// <summary>
        /// Press: remembers the ellipse and parses its index from its name, so "Point2" gives 2.
        /// The neighbour limits stored here are recomputed on every move.
        /// </summary>
        private void Point_PointerPressed(object sender, MouseButtonEventArgs e)
        {
            Ellipse ell = sender as Ellipse;

            if (eLastPoint == null)
            {
                if (ell == null)
                    return;
                eLastPoint = ell;
            }

            e.Handled = true;
            // Recomputes only when a different point is grabbed.
            if (_currentMove != Convert.ToInt32(eLastPoint.Name.Replace("Point", "")))
            {
                _currentMove = Convert.ToInt32(eLastPoint.Name.Replace("Point", ""));

                if (_currentMove != 0)
                {
                    dLimitLowX = _ptDatas[_currentMove - 1].X * _nCanvasWidth / 100;
                    dLimitLowY = _ptDatas[_currentMove - 1].Y * _nCanvasHeight / 100;
                }
                if (_currentMove != _ptDatas.Length - 1)
                {
                    dLimitHighX = _ptDatas[_currentMove + 1].X * _nCanvasWidth / 100;
                    dLimitHighY = _ptDatas[_currentMove + 1].Y * _nCanvasHeight / 100;
                }

            }
        }

        /// <summary>
        /// Neighbour limits in canvas pixels: Low is taken from the next (hotter) point and High
        /// from the previous one during a move.
        /// </summary>
        double dLimitLowX = 0; double dLimitLowY = 0; double dLimitHighX; double dLimitHighY;
        /// <summary>
        /// Mouse position when the pointer entered a point; comparing against it tells whether a
        /// drag heads down (slower) or up.
        /// </summary>
        Point historyPoint;
        /// <summary>
        /// Drag: clamps the pointer to the canvas. It keeps each point between its neighbours with
        /// a 1% width gap, or 5% when IsAmdCard. It stops a hotter point from having a lower speed
        /// and applies the speed floor. It then stores the result in _ptDatas and _curve and
        /// redraws.
        /// </summary>
        private void Point_PointerMoved(object sender, MouseEventArgs e)
        {
            if (sender == null || eLastPoint == null)
                return;
            e.Handled = true;

            Point pt = e.GetPosition(CanvasGrid);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                TipBox.SetValue(Canvas.LeftProperty, pt.X);

                Point r = new Point(pt.X, pt.Y);
                double nCanvasHeight = _nCanvasHeight;

                //// set bounds
                if (r.X < 0) r.X = 0;
                // Canvas Y grows downward, so Y = 0 is 100% speed and Y = height is 0%.
                if (r.Y < 0) r.Y = 0;
                if (r.X > _nCanvasWidth) r.X = _nCanvasWidth;
                if (r.Y > nCanvasHeight) r.Y = nCanvasHeight;

                // Cards where IsAmdCard is true cannot place a point below 25% of the width (25 °C
                // in percent units).
                if (Vga_Controler.Current.IsAmdCard)
                {
                    if (r.X < _nCanvasWidth * 0.25)
                        r.X = _nCanvasWidth * 0.25;
                }

                // prevent overlapping the next
                Ellipse nextData = _currentMove < _ptMoves.Length - 1 ? _ptMoves[_currentMove + 1] : null;
                Ellipse preData = _currentMove > 0 ? _ptMoves[_currentMove - 1] : null;

                if (nextData != null)
                {
                    // Centre of the next ellipse. For example, at width 400 with the next centre
                    // at 200, X is capped at 196, and the Y is kept no lower on screen than the
                    // next point.
                    dLimitLowX = Convert.ToDouble(nextData.GetValue(Canvas.LeftProperty)) + eLastPoint.Width / 2;
                    dLimitLowY = Convert.ToDouble(nextData.GetValue(Canvas.TopProperty)) + eLastPoint.Width / 2;

                    if (r.X >= dLimitLowX)
                        r.X = dLimitLowX - _nCanvasWidth * 0.01;
                    if (r.Y < dLimitLowY)
                        r.Y = dLimitLowY;

                    if (Vga_Controler.Current.IsAmdCard)
                        if (dLimitLowX - r.X < _nCanvasWidth * 0.05)
                            r.X = dLimitLowX - _nCanvasWidth * 0.05;
                }

                if (preData != null)
                {
                    // Centre of the previous ellipse; this point may not be left of it, and its
                    // speed may not be below the previous point's (a larger Y is a lower speed).
                    dLimitHighX = Convert.ToDouble(preData.GetValue(Canvas.LeftProperty)) + eLastPoint.Width / 2;
                    dLimitHighY = Convert.ToDouble(preData.GetValue(Canvas.TopProperty)) + eLastPoint.Width / 2;

                    if (r.X <= dLimitHighX)
                        r.X = dLimitHighX + _nCanvasWidth * 0.01;
                    if (r.Y > dLimitHighY)
                        r.Y = dLimitHighY;

                    if (Vga_Controler.Current.IsAmdCard)
                        if (r.X - dLimitHighX < _nCanvasWidth * 0.05)
                            r.X = dLimitHighX + _nCanvasWidth * 0.05;
                }

                //固定/曲線模式設定，百分比固定
                if (_Mode == 1 || _Mode == 2)
                {
                    // Pixel Y of the minimum speed. For example, with a 30% minimum and a 200 px
                    // height, (100 - 30) * 200 / 100 = 140, so anything below 140 px is under the
                    // floor.
                    double dMin = GetMinPercent();
                    double dRange = (100 - dMin) * (int)_nCanvasHeight / 100;

                    // The last point has no hotter neighbour, so the floor line also serves as its
                    // lower limit.
                    if (nextData == null)
                        dLimitLowY = dRange;
                    // Moving down past the floor snaps to the floor, or to the bottom (0% speed)
                    // when IsNvCard and fan stop is on.
                    if (historyPoint.Y < r.Y && dRange < r.Y)
                    {
                        if (Vga_Controler.Current.IsNvCard && IsFanStop())
                            r.Y = _nCanvasHeight;
                        else
                            r.Y = dRange;
                    }
                    else if (historyPoint.Y > r.Y && dRange < r.Y && dLimitLowY < r.Y)
                    {
                        r.Y = dRange;
                    }
                }

                eLastPoint.SetValue(Canvas.LeftProperty, r.X - eLastPoint.Width / 2);
                eLastPoint.SetValue(Canvas.TopProperty, r.Y - eLastPoint.Width / 2);
                // Stores the clamped centre back as percent, which is the form every other method
                // reads.
                _ptDatas[_currentMove] = new Point(r.X * 100 / _nCanvasWidth, r.Y * 100 / _nCanvasHeight);
                TipData.Text = GetPointText(_currentMove);
                TipBox.SetValue(Canvas.LeftProperty, r.X);
                TipBox.SetValue(Canvas.TopProperty, r.Y - TipBox.ActualHeight);
                // Hides the tip when clamping moved the point away from the pointer.
                if (pt.Y != r.Y || pt.X != r.X)
                    TipBox.Visibility = Visibility.Collapsed;

                if (_Mode == 1 || _Mode == 2)
                    _Percent = 100 - (int)_ptDatas[_currentMove].Y;

                // Fixed mode: every curve point takes the first point's speed, and the
                // temperatures stay as they were. For IsNvCard, RPM = speed * _nMaxRpm / 100; for
                // example, Y = 40 gives 60% and 60 * 4500 / 100 = 2700 RPM. Other cards store RPM
                // 0 with speed floored at 23.
                if (imgFixedC.Opacity == 1)
                {
                    for (int i = 0; i < _curve.curve.Length; i++)
                    {
                        if (Vga_Controler.Current.IsNvCard)
                        {
                            _curve.curve[i].Rpm = (int)(100 - _ptDatas[0].Y) * _nMaxRpm / 100;
                            _curve.curve[i].Speed = (int)(100 - _ptDatas[0].Y);
                            _curve.curve[i].Temperature = _curve.curve[i].Temperature;
                        }
                        else
                        {
                            _curve.curve[i].Rpm = 0;
                            _curve.curve[i].Speed = (int)(100 - _ptDatas[0].Y);
                            if (_curve.curve[i].Speed < 23)
                                _curve.curve[i].Speed = 23;
                            _curve.curve[i].Temperature = _curve.curve[i].Temperature;
                        }
                    }
                }
                else
                {
                    // Curve mode: each point's temperature comes from its X and its speed from 100
                    // - Y, with the same RPM rule and 23% floor as fixed mode.
                    for (int i = 0; i < _ptDatas.Length; i++)
                    {
                        if (Vga_Controler.Current.IsNvCard)
                        {
                            _curve.curve[i].Rpm = (int)(100 - _ptDatas[i].Y) * _nMaxRpm / 100;
                            _curve.curve[i].Speed = (int)(100 - _ptDatas[i].Y);
                            _curve.curve[i].Temperature = (int)_ptDatas[i].X;
                        }
                        else
                        {
                            _curve.curve[i].Rpm = 0;
                            _curve.curve[i].Speed = (int)(100 - _ptDatas[i].Y);
                            if (_curve.curve[i].Speed < 23)
                                _curve.curve[i].Speed = 23;
                            _curve.curve[i].Temperature = (int)_ptDatas[i].X;
                        }
                    }
                }

                DrawCustomFanLine();
            }
            else if (eLastPoint != null)
                eLastPoint = null;
        }

        /// <summary>
        /// Hover: records the entry position for the drag direction and shows the point's value tip
        /// at the pointer.
        /// </summary>
        private void Point_PointerEntered(object sender, MouseEventArgs e)
        {
            Ellipse ell = sender as Ellipse;
            if (sender == null)
                return;
            e.Handled = true;

            // Parses the index from the "PointN" name that NewMovePoint and CanvasGrid_Loaded give
            // each ellipse.
            int nIndex = Convert.ToInt32(ell.Name.Replace("Point", ""));

            Point pt = e.GetPosition(CanvasGrid);
            historyPoint = new Point(pt.X, pt.Y);

            TipData.Text = GetPointText(nIndex);
            TipBox.Visibility = Visibility.Visible;
            TipBox.SetValue(Canvas.LeftProperty, pt.X);
            TipBox.SetValue(Canvas.TopProperty, pt.Y);
        }

        /// <summary>
        /// Leaving a point while the button is still held means the pointer outran the ellipse. It
        /// applies the same clamping as a move so the point follows to the edge, but it updates
        /// only _ptDatas and _Percent, not _curve. Leaving without the button ends the drag.
        /// </summary>
        private void Point_PointerExited(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && eLastPoint != null)
            {
                Point pt = e.GetPosition(CanvasGrid);
                Point r = pt;

                // For IsAmdCard the bottom bound moves up to the range minimum; for example, a 200
                // px height with Min 20 limits Y to 160.
                double nCanvasHeight = (!Vga_Controler.Current.IsAmdCard) ? _nCanvasHeight : (_nCanvasHeight / 100 * (100 - _range.Min));

                //// set bounds
                if (r.X < 0) r.X = 0;
                if (r.Y < 0) r.Y = 0;
                if (r.X > _nCanvasWidth) r.X = _nCanvasWidth;
                if (r.Y > nCanvasHeight) r.Y = nCanvasHeight;

                if (Vga_Controler.Current.IsAmdCard)
                {
                    if (r.X < _nCanvasWidth * 0.25)
                        r.X = _nCanvasWidth * 0.25;
                }

                // prevent overlapping the next
                Ellipse nextData = _currentMove < _ptMoves.Length - 1 ? _ptMoves[_currentMove + 1] : null;
                Ellipse preData = _currentMove > 0 ? _ptMoves[_currentMove - 1] : null;

                if (nextData != null)
                {
                    dLimitLowX = Convert.ToDouble(nextData.GetValue(Canvas.LeftProperty)) + eLastPoint.Width / 2;
                    dLimitLowY = Convert.ToDouble(nextData.GetValue(Canvas.TopProperty)) + eLastPoint.Width / 2;

                    if (r.X >= dLimitLowX)
                        r.X = dLimitLowX - _nCanvasWidth * 0.01;
                    if (r.Y < dLimitLowY)
                        r.Y = dLimitLowY;

                    if (Vga_Controler.Current.IsAmdCard)
                        if (dLimitLowX - r.X < _nCanvasWidth * 0.05)
                            r.X = dLimitLowX - _nCanvasWidth * 0.05;
                }

                if (preData != null)
                {
                    dLimitHighX = Convert.ToDouble(preData.GetValue(Canvas.LeftProperty)) + eLastPoint.Width / 2;
                    dLimitHighY = Convert.ToDouble(preData.GetValue(Canvas.TopProperty)) + eLastPoint.Width / 2;

                    if (r.X <= dLimitHighX)
                        r.X = dLimitHighX + _nCanvasWidth * 0.01;
                    if (r.Y > dLimitHighY)
                        r.Y = dLimitHighY;

                    if (Vga_Controler.Current.IsAmdCard)
                        if (r.X - dLimitHighX < _nCanvasWidth * 0.05)
                            r.X = dLimitHighX + _nCanvasWidth * 0.05;
                }

                //固定/曲線模式設定，百分比固定
                if (_Mode == 1 || _Mode == 2)
                {
                    double dMin = GetMinPercent();
                    double dRange = (100 - dMin) * _nCanvasHeight / 100;

                    if (historyPoint.Y < r.Y && dRange < r.Y)
                    {
                        if (Vga_Controler.Current.IsNvCard && IsFanStop())
                            r.Y = _nCanvasHeight;
                        else
                            r.Y = dRange;
                    }
                    else if (historyPoint.Y > r.Y && dRange < r.Y && dLimitLowY < r.Y)
                    {
                        r.Y = dRange;
                    }
                }

                eLastPoint.SetValue(Canvas.LeftProperty, r.X - eLastPoint.Width / 2);
                eLastPoint.SetValue(Canvas.TopProperty, r.Y - eLastPoint.Width / 2);
                _ptDatas[_currentMove] = new Point(r.X * 100 / _nCanvasWidth, r.Y * 100 / _nCanvasHeight);
                TipData.Text = GetPointText(_currentMove);
                TipBox.SetValue(Canvas.LeftProperty, pt.X);
                TipBox.SetValue(Canvas.TopProperty, pt.Y - TipBox.ActualHeight);


                // Unlike the move handler, this updates _Percent only in fixed mode.
                if (_Mode == 1)
                    _Percent = 100 - (int)_ptDatas[_currentMove].Y;

                DrawCustomFanLine();
            }
            else
            {
                TipBox.Visibility = Visibility.Collapsed;
                eLastPoint = null;
            }

        }

        /// <summary>
        /// Tip text. IsNvCard shows RPM from the percent: X 55, Y 40 and max 4500 give "55°C,
        /// 2700RPM". Other cards show the percent, "55°C, 60%". Convert.ToInt32 rounds while the
        /// int cast truncates.
        /// </summary>
        private string GetPointText(int nIndex)
        {
            if (Vga_Controler.Current.IsNvCard)
                return $"{Convert.ToInt32(_ptDatas[nIndex].X)}°C, {(int)((100 - _ptDatas[nIndex].Y) * _nMaxRpm / 100)}RPM";
            else
                return $"{Convert.ToInt32(_ptDatas[nIndex].X)}°C, {100 - Convert.ToInt32(_ptDatas[nIndex].Y)}%";
        }

        /// <summary>
        /// Release ends the drag; the position read here is not used further.
        /// </summary>
        private void Point_PointerReleased(object sender, MouseButtonEventArgs e)
        {
            eLastPoint = null;
            if (sender == null)
                return;
            e.Handled = true;
            Point pt = e.GetPosition(CanvasGrid);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Fills lstProfileName and the stored selection from the "Fans" profile list, binds the
        /// combo with one entry per name plus an "AddProfiles" entry whose Index equals the name
        /// count, and loads the selected profile. When Get returns false, every fan gets
        /// DefaultProfile.
        /// </summary>
        private FanSetting[] LoadProfile()
        {
            Profile pf = new Profile(Vga_Controler.ProfileId);

            int nIndex = 0;

            pf.List(ref lstProfileName, ref nIndex, "Fans");
            _CurrentProfile = nIndex;

            //加入下拉式選單
            List<ProfileNames> lst = new List<ProfileNames>();

            for (int i = 0; i < lstProfileName.Count; i++)
            {
                ProfileNames data = new ProfileNames();
                data.Name = lstProfileName[i];
                data.Index = i;
                lst.Add(data);
            }

            ProfileNames addItem = new ProfileNames();
            addItem.Name = (string)FindResource("AddProfiles");
            addItem.Index = lstProfileName.Count;
            lst.Add(addItem);

            cmbProfile.ItemsSource = lst;
            cmbProfile.SelectedIndex = nIndex;

            // This local array shadows the field; callers assign the returned array to settings
            // themselves.
            FanSetting[] settings = new FanSetting[Vga_Controler.Current.FanCount];
            if (!pf.Get(ref settings, lstProfileName[nIndex]))
            {
                for (int i = 0; i < settings.Length; i++)
                {
                    settings[i] = DefaultProfile(i);
                }
            }
            return settings;

        }

        /// <summary>
        /// Builds a fresh setting for one fan: auto mode, fan stop only where supported, that fan's
        /// curve read from the card, and speed at the range minimum. It needs _defaultCurve (used
        /// by IsSupportFanStop) and _range to be loaded already.
        /// </summary>
        private FanSetting DefaultProfile(int nFanIndex)
        {
            FanSetting setting = new FanSetting();
            //預設automode
            setting.Mode = FanSetting.FanMode.Auto;
            
            //預設沒有支援停轉則關閉
            if (!IsSupportFanStop())
                setting.Stop = false;
            else
                setting.Stop = true;

            //預設曲線值
            FanCurve curve = new FanCurve(3);
            Vga_Controler.Current.GetFanCurve(ref curve, nFanIndex, true);
            setting.Curve = curve;

            //預設速度值 or 固定 PWM
            setting.Speed = (int)_range.Min;
            
            return setting;
        }

        /// <summary>
        /// Entry point that prepares the page for the current card. It returns 0 without a card, -1
        /// if a default curve cannot be read, and 1 otherwise. The order matters: the curves come
        /// before the RPM limits, the limits before choosing _defaultCurve, and _range before
        /// LoadProfile because DefaultProfile reads _range.Min. ApplyFan at the end pushes the
        /// loaded profile to the card.
        /// </summary>
        public int LoadDevice()
        {
            if (Vga_Controler.Current == null)
                return 0;

            timer = new DispatcherTimer();
            timer.Tick += MonitorTimer;
            //間隔，等產生才不會錯誤
            timer.Interval = TimeSpan.FromSeconds(2.0);
            // Ticks go to MonitorTimer, which itself returns early while the page is not visible.
            timer.Start();

            //初始化
            btn_both_fan.IsChecked = true;
            btn_center_fan.IsChecked = true;

            btn_both_fan.Width = 720;
            btn_center_fan.Width = 220;

            btn_center_fan.HorizontalAlignment = HorizontalAlignment.Center;

            Grid.SetColumn(btn_center_fan, 2);
            Grid.SetColumn(btn_both_fan, 0);
            Grid.SetColumnSpan(btn_both_fan, 3);
            Grid.SetColumnSpan(btn_center_fan, 1);

            btn_both_fan.Style = this.FindResource("ToggleSideFanStyle") as Style;
            btn_center_fan.Style = this.FindResource("ToggleRightFanStyle") as Style;

            _FanIndex.Clear();
            // m_nFanRealIndex maps the first two fans (the toggles); a third fan keeps its own index.
            for(int i=0;i < Vga_Controler.Current.FanCount;i++)
                _FanIndex.Add(i < m_nFanRealIndex.Length ? m_nFanRealIndex[i] : i);

            try
            {
                _defaultCurves = new FanCurve[Vga_Controler.Current.FanCount];

                // GetFanCurve fills the element through ref; a null result stops the load before
                // any limits are derived from it.
                Vga_Controler.Current.GetFanCurve(ref _defaultCurves[0], 0, true);
                if (_defaultCurves[0] == null)
                {
                    Save_to_Log("ucVga:FanDefautlCurve Fail", "_defaultCurves[0] is null");
                    return -1;
                }
                for (int i = 1; i < Vga_Controler.Current.FanCount; i++)
                {
                    Vga_Controler.Current.GetFanCurve(ref _defaultCurves[i], i, true);
                    if (_defaultCurves[i] == null)
                    {
                        Save_to_Log("ucVga:FanDefautlCurve Fail", "_defaultCurves[" + i + "] is null");
                        return -1;
                    }
                }

                // GetMaxRpm must run before GetMinDefaultFanCurve, which looks for a point whose
                // RPM equals _nMaxRpm.
                GetMaxRpm();
                GetMinRpm();
                _defaultCurve = GetMinDefaultFanCurve(_defaultCurves);


            }
            catch (Exception ex)
            {
                Save_to_Log("ucVga:FanDefautlCurve Fail", ex.Message);
            }

            // Cards whose SSID is in this list get the fan mapping swapped, so the left button
            // drives hardware fan 1 and the right button drives fan 0.
            List<uint> lstLeftFan = new List<uint>{
                            0x403Fu, 0x4040u, 0x404Bu, 0x404Du,
                            0x405Cu, 0x405Du, 0x404Eu, 0x405Cu,
                            0x4069u, 0x406Au, 0x405Au, 0x405Eu,
                            0x4077u, 0x407Eu, 0x4071u, 0x4072u,
                            0x4073u, 0x4074u, 0x40A1u, 0x40C0u,
                            0x40BFu, 0x40BBu, 0x40BCu, 0x40D4u,
                            0x40BDu, 0x40C9u, 0x40CEu, 0x40E5u,
                            0x40D9u
            };
            if (lstLeftFan.Contains(Vga_Controler.Current.info.SSID))
            {
                m_nFanRealIndex[0] = 1; m_nFanRealIndex[1] = 0;
            }

            //Modify button style
            List<uint> lstTrueFan = new List<uint>{
                            0x403Eu, 0x403Du, 0x4046u, 0x4069u,
                            0x404Fu, 0x4051u, 0x4052u, 0x408Eu,
                            0x409Eu, 0x40A5u, 0x4041u, 0x4080u,
                            0x4055u, 0x4081u, 0x405Au, 0x4074u
            };
            if (lstTrueFan.Contains(Vga_Controler.Current.info.SSID))
            {
                btn_both_fan.Style = this.FindResource("ToggleBothFanStyle") as Style;
                btn_center_fan.Style = this.FindResource("ToggleCenterFanStyle") as Style;

                Grid.SetColumn(btn_center_fan, 1);
            }
            List<uint> lstCenterFan = new List<uint>{
                            0x405Bu, 0x4060u, 0x1467u, 0x4063u,
                            0x1470u, 0x4071u, 0x4072u
            };
            // This group uses the centre style on both buttons and narrows the left button to 220.
            if (lstCenterFan.Contains(Vga_Controler.Current.info.SSID))
            {
                btn_both_fan.Width = 220;

                btn_both_fan.Style = this.FindResource("ToggleCenterFanStyle") as Style;
                btn_center_fan.Style = this.FindResource("ToggleCenterFanStyle") as Style;
            }

            //將 btn_both_fan/btn_center_fan 交換位置

            List<uint> lstRightFan = new List<uint>{
                            0x40C3u, 0x40AEu
            };
            // This group swaps the two buttons' widths and spans, so the right button becomes the
            // wide one.
            if (lstRightFan.Contains(Vga_Controler.Current.info.SSID))
            {
                Grid.SetColumn(btn_center_fan, 1);
                Grid.SetColumnSpan(btn_center_fan, 3);
                Grid.SetColumnSpan(btn_both_fan, 1);

                btn_both_fan.Width = 220;
                btn_center_fan.Width = 720;

                btn_center_fan.HorizontalAlignment = HorizontalAlignment.Left;

                btn_center_fan.Style = this.FindResource("ToggleRightSideFanStyle") as Style;
                btn_both_fan.Style = this.FindResource("ToggleRightFanStyle") as Style;
            }

            _range = Vga_Controler.Current.GetRange((int)Feature.FanSpeed);
            _allRange = Vga_Controler.Current.Range;
            // Fan selection is enabled only when the card has more than one fan.
            grid_Fan.IsEnabled = Vga_Controler.Current.FanCount > 1 ? true : false;
            _Percent = (int)_range.Min;

            settings = LoadProfile();
            ViewProfile(settings);

            // These three SSIDs hide the selection grid and show one tagged readout, which
            // MonitorTimer fills from whichever fan reports RPM.
            if (Vga_Controler.Current.info.SSID == 0x40C4 || Vga_Controler.Current.info.SSID == 0x40C7 || Vga_Controler.Current.info.SSID == 0x40D6)
            {
                //one fans
                grid_Fan.Visibility = Visibility.Collapsed;
                tb_Fan.Visibility = Visibility.Visible;
                All_fan_text.Visibility = Visibility.Visible;
                All_fan_text.Tag = "W4Fan1";
            }
            else
            {
                grid_Fan.Visibility = Vga_Controler.Current.FanCount > 1 ? Visibility.Visible : Visibility.Collapsed;
                All_fan_text.Visibility = Vga_Controler.Current.FanCount > 1 ? Visibility.Collapsed : Visibility.Visible;
            }

            // Without fan-stop support, the toggle is cleared as well as hidden, so IsFanStop
            // stays false and the speed floor always applies.
            if (!IsSupportFanStop())
            {
                fd_fanstop.Visibility = Visibility.Collapsed;
                fd_trigger.IsChecked = false;
                fd_trigger.Visibility = Visibility.Collapsed;
            }

            if (Vga_Controler.Current.IsAmdCard)    
                txt_FanUnit.Text = this.FindResource("DUTY").ToString() ;
            else
                txt_FanUnit.Text = "RPM";

            txt_ModelName.Text = Vga_Controler.Current.info.Modelname;
            DrawCustomFanLine();

            // The language dictionary is merged before ApplyFan; later FindResource calls for
            // captions and messages resolve through it.
            UICulture(Vga_Controler.sCurrent_lang);
            ApplyFan();
            return 1;
        }

        /// <summary>
        /// Picks eng.xaml, chs.xaml or cht.xaml from the culture name, falling back to eng.xaml.
        /// Each call merges another dictionary, and WPF looks keys up in the most recently added
        /// one first.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            string src = "eng.xaml";
            if (CurrentUICulture == "en-US")
            {
                src = "eng.xaml";
            }
            else if (CurrentUICulture == "zh-CN")
            {
                src = "chs.xaml";
            }
            else if (CurrentUICulture == "zh-TW")
            {
                src = "cht.xaml";
            }
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri($"pack://application:,,,/ucVga;component/Lang/{src}", UriKind.Absolute);
            Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// Picks the default curve of a fan that has a point whose RPM equals _nMaxRpm, the
        /// smallest top RPM. The break leaves only the inner loop, so when several fans match the
        /// last one wins. Fan 0's clone is used when there is one fan or no match. For example,
        /// with tops 3000 and 3200, _nMaxRpm is 3000 and fan 0 is chosen.
        /// </summary>
        private FanCurve GetMinDefaultFanCurve(FanCurve[] fanCurves)
        {
            FanCurve curve = fanCurves[0].DeepClone();
            if(Vga_Controler.Current.FanCount > 1)
            {
                int nMaxFan = _nMaxRpm;
                for (int i = 0; i < fanCurves.Length; i++)
                {
                    for (int j = 0; j < fanCurves[i].curve.Length; j++)
                    {
                        if (fanCurves[i].curve[j].Rpm == nMaxFan)
                        {
                            // A match returns the array element itself, not a clone, so changes to
                            // the result also change that _defaultCurves entry.
                            curve = fanCurves[i];
                            break;
                        }
                    }
                }
            }
            return curve;
        }

        /// <summary>
        /// Same selection as GetMinDefaultFanCurve, applied to stored settings: it returns the
        /// setting whose curve contains a point at _nMaxRpm, or a clone of the first one. Other
        /// cards than NVIDIA keep the page's setting in the first entry only (Apply), so they show it.
        /// </summary>
        private FanSetting GetMinFanSetting(FanSetting[] settings)
        {
            FanSetting setting = settings[0].DeepClone();
            if (Vga_Controler.Current.FanCount > 1 && Vga_Controler.Current.IsNvCard)
            {
                int nMaxFan = _nMaxRpm;
                for (int i = 0; i < settings.Length; i++)
                {
                    for (int j = 0; j < settings[i].Curve.curve.Length; j++)
                    {
                        if (settings[i].Curve.curve[j].Rpm == nMaxFan)
                        {
                            setting = settings[i];
                            break;
                        }
                    }
                }
            }
            return setting;
        }

        /// <summary>
        /// Shows a loaded profile. It takes the chosen fan's setting, makes its curve the working
        /// _curve, restores the fan-stop toggle, and sets the images, buttons and _Mode for its
        /// mode before drawing.
        /// </summary>
        private void ViewProfile(FanSetting[] settings)
        {
            FanSetting setting = GetMinFanSetting(settings);
            _curve = setting.Curve;

            fd_trigger.IsChecked = setting.Stop;

            switch (setting.Mode)
            {
                case FanSetting.FanMode.Auto:
                    imgAutoModeC.Opacity = 1;
                    imgToggleC.Opacity = 0;

                    imgAutoC.Opacity = 1;
                    imgFixedC.Opacity = 0;

                    _Mode = 0;
                    btn_center_fan.IsChecked = true;
                    btn_both_fan.IsChecked = true;
                    grid_Fan.IsEnabled = false;

                    CanvasFan.IsEnabled = false;
                    btnDynamic.IsEnabled = false;
                    btnFixed.IsEnabled = false;
                    btn_both_fan.IsChecked = btn_center_fan.IsChecked = true;

                    // Auto mode draws the card default, not the stored curve.
                    ViewCurve(_defaultCurve, _defaultCurve.curve.Length);
                    break;

                case FanSetting.FanMode.Custom:
                    imgAutoModeC.Opacity = 0;
                    imgToggleC.Opacity = 1;

                    imgAutoC.Opacity = 1;
                    imgFixedC.Opacity = 0;

                    _Mode = 2;
                    CanvasFan.IsEnabled = true;
                    btnDynamic.IsEnabled = true;
                    btnFixed.IsEnabled = true;

                    grid_Fan.IsEnabled = Vga_Controler.Current.FanCount > 2 ? false : true && Vga_Controler.Current.FanCount > 1;
                    btn_both_fan.IsChecked = btn_center_fan.IsChecked = true;

                    ViewCurve(setting.Curve, setting.Curve.curve.Length);
                    break;

                case FanSetting.FanMode.Manual:
                    imgAutoModeC.Opacity = 0;
                    imgToggleC.Opacity = 1;

                    imgAutoC.Opacity = 0;
                    imgFixedC.Opacity = 1;

                    btn_center_fan.IsChecked = true;
                    btn_both_fan.IsChecked = true;

                    grid_Fan.IsEnabled = false;

                    CanvasFan.IsEnabled = true;
                    btnDynamic.IsEnabled = true;
                    btnFixed.IsEnabled = true;

                    btn_both_fan.IsChecked = btn_center_fan.IsChecked = true;
                    // Fixed mode draws one point at the stored speed, which Apply and Save send.
                    _Percent = setting.Speed;
                    ViewSpeed(_Percent);
                    _Mode = 1;
                    break;
            }
            DrawCustomFanLine();
        }

        /// <summary>
        /// Builds a flat curve at Percent on the default curve's temperatures and shows only its
        /// first point. For IsNvCard the RPM is _nMaxRpm * Percent / 100, so 40% of 4500 gives
        /// 1800; other cards store RPM 0.
        /// </summary>
        private void ViewSpeed(int Percent)
        {
            FanCurve curve = new FanCurve(_defaultCurve.curve.Length);
            for (int i = 0; i < curve.curve.Length; i++)
            {
                if (Vga_Controler.Current.IsNvCard)
                {
                    curve.curve[i] = new FanPoint(Percent, _nMaxRpm * Percent / 100, _defaultCurve.curve[i].Temperature);
                }
                else
                {
                    curve.curve[i] = new FanPoint(Percent, 0 , _defaultCurve.curve[i].Temperature);
                }
            }
            ViewCurve(curve, 1);
        }

        private bool IsFanStop()
        {
            return fd_trigger.IsChecked == true;
        }

        /// <summary>
        /// Rebuilds _FanIndex from the toggles and sets _nMaxRpm to the smallest last-point RPM
        /// among fan 0 and the selected fans. Fan 0 is always counted; for example, 3000 and 3200
        /// give 3000. With nothing selected it keeps the old value.
        /// </summary>
        private void GetMaxRpm()
        {
            _FanIndex = new List<int>();
            if ((bool)btn_both_fan.IsChecked)
                _FanIndex.Add(m_nFanRealIndex[0]);

            //nb only one fan
            if ((bool)btn_center_fan.IsChecked && Vga_Controler.Current.FanCount > 1)
                _FanIndex.Add(m_nFanRealIndex[1]);

            if (_FanIndex.Count > 0)
            {
                List<int> lstMaxValues = new List<int>();

                lstMaxValues.Add(_defaultCurves[0].curve[_defaultCurves[0].curve.Length - 1].Rpm);

                foreach (int j in _FanIndex)
                {
                    lstMaxValues.Add(_defaultCurves[j].curve[_defaultCurves[j].curve.Length - 1].Rpm);
                }

                _nMaxRpm = lstMaxValues.Min();
            }
        }

        /// <summary>
        /// Rebuilds _FanIndex from the toggles, but checks every default curve whether selected or
        /// not. It takes each curve's first nonzero RPM and keeps the largest; for example, 1200
        /// and 1400 give 1400, and curves with no nonzero point give 0.
        /// </summary>
        private void GetMinRpm()
        {
            _FanIndex = new List<int>();
            if ((bool)btn_both_fan.IsChecked)
                _FanIndex.Add(m_nFanRealIndex[0]);

            //nb only one fan
            if ((bool)btn_center_fan.IsChecked && Vga_Controler.Current.FanCount > 1)
                _FanIndex.Add(m_nFanRealIndex[1]);

            if (_FanIndex.Count > 0)
            {
                List<int> lstValues = new List<int>();   

                for(int i=0;i < _defaultCurves.Length; i++)
                {
                    for (int j = 0; j < _defaultCurves[i].curve.Length; j++)
                    {
                        if (_defaultCurves[i].curve[j].Rpm > 0)
                        {
                            lstValues.Add(_defaultCurves[i].curve[j].Rpm);
                            break;
                        }
                    }
                }

                _nMinRpm = lstValues.Count > 0 ? lstValues.Max() : 0;
            }
        }

        /// <summary>
        /// Minimum allowed speed in percent. For IsNvCard it is _nMinRpm as a share of _nMaxRpm, so
        /// 1400 of 4500 gives about 31.1. Other cards use the default curve's first speed, raised
        /// to at least 23. It also rebuilds _FanIndex from the toggles.
        /// </summary>
        private double GetMinPercent()
        {
            _FanIndex = new List<int>();
            double dMin;

            if ((bool)btn_both_fan.IsChecked)
                _FanIndex.Add(m_nFanRealIndex[0]);

            //nb only one fan
            if ((bool)btn_center_fan.IsChecked && Vga_Controler.Current.FanCount > 1)
                _FanIndex.Add(m_nFanRealIndex[1]);

            dMin = 0;
            if (Vga_Controler.Current.IsNvCard)
            {
                dMin = _nMinRpm * 100.0 / _nMaxRpm;
            }
            else
            {
                dMin = _defaultCurve.curve[0].Speed < 23 ? 23 : _defaultCurve.curve[0].Speed;
            }
           
            return dMin;
        }

        /// <summary>
        /// Redraws the curve. It works on a clone so the caller's curve is untouched, then rebuilds
        /// the ellipse and point arrays with nShowPoint entries and removes old ellipses. Speed is
        /// derived per point, and the resulting speed and RPM are written into _curve at the same
        /// index. Only the first nShowPoint points become ellipses.
        /// </summary>
        private void ViewCurve(FanCurve fcurve, int nShowPoint)
        {
            FanCurve curveData = fcurve.DeepClone();

            _ptMoves = new Ellipse[nShowPoint];      // 移動點位置
            _ptDatas = new Point[nShowPoint];        // 曲線數值

            RemoveAllPoint();
            for (int i = 0; i < curveData.curve.Length; i++)
            {
                if (curveData.curve[i] != null)
                {
                    // For IsNvCard the displayed speed is the RPM share of _nMaxRpm. A nonzero RPM
                    // below _nMinRpm is lifted: 900 with a min of 1400 and a max of 4500 shows
                    // about 31%.
                    double nSpeed = curveData.curve[i].Rpm * 100.0 / _nMaxRpm;

                    int nRpm = curveData.curve[i].Rpm;
                    if (Vga_Controler.Current.IsNvCard)
                    {
                        nSpeed = curveData.curve[i].Rpm * 100.0 / _nMaxRpm;
                        if (curveData.curve[i].Rpm > 0 && nRpm < _nMinRpm)
                        {
                            nSpeed = _nMinRpm * 100.0 / _nMaxRpm;
                            nRpm = _nMinRpm;
                        }
                    
                        //fix bug1476 for EC deal with speed, we convert to the ratio of RPM and _nMaxRpm
                        curveData.curve[i].Speed = (int)nSpeed;
                        _curve.curve[i].Speed = curveData.curve[i].Speed;
                        _curve.curve[i].Rpm = nRpm;
                    }
                    else
                    {
                        nSpeed = curveData.curve[i].Speed;
                    }

                    // Without fan stop no point may sit below the minimum percent; its speed is
                    // raised, and a zero RPM in _curve becomes _nMinRpm.
                    if (!IsFanStop() && curveData.curve[i].Speed < GetMinPercent())
                    {
                        curveData.curve[i].Speed = (int)GetMinPercent();

                        _curve.curve[i].Speed = (int)GetMinPercent();
                        if(_curve.curve[i].Rpm == 0)
                            _curve.curve[i].Rpm = _nMinRpm;

                        nSpeed = GetMinPercent();
                    }

                    if (nShowPoint > i)
                    {
                        int x = curveData.curve[i].Temperature;

                        // Stored as 100 - speed so that Y follows the canvas's downward axis.
                        _ptDatas[i] = new Point(x, 100 - nSpeed);
                        _ptMoves[i] = NewMovePoint(curveData.curve[i], nSpeed, i);
                        CanvasGrid.Children.Add(_ptMoves[i]);
                    }
                }
            }

            DrawCustomFanLine();
        }

        /// <summary>
        /// Creates one draggable point named "PointN", which the mouse handlers parse back to N. It
        /// is placed so its centre lands at temperature percent of the width and (100 - speed)
        /// percent of the height. It returns null for a null point.
        /// </summary>
        private Ellipse NewMovePoint(FanPoint pt, double dYSpeed, int i)
        {
            if (pt == null)
                return null;

            Ellipse Move;
            Move = new Ellipse()
            {
                Name = "Point" + i.ToString(),
                Fill = new SolidColorBrush(Color.FromRgb(255, 100, 0)),
                Stroke = new SolidColorBrush(Color.FromRgb(31, 35, 39)),
                StrokeThickness = 3,
                Width = _radius * 2,
                Height = _radius * 2
            };
            Move.MouseLeftButtonDown += Point_PointerPressed;
            Move.MouseMove += Point_PointerMoved;
            Move.MouseLeftButtonUp += Point_PointerReleased;
            Move.MouseEnter += Point_PointerEntered;
            Move.MouseLeave += Point_PointerExited;

            Move.HorizontalAlignment = HorizontalAlignment.Left;
            Move.VerticalAlignment = VerticalAlignment.Top;
            Move.SetValue(Canvas.LeftProperty, (pt.Temperature * _nCanvasWidth / 100) - _radius);
            Move.SetValue(Canvas.TopProperty, ((100 - dYSpeed) * _nCanvasHeight / 100) - _radius);
            return Move;
        }

        /// <summary>
        /// Save button: applies the page to the card, stores settings under the selected profile
        /// name, and records that selection in the "Fans" list.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Apply();            
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(settings, ProfileList[cmbProfile.SelectedIndex].Name);
            Vga_Controler.Profile.UpdateList(lstProfileName, cmbProfile.SelectedIndex, "Fans");
        }

        /// <summary>
        /// First resets every settings entry to the current mode, speed rule and fan stop, with
        /// that fan's default curve. It then builds one setting from the page. For IsNvCard, that
        /// setting is copied to each selected fan and sent per fan; other cards get a tuning reset
        /// and the setting is sent to fan 0 only.
        /// </summary>
        private void Apply()
        {
            for (int i = 0; i < settings.Length; i++)
            {
                settings[i].Mode = (FanSetting.FanMode)_Mode;
                // Auto and curve modes store the range minimum as speed; only fixed mode stores
                // _Percent.
                settings[i].Speed = _Mode == 0 || _Mode == 2 ? (int)_range.Min : _Percent;
                settings[i].Stop = fd_trigger.IsChecked == true;
                settings[i].Curve = _defaultCurves[i].DeepClone();
            }

            FanSetting fanSetting = LoadSetting();

            // NV use default value for auto mode, fix bug 1489
            if (Vga_Controler.Current.IsNvCard && fanSetting.Mode == FanSetting.FanMode.Auto)
            {
                // IsNvCard in auto mode first restores the card's default fan speed; a nonzero
                // result stops Apply before any setting is sent.
                uint nResult = InvkGvDisplay.GvSetFanSpeedDefault(Vga_Controler.CurrentId);
                if (nResult != 0)
                    return;
            }

            if (Vga_Controler.Current.IsNvCard)
            {
                //nb
                _FanIndex = new List<int>();
                if ((bool)btn_both_fan.IsChecked)
                    _FanIndex.Add(m_nFanRealIndex[0]);

                //nb only one fan
                if ((bool)btn_center_fan.IsChecked && Vga_Controler.Current.FanCount > 1)
                    _FanIndex.Add(m_nFanRealIndex[1]);

                foreach (int i in _FanIndex)
                {
                    settings[i] = fanSetting.Clone();
                    Vga_Controler.Current.SetFanSetting(settings[i], i);
                }
            }
            else
            {
                GpuTuning data = new GpuTuning();
                data.tuningType = default(GVDISP_CLOCK_TUNING_ID);
                data.autoVal = default(GVDISP_CLOCK_AUTO_ID); 
                if (Vga_Controler.Current != null)
                    Vga_Controler.Current.SetTuning(data);

                settings[0] = fanSetting;
                Vga_Controler.Current.SetFanSetting(fanSetting, 0);
            }
        }

        /// <summary>
        /// Snapshot of the page state. Every mode stores _curve by reference, so later drags also
        /// change settings that hold it. Speed is _Percent only in fixed mode and the range minimum
        /// otherwise.
        /// </summary>
        private FanSetting LoadSetting()
        {
            //曲線值: 高溫度+高轉速; 低溫度+低轉速
            FanSetting setting = new FanSetting();
            setting.Mode = (FanSetting.FanMode)_Mode;
            setting.Stop = fd_trigger.IsChecked == true;
            if (_Mode == 0)
            {
                setting.Curve = _curve;
                setting.Speed = (int)_range.Min;
            }
            else if (_Mode == 1)
            {
                setting.Speed = _Percent;
                setting.Curve = _curve;
            }
            else if (_Mode == 2)
            {
                setting.Speed = (int)_range.Min;
                setting.Curve = _curve;
            }
            return setting;
        }

        /// <summary>
        /// Removes only the Ellipse children, which leaves the TipBox border in place. ToArray
        /// copies the matches first so the collection is not changed while being enumerated.
        /// </summary>
        private void RemoveAllPoint()
        {
            Ellipse[] points = CanvasGrid.Children.OfType<Ellipse>().ToArray();
            foreach (var point in points)
                CanvasGrid.Children.Remove(point);
        }

        /// <summary>
        /// Renames the selected profile. An empty name shows a message and restores the old text;
        /// the same name just closes the editor; a name already in use shows a message and leaves
        /// the editor open. Otherwise it updates the combo item and the list, saves the list,
        /// renames the stored profile and reselects the item.
        /// </summary>
        private void SaveProfileName_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;

            string NewProfileName = txtProfile.Text.Trim();
            string OldProfileName = ProfileList[cmbProfile.SelectedIndex].Name;
            int index = cmbProfile.SelectedIndex;
            if (string.IsNullOrEmpty(NewProfileName))
            {
                MessageBox.Show((string)FindResource("ProfileNameCannotEmpty"));
                txtProfile.Text = OldProfileName;
                return;
            }
            else if (OldProfileName == NewProfileName)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
                return;
            }
            else if (lstProfileName.Contains(NewProfileName))
            {
                MessageBox.Show((string)FindResource("ProfileNameWasExsit"));
                return;
            }

            ProfileList[index].Name = NewProfileName;

            lstProfileName[index] = NewProfileName;

            // List<T> sends no change notices, so the combo is unbound and rebound to show the new
            // name.
            cmbProfile.ItemsSource = null;
            cmbProfile.ItemsSource = ProfileList;
            Vga_Controler.Profile.UpdateList(lstProfileName, index, "Fans");
            Vga_Controler.Profile.Rename(OldProfileName, "Fans", NewProfileName);

            cmbProfile.Visibility = Visibility.Visible;
            ProfileEdit.Visibility = Visibility.Collapsed;

            cmbProfile.SelectedIndex = index;
        }

        #region C O M B O B O X   E V E N T S   A N D   B U T T O N   E V E N T S

        /// <summary>
        /// Renumbers Index to match list position, because each delete button's Tag is bound to
        /// Index and DeleteButton_Click finds items by it.
        /// </summary>
        void UpdateCmbProfile(List<ProfileNames> ProfileList)
        {
            for (int i = 0; i < ProfileList.Count; i++)
            {
                ProfileList[i].Index = i;
            }

            cmbProfile.ItemsSource = null;
            cmbProfile.ItemsSource = ProfileList;
        }

        /// <summary>
        /// Combo index of the profile currently shown; it avoids reloading when the same item is
        /// chosen again.
        /// </summary>
        private int _CurrentProfile = 0;
        /// <summary>
        /// Picking the last ("add") entry creates a profile. It gets a generated name and is
        /// inserted just before the add entry; for example, with items A, B and add, the new one
        /// takes index 2 and add moves to 3. It is selected, saved with default settings for every
        /// fan, shown and sent to the card. Picking any other new entry loads, shows and applies
        /// that stored profile.
        /// </summary>
        private void cmbProfile_DropDownClosed(object sender, EventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;

            if (cmbProfile.SelectedIndex == cmbProfile.Items.Count - 1)//按下最後一項 add
            {
                var index = cmbProfile.Items.Count - 1;
                var newProfileName = Vga_Controler.Profile.NewProfileName("Fans");

                lstProfileName.Add(newProfileName);

                ProfileNames data = new ProfileNames();
                data.Name = newProfileName;
                ProfileList.Insert(index, data);

                UpdateCmbProfile(ProfileList);

                cmbProfile.SelectedIndex = index;

                Vga_Controler.Profile.UpdateList(lstProfileName, index, "Fans");

                for (int i = 0; i < settings.Length; i++)
                {
                    settings[i] = DefaultProfile(i);                    
                }
                Vga_Controler.Profile.Set(settings, newProfileName);

                ViewProfile(settings);
                ApplyFan();
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
            else if (cmbProfile.SelectedIndex >= 0 && cmbProfile.SelectedIndex != _CurrentProfile)
            {
                string profileName = ProfileList[cmbProfile.SelectedIndex].Name;

                if (!Vga_Controler.Profile.Get(ref settings, profileName))
                    for (int i = 0; i < settings.Length; i++)
                        settings[i] = DefaultProfile(i);
                ViewProfile(settings);
                ApplyFan();
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Delete button inside a combo item. It does nothing when only one profile remains (that
        /// profile plus the add entry) or when clicked on the add entry itself. Otherwise it
        /// removes the stored profile, reloads the name list and selection from the store, drops
        /// and renumbers the item, then loads, shows and applies the newly selected profile.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Button btn_Del = sender as Button;

            if (cmbProfile.Items.Count == 2)
            {
                return;
            }

            if ((int)btn_Del.Tag != cmbProfile.Items.Count - 1)
            {
                int nIndex = 0;
                Vga_Controler.Profile.Remove(ProfileList.Find(u => u.Index == (int)btn_Del.Tag).Name, "Fans");
                Vga_Controler.Profile.List(ref lstProfileName, ref nIndex, "Fans");
                ProfileList.RemoveAll(u => u.Index == (int)btn_Del.Tag);
                UpdateCmbProfile(ProfileList);
                cmbProfile.SelectedIndex = nIndex;
                string profileName = ProfileList[cmbProfile.SelectedIndex].Name;

                if (!Vga_Controler.Profile.Get(ref this.settings, profileName))
                    for (int i = 0; i < settings.Length; i++)
                        settings[i] = DefaultProfile(i);
                ViewProfile(this.settings);
                ApplyFan();
                _CurrentProfile = cmbProfile.SelectedIndex;
            }
        }

        /// <summary>
        /// Sends every settings entry to the card, using its array position as the fan index.
        /// </summary>
        private void ApplyFan()
        {
            for (int i = 0; i < settings.Length; i++)
            {
                Vga_Controler.Current.SetFanSetting(settings[i], i);
            }
        }

        /// <summary>
        /// Switches between the profile combo and the rename editor; when opening the editor it
        /// fills it with the selected profile's name.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            if (cmbProfile.Visibility == Visibility.Collapsed)
            {
                cmbProfile.Visibility = Visibility.Visible;
                ProfileEdit.Visibility = Visibility.Collapsed;
                return;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(Grid_Main); i++)
            {
                var objChild = VisualTreeHelper.GetChild(Grid_Main, i);
                if (objChild is Grid && ((Grid)objChild).Name == "ProfileEdit")
                    continue;
                if (objChild is Button)
                {
                    if (((Button)objChild).Name == "EditBtn")
                        continue;
                }
            }

            cmbProfile.Visibility = Visibility.Collapsed;
            ProfileEdit.Visibility = Visibility.Visible;
            txtProfile.Text = ProfileList[cmbProfile.SelectedIndex].Name;
        }

        /// <summary>
        /// Captures the canvas size, which every percent-to-pixel conversion uses, and creates
        /// ellipses for the current _ptDatas. Here _ptDatas Y is already 100 - speed, so it maps
        /// straight to Canvas.Top.
        /// </summary>
        private void CanvasGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _nCanvasWidth = CanvasGrid.ActualWidth;
            _nCanvasHeight = CanvasGrid.ActualHeight;

            _ptMoves = new Ellipse[_ptDatas.Length];
            RemoveAllPoint();
            for (int i = 0; i < _ptDatas.Length; i++)
            {
                _ptMoves[i] = new Ellipse();
                _ptMoves[i].Name = "Point" + i.ToString();
                _ptMoves[i].Fill = new SolidColorBrush(Color.FromRgb(255, 100, 0));
                _ptMoves[i].Stroke = new SolidColorBrush(Color.FromRgb(31, 35, 39));
                _ptMoves[i].StrokeThickness = 3;
                _ptMoves[i].Width = _radius * 2;
                _ptMoves[i].Height = _radius * 2;
                _ptMoves[i].MouseLeftButtonDown += Point_PointerPressed;
                _ptMoves[i].MouseMove += Point_PointerMoved;
                _ptMoves[i].MouseLeftButtonUp += Point_PointerReleased;
                _ptMoves[i].MouseEnter += Point_PointerEntered;
                _ptMoves[i].MouseLeave += Point_PointerExited;

                _ptMoves[i].HorizontalAlignment = HorizontalAlignment.Left;
                _ptMoves[i].VerticalAlignment = VerticalAlignment.Top;
                _ptMoves[i].SetValue(Canvas.LeftProperty, (_ptDatas[i].X * _nCanvasWidth / 100) - _radius);
                _ptMoves[i].SetValue(Canvas.TopProperty, (_ptDatas[i].Y * _nCanvasHeight / 100) - _radius);
                CanvasGrid.Children.Add(_ptMoves[i]);
            }

            DrawCustomFanLine();
        }

        #endregion

        /// <summary>
        /// Writes the current settings array to a chosen .vfan.dat file and reports success.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveAs = new SaveFileDialog();
            saveAs.Filter = "Profile files (*.vfan.dat)|*.vfan.dat";
            if (saveAs.ShowDialog() != true)
                return;

            Profile.Export(settings, saveAs.FileName);

            System.Windows.MessageBox.Show((string)FindResource("ExportSuccess"));
        }

        /// <summary>
        /// Selects both fans, resets every fan's setting to its default, recomputes the RPM limits,
        /// shows the result and applies it to the card without saving it to the profile.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            btn_center_fan.IsChecked = true;
            btn_both_fan.IsChecked = true;
            for (int i = 0; i < settings.Length; i++)
            {
                _FanIndex.Add(i);
                settings[i] = DefaultProfile(i);
            }

            GetMaxRpm();
            GetMinRpm();
            ViewProfile(settings);
            Apply();
        }

        /// <summary>
        /// Reloads the stored profile, shows it and sends it to the card: per fan for IsNvCard, and
        /// as a single call with fan index -1 for other cards.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            settings = LoadProfile();
            ViewProfile(settings);

            if (Vga_Controler.Current.IsNvCard)
            {
                for (var i = 0; i < settings.Length; i++)
                {
                    Vga_Controler.Current.SetFanSetting(settings[i], i);
                }
            }
            else
            {
                Vga_Controler.Current.SetFanSetting(settings[0], -1);
            }
        }

        /// <summary>
        /// Caps profile names at 20 characters and moves the caret to the end after trimming.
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
        /// Rejects typed text containing any of \ / : * ? " &lt; &gt; |.
        /// </summary>
        private void tb_PreviewProfileInput(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex(@"[\\/:*?""<>|]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        /// <summary>
        /// Fan-stop toggle. With no fans selected it does nothing. In auto mode it redraws the
        /// default curve; otherwise it fills zero entries in _curve with _nMinRpm (zero speeds on
        /// cards other than NVIDIA with the minimum percent) and redraws so ViewCurve reapplies or
        /// drops the speed floor. In both cases fixed mode shows one point, and the result is then
        /// stored into settings for the selected fans.
        /// </summary>
        private void fd_trigger_Click(object sender, RoutedEventArgs e)
        {
            if (_FanIndex.Count == 0)
                return;

            if (imgAutoModeC.Opacity == 1)
            {
                ViewCurve(_defaultCurve, imgFixedC.Opacity == 1 ? 1 : _defaultCurve.curve.Length);
            }
            else
            {
                for (int i = 0; i < _curve.curve.Length; i++)
                {
                    if (Vga_Controler.Current.IsNvCard)
                    {
                        if (_curve.curve[i].Rpm == 0)
                            _curve.curve[i].Rpm = _nMinRpm;
                    }
                    else
                    {
                        if (_curve.curve[i].Speed == 0)
                            _curve.curve[i].Speed = (int)GetMinPercent();
                    }
                }

                ViewCurve(_curve, imgFixedC.Opacity == 1 ? 1 : _curve.curve.Length);
            }

            foreach (int i in _FanIndex)
            {
                settings[i] = LoadSetting();
            }
        }

        /// <summary>
        /// Reads up to two settings from a chosen .vfan.dat file and copies as many as both arrays
        /// hold. It then shows them, saves them under the selected profile and sends them to the
        /// card, per fan for IsNvCard and once with index -1 otherwise.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Filter = "Profile files (*.vfan.dat)|*.vfan.dat";
            if (openfile.ShowDialog() != true)
                return;

            FanSetting[] newProfile = new FanSetting[2];
            Profile.Import(ref newProfile, openfile.FileName);

            for (int i = 0; i < settings.Length && i<newProfile.Length; i++)
            {
                settings[i] = newProfile[i];
            }

            ViewProfile(settings);

            List<ProfileNames> ProfileList = cmbProfile.ItemsSource as List<ProfileNames>;
            Vga_Controler.Profile.Set(settings, ProfileList[cmbProfile.SelectedIndex].Name);


            if (Vga_Controler.Current.IsNvCard)
            {
                for (var i = 0; i < settings.Length; i++)
                {
                    Vga_Controler.Current.SetFanSetting(settings[i], i);
                }
            }
            else
            {
                Vga_Controler.Current.SetFanSetting(settings[0], -1);
            }


            System.Windows.MessageBox.Show((string)FindResource("ImportSuccess"));
        }

        /// <summary>
        /// IsNvCard supports fan stop when the default curve has any point at 0 RPM; IsAmdCard
        /// supports it when info.Feature has the ZeroFan bit; every other card reports no support.
        /// _defaultCurve must be loaded first.
        /// </summary>
        private bool IsSupportFanStop()
        {
            if(Vga_Controler.Current.IsNvCard)
            {
                for (int i = 0; i < _defaultCurve.curve.Length; i++)
                {
                    if (_defaultCurve.curve[i].Rpm == 0)
                        return true;
                }
                return false;
            }
            else if (Vga_Controler.Current.IsAmdCard)
            {
                return Vga_Controler.Current.info.IsSupport(Feature.ZeroFan);

            }
            return false;
        }

        /// <summary>
        /// Combo item for one profile: Name is shown, and Index is bound to the delete button's Tag
        /// to identify the row.
        /// </summary>
        class ProfileNames
        {
            private string name;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            private int index;

            public int Index
            {
                get { return index; }
                set { index = value; }
            }
        }
    }
}
