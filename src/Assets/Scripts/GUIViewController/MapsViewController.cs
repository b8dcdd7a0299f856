/*
 * Controls the maps screen. The view raises back, new-map and replace-map events, and an edit
 * popover created here raises a remove event for a user map. New maps go through the photo picker
 * to the loading-new-map controller. Replacing a map asks the scene manager to swap it and returns
 * to the playing view, and removing deletes the asset and then saves the user collection. OnGUI
 * and Update forward to the popover each frame, and mapBeingEditedItem carries the chosen item
 * from OnGUI to OnRemoveMap.
 */
using System;
using UnityEngine;

using TorvaTia;

public class MapsViewController : GUIViewControllerTabletop, IMapsViewController, IPoppedOverViewController
{
    /// <summary>
    /// Controls whether the user can interact with the new map button and the maps in the collection.
    /// </summary>
    public bool UserInteractionIsEnabled
    {
        set
        {
            ZalraDor.SafeDebug.Log("Maps view controller user interaction enabled: " + value);
            // Write-only: each value is forwarded to the view and not stored here.
            mapsView.UserInteractionEnabled = value;
        }
    }

    IAccountManager accountManager;
    IEditMapInCollectionPopoverViewController editMapPopoverController;
    IMapsView mapsView;
    IPhotos photosPicker;
    ISceneManager sceneManager;

    AssetCollections<MapAsset> maps;
    /// <summary>
    /// Index of the pressed map within the user section, written in OnGUI and read by OnRemoveMap.
    /// </summary>
    int mapBeingEditedItem;

    public MapsViewController(IMapsView mapsView,
        IViewControllerFactoryTabletop viewControllerFactory,
        IPhotos photosPicker,
        ISceneManager sceneManager,
        AssetCollections<MapAsset> maps,
        IAccountManager accountManager)
        : base(mapsView, viewControllerFactory)
    {
        this.accountManager = accountManager;
        this.mapsView = mapsView;
        mapsView.BackEvent += OnBack;
        mapsView.NewMapEvent += OnNewMap;
        mapsView.ReplaceMapEvent += OnReplaceMap;
        this.photosPicker = photosPicker;
        this.sceneManager = sceneManager;
        this.maps = maps;
        // The popover is created with this controller passed in, and its RemoveEvent is
        // unsubscribed again in UnsubscribeFromAllEvents.
        editMapPopoverController = viewControllerFactory.CreateEditMapInCollectionPopoverViewController(this);
        editMapPopoverController.RemoveEvent += OnRemoveMap;
        DraleVik.AnalyticsBridge.LogEvent("MapsView");
    }

    /// <summary>
    /// Override OnGUI to perform all the sub-GUI application.
    /// </summary>
    public override IViewController OnGUI()
    {
        IViewController result = base.OnGUI();

        // Pass down the "pressed on editable map" bool to the edit map popover controller.
        int index;
        bool pressedOnEditableMap = false;
        // The pressed item is read only while the popover is closed. This keeps mapBeingEditedItem
        // fixed while the popover is open, so OnRemoveMap removes the map the popover was opened
        // for.
        if (!editMapPopoverController.IsPopped)
        {
            pressedOnEditableMap = mapsView.PressedOnEditableMap(out index, out mapBeingEditedItem);
        }

        // Pass value down to edit popover controller.
        editMapPopoverController.OnGUI(pressedOnEditableMap);

        return result;
    }

    public override void Update()
    {
        base.Update();

        editMapPopoverController.Update();
    }

    private void OnBack(object sender, EventArgs e)
    {
        ZalraDor.SafeDebug.Log("MapsViewController.OnBack()");
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
    }

    private void OnNewMap(object sender, RectEventArgs re)
    {
        ZalraDor.SafeDebug.Log("OnNewMap()");
        photosPicker.PickMapPhotoFromRect(re.Rect,
                                          new photoPickedDelegate(OnPhotosPickFinished),
                                          new photoPickingDelegate(OnPhotosPickError),
                                          new photoPickingDelegate(OnPhotosPickCancelled));
    }

    private void OnRemoveMap(object sender, System.EventArgs e)
    {
        ZalraDor.SafeDebug.Log("OnRemoveMap()");
        // The stored index is turned into an asset ID within the user section only.
        Guid id = maps.AssetIDOfItemInCollection(mapBeingEditedItem, (int)AssetCollections<MapAsset>.Section.User);
        // Removal is asynchronous. The user collection is saved from the completion callback,
        // after BeginRemove has finished.
        maps.BeginRemove(id, accountManager.IsLoggedIn, () => {
            OnMapRemoved();
        });
    }

    private void OnMapRemoved()
    {
        maps.SaveUserCollectionAsync();
    }

    private void OnReplaceMap(object sender, ReplaceMapEventArgs me)
    {
        ZalraDor.SafeDebug.Log("MapsViewController.onReplaceMap()");

        // Unload unused assets and perform a garbage collection to minimize memory spikes when loading assets.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // Request the new map.
        sceneManager.ReplaceMap(me, true, true, true);

        // Go to the playing main view.
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
    }

    /// <summary>
    /// The picker's file path and width fraction are passed unchanged to the controller built by
    /// CreateLoadingNewMapViewController.
    /// </summary>
    private void OnPhotosPickFinished(string filePath, float widthFraction)
    {
        // Create loading new map view and go to it.
        nextViewController = viewControllerFactoryTabletop.CreateLoadingNewMapViewController(filePath, widthFraction);
        nextViewController.StartTransitionInFromRight();
        StartTransitionOutBeneath();
    }

    private void OnPhotosPickError(string message)
    {
        ZalraDor.SafeDebug.LogError(message);
        // The alert puts two line breaks between the fixed text and the picker's message.
        ShowAlertView("An error occurred when picking the image for the new map." + Environment.NewLine + Environment.NewLine + message);
    }

    /// <summary>
    /// Cancelling the picker does nothing, so the maps view stays as it is.
    /// </summary>
    private void OnPhotosPickCancelled(string message)
    {
    }

    protected override void UnsubscribeFromAllEvents()
    {
        // Mirrors the four subscriptions made in the constructor, including the popover's
        // RemoveEvent.
        base.UnsubscribeFromAllEvents();
        mapsView.BackEvent -= OnBack;
        mapsView.NewMapEvent -= OnNewMap;
        mapsView.ReplaceMapEvent -= OnReplaceMap;
        editMapPopoverController.RemoveEvent -= OnRemoveMap;
    }
}
