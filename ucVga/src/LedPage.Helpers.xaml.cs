/*
 * The page's members that the other pieces use: the selection and colour fields, the shape and
 * LCD button arrays the constructor fills, the card kind tests (from the card's lighting id, its
 * low byte being the lighting type as VgaLedApi routes it), and the helpers that paint colour
 * lists on the preview shapes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using QuavaLor;

namespace ucVga.Views
{
    public partial class LedPage : UserControl
    {
        /// <summary>
        /// Indices into GetColorArea of the selected areas; null means every area.
        /// </summary>
        int[] _AreaSelects;
        /// <summary>
        /// The fan ring segments (0-23) last clicked.
        /// </summary>
        int[] _FanSelects;
        /// <summary>
        /// The colour list Apply sends for the multi-colour styles.
        /// </summary>
        uint[] nColors = mColors.Clone() as uint[];
        /// <summary>
        /// The custom colour slot being edited (btn_CusColor1 is slot 0).
        /// </summary>
        int iCusColorSelected = 0;
        /// <summary>
        /// cmbProfile index of the profile loaded last.
        /// </summary>
        int _CurrentProfile = 0;
        public DispatcherTimer timer;
        ObservableCollection<Pattern_But_Usercontrol.Pattern_Info> Sync_But;

        // Preview shapes of each layout, in area order (see the constructor).
        Shape[] _N30Areas, _N30LcdAreas, _N30WcAreas, _N30WoAreas, _VGAAreas, _NIXEBAreas, _VGA2FanAreas,
            _N3RingAreas, _N307Areas, _N307LcdAreas, _VGA_N40Areas, _N40Areas, _N40LcdAreas, _N40FanAreas,
            _N40WCAreas, _N40WOAreas, _N407TAEAreas, _N407TAEFanAreas, _N407TAMAreas, _N407TAMLcdAreas,
            _N407TAMFanAreas, _N3RingWithBKAreas;
        // Buttons over the LCD regions (date, time, weather).
        Button[] _N30LcdButton, _N307LcdButton, _N40LcdButton, _N407TAMLcdButton;

        /// <summary>
        /// The lighting type of the card; the boxes (IsGamingBox) are none of the types.
        /// </summary>
        private int LightType()
        {
            return IsGamingBox() ? -1 : DeviceControl.LedId(Vga_Controler.CurrentId) & 0xff;
        }

        private bool IsN40()
        {
            return LightType() == (int)DeviceDefs.LgId.N40_Series;
        }

        private bool IsN407TAM()
        {
            return LightType() == (int)DeviceDefs.LgId.N407TAM_Series;
        }

        private bool IsN407TAE()
        {
            return LightType() == (int)DeviceDefs.LgId.N407TAE_Series;
        }

        private bool IsN30Aorus()
        {
            return LightType() == (int)DeviceDefs.LgId.N30_Series || LightType() == (int)DeviceDefs.LgId.N307_Series;
        }

        private bool Is3Ring()
        {
            return LightType() == (int)DeviceDefs.LgId.N3Ring;
        }

        private bool Is3RingWithBk()
        {
            return LightType() == (int)DeviceDefs.LgId.N3R_with_BK;
        }

        /// <summary>
        /// The external boxes VgaLedApi drives as one whole (compared with the whole id).
        /// </summary>
        private bool IsGamingBox()
        {
            int id = DeviceControl.LedId(Vga_Controler.CurrentId);
            return id == (int)DEVICE_ID.X_GAMINGBOX || id == (int)DEVICE_ID.X_208TIXEB || id == (int)DeviceDefs.LgId.NVIDIA_4090_NIXEB;
        }

        /// <summary>
        /// One setting for the whole card.
        /// </summary>
        private bool IsSingle()
        {
            return LightType() == (int)DeviceDefs.LgId.N30;
        }

        /// <summary>
        /// The first lighting kind: static, pulse, flash, double flash and cycle only.
        /// </summary>
        private bool IsVGA()
        {
            return LightType() == (int)DeviceDefs.LgId.N30_Master || LightType() == (int)DeviceDefs.LgId.RX590_N30;
        }

        private bool IsWater()
        {
            return LightType() == (int)DeviceDefs.LgId.N30WO_Master || LightType() == (int)DeviceDefs.LgId.N30WC_Master;
        }

        /// <summary>
        /// Paints the first nCount colours on each shape: one colour fills it, more run left to
        /// right as even gradient stops.
        /// </summary>
        private void SetAreaColorList(Shape[] shapes, uint[] colors, int nCount = 8)
        {
            nCount = Math.Min(nCount, colors.Length);
            if (nCount <= 0) return;
            Brush brush;
            if (nCount == 1)
                brush = new SolidColorBrush(new QuavaLor.RGB(colors[0]).clr);
            else
            {
                var lgb = new LinearGradientBrush { StartPoint = new System.Windows.Point(0, 0.5), EndPoint = new System.Windows.Point(1, 0.5) };
                for (int i = 0; i < nCount; i++)
                    lgb.GradientStops.Add(new GradientStop(new QuavaLor.RGB(colors[i]).clr, (double)i / (nCount - 1)));
                brush = lgb;
            }
            foreach (var shape in shapes)
                shape.Fill = brush;
        }

        /// <summary>
        /// The same for the shapes at these indices of GetColorArea.
        /// </summary>
        private void SetAreaColorList(int[] areas, uint[] colors, int nCount = 8)
        {
            var shapes = GetColorArea();
            if (shapes == null) return;
            SetAreaColorList(areas.Select(i => shapes[i]).ToArray(), colors, nCount);
        }

        /// <summary>
        /// Shows every area as selected again, with the pattern buttons of the whole card.
        /// </summary>
        private void SelectedAllArea()
        {
            var shapes = GetColorArea();
            if (shapes != null)
                foreach (var shape in shapes)
                    shape.Opacity = 1;
            _FanSelects = null;
            Style_Pattern_Button(DeviceControl.LedId(Vga_Controler.CurrentId), AREA.All, false);
            Pattern_Obj.Set_But_Selected(Styles.FirstOrDefault(s => s.Value == _Style).Key);
        }

        /// <summary>
        /// On the cards with a fan ring, paints each ring segment its own colour from
        /// settings[1].fanClrArray while the fans use a one-colour style (1, 2, 4, 8).
        /// </summary>
        private void ViewFanColor()
        {
            Shape[] fans = IsN40() ? _N40FanAreas : IsN407TAM() ? _N407TAMFanAreas : IsN407TAE() ? _N407TAEFanAreas : null;
            if (fans == null || settings.Length < 2 || settings[1]?.fanClrArray == null) return;
            var cfg = settings[1];
            if (!cfg.On || !new[] { 1, 2, 4, 8 }.Contains(cfg.Style)) return;
            for (int i = 0; i < fans.Length && i < cfg.fanClrArray.Length; i++)
                fans[i].Fill = new SolidColorBrush(new QuavaLor.RGB(cfg.fanClrArray[i]).clr);
        }

        /// <summary>
        /// A colour shift or tri-colour choice: shows its colours and sends them.
        /// </summary>
        private void UpdateColor()
        {
            UpgradeColorView();
            Apply(false, true, false);
        }

        /// <summary>
        /// Appends a timestamped "source:message" line to GCCEventlog.txt in the application
        /// folder, only when that file exists; I/O errors are dropped.
        /// </summary>
        public static void Save_to_Log(string Log_Source, string Log_Message)
        {
            try
            {
                String path = AppDomain.CurrentDomain.BaseDirectory + "\\GCCEventlog.txt";
                if (File.Exists(path))
                    File.AppendAllText(path, DateTime.Now.ToString() + ":" + Log_Source + ":" + Log_Message + "\r\n");
            }
            catch (Exception) { }
        }
    }
}
