/*
 * Applies a start point, target value and display state to the manager's progress bar, then
 * succeeds in the same tick. It keeps no run state, so every Update reapplies the same settings
 * and ResetState has nothing to clear.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class UpdateProgressBarSettingsBehaviourTreeNode : IBehaviourTreeNode
	{
		private DynamicLoadingNGUIMediator _manager;
		private float _startPoint;
		private float _targetValue;
		private DynamicLoadingNGUI.DynamicLoadingProgressBarState _progressBarState;

		public UpdateProgressBarSettingsBehaviourTreeNode( DynamicLoadingNGUIMediator manager, float startPoint, float targetValue, DynamicLoadingNGUI.DynamicLoadingProgressBarState progressBarState )
		{
			_startPoint = startPoint;
			_targetValue = targetValue;
			_progressBarState = progressBarState;
			_manager = manager;
		}
		
		public BehaviourState Update()
		{
			_manager.SetProgressBarTargetValues( _startPoint, _targetValue );
			_manager.SetProgressBarState( _progressBarState );
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState()
		{
		}
	}
}
