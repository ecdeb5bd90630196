/*
 * Declares a callback that receives a completed result of type R.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R> where R : Result
	{
		void onResult(R result);
	}
}
