// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no Java here, so calls do nothing and return blank values (Unity engine replacement for running the game outside Unity).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className ?? "";
        }

        static T Blank<T>(string className)
        {
            Type t = typeof(T);
            if (t == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className);
            }
            if (t == typeof(AndroidJavaClass))
            {
                return (T)(object)new AndroidJavaClass(className);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Blank<FieldType>(m_className + "." + fieldName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
