/*
 * Command-line example that loads the image named first into a 400x300 view, fits it, turns it a
 * quarter, auto-levels and sharpens it, prints its file, scale and size, and saves it as PNG under
 * the second name. AttachTo must come before any call on the view, and loading must come before
 * zooming.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using AxROCKIMAGELib;
using ROCKIMAGELib;

namespace RockImageExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RockImageExample.exe <input image> <output png>");
                return 1;
            }
            AxRockImage3DView view = new AxRockImage3DView();
            view.Size = new Size(400, 300);
            RockImage3DView.AttachTo(view);
            view.LoadFromFile(args[0]);
            view.ZoomFit();
            view.Rotate(90);
            view.AutoColorLevel();
            view.Sharp(false);
            // The handle is a GCHandle to the shown Bitmap, so Target gives the image itself.
            Bitmap image = (Bitmap)GCHandle.FromIntPtr(new IntPtr(view.BitmapHandle)).Target;
            Console.WriteLine("file: " + view.GetImageFile());
            Console.WriteLine("scale: " + view.GetScale());
            Console.WriteLine("size: " + image.Width + "x" + image.Height);
            image.Save(args[1], ImageFormat.Png);
            return 0;
        }
    }
}
