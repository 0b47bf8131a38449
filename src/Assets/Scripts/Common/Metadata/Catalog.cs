/*
 * Turns parsed JSON sheets into Sheet objects whose rows are keyed by their UID field, stored and
 * fetched by sheet name.
 */
using System.Collections.Generic;


public class Catalog 
{

	Dictionary<string, Sheet> sheets = new Dictionary<string, Sheet>();

	public Catalog()
	{
		
	}

	public void AddSheet(string name, JSONObject sheetObj)
	{
		Sheet sheet = new Sheet();

		foreach (JSONObject row in sheetObj.list)
		{
			var uid = string.Empty;
			Row r = new Row();
			foreach (string key in row.keys)
			{
				if (key.Equals(Constants.METADATA_UID)) uid = row[key].str;
				r.AddValue(key, row[key]);
			}
			sheet.AddRow(uid, r);
		}


		// A repeated sheet name throws, since Dictionary.Add rejects duplicate keys.
		sheets.Add(name, sheet);
	}

	public Sheet GetSheet(string name)
	{
		return sheets[name];
	}


}
