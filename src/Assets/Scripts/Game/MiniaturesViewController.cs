/*
 * Controls the miniatures collection screen. It reacts to the view's add-to-board, new-miniature
 * and back events, and drives a long-press popover for removing a miniature. Each OnGUI frame it
 * asks the view which editable mini is pressed and stores that mini's group and item in fields.
 * The popover's remove event later reads those fields to find the asset to delete. A picked photo
 * leads to the loading screen for a new miniature, while add-to-board and back both return to the
 * playing view. UnsubscribeFromAllEvents detaches each handler the constructor attached, including
 * the one on the popover.
 */
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class MiniaturesViewController : GUIViewControllerTabletop, IMiniaturesViewController
{
	private IAccountManager accountManager;				// used when removing miniature

	// The popover
	IEditMiniInCollectionPopoverViewController editMiniPopoverController;
	
	private IAssetCollections<PortraitAsset> miniatureCollections;

	private IMiniaturesView miniaturesView;

	private IPhotos photosPicker;
	
	private	ISceneManager sceneManager;

	private ISettingsInfo settingsInfo;
    
	// Using these to remember which mini is being edited when returning from the popover

	private int miniBeingEditedGroup;
	private int miniBeingEditedItem;

	/// <summary>
	/// This property is write-only. The popover controller receives this instance as its parent,
	/// and through this property it disables view interaction once it pops and re-enables it
	/// whenever it clears.
	/// </summary>
	public bool UserInteractionIsEnabled
	{
		set
		{
			miniaturesView.UserInteractionEnabled = value;
		}
	}


	public MiniaturesViewController(IMiniaturesView miniaturesView, IViewControllerFactoryTabletop viewControllerFactory, IAssetCollections<PortraitAsset> miniatureCollections, IPhotos photosPicker, ISceneManager sceneManager, ISettingsInfo settingsInfo, IAccountManager accountManager)
		: base(miniaturesView, viewControllerFactory)
	{
		this.accountManager = accountManager;
		this.miniatureCollections = miniatureCollections;
		this.miniaturesView = miniaturesView;
		this.photosPicker = photosPicker;
		this.sceneManager = sceneManager;
		this.settingsInfo = settingsInfo;
		
		miniaturesView.AddBoardPieceEvent += OnAddBoardPiece;
		miniaturesView.NewMiniatureEvent += OnNewMiniature;
		miniaturesView.BackEvent += OnBack;

		miniBeingEditedGroup = 0;
		miniBeingEditedItem = 0;
		
		// This must come after miniaturesView is assigned. The popover's constructor calls Clear,
		// which sets UserInteractionIsEnabled here and so writes to the view.
		editMiniPopoverController = viewControllerFactory.CreateEditMiniInCollectionPopoverViewController(this);
		editMiniPopoverController.RemoveEvent += OnRemoveMiniature;

		DraleVik.AnalyticsBridge.LogEvent("MiniaturesView");
	}
	
	private void OnAddBoardPiece(object sender, AddBoardPieceEventArgs args)
	{
		SafeDebug.Log("MiniaturesViewController.OnAddBoardPiece()");
		
		nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
		nextViewController.StartTransitionInBeneath();
		StartTransitionOutToBottom();

		// When the setting is off, the name is blanked before the args reach the scene manager, so
		// the miniature is added without a name.
		if (!settingsInfo.NameMinisWhenAdding)
		{
			args.EscapedName = string.Empty;
		}
		
		sceneManager.AddMiniatureAtCameraTarget(args);
	}

	public override IViewController OnGUI()
	{
		// See if a miniature is to be popped over
		IViewController basevc = base.OnGUI();
		bool open = false;
		// The view is only queried while the popover is not popped, so the stored group and item
		// stay those of the mini that opened it. While popped, open stays false.
		if (!editMiniPopoverController.IsPopped)
		{
			open = miniaturesView.PressedOnEditableMini( out miniBeingEditedGroup, out miniBeingEditedItem);
		}
		// This runs every frame, whether or not a press started, because the popover advances its
		// own state machine here.
		editMiniPopoverController.OnGUI(open);
		return basevc;
		
	}
        
    private void OnNewMiniature(object sender, RectEventArgs re)
    {
        photosPicker.PickPortraitPhotoFromRect(re.Rect, OnPhotosPickFinished, OnPhotosPickError, OnPhotosPickCancelled);
    }

	private void OnRemoveMiniature( object sender, System.EventArgs e)
	{
		SafeDebug.Log("Need to remove miniature " + miniBeingEditedItem + " in group " + miniBeingEditedGroup);
		// The item goes first and the group second in this call. Both come from the last OnGUI
		// query of the view.
		Guid id = miniatureCollections.AssetIDOfItemInCollection( miniBeingEditedItem, miniBeingEditedGroup);
		miniatureCollections.BeginRemove( id, accountManager.IsLoggedIn, OnMiniatureRemoved);
	}

	private void OnMiniatureRemoved()
	{
		// The collection is saved only after the asynchronous removal reports completion.
		miniatureCollections.SaveUserCollectionAsync();
	}
    
    private void OnBack(object sender, EventArgs e)
    {
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
    }
    
    private void OnPhotosPickFinished(string filePath, float notUsed)
    {
        // The picked file's path becomes the source for the new miniature; the float argument is
        // ignored.
        nextViewController = viewControllerFactoryTabletop.CreateLoadingNewMiniatureViewController(filePath);
        nextViewController.StartTransitionInFromRight();
        StartTransitionOutBeneath();
    }
    
    private void OnPhotosPickError(string message)
    {
        SafeDebug.Log("OnPhotosPickError");
        
        ShowAlertView("An error occurred when picking the image for the new miniature. " + message);
    }
    
    private void OnPhotosPickCancelled(string message)
	{
        SafeDebug.Log("OnPhotosPickCancelled()");
	}

	public override void Update()
	{
		base.Update();
		// The popover's Update counts frames after dismissal, and that count must pass zero before
		// its DismissingWaitingForNextFrame state can clear. Without this call the popover would
		// stay in that state.
		editMiniPopoverController.Update();
	}
	
	protected override void UnsubscribeFromAllEvents()
	{
		base.UnsubscribeFromAllEvents();
		miniaturesView.AddBoardPieceEvent -= OnAddBoardPiece;
		miniaturesView.NewMiniatureEvent -= OnNewMiniature;
		miniaturesView.BackEvent -= OnBack;
		editMiniPopoverController.RemoveEvent -= OnRemoveMiniature;
	}
}
