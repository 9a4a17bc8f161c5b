using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace QuavaLor
{
    // Cuts a picture (every frame of a GIF) for the LCD panel: writes the cut to DstPath and the
    // panel's pixels beside it (<name>.bin)
    public static class ImageMaker
    {
        public class ImageClipInfo
        {
            public string SrcPath;
            public string DstPath;      // .gif: every frame; else a .bmp of the first
            public string Compress;     // "RLE" or "NONE"
            public int fromX;
            public int fromY;
            public int fromWidth;
            public int fromHeight;
            public int newWidth;
            public int newHeight;
            public int softDepth;       // pixels of the edge that fade to black
        }

        public class GifInfo
        {
            public int nCount;
            public IList<int> lstDelay; // ms per frame, 0 for a still picture
        }

        const int PropertyTagFrameDelay = 0x5100;

        // null when the picture cannot be read or the files cannot be written
        public static GifInfo Mark(ImageClipInfo info)
        {
            try
            {
                List<byte[]> frames = new List<byte[]>();
                List<int> delays = new List<int>();
                using (Image src = Image.FromFile(info.SrcPath))
                {
                    FrameDimension dim = new FrameDimension(src.FrameDimensionsList[0]);
                    int count = src.GetFrameCount(dim);
                    for (int i = 0; i < count; i++)
                    {
                        src.SelectActiveFrame(dim, i);
                        using (Bitmap bmp = Cut(src, info))
                        {
                            frames.Add(GetPixels(bmp));
                            if (i == 0 && Path.GetExtension(info.DstPath).ToLower() != ".gif")
                                bmp.Save(info.DstPath, ImageFormat.Bmp);
                        }
                        delays.Add(GetDelay(src, i, count));
                    }
                }
                if (Path.GetExtension(info.DstPath).ToLower() == ".gif")
                    WriteGif(info.DstPath, frames, delays, info.newWidth, info.newHeight);
                WriteBin(Path.ChangeExtension(info.DstPath, ".bin"), frames, info.Compress == "RLE");
                return new GifInfo { nCount = frames.Count, lstDelay = delays };
            }
            catch (Exception)
            {
                return null;
            }
        }

        // the rectangle of the active frame scaled to the new size, its edge softened
        static Bitmap Cut(Image src, ImageClipInfo info)
        {
            Bitmap bmp = new Bitmap(info.newWidth, info.newHeight, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(src, new Rectangle(0, 0, info.newWidth, info.newHeight), info.fromX, info.fromY, info.fromWidth, info.fromHeight, GraphicsUnit.Pixel);
            }
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    int d = Math.Min(Math.Min(x, y), Math.Min(bmp.Width - 1 - x, bmp.Height - 1 - y));
                    if (d >= info.softDepth)
                        continue;
                    Color c = bmp.GetPixel(x, y);
                    int k = info.softDepth + 1;
                    bmp.SetPixel(x, y, Color.FromArgb(c.A, c.R * (d + 1) / k, c.G * (d + 1) / k, c.B * (d + 1) / k));
                }
            }
            return bmp;
        }

        // B, G, R, A of each pixel, row by row
        static byte[] GetPixels(Bitmap bmp)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] bgra = new byte[bmp.Width * bmp.Height * 4];
            for (int y = 0; y < bmp.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, bgra, y * bmp.Width * 4, bmp.Width * 4);
            bmp.UnlockBits(data);
            return bgra;
        }

        // ms; GDI+ keeps the delays (1/100 s) of all frames in one property, libgdiplus the active frame's
        static int GetDelay(Image img, int frame, int count)
        {
            if (Array.IndexOf(img.PropertyIdList, PropertyTagFrameDelay) < 0)
                return 0;
            byte[] v = img.GetPropertyItem(PropertyTagFrameDelay).Value;
            return BitConverter.ToInt32(v, v.Length >= 4 * count ? 4 * frame : 0) * 10;
        }

        static ushort Rgb565(byte[] bgra, int i)
        {
            return (ushort)(((bgra[i + 2] >> 3) << 11) | ((bgra[i + 1] >> 2) << 5) | (bgra[i] >> 3));
        }

        // the frames one after another, each pixel RGB565 (little-endian), row by row; with RLE each
        // run of up to 255 equal pixels of a frame is its length (one byte) and the pixel
        static void WriteBin(string path, List<byte[]> frames, bool rle)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                foreach (byte[] bgra in frames)
                {
                    for (int i = 0; i < bgra.Length;)
                    {
                        ushort p = Rgb565(bgra, i);
                        int n = 1;
                        while (rle && n < 255 && i + n * 4 < bgra.Length && Rgb565(bgra, i + n * 4) == p)
                            n++;
                        if (rle)
                            w.Write((byte)n);
                        w.Write(p);
                        i += n * 4;
                    }
                }
            }
        }

        // a looping GIF89a of the frames in 3-3-2 colours; every pixel is written as its own code
        // (9 bits) with a clear code before each 254, so no LZW table is needed
        static void WriteGif(string path, List<byte[]> frames, IList<int> delays, int width, int height)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("GIF89a"));
                w.Write((ushort)width);
                w.Write((ushort)height);
                w.Write(new byte[] { 0xF7, 0, 0 });
                for (int i = 0; i < 256; i++)
                    w.Write(new byte[] { (byte)((i >> 5) * 255 / 7), (byte)((i >> 2 & 7) * 255 / 7), (byte)((i & 3) * 255 / 3) });
                w.Write(new byte[] { 0x21, 0xFF, 11 });
                w.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                w.Write(new byte[] { 3, 1, 0, 0, 0 });
                for (int f = 0; f < frames.Count; f++)
                {
                    w.Write(new byte[] { 0x21, 0xF9, 4, 0 });
                    w.Write((ushort)(delays[f] / 10));
                    w.Write(new byte[] { 0, 0, 0x2C, 0, 0, 0, 0 });
                    w.Write((ushort)width);
                    w.Write((ushort)height);
                    w.Write(new byte[] { 0, 8 });
                    List<byte> data = new List<byte>();
                    int acc = 0, nbits = 0;
                    Action<int> emit = code =>
                    {
                        acc |= code << nbits;
                        for (nbits += 9; nbits >= 8; nbits -= 8, acc >>= 8)
                            data.Add((byte)acc);
                    };
                    byte[] bgra = frames[f];
                    for (int i = 0; i < bgra.Length; i += 4)
                    {
                        if (i / 4 % 254 == 0)
                            emit(256);
                        emit((bgra[i + 2] & 0xE0) | (bgra[i + 1] >> 3 & 0x1C) | (bgra[i] >> 6));
                    }
                    emit(257);
                    if (nbits > 0)
                        data.Add((byte)acc);
                    for (int i = 0; i < data.Count; i += 255)
                    {
                        int n = Math.Min(255, data.Count - i);
                        w.Write((byte)n);
                        w.Write(data.GetRange(i, n).ToArray());
                    }
                    w.Write((byte)0);
                }
                w.Write((byte)0x3B);
            }
        }
    }
}
