/*
 * Static hub for three parameterless progression events. Handlers subscribe through the custom
 * event accessors, and any caller raises an event with the matching Trigger method. Each add
 * accessor removes the handler before adding it, so subscribing the same handler twice still
 * leaves one copy, which runs once per trigger.
 */
namespace Belvevik.Kotr.Events {
    class LevelProgression {
        public delegate void SimpleEvent();
		private static SimpleEvent OnProvinceLevelupAcceptedDelegate;
        private static SimpleEvent OnTutorialIntroDismissedDelegate;
        private static SimpleEvent OnSpecialLevelupAcceptedDelegate;

		public static event SimpleEvent OnProvinceLevelupAccepted {
			add {
				OnProvinceLevelupAcceptedDelegate -= value;
				OnProvinceLevelupAcceptedDelegate += value;
			}
			remove {
				OnProvinceLevelupAcceptedDelegate -= value;
			}
		}

        public static event SimpleEvent OnTutorialIntroDismissed {
            add {
                OnTutorialIntroDismissedDelegate -= value;
                OnTutorialIntroDismissedDelegate += value;
            }
            remove {
                OnTutorialIntroDismissedDelegate -= value;
            }
        }

        public static event SimpleEvent OnSpecialLevelupAccepted {
            add {
                OnSpecialLevelupAcceptedDelegate -= value;
                OnSpecialLevelupAcceptedDelegate += value;
            }
            remove {
                OnSpecialLevelupAcceptedDelegate -= value;
            }
        }

        /// <summary>
        /// Raising with no subscribers does nothing; the null check keeps an empty delegate from
        /// being invoked.
        /// </summary>
        public static void TriggerOnProvinceLevelupAccepted(){
			if (OnProvinceLevelupAcceptedDelegate != null) {
				OnProvinceLevelupAcceptedDelegate();
			}
		}

        public static void TriggerOnTutorialIntroDismissed() {
            if (OnTutorialIntroDismissedDelegate != null) {
                OnTutorialIntroDismissedDelegate();
            }
        }

        public static void TriggerOnSpecialLevelupAccepted() {
            if (OnSpecialLevelupAcceptedDelegate != null) {
                OnSpecialLevelupAcceptedDelegate();
            }
        }
    }
}
