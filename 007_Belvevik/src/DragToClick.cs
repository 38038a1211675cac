/*
 * Turns a drag on this object's UIEventListener into an "OnClick" message once the drag has
 * travelled far enough in one chosen direction. Awake hooks the press and drag events. Each press
 * clears the running total and re-arms sending. Each drag adds its delta and compares the total
 * against the signed threshold for the chosen direction.
 */
using UnityEngine;

[RequireComponent(typeof(UIEventListener))]
public class DragToClick : MonoBehaviour
{
    /// <summary>
    /// LEFT and DOWN fire when the summed x or y delta falls to minus the required distance; RIGHT
    /// and UP fire when it rises to plus that distance.
    /// </summary>
    public enum Direction
    {
        DTC_LEFT,
        DTC_UP,
        DTC_RIGHT,
        DTC_DOWN
    };

    private UIEventListener _eventListener;
    private Vector2 _cumulativeDelta = Vector2.zero;
    private bool _clickSent;
    [SerializeField]
    private Direction _positiveDirection;
    [SerializeField]
    private float _distanceRequired = 40f;
    [SerializeField]
    private GameObject _target;

    public void SetDirection(Direction dir)
    {
        _positiveDirection = dir;
    }

    public void SetTarget(GameObject target)
    {
        _target = target;
    }

    private void Awake()
    {
        _eventListener = gameObject.GetComponent<UIEventListener>();
        _eventListener.onDrag += HandleDrag;
        _eventListener.onPress += HandlePress;
    }

    private void Send()
    {
        // Set before the message goes out, so any later drag events in the same press are ignored.
        _clickSent = true;
        if (_target == null)
        {
            // With no target set, the message goes to every script on this game object.
            SendMessage("OnClick");
        }
        else
        {
            _target.SendMessage("OnClick");
        }
    }

    private void HandleDrag(GameObject go, Vector2 delta)
    {
        // The sum is only cleared on press, and OnClick is sent at most once per press; with 40,
        // deltas of 30 then 15 then 5 send once, at 45.
        if (_clickSent)
        {
            return;
        }
        _cumulativeDelta += delta;
        switch (_positiveDirection)
        {
            case Direction.DTC_LEFT:
                if (_cumulativeDelta.x <= -_distanceRequired)
                {
                    Send();
                }
                break;
            case Direction.DTC_RIGHT:
                if (_cumulativeDelta.x >= _distanceRequired)
                {
                    Send();
                }
                break;
            case Direction.DTC_UP:
                if (_cumulativeDelta.y >= _distanceRequired)
                {
                    Send();
                }
                break;
            case Direction.DTC_DOWN:
                if (_cumulativeDelta.y <= -_distanceRequired)
                {
                    Send();
                }
                break;
            default:
                break;
        }
    }

    private void HandlePress(GameObject go, bool pressed)
    {
        if (pressed)
        {
            // A release (pressed false) leaves the total and the flag as they are; only a new
            // press re-arms sending.
            _cumulativeDelta = Vector2.zero;
            _clickSent = false;
        }
    }
}
