/*
 * Wraps the popover for a miniature in the collection and re-raises its view's remove event as
 * RemoveEvent. The press timing, drawing and dismissal all come from the base popover controller.
 */
using System;
using UnityEngine;
using TorvaTia;
using VTResources;
using ZalraDor;

namespace DraleVik
{   
    public class EditMiniInCollectionPopoverViewController : PopoverViewController, TorvaTia.IEditMiniInCollectionPopoverViewController
    {
		private IEditMiniInCollectionPopoverView editMiniInCollectionPopoverView;
        
        public EditMiniInCollectionPopoverViewController(IEditMiniInCollectionPopoverView editMiniInCollectionPopoverView, IPoppedOverViewController parent)
        : base(editMiniInCollectionPopoverView, parent)
        {
            this.editMiniInCollectionPopoverView = editMiniInCollectionPopoverView;
            this.editMiniInCollectionPopoverView.RemoveEvent += OnRemoveMiniature;
        }
        /// <summary>
        /// MiniaturesViewController subscribes to this event. It removes the mini whose group and
        /// item it stored when the popover opened.
        /// </summary>
        public event GUIEventHandler RemoveEvent;
        
        private void OnRemoveMiniature(object sender, EventArgs e)
        {
            SafeDebug.Log("OnRemoveMiniature inside popovercontroller");
            // When nobody is subscribed, the press is only logged and nothing is removed.
            if (RemoveEvent != null)
            {
                RemoveEvent(this, EventArgs.Empty);
            }
        }
        
        protected override void UnsubscribeFromAllEvents()
        {
            // The view handler is removed here because the base method has nothing of its own to
            // detach.
            editMiniInCollectionPopoverView.RemoveEvent -= OnRemoveMiniature;
            
            base.UnsubscribeFromAllEvents();
        }
    }
}
