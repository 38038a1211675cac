namespace SharpRaven.Logging {
    /// <summary>
    /// Interface used for filtering sensitive data from log messages.
    /// </summary>
    public interface IFilter {
        /// <summary>
        /// Filters the specified string.
        /// </summary>
        /// <returns>The filter.</returns>
        /// <param name="input">The string to filter.</param>
        string Filter(string input);
    }
}
