// Stand-in for the Google Play Games plug-in's BasicApi types: client configuration, status codes, data sources.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        private readonly bool mEnableSavedGames;

        private PlayGamesClientConfiguration(Builder builder)
        {
            mEnableSavedGames = builder.HasSavedGames;
        }

        internal bool IsSavedGamesEnabled
        {
            get { return mEnableSavedGames; }
        }

        public class Builder
        {
            internal bool HasSavedGames;

            public Builder EnableSavedGames()
            {
                HasSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }

    public enum CommonStatusCodes
    {
        Success,
        SuccessCached,
        SignInRequired
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
