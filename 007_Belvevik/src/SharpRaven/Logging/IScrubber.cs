namespace SharpRaven.Logging {
    /// <summary>
    /// Interface used for scrubbing sensitive data from log messages.
    /// </summary>
    public interface IScrubber {
        /// <summary>
        /// Sensitive data in the specified string.
        /// </summary>
        /// <returns>The scrub.</returns>
        /// <param name="input">The sensitive to scrub.</param>
        string Scrub(string input);
    }
}
