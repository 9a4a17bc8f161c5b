// Stand-in for the WpfAnimatedGif package's ImageBehavior (not served here; not vendor code):
// the attached AnimatedSource shows the image and, for a GIF of several frames read from its
// stream (as Common.GetImage gives it), plays them with a DispatcherTimer, each frame whole
// (as ImageMaker writes them) and shown for the delay its metadata gives.
using System;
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
            if (bi?.StreamSource == null) return;
            bi.StreamSource.Position = 0;
            BitmapDecoder dec = BitmapDecoder.Create(bi.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            if (!(dec is GifBitmapDecoder) || dec.Frames.Count < 2) return;

            int index = 0;
            img.Source = dec.Frames[0];
            var timer = new DispatcherTimer { Interval = Delay(dec.Frames[0]) };
            timer.Tick += (s, a) =>
            {
                index = (index + 1) % dec.Frames.Count;
                img.Source = dec.Frames[index];
                timer.Interval = Delay(dec.Frames[index]);
            };
            img.SetValue(TimerProperty, timer);
            timer.Start();
        }

        private static TimeSpan Delay(BitmapFrame f)
        {
            var m = f.Metadata as BitmapMetadata;
            int delay = m != null && m.ContainsQuery("/grctlext/Delay") ? Convert.ToInt32(m.GetQuery("/grctlext/Delay")) * 10 : 0;   // hundredths of a second
            return TimeSpan.FromMilliseconds(delay > 0 ? delay : 100);
        }
    }
}
