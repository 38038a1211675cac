/*
 * Runs a chat panel that moves between a minimized bubble, a normal expanded window and a
 * full-screen window by playing three tween groups, and tracks its progress in a State value. User
 * input (collapse button, bubble click, text field selection, message submit) and outside events
 * (tutorial completion, another UI being shown, screen resize) all lead into a few guarded
 * methods. Each of these sets an in-between state, swaps the tween group's onFinished handler and
 * plays the group forward or backward; the matching finish handler then sets the settled state and
 * turns widgets on or off. The window mode is saved under the PlayerPrefs key objectives_state and
 * read back once the tutorial is complete, and the screen height sets every tween endpoint through
 * UpdateChatFullTweens.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

[RequireComponent(typeof(TweenGroup))]
public class ObjectivesAndChat : MonoBehaviour, IUIManaged
{
	/// <summary>
	/// Position of the panel in its animation cycle; the -ing members mark a tween in flight, and
	/// the guards in the expand and collapse methods use them to ignore repeated presses while a
	/// transition runs.
	/// </summary>
	private enum State
	{
		Minimized,
		Minimizing,
		Expanding,
		Expanded,
		ExpandingToFullScreen,
		ExpandedToFullScreen,
		ContractingFromFullScreen
	}

	/// <summary>
	/// Values stored as ints under objectives_state, so their order matters: 0 is ChatNormal, which
	/// is also the default when the key is absent, and collapsing writes 2.
	/// </summary>
	private enum StoredState
	{
		ChatNormal,
		ChatFull,
		Minimized
	}

	/// <summary>
	/// The ORIGINAL_ values are fixed bases; the mutable copies below are rescaled from them on
	/// screen size changes, so scaling never compounds across repeated resizes.
	/// </summary>
	private const int ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT = 15;

	private const int ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT = 120;

	private const int ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT = 428;

	private const int ORIGINAL_SHADOW_PADDING_TOP = 51;

	private int SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT = ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT;

	private int SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT = ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT;

	private int SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT = ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT;

	private int SHADOW_PADDING_TOP = ORIGINAL_SHADOW_PADDING_TOP;

	/// <summary>
	/// Subtracted from the panel height to get the chat log height, e.g. a panel height of 658
	/// leaves 495 for the log.
	/// </summary>
	private const int CHAT_SPACE_UNAVAILABLE_IN_WINDOW = 163;

	/// <summary>
	/// Width of the chat log touch area; the x value 159 used for its collider center is half of
	/// this.
	/// </summary>
	private const int CHAT_AREA_WIDTH = 318;

	/// <summary>
	/// Width of the background collider; the x value 206 used for its center is half of this.
	/// </summary>
	private const int BACKGROUND_WIDTH = 412;

	private const int PADDING_FOR_BOX_COL_SIZE = 40;

	/// <summary>
	/// Added to half the panel height to place the background collider's center y.
	/// </summary>
	private const int PADDING_FOR_BOX_COL_CENTER = 21;

	/// <summary>
	/// Added to both panel heights after the background heights are set, so it moves the contents
	/// and colliders but not the backgrounds.
	/// </summary>
	private const int Y_OFFSET_FOR_CONTENTS = 10;

	[SerializeField]
	private ChatScreen _chatScreen;

	[SerializeField]
	private GameObject _chatScreenUI;

	[SerializeField]
	private GameObject _chatBubble;

	[SerializeField]
	private GameObject _collapseChatButton;

	[SerializeField]
	private UIDraggablePanel _dragPanel;

	/// <summary>
	/// Forward plays bubble to normal window and backward plays normal to bubble;
	/// _fullScreenTweenGroup plays normal to full screen forward and back, and
	/// _fullScreenCloseTweenGroup goes from full screen straight to the bubble.
	/// </summary>
	[SerializeField]
	private TweenGroup _appearTweenGroup;

	[SerializeField]
	private TweenGroup _fullScreenTweenGroup;

	[SerializeField]
	private TweenGroup _fullScreenCloseTweenGroup;

	/// <summary>
	/// Each visual element has one tween per transition (expand, to full screen, full-screen
	/// close); UpdateChatFullTweens rewrites their from and to values so the end of one transition
	/// matches the start of the next.
	/// </summary>
	[SerializeField]
	private TweenHeight _backgroundHeightExpandTween;

	[SerializeField]
	private TweenHeight _backgroundHeightToFullscreenTween;

	[SerializeField]
	private TweenHeight _backgroundHeightFullscreenCloseTween;

	[SerializeField]
	private TweenPosition _chatHolderPositionExpandTween;

	[SerializeField]
	private TweenPosition _chatHolderPositionToFullscreenTween;

	[SerializeField]
	private TweenPosition _chatHolderPositionFullscreenCloseTween;

	[SerializeField]
	private TweenHeight _chatLogBackgroundHeightExpandTween;

	[SerializeField]
	private TweenHeight _chatLogBackgroundHeightToFullscreenTween;

	[SerializeField]
	private TweenHeight _chatLogBackgroundHeightFullscreenCloseTween;

	[SerializeField]
	private TweenDraggablePanel _chatLogPanelExpandTween;

	[SerializeField]
	private TweenDraggablePanel _chatLogPanelToFullscreenTween;

	[SerializeField]
	private TweenDraggablePanel _chatLogPanelFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderCenter _chatLogTouchAreaCenterExpandTween;

	[SerializeField]
	private TweenBoxColliderSize _chatLogTouchAreaSizeExpandTween;

	[SerializeField]
	private TweenBoxColliderCenter _chatLogTouchAreaCenterToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderSize _chatLogTouchAreaSizeToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderCenter _chatLogTouchAreaCenterFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderSize _chatLogTouchAreaSizeFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderCenter _backgroundColliderCenterExpandTween;

	[SerializeField]
	private TweenBoxColliderSize _backgroundColliderSizeExpandTween;

	[SerializeField]
	private TweenBoxColliderCenter _backgroundColliderCenterToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderSize _backgroundColliderSizeToFullscreenTween;

	[SerializeField]
	private TweenBoxColliderCenter _backgroundColliderCenterFullscreenCloseTween;

	[SerializeField]
	private TweenBoxColliderSize _backgroundColliderSizeFullscreenCloseTween;

	/// <summary>
	/// Multicast delegates built by ShowUI and HideUI; they run from ExpandFinished and
	/// MinimizeFinished.
	/// </summary>
	private OnAnimationCompleted _appearCallback;

	private OnAnimationCompleted _hideCallback;

	private TutorialManager _tutorialManager;

	/// <summary>
	/// Starts as Minimized, the first enum member, until a tween finishes.
	/// </summary>
	private State _expandstate;

	/// <summary>
	/// Set only when a full-screen tween finishes, and cleared when a transition leaves full
	/// screen; the full-screen exit methods need it to be true.
	/// </summary>
	private bool _fullScreenMode;

	private GameSettings _gameSettings;

	public void InitUIFromCache(params object[] args)
	{
	}

	/// <summary>
	/// Each callback is added to the delegate rather than replacing it, so it also runs on every
	/// later finished expansion. Appear is passed null because it doubles as the bubble click
	/// handler and does nothing unless the panel is minimized.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		if (callback != null)
		{
			_appearCallback = (OnAnimationCompleted)Delegate.Combine(_appearCallback, callback);
		}
		Appear(null);
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		if (callback != null)
		{
			_hideCallback = (OnAnimationCompleted)Delegate.Combine(_hideCallback, callback);
		}
		// CollapseFully picks the full-screen close path or the normal collapse, so the hide
		// callback fires from MinimizeFinished either way.
		CollapseFully();
	}

	public void ReturnUIToCache()
	{
	}

	private void Awake()
	{
		_gameSettings = KotrContext.Instance.GameSettings;
		// Subscribed in Awake rather than Start, so resize events are caught even while the object
		// is deactivated waiting for the tutorial.
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
	}

	private void Start()
	{
		UIEventListener uIEventListener = _collapseChatButton.GetComponent<UIEventListener>();
		// Each handler is removed before being added so a second pass never registers it twice.
		uIEventListener.onClick -= CollapseButtonPressed;
		uIEventListener.onClick += CollapseButtonPressed;
		uIEventListener = _chatBubble.GetComponent<UIEventListener>();
		uIEventListener.onClick -= Appear;
		uIEventListener.onClick += Appear;
		_chatScreen._input.onSelect -= TextEntrySelected;
		_chatScreen._input.onSelect += TextEntrySelected;
		_chatScreen.SubmittedCallback -= HandleSubmittedCallback;
		_chatScreen.SubmittedCallback += HandleSubmittedCallback;
		// Sets the tween endpoints for the current height before any transition can play; the
		// state is still Minimized here, so no live sizes are changed.
		UpdateChatFullTweens((int)Utilities.GetNonRetinaScreenSize().y);
		_tutorialManager = ClientSingleton.Instance.TutorialManager;
		// Before the tutorial ends the whole object is hidden and the saved mode is not applied;
		// OnTutorialComplete does both later.
		if (_tutorialManager.TutorialComplete)
		{
			InitWindowFromPlayerPrefs();
		}
		else
		{
			_tutorialManager.tutorialCompleteDelegate -= OnTutorialComplete;
			_tutorialManager.tutorialCompleteDelegate += OnTutorialComplete;
			base.gameObject.SetActive(value: false);
		}
		UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
		UIStateManagerEvents.OnUIShownDelegate += OnUIShown;
	}

	/// <summary>
	/// After a message is sent the window drops from full screen back to the normal size; this does
	/// nothing if full screen has not finished opening.
	/// </summary>
	private void HandleSubmittedCallback()
	{
		DownChatFromTopButtonPressed(null);
	}

	private void OnDestroy()
	{
		if (_tutorialManager != null)
		{
			_tutorialManager.tutorialCompleteDelegate -= OnTutorialComplete;
		}
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
		UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
	}

	/// <summary>
	/// Any UI shown by the state manager collapses the chat, whatever its resource id.
	/// </summary>
	private void OnUIShown(string resourceId)
	{
		Collapse(force: true);
	}

	private void OnTutorialComplete()
	{
		base.gameObject.SetActive(value: true);
		// Stores Minimized so the call below takes the collapse path rather than opening the chat.
		PlayerPrefs.SetInt("objectives_state", 2);
		InitWindowFromPlayerPrefs();
	}

	/// <summary>
	/// Both chat cases open only the normal window and mark messages as viewed; full screen is
	/// never restored from the stored value.
	/// </summary>
	public void InitWindowFromPlayerPrefs()
	{
		switch ((StoredState)PlayerPrefs.GetInt("objectives_state", 0))
		{
		case StoredState.ChatNormal:
			_chatScreenUI.SetActive(value: true);
			_chatBubble.SetActive(value: false);
			_chatScreen.ViewedMessages();
			ExpandUI();
			break;
		case StoredState.ChatFull:
			_chatScreenUI.SetActive(value: true);
			_chatBubble.SetActive(value: false);
			_chatScreen.ViewedMessages();
			ExpandUI();
			break;
		case StoredState.Minimized:
			CollapseFully();
			break;
		}
	}

	private void TextEntrySelected(string someText)
	{
		// Clears the field only while it still shows its placeholder, so text the user already
		// typed is kept; selecting the field then opens full screen.
		if (_chatScreen._input.label.text == _chatScreen._input.defaultText)
		{
			_chatScreen._input.text = string.Empty;
			_chatScreen._input.activeColor = Color.white;
		}
		GoFullScreen();
	}

	/// <summary>
	/// Uses _fullScreenMode rather than the state, so a panel still opening to full screen takes
	/// the normal collapse path.
	/// </summary>
	private void CollapseFully()
	{
		if (_fullScreenMode)
		{
			DoubleDownChatButtonPressed(null);
		}
		else
		{
			Collapse();
		}
	}

	private void GoFullScreen()
	{
		ExpandChatButtonPressed(null);
	}

	/// <summary>
	/// Acts only from a settled open state; during any tween, or when minimized, it does nothing.
	/// </summary>
	public void Collapse(bool force = false)
	{
		if (_expandstate == State.Expanded)
		{
			CollapseUI(force);
		}
		else if (_expandstate == State.ExpandedToFullScreen)
		{
			CollapseFully();
		}
	}

	public void Appear(GameObject go)
	{
		if (_expandstate == State.Minimized)
		{
			if (!_chatScreenUI.activeSelf)
			{
				_chatScreenUI.SetActive(value: true);
			}
			ExpandUI();
			_chatScreen.UpdateTextOnAppear();
		}
	}

	/// <summary>
	/// Called when the appear group finishes forward; zeroing the drag panel's local position after
	/// ResetPosition puts the log at its origin.
	/// </summary>
	private void ExpandFinished(MonoBehaviour tweengroup)
	{
		_expandstate = State.Expanded;
		_chatScreen.RefreshLayout();
		_collapseChatButton.SetActive(value: true);
		_dragPanel.ResetPosition();
		_dragPanel.transform.localPosition = Vector3.zero;
		if (_appearCallback != null)
		{
			_appearCallback(this);
		}
	}

	/// <summary>
	/// Reached both from the appear group played backward and from the full-screen close group, so
	/// it also clears _fullScreenMode for the second path.
	/// </summary>
	private void MinimizeFinished(MonoBehaviour tweengroup)
	{
		_expandstate = State.Minimized;
		_collapseChatButton.SetActive(value: false);
		_chatScreenUI.SetActive(value: false);
		_chatBubble.SetActive(value: true);
		_dragPanel.transform.localPosition = Vector3.zero;
		if (_hideCallback != null)
		{
			_hideCallback(this);
		}
		_fullScreenMode = false;
	}

	/// <summary>
	/// Ends the full-screen contraction in the normal state without running the appear callbacks.
	/// </summary>
	private void ContractedFullScreenFinished(MonoBehaviour tweengroup)
	{
		_fullScreenMode = false;
		_expandstate = State.Expanded;
		_collapseChatButton.SetActive(value: true);
		_dragPanel.ResetPosition();
		_dragPanel.transform.localPosition = Vector3.zero;
	}

	private void ExpandedFullScreenFinished(MonoBehaviour tweengroup)
	{
		_fullScreenMode = true;
		_expandstate = State.ExpandedToFullScreen;
		_chatScreen.RefreshLayout();
		_dragPanel.ResetPosition();
		_dragPanel.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// MinimizeFinished is removed because the same group is played backward to collapse; left
	/// attached, it would minimize the panel as soon as it had opened.
	/// </summary>
	private void ExpandUI()
	{
		if (_expandstate != State.Expanding && _expandstate != State.Expanded)
		{
			_expandstate = State.Expanding;
			_appearTweenGroup.onFinished -= MinimizeFinished;
			_appearTweenGroup.onFinished -= ExpandFinished;
			_appearTweenGroup.onFinished += ExpandFinished;
			_appearTweenGroup.Play(forward: true);
		}
	}

	/// <summary>
	/// Opens the normal window and then chains into full screen through TriggerExpandChat when the
	/// appear tween finishes.
	/// </summary>
	private void ExpandUIToFullScreen()
	{
		if (_expandstate != State.Expanding && _expandstate != State.Expanded)
		{
			_expandstate = State.Expanding;
			_appearTweenGroup.onFinished -= MinimizeFinished;
			_appearTweenGroup.onFinished -= TriggerExpandChat;
			_appearTweenGroup.onFinished += TriggerExpandChat;
			_appearTweenGroup.Play(forward: true);
		}
	}

	private void TriggerExpandChat(MonoBehaviour mb)
	{
		ExpandChatButtonPressed(null);
	}

	/// <summary>
	/// force skips the guard against a collapse already in progress or done; the handlers are
	/// cleared so only MinimizeFinished runs when the reverse play ends.
	/// </summary>
	private void CollapseUI(bool force = false)
	{
		if (force || (_expandstate != State.Minimizing && _expandstate != State.Minimized))
		{
			_expandstate = State.Minimizing;
			_appearTweenGroup.onFinished -= TriggerExpandChat;
			_appearTweenGroup.onFinished -= ExpandFinished;
			_appearTweenGroup.onFinished -= MinimizeFinished;
			_appearTweenGroup.onFinished += MinimizeFinished;
			_appearTweenGroup.Play(forward: false);
			PlayerPrefs.SetInt("objectives_state", 2);
		}
	}

	/// <summary>
	/// While full screen is opening or open, the button uses the full-screen close tween instead of
	/// reversing the appear group.
	/// </summary>
	private void CollapseButtonPressed(GameObject button)
	{
		if (_expandstate != State.ExpandingToFullScreen && _expandstate != State.ExpandedToFullScreen)
		{
			CollapseUI();
		}
		else
		{
			DoubleDownChatButtonPressed(null);
		}
	}

	/// <summary>
	/// Needs _fullScreenMode, so it acts only after the full-screen tween has finished; the flag is
	/// cleared at once so a second press is ignored.
	/// </summary>
	private void DoubleDownChatButtonPressed(GameObject button)
	{
		if (_fullScreenMode && _expandstate != State.Expanding && _expandstate != State.Expanded)
		{
			_fullScreenMode = false;
			_expandstate = State.Minimizing;
			_fullScreenCloseTweenGroup.onFinished -= ExpandedFullScreenFinished;
			_fullScreenCloseTweenGroup.onFinished -= MinimizeFinished;
			_fullScreenCloseTweenGroup.onFinished += MinimizeFinished;
			_fullScreenCloseTweenGroup.Play(forward: true);
			PlayerPrefs.SetInt("objectives_state", 2);
		}
	}

	/// <summary>
	/// Plays the full-screen group backward; ContractedFullScreenFinished returns the state to
	/// Expanded.
	/// </summary>
	private void DownChatFromTopButtonPressed(GameObject button)
	{
		if (_fullScreenMode && _expandstate != State.Expanding && _expandstate != State.Expanded)
		{
			_fullScreenMode = false;
			_expandstate = State.ContractingFromFullScreen;
			_fullScreenTweenGroup.onFinished -= ExpandedFullScreenFinished;
			_fullScreenTweenGroup.onFinished -= ContractedFullScreenFinished;
			_fullScreenTweenGroup.onFinished += ContractedFullScreenFinished;
			_fullScreenTweenGroup.Play(forward: false);
		}
	}

	/// <summary>
	/// The collapse button is shown at the start rather than at the end, so the user can leave full
	/// screen while it opens.
	/// </summary>
	private void ExpandChatButtonPressed(GameObject button)
	{
		if (!_fullScreenMode && _expandstate != State.ExpandingToFullScreen && _expandstate != State.ExpandedToFullScreen)
		{
			_expandstate = State.ExpandingToFullScreen;
			_fullScreenTweenGroup.onFinished -= ContractedFullScreenFinished;
			_fullScreenTweenGroup.onFinished -= ExpandedFullScreenFinished;
			_fullScreenTweenGroup.onFinished += ExpandedFullScreenFinished;
			_collapseChatButton.SetActive(value: true);
			_fullScreenTweenGroup.Play(forward: true);
		}
	}

	/// <summary>
	/// Int casts truncate, e.g. scale 0.5 gives 7, 60, 214 and 25 from 15, 120, 428 and 51.
	/// </summary>
	private void UpdateConstSizesByScale(float scale)
	{
		SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT = (int)((float)ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT * scale);
		SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT = (int)((float)ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT * scale);
		SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT = (int)((float)ORIGINAL_SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT * scale);
		SHADOW_PADDING_TOP = (int)((float)ORIGINAL_SHADOW_PADDING_TOP * scale);
	}

	/// <summary>
	/// Rescales the reserved screen heights from the UI root's scale, then rebuilds every tween
	/// endpoint for the new height.
	/// </summary>
	private void HandleScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
	{
		float activeScale = UnityEngine.Object.FindObjectOfType<UIRoot>().activeScale;
		float scale = (Mathf.Approximately(activeScale, 1f) ? activeScale : (activeScale + (1f - activeScale)));
		UpdateConstSizesByScale(scale);
		UpdateChatFullTweens((int)Utilities.GetNonRetinaScreenSize().y);
	}

	/// <summary>
	/// Derives the normal (num) and full-screen (num2) panel heights from newHeight, then writes
	/// them into every tween. Example with newHeight 768 below MaxScreenHeightForExpandedChat and
	/// scale 1: num = 648, num2 = 753, so the background goes 699 to 804 after the 51 shadow
	/// padding.
	/// </summary>
	private void UpdateChatFullTweens(int newHeight)
	{
		// flag is true for Expanded, ExpandedToFullScreen and ContractingFromFullScreen, where the
		// panel is shown at rest or shrinking; those live sizes are set at once. flag2 picks the
		// full-screen values, and only for ExpandedToFullScreen.
		bool flag = _expandstate != State.Minimized && _expandstate != State.Minimizing && _expandstate != State.Expanding && _expandstate != State.ExpandingToFullScreen;
		bool flag2 = _expandstate == State.ExpandedToFullScreen;
		// At or above the configured height the larger 428 reserve is used, otherwise 120.
		int num = newHeight - ((newHeight >= _gameSettings.MaxScreenHeightForExpandedChat) ? SCREEN_HEIGHT_UNAVAILABLE_LOW_CHAT : SCREEN_HEIGHT_UNAVAILABLE_HIGH_CHAT);
		int num2 = newHeight - SCREEN_HEIGHT_UNAVAILABLE_MOBILE_CHAT_INPUT;
		_backgroundHeightExpandTween.to = num + SHADOW_PADDING_TOP;
		_backgroundHeightToFullscreenTween.from = num + SHADOW_PADDING_TOP;
		_backgroundHeightToFullscreenTween.to = num2 + SHADOW_PADDING_TOP;
		_backgroundHeightFullscreenCloseTween.from = num2 + SHADOW_PADDING_TOP;
		if (flag)
		{
			_backgroundHeightExpandTween.height = ((!flag2) ? num : num2) + SHADOW_PADDING_TOP;
		}
		// Example continued: num becomes 658 and num2 763 for positions and colliders, so the
		// background collider center y is 658 / 2 + 21 = 350.
		num2 += Y_OFFSET_FOR_CONTENTS;
		num += Y_OFFSET_FOR_CONTENTS;
		_chatHolderPositionExpandTween.to = new Vector3(0f, num);
		_chatHolderPositionToFullscreenTween.from = new Vector3(0f, num);
		_chatHolderPositionToFullscreenTween.to = new Vector3(0f, num2);
		_chatHolderPositionFullscreenCloseTween.from = new Vector3(0f, num2);
		if (flag)
		{
			_chatHolderPositionExpandTween.position = new Vector3(0f, (!flag2) ? num : num2);
		}
		// The center tweens keep their existing z and set x to 206, half of BACKGROUND_WIDTH.
		_backgroundColliderCenterExpandTween.to = new Vector3(206f, num / 2 + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterExpandTween.to.z);
		_backgroundColliderSizeExpandTween.to = new Vector3(BACKGROUND_WIDTH, num, _backgroundColliderSizeExpandTween.to.z);
		_backgroundColliderCenterToFullscreenTween.from = new Vector3(206f, num / 2 + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterToFullscreenTween.from.z);
		_backgroundColliderCenterToFullscreenTween.to = new Vector3(206f, num2 / 2 + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterToFullscreenTween.to.z);
		_backgroundColliderSizeToFullscreenTween.from = new Vector3(BACKGROUND_WIDTH, num, _backgroundColliderSizeToFullscreenTween.from.z);
		_backgroundColliderSizeToFullscreenTween.to = new Vector3(BACKGROUND_WIDTH, num2, _backgroundColliderSizeToFullscreenTween.to.z);
		_backgroundColliderCenterFullscreenCloseTween.from = new Vector3(206f, num2 / 2 + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterFullscreenCloseTween.from.z);
		_backgroundColliderSizeFullscreenCloseTween.from = new Vector3(BACKGROUND_WIDTH, num2, _backgroundColliderSizeFullscreenCloseTween.from.z);
		if (flag)
		{
			_backgroundColliderCenterExpandTween.cachedCollider.center = new Vector3(206f, ((!flag2) ? num : num2) / 2 + PADDING_FOR_BOX_COL_CENTER, _backgroundColliderCenterExpandTween.to.z);
			_backgroundColliderSizeExpandTween.cachedCollider.size = new Vector3(BACKGROUND_WIDTH, (!flag2) ? num : num2, _backgroundColliderSizeExpandTween.to.z);
		}
		// Example continued: num3 = 763 - 163 = 600 and num4 = 658 - 163 = 495 for the chat log
		// background.
		int num3 = num2 - CHAT_SPACE_UNAVAILABLE_IN_WINDOW;
		int num4 = num - CHAT_SPACE_UNAVAILABLE_IN_WINDOW;
		_chatLogBackgroundHeightExpandTween.to = num4;
		_chatLogBackgroundHeightToFullscreenTween.from = num4;
		_chatLogBackgroundHeightToFullscreenTween.to = num3;
		_chatLogBackgroundHeightFullscreenCloseTween.from = num3;
		if (flag)
		{
			_chatLogBackgroundHeightExpandTween.height = ((!flag2) ? num4 : num3);
		}
		// From here num4 is one less, 494 in the example, for the log panel and touch area; num3
		// is not reduced. Centers are the negative half of the height, e.g. -247.
		num4--;
		_chatLogPanelExpandTween.toSize = new Vector3(_chatLogPanelExpandTween.toSize.x, num4, _chatLogPanelExpandTween.toSize.z);
		_chatLogPanelExpandTween.toCenter = new Vector3(_chatLogPanelExpandTween.toCenter.x, (float)(-num4) / 2f, _chatLogPanelExpandTween.toCenter.z);
		_chatLogPanelToFullscreenTween.fromSize = new Vector3(_chatLogPanelToFullscreenTween.fromSize.x, num4, _chatLogPanelToFullscreenTween.fromSize.z);
		_chatLogPanelToFullscreenTween.fromCenter = new Vector3(_chatLogPanelToFullscreenTween.fromCenter.x, (float)(-num4) / 2f, _chatLogPanelToFullscreenTween.fromCenter.z);
		_chatLogPanelToFullscreenTween.toSize = new Vector3(_chatLogPanelToFullscreenTween.toSize.x, num3, _chatLogPanelToFullscreenTween.toSize.z);
		_chatLogPanelToFullscreenTween.toCenter = new Vector3(_chatLogPanelToFullscreenTween.toCenter.x, (float)(-num3) / 2f, _chatLogPanelToFullscreenTween.toCenter.z);
		_chatLogPanelFullscreenCloseTween.fromSize = new Vector3(_chatLogPanelFullscreenCloseTween.fromSize.x, num3, _chatLogPanelFullscreenCloseTween.fromSize.z);
		_chatLogPanelFullscreenCloseTween.fromCenter = new Vector3(_chatLogPanelFullscreenCloseTween.fromCenter.x, (float)(-num3) / 2f, _chatLogPanelFullscreenCloseTween.fromCenter.z);
		if (flag)
		{
			// ForceSetSizeAndCenter applies the live size at once, since the stored to values only
			// take effect on the next play.
			_chatLogPanelExpandTween.ForceSetSizeAndCenter(new Vector3(_chatLogPanelExpandTween.toSize.x, (!flag2) ? num4 : num3, _chatLogPanelExpandTween.toSize.z), new Vector3(_chatLogPanelExpandTween.toCenter.x, (float)(-((!flag2) ? num4 : num3)) / 2f, _chatLogPanelExpandTween.toCenter.z));
		}
		// The touch area y uses integer division before the float conversion, so an odd height
		// rounds toward zero, e.g. -495 / 2 gives -247.
		_chatLogTouchAreaCenterExpandTween.to = new Vector3(159f, -num4 / 2, _chatLogTouchAreaCenterExpandTween.to.z);
		_chatLogTouchAreaCenterToFullscreenTween.from = new Vector3(159f, -num4 / 2, _chatLogTouchAreaCenterToFullscreenTween.to.z);
		_chatLogTouchAreaCenterToFullscreenTween.to = new Vector3(159f, -num3 / 2, _chatLogTouchAreaCenterToFullscreenTween.to.z);
		_chatLogTouchAreaCenterFullscreenCloseTween.from = new Vector3(0f, -num3 / 2, _chatLogTouchAreaCenterFullscreenCloseTween.from.z);
		_chatLogTouchAreaSizeExpandTween.to = new Vector3(CHAT_AREA_WIDTH, num4, _chatLogTouchAreaSizeExpandTween.to.z);
		_chatLogTouchAreaSizeToFullscreenTween.from = new Vector3(CHAT_AREA_WIDTH, num4, _chatLogTouchAreaSizeToFullscreenTween.from.z);
		_chatLogTouchAreaSizeToFullscreenTween.to = new Vector3(CHAT_AREA_WIDTH, num3, _chatLogTouchAreaSizeToFullscreenTween.to.z);
		_chatLogTouchAreaSizeFullscreenCloseTween.from = new Vector3(CHAT_AREA_WIDTH, num3, _chatHolderPositionFullscreenCloseTween.to.z);
		if (flag)
		{
			_chatLogTouchAreaCenterExpandTween.cachedCollider.center = new Vector3(159f, (float)(-((!flag2) ? num4 : num3) / 2), _chatLogTouchAreaCenterExpandTween.to.z);
			_chatLogTouchAreaSizeExpandTween.cachedCollider.size = new Vector3(CHAT_AREA_WIDTH, (!flag2) ? num4 : num3, _chatLogTouchAreaSizeExpandTween.to.z);
		}
	}
}
