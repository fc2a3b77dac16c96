namespace TriviaRetriever {
    /// <summary>
    /// The state behind the tray icon.
    /// </summary>
    public static class TRSIViewModel {
        public static bool LoggedIn { get; set; }
    }
}
