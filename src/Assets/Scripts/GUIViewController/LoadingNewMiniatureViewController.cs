/*
 * Shows a loading screen while a picked miniature image is read from storage with clamped
 * wrapping. On success it hands the texture and file name to the new-miniature view; on failure it
 * shows an error view whose delegate builds the maps view. The load starts after the first drawn
 * frame through the IntermediateViewController hook, and each step writes a debug log line.
 */
using UnityEngine;
using ZalraDor;

public class LoadingNewMiniatureViewController : TorvaTia.IntermediateViewController
{
    private string filename;
    private IStorage storage;
    private IViewControllerFactoryTabletop viewControllerFactoryTabletop;

    public LoadingNewMiniatureViewController(
        IView theView,
        IViewControllerFactoryTabletop viewControllerFactoryTabletop,
        string filename,
        IStorage storage)
        : base(
        theView,
        viewControllerFactoryTabletop)
    {
        SafeDebug.Log("LoadingNewMiniatureViewController()");

        this.filename = filename;
        this.storage = storage;
        // Kept separately because the base holds the same object only as IViewControllerFactory.
        // This object serves both the tabletop creators and CreateErrorViewController.
        this.viewControllerFactoryTabletop = viewControllerFactoryTabletop;
    }

    protected override void DoTaskOnceAfterGUIWasShown()
    {
        base.DoTaskOnceAfterGUIWasShown();

        SafeDebug.Log("LoadingNewMiniatureViewController.DoTaskOnceAfterGUIWasShown()");

        // Load the image from the file path...
        storage.LoadTextureFromFileAsync(
            filename,
            TextureWrapMode.Clamp,
            miniTex => {
                Next(miniTex);
            }, (errorDescription => {
                ShowError(errorDescription);
            })
        );
    }

    /// <summary>
    /// The texture comes straight from the load callback and is not stored on the controller.
    /// </summary>
    private void Next(Texture2D miniTex)
    {
        SafeDebug.Log("LoadingNewMiniatureViewController.Next()");

        // Go to the new miniature view.
        nextViewController = viewControllerFactoryTabletop.CreateNewMiniatureViewController(miniTex, filename);
        nextViewController.StartTransitionInFromRight();
        StartTransitionOutBeneath();
    }

    private void ShowError(string errorDescription)
    {
        SafeDebug.Log("LoadingNewMiniatureViewController.ShowError()");

        // If there were any problems during the load, show an error.
        nextViewController = viewControllerFactory.CreateErrorViewController(
            () => viewControllerFactoryTabletop.CreateMapsViewController(),
            "New Miniature Load Error",
            "An error occurred when loading the new miniature image. " + errorDescription
            );
        nextViewController.StartTransitionInFromBottom();
        StartTransitionOutBeneath();
    }
}
