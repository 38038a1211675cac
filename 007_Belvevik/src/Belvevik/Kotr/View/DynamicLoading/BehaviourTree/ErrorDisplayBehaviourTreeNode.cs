/*
 * Copies the load error that other nodes write to the blackboard into the loading UI. Each Update
 * reads the error area and type. Only when either differs from the cached pair does it also read
 * subtype and message and call SetUIErrorValues. It returns success every time, so it never holds
 * up the tree.
 */
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class ErrorDisplayBehaviourTreeNode : IBehaviourTreeNode {
		private DynamicLoadingNGUIMediator _manager;
		private DynamicLoadingNGUIMediator.LoadLoginErrorArea _area;
		private DownloadIssueType _issue;
		private int _subErrorIssue;
		private string _errorMessage;
		
		public ErrorDisplayBehaviourTreeNode(DynamicLoadingNGUIMediator manager) { _manager = manager; }

		public BehaviourState Update()
		{
			bool error_display_changed = false; 
			var mgr_area = (DynamicLoadingNGUIMediator.LoadLoginErrorArea)(int)(_manager.GetValueFromBlackboard("load_error_area", null));
			if (_area != mgr_area) {
				_area = mgr_area;
				error_display_changed = true;	
			}
			var mgr_issue = (DownloadIssueType)(int)(_manager.GetValueFromBlackboard("load_error_type", null));
			if (_issue != mgr_issue) {
				_issue = mgr_issue;
				error_display_changed = true;
			}
			// A change in subtype or message alone, with area and type unchanged, is not pushed to
			// the UI.
			if(error_display_changed) {
				_subErrorIssue = (int)(_manager.GetValueFromBlackboard("load_error_subtype", null));
				_errorMessage = (string)(_manager.GetValueFromBlackboard("load_error_message", null));
				_manager.SetUIErrorValues(_area, _issue, _subErrorIssue, _errorMessage);
			}
			return BehaviourState.BTN_SUCCESS;
		}
		
		/// <summary>
		/// Going back to LLEA_NONE and no_error makes the next Update push again whenever the
		/// blackboard holds a real error.
		/// </summary>
		public void ResetState() {
			_area = DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_NONE;
			_issue = DownloadIssueType.no_error;
		}
	}
}
