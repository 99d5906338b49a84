// Stand-in for the Parse SDK's users: sign-up and log-in are checked against the users signed up in this run.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		const string UserClass = "_User";

		string password;

		/// <summary>
		/// Held in memory only, so every run starts logged out, whereas Parse restores the saved
		/// current user on the device.
		/// </summary>
		public static ParseUser CurrentUser { get; private set; }
		public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>(UserClass); } }

		public ParseUser() : base(UserClass)
		{
		}

		public string Username
		{
			get { return ContainsKey("username") ? this["username"] as string : null; }
			set { this["username"] = value; }
		}

		public string Email
		{
			get { return ContainsKey("email") ? this["email"] as string : null; }
			set { this["email"] = value; }
		}

		public string Password
		{
			set { password = value; }
		}

		public bool IsAuthenticated { get { return this == CurrentUser; } }

		public Task SignUpAsync()
		{
			// An empty username also fails with UsernameTaken, where Parse reports a missing
			// username, and a missing password is never checked.
			if (string.IsNullOrEmpty(Username) || Query.WhereEqualTo("username", Username).FirstOrDefaultAsync().Result != null)
			{
				return Task.FromException(new ParseException(ParseException.ErrorCode.UsernameTaken, "username " + Username + " already taken"));
			}
			SaveAsync();
			CurrentUser = this;
			return Task.CompletedTask;
		}

		public static Task<ParseUser> LogInAsync(string Username, string Password)
		{
			ParseUser User = Query.WhereEqualTo("username", Username).FirstOrDefaultAsync().Result;
			if (User == null || User.password != Password)
			{
				return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters"));
			}
			CurrentUser = User;
			return Task.FromResult(User);
		}

		public static void LogOut()
		{
			CurrentUser = null;
		}

		public static Task LogOutAsync()
		{
			LogOut();
			return Task.CompletedTask;
		}
	}

	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string UserId, string AccessToken, DateTime ExpiresAt)
		{
			return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.OtherCause, "Facebook log-in is not available"));
		}
	}
}
