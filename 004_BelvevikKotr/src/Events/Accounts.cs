/*
 * A static hub of callbacks for account and session requests, plus two channels for web
 * communication errors. Each event keeps a private static delegate behind custom add and remove
 * accessors. The matching Trigger method calls that delegate only when it is non-null, so firing
 * with no subscribers does nothing. Most add accessors remove the handler before adding it, so
 * subscribing the same handler twice still leaves one copy. Handlers run synchronously on the
 * triggering thread in subscription order, and an exception from one handler reaches the trigger's
 * caller and skips the handlers after it.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events
{

	public class Accounts
	{
		/// <summary>
		/// The code and message are passed to subscribers exactly as the trigger's caller supplies
		/// them; this class does not read them.
		/// </summary>
		public delegate void SimpleAuthEvent (int code, string msg);
		public delegate void WebCommExceptionEvent(KOTRError error);

		private static  SimpleAuthEvent OnMasterSessionExRequestCompletedDelegate;
		/// <summary>
		/// Unlike the other events here, add does a plain +=, so a handler subscribed twice is
		/// called twice per trigger and needs two removals.
		/// </summary>
		public static  event SimpleAuthEvent OnMasterSessionExRequestCompleted
		{
			add { OnMasterSessionExRequestCompletedDelegate += value;}
			remove { OnMasterSessionExRequestCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnGetMasterIdRequestCompletedDelegate;
		public static  event SimpleAuthEvent OnGetMasterIdRequestCompleted
		{
			// Removing first makes the subscription idempotent: removing a handler that isn't
			// present is a no-op, so subscribing H twice still leaves H called once per trigger.
			add { OnGetMasterIdRequestCompletedDelegate -= value; OnGetMasterIdRequestCompletedDelegate += value;}
			remove { OnGetMasterIdRequestCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnGetInstanceAccountsRequestCompletedDelegate;
        public static  event SimpleAuthEvent OnGetInstanceAccountsRequestCompleted
		{
			add { OnGetInstanceAccountsRequestCompletedDelegate -= value; OnGetInstanceAccountsRequestCompletedDelegate += value;}
			remove { OnGetInstanceAccountsRequestCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnCreateInstanceSessionCompletedDelegate;
		public static  event SimpleAuthEvent OnCreateInstanceSessionCompleted
		{
			add { OnCreateInstanceSessionCompletedDelegate -= value; OnCreateInstanceSessionCompletedDelegate += value;}
			remove { OnCreateInstanceSessionCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnCreateMobileAccountCompleteDelegate;
		public static  event SimpleAuthEvent OnCreateMobileAccountComplete
		{
			add { OnCreateMobileAccountCompleteDelegate -= value; OnCreateMobileAccountCompleteDelegate += value;}
			remove { OnCreateMobileAccountCompleteDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnGetMasterAccountCompleteDelegate;
		
		private static  WebCommExceptionEvent OnWebCommExceptionEvent;
		/// <summary>
		/// Exceptions and errors are kept on two separate delegates, so a handler on
		/// OnWebCommExceptionEventOccured does not receive what TriggerWebCommErrorEvent raises.
		/// </summary>
		public static  event WebCommExceptionEvent OnWebCommExceptionEventOccured
		{
			add { OnWebCommExceptionEvent -= value; OnWebCommExceptionEvent += value;}
			remove { OnWebCommExceptionEvent -= value;}
		}
		
		private static  SimpleAuthEvent OnAddAuthenticationToMasterIdCompletedDelegate;
		public static  event SimpleAuthEvent OnAddAuthenticationToMasterIdCompleted
		{
			add { OnAddAuthenticationToMasterIdCompletedDelegate -= value; OnAddAuthenticationToMasterIdCompletedDelegate += value;}
			remove { OnAddAuthenticationToMasterIdCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnRemoveAuthenticationMethodCompletedDelegate;
		public static  event SimpleAuthEvent OnRemoveAuthenticationMethodCompleted
		{
			add { OnRemoveAuthenticationMethodCompletedDelegate -= value; OnRemoveAuthenticationMethodCompletedDelegate += value;}
			remove { OnRemoveAuthenticationMethodCompletedDelegate -= value;}
		}
		
		private static  SimpleAuthEvent OnGetAuthenticationMethodsCompletedDelegate;
		public static  event SimpleAuthEvent OnGetAuthenticationMethodsCompleted
		{
			add { OnGetAuthenticationMethodsCompletedDelegate -= value; OnGetAuthenticationMethodsCompletedDelegate += value;}
			remove { OnGetAuthenticationMethodsCompletedDelegate -= value;}
		}
		
		private static  WebCommExceptionEvent OnWebCommErrorEvent;
		public static  event WebCommExceptionEvent OnWebCommErrorEventOccured
		{
			add { OnWebCommErrorEvent -= value; OnWebCommErrorEvent += value;}
			remove { OnWebCommErrorEvent -= value;}
		}


		/// <summary>
		/// Raises OnMasterSessionExRequestCompleted, which despite the "Create" in this method's
		/// name is the event it fires.
		/// </summary>
		public static void TriggerOnCreateMasterSessionExRequestCompleted(int code, string msg)
		{
			// The delegate field is null until the first handler is added and becomes null again
			// once the last one is removed, so this check is needed to avoid a
			// NullReferenceException.
			if (OnMasterSessionExRequestCompletedDelegate != null)
			{
				OnMasterSessionExRequestCompletedDelegate(code, msg);
			}
		}
		
		public static void TriggerOnGetMasterIdRequestCompleted(int code, string msg)
		{
			if (OnGetMasterIdRequestCompletedDelegate != null)
			{
				OnGetMasterIdRequestCompletedDelegate(code, msg);
			}
		}
        public static void TriggerOnGetInstanceAccountsRequestCompleted(int code, string msg)
		{
			if (OnGetInstanceAccountsRequestCompletedDelegate != null)
			{
                OnGetInstanceAccountsRequestCompletedDelegate(code, msg);
			}
		}
		public static void TriggerOnCreateInstanceSessionCompleted(int code, string msg)
		{
			if (OnCreateInstanceSessionCompletedDelegate != null)
			{
				OnCreateInstanceSessionCompletedDelegate(code, msg);
			}
	    }
		public static void TriggerOnCreateMobileAccountComplete(int code, string msg)
		{
			if (OnCreateMobileAccountCompleteDelegate != null)
			{
				OnCreateMobileAccountCompleteDelegate(code, msg);
			}
	    }
		public static void TriggerWebCommExceptionEvent(KOTRError error)
		{
			if (OnWebCommExceptionEvent != null)
			{
				OnWebCommExceptionEvent(error);
			}
		}
		public static void TriggerOnAddAuthenticationToMasterIdCompleted(int code, string msg)
		{
			if (OnAddAuthenticationToMasterIdCompletedDelegate != null)
			{
				OnAddAuthenticationToMasterIdCompletedDelegate(code, msg);
			}
	    }
		public static void TriggerOnRemoveAuthenticationMethodCompleted(int code, string msg)
		{
			if (OnRemoveAuthenticationMethodCompletedDelegate != null)
			{
				OnRemoveAuthenticationMethodCompletedDelegate(code, msg);
			}
	    }
		public static void TriggerOnGetAuthenticationMethodsCompleted(int code, string msg)
		{
			if (OnGetAuthenticationMethodsCompletedDelegate != null)
			{
				OnGetAuthenticationMethodsCompletedDelegate(code, msg);
			}
	    }
		public static void TriggerWebCommErrorEvent(KOTRError error)
		{
			if (OnWebCommErrorEvent != null)
			{
				OnWebCommErrorEvent(error);
			}
		}
	}
}
