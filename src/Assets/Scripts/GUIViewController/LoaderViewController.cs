/*
 * Drives the screen that waits for the main OBB expansion file. The view's Start event asks the
 * Google Play downloader to fetch the file, and Quit sends the app task to the back. Update
 * switches instantly to the loading view once the file is present. Handlers added in the
 * constructor are removed in UnsubscribeFromAllEvents.
 */
using System;
using UnityEngine;

using TorvaTia;

namespace DraleVik
{
    public class LoaderViewController : GUIViewController
    {
        IAndroidHelper androidHelper;
        ILoaderView loaderView;
        IGooglePlayDownloader googlePlayDownloader;

        public LoaderViewController(ILoaderView theView,
            IViewControllerFactory theViewControllerFactory,
            IGooglePlayDownloader googlePlayDownloader,
            IAndroidHelper androidHelper)
            : base(theView, theViewControllerFactory)
        {
            this.androidHelper = androidHelper;
            this.googlePlayDownloader = googlePlayDownloader;

            loaderView = theView;

            loaderView.StartEvent += OnStart;
            loaderView.QuitEvent += OnQuit;
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            loaderView.StartEvent -= OnStart;
            loaderView.QuitEvent -= OnQuit;
        }

        private void OnStart(object sender, EventArgs e)
        {
            googlePlayDownloader.FetchOBB();
        }

        private void OnQuit(object sender, EventArgs e)
        {
            androidHelper.MoveTaskToBack();
        }

        public override void Update()
        {
            base.Update();

            // Checked every frame, so the switch happens whether the file arrived through FetchOBB
            // or was already on the device.
            if (googlePlayDownloader.MainOBBFileIsPresent())
            {
                nextViewController = viewControllerFactory.CreateLoadingViewController();
                nextViewController.StartTransitionInInstant();
                StartTransitionOutInstant();
            }
        }
    }
}
