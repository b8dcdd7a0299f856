/*
 * Toolbar switching for the tabletop view, including a per-miniature edit toolbar.
 */
using UnityEngine;

public interface IViewTabletopInteraction
{
	void HideAllToolbars();

	void HideMiniEditToolbar();

	void ShowDefaultToolbars();

	void ShowMiniEditToolbar(Vector2 inputPoint, IMiniature mini);
}
