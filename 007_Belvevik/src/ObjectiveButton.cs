/*
 * Displays one objective in a list. UpdateWithObjective passes the objective's reward id to
 * SetNewAndComplete, and a non-null id marks the objective complete. SetNewAndComplete switches
 * the icons, new mark, collect button and text colour, and the localized title is then set as the
 * description. A null objective shows a placeholder text, marked neither new nor complete.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

[RequireComponent(typeof(RadioButton))]
public class ObjectiveButton : MonoBehaviour {

    public GameObject _iconNotComplete = null;
    public GameObject _iconComplete = null;
    public GameObject _newMark = null;
    public GameObject _collectButton = null;
    public UILabel _descriptionText;

    [SerializeField]
    UIEventListener _eventListener;

    private string _rewardId;
    
    public int _noCollectButtonLineWidth = 215;
    public int _withCollectButtonLineWidth = 133;
	
    public void RegisterCollectDelegate( UIEventListener.VoidDelegate onCollect )
    {
        if (_collectButton != null)
        {
            // Removing before adding keeps the delegate registered exactly once however often this
            // is called; removing a delegate that is absent does nothing.
            _eventListener.onClick -= onCollect;
            _eventListener.onClick += onCollect;
        }
    }
    
    public void SetNewAndComplete( bool isNew, string rewardId )
    {
        _newMark.SetActive( isNew );

        _rewardId = rewardId;

        bool isComplete = _rewardId != null;
        
        if (_collectButton!=null)
        {
            // The reward id is carried as the collect button's name.
            _collectButton.name = isComplete ? _rewardId : "NoCollect";
        }

        _iconComplete    .SetActive( isComplete );
        _iconNotComplete .SetActive( !isComplete );
        
        if (_collectButton!=null)
        {
            UINetworkImageButton button = _collectButton.GetComponent<UINetworkImageButton>();
            
            if ( button != null ) {
                button.OnNetworkActivityComplete();
            }
        
            _collectButton.SetActive( isComplete );
        }
        
        // Complete text is green, new incomplete text is white, and anything else is grey.
        _descriptionText.color =    isComplete
                                    ? NGUITools.ParseColor(Utilities.COLOR_CompleteGreen, 1)
                                    : isNew 
                                      ? Color.white
                                      : NGUITools.ParseColor(Utilities.COLOR_Grey, 1);
        _descriptionText.text = _descriptionText.text;

    }
    
    public void SetDescription( string localizedDescription, bool isComplete)
    {
        // A complete objective has its collect button shown, so its text wraps at the narrower
        // width, 133 rather than 215 by default.
        _descriptionText.width = isComplete ? _withCollectButtonLineWidth: _noCollectButtonLineWidth;
        _descriptionText.text = localizedDescription;
    }

    public void UpdateWithObjective( Objective objective, bool isNew ) 
    {
        if (objective != null)
        {
            SetNewAndComplete( isNew, objective.RewardId );
            SetDescription ( L10NUtils.Localize( objective.Title ), objective.RewardId != null);
        }
        else
        {
            SetNewAndComplete( false, null );
            SetDescription ( L10NUtils.Localize( "obj_none_desc_short" ), false );
        }
    }
}
