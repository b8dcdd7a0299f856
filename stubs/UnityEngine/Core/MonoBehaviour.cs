// Stand-in for Unity's UnityEngine.MonoBehaviour: lifecycle state for the frame loop, coroutines, Invoke, print.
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

        public bool useGUILayout { get; set; } = true;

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
            if (!active) PlayerLoop.StopCoroutinesOf(this, null);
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
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = PlayerLoop.InvokeByName(this, methodName, value) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutinesOf(this, co => co.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutinesOf(this, co => co == routine); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutinesOf(this, co => co.m_MethodName == methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutinesOf(this, null); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
