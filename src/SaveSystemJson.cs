/*
 * Stores ints, floats and strings by key in one in-memory dictionary. The dictionary is read
 * lazily from a single PlayerPrefs entry and written back as one encoded JSON string by Save.
 * Every getter, setter and delete goes through CheckLoaded, so only the first call decodes storage
 * and later calls touch only memory. The encoding XORs each character with 129 and prefixes a
 * four-character length header, which Decrypt checks before it decodes anything.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using MiniJSON;


public static class SaveSystemJson
{

	static Dictionary<string, object> Dict = new Dictionary<string, object>();
	const string KeySave = "1569743";
	
	static bool Loaded = false;
	
	// Delete
	
	public static void DeleteAll()
	{
		CheckLoaded();
		Dict.Clear();
	}
	
	public static void DeleteKey(string Key)
	{
		CheckLoaded();
		if(Key!=null)
		{
			Dict.Remove(Key);
		}
	}
	
	// Getters
	
	public static float GetFloat(string Key, float DefaultValue = 0.0f)
	{
		if(HasKey(Key)) 
		{
			// Convert.ToSingle accepts whichever numeric type the entry holds: the float a setter
			// stored, or the number the JSON parser produced on load.
			return Convert.ToSingle(Dict[Key]);
		}
		else
		{
			return DefaultValue;
		}
	}

	public static int GetInt(string Key, int DefaultValue = 0)
	{
		if(HasKey(Key)) 
		{
			return Convert.ToInt32(Dict[Key]);
		}
		else
		{
			return DefaultValue;
		}
	}

	public static string GetString(string Key, string DefaultValue = "")
	{
		if(HasKey(Key))
		{
			return Convert.ToString(Dict[Key]);
		}
		else
		{
			return DefaultValue;
		}
	}
		
	public static bool HasKey(string Key)
	{
		CheckLoaded();
		if(Key != null)
		{
			return Dict.ContainsKey(Key);
		}
		
		return false;
	}
	
	public static void CheckLoaded()
	{
		if(Loaded) return;
		
		string SrcJson = Decrypt(PlayerPrefs.GetString(KeySave));
		if(string.IsNullOrEmpty(SrcJson)==false)
		{
			var JsonObj = Json.Deserialize(SrcJson) as IDictionary<string, object>;
			if(JsonObj != null)
			{
				// A copy of the parsed object replaces the dictionary. JSON that is unparsable or
				// not an object leaves it empty. Loaded is set either way, so storage is read at
				// most once.
				Dict = new Dictionary<string, object>(JsonObj);
			}
		}
		
		Loaded = true;
	}

	public static void Save()
	{
		// Serializes the whole dictionary, encodes it and flushes PlayerPrefs to disk.
		string OutJson = Json.Serialize(Dict);
		string EncryptedJson = Encrypt(OutJson);

		PlayerPrefs.SetString(KeySave, EncryptedJson);
		PlayerPrefs.Save();
	}
	
	public static void SetFloat(string Key, float Value)
	{
		CheckLoaded();
		if(Key!=null)
		{
			if(Dict.ContainsKey(Key)) 
			{
				Dict[Key] = Value;
			}
			else
			{
				Dict.Add(Key, Value);
			}
		}
	}
	
	public static void SetInt(string Key, int Value)
	{
		CheckLoaded();
		if(Key!=null)
		{
			if(Dict.ContainsKey(Key)) 
			{
				Dict[Key] = Value;
			}
			else
			{
				Dict.Add(Key, Value);
			}
		}
	}
	
	public static void SetString(string Key, string Value)
	{
		CheckLoaded();
		if(Key!=null)
		{
			if(Dict.ContainsKey(Key))
			{
				Dict[Key] = Value;
			}
			else
			{
				Dict.Add(Key, Value);
			}
		}
	}

	//Serialization

	static string Decrypt(string Value)
	{
		//Wasteful... but it works
		System.Text.StringBuilder Tempstr = new System.Text.StringBuilder(Value.Length + 128);
		char temp = '\0';
		int key = 129;
		int strLen = 0;
		if(Value.Length > 4)
		{
			// The header holds the encoded string's total length, one byte per character, low byte
			// first, each inverted with 255. For example, a 6-character string has the header
			// chars 249, 255, 255, 255, which read back as 6.
			strLen = (Value[0]^255)&255;
			strLen += ((Value[1]^255)&255) << 8;
			strLen += ((Value[2]^255)&255) << 16;
			strLen += ((Value[3]^255)&255) << 24;
		}
		// Decoding runs only when the header length equals the real length. A truncated or altered
		// string, or one of four or fewer characters, decodes to nothing, and the load leaves the
		// dictionary empty.
		for(int i = 4; i < Value.Length && strLen == Value.Length; ++i)
		{
			temp = Value[i];
			// XOR with 129 is its own inverse, so this same step undoes Encrypt.
			temp ^= (char)key;
			Tempstr.Append(temp);
		}
		return Tempstr.ToString();
	}
	
	
	static string Encrypt(string Value)
	{
		//Wasteful but works, it's just temporary
		StringBuilder IntermediateString = new StringBuilder(Value.Length + 128);
		StringBuilder ReturnStr = new StringBuilder(Value.Length + 128);
		// Four placeholder characters reserve room for the header and are overwritten after the
		// XOR loop.
		IntermediateString.Append('\x81');
		IntermediateString.Append('\x81');
		IntermediateString.Append('\x81');
		IntermediateString.Append('\x81');
		IntermediateString.Append(Value);
		
		
		
		char temp = '\0';
		int key = 129;
		int i;

		for (i = 0; i < IntermediateString.Length; ++i)
		{
		    temp = IntermediateString[i];
		    temp ^= (char)key;
		    ReturnStr.Append(temp);

		}
		
		
		
		// After the loop, i equals the full length including the header, which is the value
		// Decrypt compares against. Encoding "ab" gives i = 6.
		ReturnStr[0] = (char)((i & 0xFF)^255);
		ReturnStr[1] = (char)((((i >> 8) & 0xFF)^255));
		ReturnStr[2] = (char)((((i >> 16) & 0xFF)^255));
		ReturnStr[3] = (char)((((i >> 24) & 0xFF)^255));
		return ReturnStr.ToString();
	}

	static uint MagicNum(uint Value)
	{
		int f = 32;
		uint d = 0xFFFFFFFF;
		while(( f = f >> 1) > 0)
		{          
			d ^= d<<(f & 31);         
			Value = (Value>>(f))&d | (Value<<(f))&(~d);    
		}
		return Value;
	}

}
