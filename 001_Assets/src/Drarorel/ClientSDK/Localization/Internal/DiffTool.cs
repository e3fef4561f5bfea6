namespace Drarorel.ClientSDK.Localization.Internal
{
    /// <summary>
    /// Types of the three-way merge of language tables (base, local, remote) that
    /// LocalizationUtils.LogDiff reports.
    /// </summary>
    public static class DiffTool
    {
        /// <summary>
        /// Why a key could not be merged; one value per kind of conflict counted in Statistics.
        /// </summary>
        public enum ConflictReason
        {
            Change,
            LocalDeletion,
            RemoteDeletion,
            Addition
        }

        /// <summary>
        /// How many keys fell into each case of the merge.
        /// </summary>
        public class Statistics
        {
            public int NoChanges;
            public int LocalChanges;
            public int RemoteChanges;
            public int SameChanges;
            public int LocalDeletions;
            public int RemoteDeletions;
            public int SameDeletions;
            public int LocalAdditions;
            public int RemoteAdditions;
            public int SameAdditions;
            public int ConflictingChanges;
            public int ConflictingLocalDeletions;
            public int ConflictingRemoteDeletions;
            public int ConflictingAdditions;
        }
    }
}
