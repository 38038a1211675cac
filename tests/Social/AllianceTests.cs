using System.Linq;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.Social.Play;

namespace Belvevik.Tests.Social
{
    // Alliances from the HUD's alliances tab: the list, an alliance's members, join, leave, create, accept, reject, kick.
    [Collection("Social")]
    public class AllianceTests
    {
        readonly Game _game;
        public AllianceTests(SocialGame game) { _game = game.Game; }

        [Fact]
        public void APlayerJoinsAndLeavesAnAllianceThenLeadsOneAcceptingRejectingAndKicking()
        {
            Game g = _game;
            World world = g.World;
            string guardId = world.Alliances.Single(a => (string)a.Value["name"] == "The Old Guard").Key;

            // The alliances tab lists The Old Guard with its two members; its members view offers to join.
            g.Tap(GameObject.Find("AlliancesTab"), () => Shown<AllianceRow>(r => Texts(r).Contains("The Old Guard")) != null);
            AllianceRow guard = Shown<AllianceRow>(r => Texts(r).Contains("The Old Guard"));
            Assert.Contains("2/30", Texts(guard));
            g.Tap(guard.gameObject, () => Has(guard, "_buttonListener"));
            g.Tap(Child(guard, "_buttonListener"), () => Members("Northwatch") != null && Members("Eastmere") != null);
            AllianceMembersHeader header = Shown<AllianceMembersHeader>();
            Assert.Contains("alliances_join_short", Texts(header));

            // Join: the dialog's confirm sends it; the old guard takes the kingdom at once.
            Confirm(header);
            Assert.True(g.Run(() => Members(g.Player.Name) != null), "the members view does not show the player");
            Assert.Equal(guardId, (string)g.Player.Kingdom["alliance"]);
            Assert.Equal(guardId, Game.Service<SettlementService>().GetOurAllianceId());
            Assert.Contains("alliances_leave_short", Texts(header));

            // Leave.
            Confirm(header);
            Assert.True(g.Run(() => Members("Eastmere") != null && Members(g.Player.Name) == null), "the player did not leave");
            Assert.Null(Game.Service<SettlementService>().GetOurAllianceId());
            Assert.Null(g.Player.Kingdom["alliance"]);
            Assert.Equal(2, world.Alliances[guardId]["members"].AsArray().Count);

            // Create one: back to the list, its create button, a name typed into the dialog.
            g.Tap(Child(header, "_backButtonListener"), () => Shown<AllAlliancesHeader>() != null);
            g.Tap(Child(Shown<AllAlliancesHeader>(), "_createAlliancesButton"), () => Shown<AllianceDialogMediatedUI>() != null);
            AllianceDialogMediatedUI dialog = Shown<AllianceDialogMediatedUI>();
            GameObject input = Child(dialog, "_input");
            input.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            input.SendMessage("OnInput", "Iron Pact", SendMessageOptions.DontRequireReceiver);
            g.Tap(Child(dialog, "_confirmButton"), () => Shown<AllianceRow>(r => Texts(r).Contains("Iron Pact")) != null);
            string pactId = (string)g.Player.Kingdom["alliance"];
            Assert.Equal("Iron Pact", (string)world.Alliances[pactId]["name"]);
            Assert.Equal(pactId, Game.Service<SettlementService>().GetOurAllianceId());

            // Two kingdoms ask to join; the leader opens the alliance from the HUD tab and sees them pending.
            g.Tap(Child(Shown<LeaderboardsScreen>(), "_closeButton"), () => Shown<LeaderboardsScreen>() == null);
            Player southfold = world.Players.Values.Single(p => p.Name == "Southfold"), northwatch = world.Players.Values.Single(p => p.Name == "Northwatch");
            lock (world.Lock)
            {
                world.LeaveAlliance(northwatch);
                world.Alliances[pactId]["pending_members"].AsArray().Add(southfold.Id);
                world.Alliances[pactId]["pending_members"].AsArray().Add(northwatch.Id);
            }
            g.Tap(GameObject.Find("AlliancesTab"), () => Members("Southfold") != null && Members("Northwatch") != null);
            Assert.Contains("alliances_description_pending", Texts(Members("Southfold")));

            // Accept Southfold, reject Northwatch: selecting a row shows its accept and reject buttons.
            Decide("Southfold", "LeaderboardAcceptAllianceWidget(Clone)", () => Members("Southfold") != null && Texts(Members("Southfold")).Contains("alliances_role_member"));
            Decide("Northwatch", "LeaderboardRejectAllianceWidget(Clone)", () => Members("Northwatch") == null && Members("Southfold") != null);
            Assert.Equal(new[] { g.Player.Id, southfold.Id }, world.Alliances[pactId]["members"].AsArray().Select(m => (string)m));
            Assert.Empty(world.Alliances[pactId]["pending_members"].AsArray());
            Assert.Null(northwatch.Kingdom["alliance"]);

            // Kick Southfold: the remove button asks first.
            Decide("Southfold", "LeaderboardRemoveAllianceWidget(Clone)", () => Shown<AllianceDialogMediatedUI>() != null);
            dialog = Shown<AllianceDialogMediatedUI>();
            g.Tap(Child(dialog, "_confirmButton"), () => Members("Southfold") == null && Members(g.Player.Name) != null);
            Assert.Null(southfold.Kingdom["alliance"]);
            Assert.Equal(new[] { g.Player.Id }, world.Alliances[pactId]["members"].AsArray().Select(m => (string)m));
        }

        // Selects the member's row, then taps one of the buttons the selection shows.
        void Decide(string name, string button, System.Func<bool> done)
        {
            AllianceMembersRow row = Members(name);
            _game.Tap(row.gameObject, () => Has(row, button));
            Assert.True(_game.Tap(Child(Child(row, button).transform, "_eventListener"), done), name + ": " + button + " did not act");
        }

        static AllianceMembersRow Members(string name)
        {
            return Shown<AllianceMembersRow>(r => Texts(r).Contains(name));
        }

        // The header's join/leave button, then the alliance dialog's confirm.
        void Confirm(AllianceMembersHeader header)
        {
            _game.Tap(Child(header, "_buttonListener"), () => Shown<AllianceDialogMediatedUI>() != null);
            AllianceDialogMediatedUI dialog = Shown<AllianceDialogMediatedUI>();
            _game.Tap(Child(dialog, "_confirmButton"), () => !dialog.gameObject.activeInHierarchy);
        }
    }
}
