/*
 * Supplies materials to IMaterialFactory callers from just two Inspector-assigned materials. The
 * four hidden map-rectangle and map-square properties return HiddenMaterial, and every other
 * property returns VisibleMaterial, including the grid, miniature base, card and token ones.
 * Nothing is created or cached, so each getter returns the same instance that was assigned in the
 * scene. The grid blank-out and illuminate calls leave both materials as they are.
 */
using UnityEngine;

namespace Bugs
{
    public class MaterialFactoryBehaviour : MonoBehaviour, IMaterialFactory
    {
        /// <summary>
        /// Returned only by the MapRectHidden and MapSquareHidden properties, with or without grid;
        /// if left unassigned in the Inspector, those four properties return null.
        /// </summary>
        public Material HiddenMaterial;
        /// <summary>
        /// Shared by all remaining properties, so any change to this one material shows on maps,
        /// miniature bases, cards and token faces at once.
        /// </summary>
        public Material VisibleMaterial;

        void Start()
        {
        }

        void Update()
        {
        }

        public Material MapNoGridMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MapWithGridMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MapRectHiddenMaterial
        {
            get { return HiddenMaterial; }
        }

        public Material MapRectHiddenWithGridMaterial
        {
            get { return HiddenMaterial; }
        }

        public Material MapRectVisibleMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MapRectVisibleWithGridMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MapSquareHiddenMaterial
        {
            get { return HiddenMaterial; }
        }

        public Material MapSquareHiddenWithGridMaterial
        {
            get { return HiddenMaterial; }
        }

        public Material MapSquareVisibleMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MapSquareVisibleWithGridMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureBaseMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureBaseDarkMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureCardMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureCardDarkMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureCardBackMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material MiniatureCardBackDarkMaterial
        {
            get { return VisibleMaterial; }
        }

        public Material TokenFaceMaterial
        {
            get { return VisibleMaterial; }
        }

        /// <summary>
        /// Changes neither material, so hidden grid areas look the same before and after this call
        /// and after IlluminateHiddenGridMaterials.
        /// </summary>
        public void BlankOutHiddenGridMaterials()
        {
        }

        public void IlluminateHiddenGridMaterials()
        {
        }
    }
}
