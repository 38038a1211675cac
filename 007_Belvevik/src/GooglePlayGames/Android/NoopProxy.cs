/*
 * Stands in for a Java interface on Android: each call arriving through either Invoke overload is
 * logged at debug level with the interface and method name, and answered with null.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Android {
    internal class NoopProxy : AndroidJavaProxy {
        string mInterfaceClass;
        internal NoopProxy(string javaInterfaceClass) : base(javaInterfaceClass) {
            mInterfaceClass = javaInterfaceClass;
        }

        public override AndroidJavaObject Invoke(string methodName, object[] args) {
            Logger.d("NoopProxy for " + mInterfaceClass + " got call to " + methodName);
            return null;
        }

        public override AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) {
            Logger.d("NoopProxy for " + mInterfaceClass + " got call to " + methodName);
            return null;
        }
    }
}
