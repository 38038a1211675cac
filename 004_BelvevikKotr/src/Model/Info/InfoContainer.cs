/*
 * Generic GSModel holding values of type T keyed by string, with NOTIFY as its action and a Reset
 * that leaves Data untouched.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Info
{
	public class InfoContainer<T> : GSModel
	{
		public InfoContainer()
		{
			Data = new Dictionary<string, T>();
		}

		public Dictionary<string,T> Data {get; private set;}

		internal override ModelAction Action {
			get {
				return ModelAction.NOTIFY;
			}
		}

		internal override void Reset ()
		{
		}
	}

}
