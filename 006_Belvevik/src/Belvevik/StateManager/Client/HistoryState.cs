/*
 * Pairs a history id with optional arguments; any id above -1 is valid, so default(HistoryState),
 * with id 0, counts as valid.
 */
namespace Belvevik.StateManager.Client {
    public struct HistoryState {
        public static readonly int INVALID_ID = -1;
        public HistoryState(int id) {
            this.id = id;
            this.args = null;
        }

        public bool IsValid() {
            return id > INVALID_ID;
        }

        public int id;
        public object[] args;
    }
}
