using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class TexturedCollectionScrollView : PhysicsVerticalScrollView
{
    public delegate void ItemInCollectionSelectedDelegate(int group, int item);

    private const int LabelHeaderFooterStyleIndex = 10;
    private const int LabelLeftAlignedStyleIndex = 15;
    private const int ThumbnailNameStyleIndex = 33;

    private Texture2D backgroundTexture;
    private ITexturedAssetCollections collections;
    private ItemInCollectionSelectedDelegate itemSelectedDelegate;
    private Sanitizer sanitizer;
    private string headerText;
    private string footerText;
    private string linkText;
    private string linkDestination;
    private string scrollPositionKey = String.Empty;

    private Vector2 pressToTest;
    private bool editableItemWasPressed;
    private bool isPressToTest;
    private int pressedAssetGroup;
    private int pressedAssetItem;

    public TexturedCollectionScrollView(ITexturedAssetCollections collections, Texture2D backgroundTexture, ItemInCollectionSelectedDelegate itemSelectedDelegate, string headerText, string footerText, string scrollPositionKey, string linkText = "", string linkDestination = "")
    {
        this.backgroundTexture = backgroundTexture;
        this.collections = collections;
        this.itemSelectedDelegate = itemSelectedDelegate;
        this.headerText = headerText;
        this.footerText = footerText;
        this.linkText = linkText;
        this.linkDestination = linkDestination;
        this.sanitizer = new Sanitizer();

        this.isPressToTest = false;
        this.pressedAssetGroup = 0;
        this.pressedAssetItem = 0;
        this.scrollPositionKey = scrollPositionKey;
        this.LoadScrollPosition();
    }

    public void OnGUI(Rect position, float thumbnailDisplayWidth, float thumbnailDisplayHeight)
    {
        this.editableItemWasPressed = false;

        float hRatio = thumbnailDisplayWidth / thumbnailDisplayHeight;
		float fakeHRatio = (1 - hRatio) * 0.5f;
        Rect imghr = new Rect(fakeHRatio, 0, hRatio, 1);

		GUIStyle labelLeftStyle = GUI.skin.customStyles[LabelLeftAlignedStyleIndex];
        GUIStyle labelHeaderFooterStyle = GUI.skin.customStyles[LabelHeaderFooterStyleIndex];

        float scrollWidth = position.width - GUI.skin.verticalScrollbar.fixedWidth - 1f;

        float headerHeight = 0;
        GUIContent headerContent = new GUIContent("<color=#402e22>" + this.headerText + "</color>");
        if (this.headerText.Length > 0)
        {
            headerHeight = labelHeaderFooterStyle.CalcHeight(headerContent, scrollWidth);
        }

        float footerHeight = 0;
        GUIContent footerContent = new GUIContent("<color=#402e22>" + this.footerText + "</color>");
        if (this.footerText.Length > 0)
        {
            footerHeight = labelHeaderFooterStyle.CalcHeight(footerContent, scrollWidth);
        }

        // calculate total height
        float labelHeight = labelLeftStyle.CalcHeight(new GUIContent("HIjg"), Screen.width);

        int itemsAcross = Mathf.FloorToInt((scrollWidth - (GUISpec.Current.ThumbnailMargin.x)) / (GUISpec.Current.ThumbnailNameSize.x + GUISpec.Current.ThumbnailMargin.x));

        int rows = 0;
        for (int i = 0; i < this.collections.Count; i++)
        {
            rows += Mathf.CeilToInt((float)this.collections.ItemsInCollection(i) / (float)itemsAcross);
        }

        float totalContentHeight = headerHeight + GUISpec.Current.ThumbnailMargin.y + rows * (GUISpec.Current.ThumbnailDisplaySize + GUISpec.Current.ThumbnailNameSize.y + GUISpec.Current.ThumbnailMargin.y) + (this.collections.Count * labelHeight) + footerHeight;
        float moreThanHeight = Mathf.Max(totalContentHeight, position.height);

        scrollPosition.y = Mathf.Max(0, Mathf.Min(scrollPosition.y, moreThanHeight - position.height));

        Rect areaContent = new Rect(0, 0, scrollWidth, moreThanHeight);
        float itemH = (scrollWidth - (itemsAcross * (GUISpec.Current.ThumbnailNameSize.x)))/(itemsAcross + 1);

        this.Begin(position, areaContent);
        GUI.DrawTextureWithTexCoords(areaContent, this.backgroundTexture, new Rect(0, 0, areaContent.width / this.backgroundTexture.width, areaContent.height / this.backgroundTexture.height));

        float vertPlace = 0;

        if (this.ScrollPosition.y < headerHeight)
        {
            GUI.Label(new Rect(0, vertPlace, scrollWidth, headerHeight), headerContent, labelHeaderFooterStyle);
        }
        vertPlace += headerHeight;

        int prevRows = 0;
        GUIStyle nameStyle = GUI.skin.customStyles[ThumbnailNameStyleIndex];
        float itemNameHeight = GUISpec.Current.ThumbnailNameSize.y;

        for (int r = 0; r < this.collections.Count; r++)
        {
            int itemsInRowCount = this.collections.ItemsInCollection(r);
            int rowsInCollection = Mathf.CeilToInt((float)itemsInRowCount / (float)itemsAcross);
            bool canEdit = this.collections.CollectionIsEditable(r);

            string name;
            if (this.collections.TryGetNameOfChoosableCollection(r, out name))
            {
                GUIContent labelContent = new GUIContent("<color=#402e22>" + name + "</color>");
                Vector2 size = labelLeftStyle.CalcSize(labelContent);
                Rect labelRect = new Rect(GUISpec.Current.LabelHorizontalMargin, vertPlace, size.x, size.y);
                GUI.Label(labelRect, labelContent, labelLeftStyle);
            }

            vertPlace += labelHeight;

            for (int row = 0; row < rowsInCollection; row++)
            {
                int currentRow = row + prevRows;

                // Vertical Culling
                float currentTop = vertPlace;
                float currentBot = currentTop + thumbnailDisplayHeight;

                if (currentBot + GUISpec.Current.ThumbnailNameSize.y > this.ScrollPosition.y)
                {
                    if (currentTop < this.ScrollPosition.y + position.height)
                    {
                        Rect buttonRect = new Rect(0, currentTop, thumbnailDisplayWidth, thumbnailDisplayHeight);

                        for (int itemInRow = 0; itemInRow < itemsAcross; itemInRow++)
                        {
                            int index = (row * itemsAcross) + itemInRow;
                            if (index < itemsInRowCount)
                            {
                                float cellLeft = itemH + (itemInRow * (GUISpec.Current.ThumbnailNameSize.x + itemH));
                                float actualLeft = cellLeft + ((GUISpec.Current.ThumbnailNameSize.x - thumbnailDisplayWidth) * 0.5f);
                                buttonRect.x = actualLeft;
                                if (GUI.Button(buttonRect, string.Empty, "buttonimage") && this.userInteractionIsEnabled && Mathf.Approximately(this.CurrentVelocity, 0f))
                                {
                                    this.itemSelectedDelegate(r, index);
                                }

                                Texture2D image;
                                if (this.collections.TryGetThumbnailForItemInCollection(index, r, GUISpec.Current.ThumbnailTextureSize, out image))
                                {
                                    GUI.DrawTextureWithTexCoords(buttonRect, image, imghr);
                                }

                                string itemName = this.collections.FriendlyNameOfItemInCollectionUriDataStringEscaped(index, r);
                                string unescaped = Uri.UnescapeDataString(itemName);

                                GUIContent nameLabelContent = new GUIContent("<color=#402e22>" + unescaped + "</color>");
                                itemNameHeight = nameStyle.CalcHeight(nameLabelContent, GUISpec.Current.ThumbnailNameSize.x);
                                Rect nameRect = new Rect(cellLeft, currentBot, GUISpec.Current.ThumbnailNameSize.x, itemNameHeight);
                                if (GUI.Button(nameRect, nameLabelContent, nameStyle) && this.userInteractionIsEnabled && Mathf.Approximately(this.CurrentVelocity, 0f))
                                {
                                    this.itemSelectedDelegate(r, index);
                                }

                                if (this.isPressToTest && canEdit)
                                {
                                    Vector2 translatedPressPosition = this.pressToTest + this.ScrollPosition - new Vector2(position.x, position.y);
                                    if (buttonRect.Contains(translatedPressPosition) || nameRect.Contains(translatedPressPosition))
                                    {
                                        this.pressedAssetGroup = r;
                                        this.pressedAssetItem = index;
                                        this.editableItemWasPressed = true;
                                    }
                                }
                            }
                        }
                    }
                }

                vertPlace += (thumbnailDisplayHeight + GUISpec.Current.ThumbnailNameSize.y + GUISpec.Current.ThumbnailMargin.y);
            }

            prevRows += rowsInCollection;
        }

        if (this.ScrollPosition.y > moreThanHeight - footerHeight - position.height)
        {
            float limitedWidth;
            float footerMinimumWidth;
            labelHeaderFooterStyle.CalcMinMaxWidth(footerContent, out footerMinimumWidth, out limitedWidth);
            limitedWidth = Mathf.Min(scrollWidth, limitedWidth);
            float adjustment = ((scrollWidth - limitedWidth) * 0.5f);

			float iLinkWidth = 0;
            float iLinkHeight = 0;

            GUIContent linkConent = new GUIContent("<color=#402e22>" + this.linkText + "</color>");
			GUIStyle linkStyle = GUI.skin.customStyles[29];

            if (this.linkText.Length > 0)
            {
                var size = linkStyle.CalcSize(linkConent);
                iLinkWidth = size.x;
                iLinkHeight = size.y;
                adjustment = (scrollWidth - limitedWidth - iLinkWidth) * 0.5f;
            }

			float vpFooter = moreThanHeight - footerHeight;

            GUI.Label(new Rect(adjustment, vpFooter, limitedWidth, footerHeight), footerContent, labelHeaderFooterStyle);

			if (GUI.Button(new Rect(adjustment + limitedWidth, vpFooter, iLinkWidth, iLinkHeight), linkConent, linkStyle))
			{
				Application.OpenURL(this.linkDestination);
			}
		}

        this.End();
    }

    public void PreparePressToTest()
    {
        this.isPressToTest = false;

        this.pressToTest = Vector2.zero;
        if (Input.touchCount == 1)
        {
            this.pressToTest = GUIViewController.GUISpacePointFromScreenPoint(Input.touches[0].position);
            this.isPressToTest = true;
        }
        else if (UnityEngine.Input.GetMouseButton(0))
        {
            this.pressToTest = GUIViewController.GUISpacePointFromScreenPoint(Input.mousePosition);
            this.isPressToTest = true;
        }
    }

    public bool PressedOnEditableAsset(out int group, out int item)
    {
        group = this.pressedAssetGroup;
        item = this.pressedAssetItem;
        return this.editableItemWasPressed;
    }

    public void SaveScrollPosition()
    {
        PlayerPrefs.SetFloat(this.scrollPositionKey, this.scrollPosition.y);
    }

    private void LoadScrollPosition()
    {
        scrollPosition.y = PlayerPrefs.GetFloat(this.scrollPositionKey, 0);
    }
}
