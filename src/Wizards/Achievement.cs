/*
 * Connects game achievement IDs to Google Play Games. Init builds the ID map, activates the
 * platform and signs in the local user, then loads achievements on success. SetStatus reports an
 * achievement only when it is complete and its ID is mapped. The achievements UI opens only for a
 * signed-in user. InitAchievements must run first, or every report is logged as a failure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizards
{
	public class Achievement : MonoBehaviour 
	{
		public static void InitAchievements()
		{
			//Init Android ID Map
			InitAndroidIDMap();
			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();
			// Authenticate and register a ProcessAuthentication callback
			// This call needs to be made before we can proceed to other calls in the Social API
			Social.localUser.Authenticate((bool result) => {
				// The load callback ignores its result. The call only runs after a successful
				// sign-in.
				if (result) {
					// Load Achievements
					// Calling Social.LoadAchievements will also cache those Achievements
					// Those Achievements are accessable from Social.Achivements
					Social.LoadAchievements((loadResult)=>{
					});
				}
			});
		}
		public static void ShowAchievements() 
		{
			if (Social.localUser.authenticated)
			{	
				Social.ShowAchievementsUI();
			}
		}
		/// <summary>
		/// Only full completion is sent, as Pct times 100, so 1 becomes 100. Partial progress, such
		/// as 0.5, is logged as a failure and not reported, as is any unmapped ID.
		/// </summary>
		public static void SetStatus(string AchvID, float Pct)
		{
			string GPAchvID;
			// Android specific
			if (Pct >= 1 && 
			    AndroidIDMap != null &&
			    AndroidIDMap.TryGetValue(AchvID, out GPAchvID))
			{
				Social.ReportProgress(GPAchvID, (Pct * 100f), (bool Result)=>{
					Debug.Log(string.Format("Unlocked Achievement: {0}", Result));
				});
			}
			else
			{
				Debug.Log(string.Format("Failed to unlock achievement:  {0}  Pct {1}", AchvID, Pct));
			}
		}
		/// <summary>
		/// Null until InitAchievements runs. It is built once and then reused.
		/// </summary>
		private static Dictionary<string,string> AndroidIDMap = null;
		private static void InitAndroidIDMap()
		{
			if (AndroidIDMap == null) {
				//"Game AchID" : "Google Play Achievement ID"
				AndroidIDMap = new Dictionary<string, string> {
					{ "wizards.achv.imback", "GPGS_ACHIEVEMENT_ID_01" },
					{ "wizards.achv.twinkle", "GPGS_ACHIEVEMENT_ID_02" },
					{ "wizards.achv.dropdead", "GPGS_ACHIEVEMENT_ID_03" },
					{ "wizards.achv.shattered", "GPGS_ACHIEVEMENT_ID_04" },
					{ "wizards.achv.giveitback", "GPGS_ACHIEVEMENT_ID_05" },
					{ "wizards.achv.frosty", "GPGS_ACHIEVEMENT_ID_06" },
					{ "wizards.achv.canuseeme", "GPGS_ACHIEVEMENT_ID_07" },
					{ "wizards.achv.survived", "GPGS_ACHIEVEMENT_ID_08" },
					{ "wizards.achv.xx5", "GPGS_ACHIEVEMENT_ID_09" },
					{ "wizards.achv.imcool", "GPGS_ACHIEVEMENT_ID_10" },
					{ "wizards.achv.manaiac", "GPGS_ACHIEVEMENT_ID_11" },
					{ "wizards.achv.fireitup", "GPGS_ACHIEVEMENT_ID_12" },
					{ "wizards.achv.bling", "GPGS_ACHIEVEMENT_ID_13" },
					{ "wizards.achv.goldcollector", "GPGS_ACHIEVEMENT_ID_14" },
					{ "wizards.achv.nohitter", "GPGS_ACHIEVEMENT_ID_15" },
					{ "wizards.achv.sitdigboom", "GPGS_ACHIEVEMENT_ID_16" },
					{ "wizards.achv.indestructible", "GPGS_ACHIEVEMENT_ID_17" },
					{ "wizards.achv.smartshield", "GPGS_ACHIEVEMENT_ID_18" },
					{ "wizards.achv.oops", "GPGS_ACHIEVEMENT_ID_19" },
					{ "wizards.achv.underconstruction", "GPGS_ACHIEVEMENT_ID_20" },
					{ "wizards.achv.lorlanixthewizard", "GPGS_ACHIEVEMENT_ID_21" },
					{ "wizards.achv.stealastar", "GPGS_ACHIEVEMENT_ID_22" },
					{ "wizards.achv.nightfall", "GPGS_ACHIEVEMENT_ID_23" },
					{ "wizards.achv.electricice", "GPGS_ACHIEVEMENT_ID_24" },
					{ "wizards.achv.dressedtokill", "GPGS_ACHIEVEMENT_ID_25" },
					{ "wizards.achv.stillalive", "GPGS_ACHIEVEMENT_ID_26" },
					{ "wizards.achv.ten", "GPGS_ACHIEVEMENT_ID_27" },
					{ "wizards.achv.lootatmenow", "GPGS_ACHIEVEMENT_ID_28" },
					{ "wizards.achv.doubleup", "GPGS_ACHIEVEMENT_ID_29" },
					{ "wizards.achv.wandme", "GPGS_ACHIEVEMENT_ID_30" },
					{ "wizards.achv.resurrected", "GPGS_ACHIEVEMENT_ID_31" },
					{ "wizards.achv.iceicebaby", "GPGS_ACHIEVEMENT_ID_32" },
					{ "wizards.achv.treetopped", "GPGS_ACHIEVEMENT_ID_33" }
				};
			}
	}
	}
}
