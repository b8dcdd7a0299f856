/*
 * Draws a map preview with a grid and turns mouse drags into changes of the grid's offset. OnGUI
 * stores the area it draws in, and LateUpdate tests presses against that stored area. A drag can
 * therefore only start after OnGUI has run at least once. Grid lines are laid out in
 * scroll-content coordinates scaled by GUISpec.Current.NewMapScale.
 */
using UnityEngine;
using TorvaTia;

namespace DraleVik
{
	/// <summary>
	/// The preview of a new map: the map scrolls inside the area given to OnGUI, with the grid drawn over it.
	/// Dragging inside the area moves the grid; the Offset (from the centre of the map, in map pixels, y up) then
	/// changes and IsDirty is true for the frame's LateUpdate.
	/// </summary>
	public class MapView
	{
		private Rect area;
		private bool dragging;
		private int gridLineWidth;
		private Vector2 lastPressPoint;

		public MapView(int gridLineWidth)
		{
			this.gridLineWidth = gridLineWidth;
			area = new Rect(0f, 0f, 0f, 0f);
			dragging = false;
			IsDirty = false;
			Offset = Vector2.zero;
			PixelsPerSquare = 1f;
			ScrollPosition = Vector2.zero;
		}

		public Texture2D BackgroundPaper { get; set; }

		public bool IsDirty { get; private set; }

		public Vector2 Offset { get; set; }

		public float PixelsPerSquare { get; set; }

		public Vector2 ScrollPosition { get; set; }

		public Texture2D Texture { get; set; }

		public void OnGUI(Rect area)
		{
			this.area = area;

			if (BackgroundPaper != null)
			{
				GUI.DrawTextureWithTexCoords(area, BackgroundPaper, new Rect(0f, 0f, area.width / BackgroundPaper.width, area.height / BackgroundPaper.height));
			}

			if (Texture == null)
			{
				return;
			}

			float scale = GUISpec.Current.NewMapScale;
			Rect content = new Rect(0f, 0f, Texture.width * scale, Texture.height * scale);
			ScrollPosition = GUI.BeginScrollView(area, ScrollPosition, content);
			GUI.DrawTexture(content, Texture, ScaleMode.StretchToFill);
			DrawGrid(content, scale);
			GUI.EndScrollView();
		}

		public void LateUpdate()
		{
			IsDirty = false;

			bool pressed = Input.GetMouseButton(0);
			Vector2 pressPoint = GUIViewController.GUISpacePointFromScreenPoint(Input.mousePosition);
			if (pressed && dragging)
			{
				Vector2 delta = pressPoint - lastPressPoint;
				if (delta != Vector2.zero)
				{
					float scale = GUISpec.Current.NewMapScale;
					// GUI y grows downward and map y upward, and dividing by scale gives map
					// pixels. A drag of (10, 4) at scale 2 adds (5, -2) to Offset.
					Offset += new Vector2(delta.x, -delta.y) / scale;
					IsDirty = true;
				}
			}
			// A drag begins only with a press inside the last drawn area, then continues outside
			// it while the button stays down.
			dragging = pressed && (dragging || area.Contains(pressPoint));
			lastPressPoint = pressPoint;
		}

		private void DrawGrid(Rect content, float scale)
		{
			float step = PixelsPerSquare * scale;
			// Lines closer together than 2 GUI pixels are not drawn at all.
			if (step < 2f)
			{
				return;
			}

			GUIStyle lineStyle = GUI.skin.customStyles[GUIView.BoxGridlineStyleIndex];
			float halfWidth = gridLineWidth * 0.5f;
			// Offset is added on x but subtracted on y, because GUI y grows downward.
			Vector2 gridCentre = new Vector2(content.center.x + Offset.x * scale, content.center.y - Offset.y * scale);

			// Steps back from the grid centre to the first line at or after the left edge. With
			// centre 105, xMin 0 and step 20, that gives 105 - 5 × 20 = 5.
			float firstX = gridCentre.x - Mathf.Floor((gridCentre.x - content.xMin) / step) * step;
			for (float x = firstX; x <= content.xMax; x += step)
			{
				GUI.Box(new Rect(x - halfWidth, content.yMin, gridLineWidth, content.height), string.Empty, lineStyle);
			}

			float firstY = gridCentre.y - Mathf.Floor((gridCentre.y - content.yMin) / step) * step;
			for (float y = firstY; y <= content.yMax; y += step)
			{
				GUI.Box(new Rect(content.xMin, y - halfWidth, content.width, gridLineWidth), string.Empty, lineStyle);
			}
		}
	}
}
