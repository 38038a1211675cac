/*
 * Draws one path marker on the world map: a crest with the owner's sigil, a loot sprite for
 * returning commanders, and a box collider for taps. Assigning PathMarkerData picks whose sigil to
 * show and whether loot is visible. Update resizes the collider every frame to follow the map
 * zoom.
 */
using UnityEngine;

#pragma warning disable 0219

public class UIPathMarker : MonoBehaviour
{
    [SerializeField]
    private UISprite                    _crest;                     // The brown banner with the crest on it
    [SerializeField]
    private UISprite                    _loot;                      // The loot sprite at the bottom
    [SerializeField]
    private SigilSpriteController       _sigilController;           // The controller for the sigil on the crest
    
    public  PathMarkerData              _pathMarkerData;            // The information relevant to what we need to draw/show

    private BoxCollider                 _boxCollider;

    private bool                        _isInGrid = false;

    /// <summary>
    /// Setting this to false also disables the collider, so markers outside the current grid can't
    /// be hit. Awake must have cached the collider first.
    /// </summary>
    public bool IsInCurrentGrid
    {
        get
        {
            return _isInGrid;
        }

        set
        {
            _isInGrid = value;
            _boxCollider.enabled = value;
        }
    }

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
    }

    public PathMarkerData PathMarkerData
    {
        get
        {
            return _pathMarkerData;
        }

        // The sigil owner defaults to our kingdom. Incoming markers use the battle's attacker, and
        // public ones use the path's attacker for both name and id. Loot visibility changes only
        // for returning types, so other types keep the sprite's previous state.
        set
        {
            _pathMarkerData = value;

            string name = _pathMarkerData.OurKingdomName;
            string id   = _pathMarkerData.OurKingdomId;

            switch(_pathMarkerData.Type)
            {
				case global::PathMarkerData.PathMarkerType.DetectedIncoming:
                {
                    name = _pathMarkerData.Battle.GetAttackerName();
                    id   = _pathMarkerData.Battle.GetAttackerUserId();
                    break;
                }
				case global::PathMarkerData.PathMarkerType.UnDetectedIncoming:
                {
                    name = _pathMarkerData.Battle.GetAttackerName();
                    id   = _pathMarkerData.Battle.GetAttackerUserId();
                    break;
                }
				case global::PathMarkerData.PathMarkerType.Public:
                {
                    name = _pathMarkerData.PublicPath.GetAttacker();
                    id   = _pathMarkerData.PublicPath.GetAttacker();
                    break;
                }
				case global::PathMarkerData.PathMarkerType.ReturningFromBattle:
				{
					_loot.gameObject.SetActive((_pathMarkerData.CommanderData.ResourcesCollected > 0) ||
					                           _pathMarkerData.BattleReport.Spoils.HasSomeSpoils());
					break;
				}
				case global::PathMarkerData.PathMarkerType.ReturningFromNoBattle:
				{
					_loot.gameObject.SetActive((_pathMarkerData.CommanderData.ResourcesCollected > 0));
					break;
				}
            }

            _sigilController.SetupSigilOwner(id, name, true);
        }
    }

    /// <summary>
    /// Moves the collider from its world-level center and size at z 0 to its city-level ones at z
    /// 1. For example, z 0.5 gives center (-36.5, 97, -60) and size (292.5, 254, 1).
    /// </summary>
    void Update()
    {
        float z = DigitBaseTile.zoomLevelNormalized;

        Vector3 centerMin = new Vector3(-13.0f, 40.0f, -60.0f);          // City level
        Vector3 centerMax = new Vector3(-60.0f, 154.0f, -60.0f);         // World level

        Vector3 sizeMin = new Vector3(85.0f, 98.0f, 1.0f);              // City level
        Vector3 sizeMax = new Vector3(500.0f, 410.0f, 1.0f);              // World level

        _boxCollider.center = Vector3.Lerp(centerMax, centerMin, z);
        _boxCollider.size = Vector3.Lerp(sizeMax, sizeMin, z);
    }

    /// <summary>
    /// Width and height of the crest sprite's outer UV rectangle.
    /// </summary>
    public Vector2 GetCrestDimensions()
    {
        return new Vector2(_crest.outerUV.width, _crest.outerUV.height);
    }
}
