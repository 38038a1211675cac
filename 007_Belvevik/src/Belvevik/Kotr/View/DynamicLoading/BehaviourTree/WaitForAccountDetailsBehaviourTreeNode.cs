using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class WaitForAccountDetailsBehaviourTreeNode : IBehaviourTreeNode
	{
		protected DynamicLoadingNGUIMediator _manager;
		protected bool _AccountDetectionDone = false;
		protected bool _AccountDetectionInProgress = false;
		protected bool _SocialAuthenticateDone = false;
		protected bool _SocialAuthenticateSuccess = false;
		protected float _socialTimeout;
		
		public WaitForAccountDetailsBehaviourTreeNode( DynamicLoadingNGUIMediator manager, float socialTimeout )
		{
			_manager = manager;
			_socialTimeout = socialTimeout;
		}
		
		/// <summary>
		/// Both social flags are read from the blackboard on every tick before the subclass runs;
		/// the unboxing casts fail if either key holds no bool.
		/// </summary>
		public BehaviourState Update()
		{
			//cache these as they don't change from update to udpate, but still depend upon the info we dont' know at the start
			_SocialAuthenticateDone = (bool)_manager.GetValueFromBlackboard( "load_social_completed", null);
			_SocialAuthenticateSuccess = (bool)_manager.GetValueFromBlackboard( "load_social_successful", null);

			return InnerUpdate();
		}
		
		public void ResetState()
		{
			InnerReset();
		}

		/// <summary>
		/// The base node does nothing and succeeds, so it does not wait for any account details.
		/// </summary>
		protected virtual BehaviourState InnerUpdate()
		{
			//implement in subclasses
			return BehaviourState.BTN_SUCCESS;
		}

		protected virtual void InnerReset()
		{
			//implement in subclasses
		}
	}
}
