/*
 * Drives a "new map" form that collects a name, a map width in squares and a grid offset, and
 * shows a live grid preview of the map below it. Each OnGUI pass first handles Back and Save, then
 * lays out the form inside a vertical scroll area, then draws the MapView in the remaining screen
 * height. Text fields are compared with their previous-frame copies to detect edits, and edits are
 * pushed into the MapView's pixels-per-square and pixel offset. LateUpdate does the reverse: when
 * the MapView reports changes, it converts its pixel offset back into squares and rewrites the
 * offset texts.
 */
using UnityEngine;
using TorvaTia;
using ZalraDor;
using System;
namespace DraleVik
{
	public class NewMapView : GUIView, INewMapView, IView, IVisualOnlyView
	{
		private const int InputFieldLength = 8;

		private const float MapWidthDefault = 30f;

		private const float MapWidthMin = 5f;

		private const float MapWidthMax = 1000f;

		private const int OffsetDefault = 0;

		private const float OffsetInvalid = -1f;

		private const int PixelsPerSquareDefault = 25;

		private const int PixelsPerSquareMin = 10;

		private const int PixelsPerSquareMax = 300;

		private const string MapWidthTitle = "Map Width";

		private const string MapWidthUnits = "squares";

		private const string NameTitle = "Name";

		private const string PixelsPerSquareTitle = "Pixels per Square";
		
		private const string OffsetTitle = "Grid Offset From Center";

		private const string OffsetXTitle = "x";

		private const string OffsetYTitle = "y squares";

		private const string OffsetFormatString = "0.0";

		/// <summary>
		/// Current width in squares; it is kept within MapWidthMin..MapWidthMax by the buttons and
		/// by text parsing.
		/// </summary>
		private float mapWidth;

		/// <summary>
		/// Ratio used to turn the edited width into the width saved and used for scaling; see
		/// PixelsPerSquareFromMapWidth.
		/// </summary>
		private float mapWidthImageFraction;

		private string mapWidthText;

		/// <summary>
		/// Last text the width was derived from; a mismatch with mapWidthText marks a user edit.
		/// </summary>
		private string previousMapWidthText;

		private string name;

		private string mapTempFileName;

		/// <summary>
		/// Grid offset in squares, each component wrapped into [0, 1) whenever it is parsed or read
		/// back from the MapView.
		/// </summary>
		private Vector2 offset;

		private string offsetXText;

		private string offsetYText;

		private string previousOffsetXText;

		private string previousOffsetYText;

		private float pixelsPerSquare;

		private string pixelsPerSquareText;

		private string previousPixelPerSquareText;

		private WWW www;

		private Texture2D map;

		private bool isMapWidthError;

		private bool isNameError;

		private bool isOffsetXError;

		private bool isOffsetYError;

		/// <summary>
		/// Single message shared by every error row, so only the latest validation failure's text
		/// is shown.
		/// </summary>
		private string errorText;

		private PhysicsVerticalScrollView scrollView;

		private MapView mapView;
		
		/// <summary>
		/// Initial centring needs the map view's on-screen size, which is only known inside OnGUI,
		/// so it runs once on the first pass.
		/// </summary>
		private bool mapViewHasBeenSetUp;


	    public event GUIEventHandler BackEvent;

		public event NewMapEventHandler SaveEvent;
		
		/// <summary>
		/// Previous texts start equal to the current texts so the first OnGUI pass detects no edit.
		/// </summary>
		public NewMapView(Texture2D map, string mapFilename, float mapWidthImageFraction) : base()
		{
			mapWidth = MapWidthDefault;
			mapWidthText = mapWidth.ToString();
			previousMapWidthText = mapWidth.ToString();

			name = string.Empty;

			this.map = map;
			mapTempFileName = mapFilename;
			this.mapWidthImageFraction = mapWidthImageFraction;

			offset = Vector2.zero;
			offsetXText = offset.x.ToString();
			offsetYText = offset.y.ToString();
			previousOffsetXText = offsetXText + string.Empty;
			previousOffsetYText = offsetYText + string.Empty;

			pixelsPerSquare = PixelsPerSquareDefault;
			pixelsPerSquareText = pixelsPerSquare.ToString();
			previousPixelPerSquareText = pixelsPerSquareText + string.Empty;

			mapView = new MapView(1);
			mapView.BackgroundPaper = backgroundTexture;
			// With the defaults, a 1500-pixel map at fraction 0.5 gives 1500 / (30 / 0.5) = 25
			// pixels per square.
			mapView.PixelsPerSquare = PixelsPerSquareFromMapWidth();
			mapView.Texture = map;
			mapViewHasBeenSetUp = false;

			isMapWidthError = false;
			isNameError = false;
			isOffsetXError = false;
			isOffsetYError = false;
			errorText = string.Empty;

			scrollView = new PhysicsVerticalScrollView();
		}

