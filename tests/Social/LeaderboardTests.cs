using System.Collections.Generic;
using System.Linq;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.Social.Play;

namespace Belvevik.Tests.Social
{
    // Leaderboards and tournaments, from the HUD's tournament badge: the tournament's results, then the level and player boards;
    // the HUD's battle rating after a battle.
    [Collection("Social")]
    public class LeaderboardTests
    {
        readonly Game _game;
        public LeaderboardTests(SocialGame game) { _game = game.Game; }

        [Fact]
        public void TheTournamentBadgeOpensTheTournamentResultsAndTheTabsShowTheLevelAndPlayerBoards()
        {
            Game g = _game;
            World world = g.World;
            List<string> byRating;
            lock (world.Lock) byRating = world.Players.Values.OrderByDescending(p => p.BattleRating()).ThenBy(p => p.Id).Select(p => p.Name).ToList();

            // The badge shows once the HUD has found a running tournament; the board opens on it, ranked as the server scores it.
            GameObject badge = g.Until(() => GameObject.Find("_tournamentListener"));
            Assert.True(badge != null, "no tournament badge");
            g.Tap(badge, () => Names(Shown<TournamentRankingView>()).Count == byRating.Count);
            TournamentRankingView tournament = Shown<TournamentRankingView>();
            Assert.Equal(byRating, Names(tournament));
            Assert.Contains("tournament_battle_rating", Texts(tournament));

            // The level tab: the player's own ranking on the left, the board beside it.
            LeaderboardsScreen screen = Shown<LeaderboardsScreen>();
            g.Run(() => !tournament.RefreshInProgress);
            g.Tap(Child(screen, "_tabLevelButton"), () => Shown<PlayerLevelRankingView>(v => !v.RefreshInProgress && Names(v).Count == byRating.Count) != null);
            PlayerLevelRankingView level = Shown<PlayerLevelRankingView>();
            Assert.Equal(byRating, Names(level));
            UserRankingWidget mine = Shown<UserRankingWidget>();
            Assert.Contains(g.Player.Name, Texts(mine));
            Assert.Contains((byRating.IndexOf(g.Player.Name) + 1).ToString(), Texts(mine));

            // The player tab: the same board, all levels.
            g.Tap(Child(screen, "_tabPlayerButton"), () => screen.Mode == LeaderboardsScreen.CurrentViewMode.PLAYER && !level.RefreshInProgress && Names(level).Count == byRating.Count);
            Assert.Equal(byRating, Names(level));

            // The military board: its tab alone is selected, and it ranks every player.
            LeaderboardSelectWidget boards = Shown<LeaderboardSelectWidget>();
            g.Tap(Child(boards, "_militaryButton"), () => boards.IsMilitaryTabSelected && !level.RefreshInProgress && Names(level).Count == byRating.Count);
            Assert.False(boards.IsBattleTabSelected);
            Assert.Equal(byRating.Count, Names(level).Count);

            // The economy board counts down to the boards' next refresh, on the hour of the server's clock (moved on to a few seconds
            // before it: the waiting): it loads once, and again when its time runs out, to count down the next hour.
            lock (world.Lock) world.ClockOffset += System.TimeSpan.FromSeconds(3594 - world.Now.TimeOfDay.TotalSeconds % 3600);
            int loads = 0;
            bool loading = false;
            bool Loaded(int n) { loads += level.RefreshInProgress && !loading ? 1 : 0; loading = level.RefreshInProgress; return loads == n && !loading; }
            g.Tap(Child(boards, "_economyButton"), () => Loaded(1) && boards.IsEconomyTabSelected);
            g.Run(() => Loaded(2), 2);
            Assert.Equal(1, loads);
            Assert.True(g.Run(() => Loaded(2), 15), "the economy board did not refresh when its time ran out");
            g.Run(() => !Loaded(2), 3);
            Assert.Equal(2, loads);

            // The HUD's battle rating follows a battle: with the board closed, a neighbour's attack on us is fought (the server's clock
            // moved on); its battle_complete notification (once its report is closed) has the HUD ask for the player's rating again.
            g.Tap(Child(screen, "_closeButton"), () => Shown<LeaderboardsScreen>() == null);
            ReportsList news = g.Until(() => Shown<ReportsList>(), 5); // (the welcome news, if the login showed them: the game waits for them)
            if (news != null) g.Tap(Child(news, "_closeButton"), () => Shown<ReportsList>() == null);
            int rating;
            lock (world.Lock)
            {
                Player npc = world.PlayerByName("Southfold");
                npc.Attack(g.Player, "KEEP");
                world.ClockOffset += System.TimeSpan.FromHours(1);
                npc.Advance();
                rating = g.Player.BattleRating();
            }
            BattleReportUI report = g.Until(() => Shown<BattleReportUI>(), 60); // (the battle's report opens by itself: the player closes it)
            g.Tap(Child(report, "_closeButton"), () => Shown<BattleReportUI>() == null);
            Assert.True(g.Run(() => Game.Label("_leaderboardValue") == Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(rating), 60), "the HUD's rating did not follow the battle");
        }

        // The kingdom names of the rows a ranking view shows, top three table first, each table in its data order.
        List<string> Names(RankingView view)
        {
            if (view == null) return new List<string>();
            HashSet<string> kingdoms;
            lock (_game.World.Lock) kingdoms = new HashSet<string>(_game.World.Players.Values.Select(p => p.Name));
            return view.GetComponentsInChildren<LeaderboardTable>()
                .SelectMany(t => t.GetComponentsInChildren<LeaderboardRow>().Where(r => r.gameObject.activeInHierarchy && r.Index >= 0).OrderBy(r => r.Index))
                .Select(r => Texts(r).FirstOrDefault(kingdoms.Contains)).Where(n => n != null).ToList();
        }
    }
}
