/*
 * Pans and zooms an orthographic scene camera over a board bounded by two restriction transforms.
 * Dragging, scroll-wheel and two-finger pinch input move the camera. Every move goes through
 * ContainCameraInWorld, which keeps the view inside the bounds. On release, the average of recent
 * drag deltas becomes momentum that Update decays with a curve. The static SetPanZoomTarget stores
 * a target that Update eases toward before raising SettlementControl.OnTargetReached. Static
 * freeze flags, set through SettlementControl events, gate user input and SetZoomNormalized.
 * Orthographic size runs from MaxZoom (zoomed out) down to MinZoom (zoomed in), and normalized
 * zoom 0 means MaxZoom while 1 means MinZoom.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Shared.Utility;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PanZoom : MonoBehaviour {
    public delegate void PanDelegate(Vector2 position);
    public delegate void PanOrZoomChanged(Vector2 panPosition, float zoom);
    public delegate void TargetReachedDelegate();

    /// <summary>
    /// FindZoomMax rewrites this, so it only starts at 6.
    /// </summary>
    public static float MaxZoom = 6f;
    public const float MinZoom = 1f;
    /// <summary>
    /// LerpZoomSensitvity maps a stored 0..1 preference onto the 2..6 range below.
    /// </summary>
    public static float ZoomSensitivity = 4f;
    public static Camera SceneCamera = null;
    private const float MinSensitivity = 2f;
    private const float MaxSensitivity = 6f;

    public event TargetReachedDelegate OnTargetReached = null;
    public event PanDelegate OnPanChanged = null;
    public event PanOrZoomChanged OnLateChange = null;

    /// <summary>
    /// These are static, so SetPanZoomTarget and the freeze handlers share them with every
    /// instance.
    /// </summary>
    private static bool _userInteractionFrozen = false;
    private static bool _codeInteractionFrozen = false;
    private static bool _HaveATargetPosition = false;

    private static Vector3 _StartingPositionPan = Vector3.zero;

    private static Vector3 _PanTarget = Vector3.zero;
    /// <summary>
    /// This uses the same 0..1 scale as SetZoomNormalized: 0 is MaxZoom and 1 is MinZoom.
    /// </summary>
    private static float _ZoomNormalizedTarget = 0f;
    private static float _StartZoomNormalized = 0f;

    [SerializeField]
    AnimationCurve _lerpCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [SerializeField]
    private float _touchPanThreshold = 5f;

    [SerializeField]
    private float _maxTapTime = 0.5f;

    [SerializeField]
    private AnimationCurve _momentumCurve;

    /// <summary>
    /// This is compared against a squared distance, so the snap radius is about 0.07 world units.
    /// </summary>
    private float _minDistanceForPanLerp = 0.005f;
    private float _lerp = 0f;

    float lastClickTime = -1f;
    /// <summary>
    /// Momentum survives release only if a large drag step happened within this many seconds before
    /// it.
    /// </summary>
    float _timeCancelMomentum = 0.05f;
    /// <summary>
    /// A drag step larger than this, after input scaling, on either axis counts as a big drag.
    /// </summary>
    float _lastDragCap = 10f;

    bool _possibleTap = false;
    float _tapDownTime;
    float _momentumStartTime;
    float _timeSinceLastBigDrag;

    Vector2 _dragMomentum = new Vector2(0f, 0f);
    Vector2 _lastDragDelta;
    /// <summary>
    /// The list holds the last 50 drag deltas; once Count reaches Capacity, OnDrag drops the
    /// oldest.
    /// </summary>
    List<Vector2> _dragDeltaList = new List<Vector2>(50);
    bool _dragging = false;
    private float _gestureScale = 0.02f;

    protected UIRoot _uiRoot = null;
    protected TutorialManager _tutorialManager = null;

    [SerializeField]
    private Camera _sceneCamera;
    private Vector3 _bottomRightCamView;
    private Vector3 _topLeftCamView;
    private Vector3 _middleCamView;

    [SerializeField]
    Transform topLeftRestriction;

    [SerializeField]
    Transform bottomRightRestriction;

    /// <summary>
    /// _lerp grows by deltaTime times 4, so a target animation completes in about 0.25 s.
    /// </summary>
    float _lerpMult = 4f;

    void OnScreenResolutionChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo) {
        StartCoroutine(FindZoomMaxNextFrame());
    }

    /// <summary>
    /// Steps MaxZoom down from 6 in 0.01 increments until the view height is no larger than the
    /// board height. An orthographic view is 2 × size tall, so for a board 8 units high the loop
    /// stops near size 4. The camera keeps its old size only if that is below the new maximum;
    /// otherwise it is left at MaxZoom.
    /// </summary>
    void FindZoomMax() {
        MaxZoom = 6;
        bool foundMax = false;
        float originalSize = _sceneCamera.orthographicSize;
        float zoomDec = 0.01f;
        while (!foundMax) {
            _sceneCamera.orthographicSize = MaxZoom;
            float boardheight = topLeftRestriction.position.y - bottomRightRestriction.position.y;
            Vector3 topRight = _sceneCamera.ViewportToWorldPoint(new Vector3(1, 1, _sceneCamera.nearClipPlane));
            Vector3 bottomLeft = _sceneCamera.ViewportToWorldPoint(new Vector3(0, 0, _sceneCamera.nearClipPlane));
            float screenSize = topRight.y - bottomLeft.y;

            if (screenSize <= boardheight) {
                foundMax = true;
                if (originalSize < MaxZoom) {
                    _sceneCamera.orthographicSize = originalSize;
                }
            } else {
                MaxZoom -= zoomDec;
            }
        }
    }

    /// <summary>
    /// Re-subscribing with -= then += avoids duplicate handlers when the component is enabled
    /// again. MaxZoom is recomputed one frame later.
    /// </summary>
    void OnEnable() {
        SceneCamera = _sceneCamera;
        _bottomRightCamView = new Vector3(1, 0, _sceneCamera.nearClipPlane);
        _topLeftCamView = new Vector3(0, 1, _sceneCamera.nearClipPlane);
        _middleCamView = new Vector3(.5f, .5f, _sceneCamera.nearClipPlane);

        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenResolutionChange;
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenResolutionChange;
        SettlementControl.OnFreezeCodeSettlementInteraction -= FreezeCodeSettlementInteraction;
        SettlementControl.OnFreezeCodeSettlementInteraction += FreezeCodeSettlementInteraction;
        SettlementControl.OnFreezeUserSettlementInteraction -= FreezeUserSettlementInteraction;
        SettlementControl.OnFreezeUserSettlementInteraction += FreezeUserSettlementInteraction;

        StartCoroutine(FindZoomMaxNextFrame());
    }
    /// <summary>
    /// Yielding 0 waits one frame before FindZoomMax runs.
    /// </summary>
    IEnumerator FindZoomMaxNextFrame() {
        yield return 0;
        FindZoomMax();
    }

    void OnDisable() {
        Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenResolutionChange;
        SettlementControl.OnFreezeCodeSettlementInteraction -= FreezeCodeSettlementInteraction;
        SettlementControl.OnFreezeUserSettlementInteraction -= FreezeUserSettlementInteraction;
    }

    /// <summary>
    /// MaxZoom is computed at once so the camera is bounded from the first frame, and again on the
    /// next frame. Any stored sensitivity is applied before preference changes are watched.
    /// </summary>
    void Awake() {
        if (_uiRoot == null) {
            _uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        }
        SceneCamera = _sceneCamera;
        _bottomRightCamView = new Vector3(1, 0, _sceneCamera.nearClipPlane);
        _topLeftCamView = new Vector3(0, 1, _sceneCamera.nearClipPlane);
        _middleCamView = new Vector3(.5f, .5f, _sceneCamera.nearClipPlane);
        FindZoomMax();
        _tutorialManager = ClientSingleton.Instance.TutorialManager;
        if (UserPrefs.HasKey(UserPrefs.KEY_ZOOM_SENSITIVITY, true)) {
            float lerp = PlayerPrefs.GetFloat(UserPrefs.KEY_ZOOM_SENSITIVITY);
            LerpZoomSensitvity(lerp);
        }
        StartCoroutine(FindZoomMaxNextFrame());
        UserPrefs.OnPlayerPrefChangedEvent -= OnZoomSensitivityChanged;
        UserPrefs.OnPlayerPrefChangedEvent += OnZoomSensitivityChanged;
    }

    /// <summary>
    /// The key is ignored, so any preference change rereads the sensitivity value.
    /// </summary>
    void OnZoomSensitivityChanged(string key) {
        float lerp = PlayerPrefs.GetFloat(UserPrefs.KEY_ZOOM_SENSITIVITY);
        LerpZoomSensitvity(lerp);
    }

    /// <summary>
    /// Mathf.Lerp clamps its input, so 0.5 gives 4 and values above 1 give 6.
    /// </summary>
    public static void LerpZoomSensitvity(float lerp) {
        ZoomSensitivity = Mathf.Lerp(MinSensitivity, MaxSensitivity, lerp);
    }

    void RefreshPostion() {
        CameraWasMoved(true);
    }

    /// <summary>
    /// ClearAll removes every SettlementControl subscriber, not just this component's.
    /// </summary>
    void OnDestroy() {
        UserPrefs.OnPlayerPrefChangedEvent -= OnZoomSensitivityChanged;
        SettlementControl.ClearAll();
    }

    /// <summary>
    /// This needs SceneCamera, which Awake or OnEnable sets. The start zoom is normalized the same
    /// way Update measures it: with MaxZoom 6, a size of 3.5 gives 0.5. _lerp is not reset here, so
    /// a target set mid-animation continues from the current progress.
    /// </summary>
    public static void SetPanZoomTarget(Vector3 targetPosition, float targetNormalizedZoomLevel) {
        _StartingPositionPan = SceneCamera.transform.localPosition;
        _StartZoomNormalized = Mathf.InverseLerp(MaxZoom, 1, SceneCamera.orthographicSize);
        _PanTarget = targetPosition;
        _ZoomNormalizedTarget = targetNormalizedZoomLevel;
        _HaveATargetPosition = true;
    }

    public static bool IsUserSettlementInteractionFrozen() {
        return _userInteractionFrozen;
    }

    public static bool IsCodeSettlementInteractionFrozen() {
        return _codeInteractionFrozen;
    }

    void FreezeCodeSettlementInteraction(bool freeze) {
        _codeInteractionFrozen = freeze;
    }

    void FreezeUserSettlementInteraction(bool freeze) {
        _userInteractionFrozen = freeze;
    }

    float TimeSinceMomentumStart {
        get {
            return Time.time - _momentumStartTime;
        }
    }

    void ResetMomentum() {
        _dragMomentum.x = 0;
        _dragMomentum.y = 0;
        _momentumStartTime = 0;
        _dragDeltaList.Clear();
    }

    /// <summary>
    /// With MaxZoom 6, an input of 0.4 gives size 6 + (1 − 6) × 0.4 = 4. The zoom event is raised
    /// even when the size is unchanged, and the view is not re-contained here.
    /// </summary>
    public static void SetZoomNormalized(float zoom) {
        if (!IsCodeSettlementInteractionFrozen() && SceneCamera != null) {
            SceneCamera.orthographicSize = Mathf.Lerp(MaxZoom, MinZoom, Mathf.Clamp01(zoom));
            SettlementControl.TriggerOnZoomChange(SceneCamera.orthographicSize);
        }
    }

    /// <summary>
    /// The frozen check comes before _dragging is set, so frozen drags never produce momentum. With
    /// two or more touches, _dragging is still set but the delta is neither recorded nor applied,
    /// so a pinch does not pan.
    /// </summary>
    void OnDrag(Vector2 delta) {
        if (IsUserSettlementInteractionFrozen())
            return;

        _dragging = true;
        float inputScale = Utilities.GetInputScale();
        if (Input.touchCount > 1)
            return;

        delta *= inputScale;

        _lastDragDelta = delta;
        // This stores a timestamp of the last big step, which OnPress compares against release
        // time.
        if (Mathf.Abs(_lastDragDelta.x) > _lastDragCap * inputScale || Mathf.Abs(_lastDragDelta.y) > _lastDragCap * inputScale) {
            _timeSinceLastBigDrag = Time.time;
        }

        if (_dragDeltaList.Count < _dragDeltaList.Capacity) {
            _dragDeltaList.Add(delta);
        } else {
            _dragDeltaList.RemoveAt(0);
            _dragDeltaList.Add(delta);
        }

        // On mobile, steps within _touchPanThreshold neither move the camera nor cancel a possible
        // tap. Elsewhere, any drag cancels the tap. The delta is multiplied by orthographic size
        // so panning covers more world distance when zoomed out.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            if (Mathf.Abs(delta.x) > _touchPanThreshold || Mathf.Abs(delta.y) > _touchPanThreshold) {
                _possibleTap = false;
                MoveCamera(delta * SceneCamera.orthographicSize);
            }
        } else {
            _possibleTap = false;
            MoveCamera(delta * SceneCamera.orthographicSize);
        }
    }

    public float ActiveScale() {
        if (_uiRoot == null) {
            _uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        }
        return _uiRoot.activeScale;
    }

    /// <summary>
    /// At ExpectedScreenHeight without double scale this returns 3. With double scale it returns
    /// 1.5. Below the UIRoot minimum height it uses that minimum instead of the screen height.
    /// </summary>
    float GetScaleUpForHit() {
        if (_uiRoot == null) {
            _uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        }

        if (UnityEngine.Screen.height < _uiRoot.minimumHeight) {
            return 3 * (_uiRoot.minimumHeight / Utilities.ExpectedScreenHeight);
        } else if (Utilities.RequiresMobileDoubleScale()) {
            return 1.5f * ((float)UnityEngine.Screen.height / Utilities.ExpectedScreenHeight);
        } else {
            return 3 * ((float)UnityEngine.Screen.height / Utilities.ExpectedScreenHeight);
        }
    }

    /// <summary>
    /// A positive delta zooms in and is clamped so size stays at least MinZoom; a negative delta is
    /// clamped so size stays at most MaxZoom. Callers pass the screen point mirrored through the
    /// screen centre, as Update does, so subtracting its offset moves the camera toward the real
    /// point. Example: size 4 and delta 1 give percent 0.25. A world point 4 units from the centre
    /// ends 3 units away at size 3, at the same screen spot.
    /// </summary>
    void ZoomCameraAtPoint(float delta, Vector2 screenPoint) {
        float usedDelta = delta;
        if (delta > 0) {
            usedDelta = Mathf.Clamp(delta, 0, _sceneCamera.orthographicSize - MinZoom);
        } else {
            usedDelta = Mathf.Clamp(delta, -(MaxZoom - _sceneCamera.orthographicSize), 0);
        }
        Vector3 pos = _sceneCamera.ScreenToWorldPoint((Vector3)screenPoint);
        float percent = (1f / _sceneCamera.orthographicSize) * usedDelta;
        MoveCameraWorld(_sceneCamera.transform.position - (pos - _sceneCamera.transform.position) * percent, false);
        ZoomCamera(usedDelta);
    }

    /// <summary>
    /// Subtracting delta means positive values zoom in. The zoom event fires only when the clamped
    /// size actually changed.
    /// </summary>
    void ZoomCamera(float delta) {
        float prevSize = _sceneCamera.orthographicSize;
        _sceneCamera.orthographicSize = Mathf.Clamp(_sceneCamera.orthographicSize - delta, MinZoom, MaxZoom);
        ContainCameraInWorld();
        if (!Mathf.Approximately(prevSize, _sceneCamera.orthographicSize)) {
            SettlementControl.TriggerOnZoomChange(_sceneCamera.orthographicSize);
        }
    }

    protected Vector2 GetScaledMousePosition() {
        float inputScale = Utilities.GetInputScale();
        return GetScreenPosition(Input.mousePosition * inputScale);
    }

    /// <summary>
    /// This mirrors the point through the non-retina screen size, flipping both axes.
    /// </summary>
    protected Vector2 GetScreenPosition(Vector2 point) {
        return new Vector2(Utilities.GetNonRetinaScreenSize().x - point.x, Utilities.GetNonRetinaScreenSize().y - point.y);
    }

    protected Vector2 GetScaledLastTouchPosition() {
        return new Vector2(Utilities.GetNonRetinaScreenSize().x - UICamera.lastTouchPosition.x * Utilities.GetInputScale(), Utilities.GetNonRetinaScreenSize().y - UICamera.lastTouchPosition.y * Utilities.GetInputScale());
    }

    Vector2 GetScaledTouchPosition(int index) {
        return Input.GetTouch(index).position * Utilities.GetInputScale();
    }

    /// <summary>
    /// The touch delta is rescaled by the frame time over the touch's own delta time. A zero touch
    /// deltaTime gives NaN or infinity, which falls back to 1.
    /// </summary>
    Vector2 GetScaledTouchDeltaPosition(int index) {
        float deltaTimeCorrection = Time.deltaTime / Input.GetTouch(index).deltaTime;
        if (float.IsNaN(deltaTimeCorrection) || float.IsInfinity(deltaTimeCorrection)) {
            deltaTimeCorrection = 1f;
        }
        return Input.GetTouch(index).deltaPosition * Utilities.GetInputScale() * deltaTimeCorrection;
    }

    void CameraWasMoved(bool force = false) {
    }

    /// <summary>
    /// With applyZpostion false, the camera keeps its current z and only x and y change.
    /// </summary>
    private void MoveCameraWorld(Vector3 position, bool applyZpostion) {
        if (applyZpostion) {
            _sceneCamera.transform.position = position;
        } else {
            _sceneCamera.transform.position = new Vector3(position.x, position.y, _sceneCamera.transform.position.z);
        }

        ContainCameraInWorld();
        CameraWasMoved();
    }

    /// <summary>
    /// Subtracting the delta makes the scene follow the drag direction.
    /// </summary>
    private void MoveCamera(Vector2 delta) {
        float x = _sceneCamera.transform.localPosition.x - delta.x;
        float y = _sceneCamera.transform.localPosition.y - delta.y;
        _sceneCamera.transform.localPosition = new Vector3(x, y, _sceneCamera.transform.localPosition.z);

        ContainCameraInWorld();
        CameraWasMoved();
    }

    /// <summary>
    /// If the view is wider or taller than the bounds, it is centred on that axis; otherwise an
    /// edge that crossed a bound is pushed back. The topLeft restriction has the larger y, so "too
    /// high" means above it. Example: bounds x −10..10, half-width 3, camera at −8: the left edge
    /// at −11 is outside, so x becomes −10 + 3 = −7.
    /// </summary>
    private void ContainCameraInWorld() {
        Vector3 topLeft = _sceneCamera.ViewportToWorldPoint(_topLeftCamView);
        Vector3 bottomRight = _sceneCamera.ViewportToWorldPoint(_bottomRightCamView);
        Vector3 middle = _sceneCamera.ViewportToWorldPoint(_middleCamView);
        // Corners are read once before any change, so both edge checks use pre-clamp positions;
        // the right and bottom checks reuse the same half-extent middle − topLeft.
        Vector3 newPos = new Vector3(_sceneCamera.transform.position.x, _sceneCamera.transform.position.y, _sceneCamera.transform.position.z);

        float camWidth = Mathf.Abs(topLeft.x - bottomRight.x);
        float restrictWidth = Mathf.Abs(topLeftRestriction.position.x - bottomRightRestriction.position.x);

        float camHeight = Mathf.Abs(topLeft.y - bottomRight.y);
        float restrictHeight = Mathf.Abs(topLeftRestriction.position.y - bottomRightRestriction.position.y);

        if (camWidth > restrictWidth) {
            newPos.x = (bottomRightRestriction.position.x + topLeftRestriction.position.x) * .5f;
        } else {
            bool moved = false;
            if (topLeft.x < topLeftRestriction.position.x) {
                newPos.x = topLeftRestriction.position.x + (middle.x - topLeft.x);
                moved = true;
            }
            if (bottomRight.x > bottomRightRestriction.position.x) {
                newPos.x = bottomRightRestriction.position.x - (middle.x - topLeft.x);
                moved = true;
            }
            if (moved) {
                _sceneCamera.transform.position = newPos;
                if (camWidth > restrictWidth) {
                    newPos.x = (bottomRightRestriction.position.x + topLeftRestriction.position.x) * .5f;
                }
            }
        }

        if (camHeight > restrictHeight) {
            newPos.y = (bottomRightRestriction.position.y + topLeftRestriction.position.y) * .5f;
        } else {
            bool moved = false;
            if (topLeft.y > topLeftRestriction.position.y) {
                newPos.y = topLeftRestriction.position.y + (middle.y - topLeft.y);
                moved = true;
            }
            if (bottomRight.y < bottomRightRestriction.position.y) {
                newPos.y = bottomRightRestriction.position.y - (middle.y - topLeft.y);
                moved = true;
            }
            if (moved) {
                _sceneCamera.transform.position = newPos;
                if (camHeight > restrictHeight) {
                    newPos.y = (bottomRightRestriction.position.y + topLeftRestriction.position.y) * .5f;
                }
            }
        }

        _sceneCamera.transform.position = newPos;
    }

    /// <summary>
    /// Each frame, momentum is multiplied by the curve value at time since release times the
    /// momentum scale, so it decays multiplicatively rather than by a fixed amount.
    /// </summary>
    void Update() {
        if (!IsUserSettlementInteractionFrozen()) {
            if (!_dragging && _dragMomentum != Vector2.zero) {
                _dragMomentum *= _momentumCurve.Evaluate(TimeSinceMomentumStart) * Utilities.GetMomentumScale();
                MoveCamera(_dragMomentum * SceneCamera.orthographicSize);
            }

            float scroll = 0;
            scroll = Input.GetAxis("Mouse ScrollWheel");

            // The scroll wheel takes precedence; a pinch is read only when the wheel is idle and
            // both touches moved.
            if (Mathf.Approximately(scroll, 0) && Input.touchCount == 2) {
                if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                    if (Input.GetTouch(1).phase == TouchPhase.Moved) {
                        Vector2 prevTouches = (GetScaledTouchPosition(0) - GetScaledTouchPosition(1));
                        // prevTouches holds the present finger separation and currentTouches the
                        // separation one step back, positions minus deltas. Spreading the fingers
                        // from 300 to 320 therefore gives (320 − 300) × 0.02 = 0.4, which zooms
                        // in.
                        Vector2 currentTouches = (GetScaledTouchPosition(0) - GetScaledTouchDeltaPosition(0)) - ((GetScaledTouchPosition(1)) - (GetScaledTouchDeltaPosition(1)));
                        scroll = (prevTouches.magnitude - currentTouches.magnitude) * _gestureScale;
                    }
                }
            }

            if (!Mathf.Approximately(scroll, 0)) {
                // This passes the mirrored cursor position that ZoomCameraAtPoint expects,
                // including for pinches.
                Vector2 pos = new Vector2(UnityEngine.Screen.width - Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y);
                ZoomCameraAtPoint(scroll, pos);
            }
        }

        // Target animation runs even while user interaction is frozen.
        if (_HaveATargetPosition) {
            _lerp = Mathf.Clamp01(_lerp + Time.deltaTime * _lerpMult);
            float v = _lerpCurve.Evaluate(_lerp);
            bool reachedXYTarget = false;
            bool reachedZoomTarget = false;
            // Once pan and zoom are both reached, the event fires once, the flag clears and _lerp
            // restarts at 0 for the next target.
            if (_sceneCamera.transform.localPosition != _PanTarget) {
                Vector3 movedPos = Vector3.Lerp(_StartingPositionPan, _PanTarget, v);
                float x = movedPos.x;
                float y = movedPos.y;
                _sceneCamera.transform.localPosition = new Vector3(x, y, _sceneCamera.transform.localPosition.z);
                if (_minDistanceForPanLerp >= Vector2.SqrMagnitude(_sceneCamera.transform.localPosition - _PanTarget)) {
                    //Incase it never hits the target then we lerped towards, lets force it to, since it's close enough
                    _sceneCamera.transform.localPosition = _PanTarget;
                    reachedXYTarget = true;
                }
                ContainCameraInWorld();
                CameraWasMoved();
            } else {
                reachedXYTarget = true;
            }

            float currentZoom = Mathf.InverseLerp(MaxZoom, MinZoom, SceneCamera.orthographicSize);
            if (!Mathf.Approximately(currentZoom, _ZoomNormalizedTarget)) {
                SetZoomNormalized(Mathf.Lerp(_StartZoomNormalized, _ZoomNormalizedTarget, v));
            } else {
                SetZoomNormalized(_ZoomNormalizedTarget);
                reachedZoomTarget = true;
            }
            if (reachedXYTarget && reachedZoomTarget) {
                SettlementControl.TriggerOnTargetReached();
                _HaveATargetPosition = false;
                _lerp = 0;
            }
        }
    }

    /// <summary>
    /// A press starts a possible tap and cancels any running momentum. On release after a drag,
    /// momentum is kept only if a big step occurred within _timeCancelMomentum. It is then the
    /// average of the buffered deltas, so (12,0) and (8,0) give (10,0).
    /// </summary>
    void OnPress(bool pressed) {
        if (pressed) {
            _possibleTap = true;
            _tapDownTime = Time.time;
            if (_dragMomentum != Vector2.zero) {
                ResetMomentum();
            }
        } else {
            if (_dragging) {
                _dragging = false;
                _momentumStartTime = Time.time;
                if (Time.time - _timeSinceLastBigDrag > _timeCancelMomentum) {
                    ResetMomentum();
                } else {
                    foreach (Vector2 dragMo in _dragDeltaList) {
                        _dragMomentum += dragMo;
                    }
                    _dragMomentum /= _dragDeltaList.Count;
                    _dragDeltaList.Clear();
                }
            }
        }

        // A tap needs fewer than two touches, no pan that cleared the tap flag, a press under
        // _maxTapTime, and more than 0.3 s since the last reported tap.
        if (!pressed && Input.touchCount < 2) {
            if (_possibleTap && (Time.time - _tapDownTime < _maxTapTime) && lastClickTime + 0.3f < Time.time) { //tap threshold
                lastClickTime = Time.time;
                SettlementControl.TriggerSettlementBGClicked();
            }
        }
    }
}
