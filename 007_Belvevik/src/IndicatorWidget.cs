/*
 * Two-sprite on/off indicator: On shows the full sprite and hides the empty one, and Awake starts
 * it off.
 */
using UnityEngine;

public class IndicatorWidget : MonoBehaviour
{
    [SerializeField]
    UISprite _empty;
    [SerializeField]
    UISprite _full;

    public bool On
    {
        get{ return _full.gameObject.activeSelf; }
        set
        {
            _full.gameObject.SetActive(value);
            _empty.gameObject.SetActive(!value);
        }
    }

    void Awake()
    {
        On = false;
    }
}
