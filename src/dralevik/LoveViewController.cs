/*
 * Shows a static screen whose only action is Back. The handler returns to the playing main view,
 * which slides in beneath while this view moves out to the bottom, and it is unsubscribed again in
 * UnsubscribeFromAllEvents.
 */
using System;
using UnityEngine;

using TorvaTia;

namespace DraleVik
{
    public class LoveViewController : GUIViewControllerTabletop
    {
        ILoveView loveView;

        public LoveViewController(ILoveView loveView, IViewControllerFactoryTabletop theViewControllerFactory)
            : base(loveView, theViewControllerFactory)
        {
            this.loveView = loveView;
            this.loveView.BackEvent += OnBack;
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            this.loveView.BackEvent -= OnBack;
        }

        private void OnBack(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
            nextViewController.StartTransitionInBeneath();
            StartTransitionOutToBottom();
        }
    }
}
