/*
 * Static relay for two leaderboard view-mode notifications: TriggerChangeViewMode asks subscribers
 * to switch to a mode, and TriggerOnViewModeChanged reports a switch that has already happened.
 * LeaderboardsScreen.ShowUI raises the first, and the screen's handler applies the mode and then
 * raises the second.
 */
namespace Belvevik.Kotr.Events
{
    class Leaderboards
    {
        public delegate void ModeChangeEvent(LeaderboardsScreen.CurrentViewMode viewMode);

        private static ModeChangeEvent _onViewModeChanged;
        public static event ModeChangeEvent OnViewModeChangedDelegate
        {
            add
            {
                _onViewModeChanged += value;
            }

            remove
            {
                _onViewModeChanged -= value;
            }
        }

        private static ModeChangeEvent _onChangeViewMode;
        public static event ModeChangeEvent OnChangeViewModeDelegate
        {
            add
            {
                _onChangeViewMode += value;
            }

            remove
            {
                _onChangeViewMode -= value;
            }
        }

        public static void TriggerOnViewModeChanged(LeaderboardsScreen.CurrentViewMode viewMode)
        {
            // With no subscribers the delegate field is null, so triggering does nothing instead
            // of throwing.
            if (_onViewModeChanged != null)
            {
                _onViewModeChanged(viewMode);
            }
        }

        public static void TriggerChangeViewMode(LeaderboardsScreen.CurrentViewMode viewMode)
        {
            if (_onChangeViewMode != null)
            {
                _onChangeViewMode(viewMode);
            }
        }
    }
}
