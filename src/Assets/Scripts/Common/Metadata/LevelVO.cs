/*
 * Level record with a name and prefab, read from a row or set directly through Set without
 * parsing.
 */
using System.Text;

public class LevelVO : BaseVO
{

	public string Name { get; set; }

	public string Prefab { get; set; }

	public LevelVO ()
	{
	}

	public void Set(string uid, string prefab)
	{
		Id = uid;
		Prefab = prefab;
	}

	public override void ParseRow(Row row)
	{
		base.ParseRow(row);
		Name = row.GetString("Name");
		Prefab = row.GetString("Prefab");
	}
}
