/*
 * Passes per-resource battle report data to five fixed target widgets, one for each of silver,
 * timber, stone, ore and food.
 */
using Belvevik.Kotr.Model;
using UnityEngine;

public class BattleReportResourcesWidget : MonoBehaviour {
	
	[SerializeField]
	private UIGrid _holder;

	[SerializeField]
	private BattleReportResourceTarget _silverTarget;
	[SerializeField]
	private BattleReportResourceTarget _timberTarget;
	[SerializeField]
	private BattleReportResourceTarget _stoneTarget;
	[SerializeField]
	private BattleReportResourceTarget _oreTarget;
	[SerializeField]
	private BattleReportResourceTarget _foodTarget;

	public BattleReportResourcesWidget() {
	}

	/**
	 * <para>
	 * This assumes the resources are:
	 *		Silver, Timber, Stone, Ore, Food
	 *	 in that order
	 * </para>
	 */
	public void SetupResources( BattleReportResourceData silverData
							  , BattleReportResourceData timberData
							  , BattleReportResourceData stoneData
							  , BattleReportResourceData oreData
							  , BattleReportResourceData foodData ) {
		// Each argument goes to its own target by position, so two swapped arguments still compile
		// but show data under the wrong resource.
		_silverTarget.SetData( silverData );
		_timberTarget.SetData( timberData );
		_stoneTarget.SetData( stoneData );
		_oreTarget.SetData( oreData );
		_foodTarget.SetData( foodData );
	}
}
