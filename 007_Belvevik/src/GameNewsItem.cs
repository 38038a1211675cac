/*
 * Shows one news message as a list row. Setup fills the labels from a message, or blanks them when
 * given null, toggles the new marker and the divider, and picks an icon sprite. A hover listener
 * registered in Awake shows a highlight background, but only on rows that are not marked new and
 * that show a divider. The owning list reads MessageId and Unread when a row is clicked.
 */
using UnityEngine;
using Belvevik;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr;
using Belvevik.Kotr.Model.Platform;

[RequireComponent(typeof(UIEventListener))]
public class GameNewsItem : MonoBehaviour
{
    public string MessageId { get; protected set; }
    public bool Unread { get; set; }

    [SerializeField] private UISprite _icon = null;
    [SerializeField] private GameObject _newMarkerGroup = null;
    [SerializeField] private UILabel _messageTitle = null;
    [SerializeField] private UILabel _messageShort = null;
    [SerializeField] private UILabel _sysAdminName = null;
    [SerializeField] private UILabel _timeStamp = null;
    [SerializeField] private UISprite _divider = null;
    [SerializeField] private GameObject _selectedBg = null;

    private UIEventListener _eventListener;

    private void Awake()
    {
        _eventListener = gameObject.GetComponent<UIEventListener>();
        // Removing before adding ensures the handler is registered at most once on this listener.
        _eventListener.onHover -= OnItemHover;
        _eventListener.onHover += OnItemHover;

        _selectedBg.SetActive(false);
    }

    private void OnDestroy()
    {
        _eventListener.onHover -= OnItemHover;
    }

    private void OnItemHover(GameObject go, bool hover)
    {
        // New rows and rows without a divider never change their highlight on hover; _selectedBg
        // keeps whatever state it had.
        if (_newMarkerGroup.activeSelf || !_divider.gameObject.activeSelf)
        {
            return;
        }
        _selectedBg.SetActive(hover);
    }

    public void Setup(Message msg, bool isNew, bool hasDivider)
    {
        _newMarkerGroup.SetActive(isNew);

        // With a null message every label becomes empty. GameNewsScreen relies on this to start
        // its header item blank.
        MessageId = msg != null ? msg.Id : string.Empty;
        _messageTitle.text = msg != null ? msg.Category.ToUpperDigit() : string.Empty;
        // The [color]text[-] form is label color markup: the message's Color opens a colored run
        // and [-] closes it. The timestamp label below uses the same wrapping.
        _messageShort.text = msg != null ? string.Format("[{0}]{1}[-]", msg.Color, msg.Title) : string.Empty;
        _sysAdminName.text = msg != null ? msg.SenderName : string.Empty;
        _timeStamp.text = msg != null ? string.Format("[{0}]{1}[-]", msg.Color, L10NUtils.LocalizeTimestamp(msg.Timestamp)) : string.Empty;
        _divider.gameObject.SetActive(hasDivider);


        string iconKey;
        // Examples: an Icon of "Gold" gives "icon_28px_gold", an Icon of "Event" gives
        // "icon_message_event", and a null or empty Icon gives "icon_message_news".
        if (msg != null && !string.IsNullOrEmpty(msg.Icon))
        {
            string iconString = msg.Icon.ToLower();
            if (iconString.Equals("gold"))
            {
                iconKey = "icon_28px_gold";
            }
            else
            {
                iconKey = string.Format("icon_message_{0}", iconString);
            }
        }
        else
        {
            iconKey = "icon_message_news";
        }

        // Keys that are not in the atlas fall back to the news icon instead of pointing the sprite
        // at a name that does not exist.
        if (_icon.atlas.GetListOfSprites().Contains(iconKey))
        {
            _icon.ChangeSprite(iconKey);
        }
        else
        {
            _icon.ChangeSprite("icon_message_news");
        }
        
    }
}
