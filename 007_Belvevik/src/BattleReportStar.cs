/*
 * Shows one star in one of three looks by turning on exactly one of three child objects.
 */
using UnityEngine;

public class BattleReportStar : MonoBehaviour {

	public enum StarState
	{
		DARK,
		WHITE,
		GOLD
	}

	[SerializeField]
	private GameObject _dark;
	[SerializeField]
	private GameObject _white;
	[SerializeField]
	private GameObject _gold;

	public BattleReportStar() {
	}

	public void SetState(StarState newState) {
		// A value outside the enum matches no case and leaves all three objects unchanged.
		switch(newState)
		{
		case StarState.DARK:
			_dark.SetActive( true );
			_white.SetActive( false );
			_gold.SetActive( false );
			break;

		case StarState.WHITE:
			_dark.SetActive( false );
			_white.SetActive( true );
			_gold.SetActive( false );
			break;

		case StarState.GOLD:
			_dark.SetActive( false );
			_white.SetActive( false );
			_gold.SetActive( true );
			break;
		}
	}
}
