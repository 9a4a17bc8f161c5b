/*
 * Runs a graphics-card overclock scan and draws the default and current voltage–frequency curves
 * on two stacked canvases. The scan button starts or stops the scan through Vga_Controler. Scan
 * callbacks are marshalled to the UI thread, where they update the progress bar and redraw the
 * curve through SetPoint. A final result stores the per-point clock offsets in _result. When the
 * window closes through OK or the close button, those offsets are added to the default curve to
 * fill vfs for the caller.
 */
namespace ucVga.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using QuavaLor;

    /// <summary>
    /// ScannerPage.xaml 的交互逻辑
    /// </summary>
    public partial class ScannerPage : Window
    {
        /// <summary>
        /// Canvas size cached at load or on redraw; it scales the 0–100 percentage coordinates in
        /// _ptDatas to pixels.
        /// </summary>
        double _nCanvasWidth;
        double _nCanvasHeight;
        int _radius = 10;
        Ellipse[] _ptMoves;
        /// <summary>
        /// Curve points as percentages of the canvas: X runs along voltage and Y runs downward from
        /// the top as clock rises.
        /// </summary>
        Point[] _ptDatas;
        int _currentMove = -1;
        bool bSetting;
        bool bRunning;
        int nMode;
        int _Percent = 30;
        /// <summary>
        /// Holds an empty result until a scan delivers its final data; the confirm handlers read
        /// its offsets.
        /// </summary>
        GvDisplay.OcResult _result = new GvDisplay.OcResult();

        /// <summary>
        /// Public output of 255 clock/voltage points, filled only when the dialog is confirmed or
        /// closed.
        /// </summary>
        public QuavaLor.OcVFPoint[] vfs = new OcVFPoint[Define.GVDISP_VFPT_MAXNUM];

        public ScannerPage()
        {
            this.InitializeComponent();
        
            // AppContext switches apply to the whole process, so this affects every window, not
            // just this dialog.
            AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);

            // Placeholder curve drawn by CanvasGrid_Loaded until SetPoint supplies real scan data.
            this._ptDatas = new Point[]
            {
                new Point { X = 20, Y = 60 },
                new Point { X = 40, Y = 50 },
                new Point { X = 70, Y = 30 },
            };

            _ptMoves = new Ellipse[_ptDatas.Length];
            this.UICulture(Vga_Controler.sCurrent_lang);
        }

        public void UICulture(string CurrentUICulture)
        {
            // Any culture other than zh-CN or zh-TW falls back to the English dictionary.
            string CultureName = "eng.xaml";
            if (CurrentUICulture == "en-US")
            {
                CultureName = "eng.xaml";
            }
            else if (CurrentUICulture == "zh-CN")
            {
                CultureName = "chs.xaml";
            }
            else if (CurrentUICulture == "zh-TW")
            {
                CultureName = "cht.xaml";
            }

            ResourceDictionary langRd = new ResourceDictionary();
            langRd.Source = new Uri("pack://application:,,,/ucVga;component/Lang/" + CultureName, UriKind.Absolute);
            // Each call merges another dictionary; WPF resolves keys from the most recently added
            // one first, so a later call overrides earlier strings for DynamicResource and
            // FindResource.
            this.Resources.MergedDictionaries.Add(langRd);
        }

        public void SetPoint(QuavaLor.GVDISP_CLOCK_VFPTS gVF)
        {
            List<Point> ps = new List<Point>();
            foreach (var item in gVF.vfs)
            {
                // Points below 800000 are skipped because the mapping below would place them left
                // of the canvas origin.
                if (item.value.nVoltage < 800000)
                {
                    continue;
                }
                // Example: nVoltage 1020000 gives 1020 − 800 = 220, and 220/440×100 = 50% across;
                // nClock 1500 gives 100 − 50 = 50% down.
                Point p = new Point { X = (Convert.ToDouble(item.value.nVoltage) / 1000.00 - 800) / 440.00 * 100.00, Y = 100 - (Convert.ToDouble(item.value.nClock) / 3000.00) * 100.00 };
                ps.Add(p);
            }
            this._ptDatas = ps.ToArray();

            this._ptMoves = new Ellipse[_ptDatas.Length];
            // Re-reads the canvas size so a redraw after a layout change scales to the current
            // dimensions.
            this._nCanvasWidth = this.CanvasGrid.ActualWidth;
            this._nCanvasHeight = this.CanvasGrid.ActualHeight;
            this._ptMoves = new Ellipse[_ptDatas.Length];

            // Order matters: DrawDefaultLine clears rgbGrid2 before adding its line, so the custom
            // line must be drawn after it or it would be wiped.
            RemoveAllPoint();
            this.DrawDefaultLine();
            this.DrawCustomLine();
        }

        private void RemoveAllPoint()
        {
            //remove 
            var ptMoves = CanvasGrid.Children.OfType<Ellipse>().Select(r => r).ToArray();
            foreach (Ellipse ptMove in ptMoves)
            {
                CanvasGrid.Children.Remove(ptMove);
            }
        }
        private void Point_PointerPressed(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void Point_PointerMoved(object sender, MouseEventArgs e)
        {
           
        }

        private void DrawCustomLine()
        {
            Polyline polyline = new Polyline();
            polyline.Stroke = new SolidColorBrush(Color.FromRgb(255, 100, 0));
            polyline.StrokeThickness = 2;

            // The line starts at the left edge at the first point's height and ends at the right
            // edge at the last point's height, so at least one point is required.
            polyline.Points.Add(new Point(0, _ptDatas[0].Y * this._nCanvasHeight / 100));
            for (int i = 0; i < _ptDatas.Length; i++)
            {
                polyline.Points.Add(new Point(_ptDatas[i].X * this._nCanvasWidth / 100, _ptDatas[i].Y * this._nCanvasHeight / 100));
            }
            polyline.Points.Add(new Point(1 * this._nCanvasWidth, _ptDatas[_ptDatas.Length - 1].Y * this._nCanvasHeight / 100));
            this.rgbGrid2.Children.Add(polyline);
        }

        private void DrawDefaultLine()
        {
            List<Point> ps = new List<Point>();
            // Uses the same voltage filter and percentage mapping as SetPoint, so both curves
            // share one axis scale.
            foreach (var item in Vga_Controler.Current.clkDefaultCurve.vfs)
            {
                if (item.value.nVoltage < 800000)
                {
                    continue;
                }
                Point p = new Point { X = (Convert.ToDouble(item.value.nVoltage) / 1000.00 - 800) / 440.00 * 100.00, Y = 100 - (Convert.ToDouble(item.value.nClock) / 3000.00) * 100.00 };
                ps.Add(p);
            }
            Point[] pts = ps.ToArray();

            Polyline polyline = new Polyline();
            // A dark brown for the default curve, distinct from the orange tuned curve.
            polyline.Stroke = new SolidColorBrush(Color.FromRgb(0X52, 0X2C, 0X16));
            polyline.StrokeThickness = 2;

            polyline.Points.Add(new Point(0, pts[0].Y * this._nCanvasHeight / 100));
            for (int i = 0; i < pts.Length; i++)
            {
                polyline.Points.Add(new Point(pts[i].X * this._nCanvasWidth / 100, pts[i].Y * this._nCanvasHeight / 100));
            }

            polyline.Points.Add(new Point(1 * this._nCanvasWidth, pts[pts.Length - 1].Y * this._nCanvasHeight / 100));
            // Clears both old polylines on every redraw, so each refresh leaves exactly the
            // default line plus whatever is added next.
            this.rgbGrid2.Children.Clear();
            this.rgbGrid2.Children.Add(polyline);
        }

        private void Point_PointerReleased(object sender, MouseButtonEventArgs e)
        {
        }

        private void Point_PointerEntered(object sender, MouseEventArgs e)
        {
        }

        private void Point_PointerExited(object sender, MouseEventArgs e)
        {
          
        }

        private void CanvasGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this._nCanvasWidth = this.CanvasGrid.ActualWidth;
            this._nCanvasHeight = this.CanvasGrid.ActualHeight;
            this._ptMoves = new Ellipse[_ptDatas.Length];

            RemoveAllPoint();
            this.DrawDefaultLine();
            this.DrawCustomLine();
        }

        private void SetProgress(int nPercent,bool bShow)
        {
            //显示进度条
            this.sli_progress.Value = nPercent;
            if (bShow)
            {
                this.gb_progress.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed keeps the row's height reserved, so the canvas does
                // not shift when progress appears.
                this.gb_progress.Visibility = Visibility.Hidden;
            }
        }

        private void btn_scan_Click(object sender, RoutedEventArgs e)
        {
            // The same button both starts and stops the scan; bRunning decides which.
            if (bRunning)
            {
                Vga_Controler.Current.OcScanStop();
                this.BtnClose.IsEnabled = this.btn_Cancel.IsEnabled = this.btn_OK.IsEnabled = true;
                this.btn_scan.Content = this.FindResource("SCANNER");
                this.SetProgress(100, false);
                bRunning = false;
                this.tb_OCTips.Text = (string)this.FindResource("SacnnerCancel"); 
            }
            else
            {
                Vga_Controler.Current.OcScanBegin(OcScanProcessDelegate);
                this.btn_scan.Content = this.FindResource("Cancel");
                bRunning = true;
                this.SetProgress(0, true);
                // The closing buttons are disabled while scanning, so the dialog cannot return
                // before the scan finishes or is stopped.
                this.BtnClose.IsEnabled = this.btn_Cancel.IsEnabled = this.btn_OK.IsEnabled = false;
                this.tb_OCTips.Text = (string)this.FindResource("SacnningTips");
            }
        }

        private void OcScanProcessDelegate(GvDisplay.OcResult result)
        {
            // The scan reports from outside the UI thread; Invoke blocks the caller until the UI
            // work completes.
            this.Dispatcher.Invoke(() =>
            {
                // The final report applies the offsets to the card, reads back the resulting curve
                // and re-enables the dialog buttons.
                if (result.nType == 1) //FullData
                {
                    this.btn_scan.Content = this.FindResource("SCANNER");
                    this._result = result;
                    Vga_Controler.Current.SetClockCurveOffset(result.nOffset);

                    //然后刷新曲线
                    GVDISP_CLOCK_VFPTS gVF = new GVDISP_CLOCK_VFPTS();
                    Vga_Controler.Current.GetCurClockCurve(ref gVF, false);
                    // This runs on the UI thread already, so Invoke executes the redraw inline.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.SetPoint(gVF);
                    });

                    this.SetProgress(100, false);
                    bRunning = false;
                    this.BtnClose.IsEnabled = this.btn_Cancel.IsEnabled = this.btn_OK.IsEnabled = true;
                    this.tb_OCTips.Text = (string)this.FindResource("SacnnerSuccessTips") + result.nAvg.ToString() + "MHz." ;
                }
                else //Temp Data
                {
                    //进度条
                    if (bRunning)
                    {
                        this.SetProgress(result.nPercent, true);

                        //更新曲线
                        GVDISP_CLOCK_VFPTS gVF = new GVDISP_CLOCK_VFPTS();

                        Vga_Controler.Current.GetCurClockCurve(ref gVF, false);
                        this.SetPoint(gVF);
                    }
                }
            });
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            GVDISP_CLOCK_VFPTS gVF = new GVDISP_CLOCK_VFPTS();
            Vga_Controler.Current.GetCurClockCurve(ref gVF, false);
            // Example: a default clock of 1800 with an offset of 150000 gives 1800 + 150 = 1950;
            // voltage is copied unchanged from the default curve.
            for (int i = 0; i < Define.GVDISP_VFPT_MAXNUM; i++)
            {
                this.vfs[i] = new OcVFPoint();
                this.vfs[i].Clock = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nClock + _result.nOffset[i] / 1000;
                this.vfs[i].Voltage = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nVoltage;
            }
            // Ends ShowDialog with true, after which the caller can read vfs.
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            GVDISP_CLOCK_VFPTS gVF = new GVDISP_CLOCK_VFPTS();
            Vga_Controler.Current.GetCurClockCurve(ref gVF, false);
            // Builds the same output as OK, so closing the window also reports a confirmed result
            // to the caller.
            for (int i = 0; i < Define.GVDISP_VFPT_MAXNUM; i++)
            {
                this.vfs[i] = new OcVFPoint();
                this.vfs[i].Clock = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nClock + _result.nOffset[i] / 1000;
                this.vfs[i].Voltage = Vga_Controler.Current.clkDefaultCurve.vfs[i].value.nVoltage;
            }
            this.DialogResult = true;
        }

        private void sli_progress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
           
        }
    }
}
