// Stand-in for the Unity engine's Android Java bridge (not the real engine): there is no Java VM here, so every call does nothing and answers the type's default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args) { }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

        public void CallStatic(string methodName, params object[] args) { }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }

        public void Set<FieldType>(string fieldName, FieldType val) { }

        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }

        public void SetStatic<FieldType>(string fieldName, FieldType val) { }

        public IntPtr GetRawObject() { return IntPtr.Zero; }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }

        public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) { return null; }
    }
}
