// Stand-in for the Unity engine: calls a script's message method by name, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Calls the most derived method of that name, whatever its access; an exception is logged,
        /// as Unity does, and the caller goes on. A script without the method is skipped.
        /// </summary>
        internal static void Send(Object target, string message)
        {
            MethodInfo method = Find(target.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Calls the most derived method of that name taking one parameter of the argument's type
        /// (as OnTriggerEnter(Collider) or OnCollisionEnter(Collision)); the same rules as above.
        /// </summary>
        internal static void Send(Object target, string message, object argument)
        {
            MethodInfo method = Find(target.GetType(), message, argument.GetType());
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo Find(Type type, string message, Type argumentType = null)
        {
            string key = type.AssemblyQualifiedName + ":" + message + (argumentType == null ? "" : "(" + argumentType.FullName + ")");
            MethodInfo method;
            lock (s_methods)
            {
                if (!s_methods.TryGetValue(key, out method))
                {
                    for (Type t = type; method == null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            ParameterInfo[] parameters = m.GetParameters();
                            bool matches = argumentType == null ? parameters.Length == 0 : parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argumentType);
                            if (m.Name == message && matches)
                            {
                                method = m;
                                break;
                            }
                        }
                    }
                    s_methods[key] = method;
                }
            }
            return method;
        }
    }
}
