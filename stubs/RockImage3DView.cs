// A stand-in for the RockImage 3D view ActiveX control, and for the COM activation that AxHost does on Windows:
// Mono has neither ActiveX nor COM. The image work is done for real with System.Drawing; the renderer's parts
// (3D view, spin, mouse modes, toolbar) are recorded state only. BitmapHandle is a GCHandle to the current Bitmap
// here, not a GDI HBITMAP.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AxROCKIMAGELib;

namespace ROCKIMAGELib
{
    public class RockImage3DView : _DRockImage3DView
    {
        private readonly AxRockImage3DView view;
        private readonly Stack<Bitmap> undo = new Stack<Bitmap>();
        private readonly Stack<Bitmap> redo = new Stack<Bitmap>();
        private Bitmap image;
        private string imageFile = "";
        private double scale = 1;
        private bool is3DView;
        private double spinAngle;
        private string mouseMode;
        private bool toolbarShown;

        private RockImage3DView(AxRockImage3DView view)
        {
            this.view = view;
        }

        // The host's part: puts the control where AxHost.AttachInterfaces puts the OCX.
        public static RockImage3DView AttachTo(AxRockImage3DView view)
        {
            RockImage3DView control = new RockImage3DView(view);
            typeof(AxRockImage3DView).GetField("ocx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, control);
            return control;
        }

        public int BitmapHandle
        {
            get
            {
                return GCHandle.ToIntPtr(GCHandle.Alloc(image)).ToInt32();
            }
            set
            {
                Edit((Bitmap)GCHandle.FromIntPtr(new IntPtr(value)).Target);
            }
        }

        public short Tag { get; set; }

        public void Make3DView()
        {
            is3DView = true;
        }

        public void RestorePlanView()
        {
            is3DView = false;
        }

        public bool Is3DView()
        {
            return is3DView;
        }

        public void ViewSpinLeft()
        {
            if (is3DView)
                spinAngle -= 15;
        }

        public void ViewSpinRight()
        {
            if (is3DView)
                spinAngle += 15;
        }

        public void SetHandRotateMode()
        {
            mouseMode = "HandRotate";
        }

        public void SetZoomInMode()
        {
            mouseMode = "ZoomIn";
        }

        public void SetZoomOutMode()
        {
            mouseMode = "ZoomOut";
        }

        public void ShowToolbar()
        {
            toolbarShown = true;
        }

        public void LoadFromFile(string aFileName)
        {
            image = new Bitmap(new MemoryStream(File.ReadAllBytes(aFileName)));
            imageFile = aFileName;
            scale = 1;
            undo.Clear();
            redo.Clear();
        }

        public string GetImageFile()
        {
            return imageFile;
        }

        public double GetScale()
        {
            return scale;
        }

        public void ZoomBy(double scale)
        {
            this.scale *= scale;
        }

        public void ZoomActual()
        {
            scale = 1;
        }

        public void ZoomWidth()
        {
            scale = (double)view.ClientSize.Width / image.Width;
        }

        public void ZoomHeight()
        {
            scale = (double)view.ClientSize.Height / image.Height;
        }

        public void ZoomFit()
        {
            scale = Math.Min((double)view.ClientSize.Width / image.Width, (double)view.ClientSize.Height / image.Height);
        }

        public void ZoomBest()
        {
            ZoomFit();
            scale = Math.Min(scale, 1);
        }

        public void Undo()
        {
            if (undo.Count > 0)
            {
                redo.Push(image);
                image = undo.Pop();
            }
        }

        public void Redo()
        {
            if (redo.Count > 0)
            {
                undo.Push(image);
                image = redo.Pop();
            }
        }

        public void Rotate(double angle)
        {
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            Bitmap result = new Bitmap((int)Math.Round(image.Width * cos + image.Height * sin), (int)Math.Round(image.Width * sin + image.Height * cos));
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                graphics.TranslateTransform(result.Width / 2f, result.Height / 2f);
                graphics.RotateTransform((float)angle);
                graphics.TranslateTransform(-image.Width / 2f, -image.Height / 2f);
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            Edit(result);
        }

        public void Resize(double scale)
        {
            Edit(new Bitmap(image, (int)Math.Round(image.Width * scale), (int)Math.Round(image.Height * scale)));
        }

        public void Revert(short mode)
        {
            Render((x, y) => mode == 0 ? image.GetPixel(image.Width - 1 - x, y) : image.GetPixel(x, image.Height - 1 - y));
        }

        public void Negate(short mode)
        {
            MapChannels(mode, v => 255 - v);
        }

        public void AdjustBCG(short mode, short bright, short contrast, short gray)
        {
            MapChannels(mode, v =>
            {
                v = (v + bright - 128) * (100 + contrast) / 100 + 128;
                return 255 * Math.Pow(Math.Max(0, Math.Min(255, v)) / 255, 100.0 / gray);
            });
        }

        public void AdjustColorLevel(short mode, short inLow, short inHigh, double gram, short outLow, short outHigh)
        {
            MapChannels(mode, v => outLow + (outHigh - outLow) * Math.Pow(Math.Max(0, Math.Min(1, (v - inLow) / (inHigh - inLow))), 1 / gram));
        }

        public void AutoColorLevel()
        {
            Color[] pixels = Enumerable.Range(0, image.Width * image.Height).Select(i => image.GetPixel(i % image.Width, i / image.Width)).ToArray();
            int[] low = { pixels.Min(p => p.R), pixels.Min(p => p.G), pixels.Min(p => p.B) };
            int[] high = { pixels.Max(p => p.R), pixels.Max(p => p.G), pixels.Max(p => p.B) };
            Func<int, int, int> stretch = (channel, v) => high[channel] == low[channel] ? v : ToByte((v - low[channel]) * 255.0 / (high[channel] - low[channel]));
            Render((x, y) =>
            {
                Color c = image.GetPixel(x, y);
                return Color.FromArgb(c.A, stretch(0, c.R), stretch(1, c.G), stretch(2, c.B));
            });
        }

        public void AdjustLHS(short lum, short hue, short sat)
        {
            Render((x, y) =>
            {
                Color c = image.GetPixel(x, y);
                double h = ((c.GetHue() + hue) % 360 + 360) % 360;
                double s = Math.Min(1, c.GetSaturation() * (100 + sat) / 100.0);
                double l = Math.Max(0, Math.Min(1, c.GetBrightness() + lum / 100.0));
                double a = s * Math.Min(l, 1 - l);
                Func<int, int> channel = n =>
                {
                    double k = (n + h / 30) % 12;
                    return ToByte(255 * (l - a * Math.Max(-1, Math.Min(Math.Min(k - 3, 9 - k), 1))));
                };
                return Color.FromArgb(c.A, channel(0), channel(8), channel(4));
            });
        }

        public void Blur()
        {
            Convolve(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 });
        }

