using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// You can't start a coroutine on a gameobject that is currently inactive. However it does work for components if the owning gameobject is also inactive.
    /// Anyone attempting to start a coroutine on a gameobject A should instead start the coroutine on any behaviour on gameobject A's ancestor.
    /// Then that ancestor can keep any parameters the coroutine wants to set on the object A in a list of parameters, and initialize the object when enabled.
    /// This class fascilitates doing that. Inherit from this class instead of a monobehaviour to automatically save the coroutine in a list if the object is not active.
    /// When OnEnabled() is called, it starts all pending coroutines. If you override the OnEnabled() method, be sure to call base.OnEnable() !
    /// </summary>
    public class EnabledCoroutineMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Coroutines requested while inactive wait here in request order until the next OnEnable.
        /// </summary>
        Queue<IEnumerator> pendingCoroutines = new Queue<IEnumerator>();

        /// <summary>
        /// If you override this method, be sure to call base.OnEnable() !
        /// </summary>
        protected void OnEnable()
        {
            // Start any coroutines that were skipped earlier:
            while (pendingCoroutines.Count > 0)
            {
                // Each coroutine is removed before it starts, so a coroutine never starts twice
                // across repeated enables.
                StartCoroutine(pendingCoroutines.Dequeue());
            }
        }

        /// <summary>
        /// This will start the coroutine if gameObject is enabled, else it will just cache it and start it when gameObject is enabled.
        /// </summary>
        protected void StartCoroutineIfAndWhenEnabled(IEnumerator coroutine)
        {
            // Defers whenever the component is disabled or its GameObject is inactive. The
            // coroutine then runs on the next OnEnable, in the order it was queued.
            if (this.isActiveAndEnabled)
            {
                StartCoroutine(coroutine);
            }
            else
            {
                this.pendingCoroutines.Enqueue(coroutine);
            }
        }
    }
}
