using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// Hosts the tutorial overlay: advisor window, click marker with arrow, skip button, and four box
/// colliders that surround one clickable hole so taps elsewhere are swallowed.
/// </summary>
public class TutorialHolder : MonoBehaviour
{
    private const float MARKER_RADIUS = 40f;             //clear-out circle radius
    private const float TUTORIAL_WINDOW_HALF_HEIGHT = 100f; //half of tutorial_window.png's height

    private const float MARKER_OUTSIDE_RADIUS = MARKER_RADIUS * 2;

    //is set on tutorial_window.png and ClickShield.png in the scene
    private const int NOMINAL_WINDOW_HEIGHT = 768;

    // == ------------ == //

    [SerializeField]
    private GameObject _windowHolder;

    [SerializeField]
    private TutorialWindow _advisorWindow;

    [SerializeField]
    private Transform _arrowHolder;
    
    [SerializeField]
    private UISprite _clickMarker;

    [SerializeField]
    private BoxCollider _topCollider;

    [SerializeField]
    private BoxCollider _bottomCollider;

    [SerializeField]
    private BoxCollider _leftCollider;

    [SerializeField]
    private BoxCollider _rightCollider;
   
    [SerializeField]
    private UIImageButton _skipButton;

    // == ------------ == //

    private TutorialManager _tutorialManager;


    //true if the tutorial window's open, false otherwise
    public bool IsCinematicOpen { get { return _advisorWindow.IsOpen; } }

    // == ------------ == //

    void Awake()
    {
        _tutorialManager = ClientSingleton.Instance.TutorialManager;

        //set up handler for skipping
        UIEventListener.Get(_skipButton.gameObject).onClick += HandleSkipClick;
    }

	// == ------------ == //
	private void HandleSkipClick(GameObject go)
	{
		_tutorialManager.SkipTutorial();
	}
	// == ------------ == //

	void OnEnable()
    {
        // Registration here is paired with the unregister in OnDisable, so the manager only holds
        // this holder while it is enabled.
        _tutorialManager.RegisterTutorialHolder(this);

        //show/hide skip button
        _skipButton.gameObject.SetActive(!_tutorialManager.TutorialComplete);
    }

    void OnDisable()
    {
        // Unity reports destroyed objects as null, so these checks guard OnDisable during scene
        // teardown.
        if (_skipButton != null)
        {
            _skipButton.gameObject.SetActive(false);
        }

        if (_tutorialManager != null)
        {
            _tutorialManager.UnregisterTutorialHolder();
        }
    }

    void Update()
    {
		// Disable skipping in non debug tutorials
		if (_skipButton.gameObject.activeInHierarchy && ClientSingleton.Instance != null && !ClientSingleton.Instance.GameConfig.IsDebug)
		{
			_skipButton.gameObject.SetActive(false);
		}
    }

    //pass false to displace the four colliders used to rule out taps to UI or screen edges
    public void SetBlockersActive(bool active)
    {
        _topCollider.gameObject.SetActive(active);
        _bottomCollider.gameObject.SetActive(active);
        _leftCollider.gameObject.SetActive(active);
        _rightCollider.gameObject.SetActive(active);
    }

