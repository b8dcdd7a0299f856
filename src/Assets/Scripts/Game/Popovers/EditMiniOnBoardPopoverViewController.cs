/*
 * Wraps the popover for a miniature placed on the board. It re-raises its view's remove event as
 * RemoveMiniatureEvent. It also exposes NoManipulation, which tells callers whether the popover is
 * in its input or dismissal states.
 */
using System;
using UnityEngine;
using TorvaTia;
using VTResources;
using ZalraDor;

namespace DraleVik
{   
    public class EditMiniOnBoardPopoverViewController : PopoverViewController, TorvaTia.IEditMiniOnBoardPopoverViewController
    {
		public event GUIEventHandler RemoveMiniatureEvent;

		private IEditMiniOnBoardPopoverView editPopover;

        public EditMiniOnBoardPopoverViewController(IEditMiniOnBoardPopoverView editPopover, IPoppedOverViewController parent)
		: base(editPopover, parent)
        {
			this.editPopover = editPopover;
			this.editPopover.RemoveEvent += OnRemoveMiniature;
		}
        
        /// <summary>
        /// This is true from when the popover becomes ready for input until dismissal completes: in
        /// PoppedAndReadyForInput, Dismissing and DismissingWaitingForNextFrame. It is false while
        /// idle, waiting, emerging or in the first popped frames.
        /// </summary>
        public bool NoManipulation
        {
            get
            {
                switch (popoverState)
                {
                case ePopoverState.PoppedAndReadyForInput:
                case ePopoverState.Dismissing:
                case ePopoverState.DismissingWaitingForNextFrame:
                    return true;
                default:
                    return false;
                }
            }
        }

        private void OnRemoveMiniature(object sender, EventArgs e)
        {
			SafeDebug.Log("Popover controller .OnRemoveMiniature()");

			// Without a subscriber, the remove press is only logged.
			if (RemoveMiniatureEvent != null)
            {
				RemoveMiniatureEvent(this, EventArgs.Empty);
            }
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();

			editPopover.RemoveEvent -= OnRemoveMiniature;
        }
    }
}
