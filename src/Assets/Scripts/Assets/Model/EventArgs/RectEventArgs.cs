/*
 * EventArgs wrapper for a single Rect that is read-only after construction.
 */
using System;
using UnityEngine;
namespace TorvaTia
{
    public class RectEventArgs : EventArgs
    {
        private Rect rect;

        public RectEventArgs(Rect rect)
        {
            this.rect = rect;
        }

        public Rect Rect { get { return this.rect; } }
    }
}