		public override void OnGUI()
		{
			base.OnGUI();
			
			// - CONTENT
			
			DrawViewWithTopToolbar("New Map");

			// -- Back Button
			if (ButtonToolbarBack() || ButtonAndroidBack())
			{
				if (BackEvent != null)
				{
					BackEvent(this, EventArgs.Empty);
				}
			}

			// -- Save Button
			if (ButtonToolbarText("Save"))
			{
				// Save fires only if a texture exists, a handler is attached and validation
				// passes; because this runs before layout, any error row set by validation is
				// sized and drawn in this same pass.
				if (map != null)
				{
					if (SaveEvent != null)
					{
						if (MapParametersAreValid())
						{
							// Account for the fact that the map image has been resized.
							float rawWidth = mapWidth / mapWidthImageFraction;
							SafeDebug.Log("Raw map width: " + mapWidth + " with fraction: " + mapWidthImageFraction + " for saving map size: " + rawWidth);
							Vector2 jitteredOffset = offset;
							SafeDebug.Log("Save map event about to be called.");
							// The name is percent-escaped, so "My Map" is sent as "My%20Map".
							SaveEvent(this, new NewMapEventArgs(Uri.EscapeDataString(name), 
								mapTempFileName, map, jitteredOffset, rawWidth));
						}
					}
				}
			}
			
			// Scroll Area
			float topOfScrollAreaContent = LabelSize(NameTitle, LabelRightAlignedStyleName).y;
			float toolbarGroupHeight = GUISpec.Current.ToolbarButtonSize * 2f + GUISpec.Current.ToolbarButtonVerticalMargin * 4f;	// map width
			// Height is the name row, the two-row width button group and the offset row plus
			// margins; each raised error flag then adds one error row.
			float scrollContentHeight = 
				GUISpec.Current.LabelVerticalMargin +
				topOfScrollAreaContent + 
				toolbarGroupHeight +		// map width
				topOfScrollAreaContent + 
				GUISpec.Current.LabelVerticalMargin;
			float scrollViewWidth = Screen.width - GUI.skin.verticalScrollbar.fixedWidth - 1;
			GUIStyle errorLabelStyle = GUI.skin.customStyles[13];
			float errorSectionWidth = scrollViewWidth - Screen.width * 0.5f;
			GUIContent errorContent = new GUIContent(errorText);
			float errorSectionHeight = errorLabelStyle.CalcHeight(errorContent, errorSectionWidth);
			if (isNameError)
			{
				scrollContentHeight += errorSectionHeight;
			}
			if (isMapWidthError)
			{
				scrollContentHeight += errorSectionHeight;
			}
			if (isOffsetXError)
			{
				scrollContentHeight += errorSectionHeight;
			}
			if (isOffsetYError)
			{
				scrollContentHeight += errorSectionHeight;
			}
			// The form takes at most half the screen height and scrolls beyond that; the map
			// preview gets the rest.
			float scrollViewHeight = Mathf.Min(scrollContentHeight, Screen.height * 0.5f);
			
			Rect scrollArea = new Rect(0f, GUISpec.Current.ToolbarHeight, 
				Screen.width, scrollViewHeight);
			Rect scrollContent = new Rect(0f, 0f, 
				Screen.width - GUI.skin.verticalScrollbar.fixedWidth - 1, scrollContentHeight);
			scrollView.Begin(scrollArea, scrollContent);
			
			float labelHeight;

			// -- Name Field
			LabelAlignedTopRightFitted(new Vector2(Screen.width * 0.5f, GUISpec.Current.LabelVerticalMargin),
				NameTitle, LabelRightAlignedStyleName, out labelHeight);
			name = TextFieldAlignedTopLeft(new Vector2(Screen.width * 0.5f, 
				GUISpec.Current.LabelVerticalMargin), Screen.width * 0.4f, name);

			float y = GUISpec.Current.LabelVerticalMargin + LabelSize(NameTitle, 
				LabelRightAlignedStyleName).y;
			if (isNameError)
			{
				GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
					errorContent, errorLabelStyle);
				y += errorSectionHeight;
			}

