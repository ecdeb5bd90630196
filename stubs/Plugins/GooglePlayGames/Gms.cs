// Stand-in for the Google Play services Java types (Com.Google.Android.Gms) that the project's own copies of Gms interfaces name.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }

    public interface PendingResult<R> { }

    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats { }

    public class Stats_LoadPlayerStatsResultObject { }
}
