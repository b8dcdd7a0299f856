/*
 * Meets the miniature reactor contract by invoking each method's onComplete synchronously, before
 * the method returns, without reading the miniature, view IDs, names or the tabletop controller.
 * Because completion is immediate, any continuation chained on onComplete runs on the caller's own
 * stack. The same holds for the batch and overloaded forms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bugs
{
    internal class MiniatureReactor : IMiniatureReactor
    {
        /// <summary>
        /// Declared to satisfy the interface; no method in this class raises it, so subscribers
        /// never receive lock notifications from here.
        /// </summary>
        public event Action<Guid, bool> LockChanged;

        public void AddAsync(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete)
        {
            // onComplete is invoked without a null check, here and in every other method of this
            // class, so passing null throws NullReferenceException at this point.
            onComplete();
        }

        public void Lock(Guid guid, bool locked, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void Lock(int viewID, bool locked, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveAllAsync(ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveAsync(int photonViewID, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RenameAsync(Guid guid, string escapedName, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RenameAsync(int photonViewID, string escapedName, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        /// <summary>
        /// Leaves all labels where they are and only signals completion.
        /// </summary>
        public void RepositionLabels(ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveManyAsync(List<IMiniature> mini, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveManyAsync(int[] viewIDs, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveMany(List<IMiniature> mini, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }

        public void RemoveMany(int[] viewIDs, ITabletopController tabletopController, Action onComplete)
        {
            onComplete();
        }
    }
}
