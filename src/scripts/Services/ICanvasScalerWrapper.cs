/*
 * Settable view over a UI CanvasScaler's scale mode, scale factor and fallback screen DPI.
 */
using UnityEngine.UI;

namespace ZalraDor
{
    public interface ICanvasScalerWrapper
    {
        float FallbackScreenDPI { get; set; }
        float ScaleFactor { get; set; }
        CanvasScaler.ScaleMode UIScaleMode { get; set; }
    }
}
