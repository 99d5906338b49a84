// Stand-in for the MAT SDK (install/session measurement service): every call is only logged.
using UnityEngine;

namespace MATSDK
{
	/// <summary>
	/// The deep-link check ignores its timeout and never finds a link.
	/// </summary>
	public static class MATBinding
	{
		public static void Init(string AdvertiserId, string ConversionKey)
		{
			Debug.Log("MAT: init " + AdvertiserId);
		}

		public static void SetPackageName(string PackageName)
		{
			Debug.Log("MAT: package " + PackageName);
		}

		public static void CheckForDeferredDeeplinkWithTimeout(double TimeoutMillis)
		{
			Debug.Log("MAT: no deferred deep link");
		}

		public static void SetExistingUser(bool IsExisting)
		{
			Debug.Log("MAT: existing user " + IsExisting);
		}

		public static void MeasureSession()
		{
			Debug.Log("MAT: session");
		}
	}
}
