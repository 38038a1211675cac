/*
 * Animates the wall hit-point label from its current number to a new value over one second, easing
 * out.
 */
using UnityEngine;

public class WallsStatsHolder : MonoBehaviour
{
    [SerializeField]
    private UILabel _hpValue;
	
	private void Awake()
	{
     _hpValue.text = "0";   
	}

    public void SetData(int hp)
    {
      int currentValue = 0;
      // Text that fails to parse makes the tween start from zero.
      int.TryParse(_hpValue.text, out currentValue);
      TweenLabelCount tween = TweenLabelCount.Begin(_hpValue,1f,currentValue,hp);
      tween.method = UITweener.Method.EaseOut;   
    }
}
