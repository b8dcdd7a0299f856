/*
 * Each property reads and writes the wrapped CanvasScaler's field directly and keeps no state of
 * its own.
 */
using UnityEngine.UI;

namespace ZalraDor
{
    /// <summary>
    /// Reaches a UnityEngine.UI.CanvasScaler through ICanvasScalerWrapper.
    /// </summary>
    public class CanvasScalerWrapper : ICanvasScalerWrapper
    {
        private CanvasScaler canvasScaler;

        public CanvasScalerWrapper(CanvasScaler canvasScaler)
        {
            this.canvasScaler = canvasScaler;
        }

        public float FallbackScreenDPI
        {
            // Used in constant-physical-size mode when the device reports no screen DPI.
            get { return canvasScaler.fallbackScreenDPI; }
            set { canvasScaler.fallbackScreenDPI = value; }
        }

        public float ScaleFactor
        {
            // Applies in constant-pixel-size mode, where it multiplies every element of the
            // canvas.
            get { return canvasScaler.scaleFactor; }
            set { canvasScaler.scaleFactor = value; }
        }

        public CanvasScaler.ScaleMode UIScaleMode
        {
            get { return canvasScaler.uiScaleMode; }
            set { canvasScaler.uiScaleMode = value; }
        }
    }
}
