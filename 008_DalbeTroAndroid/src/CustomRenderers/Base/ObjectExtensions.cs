/*
 * Invokes a method chosen by name and by the runtime types of the arguments, using reflection. It
 * searches the object's type and then its base types for a public or non-public, static or
 * instance match.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DalbeTro.Android.CustomRenderers.Base
{
    
    public static class ObjectExtensions
    {
        public static object InvokeMethod(this object obj, string methodName, params object[] methodParams)
        {
            // A null parameter array means no arguments. A null element in the array throws when
            // GetType is called on it.
            Type[] types = methodParams?.Select(p => p.GetType())?.ToArray() ?? new Type[] { };

            BindingFlags methodType = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;

            MethodInfo method = null;
            for (Type type = obj.GetType(); method == null && type != null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, methodType, Type.DefaultBinder, types, null);
            }

            // Returns null when no method matched, and also when the matched method returns void.
            return method?.Invoke(obj, methodParams);
        }
    }
}
