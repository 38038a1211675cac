/*
 * On iPhone players with DPI above 60 and an "iphone" device model, moves the object 0.5 units up
 * its own Y axis once, at Awake.
 */
using UnityEngine;

public class TranslateUpBasedOnDevice : MonoBehaviour
{
    void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.dpi > 60f && SystemInfo.deviceModel.ToLower().Contains("iphone"))
        {
            gameObject.transform.Translate(new Vector3(0f, .5f, 0f), Space.Self);
        }
    }
}
