
/// <summary>
/// Extends leaderboard row data with two alliance roles, one for the viewer and one for the listed
/// member, plus delegates for the kick, accept and reject actions.
/// </summary>
public class AllianceMembersRowData : LeaderboardRowData
{
	public enum AllianceRole
	{
		LEADER,
		MEMBER,
		PENDING,
		UNKNOWN,
		NOT_A_MEMBER
	}
	public AllianceMembersRowData.AllianceRole viewerAllianceRole;

	public AllianceMembersRowData.AllianceRole rowAllianceRole;

	public UIEventListener.VoidDelegate onKickMemberCallback;

	public UIEventListener.VoidDelegate onAcceptMemberCallback;

	public UIEventListener.VoidDelegate onRejectMemberCallback;
}
