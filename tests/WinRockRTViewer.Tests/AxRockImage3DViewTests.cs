using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxROCKIMAGELib;
using ROCKIMAGELib;
using Xunit;

namespace WinRockRTViewer.Tests
{
    public class AxRockImage3DViewTests
    {
        // A 400x300 view with the stand-in attached, showing the drawn image, loaded from a file that is deleted after.
        private static AxRockImage3DView Load(Bitmap drawn)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            drawn.Save(path, ImageFormat.Png);
            AxRockImage3DView view = new AxRockImage3DView();
            view.Size = new Size(400, 300);
            RockImage3DView.AttachTo(view);
            view.LoadFromFile(path);
            Assert.Equal(path, view.GetImageFile());
            // The file is gone while the view still shows it, so later reads depend on the view
            // having read it whole at load time.
            File.Delete(path);
            return view;
        }

        private static Bitmap Shown(AxRockImage3DView view)
        {
            // Each read of BitmapHandle allocates a new GCHandle, and its Target is the Bitmap
            // being shown.
            return (Bitmap)GCHandle.FromIntPtr(new IntPtr(view.BitmapHandle)).Target;
        }

        private static void AssertPixel(AxRockImage3DView view, int x, int y, int r, int g, int b)
        {
            Assert.Equal(Color.FromArgb(255, r, g, b), Shown(view).GetPixel(x, y));
        }

