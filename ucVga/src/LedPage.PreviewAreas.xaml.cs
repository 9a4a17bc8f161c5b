/*
 * Builds one array of preview light shapes per device layout in the constructor, then colours
 * those arrays later. A monitor handler takes a live reading for each card and picks one of three
 * colours by fixed limits. It sends that colour to the card's lights and paints it on the preview
 * of the layout grid that is visible, found through GetColorArea. UICulture swaps the page's text
 * resources and the slider locales. The shape arrays must be filled before the handler or
 * GetColorArea runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using QuavaLor;
using static QuavaLor.GvDisplay;
using static System.Windows.LengthConverter;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace ucVga.Views
{
    /// <summary>
    /// LedPage.xaml 的互動邏輯
    /// </summary>
    public partial class LedPage
    {
        private List<string> lstProfileName = new List<string>();
        public Dictionary<int, uint[]> lstCustomClr = new Dictionary<int, uint[]>();
        /// <summary>
        /// Holds nine LedCfg entries, created empty here.
        /// </summary>
        LedCfg[] settings = new LedCfg[9];
        LedCfg setting = new LedCfg();
        int _Style = 1;
        /// <summary>
        /// Starting colour as a 0xRRGGBB value, with no alpha byte.
        /// </summary>
        uint _Color = 0xff6600;
        private Dictionary<int, int> Styles = new Dictionary<int, int>();
        /// <summary>
        /// Starts at -1, which lies outside any zero-based index.
        /// </summary>
        int icb_gradientSelected = -1;

        public LedPage()
        {
            InitializeComponent();
            // Each array keeps the XAML child order of its container, and this order is what the
            // indices in _AreaSelects refer to when single areas are painted.
            _N30Areas = N30_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N30LcdAreas = Lcd_N30_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            // LCD shapes are appended after the body shapes, so with 10 body shapes the first LCD
            // shape sits at index 10.
            _N30Areas = _N30Areas.Concat(_N30LcdAreas.ToArray()).ToArray();
            _N30LcdButton = Lcd_N30_BtnList.Children.OfType<Button>().Select(r => r).ToArray();

            _N30WcAreas = N30WC_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N30WoAreas = N30WO_RectList.Children.OfType<Shape>().Select(r => r).ToArray();

            _VGAAreas = VGA_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _NIXEBAreas = VGA_NIXEBRectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _VGA2FanAreas = VGA2Fan_RectList.Children.OfType<Shape>().Select(r => r).ToArray();

            _N3RingAreas = N3Ring_RectList.Children.OfType<Shape>().Select(r => r).ToArray();

            _N307Areas = N307_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N307LcdAreas = Lcd_N307_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N307Areas = _N307Areas.Concat(_N307LcdAreas.ToArray()).ToArray();
            _N307LcdButton = Lcd_N307_BtnList.Children.OfType<Button>().Select(r => r).ToArray();

            _VGA_N40Areas = VGA_N40RectList.Children.OfType<Shape>().Select(r => r).ToArray();

            _N40Areas = N40_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N40LcdAreas = Lcd_N40_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N40Areas = _N40Areas.Concat(_N40LcdAreas.ToArray()).ToArray();

            // The three fan containers are joined in fan 1, 2, 3 order before the whole fan block
            // is appended to _N40Areas.
            _N40FanAreas = N40_Fan1Areas.Children.OfType<Shape>().Select(r => r).ToArray();
            _N40FanAreas = _N40FanAreas.Concat(N40_Fan2Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            _N40FanAreas = _N40FanAreas.Concat(N40_Fan3Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            _N40Areas = _N40Areas.Concat(_N40FanAreas.ToArray()).ToArray();

            // The ARGB circle shapes come last, after body, LCD and fan shapes; adding a shape to
            // any earlier container shifts the index of every shape after it.
            _N40Areas = _N40Areas.Concat(N40Cirle.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();//加入ARGB圓圈
            _N40LcdButton = Lcd_N40_BtnList.Children.OfType<Button>().Select(r => r).ToArray();

            _N40WCAreas = N40WC_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N40WOAreas = N40WO_RectList.Children.OfType<Shape>().Select(r => r).ToArray();

            _N407TAEAreas = N407TAE_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N407TAEFanAreas = N407TAE_Fan1Areas.Children.OfType<Shape>().Select(r => r).ToArray();
            _N407TAEFanAreas = _N407TAEFanAreas.Concat(N407TAE_Fan2Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            _N407TAEFanAreas = _N407TAEFanAreas.Concat(N407TAE_Fan3Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            // Built the same way as the N40 set: body shapes, then fans 1 to 3, then the circle,
            // with no LCD block in between.
            _N407TAEAreas = _N407TAEAreas.Concat(_N407TAEFanAreas.ToArray()).ToArray();
            _N407TAEAreas = _N407TAEAreas.Concat(N407TAECirle.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();//加入ARGB圓圈

            _N407TAMAreas = N407TAM_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            _N407TAMLcdButton = Lcd_N407TAM_BtnList.Children.OfType<Button>().Select(r => r).ToArray();
            _N407TAMLcdAreas = Lcd_N407TAM_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
            // LCD shapes go right after the body shapes here, ahead of the fan and circle shapes
            // appended below.
            _N407TAMAreas = _N407TAMAreas.Concat(_N407TAMLcdAreas.ToArray()).ToArray();

            _N407TAMFanAreas = N407TAM_Fan1Areas.Children.OfType<Shape>().Select(r => r).ToArray();
            _N407TAMFanAreas = _N407TAMFanAreas.Concat(N407TAM_Fan2Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            _N407TAMFanAreas = _N407TAMFanAreas.Concat(N407TAM_Fan3Areas.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();
            _N407TAMAreas = _N407TAMAreas.Concat(_N407TAMFanAreas.ToArray()).ToArray();
            _N407TAMAreas = _N407TAMAreas.Concat(N407TAMCirle.Children.OfType<Shape>().Select(r => r).ToArray()).ToArray();//加入ARGB圓圈

            _N3RingWithBKAreas = N3RingWithBK_RectList.Children.OfType<Shape>().Select(r => r).ToArray();
        }

        void LedMonitorTimer(object sender, EventArgs e)
        {
            var MonitorCollors = new uint[] { 0x1aff00, 0xfff700, 0xff7700 };//這邊的顏色不能太飽和(esp.第一個顏色)，否則最後執行時會矯枉過正
            foreach (var dev in lstCardStyle)
            {
                // Only values 0 to 3 are handled, and cards reported by IsSyncDevice are skipped,
                // so those cards keep their lights and preview as they are.
                if (dev.Value >= 0 && dev.Value <= 3 && !Vga_Controler.IsSyncDevice(dev.Key))//dev.Value: UI上設定項目 dev.Key:顯示卡Index
                {
                    // A fresh Monitor, sized by this card's fan count, receives the readings for
                    // this pass.
                    GvDisplay Card = Vga_Controler.Card(dev.Key);
                    GvDisplay.Monitor Monitor = new GvDisplay.Monitor(Card.FanCount);
                    // The first colour is the default if no case below sets another.
                    uint Color = MonitorCollors[0];
                    switch (dev.Value)
                    {
                        case 0:
                            Card.GetMonitorData(new[] { (int)Perf.Temperature }, ref Monitor);
                            // Two limits split three bands: 40 or less, above 40 up to 70, and
                            // above 70; a temperature of 55 gives the second colour.
                            if (Monitor.Temperature <= 40)
                                Color = MonitorCollors[0];
                            else if (Monitor.Temperature <= 70)
                                Color = MonitorCollors[1];
                            else
                                Color = MonitorCollors[2];
                            break;
                        case 1:
                            Card.GetMonitorData(new[] { (int)Perf.GpuUsage }, ref Monitor);
                            // Uses the same 40 and 70 limits as temperature; a usage of 85 gives
                            // the third colour.
                            if (Monitor.GpuUsage <= 40)
                                Color = MonitorCollors[0];
                            else if (Monitor.GpuUsage <= 70)
                                Color = MonitorCollors[1];
                            else
                                Color = MonitorCollors[2];
                            break;
                        case 2:
                            Card.GetMonitorData(new[] { (int)Perf.FanRpm }, ref Monitor);
                            // Only the first fan's speed is judged, with limits of 1500 and 2200
                            // rpm, so 1800 rpm gives the second colour.
                            if (Monitor.FanRpm[0] <= 1500)
                                Color = MonitorCollors[0];
                            else if (Monitor.FanRpm[0] <= 2200)
                                Color = MonitorCollors[1];
                            else
                                Color = MonitorCollors[2];
                            break;
                    }
                    // The card's lights get the colour before the preview is repainted.
                    DeviceControl.Led(dev.Key).Sync(Color);
                    // Gets the shapes of the layout grid shown at this moment; they preview the
                    // current card only, and with no mapped grid shown there is nothing to paint.
                    var areas = GetColorArea();
                    if (areas == null || dev.Key != Vga_Controler.CurrentId)
                        continue;
                    // Formats the number as hex, so 0xfff700 becomes "#FFF700", which
                    // ColorConverter reads as an opaque RGB colour.
                    string ColorToString = "#" + Color.ToString("X");
                    // With no selection, every shape of the visible preview is filled; otherwise
                    // only the shapes at the selected indices are filled.
                    if (_AreaSelects == null)
                    {
                        foreach (Shape r in areas)
                            r.Fill = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(ColorToString));
                    }
                    else
                    {
                        foreach (int i in _AreaSelects)
                            areas[i].Fill = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(ColorToString));
                    }
                }
            }
        }

        public void UICulture(string CurrentUICulture)
        {
            // The sliders take the culture name directly, while the page text comes from the
            // dictionary loaded below.
            sliderBright.LocaleName = CurrentUICulture;
            sliderSpeed.LocaleName = CurrentUICulture;

            // Any culture other than the three listed keeps the English dictionary.
            string uilang = "eng.xaml";
            if (CurrentUICulture == "en-US")
                uilang = "eng.xaml";
            else if (CurrentUICulture == "zh-CN")
                uilang = "chs.xaml";
            else if (CurrentUICulture == "zh-TW")
                uilang = "cht.xaml";

            ResourceDictionary languageDictionary = new ResourceDictionary();
            languageDictionary.Source = new Uri("pack://application:,,,/ucVga;component/Lang/" + uilang, UriKind.Absolute);
            // Each call appends another merged dictionary, and WPF resolves a key from the
            // last-added one first, so the newest language is what shows.
            Resources.MergedDictionaries.Add(languageDictionary);
        }

        private Shape[] GetColorArea()
        {
            // Maps each layout grid to the shape array built in the constructor; the map is
            // rebuilt on every call, so it always holds the current arrays.
            var TypeAreas = new Dictionary<Grid, Shape[]>()
            {
                {N30_Grid, _N30Areas},
                {N30WO_Grid, _N30WoAreas},
                {N30WC_Grid, _N30WcAreas},
                {VGA_Grid, _VGAAreas},
                {VGA_NIXEBGrid, _NIXEBAreas},
                {VGA2Fan_Grid, _VGA2FanAreas},
                {N307_Grid, _N307Areas},
                {N3Ring_Grid, _N3RingAreas},
                {N40_Grid, _N40Areas},
                {N40WC_Grid, _N40WCAreas},
                {N40WO_Grid, _N40WOAreas},
                {VGA_N40Grid, _VGA_N40Areas},
                {N407TAE_Grid, _N407TAEAreas},
                {N407TAM_Grid, _N407TAMAreas},
                {N3RingWithBK_Grid, _N3RingWithBKAreas},
            };
            // Returns the array of a grid whose Visibility is Visible, so colours land only on the
            // layout shown; null comes back when no grid is visible.
            foreach (KeyValuePair<Grid, Shape[]> item in TypeAreas)
                if (item.Key.Visibility == Visibility.Visible)
                    return item.Value;
            return null;
        }
    }
}
