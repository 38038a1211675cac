/*
 * Static events that announce mediator construction and destruction by name, and signal that
 * services need refreshing. The two lifecycle events use plain +=, so duplicate subscriptions fire
 * more than once. OnServicesNeedRefresh removes before adding, so each handler appears only once.
 * Each trigger checks for null first, because the backing fields start with no handlers.
 */
namespace Belvevik.Kotr.Events
{
	public class Mediator
	{
		public delegate void MediatorEvent(string mediatorName);
		public delegate void SimpleEvent();

		private static  MediatorEvent OnMediatorConstructed;
		public static  event MediatorEvent OnMediatorConstructedDelegate
		{
			add { OnMediatorConstructed += value; }
			remove { OnMediatorConstructed -= value;}
		}
		
		private static  MediatorEvent OnMediatorDestroyCalled;
		public static  event MediatorEvent OnMediatorDestroyCalledDelegate
		{
			add { OnMediatorDestroyCalled += value; }
			remove { OnMediatorDestroyCalled -= value;}
		}
		
		private static  SimpleEvent OnServicesNeedRefreshDelegate;
		public static  event SimpleEvent OnServicesNeedRefresh
		{
            // Remove-then-add keeps at most one copy of each handler; removing one that is absent
            // does nothing.
            add { OnServicesNeedRefreshDelegate -= value; OnServicesNeedRefreshDelegate += value;}
			remove { OnServicesNeedRefreshDelegate -= value;}
		}

		public static void TriggerMediatorConstructed(string mediatorName)
		{
			if (OnMediatorConstructed != null)
			{
				OnMediatorConstructed(mediatorName);
			}
		}
		public static void TriggerMediatorDestroyCalled(string mediatorName)
		{
			if (OnMediatorDestroyCalled != null)
			{
				OnMediatorDestroyCalled(mediatorName);
			}
		}
		public static void TriggerOnServicesNeedRefresh()
		{
			if (OnServicesNeedRefreshDelegate != null)
			{
				OnServicesNeedRefreshDelegate.Invoke();
			}
		}
	}
}
