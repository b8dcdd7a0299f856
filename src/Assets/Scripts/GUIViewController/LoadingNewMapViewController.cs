/*
 * Shows a loading screen while a picked map image is read from storage with clamped wrapping. On
 * success it moves to the new-map view with the texture, file name and width fraction; on failure
 * it shows an error view tied to the maps list. The load starts only after the GUI has been drawn
 * once, through the IntermediateViewController hook.
 */
using UnityEngine;
using ZalraDor;

public class LoadingNewMapViewController : TorvaTia.IntermediateViewController
{
    private string filename;
    private float mapWidthFraction;
    private Texture2D mapTexture;
    private bool proceedingToNextView;
    private IStorage storage;
    private IViewControllerFactoryTabletop viewControllerFactoryTabletop;

    public LoadingNewMapViewController(
        IView theView,
        IViewControllerFactoryTabletop viewControllerFactory,
        string mapFilename,
        float mapWidthFraction,
        IStorage storage)
        : base(theView, viewControllerFactory)
    {
        this.filename = mapFilename;
        this.mapWidthFraction = mapWidthFraction;
        this.storage = storage;
        // The same factory is also kept under its tabletop interface, because the base stores it
        // only as IViewControllerFactory and the tabletop creators are needed here.
        viewControllerFactoryTabletop = viewControllerFactory;
    }

    protected override void DoTaskOnceAfterGUIWasShown()
    {
        base.DoTaskOnceAfterGUIWasShown();

        // Load the image from the file path...
        this.storage.LoadTextureFromFileAsync(
            filename,
            TextureWrapMode.Clamp,
            (tex => {
            AssignMapTexture(tex);
            Next();
        }), (errorDescription => {
            ShowError(errorDescription);
        }));
    }

    private void AssignMapTexture(Texture2D tex)
    {
        this.mapTexture = tex;
    }

    private void Next()
    {
        // This guard lets Next act only once, so a repeated success callback does not build a
        // second new-map controller.
        if (!proceedingToNextView)
        {
            proceedingToNextView = true;
            // Go to the new map view.
            nextViewController = viewControllerFactoryTabletop.CreateNewMapViewController(mapTexture, filename, mapWidthFraction);
            nextViewController.StartTransitionInFromRight();
            StartTransitionOutBeneath();
        }
    }

    /// <summary>
    /// Builds the error view from the general factory and hands it a delegate that creates the maps
    /// view, so no maps controller is created at this point. The error slides in from the bottom
    /// while this view moves out beneath.
    /// </summary>
    private void ShowError(string errorDescription)
    {
        // If there were any problems during the load, show an error.
        nextViewController = viewControllerFactory.CreateErrorViewController(
            () => viewControllerFactoryTabletop.CreateMapsViewController(),
            "New Map Load Error",
            "An error occurred when loading the new map image. " + errorDescription);

        nextViewController.StartTransitionInFromBottom();
        StartTransitionOutBeneath();
    }
}
