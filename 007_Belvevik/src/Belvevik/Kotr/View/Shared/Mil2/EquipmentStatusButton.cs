/*
 * Drives one equipment tile on top of a required StatusButton. SetData stores the equipment, level
 * and lock and equip flags, picks the level numeral and either the thumbnail or the research icon,
 * then re-runs OnSelected so the colors, darkening sprite and overlay match the current selection.
 * The StatusButton is fetched lazily through CachedStatusButton, which also hooks OnSelected to
 * its selection event, so any path that touches it (Awake, SetData, SetProgress) wires the
 * handler. UseLockedSprite reuses the same OnSelected refresh, and Tint and CancelTint drive a
 * separate color tween.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mil2 {
	[RequireComponent( typeof( StatusButton ) )]
	public class EquipmentStatusButton : MonoBehaviour {
		private static readonly string NORMAL_OVERLAY = "equipment_tile_bg";
		private static readonly string SELECTED_OVERLAY = "equipment_tile_bg_selected";
		private static readonly string UNAVAILABLE_OVERLAY = "equipment_tile_bg_unavailable";
		private static readonly string RESEARCH_ICON = "equipment_tile_icon_researching";
		private static readonly string THUMB_ICON = "equipment_tile_icon_{0}";
		private static readonly string LEVEL_ICON = "icon_number-{0}_24px";
		private static readonly string LEVEL_FMT = "00";

		[SerializeField]
		private UISprite _levelIcon = null;

		[SerializeField]
		private UIPanel _panel = null;

		[SerializeField]
		private UISprite _lockedDarkenSprite = null;

		[SerializeField]
		private Color _lockedIconColor = new Color( 1, 1, 1, 0.25f );
		
		[SerializeField]
		private TweenColor _tintTween = null;

		public bool IsEquippable { get; set; }

		public UIAtlas EquipmentAtlas {
			get { return _equipmentAtlas; }
			set {
				if( _equipmentAtlas != value ) {
					_equipmentAtlas = value;
					// Iterating a Transform visits only its direct children, so sprites nested
					// deeper keep their old atlas; the loop is skipped when the same atlas is
					// assigned again.
					foreach( Transform trans in gameObject.transform ) {
						if( trans.GetComponent<UISprite>() != null ) {
							trans.GetComponent<UISprite>().atlas = value;
						}
					}
				}
			}
		}

		public void Tint( float tintDelay ) {
			_tintTween.delay = tintDelay;
			_tintTween.Play( true );
		}
		
		public void CancelTint() {
			_tintTween.Reset();
			_tintTween.enabled = false;
			// Alpha is forced to 0 so the tint sprite is hidden right away, whatever point the
			// tween had reached.
			_tintTween.gameObject.GetComponent<UISprite>().alpha = 0.0f;
		}

		public bool Upgradeable { get; set; }
		
		public int Level { get; set; }

		public int EquipmentId { get; protected set; }

		public EquipmentType EquipmentType { get; protected set; }

		public Equipment Equipment { get; protected set; }

		public StatusButton CachedStatusButton {
			get {
				if( _cachedButton == null ) {
					_cachedButton = gameObject.GetComponent<StatusButton>();
					// Removing the handler before adding it keeps a single subscription even if
					// the cache is filled again.
					_cachedButton.onSelected -= OnSelected;
					_cachedButton.onSelected += OnSelected;
				}

				return _cachedButton;
			}
		}

		public UIPanel Panel {
			get { return _panel; }
		}
		
		private void OnSelected( GameObject go, bool selected ) {
			// Locked art applies only while unselected, so selecting a locked tile shows it in
			// full white; a locked, unselected tile gets the 0.25-alpha color.
			bool useLockedArt = !selected && ( _locked );
			_levelIcon.color = useLockedArt ? _lockedIconColor : Color.white;
			CachedStatusButton.TweenImageColor( useLockedArt ? _lockedIconColor : Color.white, 0.35f );
			if ( this.IsEquippable ) {
				_lockedDarkenSprite.gameObject.SetActive( useLockedArt && !_equipped );
			} else {
				_lockedDarkenSprite.gameObject.SetActive( useLockedArt );
			}

			// The unavailable overlay wins even over selection; otherwise an equipped, equippable
			// tile keeps the selected overlay while unselected.
			if ( _useLockedSprite && _locked ) {
				CachedStatusButton.ChangeOverlaySprite( UNAVAILABLE_OVERLAY );
			} else {
				if ( this.IsEquippable && ( _equipped || selected ) ) {
					CachedStatusButton.ChangeOverlaySprite( SELECTED_OVERLAY );
				} else if ( selected ) {
					CachedStatusButton.ChangeOverlaySprite( SELECTED_OVERLAY );
				} else {
					CachedStatusButton.ChangeOverlaySprite( NORMAL_OVERLAY );
				}
			}
		}

		public void SetProgress( float newProgress ) {
			CachedStatusButton.Progress = newProgress;
		}

		public void SetResearching( bool isResearching ) {
			if ( isResearching ) {
				CachedStatusButton.SetImageSprite( RESEARCH_ICON );
			} else {
				SetProgress( 0 );
			}
		}

		public void SetData( Equipment equipment, int level, bool unlocked, bool researching, bool upgradeable, bool isEquippable, bool equipped ) {
			Equipment = equipment;
			// With null equipment, EquipmentId and EquipmentType keep their previous values, and
			// the thumbnail below is built from that old type.
			if ( equipment != null ) {
				EquipmentId = equipment.Id;
				EquipmentType = equipment.Type;
			}
			this.Level = level;
			this.Upgradeable = upgradeable;
			this.IsEquippable = isEquippable;
			_equipped = equipped;
			_locked = !unlocked;
			// Level 3 formats as "03", giving "icon_number-03_24px".
			Utilities.ChangeSprite (_levelIcon, string.Format( LEVEL_ICON, this.Level.ToString( LEVEL_FMT ) ));
			if ( !researching ) {
				SetProgress( 0 );
				CachedStatusButton.SetImageSprite( string.Format ( THUMB_ICON, EquipmentType.ToString().ToLower() ) );
			}
			SetResearching( researching );
			// Re-applies the visuals for the button's current selection state using the new flags.
			OnSelected( gameObject, CachedStatusButton.Selected );
		}

		public void UseLockedSprite( bool value ) {
			_useLockedSprite = value;
			OnSelected( gameObject, CachedStatusButton.Selected );
		}

		private void Awake() {
			SetProgress( 0 );
		}

		private StatusButton _cachedButton;
		private bool _equipped;
		private bool _locked;
		private bool _useLockedSprite;
		private UIAtlas _equipmentAtlas;
	}
}
