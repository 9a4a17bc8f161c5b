/*
 * Shows the picture from LcdPage.current_path in the cropping control, then on OK crops the region
 * stored in LcdPage.cLast_Clip, scales it to 320 by 170 and sends the resulting .bin file to the
 * current VgaPanel on a worker thread. During the send the monitoring service is stopped, a second
 * thread copies device.Progress into the progress bar, and the service is restarted whichever way
 * the send ends. Buttons and the cropper are disabled during the transfer, and DialogResult
 * becomes true only when the send succeeds.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using QuavaLor;
using ucVga.ImageDealer;
namespace ucVga.Views
{
    /// <summary>
    /// CutImagePage.xaml 的交互逻辑
    /// </summary>
    public partial class CutImagePage : Window
    {
        public CutImagePage()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Runs on Loaded, after InitializeComponent has created the named controls. The path
            // must be absolute or the Uri constructor throws.
            ImageDealer.BitSource = new BitmapImage(new Uri(LcdPage.current_path, UriKind.Absolute));
        }

        /// <summary>
        /// Valid modes are 3 to 5, because GetSavePath indexes its arrays with nMode - 3.
        /// </summary>
        public int m_nMode = 3;

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ImageDealer.CutImage();
        }

        private void ImageDealer_OnOnCutImaging(object sender, RoutedEventArgs e)
        {
            LcdPage.cutBitmap = (BitmapSource)e.OriginalSource;
        }

        /// <summary>
        /// Example: nMode 5 with bBin true gives Assets\animation.bin, and nMode 3 with bBin false
        /// gives Assets\static.bmp. Any other mode throws IndexOutOfRangeException.
        /// </summary>
        public static string GetSavePath(int nMode, bool bBin = false)
        {
            string[] names = new[] { "static", "text", "animation" };
            string[] suffixs = new[] { ".bmp", ".bmp", ".gif" };
            string dir = System.IO.Path.Combine(DeviceControl.AssemblyDirectory, "Assets\\");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return System.IO.Path.Combine(dir, names[nMode - 3] + (bBin ? ".bin" : suffixs[nMode - 3]));
        }

        private ImageMaker.GifInfo ClipImage()
        {
            ImageMaker.ImageClipInfo arg = new ImageMaker.ImageClipInfo();
            arg.SrcPath = LcdPage.cLast_Clip.sPath;
            // The int casts truncate, so a Left of 10.7 becomes 10.
            arg.fromX = (int)LcdPage.cLast_Clip.rcClip.Left;
            arg.fromY = (int)LcdPage.cLast_Clip.rcClip.Top;
            arg.fromWidth = (int)LcdPage.cLast_Clip.rcClip.Width;
            arg.fromHeight = (int)LcdPage.cLast_Clip.rcClip.Height;
            arg.newWidth = 320;
            arg.newHeight = 170;
            try
            {
                // If the text is not a number, softDepth keeps its default value.
                arg.softDepth = Convert.ToInt32(tbSoftEdge.Text);
            }
            catch (Exception)
            {

            }

            // The sender later reads GetSavePath(m_nMode, true), so the mode must stay the same
            // between clipping and sending.
            arg.DstPath = GetSavePath(m_nMode, false);
            arg.Compress = m_nMode != 3 ? "RLE" : "NONE";
            return ImageMaker.Mark(arg);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // This conversion is not guarded, so non-numeric text throws here before any clipping
            // starts.
            LcdPage.cLast_Clip.nSoft = Convert.ToInt32(tbSoftEdge.Text);
            // Clipping runs on the UI thread. Its result supplies the frame count and delay for
            // animations.
            var info = ClipImage();
            VgaPanel device = new VgaPanel(Vga_Controler.CurrentId, DeviceControl.LedId(Vga_Controler.CurrentId));
            new Thread(() =>
            {
                VgaPanel.IMG_DATA img = new VgaPanel.IMG_DATA();
                byte[] buff = null;
                // A missing or locked bin file leaves buff null, so nothing is sent.
                try
                {
                    using (StreamReader sr = new StreamReader(GetSavePath(m_nMode, true)))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[512];
                            int bytesRead;
                            // Reads the raw bytes from the underlying stream in 512-byte chunks.
                            while ((bytesRead = sr.BaseStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ms.Write(buffer, 0, bytesRead);
                            }

                            buff = ms.ToArray();
                        }
                    }
                }
                catch (Exception)
                {
                }

                if (buff == null)
                    return;

                SetProgress(0, true);
                Dispatcher.Invoke(() =>
                {
                    ImageDealer.IsEnabled = btn_Cancel.IsEnabled = btn_OK.IsEnabled = false;
                });
                img.pData = buff;
                img.uSize = (ulong)buff.Length;
                // nType 1 pairs with the uncompressed mode 3, and nType 0 pairs with the RLE
                // modes.
                img.nType = m_nMode == 3 ? 1 : 0;

                if (info != null)
                {
                    img.nCount = info.nCount;
                    // Only the first delay is sent, so lstDelay must hold at least one entry
                    // whenever info is non-null.
                    img.nDelay = info.lstDelay[0];
                }

                bool bFinish = false;
                // The service is stopped before the transfer and restarted on both branches below.
                QuavaLor.GvDisplay.execnowait(System.IO.Path.Combine(DeviceControl.AssemblyDirectory, @"Service//MonitorService.exe"), "stop");
                // 启线程查询发送进度
                new Thread(() =>
                {
                    // The thread waits one second so the transfer has begun. It then polls until
                    // Progress reaches 100 and shows 100 at the end; as a background thread it
                    // does not keep the program running should the transfer never end.
                    Thread.Sleep(1000);
                    while (device.Progress < 100)
                    {
                        SetProgress(device.Progress, true);
                        //读取进度
                    }
                    SetProgress(100, true);
                }) { IsBackground = true }.Start();
                // SendImage blocks this worker thread until the transfer finishes; a send that
                // throws counts as failed, so the service is restarted as well.
                bool bSent = false;
                try
                {
                    bSent = device.SendImage(img, ref bFinish);
                }
                catch (Exception)
                {
                }
                if (bSent)
                {
                    QuavaLor.GvDisplay.execnowait(System.IO.Path.Combine(DeviceControl.AssemblyDirectory, @"Service//MonitorService.exe"), "run");
                    Dispatcher.Invoke(() =>
                    {
                        // Setting DialogResult closes the dialog, and it must be set on the UI
                        // thread.
                        DialogResult = true;
                    });

                }
                else
                {
                    QuavaLor.GvDisplay.execnowait(System.IO.Path.Combine(DeviceControl.AssemblyDirectory, @"Service//MonitorService.exe"), "run");
                }
                Dispatcher.Invoke(() => 
                { 
                    ImageDealer.IsEnabled = this.btn_Cancel.IsEnabled = btn_OK.IsEnabled = true;
                });
            }).Start();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ImageDealer_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Dpi_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Uses Dispatcher.Invoke so worker threads can call it. bShow false hides the progress
        /// overlay.
        /// </summary>
        private void SetProgress(int nPercent, bool bShow)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.sli_progress.Value = nPercent;
                if (bShow)
                {
                    gb_progress.Visibility = Visibility.Visible;
                }
                else
                {
                    gb_progress.Visibility = Visibility.Collapsed;
                }
            });
        }
    }
}
