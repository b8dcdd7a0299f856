/*
 * Wraps a map-editing popover view and re-raises the view's remove event as its own RemoveEvent,
 * with itself as sender. Popping, drawing and dismissal come from the base popover controller.
 */
using System;
using UnityEngine;
using TorvaTia;
using VTResources;
using ZalraDor;

namespace DraleVik
{   
    public class EditMapInCollectionPopoverViewController : PopoverViewController, TorvaTia.IEditMapInCollectionPopoverViewController
    {
		private IEditMapInCollectionPopoverView editMapPopoverView;
        
        public EditMapInCollectionPopoverViewController(IEditMapInCollectionPopoverView editMapPopoverView, IPoppedOverViewController parent)
        : base(editMapPopoverView, parent)
        {
            this.editMapPopoverView = editMapPopoverView;
            this.editMapPopoverView.RemoveEvent += OnRemoveMap;
        }
        public event GUIEventHandler RemoveEvent;
		
        private void OnRemoveMap(object sender, EventArgs e)
        {
            SafeDebug.Log("EditMapInCollectionPopoverViewController.OnRemoveMap()");
            
            // With no subscribers, a remove press is only logged.
            if (RemoveEvent != null)
            {
                RemoveEvent(this, EventArgs.Empty);
            }
        }
        
        protected override void UnsubscribeFromAllEvents()
        {
            // Detaches from the view before the base cleanup, which does nothing itself.
            editMapPopoverView.RemoveEvent -= OnRemoveMap;
            
            base.UnsubscribeFromAllEvents();
        }
    }
}