    /// <summary>
    /// Position the parts of the user interface that control click masking
    /// </summary>
    /// <param name="screenPos">the position to center the hole on, in dynamic pixels</param>
    /// <param name="markerOffset">offset from the position of the hole to the position of the click prompt</param>
    /// <param name="showCircle">whether to show the circular highlight sprite</param>
    /// <param name="position">Where the arrow tip of the prompt will point</param>
	public void SetClickPosition(Vector2 screenPos, Vector2 markerOffset, bool showCircle, TutorialManager.TutorialArrowPosition position)
    {
        // Blockers may have been switched off by ClearAll, so they are re-enabled before being
        // resized.
        SetBlockersActive(true);

        //figure out screen edges and center-of-screen in dynamic pixels
        float nonRetinaScreenHeight = Utilities.GetNonRetinaScreenSize().y / 2;
        float nonRetinaScreenWidth = Utilities.GetNonRetinaScreenSize().x / 2;

        //clickable areas are identified in NGUI pixels. everything else is dynamic pixels.
        //so figure the scale factor between NGUI pixels and dynamic pixels,
        //by checking the ratio between the current window height and the nominal (NGUI pixel) height
        var scale = Utilities.GetInputScale();

        //shift screen coords to be relative to the center of the screen, as Unity's Input.mousePos is
        //change origin from top left to center of screen
        screenPos *= scale;
        // The origin becomes the screen centre. For example, with half-sizes 512x384 and a scale
        // of 1, the point (600,500) becomes (88,116) before markerOffset is added.
        screenPos -= new Vector2(nonRetinaScreenWidth, nonRetinaScreenHeight);
        screenPos += markerOffset;

        //Upscale screenPos by the UIRoot scaling factor
        // when the screen height is below its minimum height
        UIRoot root = FindObjectOfType<UIRoot>();
        // The half-sizes are scaled along with the position so the collider maths below stays in
        // one unit. For example, a minimumHeight of 768 on a 600-pixel screen gives a factor of
        // 1.28.
        if (Screen.height < root.minimumHeight)
        {
            float factor = (float)root.minimumHeight / Screen.height;
            screenPos *= factor;
            nonRetinaScreenWidth *= factor;
            nonRetinaScreenHeight *= factor;
        }

        //set circle active and place it
        _clickMarker.gameObject.SetActive(showCircle);

        // The arrow turns 90 degrees for each step of the enum's integer value, so reordering
        // TutorialArrowPosition changes where the arrow points.
        _arrowHolder.rotation = Quaternion.Euler(0, 0, 90 * (int)position);
        
        _clickMarker.transform.localPosition = new Vector3(screenPos.x, screenPos.y,
                                                          _clickMarker.transform.localPosition.z);

        //set up ruleout colliders, again being careful to account for screen vs NGUI pixel differences

        //top collider
        float topDiff = nonRetinaScreenHeight - screenPos.y - MARKER_RADIUS; //the height of the region above the hole, in dynamic pixels
        // The collider spans from the top of the hole to the top of the screen and is centred
        // halfway along. With a half-height of 384 and a hole at y=116, topDiff = 384-116-40 = 228
        // and the centre is 384-114 = 270.
        _topCollider.transform.localPosition = new Vector3(0, nonRetinaScreenHeight - (topDiff/2), _topCollider.transform.localPosition.z);
        _topCollider.size = new Vector3(Screen.width, topDiff, 1);

        //bottom collider
        float bottomDiff = screenPos.y + nonRetinaScreenHeight - MARKER_RADIUS;
        // This mirrors the top collider: it spans from the bottom of the screen up to the lower
        // edge of the hole.
        _bottomCollider.transform.localPosition = new Vector3(0, -nonRetinaScreenHeight + (bottomDiff/2), _bottomCollider.transform.localPosition.z);
        _bottomCollider.size = new Vector3(Screen.width, bottomDiff, 1);

        //left collider
        float leftDiff = screenPos.x + nonRetinaScreenWidth - MARKER_RADIUS;
        // This spans from the left screen edge to the left edge of the hole, at full screen
        // height.
        _leftCollider.transform.localPosition = new Vector3(-nonRetinaScreenWidth + (leftDiff/2), 0, _leftCollider.transform.localPosition.z);
        _leftCollider.size = new Vector3(leftDiff, Screen.height, 1);

        //right collider
        float rightDiff = nonRetinaScreenWidth - screenPos.x - MARKER_RADIUS;
        // This spans from the right edge of the hole to the right screen edge.
        _rightCollider.transform.localPosition = new Vector3(nonRetinaScreenWidth - (rightDiff/2), 0, _rightCollider.transform.localPosition.z);
        _rightCollider.size = new Vector3(rightDiff, Screen.height, 1);
    }
    /// <summary>
    /// Show a cinematic (but it is not the actual cinematic nor full screen).
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="opening">If set to <c>true</c> opening.</param>
    public void ShowCinematic(TutorialWindow.TutorialWindowState state, bool opening)
    {
        //pass data along to the window
        _advisorWindow.SetData(state, opening);

        //also, make sure nothing's clickable right now (especially to make sure closing cinematics stands out)
        if (opening)
        {
            // A zero position ends up at minus half the screen size, which places the hole at the
            // screen corner, and the circle stays hidden.
            SetClickPosition(Vector2.zero, Vector2.zero, false, TutorialManager.TutorialArrowPosition.TUTAP_TOP);
        }
    }

    /// <summary>
    /// Hide the cinematic and animate it out of the screen.
    /// </summary>
    public void HideCinematic()
    {
        _advisorWindow.CloseWindow();
    }

	// -------------------------------------------------//
	/// <summary>
	/// Will allow no input other than the click to continue button
	/// spesified forceShowCircle = true if the circle outline should be show.
	/// Green circle is shown when the correct area is touched.
	/// </summary>
    public void BlockAllInput(bool forceShowCircle = false)
    {
        SetBlockersActive(true);
        _clickMarker.gameObject.SetActive(forceShowCircle);
        // Only the top collider is stretched over the whole screen. The other three keep their
        // last size and position.
        _topCollider.transform.localPosition = new Vector3(0, 0, _topCollider.transform.localPosition.z);
        _topCollider.size = new Vector3(Screen.width, Screen.height, 1);
    }

    /// <summary>
    /// Clears all overlays in the holder.
    /// </summary>
    public void ClearAll()
    {
        _clickMarker.gameObject.SetActive(false);
        _skipButton.gameObject.SetActive(false);
        // This also hides the skip button, so a tutorial that resumes must show it again.
        SetBlockersActive(false);
    }

    /// <summary>
    /// Set wether the skip button is visible or not
    /// </summary>
    public void SetSkipButtonVisible(bool visible)
    {
        _skipButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// This is used so that the skip button doesn't get messed about because of the enable disable scene stuff.. never remove this method.
    /// </summary>
    public void RemoveAdditiveSceneEnableDisable()
    {
        Destroy(_skipButton.gameObject.GetComponent<AdditiveSceneEnableDisable>());
    }
}
