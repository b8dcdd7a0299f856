// Stand-in for Unity's UnityEngine.MonoBehaviour: lifecycle state for the frame loop, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnabledState;   // OnEnable delivered and not yet followed by OnDisable
        internal bool m_Started;
        internal bool m_StartQueued;

        // Brings Awake / OnEnable / OnDisable up to date with enabled and activeInHierarchy.
        internal void UpdateActivation()
        {
            if (m_Destroyed || ReferenceEquals(m_GameObject, null)) return;
            if (PlayerLoop.SceneLoading)
            {
                PlayerLoop.DeferActivation(this);
                return;
            }
            bool active = m_GameObject.activeInHierarchy;
            if (active && !m_Awoken)
            {
                m_Awoken = true;
                PlayerLoop.CallMessage(this, "Awake");
                if (m_Destroyed) return;
                active = m_GameObject.activeInHierarchy;
            }
            bool shouldBeEnabled = active && m_Enabled && !m_Destroyed;
            if (shouldBeEnabled && !m_EnabledState)
            {
                m_EnabledState = true;
                if (!m_Started) PlayerLoop.QueueStart(this);
                PlayerLoop.CallMessage(this, "OnEnable");
            }
            else if (!shouldBeEnabled && m_EnabledState)
            {
                m_EnabledState = false;
                PlayerLoop.CallMessage(this, "OnDisable");
            }
            if (!active) PlayerLoop.StopCoroutinesOf(this);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }
    }
}