			// -- Map Width Field
			float mapWidthGroupOffset = (toolbarGroupHeight - topOfScrollAreaContent) * 0.5f;
			float mapWidthGroup = y + mapWidthGroupOffset;
			LabelAlignedTopRightFitted(new Vector2(Screen.width * 0.5f, mapWidthGroup),
				MapWidthTitle, LabelRightAlignedStyleName, out labelHeight);
			mapWidthText = TextFieldAlignedTopLeft(new Vector2(Screen.width * 0.5f, 
				mapWidthGroup), GUISpec.Current.NewMapWidthFieldWidth, mapWidthText, InputFieldLength);
			
			float mapWidthArrowButtonX
				= Screen.width * 0.5f + GUISpec.Current.NewMapWidthFieldWidth + GUISpec.Current.LabelHorizontalMargin;
			bool wasMapWidthChangedByButton = false;
			// The first column of arrows steps by whole squares, clamped to 5..1000.
			if (ButtonPageSymbol(new Vector2(mapWidthArrowButtonX, y), "\uF102")) // Up arrow symbol
			{
				mapWidth = Mathf.Min(MapWidthMax, mapWidth + 1);
				wasMapWidthChangedByButton = true;
			}
			if (ButtonPageSymbol(new Vector2(mapWidthArrowButtonX, 
				y + GUISpec.Current.ToolbarButtonVerticalMargin * 2f + GUISpec.Current.ToolbarButtonSize), "\uF103")) // Down arrow symbol
			{
				mapWidth = Mathf.Max(MapWidthMin, mapWidth - 1);
				wasMapWidthChangedByButton = true;
			}
			float mapWidthArrowsX = mapWidthArrowButtonX + GUISpec.Current.ToolbarButtonSize + GUISpec.Current.ToolbarButtonHorizontalMargin * 2f; 
			// The second column steps by tenths; rounding to one decimal removes float drift, so
			// 30 + 0.1 stays 30.1.
			if (ButtonPageSymbol(new Vector2(mapWidthArrowsX, y), "\uF106")) // Up arrow symbol
			{
				mapWidth = Mathf.Min(MapWidthMax, mapWidth + 0.1f);
				mapWidth = Mathf.Round(mapWidth * 10f) / 10f;
				wasMapWidthChangedByButton = true;
			}
			if (ButtonPageSymbol(new Vector2(mapWidthArrowsX, 
				y + GUISpec.Current.ToolbarButtonVerticalMargin * 2f + GUISpec.Current.ToolbarButtonSize), "\uF107")) // Down arrow symbol
			{
				mapWidth = Mathf.Max(MapWidthMin, mapWidth - 0.1f);
				mapWidth = Mathf.Round(mapWidth * 10f) / 10f;
				wasMapWidthChangedByButton = true;
			}
			float mapWidthUnitsX = 
				mapWidthArrowsX + GUISpec.Current.ToolbarButtonHorizontalMargin * 2f + GUISpec.Current.ToolbarButtonSize;
			LabelAlignedTopLeftFitted(new Vector2(mapWidthUnitsX, mapWidthGroup),
				MapWidthUnits, LabelLeftAlignedStyleName, out labelHeight);
			y += toolbarGroupHeight;
			if (isMapWidthError)
			{
				GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
					errorContent, errorLabelStyle);
				y += errorSectionHeight;
			}
			
			// Update all relevant map parameters if the map width field was changed by button.
			if (wasMapWidthChangedByButton)
			{
				mapWidthText = mapWidth.ToString();
			}
			bool wasMapWidthChanged = !mapWidthText.Equals(previousMapWidthText);
			if (wasMapWidthChanged)
			{
				// Unparseable text resets mapWidth to 30 but leaves the typed text in the field,
				// where validation will reject it.
				mapWidth = BoundedFloatFromText(mapWidthText, MapWidthDefault, MapWidthMin, MapWidthMax);
			}
			if (wasMapWidthChangedByButton || wasMapWidthChanged)
			{
				previousMapWidthText = mapWidthText;
				// Keeps the preview grid scale in step with the width; same formula as
				// PixelsPerSquareFromMapWidth.
				mapView.PixelsPerSquare = map.width / (mapWidth / mapWidthImageFraction);
			}
			
			// -- Offset Fields
			LabelAlignedTopRightFitted(new Vector2(Screen.width * 0.5f, y),
				OffsetTitle, LabelRightAlignedStyleName, out labelHeight);
			offsetXText = TextFieldAlignedTopLeft(new Vector2(Screen.width * 0.5f, y), 
				GUISpec.Current.NewMapWidthFieldWidth, offsetXText, GUISpec.Current.NewMapOffsetMaxLength);
			
