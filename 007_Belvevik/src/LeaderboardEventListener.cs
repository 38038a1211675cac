/*
 * Exposes a serialized UIEventListener as Button for other components.
 */
using UnityEngine;

public class LeaderboardEventListener : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _eventListener;

    public UIEventListener Button
    {
        get { return _eventListener; }
    }
}
