/*
 * Static events for account name changes and name-change failures, raised only from inside this
 * assembly through the internal triggers. Each backing delegate starts as an empty anonymous
 * method, so it is never null and the triggers call it without checking. Add removes the handler
 * first, so each handler is kept only once.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Platform
{
	public class AccountEvents
	{
		public delegate void NameChangeEvent(string newName);
		/// <summary>
		/// The empty default is private and can't be removed from outside, so it stays in the chain
		/// after every subscriber unsubscribes.
		/// </summary>
		private static NameChangeEvent NameChangedDelegate = delegate(string a) { };
		public static event NameChangeEvent OnNameChanged
		{
			add { NameChangedDelegate -= value; NameChangedDelegate += value;}
			remove { NameChangedDelegate -= value;}
		}

		public delegate void NameChangeErrorEvent(List<KOTRError> errors, int code);
		private static NameChangeErrorEvent NameChangeErrorDelegate = delegate(List<KOTRError> a, int b) { };
		public static event NameChangeErrorEvent OnNameChangeError
		{
			add { NameChangeErrorDelegate -= value; NameChangeErrorDelegate += value;}
			remove { NameChangeErrorDelegate -= value;}
		}


		internal static void TriggerNameChanged (string newName)
		{
			NameChangedDelegate(newName);
		}
		
		internal static void TriggerNameChangeError (List<KOTRError> errors, int code)
		{
			NameChangeErrorDelegate(errors, code);
		}
	}
}
