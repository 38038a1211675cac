/*
 * GSModel marked STORE_AND_NOTIFY, holding blacksmith XP as a long, a level, and int id lists of
 * available sets and researched items. The lists start empty, and their setters are private, so
 * only their contents change.
 */
using Belvevik.Server.Api;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class Blacksmith :GSModel
	{
		internal Blacksmith()
		{
			AvailableSets = new List<int>();
			ResearchedItems = new List<int>();
		}

		internal override ModelAction Action
		{
			get
			{
				return ModelAction.STORE_AND_NOTIFY;
			}
		}

		public long XP { get; internal set;}
		public int Level { get; internal set;}
		public List<int> AvailableSets { get; private set;}
		public List<int> ResearchedItems { get; private set;}

		internal override void Reset()
		{ }
	}
}
