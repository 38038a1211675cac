/*
 * Sends notification calls, Crash, a user-id setter and a crash-summary query through one shared
 * NativeServices object to a platform implementation. Callers use NativeServices.Instance. Each of
 * its public methods forwards to an implementation chosen on first use: NativeServicesAndroid when
 * running on Android, otherwise NativeServicesStub, whose methods do nothing and return null. The
 * Android class passes its calls to a Java CymetecPlatform object. It gets that object once
 * through the Java static getInstance and keeps it for later calls.
 */
using UnityEngine;

namespace Cymetec {
    /// <summary>
    /// The static constructor creates the only instance. The protected constructor means no other
    /// code can create one, apart from subclasses.
    /// </summary>
    public class NativeServices : INativeServices
    {
        private INativeServices servicesImpl = null;
        private static NativeServices instance = null;
        
        static NativeServices()
        {
            instance = new NativeServices();
        }
        
        protected NativeServices()
        {
        }
        
        public static NativeServices Instance
        {
            get { return instance; }
        }
        
        private INativeServices Impl
        {
            get 
            { 
                // The platform's implementation (Android's, else the stub) is created lazily on first
                // use, not when the static constructor runs.
                if(servicesImpl == null)
                {
                    // Application.platform is checked only here, and every later call reuses the
                    // chosen object. The cast gives both branches of the conditional the interface
                    // type, which the conditional operator needs.
                    servicesImpl = Application.platform == RuntimePlatform.Android ? (INativeServices)new NativeServicesAndroid() : new NativeServicesStub();
                }
                return servicesImpl;
            }
        }
        
        /// <summary>
        /// Every public method goes through Impl, so the first call to any of them fixes the
        /// implementation for the rest of the run.
        /// </summary>
        public void TryToApproveNotifications()
        {
            Impl.TryToApproveNotifications();
        }
        
        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
        {
            Impl.ScheduleLocalPushNotification(msg, secondsUntilShown);
        }
        
        public void ClearLocalPushNotifications()
        {
            Impl.ClearLocalPushNotifications();
        }

        public void Crash()
        {
            Impl.Crash();
        }

        public void SetHockeyAppUserId(string userId)
        {
            Impl.SetHockeyAppUserId(userId);
        }

        /// <summary>
        /// Both implementations shown return null here, so callers must handle a null summary.
        /// </summary>
        public string GetExistingCrashSummary()
        {
            return Impl.GetExistingCrashSummary();
        }
    }

    /*------------------------------------------------------ANDROID-OPERATION-MAP------------------------------------------------------*/
    public class NativeServicesAndroid : INativeServices
    {
        /// <summary>
        /// Holds the Java CymetecPlatform singleton. It stays null until the
        /// CymetecPlatformSingleton property is first read.
        /// </summary>
        private AndroidJavaObject cymetecPlatformSingleton = null;
        
        private AndroidJavaObject CymetecPlatformSingleton
        {
            get
            {
                // The Java object is fetched on first access and cached. Later calls reuse the
                // same reference.
                if (cymetecPlatformSingleton == null)
                {
                    AndroidJavaClass javaClass = new AndroidJavaClass("com.cymetec.platform.CymetecPlatform");
                    // Calls the static getInstance method on the Java class and wraps the Java
                    // object it returns.
                    cymetecPlatformSingleton = javaClass.CallStatic<AndroidJavaObject>("getInstance");
                }
                return cymetecPlatformSingleton;
            }
        }
        
        /// <summary>
        /// Does nothing on Android.
        /// </summary>
        public void TryToApproveNotifications()
        {
        }
        
        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
        {
            // The object array gives the Java method its arguments in order: the message string,
            // then the delay in seconds as an int.
            CymetecPlatformSingleton.Call("scheduleLocalPushNotification", new object[] {msg, secondsUntilShown});
        }
        
        public void ClearLocalPushNotifications()
        {
            CymetecPlatformSingleton.Call("clearLocalPushNotifications");
        }

        public void Crash()
        {
            cymetecPlatformSingleton.Call("DoesntExist");            
        }

        public void ReportPreviousCrashesTitan()
        {
            // Not used on Android, we use the default Cymetec version
        }

        public void SetHockeyAppUserId(string userId)
        {
            CymetecPlatformSingleton.Call("setHockeyAppUserId", new object[] {userId});
        }

        public string GetExistingCrashSummary()
        {
            // Returns null on Android.
            return null;
        }
    }

    /*------------------------------------------------------STUB-OPERATION-MAP------------------------------------------------------*/
    public class NativeServicesStub : INativeServices
    {
        /// <summary>
        /// Every stub method is empty, and the summary getter returns null.
        /// </summary>
        public void TryToApproveNotifications()
        {
        }
        
        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown)
        {
        }
        
        public void ClearLocalPushNotifications()
        {
        }

        public void Crash()
        {
        }

        public void SetHockeyAppUserId(string userId)
        {
        }

        public string GetExistingCrashSummary()
        {
            return null;
        }
    }
}
