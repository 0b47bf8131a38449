/*
 * VFX record holding a prefab name and a float duration read from its metadata row.
 */
using System.Text;

public class VfxVO : BaseVO
{

	// PREFABS:
	public string Prefab { get; set; }

	public float Duration { get; set; }

	public VfxVO()
	{}

	public override void ParseRow(Row row)
	{
		base.ParseRow(row);
		Prefab = row.GetString("Prefab");
		Duration = row.GetFloat("Duration");
	}

}
