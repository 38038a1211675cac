/*
 * Passes hover and click messages on this object to the chest. It throttles repeated hover starts
 * before calling GoldChestAnimator, and spawns a scaled effect as a child on click.
 */
using UnityEngine;

public class GoldChestHover : MonoBehaviour
{

	[SerializeField]
	private GameObject _effect;

	[SerializeField]
	private GoldChestAnimator _chestAmimator;

	public float _minHoverRepeatTime = 1.0f;	

	private long _lastTriggeredHoverTime;
	private bool _hoveredPlayed;
	
	private void OnHover(bool isOver)
	{
		if (isOver)
		{
			// Both times are cut to whole seconds, so with the default 1.0 the gap must reach 2.
			// For example, a last hover at 5 and a current time of 6.9 gives 1, which is not
			// greater than 1.
			if ((int)(Time.time - _lastTriggeredHoverTime) > _minHoverRepeatTime)
			{
				_hoveredPlayed = true;
				_lastTriggeredHoverTime = (long)Time.time;
				_chestAmimator.PlayHover();
			}			
		}
		else if (_hoveredPlayed)
		{
			// Runs only if a hover start actually played, so a throttled hover never triggers the
			// reverse animation.
			_chestAmimator.EndHover();
			_hoveredPlayed = false;
		}
	}

	private void OnClick()
	{
		if( _effect != null)
		{
			GameObject effectInstance = (GameObject)Instantiate( _effect );
			effectInstance.transform.parent = this.transform;
			effectInstance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			effectInstance.transform.localPosition = new Vector3 (60, 10, 0);
		}
	}
}
