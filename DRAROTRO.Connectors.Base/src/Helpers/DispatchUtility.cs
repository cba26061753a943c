using System;
using System.Reflection;

namespace DRAROTRO.Connectors.Base.Helpers
{
    /// <summary>
    /// Late-bound access to an object's type and members.
    /// </summary>
    public static class DispatchUtility
    {
        /// <summary>
        /// The object's type; null for a null object unless throwIfNotFound is set.
        /// </summary>
        public static Type GetType(object obj, bool throwIfNotFound)
        {
            if (obj == null && throwIfNotFound)
                throw new ArgumentNullException(nameof(obj));
            return obj?.GetType();
        }

        /// <summary>
        /// Reads a property or field, or calls a method, by name.
        /// </summary>
        public static object Invoke(object obj, string memberName, object[] args)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase
                | BindingFlags.GetProperty | BindingFlags.GetField | BindingFlags.InvokeMethod;
            return obj.GetType().InvokeMember(memberName, flags, null, obj, args);
        }
    }
}
