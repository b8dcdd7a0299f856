// Stand-in for Unity's UnityEngine.UI.Image: a UI graphic holding its sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
