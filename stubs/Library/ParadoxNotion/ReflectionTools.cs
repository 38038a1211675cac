// Stand-in for ParadoxNotion's ReflectionTools (not the real library): property lookup by name.
using System;
using System.Reflection;

namespace ParadoxNotion
{
    public static class ReflectionTools
    {
        /// <summary>
        /// The public or non-public instance or static property of that name, or null.
        /// </summary>
        public static PropertyInfo RTGetProperty(Type type, string name)
        {
            return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
