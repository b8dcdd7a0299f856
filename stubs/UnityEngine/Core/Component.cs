// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject; Behaviour adds enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = GameObject.s_Constructing;
        }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.transform; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        internal override string GetNameInternal() { return ReferenceEquals(m_GameObject, null) ? base.GetNameInternal() : m_GameObject.name; }
        internal override void SetNameInternal(string value)
        {
            if (ReferenceEquals(m_GameObject, null)) base.SetNameInternal(value); else m_GameObject.name = value;
        }

        // Legacy Unity 4 shortcut.
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        // Engine hook for Instantiate: after the fields were copied by reflection, a component may deep-copy its own state.
        // remap maps an object of the template to its counterpart in the clone (others are returned unchanged).
        internal virtual void OnCloned(Component source, Func<object, object> remap) { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (!ReferenceEquals(mb, null)) mb.UpdateActivation();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; }
        }
    }
}
