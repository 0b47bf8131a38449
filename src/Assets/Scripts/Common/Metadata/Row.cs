/*
 * Wraps one row's JSON cell values by column name and converts them to strings, floats, bools or
 * string lists on read; any unknown key throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class Row
{
	/// Dictionary for all the Values
	Dictionary<string, JSONObject> values = new Dictionary<string, JSONObject>();

	public Row()
	{
	}

	public void AddValue(string key, JSONObject obj)
	{
		values.Add(key, obj);
	}

	public string GetString(string key, string defaultStr = null)
	{
		string str = values[key].str;
		// An empty string is treated like null, so both return defaultStr.
		if (string.IsNullOrEmpty(str)) str = defaultStr;
		return str;
	}

	public float GetFloat(string key)
	{
		float value = values[key].f;
		return value;
	}

	public bool GetBool(string key)
	{
		return values[key].b;
	}

	public List<string> GetStringList(string key)
	{
		var list = new List<string>();
		foreach (JSONObject obj in values[key].list)
		{
			list.Add(obj.str);
		}
		return list;
	}
}
