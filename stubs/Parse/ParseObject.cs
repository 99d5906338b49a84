// Stand-in for the Parse SDK (cloud backend): objects are saved to and queried from memory of this run only;
// tasks come back already finished.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			ObjectNotFound = 101,
			ScriptFailed = 141,
			UsernameTaken = 202
		}

		public ErrorCode Code { get; private set; }

		public ParseException(ErrorCode Code, string Message) : base(Message)
		{
			this.Code = Code;
		}
	}

	public class ParseObject
	{
		internal static Dictionary<string, List<ParseObject>> Store = new Dictionary<string, List<ParseObject>>();
		static int NextId;

		internal readonly string ClassName;
		Dictionary<string, object> Data = new Dictionary<string, object>();
		HashSet<string> DirtyKeys = new HashSet<string>();

		public string ObjectId { get; private set; }
		/// <summary>
		/// Always true, while Parse reports false for objects known only as pointers whose data has
		/// not been fetched.
		/// </summary>
		public bool IsDataAvailable { get { return true; } }
		public IEnumerable<string> Keys { get { return Data.Keys; } }

		public ParseObject(string ClassName)
		{
			this.ClassName = ClassName;
		}

		public object this[string Key]
		{
			get { return Data[Key]; }
			set
			{
				object Old;
				if (!Data.TryGetValue(Key, out Old) || !Equals(Old, value))
				{
					DirtyKeys.Add(Key);
				}
				Data[Key] = value;
			}
		}

		public T Get<T>(string Key)
		{
			// A plain unboxing cast, so asking for int on a stored long throws, whereas Parse
			// converts between numeric types.
			return (T)Data[Key];
		}

		public bool ContainsKey(string Key)
		{
			return Data.ContainsKey(Key);
		}

		public bool IsKeyDirty(string Key)
		{
			return DirtyKeys.Contains(Key);
		}

		public Task SaveAsync()
		{
			if (ObjectId == null)
			{
				ObjectId = (++NextId).ToString("x8");
				if (!Store.ContainsKey(ClassName))
				{
					Store[ClassName] = new List<ParseObject>();
				}
				Store[ClassName].Add(this);
			}
			DirtyKeys.Clear();
			return Task.CompletedTask;
		}

		public static ParseQuery<ParseObject> GetQuery(string ClassName)
		{
			return new ParseQuery<ParseObject>(ClassName);
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly string ClassName;
		readonly List<KeyValuePair<string, object>> Constraints = new List<KeyValuePair<string, object>>();

		internal ParseQuery(string ClassName)
		{
			this.ClassName = ClassName;
		}

		public ParseQuery<T> WhereEqualTo(string Key, object Value)
		{
			ParseQuery<T> Query = new ParseQuery<T>(ClassName);
			Query.Constraints.AddRange(Constraints);
			Query.Constraints.Add(new KeyValuePair<string, object>(Key, Value));
			return Query;
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.FromResult<IEnumerable<T>>(Find().ToList());
		}

		public Task<T> FirstOrDefaultAsync()
		{
			return Task.FromResult(Find().FirstOrDefault());
		}

		IEnumerable<T> Find()
		{
			List<ParseObject> Objects;
			if (!ParseObject.Store.TryGetValue(ClassName, out Objects))
			{
				return Enumerable.Empty<T>();
			}
			// No result limit is applied, whereas Parse returns at most 100 objects per query
			// unless a limit is set.
			return Objects.OfType<T>().Where(Obj => Constraints.All(C => Obj.ContainsKey(C.Key) && Equals(Obj[C.Key], C.Value)));
		}
	}
}
