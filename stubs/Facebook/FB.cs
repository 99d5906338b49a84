// Stand-in for the Facebook SDK: initialises at once, is never logged in; Login, API and Feed answer their
// callback with an FBResult carrying an error. No network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}

public class FBResult
{
	public string Error { get; private set; }
	public string Text { get; private set; }

	public FBResult(string Text, string Error = null)
	{
		this.Text = Text;
		this.Error = Error;
	}
}

public static class FB
{
	const string Unavailable = "Facebook is not available";

	public static string AppId { get { return string.Empty; } }
	public static string UserId { get { return string.Empty; } }
	public static string AccessToken { get { return string.Empty; } }
	public static bool IsLoggedIn { get { return false; } }

	/// <summary>
	/// OnHideUnity is ignored and never called, while the real SDK calls it to hide and show the
	/// game around its dialogs; OnInitComplete runs synchronously inside Init.
	/// </summary>
	public static void Init(Action OnInitComplete, Action<bool> OnHideUnity)
	{
		Debug.Log("FB.Init: not logged in");
		OnInitComplete();
	}

	public static void Login(string Scope, Action<FBResult> Callback)
	{
		Fail("FB.Login", Callback);
	}

	public static void Logout()
	{
	}

	public static void API(string Query, Facebook.HttpMethod Method, Action<FBResult> Callback)
	{
		Fail("FB.API " + Query, Callback);
	}

	public static void Feed(string ToId, string Link, string LinkName, string LinkCaption, string LinkDescription, string Picture, string MediaSource,
		string ActionName, string ActionLink, string Reference, Dictionary<string, string[]> Properties, Action<FBResult> Callback)
	{
		Fail("FB.Feed", Callback);
	}

	static void Fail(string Call, Action<FBResult> Callback)
	{
		Debug.Log(Call + ": " + Unavailable);
		if (Callback != null)
		{
			Callback(new FBResult(null, Unavailable));
		}
	}
}
