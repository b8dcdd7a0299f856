/*
 * Supplies the materials for the map, for hidden and visible fog-of-war rects and squares, for
 * miniatures and for tokens. Map, rect and square materials have grid variants. Miniature base,
 * card and card-back materials have Dark variants. Two methods switch the hidden grid materials
 * between a blanked and an illuminated state.
 */
using UnityEngine;

public interface IMaterialFactory
{
	Material MapNoGridMaterial { get; }
	Material MapWithGridMaterial { get; }

	Material MapRectHiddenMaterial { get; }
	Material MapRectHiddenWithGridMaterial { get; }
	Material MapRectVisibleMaterial { get; }
	Material MapRectVisibleWithGridMaterial { get; }
	Material MapSquareHiddenMaterial { get; }
	Material MapSquareHiddenWithGridMaterial { get; }
	Material MapSquareVisibleMaterial { get; }
	Material MapSquareVisibleWithGridMaterial { get; }

	Material MiniatureBaseMaterial { get; }
	Material MiniatureBaseDarkMaterial { get; }
	Material MiniatureCardMaterial { get; }
	Material MiniatureCardDarkMaterial { get; }
	Material MiniatureCardBackMaterial { get; }
	Material MiniatureCardBackDarkMaterial { get; }

	Material TokenFaceMaterial { get; }

	void BlankOutHiddenGridMaterials();
	void IlluminateHiddenGridMaterials();
}
