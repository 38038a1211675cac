/*
 * Holds one alliance's name, sigil, member, pending-member and shrine lists, plus the time it was
 * fetched. A shared default instance named "?" with empty lists reports true from IsDefault.
 * Member limits come from the static model's alliance config. The add and remove methods edit the
 * lists locally so a user ends up in at most one of them.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model.Info
{
	public class AllianceInfo: IInfo
	{
		internal DateTime fetchTime;
		/// <summary>
		/// Built once when the type is first used, reading the time from KotrContext, so that
		/// context must exist by then; every caller of the default shares its lists.
		/// </summary>
		internal readonly static AllianceInfo _defaultAllianceInfo = new AllianceInfo(){ Name = "?",
			Sigil = string.Empty, 
			PendingMembers = new List<string>(),
			Shrines = new List<string>(),
			Members = new List<string>(),
			fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow,
			_default = true
		};
		internal bool _default = false;

		public string Name { get; internal set;}
		public string Sigil { get; internal set;}
		public List<string> PendingMembers { get; internal set;}
		public List<string> Members { get; internal set;}
		public string Creator{ 
			get{
				// The first entry in Members is taken as creator; an empty list gives null.
				if(Members.Count > 0)
					return Members[0];
				return null;
			}
		}
		public int MaxMembers{
			get{
				return allianceConfig.AllianceLimit;
			}
		}
		public List<string> Shrines { get; internal set;}

		public bool ContainsPlayer()
		{
			Kingdom kingdom = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>();
			// Pending members also match, since ContainsMember checks both lists.
			return ContainsMember(kingdom.UserId);
		}

		public bool ContainsMember(string userId)
		{
			return Members.Contains(userId) || PendingMembers.Contains(userId);
		}

		public bool IsFull
		{
			get{
				// Pending members count toward the limit, e.g. 8 members plus 2 pending with a
				// limit of 10 is full.
				return (PendingMembers.Count + Members.Count) >= allianceConfig.AllianceLimit;
			}
		}

		private AllianceConfig allianceConfig
		{
			get{
				return ServerConfig.StaticModel.Config.AllianceConfig;
			}
		}

		public bool IsFresh()
		{
			// Fresh only while fewer than 120 seconds have passed since fetchTime; at exactly 120
			// it is stale.
			return fetchTime + TimeSpan.FromSeconds(120) > KotrContext.Instance.DateTimeFactory.UtcNow;
		}

		public bool IsDefault
		{
			get{
				return _default;
			}
		}

		/// <summary>
		/// Calling twice with the same arguments changes nothing, since each add is guarded by
		/// Contains.
		/// </summary>
		public void AddClientSideMember( bool pending, string userId )
		{
			if (pending)
			{
				if( !PendingMembers.Contains(userId) )
					PendingMembers.Add(userId);
				if( Members.Contains(userId))
					Members.Remove(userId);
			}
			else
			{
				if( !Members.Contains(userId) )
					Members.Add(userId);
				if( PendingMembers.Contains(userId))
					PendingMembers.Remove(userId);
			}
		}

		public void RemoveClientSideMember( string userId )
		{
			if( PendingMembers.Contains(userId))
				PendingMembers.Remove( userId );
			if( Members.Contains(userId))
				Members.Remove( userId);
		}
	}
}
