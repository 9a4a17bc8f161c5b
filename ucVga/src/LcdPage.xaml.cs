/*
 * Code-behind for the LCD settings page: it reads the panel's state through a VgaPanel when the
 * page loads, mirrors it into the controls, and then shows only the controls that belong to the
 * chosen mode (CloseAll followed by DisplayModeUpdate). Most edits go to the device at once
 * through SetMode, SetDisplay, SetLoop and SetImageTpl, and Apply then calls Device.Save. In text
 * mode, Apply instead renders the preview to a bitmap, scales it, reads its bytes and sends them
 * on a worker thread while a second thread shows progress. The preview canvas is 960×510, three
 * times the 320×170 panel, so sizes and positions are multiplied or divided by 3 when moving
 * between the two. The overlay templates, the sensor bitmask pair and the carousel list bound to
 * list_Carousel are the shared state that the handlers read and change in place.
 */
using QuavaLor;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;
using static ucVga.DeviceControl;
using static ucVga.Vga_Controler;

namespace ucVga.Views
{
    public partial class LcdPage : UserControl
    {
        /// <summary>
        /// Created only by LoadDevice, and only when the current card reports an LCD; until then it
        /// stays null.
        /// </summary>
        private VgaPanel Device;
        /// <summary>
        /// Bitmask of sensor readings shown on the panel. SetDisplay builds it with bit i taken
        /// from the i-th checkbox in its checks array.
        /// </summary>
        private uint m_uDisplay;
        /// <summary>
        /// Mask restored when "Display Information" is ticked again. LoadSetting sets it to 255
        /// (all eight bits) when the loaded mask is zero, so re-enabling shows every reading
        /// instead of an empty set.
        /// </summary>
        private uint m_uLastDisplay;
        /// <summary>
        /// Mode index last sent to the device; the mode drop-down compares against it so that
        /// reopening and closing the list without a change sends nothing.
        /// </summary>
        private int m_nCurrentMode;
        private BitmapImage bit_status;
        /// <summary>
        /// Mode item recorded by the last DisplayModeUpdate; CloseAll compares it with the current
        /// selection to decide whether the previewed upload is kept.
        /// </summary>
        private TextBlock tbLastSelect;
        /// <summary>
        /// Carousel row whose delete button is showing; set to -1 after the list is rebuilt so the
        /// next selection counts as new.
        /// </summary>
        private int iLast_select;
        private double original_scale;
        private double current_scale;
        /// <summary>
        /// Overlay template for Custom Image (mode 3) and, below, for Custom GIF (mode 5): enable
        /// flag, position in panel pixels and text colour. Handlers edit them in place and push the
        /// whole struct with SetImageTpl.
        /// </summary>
        private VgaPanel.TPL_CFG m_tplImg = new VgaPanel.TPL_CFG();
        private VgaPanel.TPL_CFG m_tplGif = new VgaPanel.TPL_CFG();
        public static BitmapSource cutBitmap;
        /// <summary>
        /// Static path of the file picked for upload, set together with cLast_Clip.sPath just
        /// before the crop dialog opens.
        /// </summary>
        public static string current_path;
        public static ClipMedia cLast_Clip = new ClipMedia();

        /// <summary>
        /// Item type for cb_font; its ItemTemplate binds to FontName.
        /// </summary>
        private class FontNames
        {
            private string name;
            public string FontName
            {
                get { return name; }
                set { name = value; }
            }
        }

        /// <summary>
        /// One row of the carousel list. Tag is the row's position and is bound to the row's combo
        /// box and delete button, so their handlers can find the row. Index is the selected entry
        /// in the row combo, where 7 is "None". Del is the visibility of the delete button.
        /// </summary>
        private class Carousel
        {
            private string no;
            private int tag;
            private int index;
            private Visibility del;
            public string No
            {
                get { return no; }
                set { no = value; }
            }
            public int Tag
            {
                get { return tag; }
                set { tag = value; }
            }
            public int Index
            {
                get { return index; }
                set { index = value; }
            }
            public Visibility Del
            {
                get { return del; }
                set { del = value; }
            }
        }

        public LcdPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the controls that do not depend on the device, then calls LoadDevice last so the
        /// font list and status image already exist when saved settings are applied. One empty
        /// carousel row (Index 7, "None") is bound first so the list is never unbound before device
        /// data arrives.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            List<Carousel> list = new List<Carousel>();
            Carousel cl = new Carousel();
            cl.No = "01.";
            cl.Tag = 0;
            cl.Index = 7;
            cl.Del = Visibility.Collapsed;
            list.Add(cl);
            this.list_Carousel.ItemsSource = list;
            List<FontNames> list_font = new List<FontNames>();
            // The embedded font is loaded from the application's Font resource folder by family
            // name.
            System.Windows.Media.FontFamily font = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/ucVga;component/Font/"), "./#SELTEVIA");
            FontNames fn_temp = new FontNames();
            // The embedded font always goes in at index 0, ahead of the installed families;
            // ViewTextSetting and cb_font_DropDownClosed rely on that position.
            fn_temp.FontName = "SELTEVIA";
            list_font.Add(fn_temp);
            InstalledFontCollection fonts = new InstalledFontCollection();
            foreach (System.Drawing.FontFamily fontFamily in fonts.Families)
            {
                fn_temp = new FontNames();
                fn_temp.FontName = fontFamily.Name;
                list_font.Add(fn_temp);
            }
            this.cb_font.ItemsSource = list_font;
            this.cb_font.SelectedIndex = 0;
            this.tb_ShowText.FontFamily = font;
            // Image drawn as the draggable sensor overlay in image and GIF modes.
            bit_status = new BitmapImage(new Uri(@"pack://application:,,,/ucVga;component/Resources/LCD/status.PNG"));
            this.ig_Status.Source = bit_status;
            LoadDevice(0);
        }

