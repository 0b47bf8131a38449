/*
 * Holds one entity definition read from the entities metadata sheet: ParseRow copies each column
 * of a Row into a typed property after the base class sets Id. Numeric columns arrive as floats,
 * and those kept as int are truncated by the cast. Every column read here must exist in the row,
 * because Row looks keys up with the Dictionary indexer and a missing key throws.
 */
using System.Collections.Generic;

public class EntityVO : BaseVO
{

	public string Name { get; set; }

	// PREFABS:
	public string Prefab { get; set; }
	/// <summary>
	/// Built by Row.GetStringList, which copies the str of each element of a JSON array column into
	/// a new list.
	/// </summary>
	public List<string> PrefabArray { get; set; }
	public List<string> HalfHealthPrefabArray { get; set; }

	public string SubType { get; set; }

	// TAGS:
	public List<string> Tags { get; set; }

	public string BehaviourTree { get; set; }

	// RESOURCES:
	public string ResourceType { get; set; }
	public int ResourceCapacity { get; set; }
	public bool IsResourceStorage { get; set; }
	public int ResourceStorageCapacity { get; set; }

	// COST:
	public string CostId { get; set; }

	// POPULATION
	public int PopulationSpace { get; set; }

	// HEALTH:
	public int Health { get; set; }

	// SPEED:
	public float Speed { get; set; }

	// TURN SPEED:
	public float TurnSpeed { get; set; }

	// WEAPON BEHAVIOUR:
	public string WeaponType { get; set; }
		
	// Attack
	public float Attack { get; set; }

	// Cooldown for attacking again
	public float WeaponCooldown { get; set; }

	// Weapon Range
	public float WeaponRange { get; set; }

	// Target vision range
	public float TargetVisionRange { get; set; }

	// Amount of population that this entity can hold in it
	public int PopulationCapacity { get; set; }

	public bool IsTargetable { get; set; }
	public bool IsSelectable { get; set; }
	public bool IsCapturable { get; set; }
	public bool IsHireable { get; set; }

	public string HireCostId { get; set; }

	public string Script { get; set; }

	public string SpawnSound { get; set; }

	public EntityVO ()
	{
	}

	/// <summary>
	/// Calls base.ParseRow first so Id is set before the entity fields; the int casts drop the
	/// fraction, so a Health cell of 12.9 becomes 12.
	/// </summary>
	public override void ParseRow(Row row)
	{
		base.ParseRow(row);

		Name = row.GetString("Name");
		Prefab = row.GetString("Prefab");
		PrefabArray = row.GetStringList("PrefabArray");
		HalfHealthPrefabArray = row.GetStringList("HalfHealthPrefabArray");
		SubType = row.GetString("SubType");
		Tags = row.GetStringList("Tags");
		BehaviourTree = row.GetString("BehaviourTree");
		// A null or empty value here falls back to "Nothing" through GetString's default argument.
		ResourceType = row.GetString("ResourceType", "Nothing");
		ResourceCapacity = (int) row.GetFloat("ResourceCapacity");
		IsResourceStorage = row.GetBool("IsResourceStorage");
		ResourceStorageCapacity = (int) row.GetFloat("ResourceStorageCapacity");
		// Stores only the id of a cost row, which BaseVO.GetVO<CostVO> can resolve.
		CostId = row.GetString("CostId");
		PopulationSpace = (int) row.GetFloat("PopulationSpace");
		Health = (int) row.GetFloat("Health");
		Speed = row.GetFloat("Speed");
		TurnSpeed = row.GetFloat("TurnSpeed");
		// A null or empty value falls back to "None".
		WeaponType = row.GetString("WeaponType", "None");
		Attack = row.GetFloat("Attack");
		WeaponCooldown = row.GetFloat("WeaponCooldown");
		WeaponRange = row.GetFloat("WeaponRange");
		TargetVisionRange = row.GetFloat("TargetVisionRange");
		PopulationCapacity = (int) row.GetFloat("PopulationCapacity");
		IsTargetable = row.GetBool("IsTargetable");
		IsSelectable = row.GetBool("IsSelectable");
		IsCapturable = row.GetBool("IsCapturable");
		IsHireable = row.GetBool("IsHireable");
		HireCostId = row.GetString("HireCostId");
		Script = row.GetString("Script");
		SpawnSound = row.GetString("SpawnSound");
	}
}
