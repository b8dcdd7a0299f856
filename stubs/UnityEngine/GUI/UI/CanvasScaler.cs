// Stand-in for Unity's UnityEngine.UI.CanvasScaler (with its nested ScaleMode): holds the canvas's scale mode, scale factor and fallback DPI.
using System;

namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize,
        }

        private float scale = 1f;

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float fallbackScreenDPI { get; set; } = 96f;

        /// <summary>
        /// Stored only; Unity scales its canvas.
        /// </summary>
        public float scaleFactor
        {
            get { return scale; }
            set { scale = Math.Max(0.01f, value); }
        }
    }
}
