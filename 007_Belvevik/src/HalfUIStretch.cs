/*
 * Sets a sibling UIStretch to half relative size when the mobile double-scale check holds and to
 * full size otherwise. It applies this on enable and again on each screen size change, and stops
 * listening on disable.
 */
using UnityEngine;

public class HalfUIStretch : MonoBehaviour
{
	// Start is called before the first frame update
	private void Start()
	{
        // Removing before adding keeps a single subscription even though OnEnable has already
        // subscribed before Start runs.
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
    }

    private void HandleScreenSizeChange(Belvevik.Kotr.Services.ScreenInfo oldScreenInfo, Belvevik.Kotr.Services.ScreenInfo newScreenInfo)
    {
        UIStretch stretch = GetComponent<UIStretch>();
        // With no UIStretch on this object neither branch runs and nothing changes.
        if (stretch != null && Belvevik.Shared.Utility.Utilities.RequiresMobileDoubleScale())
        {
            stretch.relativeSize = new Vector2(0.5f, 0.5f);
        }
        else if (stretch != null)
        {
            stretch.relativeSize = new Vector2(1.0f, 1.0f);
        }
    }

    private void OnEnable()
    {
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
        UIStretch stretch = GetComponent<UIStretch>();
        if (stretch != null && Belvevik.Shared.Utility.Utilities.RequiresMobileDoubleScale())
        {
            stretch.relativeSize = new Vector2(0.5f, 0.5f);
        }
        else if (stretch != null)
        {
            stretch.relativeSize = new Vector2(1.0f, 1.0f);
        }
    }

    private void OnDisable()
    {
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
    }
}
