/*
 * One segment of a radial menu, built on RadioButton. Setup stores the id and index, sets the
 * icon, reparents the segment's parent under the holder, sets the radio options and hooks state
 * changes to StateChangeForwarder. The appear sound is loaded asynchronously when the object is
 * enabled, or set up while active, if no clip or load exists yet. It plays when the segment
 * becomes checked. Check changes reach pressedOn and pressedOff only while interaction is enabled,
 * which also toggles the component and its MeshCollider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

[RequireComponent(typeof(MeshCollider))]
public class RadialSegment : RadioButton
{
    public delegate void PressedOn( RadialSegment pressedSegment);
    public delegate void PressedOff( RadialSegment pressedSegment );

    private AudioClip _clip;
    private AssetBundleRequest _clipLoad;

    public UISprite _icon;
    private bool _interactionEnabled = false;
    private string _segmentId;
    private int _segmentIndex = -1;

    public PressedOn pressedOn = null;
    /// <summary>
    /// Typed PressedOn; both delegate types take the same RadialSegment argument.
    /// </summary>
    public PressedOn pressedOff = null;

    public bool InteractionEnabled
    {
        get
        {
            return _interactionEnabled;
        }
        set
        {
            _interactionEnabled = value;
            
            // Disabling the component and its collider together stops the segment from receiving
            // clicks.
            enabled = value;
            MeshCollider collider = gameObject.GetComponent<MeshCollider>();
            collider.enabled = _interactionEnabled;
        }
    }

    public string SegmentId
    {
        get
        {
            return _segmentId;
        }
    }

    public int SegmentIndex
    {
        get
        {
            return _segmentIndex;
        }
    }

    public void Setup(string id, int radialIndex, string iconSpriteName, bool startSelected, Transform segmentHolder, bool noSeletionPossbile, bool interactionEnabled = false)
    {
        _segmentId = id;
        _segmentIndex = radialIndex;

        if (string.IsNullOrEmpty(iconSpriteName))
        {
            _icon.gameObject.SetActive(false);
        }
        else
        {
            _icon.gameObject.SetActive(true);
            Utilities.ChangeSprite(_icon, iconSpriteName);
        }

        startsChecked = startSelected;
        radioButtonRoot = segmentHolder;

        // The segment's parent, not the segment, is moved under the holder, then placed at its
        // origin with unit scale.
        transform.parent.parent = segmentHolder;

        transform.parent.localPosition = Vector3.zero;
        transform.parent.localScale = Vector3.one;

        optionCanBeNone = noSeletionPossbile;

        InteractionEnabled = interactionEnabled;

        // Each Setup call adds another subscription, so repeated Setup calls forward each change
        // once per call.
        this.onStateChange += StateChangeForwarder;
        // Coroutines can only start on an active object; the null checks keep a second load from
        // starting.
        if( gameObject.activeInHierarchy == true && _clip == null && _clipLoad == null )
        {
            LoadSoundAppearClip();
        }
    }

    private void OnEnable()
    {
        if (_clip == null && _clipLoad == null)
        {
            LoadSoundAppearClip();
        }
    }
    
    private void LoadSoundAppearClip()
    {
        _clipLoad = ClientSingleton.Instance.AssetBundleManager.LoadAssetAsync("sfx/Radial_Tab_Appear", typeof(AudioClip));
        StartCoroutine( WaitForSoundToLoad() );
    }

    private IEnumerator WaitForSoundToLoad()
    {
        do
        {
            // Polls once per frame until the asset bundle request finishes.
            yield return null;
        }
        while (!_clipLoad.isDone);

        // If the asset is not an AudioClip, both fields end null and the next OnEnable loads it
        // again.
        _clip = _clipLoad.asset as AudioClip;
        _clipLoad = null;
    }   

    public void SetSprite( string spriteName )
    {
        // An empty name turns interaction off and hides the icon; any other name turns it on and
        // shows that sprite.
        if( string.IsNullOrEmpty( spriteName ) )
        {
            InteractionEnabled = false;
            _icon.enabled = false;
        }
        else
        {
            InteractionEnabled = true;
            _icon.enabled = true;

        }
        

        if ( string.IsNullOrEmpty( spriteName ))
        {
            _icon.gameObject.SetActive( false );
        }
        else
        {
            _icon.gameObject.SetActive( true );
            Utilities.ChangeSprite( _icon, spriteName );
        }
    }
    
    public void StateChangeForwarder(bool state, RadioButton button) 
    {
        if( state ==  true && pressedOn != null )
        {
            // The sound plays on check whenever pressedOn is set, even with interaction disabled;
            // only the callback needs it enabled.
            if( _clip != null )
            {
                ClientSingleton.Instance.AudioManager.PlaySound(_clip);
            }
            if (_interactionEnabled)
            {
                pressedOn( this );
            }
        }
        else if(state == false && pressedOff != null && _interactionEnabled )
        {
            pressedOff( this );
        }
    }
}
