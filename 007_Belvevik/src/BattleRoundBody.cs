/*
 * Holds one round's body text and reports its layout height: the measured text height plus padding
 * when expanded, or a fixed 10 when collapsed.
 */
using UnityEngine;

public class BattleRoundBody : MonoBehaviour
{
    [SerializeField]
    private UILabel _text;

    [SerializeField]
    private UISprite _background;

    private int _widgetHeight;
    private int _additionalHeight = 25;
    private int _additionalBGPadding = 15;

    private bool _collapsed = true;

    public bool Collapsed()
    {
        return this._collapsed;
    }

    public void SetText(string text)
    {
        this._text.text = text;

        // The measured height is stored for GetHeight; the background gets 15 extra pixels.
        this._widgetHeight = (int)this._text.CalculatePrintedSize(text).y;

        this._background.height = this._widgetHeight + this._additionalBGPadding;
    }

    public int GetHeight()
    {
        // Expanded height is the text height plus 25. For example, text 60 high gives 85.
        return this._collapsed ? 10 : _widgetHeight + _additionalHeight;
    }

    public void Collapse(bool collapse)
    {
        _collapsed = collapse;
        this._text.gameObject.SetActive(!collapse);
        this._background.gameObject.SetActive(!collapse);
    }
}
