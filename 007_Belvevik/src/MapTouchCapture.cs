/*
 * Turns mouse, touch and scripted requests into movement and zoom of an orthographic map camera,
 * and reports the result as tile coordinates. Drags, pinches, scroll-wheel input, momentum, object
 * tracking and animated pans all move the camera through MoveCamera, MoveCameraWorld or the pan
 * step in Update, and each of these ends in CameraWasMoved. CameraWasMoved works out the tile
 * under the camera and, when it changes, raises the coordinate event and rebuilds the visible tile
 * rect. Camera, tile and frozen state are static, so the static helpers can be called before any
 * instance exists, but they need MapCamera, which Awake assigns. Taps become tile selections
 * through a raycast against this object's collider.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.WorldMap;
using Screen = UnityEngine.Screen;

public class MapTouchCapture : MonoBehaviour {
    /// <summary>
    /// Set by LerpZoomSensitvity to a value between MinSensitivity and MaxSensitivity.
    /// </summary>
    public static float ZoomSensitivity = 4;
    public const float MapCameraDepth = 2;
    public const float TileWidth = 128f;
    public const float TileHeight = 128f;
    /// <summary>
    /// These bound the camera's orthographicSize, so MaxZoom is the widest view and MinZoom the
    /// closest.
    /// </summary>
    public const float MaxZoom = 7f;
    public const float MinZoom = 1f;
    public const int MaxTilesWide = 150;
    public const int MaxTilesHigh = 150;

    private const float MinSensitivity = 2f;
    private const float MaxSensitivity = 6f;
    /// <summary>
    /// Extra tiles added on every side of the visible tile rect, so tiles just off screen are
    /// included.
    /// </summary>
    private const int WidenRectByNumTiles = 2;

    #region Public fields

    public static bool LockZoomToCentre = false; //Should the zoom lock relative to the centre of the screen?
    /// <summary>
    /// Static, so the last instance to run Awake decides which camera every static helper uses.
    /// </summary>
    public static Camera MapCamera = null;
    #endregion


    #region Private fields
    static Transform _TrackObjectTransform;
    static bool _IsTracking = false;

    /// <summary>
    /// Half of MaxTilesWide and MaxTilesHigh: the realm-relative tile the camera sits over at the
    /// model-space centre.
    /// </summary>
    private static MapPoint _CenterScreenTile = new MapPoint(75, 75);
    /// <summary>
    /// Together with _TileOffset, this makes GetCameraPositionForTile and the tile rounding in
    /// CameraWasMoved inverses of each other (see GetCameraPositionForTile).
    /// </summary>
    private static Vector3 _CameraPositionOffset = new Vector3(64.5f, -75.5f, 0);
    private static Vector3 _TileOffset = new Vector3(74.5f, -74.5f, 0);

    [SerializeField]
    private AnimationCurve _momentumCurve;
    [SerializeField]
    private Camera _mapCamera;
    [SerializeField]
    private Rect _panAreaRestriction;

    private bool _dragging;
    private Vector3 _startCameraPos;
    private Vector3 _targetCameraPos;
    private float _lerp;
    private bool _possibleTap = false;
    private float _tapDownTime;
    private float _momentumStartTime;
    private float _timeSinceLastBigDrag;
    /// <summary>
    /// Rate at which _lerp rises from 0 to 1, so a pan to a target takes about 0.25 seconds.
    /// </summary>
    private float _lerpMult = 4.0f;
    private Vector2 _lastDragDelta;
    /// <summary>
    /// A release counts toward momentum only if the last big drag happened within this many
    /// seconds.
    /// </summary>
    private float _timeCancelMomentum = 0.05f;
    /// <summary>
    /// A drag delta larger than this on either axis, after input scaling, counts as a big drag.
    /// </summary>
    private float _lastDragCap = 10f;


    private int _eventMask;
    #endregion

    #region Momentum vars
    private Vector2 _dragMomentum = new Vector2(0, 0);
    /// <summary>
    /// The capacity of 50 also serves as the limit on how many recent drag deltas OnDrag keeps.
    /// </summary>
    private List<Vector2> _dragDeltaList = new List<Vector2>(50);
    #endregion

    #region Inspector fields
    protected UIRoot _uiRoot;	// Support for multiple UI roots
    [SerializeField]
    AnimationCurve _lerpCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [SerializeField]
    float _touchPanThreshold = 5.0f;
    [SerializeField]
    float _maxTapTime = 0.5f;
    /// <summary>
    /// Converts a change in pinch distance, in scaled pixels, into a zoom delta: spreading the
    /// fingers by 50 pixels gives 1.0.
    /// </summary>
    private float _gestureScale = 0.02f;
    #endregion

    private static bool _userInteractionFrozen = false;
    private static bool _codeInteractionFrozen = false;
    private static MapRect _worldTileSpaceRect = new MapRect();

    /// <summary>
    /// When set and no pan is running, Update starts an animated pan to this tile.
    /// </summary>
    private static MapPoint _PanToTileTarget = null;
    private static bool _HaveATargetPosition = false;

    /// <summary>
    /// Squared distance below which a pan snaps to its target, about 0.22 units.
    /// </summary>
    private float _minDistanceForPanLerp = 0.05f;
    #region Unity Methods
    /// <summary>
    /// Caches the camera and its event mask, builds the first tile rect, and subscribes to freeze,
    /// region and preference events. Each handler is removed before it is added, so running Awake
    /// again does not register it twice.
    /// </summary>
    void Awake() {
		if (_uiRoot == null) {
			_uiRoot = FindObjectOfType(typeof (UIRoot)) as UIRoot;
		}
        MapCamera = _mapCamera;
        _eventMask = (int)_mapCamera.GetComponent<UICamera>().eventReceiverMask;
        UpdateWorldTileSpaceRect(_mapCamera);

        MapControl.OnFreezeCodeMapInteraction -= FreezeCodeMapInteraction;
        MapControl.OnFreezeCodeMapInteraction += FreezeCodeMapInteraction;

        MapControl.OnFreezeUserMapInteraction -= FreezeUserMapInteraction;
        MapControl.OnFreezeUserMapInteraction += FreezeUserMapInteraction;
        WorldMap.OnRegionChanged -= RefreshPostion;
        WorldMap.OnRegionChanged += RefreshPostion;

        // Update from pref
        if (UserPrefs.HasKey(UserPrefs.KEY_ZOOM_SENSITIVITY, true)) {
            float savedPref = PlayerPrefs.GetFloat(UserPrefs.KEY_ZOOM_SENSITIVITY);
            LerpZoomSensitvity(savedPref);
        }

        // Register for updates;
        UserPrefs.OnPlayerPrefChangedEvent -= this.OnZoomSensitivityChanged;
        UserPrefs.OnPlayerPrefChangedEvent += this.OnZoomSensitivityChanged;

    }

    /// <summary>
    /// Ignores which key changed and rereads the zoom sensitivity preference on every change.
    /// </summary>
    void OnZoomSensitivityChanged(string key) {
        float savedPref = PlayerPrefs.GetFloat(UserPrefs.KEY_ZOOM_SENSITIVITY);
        LerpZoomSensitvity(savedPref);
    }

    /// <summary>
    /// Maps a stored value in 0..1 onto the 2..6 range: 0.5 gives a sensitivity of 4. Mathf.Lerp
    /// clamps the value, so results stay in that range.
    /// </summary>
    public static void LerpZoomSensitvity(float lerp) {
        ZoomSensitivity = Mathf.Lerp(MinSensitivity, MaxSensitivity, lerp);
    }


    /// <summary>
    /// Forces the coordinate event and a tile rect rebuild even when the camera's tile is
    /// unchanged, because the region has changed under it.
    /// </summary>
    void RefreshPostion() {
        CameraWasMoved(true);
    }

    void OnDestroy() {
        UserPrefs.OnPlayerPrefChangedEvent -= this.OnZoomSensitivityChanged;

        WorldMap.OnRegionChanged -= RefreshPostion;
        MapControl.OnFreezeCodeMapInteraction -= FreezeCodeMapInteraction;
        MapControl.OnFreezeUserMapInteraction -= FreezeUserMapInteraction;
    }

    public static bool IsUserMapInteractionFrozen() {
        return _userInteractionFrozen;
    }

    public static bool IsCodeMapInteractionFrozen() {
        return _codeInteractionFrozen;
    }

    /// <summary>
    /// Does nothing until WorldMapMediator.GridUpperLeft is set. Projects the viewport corners at
    /// the far clip plane into the root's local space, then divides by the tile size and adds the
    /// tile offset to get tile columns and rows. For example, a top-left x of -640 gives -5 + 74.5
    /// = 69.5, which floors to 69 and widens to 67. Rows are negated because local y grows upward
    /// while rows grow downward. The results are shifted into model coordinates and clamped to the
    /// 150x150 realm. The max values are clamped to at least the min values, so the rect is never
    /// inverted.
    /// </summary>
    private static void UpdateWorldTileSpaceRect(Camera cam) {
        // update realm bounds
        MapPoint realmUpperLeft = WorldMapMediator.GridUpperLeft;
        if (realmUpperLeft != null) {
            // bounds of the whole screen
            Vector3 topLeft = cam.ViewportToWorldPoint(new Vector3(0, 1, cam.farClipPlane));
            Vector3 bottomRight = cam.ViewportToWorldPoint(new Vector3(1, 0, cam.farClipPlane));

            // convert to pixel space
            Vector3 topLeftPX = cam.transform.root.InverseTransformPoint(topLeft);
            Vector3 bottomRightPX = cam.transform.root.InverseTransformPoint(bottomRight);

            // convert to tile coordinates
            int minX = Mathf.FloorToInt(topLeftPX.x / TileWidth + _TileOffset.x);
            int minY = -Mathf.FloorToInt(topLeftPX.y / TileHeight + _TileOffset.y);
            int maxX = Mathf.CeilToInt(bottomRightPX.x / TileWidth + _TileOffset.x);
            int maxY = -Mathf.CeilToInt(bottomRightPX.y / TileHeight + _TileOffset.y);

            //if we should be showing a widened rect of world tiles, make it so
            minX -= WidenRectByNumTiles;
            minY -= WidenRectByNumTiles;
            maxX += WidenRectByNumTiles;
            maxY += WidenRectByNumTiles;

            // clamp to realm-relative bounds
            minX = Utilities.Clamp(minX + realmUpperLeft.X, realmUpperLeft.X, realmUpperLeft.X + MaxTilesWide);
            minY = Utilities.Clamp(minY + realmUpperLeft.Y, realmUpperLeft.Y, realmUpperLeft.Y + MaxTilesHigh);
            maxX = Utilities.Clamp(maxX + realmUpperLeft.X, minX, realmUpperLeft.X + MaxTilesWide);
            maxY = Utilities.Clamp(maxY + realmUpperLeft.Y, minY, realmUpperLeft.Y + MaxTilesHigh);

            // build a maprect with these coords
            _worldTileSpaceRect = MapRect.FromLTRB(minX, minY, maxX, maxY);

            // this call refreshes the view
            MapControl.TriggerWorldTileSpaceRectChange(_worldTileSpaceRect);
        }
    }

    public static MapRect GetWorldTileSpaceRect() {
        return _worldTileSpaceRect;
    }

    private static MapPoint _LastCoordsInRealm = new MapPoint(0, 0);
    private static MapPoint _CoordsInRealm = new MapPoint(0, 0);
    public static MapPoint GetCoordsInRealm() {
        return _CoordsInRealm;
    }

    /// <summary>
    /// Returns a map point for the true model space center of the screen
    /// </summary>
    /// <returns></returns>
    public static MapPoint GetRealmCenterModelTile() {
        // Throws if GridUpperLeft has not been set yet.
        return new MapPoint(WorldMapMediator.GridUpperLeft.X + _CenterScreenTile.X, WorldMapMediator.GridUpperLeft.Y + _CenterScreenTile.Y);
    }

    /// <summary>
    /// Pans the map camera to a specific realm relative coordinate
    /// </summary>
    /// <param name="target"> pass in null for the model space center of die realm</param>
    public static void SetToTilePosition(MapPoint target) {
        if (target == null) {
            target = GetRealmCenterModelTile();
        }

        _HaveATargetPosition = false;
        SetPanToTileTarget(null);

        MapCamera.transform.localPosition = GetCameraPositionForTile(target, MapCamera.transform.localPosition.z);

        // Convert.ToInt32 rounds to the nearest integer, and ties go to the even number.
        _CoordsInRealm.X = Convert.ToInt32(MapCamera.transform.localPosition.x / TileWidth + _TileOffset.x);
        _CoordsInRealm.Y = -Convert.ToInt32(MapCamera.transform.localPosition.y / TileHeight + _TileOffset.y);

        if (_CoordsInRealm.X != _LastCoordsInRealm.X || _CoordsInRealm.Y != _LastCoordsInRealm.Y) {
            MapControl.TiggerCoordsInRealmChanged(_CoordsInRealm);
            _LastCoordsInRealm.X = _CoordsInRealm.X;
            _LastCoordsInRealm.Y = _CoordsInRealm.Y;

            UpdateWorldTileSpaceRect(MapCamera);
        }
    }

    public static void SetPanToTileTarget(MapPoint target) {
        _PanToTileTarget = target;
    }

    private void FreezeCodeMapInteraction(bool freeze) {
        _codeInteractionFrozen = freeze;
    }

    private float TimeSinceMomentumStart {
        get {
            return Time.time - _momentumStartTime;
        }
    }

    private Vector2 GetScaledTouchDeltaPosition(int index) {
        // Rescales the touch's movement from the touch sample's duration to this frame's duration.
        // A touch deltaTime of zero gives NaN or infinity, and the factor then falls back to 1.
        float delta = Time.deltaTime / Input.GetTouch(index).deltaTime;
        if (float.IsNaN(delta) || float.IsInfinity(delta)) {
            delta = 1;
        }

        return Input.GetTouch(index).deltaPosition * Utilities.GetInputScale() * delta;
    }

    private Vector2 GetScaledTouchPosition(int index) {
        return Input.GetTouch(index).position * Utilities.GetInputScale();
    }

    private void FreezeUserMapInteraction(bool freeze) {
        _userInteractionFrozen = freeze;
    }

    private void ResetMomentum() {
        _dragMomentum.x = 0;
        _dragMomentum.y = 0;
        _momentumStartTime = 0;
        _dragDeltaList.Clear();
    }

    public static void StopTrackingObject() {
        _IsTracking = false;
    }

    public static void TrackObject(Transform thingToTrack) {
        _TrackObjectTransform = thingToTrack;
        _IsTracking = true;
    }

    public static bool IsTrackingObject {
        get { return _IsTracking; }
    }

    /// <summary>
    /// Runs after Update so a tracked object's final position for the frame is followed. The pan
    /// area is shrunk by 900 units on each side. Once the camera leaves that inner rect, tracking
    /// stops and the transform is dropped, so a tracked object cannot drag the view to the edge. A
    /// destroyed or null target also ends tracking.
    /// </summary>
    void LateUpdate() {
        if (_IsTracking) {
            if (_TrackObjectTransform != null) {
                float slushFactor = 1800f;
                Rect rect = new Rect(_panAreaRestriction.x + (slushFactor * 0.5f), _panAreaRestriction.y + (slushFactor * 0.5f), _panAreaRestriction.width - slushFactor, _panAreaRestriction.height - slushFactor);
                if (!rect.Contains(_mapCamera.transform.localPosition)) {
                    _IsTracking = false;
                    _TrackObjectTransform = null;
                    return;
                }
                MoveCameraWorld(_TrackObjectTransform.position, false);
            } else {
                _IsTracking = false;
            }
        }
    }

    /// <summary>
    /// A value of 0 gives MaxZoom, the widest view, and 1 gives MinZoom: 0.5 sets orthographicSize
    /// to 4. The input is clamped to 0..1. The change is ignored while either user or code
    /// interaction is frozen.
    /// </summary>
    public static void SetZoomNormalized(float zoom) {
        if (!IsUserMapInteractionFrozen() && !IsCodeMapInteractionFrozen()) {
            MapCamera.orthographicSize = Mathf.Lerp(MaxZoom, MinZoom, Mathf.Clamp01(zoom));
            MapControl.TriggerOnZoomChange(MapCamera.orthographicSize);
            UpdateWorldTileSpaceRect(MapCamera);
        }
    }

    void Update() {

        // A new target is turned into a clamped camera position once, and _lerp restarts from 0.
        // While _HaveATargetPosition is true, any later target is ignored until this pan finishes.
        if (_PanToTileTarget != null && _HaveATargetPosition == false) {
            _startCameraPos = _mapCamera.transform.localPosition;
            _targetCameraPos = GetCameraPositionForTile(_PanToTileTarget, _mapCamera.transform.localPosition.z);
            _targetCameraPos.x = Mathf.Clamp(_targetCameraPos.x, _panAreaRestriction.xMin, _panAreaRestriction.xMax);
            _targetCameraPos.y = Mathf.Clamp(_targetCameraPos.y, _panAreaRestriction.yMin, _panAreaRestriction.yMax);
            _HaveATargetPosition = true;
            _lerp = 0;
        }

        // _lerp advances every frame even without a pan, so it must be reset when a pan starts.
        _lerp = Mathf.Clamp01(_lerp + Time.deltaTime * _lerpMult);
        float lerpTime = _lerpCurve.Evaluate(_lerp);

        if (IsUserMapInteractionFrozen() == false) {
            // Apply dragging momentum
            if (!_dragging && _dragMomentum != Vector2.zero) {
                // The momentum is multiplied by the curve value each frame, so the decay
                // compounds. It is scaled by orthographicSize so the glide matches the current
                // zoom.
                _dragMomentum *= _momentumCurve.Evaluate(TimeSinceMomentumStart) * Utilities.GetMomentumScale();
                MoveCamera(_dragMomentum * MapCamera.orthographicSize);
            }

            // Zoom
            float zoomDelta = 0;
            // The scroll wheel takes priority. Pinch input is only read when the wheel reports no
            // movement.
            zoomDelta = Input.GetAxis("Mouse ScrollWheel");

            if (Mathf.Approximately(zoomDelta, 0)) {
                // Check for pinch events
                if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved) {
                    // get current touch positions
                    Vector2 currentPos = GetScaledTouchPosition(0) - GetScaledTouchPosition(1);
                    // get touch position from the previous frame
                    Vector2 prevPos = (GetScaledTouchPosition(0) - GetScaledTouchDeltaPosition(0)) - (GetScaledTouchPosition(1) - GetScaledTouchDeltaPosition(1));
                    zoomDelta = (currentPos.magnitude - prevPos.magnitude) * _gestureScale;
                }
            }
            if (!Mathf.Approximately(zoomDelta, 0)) {
                if (LockZoomToCentre) {
                    ZoomCamera(zoomDelta);
                } else {
                    // The cursor is mirrored through the screen centre here, and ZoomCameraAtPoint
                    // relies on this.
                    Vector2 screenPoint = new Vector2(Screen.width - Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                    ZoomCameraAtPoint(zoomDelta, screenPoint);
                }
            }
        }

        // The pan only moves while no object is being tracked. Each step is clamped to the pan
        // area and reports the move.
        if (!_IsTracking && _HaveATargetPosition) {
            bool finalized = false;

            if (_mapCamera.transform.localPosition != _targetCameraPos) {
                Vector3 movery = Vector3.Lerp(_startCameraPos, _targetCameraPos, lerpTime);
                float x = Mathf.Clamp(movery.x, _panAreaRestriction.xMin, _panAreaRestriction.xMax);
                float y = Mathf.Clamp(movery.y, _panAreaRestriction.yMin, _panAreaRestriction.yMax);
                _mapCamera.transform.localPosition = new Vector3(x, y, _mapCamera.transform.localPosition.z);

                // Snap to the _targetCameraPos if we are slightly off
                if (_minDistanceForPanLerp >= Vector2.SqrMagnitude(_mapCamera.transform.localPosition - _targetCameraPos)) {
                    _mapCamera.transform.localPosition = _targetCameraPos;

                    finalized = true;
                }

                CameraWasMoved();
            } else {
                // A camera already at the target still counts as arrived, so the target-reached
                // event always fires and the target is cleared.
                finalized = true;
            }

            if (finalized) {
                MapControl.TriggerOnTargetReached();

                _PanToTileTarget = null;
                _HaveATargetPosition = false;
            }
        }
    }

    /// <summary>
    /// Message handler for drag input, not called from this class. Multi-touch drags are left to
    /// the pinch code in Update. Scaled deltas go into a rolling list of the most recent 50, which
    /// OnPress averages for momentum. On Android, iPhone and WP8, a delta must exceed
    /// _touchPanThreshold before it pans the map and cancels a possible tap. On other platforms
    /// every drag pans.
    /// </summary>
    void OnDrag(Vector2 delta) {
        if (IsUserMapInteractionFrozen() == false) {
            _dragging = true;

            float scale = Utilities.GetInputScale();
            //Ignore dragging if it's a gesture - pinch zooming
            if (Input.touchCount > 1) {
                return;
            }

            //Regular mouse scrolling or NOT a gesture
            delta = delta * scale;
            _lastDragDelta = delta;

            if (Mathf.Abs(_lastDragDelta.x) > _lastDragCap * scale || Mathf.Abs(_lastDragDelta.y) > _lastDragCap * scale) {
                _timeSinceLastBigDrag = Time.time;
            }

            // Momentum
            if (_dragDeltaList.Count < _dragDeltaList.Capacity) {
                _dragDeltaList.Add(delta);
            } else {
                _dragDeltaList.RemoveAt(0);
                _dragDeltaList.Add(delta);
            }

            // Threshold dragging on mobile
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
                if (Mathf.Abs(delta.x) > _touchPanThreshold || Mathf.Abs(delta.y) > _touchPanThreshold) {
                    _possibleTap = false;
                    MoveCamera(delta * MapCamera.orthographicSize); // Scale pan by zoom level
                }
            } else {
                _possibleTap = false;
                MoveCamera(delta * MapCamera.orthographicSize); // Scale pan by zoom level
            }
        }
    }

    /// <summary>
    /// Limits the delta so the new size stays within MinZoom..MaxZoom: at size 2, a delta of 3
    /// becomes 1. Because screenPoint is the cursor mirrored through the screen centre, the offset
    /// from the camera to that world point is the cursor's offset negated. Subtracting it, scaled
    /// by delta/size, moves the camera toward the cursor by the same fraction the view shrinks,
    /// which keeps the point under the cursor roughly in place.
    /// </summary>
    void ZoomCameraAtPoint(float delta, Vector2 screenPoint) {
        float correctedDelta = delta;
        if (delta > 0)  // zoom in
            correctedDelta = Mathf.Clamp(delta, 0, _mapCamera.orthographicSize - MinZoom);
        else            // zoom out
            correctedDelta = Mathf.Clamp(delta, -(MaxZoom - _mapCamera.orthographicSize), 0);

        Vector3 beforeZoom = _mapCamera.ScreenToWorldPoint(screenPoint);
        float normalizedZoomVal = (1 / _mapCamera.orthographicSize) * correctedDelta;

        MoveCameraWorld(_mapCamera.transform.position - (beforeZoom - _mapCamera.transform.position) * normalizedZoomVal, false);
        ZoomCamera(correctedDelta);
    }

    void ZoomCamera(float delta) {
        float lastOrtho = _mapCamera.orthographicSize;

        // Subtracting means a positive delta shrinks orthographicSize, which zooms in. Events and
        // the rect rebuild happen only if the clamp left room for a change.
        _mapCamera.orthographicSize = Mathf.Clamp(_mapCamera.orthographicSize - (delta), MinZoom, MaxZoom);
        if (!Mathf.Approximately(lastOrtho, _mapCamera.orthographicSize)) {
            MapControl.TriggerOnZoomChange(_mapCamera.orthographicSize);
            UpdateWorldTileSpaceRect(_mapCamera);
        }
    }

    /// <summary>
    /// Divides the camera's local position by the tile size and adds the tile offset to get the
    /// realm-relative tile; y is negated. At the position GetCameraPositionForTile gives for the
    /// centre tile, (64.5, -75.5), this yields (75, 75). Listeners and the tile rect update only
    /// when that tile changes, unless force is set.
    /// </summary>
    void CameraWasMoved(bool force = false) {
        _CoordsInRealm.X = Convert.ToInt32(_mapCamera.transform.localPosition.x / TileWidth + _TileOffset.x);
        _CoordsInRealm.Y = -Convert.ToInt32(_mapCamera.transform.localPosition.y / TileHeight + _TileOffset.y);

        if (force || _CoordsInRealm.X != _LastCoordsInRealm.X || _CoordsInRealm.Y != _LastCoordsInRealm.Y) {
            MapControl.TiggerCoordsInRealmChanged(_CoordsInRealm);
            _LastCoordsInRealm.X = _CoordsInRealm.X;
            _LastCoordsInRealm.Y = _CoordsInRealm.Y;

            UpdateWorldTileSpaceRect(_mapCamera);
        }
    }

    /// <summary>
    /// The world position is applied first, then the resulting local position is clamped to the pan
    /// area.
    /// </summary>
    void MoveCameraWorld(Vector3 position, bool applyZpostion) {
        if (applyZpostion) {
            _mapCamera.transform.position = position;
        } else {
            _mapCamera.transform.position = new Vector3(position.x, position.y, _mapCamera.transform.position.z);
        }

        float x = Mathf.Clamp(_mapCamera.transform.localPosition.x, _panAreaRestriction.xMin, _panAreaRestriction.xMax);
        float y = Mathf.Clamp(_mapCamera.transform.localPosition.y, _panAreaRestriction.yMin, _panAreaRestriction.yMax);

        _mapCamera.transform.localPosition = new Vector3(x, y, _mapCamera.transform.localPosition.z);
        CameraWasMoved();
    }

    /// <summary>
    /// The delta is subtracted, so the map content follows the pointer.
    /// </summary>
    void MoveCamera(Vector2 delta) {
        //Clamp the values within the camera's 'allowed to move' rect
        float x = Mathf.Clamp(_mapCamera.transform.localPosition.x - delta.x, _panAreaRestriction.xMin, _panAreaRestriction.xMax);
        float y = Mathf.Clamp(_mapCamera.transform.localPosition.y - delta.y, _panAreaRestriction.yMin, _panAreaRestriction.yMax);

        _mapCamera.transform.localPosition = new Vector3(x, y, _mapCamera.transform.localPosition.z);
        CameraWasMoved();
    }

    float lastClickTime = -1;
    /// <summary>
    /// Message handler for press and release. A press starts a possible tap and cancels any glide.
    /// A release after dragging either drops momentum, if the last big drag was more than
    /// _timeCancelMomentum ago, or averages the stored deltas into _dragMomentum.
    /// </summary>
    void OnPress(bool pressed) {
        if (pressed) {
            _possibleTap = true;
            _tapDownTime = Time.time;

            if (_dragMomentum != Vector2.zero) {
                ResetMomentum();
            }
        } else if (_dragging) {
            _dragging = false;

            _momentumStartTime = Time.time;
            if (Time.time - _timeSinceLastBigDrag > _timeCancelMomentum) {
                ResetMomentum();
            } else {
                foreach (Vector2 drag in _dragDeltaList) {
                    _dragMomentum += drag;
                }
                _dragMomentum /= _dragDeltaList.Count;
                _dragDeltaList.Clear();
            }
        }

        // A tap needs a release with fewer than two touches, no pan since the press, and a press
        // shorter than _maxTapTime. Taps less than 0.3 seconds after the last accepted one are
        // dropped.
        if (pressed == false && Input.touchCount < 2 && _possibleTap && Time.time - _tapDownTime < _maxTapTime) {
            // Avoid double clicking
            if (lastClickTime + 0.3f < Time.time) {
                SelectTile();
                lastClickTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Determines a screen scale 
    /// </summary>
    /// <returns></returns>
    public float ActiveScale() {
        if (_uiRoot == null) {
            _uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        }
        return _uiRoot.activeScale;
    }

    /// <summary>
    /// Determines the linear scale applied to raycast hit points.
    /// </summary>
    /// <returns>float determine the maximum linear scale</returns>
    float GetScaleUpForHit() {
        if (_uiRoot == null) {
            _uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        }
        if (Screen.height < _uiRoot.minimumHeight) {
            return (3f) * (((float)_uiRoot.minimumHeight) / Utilities.ExpectedScreenHeight);
        } else {
            return (3f) * Utilities.GetInputScale() * (((float)Screen.height) / Utilities.ExpectedScreenHeight);
        }
    }

    /// <summary>
    /// Only hits on this object's own collider, within the camera's event mask, select a tile. The
    /// hit point is scaled and offset into tile units, then shifted by the grid origin. Y is
    /// subtracted because tile rows grow downward.
    /// </summary>
    void SelectTile() {
        Ray ray = _mapCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, _eventMask)) {
            if (hit.collider.gameObject == gameObject) {
                Vector3 localHitPoint = (hit.point * GetScaleUpForHit()) + _TileOffset;

                MapPoint tileInRealm = new MapPoint(Convert.ToInt32(localHitPoint.x + WorldMapMediator.GridUpperLeft.X), Convert.ToInt32(WorldMapMediator.GridUpperLeft.Y - localHitPoint.y));

                MapControl.TriggerOnTileTapped(tileInRealm);
            }
        }
    }

    public static MapPoint GetRealmRealativeTileForModelTile(MapPoint modelTile) {
        return new MapPoint(modelTile.X - WorldMapMediator.GridUpperLeft.X, modelTile.Y - WorldMapMediator.GridUpperLeft.Y);
    }

    public static Vector3 GetScreenPXforModelTile(MapPoint modelTile) {
        return GetScreenPXforRealmRealitiveTile(GetRealmRealativeTileForModelTile(modelTile));
    }

    /// <summary>
    /// Uses the same rounding as CameraWasMoved to find the tile under the camera, then places the
    /// target tile's offset from it in camera-local space, 128 units per tile with y flipped. The
    /// returned z is always -1.
    /// </summary>
    public static Vector3 GetScreenPXforRealmRealitiveTile(MapPoint realmRealativeTile) {
        MapPoint coordsInRealm = new MapPoint(Convert.ToInt32(MapCamera.transform.localPosition.x / TileWidth + _TileOffset.x), -Convert.ToInt32(MapCamera.transform.localPosition.y / TileHeight + _TileOffset.y));
        Vector3 local = new Vector3(((realmRealativeTile.X - coordsInRealm.X) * TileWidth), ((realmRealativeTile.Y - coordsInRealm.Y) * -TileHeight), 1);

        Vector3 screen = MapCamera.WorldToScreenPoint(MapCamera.transform.TransformPoint(local));

        return new Vector3(screen.x, screen.y, -1);
    }

    /// <summary>
    /// This is the inverse of the tile rounding in CameraWasMoved. The offset from the centre tile
    /// is multiplied by the tile size, with rows mapped to negative y, and _CameraPositionOffset is
    /// added.
    /// </summary>
    public static Vector3 GetCameraPositionForTile(MapPoint tile, float z) {
        return new Vector3(((tile.X - WorldMapMediator.GridUpperLeft.X - _CenterScreenTile.X) * TileWidth) + _CameraPositionOffset.x, ((tile.Y - WorldMapMediator.GridUpperLeft.Y - _CenterScreenTile.Y) * -TileHeight) + _CameraPositionOffset.y, z);
    }
    #endregion

}
