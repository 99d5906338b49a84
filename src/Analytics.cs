/*
 * Sets up Parse analytics and the MAT SDK once, then sends named events with string-keyed
 * dimensions to Parse. LogEvent runs the setup itself if it has not run yet, so the handler
 * delegate is assigned before first use. Before sending, each dimension value is turned into its
 * string form.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MATSDK;

// Dimensions for analytics (NO ARRAYS!)
public class AnalyticDimensions : Dictionary<string, object> { }

public class Analytics : MonoBehaviour
{
    private delegate void LogEventDelegate(string EventName, AnalyticDimensions Dimensions);
    private static LogEventDelegate LogEventHandler;

    /// <summary>
    /// Set before any SDK call, so a repeated or nested InitAnalytics call returns at once. Nothing
    /// resets it.
    /// </summary>
    private static bool InitComplete = false;
    public static void InitAnalytics()
    {
        if (!InitComplete)
        {
            InitComplete = true;
            ParseInit.Initialize();
            Parse.ParseAnalytics.TrackAppOpenedAsync();
            LogEventHandler = ParseLogEvent;
            InitMAT();
       }
    }

    public static void LogEvent(string EventName, AnalyticDimensions Dimensions)
    {
        if (!InitComplete)
        {
            // This is bad!  We shouldn't call log event before init analytics!
            InitAnalytics();
        }

        // The handler is assigned only in InitAnalytics, so this line depends on the init check
        // above.
        LogEventHandler(EventName, Dimensions);
    }


    /// <summary>
    /// A null value becomes an empty string, so Parse receives only string values; for example, a
    /// key mapped to null is sent as "".
    /// </summary>
    static void ParseLogEvent(string EventName, AnalyticDimensions Dimensions)
    {
        // NO NULLS!
        var FixedDimensions = Dimensions.ToDictionary(Pair => Pair.Key, Pair => (Pair.Value ?? string.Empty).ToString());

        Parse.ParseAnalytics.TrackEventAsync(EventName, FixedDimensions);
    }

	/// <summary>
	/// Registers with MAT, then checks for a deferred deeplink with a timeout. It marks the user as
	/// existing or new from the save data before measuring the session.
	/// </summary>
	static void InitMAT()
	{
		string 	AdvertiserID		= "MAT_ADVERTISER_ID";
		string 	AdvertiserKey		= "MAT_ADVERTISER_KEY";
		string	PackageName			= "com.lorlanix.wizards";

		MATBinding.Init (AdvertiserID, AdvertiserKey);
		MATBinding.SetPackageName (PackageName);

		MATBinding.CheckForDeferredDeeplinkWithTimeout (750);

		MATBinding.SetExistingUser(GameSave.Instance.IsExistingUser);
		MATBinding.MeasureSession ();
	}
}
