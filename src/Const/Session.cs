namespace Const {
    /// <summary>
    /// userId is the logged-in player and viewId the farm on screen; they differ while visiting.
    /// level is the player's own level, kept while the farm on screen is someone else's.
    /// </summary>
    public static class Session {
        public static int userId = 0;
        public static int viewId = 0;
        public static int level = 0;
    }

    /// <summary>
    /// The channel this build is for, "1". Channel "3" has the SDK dialogs (about, more games, exit);
    /// the others hide them.
    /// </summary>
    public static class GAME_PLATFORM {
        public const string ID = "1";

        public static bool Equals(string platform) {
            return ID.Equals(platform);
        }
    }
}