        public void FindEdges()
        {
            Convolve(new[] { -1, -1, -1, -1, 8, -1, -1, -1, -1 });
        }

        public void Sharp(bool isEnhanced)
        {
            Convolve(isEnhanced ? new[] { -1, -1, -1, -1, 9, -1, -1, -1, -1 } : new[] { 0, -1, 0, -1, 5, -1, 0, -1, 0 });
        }

        public void ConvertToRGB(short reserve)
        {
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            Edit(result);
        }

        public void ConvertTo256(short reserve)
        {
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = result.Palette;
            for (int i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb((i >> 5) * 255 / 7, (i >> 2 & 7) * 255 / 7, (i & 3) * 255 / 3);
            result.Palette = palette;
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            byte[] indexes = new byte[data.Stride * result.Height];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    Color c = image.GetPixel(x, y);
                    indexes[y * data.Stride + x] = (byte)(ToByte(c.R * 7 / 255.0) << 5 | ToByte(c.G * 7 / 255.0) << 2 | ToByte(c.B * 3 / 255.0));
                }
            }
            Marshal.Copy(indexes, 0, data.Scan0, indexes.Length);
            result.UnlockBits(data);
            Edit(result);
        }

        private void Convolve(int[] kernel)
        {
            int sum = kernel.Sum() == 0 ? 1 : kernel.Sum();
            Render((x, y) =>
            {
                double r = 0, g = 0, b = 0;
                for (int i = 0; i < 9; i++)
                {
                    Color c = image.GetPixel(Math.Max(0, Math.Min(image.Width - 1, x + i % 3 - 1)), Math.Max(0, Math.Min(image.Height - 1, y + i / 3 - 1)));
                    r += kernel[i] * c.R;
                    g += kernel[i] * c.G;
                    b += kernel[i] * c.B;
                }
                return Color.FromArgb(image.GetPixel(x, y).A, ToByte(r / sum), ToByte(g / sum), ToByte(b / sum));
            });
        }

        // mode: 0 red, green and blue; 1 red; 2 green; 3 blue.
        private void MapChannels(short mode, Func<double, double> map)
        {
            Render((x, y) =>
            {
                Color c = image.GetPixel(x, y);
                return Color.FromArgb(c.A, mode == 0 || mode == 1 ? ToByte(map(c.R)) : c.R, mode == 0 || mode == 2 ? ToByte(map(c.G)) : c.G, mode == 0 || mode == 3 ? ToByte(map(c.B)) : c.B);
            });
        }

        private void Render(Func<int, int, Color> pixel)
        {
            Bitmap result = new Bitmap(image.Width, image.Height);
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                    result.SetPixel(x, y, pixel(x, y));
            }
            Edit(result);
        }

        private void Edit(Bitmap result)
        {
            undo.Push(image);
            redo.Clear();
            image = result;
        }

        private static int ToByte(double v)
        {
            return (int)Math.Max(0, Math.Min(255, Math.Round(v)));
        }
    }
}
