/*
 * Runs ImageMaker.Mark on pictures drawn or decoded into a temporary folder and checks both
 * outputs: the scaled cut at DstPath, and the panel's pixel file beside it with the same name and
 * a .bin extension. Picture draws a PNG source in one or two colours. Words turns a .bin back into
 * 16-bit words. Each test fills an ImageClipInfo with the cut rectangle, output size, compression
 * and an optional faded edge. The constructor creates the folder and Dispose deletes it, so every
 * test starts with an empty folder, which the missing-picture test relies on.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace QuavaLor.Tests
{
    // ImageMaker.Mark as CutImagePage and LcdPage call it: the cut written to DstPath and the panel's
    // pixels (RGB565, little-endian) beside it in <name>.bin (System.Drawing, libgdiplus under Mono)
    public class ImageMakerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        // a 16x8 GIF89a of two frames: all red for 10/100 s, then all blue for 20/100 s
        const string TwoFrameGif = "R0lGODlhEAAIAIAAAP8AAAAA/yH5BAAKAAAALAAAAAAQAAgAAAJJBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBAgQIECAAAECBQAh+QQAFAAAACwAAAAAEAAIAAACSUyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJkyYMGHChAkTJgUAOw==";
        /// <summary>
        /// Pure blue in RGB565, where red takes the top five bits, green the middle six and blue
        /// the low five. Stored little-endian, it is the bytes 0x1F, 0x00, as the GIF test's second
        /// run shows.
        /// </summary>
        const ushort Blue = 0x001F;

        public ImageMakerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string Path_(string name) => Path.Combine(dir, name);

        // a picture whose left half is red and right half blue (or all of one colour)
        string Picture(int width, int height, Color left, Color right)
        {
            string path = Path_("src.png");
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(left);
                // Clear paints the whole picture with left, then the right part from width / 2 is
                // overdrawn. Using width - width / 2 covers an odd width's last column: width 5
                // fills x 2 to 4. With left equal to right the picture is one colour.
                using (var b = new SolidBrush(right))
                    g.FillRectangle(b, width / 2, 0, width - width / 2, height);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Pairs of bytes become one word each, and an odd last byte is dropped by the halving.
        /// BitConverter reads in the machine's byte order, which matches the little-endian file on
        /// little-endian hosts.
        /// </summary>
        static ushort[] Words(byte[] bin) => Enumerable.Range(0, bin.Length / 2).Select(i => BitConverter.ToUInt16(bin, i * 2)).ToArray();

        [Fact]
        public void MarkCutsTheRectangleOfAPictureAndScalesIt()
        {
            // as CutImagePage for the image mode: Assets\static.bmp, uncompressed
            var info = new ImageMaker.ImageClipInfo
            {
                SrcPath = Picture(64, 32, Color.Red, Color.Blue), DstPath = Path_("static.bmp"), Compress = "NONE",
                fromX = 40, fromY = 4, fromWidth = 16, fromHeight = 8, newWidth = 32, newHeight = 16
            };

            // The rectangle x 40 to 55, y 4 to 11 lies wholly in the blue half, which starts at x
            // 32 of the 64-wide source. So all 32x16 scaled pixels must be blue, and a still
            // picture reports one frame with delay 0.
            var result = ImageMaker.Mark(info);

            Assert.Equal(1, result.nCount);
            Assert.Equal(new[] { 0 }, result.lstDelay);
            using (var dst = new Bitmap(info.DstPath))
                Assert.Equal(new Size(32, 16), dst.Size);
            Assert.Equal(Enumerable.Repeat(Blue, 32 * 16), Words(File.ReadAllBytes(Path_("static.bin"))));
        }

        [Fact]
        public void MarkCutsEveryFrameOfAGifAndKeepsTheDelays()
        {
            // as CutImagePage for the animation mode: Assets\animation.gif, run-length encoded
            File.WriteAllBytes(Path_("src.gif"), Convert.FromBase64String(TwoFrameGif));
            var info = new ImageMaker.ImageClipInfo
            {
                SrcPath = Path_("src.gif"), DstPath = Path_("animation.gif"), Compress = "RLE",
                fromX = 4, fromY = 2, fromWidth = 8, fromHeight = 4, newWidth = 16, newHeight = 8
            };

            var result = ImageMaker.Mark(info);

            // GIF delays are in hundredths of a second, so 10 and 20 come back as 100 and 200
            // milliseconds. In the runs, 0x00, 0xF8 is 0xF800, which is red in RGB565.
            Assert.Equal(2, result.nCount);
            Assert.Equal(new[] { 100, 200 }, result.lstDelay);
            // each frame is one run of 128 pixels: its length, then the pixel
            Assert.Equal(new byte[] { 128, 0x00, 0xF8, 128, 0x1F, 0x00 }, File.ReadAllBytes(Path_("animation.bin")));
            using (var gif = Image.FromFile(info.DstPath))
            {
                var dim = new FrameDimension(gif.FrameDimensionsList[0]);
                Assert.Equal((2, new Size(16, 8)), (gif.GetFrameCount(dim), gif.Size));
                gif.SelectActiveFrame(dim, 1);
                using (var frame = new Bitmap(gif))
                    Assert.Equal(Color.Blue.ToArgb(), frame.GetPixel(8, 4).ToArgb());
            }
        }

        /// <summary>
        /// NONE stores 320 x 170 pixels at two bytes each, 108800 bytes. For RLE, 213 runs of 255
        /// pixels cover 54315 of the pixels and a run of 85 covers the rest, at three bytes per
        /// run.
        /// </summary>
        [Theory]
        [InlineData("NONE", 320 * 170 * 2)]
        [InlineData("RLE", 214 * 3)]    // 54400 pixels = 213 runs of 255 and one of 85
        public void BinHoldsEveryPixelOrRunsOfAtMost255(string compress, int size)
        {
            var info = new ImageMaker.ImageClipInfo
            {
                SrcPath = Picture(640, 340, Color.Red, Color.Red), DstPath = Path_("text.bmp"), Compress = compress,
                fromWidth = 640, fromHeight = 340, newWidth = 320, newHeight = 170
            };

            ImageMaker.Mark(info);

            byte[] bin = File.ReadAllBytes(Path_("text.bin"));
            Assert.Equal(size, bin.Length);
            if (compress == "RLE")
                Assert.Equal(new byte[] { 255, 0x00, 0xF8, 85, 0x00, 0xF8 }, bin.Take(3).Concat(bin.Skip(bin.Length - 3)));
        }

        [Fact]
        public void SoftDepthFadesTheEdgeToBlack()
        {
            var info = new ImageMaker.ImageClipInfo
            {
                SrcPath = Picture(40, 40, Color.White, Color.White), DstPath = Path_("static.bmp"), Compress = "NONE",
                fromX = 10, fromY = 10, fromWidth = 20, fromHeight = 20, newWidth = 20, newHeight = 20, softDepth = 2
            };

            ImageMaker.Mark(info);

            // row 10: 1/3 and 2/3 of white at the edges, white from 2 pixels in
            ushort[] row = Words(File.ReadAllBytes(Path_("static.bin"))).Skip(10 * 20).Take(20).ToArray();
            // Grey levels 85 and 170 are packed as RGB565: red and blue keep their top five bits
            // (>> 3) and green its top six (>> 2). For example, 85 gives 10 << 11 | 21 << 5 | 10 =
            // 0x52AA.
            ushort third = (85 >> 3) << 11 | (85 >> 2) << 5 | 85 >> 3, twoThirds = (170 >> 3) << 11 | (170 >> 2) << 5 | 170 >> 3;
            Assert.Equal(new ushort[] { third, twoThirds, 0xFFFF, 0xFFFF }, new[] { row[0], row[1], row[2], row[10] });
            Assert.Equal(new ushort[] { twoThirds, third }, row.Skip(18));
        }

        [Fact]
        public void MarkOfAMissingPictureIsNullAndWritesNothing()
        {
            var info = new ImageMaker.ImageClipInfo
            {
                SrcPath = Path_("none.png"), DstPath = Path_("static.bmp"), Compress = "NONE",
                fromWidth = 10, fromHeight = 10, newWidth = 10, newHeight = 10
            };

            // A missing source gives null rather than an exception. The empty folder shows that
            // neither the cut nor the .bin was created.
            Assert.Null(ImageMaker.Mark(info));
            Assert.Empty(Directory.GetFiles(dir));
        }
    }
}
