namespace Drarorel.Multiplayer
{
    /// <summary>
    /// Predefined counter keys.
    /// </summary>
	public static class CounterKeys
    {
        /// <summary>
        /// Versions online counter.
        /// <para>Returns all registered versions</para>
        /// </summary>
        public const string ONLINE_VERSIONS = "versions";
        /// <summary>
        /// Networks online counter.
        /// <para>Returns players amount by networks.</para>
        /// </summary>
        public const string ONLINE_NETWORKS = "networks";
        /// <summary>
        /// Domains online counter.
        /// <para>Returns all registered domains.</para>
        /// </summary>
        public const string ONLINE_DOMAINS = "domains";
        /// <summary>
        /// Projects online counter.
        /// <para>Returns players amount by projects.</para>
        /// </summary>
        public const string ONLINE_GAMES = "games";
        /// <summary>
        /// Countries online counter.
        /// <para>Returns players amount by countries.</para>
        /// </summary>
        public const string ONLINE_COUNTRIES = "countries";
        /// <summary>
        /// Levels online counter.
        /// <para>Returns players amount by levels.</para>
        /// </summary>
        public const string ONLINE_LEVELS = "levels";
        /// <summary>
        /// Groups online counter.
        /// <para>Returns players amount by groups.</para>
        /// </summary>
        public const string ONLINE_GROUPS = "groups";
        /// <summary>
        /// Modes online counter.
        /// <para>Returns players amount by modes.</para>
        /// </summary>
        public const string ONLINE_MODES = "modes";
        /// <summary>
        /// Activities online counter.
        /// <para>Returns players amount by activities.</para>
        /// </summary>
        public const string ONLINE_ACTIVITIES = "activities";
    }

}
