/*
 * Clickable round header that collapses or expands its body through a radio button and resizes its
 * collider and bounds to fit. The button's checked state means collapsed, and any subscriber to
 * CollapseChangeCallback receives the new state.
 */
using UnityEngine;

public class BattleRoundHeader : MonoBehaviour
{
    [SerializeField]
    private BoxCollider _boxCollider;

    [SerializeField]
    private UILabel _roundTitle;

    [SerializeField]
    private RadioButton _collapse;

    [SerializeField]
    private BattleRoundBody _battleRoundBody;

    [SerializeField]
    private DigitWidgetContainerBounds _bounds;

    public delegate void OnCollapseChangeCallback(bool state);
    public OnCollapseChangeCallback CollapseChangeCallback;

    private int _headerHeight = 40;

    void Start()
    {
        this._collapse.onStateChange -= this.CollapseButtonChange;
        this._collapse.onStateChange += this.CollapseButtonChange;
    }

    public void ForceExpand()
    {
        // Unchecking the radio button expands the body through CollapseButtonChange.
        this._collapse.isChecked = false;
    }

    private void CollapseButtonChange(bool on, RadioButton button)
    {
        this.BodyCollapsed = on;

        if(this.CollapseChangeCallback != null)
        {
            this.CollapseChangeCallback(on);
        }
    }

    public void SetText(string title, string body)
    {
        this._roundTitle.text = title;
        this._battleRoundBody.SetText(body);
        this.CorrectWidgetHeight();
    }

    /// <summary>
    /// Adds the 40-pixel header to the body height. For example, a body of 85 gives 125, so the
    /// collider is centred at y = -62 (integer division) with size 820 by 125; a collapsed body
    /// gives 50.
    /// </summary>
    public void CorrectWidgetHeight()
    {
        int totalDetailsHeight = this._battleRoundBody.GetHeight() + this._headerHeight;

        this._boxCollider.center = new Vector3(410, -totalDetailsHeight / 2, this._boxCollider.center.z);
        this._boxCollider.size = new Vector2(820, (float)totalDetailsHeight);

        this._bounds.Extents = new Rect(0, 0, 800, totalDetailsHeight);
    }

    public bool BodyCollapsed
    {
        get
        {
            return this._battleRoundBody.Collapsed();
        }
        // After the body collapses or expands, the collider and bounds are resized to match.
        protected set
        {
            this._battleRoundBody.Collapse(value);
            this.CorrectWidgetHeight();
        }
    }
}
