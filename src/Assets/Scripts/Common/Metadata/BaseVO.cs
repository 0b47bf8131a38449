/// <summary>
/// Base for metadata records: ParseRow fills Id from the METADATA_UID column, and static helpers
/// look records up through MetadataManager.Instance.
/// </summary>
public class BaseVO 
{

	public BaseVO ()
	{
	}

	public string Id { get; set; }

	public virtual void ParseRow(Row row)
	{
		Id = row.GetString(Constants.METADATA_UID);
	}

	public static bool HasVO<T>(string voId) where T: BaseVO, new() {

		return MetadataManager.Instance.HasVO<T>(voId);
	}

	public static T GetVO<T>(string voId) where T: BaseVO, new() {

		return MetadataManager.Instance.GetVO<T>(voId);
	}
}
