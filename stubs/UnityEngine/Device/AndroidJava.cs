// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass: calls are dispatched by Java class name to the small C# device stand-ins in DeviceSide.cs; unknown calls are logged and answer default values; nothing throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        internal JavaStandIn m_Instance;   // null for a class (static side only)

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Instance = JavaClasses.New(className, args ?? new object[0]);
        }

        internal AndroidJavaObject(string className, JavaStandIn instance, bool isClass)
        {
            m_ClassName = className;
            m_Instance = isClass ? null : instance;
        }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object result = null;
            bool known = m_Instance != null && m_Instance.TryCall(methodName, Unwrap(args), out result);
            // Unity throws an AndroidJavaException for a method it cannot find instead of logging.
            if (!known) JavaClasses.Unknown(m_ClassName, methodName);
            return Convert<ReturnType>(result, known);
        }

        public void CallStatic(string methodName, params object[] args) { CallStatic<object>(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result;
            bool known = JavaClasses.TryCallStatic(m_ClassName, methodName, Unwrap(args), out result);
            if (!known) JavaClasses.Unknown(m_ClassName, methodName);
            return Convert<ReturnType>(result, known);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            object value = null;
            bool known = m_Instance != null && m_Instance.Fields.TryGetValue(fieldName, out value);
            if (!known) JavaClasses.Unknown(m_ClassName, fieldName);
            return Convert<FieldType>(value, known);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value;
            bool known = JavaClasses.TryGetStatic(m_ClassName, fieldName, out value);
            if (!known) JavaClasses.Unknown(m_ClassName, fieldName);
            return Convert<FieldType>(value, known);
        }

        /// <summary>
        /// Does nothing. Unity's Dispose releases the Java reference the object holds.
        /// </summary>
        public void Dispose() { }

        static object[] Unwrap(object[] args)
        {
            if (args == null) return new object[0];
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject o = args[i] as AndroidJavaObject;
                result[i] = o != null ? (object)o.m_Instance : args[i];
            }
            return result;
        }

        // Java objects come back wrapped; an unknown call that should give an object gives an empty one, so chained calls go on.
        static T Convert<T>(object value, bool known)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                JavaStandIn instance = value as JavaStandIn;
                if (instance != null) return (T)(object)new AndroidJavaObject(instance.ClassName, instance, false);
                if (!known) return (T)(object)new AndroidJavaObject("unknown", new JavaStandIn("unknown"), false);
                return default(T);
            }
            if (value == null) return default(T);
            if (value is T) return (T)value;
            try
            {
                return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null, true) { }
    }
}
