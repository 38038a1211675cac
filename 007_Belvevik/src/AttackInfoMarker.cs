/*
 * Switches an attack marker between a hidden and a revealed sprite.
 */
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;

public class AttackInfoMarker : MonoBehaviour {

    public UISprite _hidden;
    public UISprite _revealed;
    
    private bool _isRevealed = false;

    public bool Revealed
    {
        get { return _isRevealed; }
        // Until this setter first runs, neither sprite object is touched, so both keep the active
        // state they had in the scene.
        set
        {
            _isRevealed = value;
            this._hidden.gameObject.SetActive(!_isRevealed);
            this._revealed.gameObject.SetActive(_isRevealed);
        }
    }
}
