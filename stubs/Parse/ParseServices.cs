// Stand-in for the Parse SDK's cloud code, analytics and start-up component: no cloud functions exist, so every
// call (redeeming a code, listing codes) fails; analytics are only logged.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string Name, IDictionary<string, object> Parameters)
		{
			Debug.Log("ParseCloud." + Name + ": no such cloud function");
			return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed, "cloud function " + Name + " not available"));
		}
	}

	public static class ParseAnalytics
	{
		public static Task TrackAppOpenedAsync()
		{
			Debug.Log("ParseAnalytics: app opened");
			return Task.CompletedTask;
		}

		public static Task TrackEventAsync(string Name, IDictionary<string, string> Dimensions)
		{
			Debug.Log("ParseAnalytics: " + Name + " " + string.Join(", ", Dimensions.Select(Pair => Pair.Key + "=" + Pair.Value)));
			return Task.CompletedTask;
		}
	}

	public class ParseInitializeBehaviour : MonoBehaviour
	{
		public string applicationID;
		public string dotnetKey;

		public void Awake()
		{
			Debug.Log("Parse initialised for application " + applicationID);
		}
	}
}
