/*
 * Controls the log-in screen. Back returns to the playing main view, and the Google button starts
 * a log-in and moves to the logging-in view. Update redirects by itself to the automatic log-in
 * view or the account view when the account manager reports either state.
 */
using System;
using UnityEngine;

using TorvaTia;
using ZalraDor;

namespace DraleVik
{
    public class LogInViewController : GUIViewControllerTabletop, IViewController
    {
        IAccountManager accountManager;
        ILogInView logInView;

        public LogInViewController(ILogInView theView,
            IViewControllerFactoryTabletop theViewControllerFactory,
            IAccountManager accountManager)
            : base(theView, theViewControllerFactory)
        {
            this.accountManager = accountManager;
            this.logInView = theView;

            logInView.BackEvent += OnBack;
            logInView.LogInWithGoogle += OnLogInWithGoogle;
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            this.logInView.BackEvent -= OnBack;
            this.logInView.LogInWithGoogle -= OnLogInWithGoogle;
        }

        private void OnBack(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
            nextViewController.StartTransitionInBeneath();
            StartTransitionOutToBottom();
        }

        private void OnLogInWithGoogle(object sender, EventArgs e)
        {
            SafeDebug.Log("OnLogIn()");
            // LogIn is requested before the logging-in view is created, so that view polls a
            // manager that has already started.
            accountManager.LogIn();
            nextViewController = viewControllerFactoryTabletop.CreateLoggingInViewController();
            this.nextViewController.StartTransitionInFromRight();
            StartTransitionOutBeneath();
        }

        public override void Update()
        {
            base.Update();

            // Once a handler or an earlier frame has chosen a next controller, Update stops here,
            // so the automatic checks never replace that choice.
            if (this.nextViewController != null)
            {
                return;
            }

            // Automatic log-in is tested before IsLoggedIn, so while it runs the automatic view
            // wins even if the manager also reports logged in.
            if (this.accountManager.LoggingInAutomatically)
            {
                this.nextViewController = this.viewControllerFactoryTabletop.CreateLoggingInAutomaticallyViewController();
                this.nextViewController.StartTransitionInFromRight();
                this.StartTransitionOutBeneath();
            }

            else if (this.accountManager.IsLoggedIn)
            { 
                this.nextViewController = this.viewControllerFactoryTabletop.CreateAccountViewController(true);
                this.nextViewController.StartTransitionInFromRight();
                this.StartTransitionOutBeneath();
            }
        }
    }
}
