/*
 * Attribute whose constructor takes a Type and keeps it in a private field.
 */
using System;

namespace Cymetec
{
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        private Type type;
        public MonoPInvokeCallbackAttribute(Type t) { type = t; }
    }

}
