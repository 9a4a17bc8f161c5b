// Stand-in for the WpfAnimatedGif package's ImageBehavior (not served here; not vendor code):
// the attached AnimatedSource shows the image and, for a GIF of several frames, plays them with
// a DispatcherTimer, each frame placed at its offset and shown for the delay its metadata gives.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty = DependencyProperty.RegisterAttached(
            "AnimatedSource", typeof(ImageSource), typeof(ImageBehavior), new PropertyMetadata(null, AnimatedSourceChanged));

        private static readonly DependencyProperty TimerProperty = DependencyProperty.RegisterAttached(
            "Timer", typeof(DispatcherTimer), typeof(ImageBehavior), new PropertyMetadata(null));

        public static ImageSource GetAnimatedSource(Image obj)
        {
            return (ImageSource)obj.GetValue(AnimatedSourceProperty);
        }

        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.SetValue(AnimatedSourceProperty, value);
        }

        private static void AnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var img = (Image)d;
            (img.GetValue(TimerProperty) as DispatcherTimer)?.Stop();
            img.ClearValue(TimerProperty);
            img.Source = e.NewValue as ImageSource;

            var bi = e.NewValue as BitmapImage;
            BitmapDecoder dec = null;
            if (bi?.UriSource != null)
            {
                Uri uri = bi.UriSource.IsAbsoluteUri || bi.BaseUri == null ? bi.UriSource : new Uri(bi.BaseUri, bi.UriSource);
                dec = BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            else if (bi?.StreamSource != null && bi.StreamSource.CanSeek)
            {
                bi.StreamSource.Position = 0;
                dec = BitmapDecoder.Create(bi.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            if (!(dec is GifBitmapDecoder) || dec.Frames.Count < 2) return;

            var frames = new List<BitmapSource>();
            var delays = new List<TimeSpan>();
            int width = Meta(dec.Metadata, "/logscrdesc/Width"), height = Meta(dec.Metadata, "/logscrdesc/Height");
            if (width == 0 || height == 0) { width = dec.Frames[0].PixelWidth; height = dec.Frames[0].PixelHeight; }
            var full = new Rect(0, 0, width, height);
            BitmapSource background = null;
            foreach (BitmapFrame f in dec.Frames)
            {
                var m = f.Metadata as BitmapMetadata;
                var rc = new Rect(Meta(m, "/imgdesc/Left"), Meta(m, "/imgdesc/Top"), f.PixelWidth, f.PixelHeight);
                BitmapSource frame = Render(background, null, f, rc, width, height);
                frames.Add(frame);
                int delay = Meta(m, "/grctlext/Delay") * 10;   // hundredths of a second
                delays.Add(TimeSpan.FromMilliseconds(delay > 0 ? delay : 100));
                int disposal = Meta(m, "/grctlext/Disposal");
                if (disposal == 2)       // restore to background: the frame's rectangle is cleared
                    background = Render(frame, new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(full), new RectangleGeometry(rc)), null, rc, width, height);
                else if (disposal != 3)  // 3 keeps the previous background
                    background = frame;
            }

            int index = 0;
            img.Source = frames[0];
            var timer = new DispatcherTimer { Interval = delays[0] };
            timer.Tick += (s, a) =>
            {
                index = (index + 1) % frames.Count;
                img.Source = frames[index];
                timer.Interval = delays[index];
            };
            img.SetValue(TimerProperty, timer);
            timer.Start();
        }

        // Draws the background (clipped when a clip is given) and then the frame at its rectangle.
        private static BitmapSource Render(BitmapSource background, Geometry clip, BitmapSource frame, Rect rc, int width, int height)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                if (background != null)
                {
                    if (clip != null) dc.PushClip(clip);
                    dc.DrawImage(background, new Rect(0, 0, width, height));
                    if (clip != null) dc.Pop();
                }
                if (frame != null) dc.DrawImage(frame, rc);
            }
            var bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(visual);
            bmp.Freeze();
            return bmp;
        }

        private static int Meta(BitmapMetadata m, string query)
        {
            return m != null && m.ContainsQuery(query) ? Convert.ToInt32(m.GetQuery(query)) : 0;
        }
    }
}