        /// <summary>
        /// Returns without doing anything when there is no current card or it has no LCD. Otherwise
        /// it builds a new VgaPanel for the card, merges the language dictionary that FindResource
        /// later reads tip text from, and loads the device state.
        /// </summary>
        public void LoadDevice(int nTabCheck)
        {
            if (Current == null || !HasLcd(CurrentId))
                return;

            Device = new VgaPanel(CurrentId, LedId(CurrentId));
            UICulture(sCurrent_lang);
            LoadSetting();
        }
        /// <summary>
        /// Reads LED state, mode, sensor mask and interval, the carousel loop and both overlay
        /// templates from the device, copies mode and mask into the DeviceControl statics, then
        /// sets the controls. The checkboxes and the mode selection are set before
        /// DisplayModeUpdate because it reads them to decide what to show.
        /// </summary>
        private void LoadSetting()
        {
            this.txt_ModelName.Text = Current.info.Modelname;
            bool bLed = false;
            int nMode = Device.GetMode(ref bLed);
            int nInfoInterval = 0;
            int nCarouselInterval = 0;
            uint uDisplay = 0;
            // nType is set before reading; the two GetImageTpl calls differ only in it.
            m_tplGif.nType = VgaPanel.TPL_CFG.TYPE.ANIMATION;
            m_tplImg.nType = VgaPanel.TPL_CFG.TYPE.IMAGE;
            List<int> loop = new List<int>();
            Device.GetDisplay(ref uDisplay, ref nInfoInterval);
            Device.GetLoop(loop, ref nCarouselInterval);
            Device.GetImageTpl(ref m_tplImg);
            Device.GetImageTpl(ref m_tplGif);
            this.m_uLastDisplay = this.m_uDisplay = uDisplay;
            DeviceControl.uDisplay = uDisplay;
            DeviceControl.nLcdMode = nMode;
            // A zero mask means information was off when last saved, so there is no earlier mask
            // to restore (see m_uLastDisplay).
            if (this.m_uDisplay == 0)
            {
                this.m_uLastDisplay = 255;
            }
            this.chk_LCD.IsChecked = bLed;
            this.cb_DisplayMode.SelectedIndex = nMode;
            this.chk_CarouselInfo.IsChecked = uDisplay != 0;
            
            // The two arrays are paired by position: a box is ticked when its Display flag is set
            // in the mask. SetDisplay rebuilds the mask from the same checkbox order using bit i,
            // so both arrays must keep this order.
            CheckBox[] checks = { chk_GpuTemp, chk_GpuClock, chk_GpuUsage, chk_FanSpeed, chk_MemClock, chk_MemUsage, chk_Fps, chk_Tgp };
            VgaPanel.Display[] display = { VgaPanel.Display.GPU_TEMP, VgaPanel.Display.GPU_CLOCK, VgaPanel.Display.GPU_USAGE, VgaPanel.Display.FAN_SPEED,
                                            VgaPanel.Display.MEM_CLOCK, VgaPanel.Display.MEM_USAGE, VgaPanel.Display.FPS, VgaPanel.Display.TGP };
            for (int i = 0; i < display.Length; i++)
            {
                checks[i].IsChecked = ((uint)display[i] & uDisplay) != 0;
            }

            // The interval items are "1" to "10", so an interval of n seconds selects index n-1;
            // for example, 3 selects index 2. An interval of 0 gives -1, which leaves nothing
            // selected.
            this.cb_InfoInterval.SelectedIndex = nInfoInterval - 1;

            // In image and GIF modes the information checkbox shows the overlay template's enable
            // flag, not whether the sensor mask is non-zero.
            if (nMode == 3 || nMode == 5)
            {
                this.chk_CarouselInfo.IsChecked = nMode == 3 ? m_tplImg.bEnable : m_tplGif.bEnable;
            }
            // The list first: setting the interval text sends the loop from the list.
            UpdateCarouselList(loop);
            this.tb_CarouselInserval.Text = nCarouselInterval.ToString();
            // DisplayModeUpdate shows that mode's panels first, as the mode drop-down does: its
            // CloseAll clears the preview (tbLastSelect is not yet set), so ViewMediaTpl then loads
            // the saved media into it.
            DisplayModeUpdate();
            ViewMediaTpl(nMode);
            ViewTextSetting();
            this.m_nCurrentMode = nMode;
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Builds a TextParam from the current font, size and style controls. The text is taken
        /// from tb_ShowText, the preview, which mirrors the tb_Front editor.
        /// </summary>
        private VgaPanel.TextParam GetTextParam()
        {
            VgaPanel.TextParam param = new VgaPanel.TextParam();
            param.Font = (this.cb_font.SelectedItem as FontNames).FontName;
            param.nSize = Convert.ToInt32((this.cb_FontSize.SelectedItem as TextBlock).Text);
            param.bBold = (this.chk_Blod.IsChecked == true);
            param.bItalics = (this.chk_Italic.IsChecked == true);
            param.Text = this.tb_ShowText.Text;
            return param;
        }
        /// <summary>
        /// Applies the text settings saved under AssemblyDirectory to the editor, the preview and
        /// the font controls. If the saved font name is not in the list, the combo keeps its
        /// selection but the preview still uses a FontFamily built from that name. If the saved
        /// size is not one of the listed sizes, the size combo is left unchanged.
        /// </summary>
        public void ViewTextSetting()
        {
            VgaPanel.TextParam param = VgaPanel.TextParam.Get(AssemblyDirectory);
            List<FontNames> list_font = this.cb_font.ItemsSource as List<FontNames>;
            if (param.Font == "SELTEVIA")
            {
                this.cb_font.SelectedIndex = 0;
                this.tb_Front.FontFamily = this.tb_ShowText.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/ucVga;component/Font/"), "./#SELTEVIA");
            }
            else
            {
                foreach (FontNames fn in list_font)
                {
                    if (fn.FontName == param.Font)
                    {
                        this.cb_font.SelectedItem = fn;
                        break;
                    }
                }
                this.tb_Front.FontFamily = this.tb_ShowText.FontFamily = new System.Windows.Media.FontFamily(param.Font);
            }
            foreach (TextBlock tb in this.cb_FontSize.Items)
            {
                if (Convert.ToInt32(tb.Text) == param.nSize)
                {
                    this.cb_FontSize.SelectedItem = tb;
                    break;
                }
            }
            // The preview is three times the panel's scale, so a saved size of 24 is shown at 72.
            this.tb_ShowText.FontSize = param.nSize * 3;
            this.chk_Blod.IsChecked = param.bBold;
            this.chk_Italic.IsChecked = param.bItalics;
            this.tb_ShowText.Text = this.tb_Front.Text = param.Text;
        }

        /// <summary>
        /// For modes 3 and 5, places the overlay at the template's panel position times 3, offset
        /// by ig_LCD's top. For example, dataPos (10, 20) with ig_LCD at top 0 puts the overlay at
        /// (30, 60). It then loads the saved media and sets the colour button. For other modes it
        /// only syncs the information checkbox to the mask. The media path comes from
        /// cb_DisplayMode.SelectedIndex rather than nMode, so the selection must already be on that
        /// mode.
        /// </summary>
        public void ViewMediaTpl(int nMode)
        {
            if (nMode == 3) // 图片
            {
                this.chk_CarouselInfo.IsChecked = m_tplImg.bEnable;
                Canvas.SetLeft(this.ig_Status, m_tplImg.dataPos.X * 3);
                Canvas.SetTop(this.ig_Status, m_tplImg.dataPos.Y * 3 + Canvas.GetTop(this.ig_LCD));
                SetLedImage(LcdPage.GetSavePath(this.cb_DisplayMode.SelectedIndex));
                btn_TextColor.Background = new QuavaLor.RGB(m_tplImg.clr).brush;
            }
            else if (nMode == 5) // 动图
            {
                this.chk_CarouselInfo.IsChecked = m_tplGif.bEnable;
                Canvas.SetLeft(this.ig_Status, m_tplGif.dataPos.X * 3);
                Canvas.SetTop(this.ig_Status, m_tplGif.dataPos.Y * 3 + Canvas.GetTop(this.ig_LCD));
                // Detaches the current animation before loading. The path is asked for with bCopy
                // so the preview reads a temporary copy instead of the file in Assets.
                FreezeGif();
                SetLedImage(LcdPage.GetSavePath(this.cb_DisplayMode.SelectedIndex, true));
                btn_TextColor.Background = new QuavaLor.RGB(m_tplGif.clr).brush;
            }
            else
            {
                this.chk_CarouselInfo.IsChecked = (this.m_uDisplay != 0);
            }
        }
        /// <summary>
        /// Takes the animated source off ig_LCD, then freezes the previous bitmap (already
        /// initialised by its constructor); it does nothing to the bitmap when no animation was set.
        /// </summary>
        private void FreezeGif()
        {
            BitmapImage bitmap = (BitmapImage)ImageBehavior.GetAnimatedSource(ig_LCD);
            ImageBehavior.SetAnimatedSource(ig_LCD, null);
            bitmap?.Freeze();
        }
        /// <summary>
        /// Maps en-US, zh-CN and zh-TW to their dictionary files; any other culture falls back to
        /// English. Each call appends another merged dictionary, and resource lookups take the
        /// last-added match.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            // Load Xaml
            string file = "eng.xaml";
            if (CurrentUICulture == "en-US")
            {
                file = "eng.xaml";
            }
            else if (CurrentUICulture == "zh-CN")
            {
                file = "chs.xaml";
            }
            else if (CurrentUICulture == "zh-TW")
            {
                file = "cht.xaml";
            }
            ResourceDictionary uicultureLanguage = new ResourceDictionary();
            uicultureLanguage.Source = new Uri("pack://application:,,,/ucVga;component/Lang/" + file, UriKind.Absolute);
            this.Resources.MergedDictionaries.Add(uicultureLanguage);
        }
        /// <summary>
        /// Resets every mode-specific panel to hidden and every optional row to zero height, so
        /// DisplayModeUpdate only has to reveal what the current mode needs. It also shows Apply
        /// and the default tip.
        /// </summary>
        private void CloseAll()
        {
            this.grid_CarouselInfo.Visibility = Visibility.Hidden;
            this.grid_Text.Visibility = Visibility.Hidden;
            this.grid_Carousel.Visibility = Visibility.Hidden;
            this.ig_Status.Visibility = Visibility.Hidden;
            this.tb_ShowText.Visibility = Visibility.Hidden;
            this.row_CustomUpload.Height = new GridLength(0);
            this.row_CustomSoftEdge.Height = new GridLength(0);
            this.row_CarouselInfo.Height = new GridLength(0);
            // The previewed upload is kept only when the mode is Custom Image or Custom GIF, it is
            // the same mode as the last update, and the LCD is not off. Ticking the information
            // box therefore leaves the uploaded picture in place, while a real mode change clears
            // the preview and the file name.
            if (!(this.cb_DisplayMode.SelectedItem == this.tb_CustomImage && this.tbLastSelect == this.cb_DisplayMode.SelectedItem && this.chk_LCD.IsChecked != false) && !(this.cb_DisplayMode.SelectedItem == this.tb_CustomGif && this.tbLastSelect == this.cb_DisplayMode.SelectedItem && this.chk_LCD.IsChecked != false))
            {
                this.ig_LCD.Stretch = System.Windows.Media.Stretch.Uniform;
                this.ig_LCD.VerticalAlignment = VerticalAlignment.Center;
                this.ig_LCD.HorizontalAlignment = HorizontalAlignment.Center;
                this.tbUploadFile.Text = "";
                this.ig_LCD.Source = null;
                ImageBehavior.SetAnimatedSource(this.ig_LCD, null);
            }
            this.image_Tips.Visibility = Visibility.Visible;
            this.st_zoom.Visibility = Visibility.Hidden;
            this.btn_TextColor.Visibility = Visibility.Hidden;
            this.tb_TextColor.Visibility = Visibility.Hidden;
            this.tb_Tips.Text = (string)this.FindResource("Turn on Tips");
            this.tb_Hyperlink.Visibility = Visibility.Hidden;
            this.btn_Apply.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Shows nothing past the on/off row when the LCD is off. Otherwise it records the current
        /// item and opens that mode's rows, panels, preview and tip. Enthusiast modes show a logo
        /// picture while information is off and a layout picture once it is on. Image and GIF modes
        /// show the draggable overlay and the colour picker only when information is on.
        /// </summary>
        private void DisplayModeUpdate()
        {
            this.CloseAll();
            if (this.chk_LCD.IsChecked == false)
            {
                this.row_DisplayMode.Height = new GridLength(0);
                return;
            }
            this.row_DisplayMode.Height = new GridLength(57.116);
            this.tbLastSelect = (TextBlock)this.cb_DisplayMode.SelectedItem;
            if (this.cb_DisplayMode.SelectedItem == this.tb_ENTHUSIAST01 || this.cb_DisplayMode.SelectedItem == this.tb_ENTHUSIAST02 || this.cb_DisplayMode.SelectedItem == this.tb_ENTHUSIAST03)
            {
                this.row_CarouselInfo.Height = new GridLength(57.116);
                // The digit comes from the item's element name. For example, tb_ENTHUSIAST02 gives
                // "2", which selects Faith2.bmp or Logo_Faith2.bmp.
                string sItemName = ((TextBlock)this.cb_DisplayMode.SelectedItem).Name;
                string sDigit = sItemName.Substring(sItemName.Length - 1);
                if (this.chk_CarouselInfo.IsChecked == false)
                {
                    this.ig_LCD.Source = new BitmapImage(new Uri("pack://application:,,,/ucVga;component/Resources/LCD/Logo_Faith" + sDigit + ".bmp"));
                    this.tb_Tips.Text = (string)this.FindResource("Enable carousel");
                    return;
                }
                this.ig_LCD.Source = new BitmapImage(new Uri("pack://application:,,,/ucVga;component/Resources/LCD/Faith" + sDigit + ".bmp"));
                this.grid_CarouselInfo.Visibility = Visibility.Visible;
                this.tb_Tips.Text = (string)this.FindResource("Customize LED");
                this.tb_Hyperlink.Visibility = Visibility.Visible;
            }
            else if (this.cb_DisplayMode.SelectedItem == this.tb_CustomImage || this.cb_DisplayMode.SelectedItem == this.tb_CustomGif)
            {
                this.row_CustomUpload.Height = new GridLength(57.116);
                this.row_CarouselInfo.Height = new GridLength(57.116);
                if (this.chk_CarouselInfo.IsChecked == true)
                {
                    this.ig_Status.Visibility = Visibility.Visible;
                    this.grid_CarouselInfo.Visibility = Visibility.Visible;
                    this.tb_Tips.Text = (string)this.FindResource("Drag and drop");
                    this.btn_TextColor.Visibility = Visibility.Visible;
                    this.tb_TextColor.Visibility = Visibility.Visible;
                    return;
                }
                this.tb_Tips.Text = (string)this.FindResource("Enable carousel");
            }
            else if (this.cb_DisplayMode.SelectedItem == this.tb_CustomText)
            {
                // The preview text box takes the page's own Visibility value instead of a fixed
                // Visible.
                this.tb_ShowText.Visibility = this.Visibility;
                this.grid_Text.Visibility = Visibility.Visible;
                this.tb_Tips.Text = (string)this.FindResource("Customize LED");
                this.tb_Hyperlink.Visibility = Visibility.Visible;
                if (this.tb_ShowText != null)
                {
                    this.tb_ShowText.Text = this.tb_Front.Text;
                }
            }
            else if (this.cb_DisplayMode.SelectedItem == this.tb_ChibiTime)
            {
                this.ig_LCD.Source = new BitmapImage(new Uri("pack://application:,,,/ucVga;component/Resources/LCD/pet.bmp"));
                this.image_Tips.Visibility = Visibility.Hidden;
            }
            else if (this.cb_DisplayMode.SelectedItem == this.tb_Carousel)
            {
                this.ig_LCD.Source = new BitmapImage(new Uri("pack://application:,,,/ucVga;component/Resources/LCD/VGA_Carousel.bmp"));
                this.grid_Carousel.Visibility = Visibility.Visible;
                this.tb_Tips.Text = (string)this.FindResource("Selected modes");
            }
        }
        /// <summary>
        /// Runs only when the drop-down closes, and does nothing if the index equals the mode last
        /// sent. Otherwise it sends the mode at once and rebuilds the panels. ViewMediaTpl must
        /// come after DisplayModeUpdate: CloseAll clears the preview because tbLastSelect still
        /// holds the previous mode, and the saved media is loaded only after that.
        /// </summary>
        private void cb_DisplayMode_DropDownClosed(object sender, EventArgs e)
        {
            int nSelectId = this.cb_DisplayMode.SelectedIndex;
            if (nSelectId == this.m_nCurrentMode)
            {
                return;
            }
            Device.SetMode(nSelectId);
            this.DisplayModeUpdate();
            this.ViewMediaTpl(nSelectId);
            DeviceControl.nLcdMode = this.m_nCurrentMode = nSelectId;
        }
        /// <summary>
        /// Renumbers rows after a removal or swap so that each Tag again equals the row's position,
        /// with labels padded to two digits (index 8 gives "09.", index 9 gives "10."). ItemsSource
        /// is set to null and back because a plain List raises no change notifications, so the
        /// ListBox would not redraw otherwise.
        /// </summary>
        private void UpdateCarouselList(List<Carousel> CarouselList)
        {
            for (int i = 0; i < CarouselList.Count; i++)
            {
                CarouselList[i].Tag = i;
                if (i < 9)
                {
                    CarouselList[i].No = "0" + (i + 1) + ".";
                }
                else
                {
                    CarouselList[i].No = (i + 1) + ".";
                }
            }
            this.list_Carousel.ItemsSource = null;
            this.list_Carousel.ItemsSource = CarouselList;
        }
        /// <summary>
        /// Builds rows from the loop read from the device and always appends a trailing "None" row
        /// whose Tag is the loop length. For example, the loop [0, 3] gives rows "01." (0), "02."
        /// (3) and "03." (7).
        /// </summary>
        private void UpdateCarouselList(List<int> CarouselintList)
        {
            List<Carousel> list = new List<Carousel>();
            for (int i = 0; i < CarouselintList.Count; i++)
            {
                if (list.Count <= i)
                {
                    list.Add(new Carousel());
                }
                list[i].Tag = i;
                if (i < 9)
                {
                    list[i].No = "0" + (i + 1) + ".";
                }
                else
                {
                    list[i].No = (i + 1) + ".";
                }
                list[i].Index = CarouselintList[i];
            }
            Carousel cl = new Carousel();
            if (list.Count < 9)
            {
                cl.No = "0" + (list.Count + 1) + ".";
            }
            else
            {
                cl.No = (list.Count + 1) + ".";
            }
            cl.Index = 7;
            cl.Del = Visibility.Collapsed;
            cl.Tag = CarouselintList.Count;
            list.Add(cl);
            this.list_Carousel.ItemsSource = null;
            this.list_Carousel.ItemsSource = list;
        }
        /// <summary>
        /// Appends a trailing "None" row with a hidden delete button. The Tag given here is
        /// replaced when callers run UpdateCarouselList right after.
        /// </summary>
        private void AddNewCarousel(List<Carousel> CarouselList)
        {
            Carousel cl = new Carousel();
            if (CarouselList.Count < 10)
            {
                cl.No = "0" + (CarouselList.Count + 1) + ".";
            }
            else
            {
                cl.No = (CarouselList.Count + 1) + ".";
            }
            cl.Index = 7;
            cl.Del = Visibility.Collapsed;
            cl.Tag = CarouselList.Count - 1;
            CarouselList.Add(cl);
        }
        /// <summary>
        /// Sends every row's mode index, the trailing "None" row included, together with the
        /// interval text as seconds. It does nothing while the page is not visible.
        /// </summary>
        private void SetCarouse()
        {
            if (!this.IsVisible)
                return;
            Device?.SetLoop(GetCarouselList(), Convert.ToInt32(this.tb_CarouselInserval.Text));
        }
        /// <summary>
        /// Returns null when the ListBox is not bound to a List&lt;Carousel&gt;, and otherwise one
        /// mode index per row, in display order.
        /// </summary>
        private List<int> GetCarouselList()
        {
            List<int> list = new List<int>();
            List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
            if (CarouselList == null)
            {
                return null;
            }
            for (int i = 0; i < CarouselList.Count; i++)
            {
                list.Add(CarouselList[i].Index);
            }
            return list;
        }
        /// <summary>
        /// Handles a row's combo closing, in three cases. Choosing "None", the last item, on a row
        /// other than the trailing one removes that row by Tag, appends a new trailing "None" row
        /// if the last row is no longer "None", and renumbers. Choosing a mode on the trailing row
        /// adds a new trailing row, up to 15 rows. Any other choice is stored on the row. The loop
        /// is sent to the device in every case. For example, rows [0, 3, None] with "None" chosen
        /// on row 01 become [3, None].
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
            ComboBox cb_candidate = sender as ComboBox;
            if (cb_candidate.SelectedIndex == cb_candidate.Items.Count - 1)
            {
                // Choosing "None" on the trailing row itself changes nothing in the list.
                if ((int)cb_candidate.Tag != CarouselList.Count - 1)
                {
                    CarouselList.RemoveAll(delegate (Carousel u)
                    {
                        return u.Tag == (int)cb_candidate.Tag;
                    });
                    if (CarouselList[CarouselList.Count - 1].Index != cb_candidate.Items.Count - 1)
                    {
                        this.AddNewCarousel(CarouselList);
                    }
                    UpdateCarouselList(CarouselList);
                }
            }
            else if ((int)cb_candidate.Tag == CarouselList.Count - 1 && CarouselList.Count < 15)
            {
                Carousel cl = new Carousel();
                if (CarouselList.Count < 10)
                {
                    cl.No = "0" + (CarouselList.Count + 1) + ".";
                }
                else
                {
                    cl.No = (CarouselList.Count + 1) + ".";
                }
                cl.Index = cb_candidate.Items.Count - 1;
                cl.Del = Visibility.Collapsed;
                cl.Tag = CarouselList.Count - 1;
                CarouselList.Add(cl);
                this.UpdateCarouselList(CarouselList);
                this.iLast_select = -1;
            }
            else
            {
                CarouselList[(int)cb_candidate.Tag].Index = cb_candidate.SelectedIndex;
            }
            this.SetCarouse();
        }
        /// <summary>
        /// Removes the row whose delete button was clicked, unless it is the trailing row. If the
        /// new last row is not "None" (7), a fresh trailing row is appended. Rows are renumbered,
        /// the delete-button selection is reset and the loop is sent.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
            Button btn_Del = sender as Button;
            if ((int)btn_Del.Tag != this.list_Carousel.Items.Count - 1)
            {
                CarouselList.RemoveAll(delegate (Carousel u)
                {
                    return u.Tag == (int)btn_Del.Tag;
                });
                if (CarouselList[CarouselList.Count - 1].Index != 7)
                {
                    this.AddNewCarousel(CarouselList);
                }
                this.UpdateCarouselList(CarouselList);
                this.iLast_select = -1;
                this.SetCarouse();
            }
        }
        /// <summary>
        /// Shows the delete button on the selected row only, never on the trailing row. Rebinding
        /// resets the ListBox selection, so it is restored from iLast_select afterwards. The
        /// equality check on iLast_select stops the selection event raised by that restore from
        /// rebinding again.
        /// </summary>
        private void list_Carousel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.iLast_select != this.list_Carousel.SelectedIndex && this.list_Carousel.SelectedIndex >= 0 && this.list_Carousel.SelectedIndex != this.list_Carousel.Items.Count - 1)
            {
                this.iLast_select = this.list_Carousel.SelectedIndex;
                List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
                for (int i = 0; i < CarouselList.Count; i++)
                {
                    CarouselList[i].Del = Visibility.Collapsed;
                }
                CarouselList[this.list_Carousel.SelectedIndex].Del = Visibility.Visible;
                this.list_Carousel.ItemsSource = null;
                this.list_Carousel.ItemsSource = CarouselList;
                this.list_Carousel.SelectedIndex = this.iLast_select;
            }
        }
        /// <summary>
        /// Swaps the selected row with the one above it. The first row and the trailing "None" row
        /// cannot move up. After renumbering, the selection follows the moved row to its new index,
        /// and the loop is sent.
        /// </summary>
        private void btn_move_up_Click(object sender, RoutedEventArgs e)
        {
            List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
            if (this.list_Carousel.SelectedIndex >= 1 && this.list_Carousel.SelectedIndex != this.list_Carousel.Items.Count - 1)
            {
                this.iLast_select = this.list_Carousel.SelectedIndex;
                Carousel cl_temp = CarouselList[this.list_Carousel.SelectedIndex - 1];
                CarouselList[this.list_Carousel.SelectedIndex - 1] = CarouselList[this.list_Carousel.SelectedIndex];
                CarouselList[this.list_Carousel.SelectedIndex] = cl_temp;
                this.UpdateCarouselList(CarouselList);
                this.list_Carousel.SelectedIndex = this.iLast_select - 1;
                this.SetCarouse();
            }
        }
        private void btn_move_down_Click(object sender, RoutedEventArgs e)
        {
            List<Carousel> CarouselList = this.list_Carousel.ItemsSource as List<Carousel>;
            // The bound is Count-2, so a row never swaps with the trailing "None" row. With three
            // modes plus "None", only rows 0 and 1 can move down.
            if (this.list_Carousel.SelectedIndex >= 0 && this.list_Carousel.SelectedIndex < this.list_Carousel.Items.Count - 2)
            {
                this.iLast_select = this.list_Carousel.SelectedIndex;
                Carousel cl_temp = CarouselList[this.list_Carousel.SelectedIndex + 1];
                CarouselList[this.list_Carousel.SelectedIndex + 1] = CarouselList[this.list_Carousel.SelectedIndex];
                CarouselList[this.list_Carousel.SelectedIndex] = cl_temp;
                this.UpdateCarouselList(CarouselList);
                this.list_Carousel.SelectedIndex = this.iLast_select + 1;
                this.SetCarouse();
            }
        }
        /// <summary>
        /// Shared by the LCD toggle and the information checkbox. Either one sends the LCD toggle's
        /// on/off state and rebuilds the panels. It does nothing while the page is not visible.
        /// </summary>
        private void chk_Changed(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible == false)
                return;
            Device.SwitchLed(this.chk_LCD.IsChecked == true);
            this.DisplayModeUpdate();
        }
        /// <summary>
        /// Picks a file, stores its path in the static fields, then runs the crop dialog. If the
        /// crop is accepted, the preview reloads from the mode's saved asset path and Apply is
        /// shown. Cancelling either dialog returns with the preview unchanged.
        /// </summary>
        private void btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            if (this.cb_DisplayMode.SelectedItem == this.tb_CustomImage)
            {
                CutImagePage win = new CutImagePage();
                win.m_nMode = this.cb_DisplayMode.SelectedIndex;
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Image File|*.jpg;*.bmp;*.jpeg;*.png";
                if (dlg.ShowDialog() == true)
                {
                    current_path = dlg.FileName;
                    cLast_Clip.sPath = current_path;
                    if (win.ShowDialog() == true)
                    {
                        this.tbUploadFile.Text = System.IO.Path.GetFileName(dlg.FileName);
                        SetLedImage(LcdPage.GetSavePath(this.cb_DisplayMode.SelectedIndex));
                    }
                    else
                    {
                        return;
                    }
                    this.btn_Apply.Visibility = Visibility.Visible;
                }
            }
            else if (this.cb_DisplayMode.SelectedItem == this.tb_CustomGif)
            {
                CutImagePage win = new CutImagePage();
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "GIF File|*.gif";
                win.m_nMode = this.cb_DisplayMode.SelectedIndex;
                if (dlg.ShowDialog() == true)
                {
                    current_path = dlg.FileName;
                    cLast_Clip.sPath = current_path;
                    if (win.ShowDialog() == true)
                    {
                        this.FreezeGif();
                        this.tbUploadFile.Text = System.IO.Path.GetFileName(dlg.FileName);
                        SetLedImage(LcdPage.GetSavePath(this.cb_DisplayMode.SelectedIndex, true));
                    }
                    else
                    {
                        return;
                    }
                    this.current_scale = this.original_scale;
                    this.btn_Apply.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Maps modes 3, 4 and 5 to static.bmp, text.bmp and animation.gif in an Assets folder
        /// under AssemblyDirectory, creating the folder when it is missing. Any other mode indexes
        /// outside the arrays and throws. With bCopy set, the file is copied over any earlier copy
        /// with the same name in the temp folder and that copy's path is returned; the copy throws
        /// if the asset does not exist yet.
        /// </summary>
        public static string GetSavePath(int nMode, bool bCopy = false)
        {
            string[] names = { "static", "text", "animation" };
            string[] suffixes = { ".bmp", ".bmp", ".gif" };
            string folder = Path.Combine(AssemblyDirectory, "Assets\\");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string path = Path.Combine(folder, names[nMode - 3] + suffixes[nMode - 3]);
            if(bCopy)//复制文件避免占用
            {
                File.Copy(path, Path.Combine(Path.GetTempPath(), names[nMode - 3] + suffixes[nMode - 3]), true);
                path = Path.Combine(Path.GetTempPath(), names[nMode - 3] + suffixes[nMode - 3]);
            }
            return path;
        }
        /// <summary>
        /// Clears both the static and the animated source first, so an earlier GIF cannot keep
        /// playing under a new picture. Only the ".gif" and ".GIF" extensions go through the
        /// animation path; every other path, including the .bmp names from GetSavePath, is loaded
        /// with Common.GetImage.
        /// </summary>
        private void SetLedImage(string sImagePath)
        {
            this.ig_LCD.Source = null;
            ImageBehavior.SetAnimatedSource(this.ig_LCD, null);
            if (Path.GetExtension(sImagePath) == ".gif" || Path.GetExtension(sImagePath) == ".GIF")
            {
                // from memory like a still picture: a BitmapImage on the path would hold the temp copy open
                // (and be served from WPF's cache), so the next GetSavePath(5, true) could not copy over it
                ImageBehavior.SetAnimatedSource(this.ig_LCD, Common.GetImage(sImagePath));
                return;
            }
            this.ig_LCD.Source = Common.GetImage(sImagePath);
            this.ig_LCD.InvalidateVisual();
        }

        private void btn_Enlarge_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btn_Narrow_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Records the press point in canvas coordinates, but only in Custom Image or Custom GIF
        /// mode.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.cb_DisplayMode.SelectedItem == this.tb_CustomImage || this.cb_DisplayMode.SelectedItem == this.tb_CustomGif)
            {
                this.dragStart = e.GetPosition(this.canvas_LCD);
            }
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
        }
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        /// <summary>
        /// Sends the main window to its RGB page.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Vga_Controler.Main.NavRGBPage();
        }
        /// <summary>
        /// Scales the whole 960×510 render down to the 320×170 panel size, a factor of 1/3, and
        /// writes it uncompressed to the current mode's asset path, which is text.bmp when the mode
        /// is 4.
        /// </summary>
        private void ClipTextImage(string sPath)
        {
            ImageMaker.ImageClipInfo info = new ImageMaker.ImageClipInfo();
            info.SrcPath = sPath;
            info.fromX = info.fromY = 0;
            info.fromWidth = 960;
            info.fromHeight = 510;
            info.newWidth = 320;
            info.newHeight = 170;
            info.DstPath = LcdPage.GetSavePath(this.cb_DisplayMode.SelectedIndex);
            info.Compress = "NONE";
            ImageMaker.Mark(info);
        }

        /// <summary>
        /// Reads the file at CutImagePage.GetSavePath for the current mode as raw bytes, in
        /// 512-byte chunks collected in a MemoryStream, and wraps them with their length and type 2
        /// for SendImage.
        /// </summary>
        private VgaPanel.IMG_DATA GetTextData()
        {
            VgaPanel.IMG_DATA data = new VgaPanel.IMG_DATA();
            byte[] pData = null;
            using (StreamReader sr = new StreamReader(CutImagePage.GetSavePath(this.cb_DisplayMode.SelectedIndex, true)))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] arrDatabyte = new byte[512];

                    int bytesRead;
                    while ((bytesRead = sr.BaseStream.Read(arrDatabyte, 0, arrDatabyte.Length)) > 0)
                    {
                        ms.Write(arrDatabyte, 0, bytesRead);
                    }
                    pData = ms.ToArray();
                }
            }
            data.pData = pData;
            data.uSize = (ulong)pData.Length;
            data.nType = 2;
            return data;
        }
        /// <summary>
        /// Compares the text controls with the settings saved under AssemblyDirectory. It is true
        /// if font, size, bold, italic or text differs; the text colour is not compared.
        /// </summary>
        private bool IsTextChange()
        {
            VgaPanel.TextParam par = GetTextParam();
            VgaPanel.TextParam last = VgaPanel.TextParam.Get(AssemblyDirectory);
            return par.bBold != last.bBold || par.bItalics != last.bItalics || par.Font != last.Font || par.nSize != last.nSize || par.Text != last.Text;
        }

        /// <summary>
        /// Hides Apply first. In text mode with changed settings, the rendering, scaling, file read
        /// and parameter snapshot all run here on the UI thread because they touch controls. A
        /// worker thread then starts the progress poller, launches the monitor service executable
        /// with "stop", sends the image, sets the mode through the Dispatcher (the combo must be
        /// read on the UI thread), launches it again with "run", saves the device and the text
        /// settings, and hides the progress overlay. In every other case the changes have already
        /// been pushed live, so only Device.Save is called.
        /// </summary>
        private void btn_Apply_Click(object sender, RoutedEventArgs e)
        {
            this.btn_Apply.Visibility = Visibility.Hidden;
            if (this.cb_DisplayMode.SelectedIndex == 4 && IsTextChange())
            {
                string sPath = Path.Combine(Path.GetTempPath(), "temp.bmp");
                SaveText(sPath);
                ClipTextImage(sPath);
                VgaPanel.IMG_DATA data = GetTextData();
                VgaPanel.TextParam param = this.GetTextParam();
                new Thread(new ThreadStart(delegate ()
                {
                    bool bFinish = false;
                    new Thread(new ThreadStart(ShowSendProgress)) { IsBackground = true }.Start();
                    // 停止正在运行的服务                    
                    GvDisplay.execnowait(System.IO.Path.Combine(DeviceControl.AssemblyDirectory, "Service//MonitorService.exe"), "stop");
                    Device.SendImage(data, ref bFinish);
                    Dispatcher.Invoke(delegate () { Device.SetMode(cb_DisplayMode.SelectedIndex); });
                    // 启动正在运行的服务
                    GvDisplay.execnowait(System.IO.Path.Combine(DeviceControl.AssemblyDirectory, "Service//MonitorService.exe"), "run");
                    this.Device.Save();
                    // Saving the text settings here means the next IsTextChange compares against
                    // what was just sent.
                    param.Save(AssemblyDirectory);
                    SetProgress(100, false);
                })).Start();
            }
            else
            {
                Device.Save();
            }
        }
        /// <summary>
        /// Shows the overlay at 0, waits one second, then polls Device.Progress without pausing,
        /// making one synchronous UI update per poll until it reaches 100, and finally hides the
        /// overlay.
        /// </summary>
        private void ShowSendProgress()
        {
            SetProgress(0, true);
            System.Threading.Thread.Sleep(1000);
            while (Device.Progress < 100)
            {
                SetProgress(Device.Progress, true);
            }
            SetProgress(100, false);
        }
        /// <summary>
        /// Converts the System.Drawing colour from the Windows Forms dialog into a WPF brush for
        /// the button. In mode 3 or 5 it also stores the packed value in that mode's template and
        /// sends it. Apply takes the page's Visibility.
        /// </summary>
        private void btn_TextColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidBrush color = new SolidBrush(dlg.Color);
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.Color.A, color.Color.R, color.Color.G, color.Color.B));
                btn_TextColor.Background = brush;
                if (this.cb_DisplayMode.SelectedIndex == 3)
                {
                    m_tplImg.clr = new QuavaLor.RGB(brush).value;
                    Device.SetImageTpl(m_tplImg);
                    this.btn_Apply.Visibility = this.Visibility;
                }
                if (this.cb_DisplayMode.SelectedIndex == 5)
                {
                    m_tplGif.clr = new QuavaLor.RGB(brush).value;
                    Device.SetImageTpl(m_tplGif);
                    this.btn_Apply.Visibility = this.Visibility;
                }
            }
        }

        private void ImageStatus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.cb_DisplayMode.SelectedItem == this.tb_CustomImage || this.cb_DisplayMode.SelectedItem == this.tb_CustomGif)
            {
                this.dragStart_status = e.GetPosition(this.canvas_LCD);
            }
        }
        private System.Windows.Point dragStart;
        private System.Windows.Point dragStart_status;
        /// <summary>
        /// While the left button is held, moves the overlay by the distance since the last event
        /// and clamps it inside ig_LCD. With the 300×150 overlay and the 960×510 preview, left
        /// stays in [0, 660] and top in [ig_LCD top, ig_LCD top + 360]. For example, left 650
        /// dragged by +30 becomes 660. The start point is updated after each move, so every delta
        /// is measured from the previous event.
        /// </summary>
        private void ImageStatus_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.cb_DisplayMode.SelectedItem == this.tb_CustomImage || this.cb_DisplayMode.SelectedItem == this.tb_CustomGif)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                    return;
                System.Windows.Point position = e.GetPosition(this.canvas_LCD);
                double newLeft = Canvas.GetLeft(this.ig_Status) + (position.X - this.dragStart_status.X);
                double newTop = Canvas.GetTop(this.ig_Status) + (position.Y - this.dragStart_status.Y);
                if (newLeft < 0)
                {
                    newLeft = 0;
                }
                if (newTop < Canvas.GetTop(this.ig_LCD))
                {
                    newTop = Canvas.GetTop(this.ig_LCD);
                }
                if (newLeft + this.ig_Status.Width > this.ig_LCD.Width)
                {
                    newLeft = this.ig_LCD.Width - this.ig_Status.Width;
                }
                if (newTop + this.ig_Status.Height > this.ig_LCD.Height + Canvas.GetTop(this.ig_LCD))
                {
                    newTop = this.ig_LCD.Height + Canvas.GetTop(this.ig_LCD) - this.ig_Status.Height;
                }
                Canvas.SetLeft(this.ig_Status, newLeft);
                Canvas.SetTop(this.ig_Status, newTop);
                this.dragStart_status = position;
            }
        }
        /// <summary>
        /// Converts the overlay's canvas position back to panel pixels by dividing by 3 and
        /// truncating; a left of 100 becomes 33. The template for mode 3 or 5 is sent only when
        /// that position changed.
        /// </summary>
        private void ImageStatus_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int newLeft = (int)(Canvas.GetLeft(this.ig_Status) / 3);
            int newTop = (int)((Canvas.GetTop(this.ig_Status) - Canvas.GetTop(this.ig_LCD)) / 3);
            
            if (this.cb_DisplayMode.SelectedIndex == 3)
            {
                if (m_tplImg.dataPos.X != newLeft || m_tplImg.dataPos.Y != newTop)
                {
                    m_tplImg.dataPos.X = newLeft;
                    m_tplImg.dataPos.Y = newTop;
                    Device.SetImageTpl(m_tplImg);
                    this.btn_Apply.Visibility = this.Visibility;
                }
            }
            
            if (this.cb_DisplayMode.SelectedIndex == 5)
            {
                if (m_tplGif.dataPos.X != newLeft || m_tplGif.dataPos.Y != newTop)
                {
                    m_tplGif.dataPos.X = newLeft;
                    m_tplGif.dataPos.Y = newTop;
                    Device.SetImageTpl(m_tplGif);
                    this.btn_Apply.Visibility = this.Visibility;
                }
            }
        }

        /// <summary>
        /// Index 0 is always the embedded font, loaded from resources; other entries are built from
        /// their installed family name. Both the editor and the preview take the new font.
        /// </summary>
        private void cb_font_DropDownClosed(object sender, EventArgs e)
        {
            if (this.cb_font.SelectedIndex != -1)
            {
                if (this.cb_font.SelectedIndex == 0)
                {
                    this.tb_Front.FontFamily = this.tb_ShowText.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/ucVga;component/Font/"), "./#SELTEVIA");
                }
                else
                {
                    string name = (this.cb_font.ItemsSource as List<FontNames>)[this.cb_font.SelectedIndex].FontName;
                    this.tb_Front.FontFamily = this.tb_ShowText.FontFamily = new System.Windows.Media.FontFamily(name);
                }
                // btn_Apply is declared later in the XAML than these controls, so it can still be
                // null if this fires while the page is being built.
                if (this.btn_Apply != null)
                {
                    this.btn_Apply.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Mirrors the editor into the preview, which is what SaveText renders and GetTextParam
        /// reads.
        /// </summary>
        private void tb_Front_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.tb_ShowText != null)
            {
                this.tb_ShowText.Text = this.tb_Front.Text;
            }
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Visible;
            }
        }
        private void cb_FontSize_DropDownClosed(object sender, EventArgs e)
        {
            if (this.cb_FontSize.SelectedIndex != -1)
            {
                TextBlock tb = this.cb_FontSize.SelectedItem as TextBlock;
                // The preview is drawn at three times the panel scale, so a size of 16 is shown at
                // 48.
                this.tb_ShowText.FontSize = Convert.ToDouble(tb.Text) * 3;
                if (this.btn_Apply != null)
                {
                    this.btn_Apply.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The preview text is copied again from the editor after the style change.
        /// </summary>
        private void chk_Blod_Checked(object sender, RoutedEventArgs e)
        {
            this.tb_ShowText.FontWeight = System.Windows.FontWeights.Bold;
            if (this.tb_ShowText != null)
            {
                this.tb_ShowText.Text = this.tb_Front.Text;
            }
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Renders the preview text box at its laid-out size and writes it as a BMP. ClipTextImage
        /// then reads a 960×510 region from it, which matches the preview's declared size.
        /// </summary>
        private void SaveText(string filename)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.tb_ShowText.ActualWidth, (int)this.tb_ShowText.ActualHeight, 0, 0, System.Windows.Media.PixelFormats.Default);
            rtb.Render(this.tb_ShowText);
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
        private void chk_Blod_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tb_ShowText.FontWeight = System.Windows.FontWeights.Normal;
            if (this.tb_ShowText != null)
            {
                this.tb_ShowText.Text = this.tb_Front.Text;
            }
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Visible;
            }
        }
        private void chk_Italic_Checked(object sender, RoutedEventArgs e)
        {
            this.tb_ShowText.FontStyle = System.Windows.FontStyles.Italic;
            if (this.tb_ShowText != null)
            {
                this.tb_ShowText.Text = this.tb_Front.Text;
            }
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Visible;
            }
        }
        private void chk_Italic_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tb_ShowText.FontStyle = System.Windows.FontStyles.Normal;
            if (this.tb_ShowText != null)
            {
                this.tb_ShowText.Text = this.tb_Front.Text;
            }
            if (this.btn_Apply != null)
            {
                this.btn_Apply.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Rebuilds and sends the sensor mask, then shows Apply.
        /// </summary>
        private void chk_Display_Click(object sender, RoutedEventArgs e)
        {
            SetDisplay();
            this.btn_Apply.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Sets bit i for each ticked checkbox in array order and sends the mask with the selected
        /// interval plus one. For example, GPU temperature (bit 0) and FPS (bit 6) give 65.
        /// </summary>
        private void SetDisplay()
        {
            CheckBox[] checks = { chk_GpuTemp, chk_GpuClock, chk_GpuUsage, chk_FanSpeed, chk_MemClock, chk_MemUsage, chk_Fps, chk_Tgp };
            uint uDisplay = 0;
            for (int i = 0; i < checks.Length; i++)
            {
                if(checks[i].IsChecked == true)
                {
                    uDisplay |= 1u << i;
                }
            }
            Device.SetDisplay(uDisplay, cb_InfoInterval.SelectedIndex + 1);
            DeviceControl.uDisplay = this.m_uDisplay = uDisplay;
        }

        /// <summary>
        /// Sends the new interval with the current mask; SelectionChanged alone only shows Apply.
        /// </summary>
        private void cb_InfoInterval_DropDownClosed(object sender, EventArgs e)
        {
            SetDisplay();
        }

        /// <summary>
        /// Caps the value at 99 and sends the loop again. Writing "99" back raises this handler
        /// once more, and the value then passes the check unchanged. Empty text is skipped, so
        /// typing can pass through an empty box.
        /// </summary>
        private void tb_CarouselInserval_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tb_CarouselInserval.Text != "")
            {
                if (Convert.ToInt32(tb_CarouselInserval.Text) > 99)
                {
                    tb_CarouselInserval.Text = "99";
                }
                SetCarouse();
                if (btn_Apply != null)
                {
                    btn_Apply.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Raises a leftover 0, or 00, to 1 when the box loses focus, so the interval is never
        /// below one second. An empty box is left as it is.
        /// </summary>
        private void tb_CarouselInserval_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tb_CarouselInserval.Text != "" && Convert.ToInt32(tb_CarouselInserval.Text) < 1)
            {
                tb_CarouselInserval.Text = "1";
            }
        }

        /// <summary>
        /// In mode 3 or 5 it only toggles that mode's template enable flag. In the other modes it
        /// saves the mask on untick and sends 0, and sends the saved mask again on tick. For
        /// example, mask 5 goes to 0 on untick and back to 5 on tick.
        /// </summary>
        private void chk_CarouselInfo_Click(object sender, RoutedEventArgs e)
        {
            int nMode = this.cb_DisplayMode.SelectedIndex;
            if (nMode == 3)
            {
                this.m_tplImg.bEnable = (this.chk_CarouselInfo.IsChecked == true);
                this.Device.SetImageTpl(this.m_tplImg);
            }
            else if (nMode == 5)
            {
                this.m_tplGif.bEnable = (this.chk_CarouselInfo.IsChecked == true);
                this.Device.SetImageTpl(this.m_tplGif);
            }
            else if (this.chk_CarouselInfo.IsChecked == false)
            {
                this.m_uLastDisplay = this.m_uDisplay;
                this.Device.SetDisplay(0, this.cb_InfoInterval.SelectedIndex + 1);
                DeviceControl.uDisplay = this.m_uDisplay = 0;
            }
            else
            {
                this.Device.SetDisplay(this.m_uLastDisplay, this.cb_InfoInterval.SelectedIndex + 1);
                DeviceControl.uDisplay = this.m_uDisplay = this.m_uLastDisplay;
            }
            this.btn_Apply.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rejects any typed input that contains a non-digit character.
        /// </summary>
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void cb_FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Marshals the update to the UI thread with a synchronous Invoke, so the worker and
        /// progress threads can call it; bShow decides whether the overlay stays visible.
        /// </summary>
        private void SetProgress(int nPercent, bool bShow)
        {
            this.Dispatcher.Invoke(new Action(() => {
                this.sli_progress.Value = nPercent;
                if (bShow)
                {
                    gb_progress.Visibility = Visibility.Visible;
                }
                else
                {
                    gb_progress.Visibility = Visibility.Hidden;
                }
            }));
        }
        /// <summary>
        /// Only shows Apply, and only while the page is visible; the new interval is sent when the
        /// drop-down closes.
        /// </summary>
        private void cb_InfoInterval_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsVisible == false)
                return;
            btn_Apply.Visibility = this.Visibility;
        }
        private void sli_progress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Returns -1 if listing or controlling services throws, and 0 if no service with that name
        /// exists (compared case-insensitively). Otherwise it stops the service if it is running,
        /// starts it, waits without a timeout until it reports Running, and returns 1.
        /// </summary>
        private int ServiceCheck()
        {
            string name = "SELTEVIA LCD Panel Service";
            bool exist = false;
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                for (int i = 0; i < services.Length; i++)
                {
                    if (services[i].ServiceName.ToLower() == name.ToLower())
                    {
                        exist = true;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            if (!exist)
                return 0;
            try
            {
                ServiceController service = new ServiceController(name);
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running);
            }
            catch (Exception)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Crop data for a pending upload; this page sets only sPath, through the static
        /// cLast_Clip.
        /// </summary>
        public struct ClipMedia
        {
            public Rect rcClip;
            public string sPath;
            public int nSoft;
        }
    }
}
