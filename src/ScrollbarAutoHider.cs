using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

/// <summary>
/// Shows the scroll bar of a scroll view while the view scrolls, and hides it again when the view has been
/// still for a moment.
/// </summary>
public class ScrollbarAutoHider : MonoBehaviour
{
	const float HideAfterSeconds = 1.0f;

	public ScrollRect TheScrollRect;
	public Scrollbar TheScrollbar;

	IGUIUtils guiUtils;
	float lastPosition;
	float lastScrollTime;

	void Start()
	{
	}

	void Update()
	{
		if (guiUtils == null)
		{
			return;
		}

		float position = TheScrollRect.verticalNormalizedPosition;
		if (position != lastPosition)
		{
			lastPosition = position;
			lastScrollTime = Time.time;
			TheScrollbar.gameObject.SetActive(true);
		}
		else if (TheScrollbar.gameObject.activeSelf && Time.time - lastScrollTime > HideAfterSeconds)
		{
			TheScrollbar.gameObject.SetActive(false);
		}
	}

	public void Init(IGUIUtils guiUtils)
	{
		this.guiUtils = guiUtils;
		RectTransform scrollbarRect = TheScrollbar.GetComponent<RectTransform>();
		scrollbarRect.sizeDelta = new Vector2(guiUtils.ScrollbarWidth, scrollbarRect.sizeDelta.y);
		lastPosition = TheScrollRect.verticalNormalizedPosition;
		lastScrollTime = Time.time;
	}
}
