// Stands in for the engine's bridge to Java on Android (AndroidJavaClass / AndroidJavaObject).
// A Java class is looked up by the last part of its name among the stand-in classes of this
// assembly (e.g. "com.unity3d.player.UnityPlayer" -> UnityPlayer in stubs/Android); a Java object is
// the stand-in object it wraps, and Call runs the method of that name by reflection.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly object _target;

        internal AndroidJavaObject(object target)
        {
            _target = target;
        }

        public void Call(string methodName, params object[] args)
        {
            foreach (MethodInfo m in _target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    m.Invoke(_target, args);
                    return;
                }
            }
            throw new MissingMethodException(_target.GetType().Name, methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly Type _type;

        public AndroidJavaClass(string className) : base(null)
        {
            _type = typeof(AndroidJavaClass).Assembly.GetType(className.Substring(className.LastIndexOf('.') + 1));
            if (_type == null) throw new TypeLoadException(className);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value;
            FieldInfo f = _type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f != null)
            {
                value = f.GetValue(null);
            }
            else
            {
                PropertyInfo p = _type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
                if (p == null) throw new MissingFieldException(_type.Name, fieldName);
                value = p.GetValue(null);
            }
            if (value is T || typeof(T) != typeof(AndroidJavaObject)) return (T)value;
            return (T)(object)new AndroidJavaObject(value);
        }
    }
}