        private static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }

        [Fact]
        public void CallsBeforeAttachThrowInvalidActiveXState()
        {
            AxRockImage3DView view = new AxRockImage3DView();
            // Nothing is attached to this wrapper, so both a method and a property getter are
            // expected to throw.
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => view.LoadFromFile("core.png"));
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => view.BitmapHandle);
        }

        [Fact]
        public void MulticasterRaisesClickAndDblClickOnce()
        {
            AxRockImage3DView view = new AxRockImage3DView();
            string raised = "";
            // The string records order and count, and a sender other than the view adds "?", which
            // breaks the match.
            view.ClickEvent += (sender, e) => raised += sender == view ? "Click " : "?";
            view.DblClick += (sender, e) => raised += sender == view ? "DblClick " : "?";
            AxRockImage3DViewEventMulticaster multicaster = new AxRockImage3DViewEventMulticaster(view);
            multicaster.Click();
            multicaster.DblClick();
            Assert.Equal("Click DblClick ", raised);
        }

        [Fact]
        public void LoadsTheFileAndZoomsAgainstTheControlSize()
        {
            AxRockImage3DView view = Load(Filled(100, 50, Color.FromArgb(10, 100, 200)));
            Assert.Equal(new Size(100, 50), Shown(view).Size);
            AssertPixel(view, 99, 49, 10, 100, 200);
            Assert.Equal(1, view.GetScale());
            // With a 400x300 client area and a 100x50 image, width gives 400 / 100 = 4 and height
            // gives 300 / 50 = 6.
            view.ZoomWidth();
            Assert.Equal(4, view.GetScale());
            view.ZoomHeight();
            Assert.Equal(6, view.GetScale());
            view.ZoomFit();
            // ZoomFit takes the smaller scale, 4, and halving it gives 2; ZoomBest then caps the
            // fit of 4 at 1.
            view.ZoomBy(0.5);
            Assert.Equal(2, view.GetScale());
            view.ZoomBest();
            Assert.Equal(1, view.GetScale());
            view.ZoomBy(3);
            view.ZoomActual();
            Assert.Equal(1, view.GetScale());
        }

        [Fact]
        public void SwitchesBetween3DAndPlanView()
        {
            AxRockImage3DView view = Load(Filled(4, 4, Color.White));
            view.Make3DView();
            Assert.True(view.Is3DView());
            view.RestorePlanView();
            Assert.False(view.Is3DView());
        }

        [Fact]
        public void GeometryEditsAreUndoneAndRedone()
        {
            Bitmap drawn = Filled(40, 20, Color.White);
            drawn.SetPixel(0, 0, Color.Red);
            AxRockImage3DView view = Load(drawn);
            // A quarter turn swaps the sides to 20x40 and carries the red top-left pixel to the
            // top-right corner, (19, 0).
            view.Rotate(90);
            Assert.Equal(new Size(20, 40), Shown(view).Size);
            AssertPixel(view, 19, 0, 255, 0, 0);
            view.Undo();
            AssertPixel(view, 0, 0, 255, 0, 0);
            view.Redo();
            // The redo stack holds a single image, so the second Redo does nothing.
            view.Redo();
            Assert.Equal(new Size(20, 40), Shown(view).Size);
            view.Undo();
            // This Undo returns to the unrotated 40x20 image; mode 0 mirrors left to right,
            // putting red at (39, 0), then mode 1 flips top to bottom, putting it at (39, 19).
            view.Revert(0);
            AssertPixel(view, 39, 0, 255, 0, 0);
            view.Revert(1);
            AssertPixel(view, 39, 19, 255, 0, 0);
            view.Resize(0.5);
            Assert.Equal(new Size(20, 10), Shown(view).Size);
        }

        [Fact]
        public void FiltersKeepFlatAreasAndFindEdges()
        {
            Bitmap drawn = Filled(6, 6, Color.Black);
            using (Graphics graphics = Graphics.FromImage(drawn))
            {
                graphics.FillRectangle(Brushes.White, 3, 0, 3, 6);
            }
            AxRockImage3DView view = Load(drawn);
            // The edge kernel sums to zero, so it is used undivided. At (2, 3), three white
            // neighbours give -765, clamped to 0. At (3, 3), 8 × 255 minus five white neighbours
            // gives 765, clamped to 255. At (5, 3), the repeated border pixels are all white, so
            // the sum is 0.
            view.FindEdges();
            AssertPixel(view, 2, 3, 0, 0, 0);
            AssertPixel(view, 3, 3, 255, 255, 255);
            AssertPixel(view, 5, 3, 0, 0, 0);
            view.Undo();
            // Blur averages nine pixels, and three are white at (2, 3): 765 / 9 = 85.
            view.Blur();
            AssertPixel(view, 2, 3, 85, 85, 85);
            AssertPixel(view, 5, 3, 255, 255, 255);
            view.Undo();
            // At (4, 3), 5 × 255 − 4 × 255 = 255; at (2, 3), the white pixel to the right gives
            // −255, clamped to 0.
            view.Sharp(false);
            AssertPixel(view, 2, 3, 0, 0, 0);
            AssertPixel(view, 4, 3, 255, 255, 255);
        }

        [Fact]
        public void ColourAdjustmentsChangeTheChosenChannels()
        {
            Bitmap drawn = Filled(2, 1, Color.FromArgb(10, 100, 200));
            drawn.SetPixel(1, 0, Color.FromArgb(60, 150, 250));
            AxRockImage3DView view = Load(drawn);
            // Mode 1 changes only red: 255 − 10 = 245.
            view.Negate(1);
            AssertPixel(view, 0, 0, 245, 100, 200);
            view.Undo();
            // For blue, (200 + 10 − 128) × 200 / 100 + 128 = 292, clamped to 255; a gray of 100
            // leaves the curve straight.
            view.AdjustBCG(3, 10, 100, 100);
            AssertPixel(view, 0, 0, 10, 100, 255);
            view.Undo();
            // Green 100 passes unchanged through zero brightness and contrast, then a gray of 50
            // gives 255 × (100 / 255)² ≈ 39.2, which rounds to 39.
            view.AdjustBCG(2, 0, 0, 50);
            AssertPixel(view, 0, 0, 10, 39, 200);
            view.Undo();
            // Red 10 lies below 50 and gives 0; green 100 lies halfway, so 0.5² × 200 = 50; blue
            // 200 lies above 150 and gives 200.
            view.AdjustColorLevel(0, 50, 150, 0.5, 0, 200);
            AssertPixel(view, 0, 0, 0, 50, 200);
            view.Undo();
            // Each channel is stretched between the two pixels' values, so the darker pixel
            // becomes black and the brighter one white.
            view.AutoColorLevel();
            AssertPixel(view, 0, 0, 0, 0, 0);
            AssertPixel(view, 1, 0, 255, 255, 255);
            view.Undo();
            // A 120° hue turn at the same saturation and lightness moves each value one channel
            // on: (10, 100, 200) becomes (200, 10, 100).
            view.AdjustLHS(0, 120, 0);
            AssertPixel(view, 0, 0, 200, 10, 100);
        }

        [Fact]
        public void ConversionsSetThePixelFormat()
        {
            Bitmap drawn = Filled(4, 4, Color.Red);
            drawn.SetPixel(1, 1, Color.Blue);
            AxRockImage3DView view = Load(drawn);
            view.ConvertToRGB(0);
            Assert.Equal(PixelFormat.Format24bppRgb, Shown(view).PixelFormat);
            AssertPixel(view, 1, 1, 0, 0, 255);
            // Pure red and pure blue are exact palette entries, so they come through the
            // conversion unchanged.
            view.ConvertTo256(0);
            Assert.Equal(PixelFormat.Format8bppIndexed, Shown(view).PixelFormat);
            AssertPixel(view, 0, 0, 255, 0, 0);
            AssertPixel(view, 1, 1, 0, 0, 255);
        }

        [Fact]
        public void ImageSetThroughBitmapHandleComesBackEdited()
        {
            AxRockImage3DView view = Load(Filled(1, 1, Color.White));
            // The 2x2 image arrives through a GCHandle the test allocates itself, and setting it
            // counts as an edit.
            view.BitmapHandle = GCHandle.ToIntPtr(GCHandle.Alloc(Filled(2, 2, Color.FromArgb(10, 100, 200)))).ToInt32();
            view.Negate(0);
            AssertPixel(view, 1, 1, 245, 155, 55);
            view.Undo();
            // The first Undo returns to the image set by handle, and the second returns to the
            // loaded 1x1 image.
            view.Undo();
            Assert.Equal(new Size(1, 1), Shown(view).Size);
        }
    }
}
