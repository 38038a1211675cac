/*
 * Plays a tween group forward when hovered or pressed over and backward on exit, with each trigger
 * gated by its own flag and skipped when no group is set.
 */
using UnityEngine;

public class HoverTween : MonoBehaviour

{
   public TweenGroup _tweenGroup = null;

	public bool ActivePressedOver = false;
	public bool ActiveOnHover = true;

    void OnHover (bool isOver)
    {
        if (ActiveOnHover && null != _tweenGroup)
        {
            _tweenGroup.Play(isOver);
        }
    }

	void PressedOver( bool isOver )
	{
		if (ActivePressedOver && null != _tweenGroup)
		{
			_tweenGroup.Play(isOver);
		}
	}
}
