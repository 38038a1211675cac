/*
 * Static relay for two notifications about the commanders screen: one announces that its mode has
 * changed, the other requests a mode switch and says whether that switch should be recorded as a
 * history step.
 */
namespace Belvevik.Kotr.Events
{
    class CommandersScreenEvent
    {
        public delegate void OnScreenModeChanged(CommandersScreen.ScreenMode screenMode, params object[] args);
        static OnScreenModeChanged _onScreenModeChanged;
        public static event OnScreenModeChanged OnScreenModeChangedDelegate
        {
            add { _onScreenModeChanged += value; }
            remove { _onScreenModeChanged -= value; }
        }
        /// <summary>
        /// Invokes every subscriber in the order they were added; with no subscriber it does
        /// nothing.
        /// </summary>
        public static void TriggerOnScreenModeChanged(CommandersScreen.ScreenMode screenMode, params object[] args) { if (_onScreenModeChanged != null) _onScreenModeChanged(screenMode, args); }



        public delegate void OnSetScreenMode(CommandersScreen.ScreenMode screenMode, bool recordHistory, params object[] args);
        static OnSetScreenMode _onSetScreenMode;
        public static event OnSetScreenMode OnSetScreenModeDelegate
        {
            add { _onSetScreenMode += value; }
            remove { _onSetScreenMode -= value; }
        }
        /// <summary>
        /// The flag is passed through unchanged; CommandersScreen pushes a history state when it is
        /// true and pops one when it is false.
        /// </summary>
        public static void TriggerSetScreenMode(CommandersScreen.ScreenMode screenMode, bool recordHistory, params object[] args) { if (_onSetScreenMode != null) _onSetScreenMode(screenMode, recordHistory, args); }
    }
}
