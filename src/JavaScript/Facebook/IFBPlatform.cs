/*
 * Declares a generic callback limited to IResult types, a callback that takes a shown flag, and
 * HTTP verb values.
 */
namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		/// <summary>
		/// Explicit values keep each verb's integer fixed even if the members are reordered.
		/// </summary>
		GET = 0,
		POST = 1,
		DELETE = 2
	}
}
