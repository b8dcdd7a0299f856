/*
 * Each frame after Init, sets the navbar's bottom offset and the content's top offset to minus one
 * touch size. On screens under 2.13 inches tall it uses 0.75 of the touch size instead; for
 * example, 600 px at 320 dpi is 1.875 inches.
 */
using UnityEngine;
using ZalraDor;

namespace ZalraDor {
public class NavbarSizer : MonoBehaviour
{
	public RectTransform Navbar;
	public RectTransform Content;
	IGUIUtils guiUtils;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
		if (guiUtils != null) {
			int screenHeight = Screen.height;
			float screenDPI = Screen.dpi;
			// Screen.dpi is 0 when Unity cannot determine it, and then the offsets are left
			// unchanged.
			if (screenDPI > 0.0f) {
				float screenHeightInchs = (float)(screenHeight) / screenDPI;
				if (screenHeightInchs < 2.13f) {
					Vector2 offset = new Vector2(0f, -guiUtils.TouchSize * 0.75f);
					Navbar.offsetMin = offset;
					Content.offsetMax = offset;
				} else {
					Vector2 offset = new Vector2(0f, -guiUtils.TouchSize);
					Navbar.offsetMin = offset;
					Content.offsetMax = offset;
				}
			}
		}
    }

	public void Init(IGUIUtils guiUtils) {
		this.guiUtils = guiUtils;
	}
}
}
