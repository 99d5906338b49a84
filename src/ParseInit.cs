/*
 * Keeps one persistent Parse-backed component alive across scenes and, whenever the app is paused
 * or quits, schedules three reminder notifications. Initialize finds or creates the shared object
 * and its component; Awake fills in the inherited application ID and key before calling the base
 * Awake; pause and quit both call ScheduleReminders, which shuffles the message list and hands its
 * first three entries to ScheduleLocalNotification.
 */
using System;
using System.Collections.Generic; //For Arrays.
using UnityEngine;

public class ParseInit : Parse.ParseInitializeBehaviour
{
	private static ParseInit Instance = null;
	
	private List<string> PushMsgList = new List<string>()
	{           
		"When you're not playing the game, Lorlanix literally just freakin' sits there!  He's completely brain dead!  Come make him save us from murder death!",
		"AAHH!  There are zombies everywhere!  Please, save our brains from certain destruction!",
		"The Wizard of Darkness is making everything suck!  Come unleash magic doom death upon him and his zombie minions!",
		"Wizard Lorlanix' tiny brain doesn't function unless you're in game!  Please, save our world from inevitable Darkness!",
		"PLEASE!  Help Lorlanix defeat the Wizard of Darkness!  The entire digital world of that game depends on your ability to touch a screen!"
	};
		
	public static void Initialize()
	{
		// Only the first call does any work; later calls return at once because Instance is
		// already set.
		if (Instance == null)
		{
			GameObject ParseOb = GameObject.Find("__Parse__");
			if (ParseOb == null)
			{
				ParseOb = new GameObject("__Parse__");
			}
			Instance = ParseOb.GetComponent<ParseInit>();
			if (!Instance) Instance = ParseOb.AddComponent<ParseInit>();
			
			// The object outlives scene loads, so the pause and quit callbacks keep firing after
			// level changes.
			DontDestroyOnLoad(ParseOb);
		}
	}
	
	private void Awake()
	{
		applicationID = "YOUR_PARSE_APPLICATION_ID";
		dotnetKey = "YOUR_PARSE_DOTNET_KEY";
		
		base.Awake();
	}

	// Called on the first frame.
	void Start()
	{
	}

	private void OnApplicationQuit()
	{
		ScheduleReminders();
	}

	private void OnApplicationPause(bool Paused)
	{
		if (Paused == true)
		{
			ScheduleReminders();
		}
	}
	
	private void ScheduleLocalNotification(string Message, DateTime FireDate)
	{
	}

	private void ShuffleMsgList()
	{
		for (int ii = PushMsgList.Count; ii > 1;)
		{
			//Pick a random spot to swap with ours.
			ii--;

			// Fisher–Yates step: the int overload of Range excludes its max, so with five messages
			// the first pass has ii at 4 and picks a spot from 0 to 4.
			int RandomSpot = UnityEngine.Random.Range(0, ii + 1);

			//Swap with our random spot.
			string RandomText = PushMsgList[RandomSpot];
			PushMsgList[RandomSpot] = PushMsgList[ii];
			PushMsgList[ii] = RandomText;
		}
	}
	
	private void ScheduleReminders()
	{
		//Pick a random message to send.
		ShuffleMsgList();

		//First local notification in a few hours.
		ScheduleLocalNotification(PushMsgList[0], DateTime.Now.AddHours(4d));

		//Next notification in a day.
		ScheduleLocalNotification(PushMsgList[1], DateTime.Now.AddDays(1));

		ScheduleLocalNotification(PushMsgList[2], DateTime.Now.AddDays(2));
	}
}
