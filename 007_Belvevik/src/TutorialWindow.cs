/*
 * Runs the tutorial dialogue panel: a localized story line, a character picture that slides in,
 * and bars that tween open and closed. SetData sets the text, picks the picture through
 * SetImageState and plays the open tweens. CloseWindow clears the picture and plays the bars
 * backward. HandleCloseFinished then turns off the click listener and clears IsOpen. A click on
 * the listener records the shown state in the static LastCompletedState.
 */
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
    public enum TutorialWindowState
    {
        TWS_NONE = 0,
        TWS_WELCOME,
        TWS_WELCOME_1,
        TWS_BUILDINGS,
        TWS_RECRUIT,
        TWS_ORCS,
        TWS_MEREK,
        TWS_MEREK_ATTACKING,
        TWS_END_TUTORIAL
    }

    /// <summary>
    /// Which character picture is loaded; SetImageState compares against it to avoid reloading the
    /// same texture.
    /// </summary>
    private enum TutorialTextureState
    {
        TTS_NONE = 0,
        TTS_ADVISOR,
        TTS_ORC,
        TTS_MEREK
    }

    //public static properties
    public static TutorialWindowState LastCompletedState { get; protected set; }

    //public properties
    public bool IsOpen { get; protected set; }

    // == ------------ == //

    [SerializeField]
    private UILabel _storyLabel;

    [SerializeField]
    private UILabel _clickToContinue;

    [SerializeField]
    private UITexture _texture;

    [SerializeField]
    private TweenPosition _texturePosTween;

    [SerializeField]
    private GameObject _advisorPosition;

    [SerializeField]
    private GameObject _merekPosition;

    [SerializeField]
    private GameObject _orcPosition;

    [SerializeField]
    private UIEventListener _listener;

    [SerializeField]
    private TweenGroup _barsTweenGroup;

    [SerializeField]
    private TweenGroup _advisorTweenGroup;

    private TutorialWindowState _currentState;
    private TutorialTextureState _textureState;
    private AssetBundleManager _assetManager;

    // == ------------ == //

    void Awake()
    {
        // Taken from the client singleton, which must already exist when this object wakes.
        _assetManager = ClientSingleton.Instance.AssetBundleManager;

        _listener.onClick += HandleClickEvent;
        // The localized "click to continue" text is a format string whose placeholder is filled
        // with the localized tap word.
        _clickToContinue.text = string.Format(L10NUtils.Localize("click_to_continue"), L10NUtils.Localize("tap"));
    }

    void HandleClickEvent(GameObject go)
    {
        // Clicking only stores the current state; nothing else here reacts, so readers of
        // LastCompletedState must poll it.
        LastCompletedState = _currentState;
    }

    /// <summary>
    /// Sets the tutorial window data. opening == should play entrance animations
    /// </summary>
    public void SetData(TutorialWindowState state, bool opening)
    {
        _currentState = state;
        // The key comes from the lower-cased enum name, e.g. TWS_MEREK gives
        // "tutorial_instructions_tws_merek".
        _storyLabel.text = L10NUtils.Localize("tutorial_instructions_" + state.ToString().ToLower());

        //initial pop: should the advisor also animate?
        bool animateAdvisor = opening;

        //also need to update the character picture
        switch( _currentState )
        {
            case TutorialWindowState.TWS_WELCOME:
			case TutorialWindowState.TWS_WELCOME_1:
			case TutorialWindowState.TWS_BUILDINGS:
			case TutorialWindowState.TWS_RECRUIT:
			case TutorialWindowState.TWS_END_TUTORIAL:
                // The advisor tween plays when the window is opening or when the picture actually
                // changed. TWS_NONE matches no case and leaves the picture as it was.
                animateAdvisor |= SetImageState(TutorialTextureState.TTS_ADVISOR);
                break;
            case TutorialWindowState.TWS_ORCS:
                animateAdvisor |= SetImageState(TutorialTextureState.TTS_ORC);
                break;
            case TutorialWindowState.TWS_MEREK:
            case TutorialWindowState.TWS_MEREK_ATTACKING:
                animateAdvisor |= SetImageState(TutorialTextureState.TTS_MEREK);
                break;
        }

        //animate
        if(opening || !IsOpen)
        {
            // Dropping a close handler left over from an unfinished CloseWindow keeps that close
            // from hiding the listener and clearing IsOpen after the window is reopened.
            _barsTweenGroup.onFinished -= HandleCloseFinished;

            _listener.gameObject.SetActive(true);
            _barsTweenGroup.Play(true);

            IsOpen = true;
        }

        //animate in the character image again
        if( animateAdvisor )
        {
            _advisorTweenGroup.Play(true);
        }
    }

    /// <summary>
    /// Closes the tutorial window.
    /// </summary>
    public void CloseWindow()
    {
        // Setting TTS_NONE hides the picture immediately, while the bars animate out.
        SetImageState(TutorialTextureState.TTS_NONE);

        // The handler is attached only while the close tween runs; it removes itself when the
        // tween finishes.
        _barsTweenGroup.onFinished += HandleCloseFinished;
        _barsTweenGroup.Play(false);
    }

    void HandleCloseFinished(MonoBehaviour tweenGroup)
    {
        _barsTweenGroup.onFinished -= HandleCloseFinished;

        _listener.gameObject.SetActive(false);

        IsOpen = false;
    }

    /// <summary>
    /// Updates the image for the tutorial window.
    /// </summary>
    /// <returns>True if the image changed</returns>
    bool SetImageState(TutorialTextureState state)
    {
        // Asking for the picture already shown returns false, so SetData does not replay the
        // advisor tween.
        if(_textureState != state)
        {
            // The state is stored before loading, so if the load returns nothing, a later call
            // with the same state returns false without trying again.
            _textureState = state;

            //load and display the image
            Texture imageToUse = null;
            switch( _textureState )
            {
                case TutorialTextureState.TTS_ADVISOR:
                    //only animate in the first time
                    _texture.alpha = 0;
                    imageToUse = _assetManager.LoadAsset("commanderImages/advisor_bust_01", typeof(Texture2D)) as Texture2D;
                    // The slide starts 200 units left and below the target position and ends at
                    // the target; the alpha is set to 0 just before.
                    _texturePosTween.from = _advisorPosition.transform.localPosition + new Vector3(-200, -200, 0);
                    _texturePosTween.to = _advisorPosition.transform.localPosition;
                    _texture.transform.localScale = new Vector3(1, 1, 1);
                    break;

                case TutorialTextureState.TTS_MEREK:
                    //only animate in the first time
                    _texture.alpha = 0;
                    imageToUse = _assetManager.LoadAsset("commanderImages/commander_fullsize_1", typeof(Texture2D)) as Texture2D;
                    _texturePosTween.from = _merekPosition.transform.localPosition + new Vector3(-200, -200, 0);
                    _texturePosTween.to = _merekPosition.transform.localPosition;
                    _texture.transform.localScale = new Vector3(1, 1, 1);
                    break;

                case TutorialTextureState.TTS_ORC:
                    //only animate in the first time
                    _texture.alpha = 0;
                    imageToUse = _assetManager.LoadAsset("commanderImages/commander_fullsize_orc_01", typeof(Texture2D)) as Texture2D;
                    // The orc picture slides in from the right instead and is mirrored
                    // horizontally by the negative x scale.
                    _texturePosTween.from = _orcPosition.transform.localPosition + new Vector3(200, -200, 0);
                    _texturePosTween.to = _orcPosition.transform.localPosition;
                    _texture.transform.localScale = new Vector3(-1, 1, 1);
                    break;
            }

            //update texture to match the new image
            if(imageToUse != null)
            {
                _texture.enabled = true;
                _texture.width = imageToUse.width;
                _texture.height = imageToUse.height;
                _texture.gameObject.SetActive(true);
            }
            else
            {
                // Reached for TTS_NONE or when no texture is loaded: the widget is shrunk to 1x1,
                // made fully transparent and deactivated, and false is returned.
                _texture.enabled = false;
                _texture.width = _texture.height = 1;
                _texture.color = new Color(1, 1, 1, 0);
                _texture.gameObject.SetActive(false);
                return false;
            }
            // The texture is assigned only after the widget has been sized to the image's pixel
            // dimensions.
            _texture.mainTexture = imageToUse;
            return true;
        }
        return false;
    }
}
