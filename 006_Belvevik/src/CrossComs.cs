/*
 * Wraps a Java helper object, fetched once in the static constructor on Android, and forwards
 * crash reporting, breadcrumbs, store links, device queries and sign-in token calls to it. Every
 * forwarding method checks the platform first and returns a fixed default elsewhere (true, false
 * or null), so no Java call is made off Android. AddUnresolvedExceptionHandler subscribes two
 * handlers, one for unhandled managed exceptions and one for Unity log messages. Both pass the
 * error details to the helper, and any failure of that call is caught and logged.
 */
using UnityEngine;

public class CrossComs
{
    /// <summary>
    /// Assigned only by the static constructor and only on Android, so it stays null on every other
    /// platform.
    /// </summary>
    private static AndroidJavaObject _plugin;

    //-------------------------------------------------------------------

    private static bool UnresolvedExceptionHandlerAdded = false;

    /// <summary>
    /// Overwritten by every Unity log message of any type, so it holds the stack of the most recent
    /// message, not only of the latest error.
    /// </summary>
    public static string lastStackTrace = string.Empty;


    public static void AddUnresolvedExceptionHandler()
    {
        // Also runs on WP8Player, where the static constructor does not assign _plugin.
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.WP8Player)
        {
            if (!UnresolvedExceptionHandlerAdded)
            {
                Debug.Log("[DEBUG:CODE] CrossComs: AddUnresolvedExceptionHandler");
                // Removing before adding means repeated subscriptions leave only one copy of each
                // handler in the invocation list.
                System.AppDomain.CurrentDomain.UnhandledException -= new System.UnhandledExceptionEventHandler(_OnUnresolvedExceptionHandler);
                System.AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(_OnUnresolvedExceptionHandler);
                UnityLogHandler.UnityLogTriggered -= _OnDebugLogCallbackHandler;
                UnityLogHandler.UnityLogTriggered += _OnDebugLogCallbackHandler;
                UnresolvedExceptionHandlerAdded = true;
            }
        }
    }

    //-------------------------------------------------------------------

    public static void LogHandledException(System.Exception e)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                // Any failure of the Java call, including a null _plugin, is logged to the Unity
                // console instead of propagating to the caller.
                _plugin.CallStatic("LogHandledException", e.Source, e.Message, e.StackTrace);
            }
            catch (System.Exception ex)
            {
                Debug.Log("LogHandledException error: " + ex.Message);
            }
        }
    }

    //-------------------------------------------------------------------

    static void _OnUnresolvedExceptionHandler(object sender, System.UnhandledExceptionEventArgs args)
    {
        // Returns without reporting anything when the event arguments or the thrown object are
        // null.
        if (args == null || args.ExceptionObject == null) return;
        // Only objects that are a System.Exception or any subclass of it pass, and other objects
        // return here.
        if (!(args.ExceptionObject is System.Exception)) return;

        try
        {
            System.Exception e = (System.Exception)args.ExceptionObject;
            Debug.Log("[EXCEPTION:CODE] CrossComs: _OnUnresolvedExceptionHandler: " + e.Message);
            // Terminating exceptions go to a separate Java method. Non-terminating ones reuse
            // LogHandledException, which checks the platform again.
            if (args.IsTerminating)
            {
                _plugin.CallStatic("LogUnhandledException", e.Source, e.Message, e.StackTrace);
            }
            else
            {
                LogHandledException(e);
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    static void _OnDebugLogCallbackHandler(string name, string stack, LogType type)
    {
        // Stored before the type filter, so ordinary logs and warnings also replace
        // lastStackTrace.
        lastStackTrace = stack;

        // Only Assert and Exception messages are forwarded; Log, Warning and Error messages return
        // here.
        if (type != LogType.Assert && type != LogType.Exception) return;
        try
        {
            // The log text is passed as the source and also, with a prefix, as the message: a
            // message "x" gives source "x" and message "Unhandled:x".
            _plugin.CallStatic("LogHandledException", name, "Unhandled:" + name, stack);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    //-------------------------------------------------------------------

    static CrossComs()
    {
        // Runs once before any member of the class is first used, so _plugin is ready before any
        // Android-only call. No Java class is touched on other platforms.
        lastStackTrace = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Only the class wrapper is disposed when this block ends. The instance it returns is
            // kept in the static field.
            using (var pluginClass = new AndroidJavaClass("com.garnovio.kotr.SDKHelper"))
            {
                _plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
            }
        }
    }

    //-------------------------------------------------------------------

    public static bool IAPPermissionEnabled()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Off Android the answer is always true, the same default that
            // InternetConnectionPossible uses.
            return _plugin.Call<bool>("IAPPermissionEnabled");
        }
        return true;
    }

    //-------------------------------------------------------------------

    public static bool InternetConnectionPossible()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<bool>("internetConnectionPossible");
        }
        return true;
    }

    //-------------------------------------------------------------------

    public static bool IsWelvodexDebugMode()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<bool>("isWelvodexDebugMode");
        }
        return false;
    }
    //-------------------------------------------------------------------

    public static void SetCrittercismUserID(string id)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Uses CallStatic, which invokes a static method of the helper's Java class. RateApp
            // and the getters use Call, which invokes an instance method, so the Java side must
            // declare each method in the matching form.
            _plugin.CallStatic("SetCrittercismUserID", id);
        }
    }

    //-------------------------------------------------------------------

    public static void LeaveBreadcrumb(string crumb)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.CallStatic("LeaveBreadcrumb", crumb);
        }
    }

    //-------------------------------------------------------------------

    public static void SetBadgeCount(int count)
    {
    }

    //-------------------------------------------------------------------

    public static void RateApp()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.Call("RateApp");
        }
    }

    //-------------------------------------------------------------------

    public static string GetDeviceId()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Returns null off Android, like the other string getters below, so callers must
            // handle a null result.
            return _plugin.Call<string>("getUID");
        }
        return null;
    }
    //-------------------------------------------------------------------

    public static string GetCountryCode()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<string>("getCountryCode");
        }
        return null;
    }

    //-------------------------------------------------------------------
    public static string GetUserLanguageForPayment()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<string>("getUserLanguageForPayment");
        }
        return null;
    }
    //-------------------------------------------------------------------
    public static string GetPushDeviceToken()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Spaces and angle brackets are removed, so "<ab12 cd34>" becomes "ab12cd34". A null
            // token is returned unchanged.
            string token = _plugin.Call<string>("getPushDeviceToken");
            if (token != null)
            {
                token = token.Replace(" ", string.Empty);
                token = token.Replace("<", string.Empty);
                token = token.Replace(">", string.Empty);
            }
            return token;
        }
        return null;
    }
    //-------------------------------------------------------------------
    public static string GetUserCountryForPayment()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<string>("getUserCountryForPayment");
        }
        return null;
    }
    //-------------------------------------------------------------------

    public static void GoToAppStore()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.Call("GoToAppStore");
        }
    }

    //-------------------------------------------------------------------

    public static bool IsTouchDevice()
    {
        // These are fixed answers on every platform: a touch device is always reported, and a
        // connected keyboard never is.
        return true;
    }

    //-------------------------------------------------------------------

    public static bool IsKeyboardConnected()
    {
        return false;
    }

    //-------------------------------------------------------------------
    public static void ClearAndroidGooglePlusToken(string token)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.Call("clearGoogleToken", new object[] { token });
        }
    }
    //-------------------------------------------------------------------
    public static string GetAndroidGooglePlusToken(string userName, AndroidJavaObject apiClient, bool refreshToken)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The arguments are passed as one object array, with the bool boxed for Unity to
            // convert into a Java boolean.
            return _plugin.Call<string>("getGoogleToken", new object[] { userName, apiClient, refreshToken });
        }
        return null;
    }

    //-----------------------------------------------------------------

    public static string GetRetriedToken()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<string>("GetRetriedToken");
        }
        return null;
    }

    //--------------------------------------------------------------

    public static bool CheckIfUserInteractionRequired()
    {
        // Off Android this check and the two below all return false, so callers there see no
        // pending interaction, no returned auth result and no transient failure.
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<bool>("CheckIfUserInteractionRequired");
        }
        return false;
    }

    //-------------------------------------------------------------------

    public static bool CheckIfAuthCodeIntentReturned()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<bool>("CheckIfAuthCodeIntentReturned");
        }
        return false;
    }

    //------------------------------------------------------------------

    public static bool CheckIftransientException()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return _plugin.Call<bool>("CheckIftransientException");
        }
        return false;
    }

    //---------------------------------------------------------------

    public static void LogGeneralEventAdx(string eventName, string eventDetail1, string eventDetail2)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The three strings are passed to the helper instance in the order given.
            _plugin.Call("LogGeneralEventAdx", eventName, eventDetail1, eventDetail2);
        }
    }

    public static void NativeLogOutput(string message) { }

    public static void ConfigureLibGC() { }
}
