// Stands in for Google Play Games' SavedGameMetadataUpdate and its Builder (only the played time is kept).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public class SavedGameMetadataUpdate
    {
        internal TimeSpan? UpdatedPlayedTime { get; private set; }

        public class Builder
        {
            private TimeSpan? _playedTime;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                _playedTime = newPlayedTime;
                return this;
            }

            /// <summary>
            /// This and the cover image below are dropped, unlike the real builder, which sends
            /// both with the commit.
            /// </summary>
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();
                update.UpdatedPlayedTime = _playedTime;
                return update;
            }
        }
    }
}
