using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ucVga.Views;

namespace ucVga.ImageDealer
{
    /// <summary>
    /// Shows a picture with a crop frame of the panel's shape (320×170) that the mouse moves (drag)
    /// and sizes (wheel). The frame, in the picture's pixels, is kept in LcdPage.cLast_Clip.rcClip,
    /// which CutImagePage's OK cuts. CutImage raises OnCutImaging with the cut picture as its
    /// OriginalSource.
    /// </summary>
    public class ImageDealer : UserControl
    {
        private const double Ratio = 320.0 / 170.0;

        public static readonly RoutedEvent OnCutImagingEvent = EventManager.RegisterRoutedEvent(
            "OnCutImaging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageDealer));

        public event RoutedEventHandler OnCutImaging
        {
            add { AddHandler(OnCutImagingEvent, value); }
            remove { RemoveHandler(OnCutImagingEvent, value); }
        }

        // the canvas is the picture's size in pixels, so frame positions are picture pixels
        private readonly Canvas canvas = new Canvas();
        private readonly Image image = new Image { Stretch = Stretch.Fill };
        private readonly Rectangle frame = new Rectangle
        {
            Stroke = Brushes.Red,
            Fill = new SolidColorBrush(Color.FromArgb(0x30, 0xFF, 0xFF, 0xFF)),
            Cursor = Cursors.SizeAll
        };
        private BitmapSource bitSource;
        private Point dragStart;

        public ImageDealer()
        {
            canvas.Children.Add(image);
            canvas.Children.Add(frame);
            Content = new Viewbox { Child = canvas, Stretch = Stretch.Uniform };
            frame.MouseLeftButtonDown += Frame_MouseLeftButtonDown;
            frame.MouseMove += Frame_MouseMove;
            frame.MouseLeftButtonUp += (s, e) => frame.ReleaseMouseCapture();
            MouseWheel += ImageDealer_MouseWheel;
        }

        /// <summary>
        /// The picture; setting it puts the largest frame that fits in its middle.
        /// </summary>
        public BitmapSource BitSource
        {
            get { return bitSource; }
            set
            {
                bitSource = value;
                image.Source = value;
                canvas.Width = image.Width = value.PixelWidth;
                canvas.Height = image.Height = value.PixelHeight;
                frame.StrokeThickness = Math.Max(1, value.PixelWidth / 200.0);
                double w = FitWidth();
                SetClip(new Rect((value.PixelWidth - w) / 2, (value.PixelHeight - w / Ratio) / 2, w, w / Ratio));
            }
        }

        /// <summary>
        /// Raises OnCutImaging with the framed part of the picture.
        /// </summary>
        public void CutImage()
        {
            Rect rc = LcdPage.cLast_Clip.rcClip;
            CroppedBitmap cut = new CroppedBitmap(bitSource, new Int32Rect((int)rc.X, (int)rc.Y, (int)rc.Width, (int)rc.Height));
            RaiseEvent(new RoutedEventArgs(OnCutImagingEvent, cut));
        }

        private double FitWidth()
        {
            return Math.Min(bitSource.PixelWidth, bitSource.PixelHeight * Ratio);
        }

        // places the frame, kept inside the picture, and keeps it as the clip
        private void SetClip(Rect rc)
        {
            rc.X = Math.Max(0, Math.Min(rc.X, bitSource.PixelWidth - rc.Width));
            rc.Y = Math.Max(0, Math.Min(rc.Y, bitSource.PixelHeight - rc.Height));
            Canvas.SetLeft(frame, rc.X);
            Canvas.SetTop(frame, rc.Y);
            frame.Width = rc.Width;
            frame.Height = rc.Height;
            LcdPage.cLast_Clip.rcClip = rc;
        }

        private void Frame_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(canvas);
            frame.CaptureMouse();
        }

        private void Frame_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !frame.IsMouseCaptured)
                return;
            Point p = e.GetPosition(canvas);
            Rect rc = LcdPage.cLast_Clip.rcClip;
            rc.Offset(p.X - dragStart.X, p.Y - dragStart.Y);
            SetClip(rc);
            dragStart = p;
        }

        // a notch grows or shrinks the frame by a tenth about its middle
        private void ImageDealer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (bitSource == null)
                return;
            Rect rc = LcdPage.cLast_Clip.rcClip;
            double w = Math.Min(Math.Max(rc.Width * (e.Delta > 0 ? 1.1 : 1 / 1.1), 32), FitWidth());
            SetClip(new Rect(rc.X + (rc.Width - w) / 2, rc.Y + (rc.Height - w / Ratio) / 2, w, w / Ratio));
        }
    }
}