			float offsetXTextFieldX = 
				Screen.width * 0.5f + GUISpec.Current.NewMapWidthFieldWidth + GUISpec.Current.LabelHorizontalMargin;
			
			GUIContent xLabelContent = new GUIContent(OffsetXTitle);
			GUIStyle xLabelStyle = GUI.skin.FindStyle(LabelLeftAlignedStyleName);
			Vector2 xLabelSize = xLabelStyle.CalcSize(xLabelContent);
			LabelAlignedTopLeftFitted(new Vector2(offsetXTextFieldX, y),
				OffsetXTitle, LabelLeftAlignedStyleName, out labelHeight);
			// The typed text stays as entered while offset.x holds the wrapped value, so "1.5" is
			// stored as 0.5.
			if (offsetXText.Equals(previousOffsetXText) == false)
			{
				offset.x = OffsetFromText(offsetXText);
				previousOffsetXText = offsetXText;
				// The MapView works in pixels, so the offset in squares is multiplied by pixels
				// per square.
				mapView.Offset = offset * PixelsPerSquareFromMapWidth();
			}
			
			float rhsYOffsetLabelX = 
				offsetXTextFieldX + xLabelSize.x + GUISpec.Current.LabelHorizontalMargin;
			offsetYText = TextFieldAlignedTopLeft(new Vector2(rhsYOffsetLabelX, y), 
				GUISpec.Current.NewMapWidthFieldWidth, offsetYText, GUISpec.Current.NewMapOffsetMaxLength);
			
