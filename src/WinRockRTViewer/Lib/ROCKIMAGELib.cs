/*
 * Declares the image view's calls for loading, zooming, turning, filtering and colour-adjusting an
 * image, undoing edits and switching between plan and 3D views. It also declares the view's two
 * events, click and double-click, and RockImage3DView implements the first interface.
 */
namespace ROCKIMAGELib
{
    public interface _DRockImage3DView
    {
        /// <summary>
        /// The handle is an int, so whatever it carries must fit in 32 bits; RockImage3DView hands
        /// out a GCHandle to its Bitmap on get and takes one back on set.
        /// </summary>
        int BitmapHandle { get; set; }
        short Tag { get; set; }
        void Make3DView();
        void RestorePlanView();
        double GetScale();
        string GetImageFile();
        void ZoomFit();
        void ZoomBest();
        void ZoomWidth();
        void ZoomHeight();
        void ViewSpinLeft();
        void ViewSpinRight();
        void ZoomActual();
        void ShowToolbar();
        void SetHandRotateMode();
        void SetZoomInMode();
        void SetZoomOutMode();
        void ZoomBy(double scale);
        void Rotate(double angle);
        void Blur();
        void FindEdges();
        void Redo();
        void Undo();
        void AutoColorLevel();
        void AdjustLHS(short lum, short hue, short sat);
        void AdjustBCG(short mode, short bright, short contrast, short gray);
        void AdjustColorLevel(short mode, short inLow, short inHigh, double gram, short outLow, short outHigh);
        void Resize(double scale);
        void Revert(short mode);
        void Negate(short mode);
        void ConvertToRGB(short reserve);
        void ConvertTo256(short reserve);
        void LoadFromFile(string aFileName);
        void Sharp(bool isEnhanced);
        bool Is3DView();
    }

    public interface _DRockImage3DViewEvents
    {
        void Click();
        void DblClick();
    }
}
