// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: a UI component holding its colour.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
