/*
 * Types for build, recruit and research queue rows. Each row's data records its column, state,
 * title, timing, speedup cost, count and id, and the speedup and collect delegates identify a task
 * by id and column type.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace Shared
            {
                namespace UI
                {
                    namespace Queues
                    {

                        public delegate void OnSpeedupSlot(int taskId, int currentGoldCost, BuildColumnType type);
                        public delegate void OnCollectNowSlot(int taskId, BuildColumnType type);

                        public enum BuildColumnType
                        {
                            BUILD,
                            RECRUIT,
                            RESEARCH,
                        }

                        public enum SlotRowState
                        {
                            IDLE,
                            IN_PROGRESS,
                            TO_COLLECT,
                        }

                        /// <summary>
                        /// BUILD and IDLE are both value 0, so a default BuildSlotRowData is an
                        /// idle build row with zero time, progress, cost, count and id and a null
                        /// title.
                        /// </summary>
                        public struct BuildSlotRowData
                        {
                            public BuildColumnType type;
                            public SlotRowState state;
                            public string title;
                            /// <summary>
                            /// Remaining time is held in milliseconds as a long.
                            /// </summary>
                            public long timeRemainingMillis;
                            public float progress;
                            public int speedupCost;
                            public int count;
                            public int id;
                        }

                    }
                }
            }
        }
    }
}
