namespace ParadoxNotion.Serialization.FullSerializer
{
    /// <summary>
    /// Default member serialization mode.
    /// </summary>
    public enum fsMemberSerialization {
        /// <summary>
        /// OptIn serialises only marked members; OptOut serialises members unless they are
        /// excluded.
        /// </summary>
        OptIn,

        OptOut,

        Default
    }
}