			float yOffsetTextFieldX = 
				rhsYOffsetLabelX + GUISpec.Current.NewMapWidthFieldWidth + GUISpec.Current.LabelHorizontalMargin;
			LabelAlignedTopLeftFitted(new Vector2(yOffsetTextFieldX, y),
				OffsetYTitle, LabelLeftAlignedStyleName, out labelHeight);
			if (offsetYText.Equals(previousOffsetYText) == false)
			{
				offset.y = OffsetFromText(offsetYText);
				previousOffsetYText = offsetYText;
				mapView.Offset = offset * PixelsPerSquareFromMapWidth();
			}
			y += topOfScrollAreaContent;
			if (isOffsetXError)
			{
				GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
					errorContent, errorLabelStyle);
				y += errorSectionHeight;
			}
			if (isOffsetYError)
			{
				GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
					errorContent, errorLabelStyle);
				y += errorSectionHeight;
			}
			
			scrollView.End();
			
			// - MAP VIEW
			float mapViewTop = viewOrigin.y + GUISpec.Current.ToolbarHeight + scrollViewHeight;
			float mapViewHeight = Screen.height - mapViewTop;
			float mapViewWidth = Screen.width;
			float mapViewLeft = viewOrigin.x;
			if (!mapViewHasBeenSetUp)
			{
				mapViewHasBeenSetUp = true;
				float scaledMapWidth = map.width * GUISpec.Current.NewMapScale;
				float scaledMapWidthHalfWidth = scaledMapWidth * 0.5f;
				// Scrolls so the scaled map's centre sits at the view's centre: a 2000-pixel map
				// at scale 0.5 is 1000 wide, and in an 800-wide view the scroll x is 500 - 400 =
				// 100.
				float scrollPositionX = scaledMapWidthHalfWidth - mapViewWidth * 0.5f;
				float scaledMapHeight = map.height * GUISpec.Current.NewMapScale;
				float scaledMapHeightHalfHeight = scaledMapHeight * 0.5f;
				float scrollPositionY = scaledMapHeightHalfHeight - mapViewHeight * 0.5f;
				Vector2 initialScrollPosition = new Vector2(scrollPositionX, scrollPositionY);
				Debug.Log("initialScrollPosition: " + initialScrollPosition);
				mapView.ScrollPosition = initialScrollPosition;
			}
			mapView.OnGUI(new Rect(mapViewLeft, mapViewTop, mapViewWidth, mapViewHeight));
		}

		/// <summary>
		/// Unparseable text gives 0; parsed values are wrapped into [0, 1).
		/// </summary>
		private float OffsetFromText(string text)
		{
			float offset = 0f;
			if (float.TryParse(text, out offset))
			{
				offset = BoundedOffset(offset);
			}
			else
			{
				offset = 0f;
			}
			return offset;
		}

		/// <summary>
		/// Wraps any value into [0, 1): 2.4 becomes 0.4, and for -1.3 it adds floor(1.3) + 1 = 2 to
		/// get 0.7; -2.0 becomes 3 - 2 = 1, then 1 % 1 = 0.
		/// </summary>
		private float BoundedOffset(float raw)
		{
			float bounded = raw;
			if (raw >= 0f)
			{
				bounded = raw % 1f;
			}
			else
			{
				float positiveLowestInteger = Mathf.Floor(Mathf.Abs(raw)) + 1f;
				bounded = (positiveLowestInteger + raw) % 1f;
			}
			return bounded;
		}

		private Vector2 BoundedOffset(Vector2 raw)
		{
			Vector2 bounded = 
				new Vector2(BoundedOffset(raw.x), BoundedOffset(raw.y));
			return bounded;
		}

		/// <summary>
		/// Converts the entered width back to the image's raw width before dividing the map's pixel
		/// width by it.
		/// </summary>
		private float PixelsPerSquareFromMapWidth()
		{
			float ppSquare = map.width / (mapWidth / mapWidthImageFraction);
			return ppSquare;
		}

		private float PixelsPerSquareFromText(string text)
		{
			float ppSquare = PixelsPerSquareDefault;
			if (float.TryParse(text, out ppSquare))
			{
				ppSquare = Mathf.Round(ppSquare);
				ppSquare = Mathf.Min(Mathf.Max(PixelsPerSquareMin, ppSquare), PixelsPerSquareMax);
			}
			else
			{
				ppSquare = PixelsPerSquareDefault;
			}
			return ppSquare;
		}

		private float BoundedFloatFromText(string text, float defaultValue, float min, float max)
		{
			float boundedValue = defaultValue;
			// On success the value is clamped to the map width range of 5..1000; on failure the
			// default is returned.
			if (float.TryParse(text, out boundedValue))
			{
				boundedValue = Mathf.Min(Mathf.Max(MapWidthMin, boundedValue), MapWidthMax);
			}
			else
			{
				boundedValue = defaultValue;
			}
			return boundedValue;
		}
		
		private string TextWithAutoDecimalPlacesFromFloat(float numericValue)
		{
			string numericText =  numericValue.ToString();
			return numericText;
		}

		/// <summary>
		/// Previous texts are set equal to the new texts so the next OnGUI pass does not treat them
		/// as user edits.
		/// </summary>
		private void SetOffsetTextsFromOffset()
		{
			offsetXText = offset.x.ToString();
			offsetYText = offset.y.ToString();
			previousOffsetXText = offsetXText + string.Empty;
			previousOffsetYText = offsetYText + string.Empty;
		}

		/// <summary>
		/// Clears all error flags, then stops at the first failure (name, then width), setting the
		/// shared errorText.
		/// </summary>
		private bool MapParametersAreValid()
		{
			isMapWidthError = false;
			isNameError = false;
			isOffsetXError = false;
			isOffsetYError = false;

			if (name.Length == 0)
			{
				isNameError = true;
				errorText = "Enter a name";
				return false;
			}
			
			float mapWidthValidation = 0f;
			try
			{
				// Checks the text rather than mapWidth: typing "2000" clamps mapWidth to 1000, but
				// the text still fails here; Convert.ToSingle throws on bad formats, which the
				// catch turns into a width error.
				mapWidthValidation = Convert.ToSingle(mapWidthText);
				if (mapWidthValidation < MapWidthMin || mapWidthValidation > MapWidthMax)
				{
					isMapWidthError = true;
				}
			}
			catch
			{
				isMapWidthError = true;
			}
			if (isMapWidthError)
			{
				errorText = "Width must be 5.0 - 1000.0";
				return false;
			}

			// Correct the offsets to be not less than 0 in X and Y.
			offset = BoundedOffset(offset);

			return true;
		}

		public override void Update()
		{
			base.Update();
			// The physics scroll view is advanced every frame, not only when GUI events arrive.
			scrollView.Update();
		}

		public override void LateUpdate()
		{
			mapView.LateUpdate();
			// A dirty MapView means its pixel offset changed there, so it is divided by pixels per
			// square, wrapped and written back to the offset fields.
			if (mapView.IsDirty)
			{
				float ppsquare = PixelsPerSquareFromMapWidth();
				offset = BoundedOffset(mapView.Offset / ppsquare);
				SetOffsetTextsFromOffset();
			}
		}

		protected override void OnFinishedTransitionOut()
		{
			base.OnFinishedTransitionOut();
			
			// The texture given to the constructor, which is also the one passed in the save
			// event, is destroyed once the view has transitioned out.
			if (map != null)
			{
				UnityEngine.Object.Destroy(map);
			}
		}
	}
}
