/*
 * Collects device and app details for an Android build as strings, most of them optionally
 * URL-escaped. Many getters call one static method of the Java AndroidNativeInfo class through
 * GetStringFromAndroid, and some of them pass Unity's current activity. A failed Java call is
 * logged and yields an empty string. Other values come from Unity's SystemInfo and Application,
 * from fixed strings, or from GUIDs that GetEditorValue keeps in PlayerPrefs. GetInfoDictionary
 * and LogNativeInfo call the getters one after another and gather the results into a dictionary or
 * a single log message. Nothing is cached, so each call fetches every value again.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a wrapper class so we can grab all of the native device info we need.
/// </summary>
public static class NativeInfo
{
    // Must keep these in sync with AndroidNativeInfo.java and whatever the iOS equivalent is...
    private const int APP_VERSION_MAX_LENGTH = 32;
    /// <summary>
    /// Each MAX_LENGTH constant is used only as the starting capacity of its getter's
    /// StringBuilder. StringBuilder grows past that size, so a longer Java value is returned whole,
    /// not cut.
    /// </summary>
    private const int APP_BUILD_NUMBER_MAX_LENGTH = 32;
    private const int DEVICE_BRAND_MAX_LENGTH = 32;
    private const int PACKAGE_NAME_MAX_LENGTH = 64;
    private const int LOCALE_MAX_LENGTH = 32;
    private const int DEVICE_CARRIER_MAX_LENGTH = 32;
    private const int DEVICE_MODEL_MAX_LENGTH = 32;
    private const int ANDROID_ID_MAX_LENGTH = 64;
    private const int DEVICE_ID_MAX_LENGTH = 64;
    private const int SERIAL_NUMBER_MAX_LENGTH = 64;
    private const int OPEN_GL_ES_VERSION_MAX_LENGTH = 64;

    /// <summary>
    /// These class, field and method names are looked up through JNI each time a getter runs, not
    /// checked when the C# compiles.
    /// </summary>
    private const string ANI_UNIT_PLAYER_JAVA_CLASS = "com.unity3d.player.UnityPlayer";
    private const string ANI_JAVA_CLASS = "com.cymetec.androidnativeinfo.AndroidNativeInfo";
    private const string ANI_CURRENT_ACTIVITY = "currentActivity";
    private const string ANI_GET_APP_VERSION = "getAppVersionName";
    private const string ANI_GET_APP_BUILD_NUMBER = "getAppVersionCode";
    private const string ANI_GET_DEVICE_BRAND = "getDeviceBrand";
    private const string ANI_GET_DEVICE_MODEL = "getDeviceModel";
    private const string ANI_GET_LOCALE = "getLocale"; 
    private const string ANI_GET_ANDROID_ID = "getAndroidId";
    private const string ANI_GET_DEVICE_CARRIER = "getDeviceCarrier";
    private const string ANI_GET_PACKAGE_NAME = "getPackageName";
    private const string ANI_GET_MAC_ADDRESS = "getMacAddress";
    private const string ANI_GET_DEVICE_ID = "getDeviceId";
    private const string ANI_GET_SERIAL_NUMBER = "getSerialNumber";        
    private const string ANI_GET_OPEN_GL_ES_VERSION = "getOpenGLESVersion";        

    /// <summary>
    /// Calls a static Java method and returns its string result. On any failure the error is
    /// logged and an empty string is returned in place of the value.
    /// </summary>
    private static string GetStringFromAndroid(string javaClassName, string methodName, bool passCurrentActivity=false)
    {
        string retVal = string.Empty;
        
        try
        {
            // The using block releases the Java class reference after every call, so each getter
            // looks the class up again.
            using (AndroidJavaClass aniJavaClass = new AndroidJavaClass(javaClassName))
            {
                if (passCurrentActivity)
                {
                    // UnityPlayer.currentActivity is read as a static field and passed as the only
                    // argument. The Java method must therefore take one parameter for the
                    // activity. Each getter chooses this flag for its own value.
                    using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass(ANI_UNIT_PLAYER_JAVA_CLASS))
                    {
                        AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>(ANI_CURRENT_ACTIVITY);
                        retVal = aniJavaClass.CallStatic<string>(methodName, activity);
                    }
                }
                else
                {
                    // Without the flag, the Java method is called with no arguments.
                    retVal = aniJavaClass.CallStatic<string>(methodName);
                }
            }
        }
        catch (Exception e)
        {
            // The error is logged and an empty string flows on to the public getters.
            Debug.LogWarning("NativeInfo: " + methodName + " failed: " + e.Message);
            retVal = string.Empty;
        }

        return retVal;
    }

    public static string GetAppVersion(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(APP_VERSION_MAX_LENGTH);
        // Passes the current activity. The result is URL-escaped unless escapeUrl is false.
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_APP_VERSION, true));
        
		string retVal = sb.ToString();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetAppBuildNumber(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(APP_BUILD_NUMBER_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_APP_BUILD_NUMBER, true));

        string retVal = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetDeviceBrand(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_BRAND_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_BRAND));
  		
		// The brand is lower-cased before escaping, so a value read as "Samsung" comes back as
		// "samsung".
		string retVal = sb.ToString().ToLower();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetPackageName(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(PACKAGE_NAME_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_PACKAGE_NAME, true));
  		
		string retVal = sb.ToString();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetLocale(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(LOCALE_MAX_LENGTH);
        // The locale is fetched without the activity argument.
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_LOCALE));

        string retVal = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetDeviceCarrier(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_CARRIER_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_CARRIER, true));

        // The carrier name is lower-cased before escaping.
        string retVal = sb.ToString().ToLower();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static bool GetPushNotificationsEnabled()
    {
        // Returns true without asking the device.
        return true;
    }

    public static string GetOpenGLESVersion(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(OPEN_GL_ES_VERSION_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_OPEN_GL_ES_VERSION, true));

        // Lower-cased like the brand. LogNativeInfo calls this with escapeUrl false.
        string retVal = sb.ToString().ToLower();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    /// <summary>
    /// Gets the id for vendor.
    /// </summary>
    /// <returns>The id for vendor.</returns>
    /// <param name="escapeUrl">If set to <c>true</c> it escapes URL characters.</param>
    public static string GetIdForVendor(bool escapeUrl = true)
    {
        // This is a GUID created on the first call and kept in PlayerPrefs, not a value read from
        // the device.
        string retVal = GetEditorValue("VendorId");
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetAdId(bool escapeUrl = true)
    {
        // Uses its own PlayerPrefs key, so its GUID is separate from the vendor id.
        string retVal = GetEditorValue("AdId");
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    /// <summary>
    /// Returns a value kept in PlayerPrefs under "Cymetec.Editor." plus the name. The first call
    /// for a name creates a new GUID and stores it, so later calls return the same value until
    /// PlayerPrefs is cleared.
    /// </summary>
    private static string GetEditorValue(string name)
    {
        string retVal = null;
        string key = "Cymetec.Editor." + name;

        // If the key already exists, the stored value is returned unchanged.
        if (PlayerPrefs.HasKey(key))
        {
            retVal = PlayerPrefs.GetString(key);
        }
        else
        {
            // A new GUID in its default hyphenated 36-character form. It is stored at once so the
            // next call reads it back.
            retVal = System.Guid.NewGuid().ToString();
            PlayerPrefs.SetString(key, retVal);
        }

        return retVal;
    }

    public static string GetIMEI(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_ID_MAX_LENGTH);
        // The IMEI getter calls getDeviceId with the activity and uses the DEVICE_ID capacity.
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_ID, true));

		string retVal = sb.ToString();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }
    
    public static string GetSerialNumber(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(SERIAL_NUMBER_MAX_LENGTH);
        // Called without the activity argument.
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_SERIAL_NUMBER));

		string retVal = sb.ToString();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }
    
    public static string GetAndroidDeviceModel(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_MODEL_MAX_LENGTH);
        // Reads the model from Java. GetDeviceModel reads Unity's SystemInfo instead.
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_DEVICE_MODEL));

        string retVal = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }
    
    public static string GetAndroidID(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(ANDROID_ID_MAX_LENGTH);
        sb.Append(GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_ANDROID_ID, true));

		string retVal = sb.ToString();
		return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetDeviceModel(bool escapeUrl = true)
    {
        // Lower-cases Unity's model name and turns spaces and then commas into underscores. For
        // example, "Pixel 3, XL" becomes "pixel 3, xl", then "pixel_3,_xl", then "pixel_3__xl".
        string retVal = SystemInfo.deviceModel.ToLower().Replace(' ', '_');
        retVal = retVal.Replace(',', '_');
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetSystemLanguage(bool escapeUrl = true)
    {
        // The enum name, lower-cased. SystemLanguage.English gives "english".
        string retVal = Application.systemLanguage.ToString().ToLower();
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

    public static string GetMacAddress(bool colonDelimited = true)
    {
        string retVal = string.Empty;

        // Returned as the Java call gives it, with no URL escaping, unlike most getters.
        retVal = GetStringFromAndroid(ANI_JAVA_CLASS, ANI_GET_MAC_ADDRESS, true);

        return retVal;
    }

    
    public static string GetOSName(bool escapeUrl = true)
    {
        string retVal = string.Empty;
        
        // A fixed value. The device is not queried.
        retVal = "android";

        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }
    
    public static string GetOSVersion(bool escapeUrl = true)
    {
        string retVal = SystemInfo.operatingSystem;
		// Splits on the substring "OS", keeps the last piece, lower-cases it and removes spaces.
		// "Android OS 9 / API-28" splits into "Android " and " 9 / API-28", which gives
		// "9/api-28".
		string[] split = retVal.Split(new string[] { "OS" }, StringSplitOptions.RemoveEmptyEntries);
		retVal = split[split.Length-1].ToLower().Replace(" ", string.Empty);
        return escapeUrl ? WWW.EscapeURL(retVal) : retVal;
    }

	public static string GetOSVersionShort(bool escapeUrl = true)
	{
		string retVal = SystemInfo.operatingSystem;
		string[] split = retVal.Split(new string[] { "OS" }, StringSplitOptions.RemoveEmptyEntries);
		// Takes the piece after the first "OS" and keeps its first space-separated word. With the
		// same example, " 9 / API-28" gives "9". The first split must give at least two pieces,
		// and the second must not be all spaces, or the indexing throws.
		split = split[1].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
		return escapeUrl ? WWW.EscapeURL(split[0]) : split[0];
	}
    
    public static string GetPlatform()
    {
		// A fixed string, the same as GetOSName without escaping.
		return "android";
    }

    public static string GetStore()
    {
		// A fixed string. GetTitanStore maps it to the store enum.
		return "google";
    }

    public static Cymetec.Store GetTitanStore()
    {
        string store = NativeInfo.GetStore();
        // GetStore returns "google" here, so the final branch is taken. The itunes and amazon
        // cases match only if GetStore returns those exact strings.
        if (store == "itunes")
        {
            return Cymetec.Store.Apple;
        }
        else if (store == "amazon")
        {
            return Cymetec.Store.Amazon;
        }
        else
        {
            return Cymetec.Store.Google;
        }
    }


    /// <summary>
    /// Gets an information dictionary.
    /// </summary>
    /// <returns>The info dictionary.</returns>
    /// <param name="escapeUrl">If set to <c>true</c> it escapes URL characters from string values.</param>
    /// <param name="macAddressWithColons">If set to <c>true</c> mac address with colons.</param>
    public static Dictionary<string, string> GetInfoDictionary(bool escapeUrl = true, bool macAddressWithColons = true)
    {
        // Fourteen keys, each set once. device_id comes straight from
        // SystemInfo.deviceUniqueIdentifier. Platform, store and mac_address are not URL-escaped.
        Dictionary<string, string> deviceInfo = new Dictionary<string, string>();
        deviceInfo["app_version"] = GetAppVersion(escapeUrl);               
        deviceInfo["device_brand"] = GetDeviceBrand(escapeUrl);                
        deviceInfo["device_model"] = GetDeviceModel(escapeUrl);
        deviceInfo["language"] = GetSystemLanguage(escapeUrl);
        // macAddressWithColons is passed to GetMacAddress, which returns the raw Java value.
        deviceInfo["mac_address"] = GetMacAddress(macAddressWithColons);
        deviceInfo["os"] = GetOSName(escapeUrl);
        deviceInfo["os_version"] = GetOSVersion(escapeUrl);
        deviceInfo["package_name"] = GetPackageName(escapeUrl);
        deviceInfo["platform"] = GetPlatform();
        deviceInfo["imei"] = GetIMEI(escapeUrl);
        deviceInfo["serial"] = GetSerialNumber(escapeUrl);
        deviceInfo["device_id"] = SystemInfo.deviceUniqueIdentifier;
        deviceInfo["device_carrier"] = GetDeviceCarrier(escapeUrl);
        deviceInfo["store"] = GetStore();

        return deviceInfo;
    }

    /// <summary>
    /// Calls every getter again instead of reusing GetInfoDictionary, so each Java-backed line
    /// makes its own JNI call. It also logs values the dictionary leaves out: build number, short
    /// OS version, locale, Android model and ID, the push flag and the OpenGL ES version.
    /// </summary>
    public static void LogNativeInfo(bool escapeUrl = true, bool macAddressWithColons = true)
    {
        // Starts with a newline so the block begins on its own line, and the whole block is
        // written with a single Debug.Log call.
        StringBuilder nativeInfoMsg = new StringBuilder("\n");
        nativeInfoMsg.Append("NativeInfo: App Version = " + GetAppVersion(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: App Build Number = " + GetAppBuildNumber(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Device Brand = " + GetDeviceBrand(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Device UID = " + SystemInfo.deviceUniqueIdentifier + "\n");
        nativeInfoMsg.Append("NativeInfo: Device Model = " + GetDeviceModel(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: System Language = " + GetSystemLanguage(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: MAC Address = " + GetMacAddress(macAddressWithColons) + "\n");
        nativeInfoMsg.Append("NativeInfo: OS Name = " + GetOSName(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: OS Version = " + GetOSVersion(escapeUrl) + "\n");
		// GetOSVersionShort is called only here, so any exception from its indexing happens in
		// this method.
		nativeInfoMsg.Append("NativeInfo: OS Version Shortened = " + GetOSVersionShort(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Package Name = " + GetPackageName(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Platform = " + GetPlatform() + "\n");
        nativeInfoMsg.Append("NativeInfo: Store = " + GetStore() + "\n");
        nativeInfoMsg.Append("NativeInfo: Device Carrier = " + GetDeviceCarrier(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: IMEI = " + GetIMEI(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Serial Number = " + GetSerialNumber(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Locale = " + GetLocale(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Android Device Model = " + GetAndroidDeviceModel(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: Android ID = " + GetAndroidID(escapeUrl) + "\n");
        nativeInfoMsg.Append("NativeInfo: PushNotifications = " + GetPushNotificationsEnabled() + "\n");
        // The OpenGL ES version is always logged unescaped, whatever escapeUrl is.
        nativeInfoMsg.Append("NativeInfo: OpenGLES Version = " + GetOpenGLESVersion(false) + "\n");
        Debug.Log(nativeInfoMsg.ToString());
    }
}
