/*
 * On iPhone players with a screen DPI above 60 whose device model contains "iphone", enlarges the
 * object 1.5 times in X and Y once at Awake.
 */
using UnityEngine;

public class ScaleBasedOnDevice : MonoBehaviour
{
    void Awake()
    {
        //Scaling
        if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.dpi > 60f && SystemInfo.deviceModel.ToLower().Contains("iphone"))
        {
            float uniformScale = 1.5f;
            // Z is left unchanged, so a scale of (2, 2, 1) becomes (3, 3, 1).
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * uniformScale, gameObject.transform.localScale.y * uniformScale, gameObject.transform.localScale.z);
        }
    }
}
