/*
 * Shows a log-in error message. When the view raises BackEvent, it returns to the log-in view,
 * which slides in beneath while this view leaves to the right. The handler is removed again in
 * UnsubscribeFromAllEvents.
 */
using System;
using UnityEngine;

using TorvaTia;

namespace DraleVik
{
    public class LogInErrorViewController : GUIViewControllerTabletop
    {
        IBackView backView;

        public LogInErrorViewController(IBackView theView, IViewControllerFactoryTabletop theViewControllerFactory)
            : base(theView, theViewControllerFactory)
        {
            this.backView = theView;
            this.backView.BackEvent += OnBack;
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            this.backView.BackEvent -= OnBack;
        }

        private void OnBack(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
            nextViewController.StartTransitionInBeneath();
            StartTransitionOutToRight();
        }
    }
}
