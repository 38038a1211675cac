namespace SharpRaven.Data
{
    /// <summary>
    /// The error level.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Names are lower case, so ToString() gives the level text as written. fatal is 0, the
        /// default.
        /// </summary>
        fatal,
        error,
        warning,
        info, 
        debug
    }
}
