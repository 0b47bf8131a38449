/// <summary>
/// Manager whose lifecycle, event and update overrides all have empty bodies, so it does nothing
/// when run.
/// </summary>
public class ManagerTemplate : ManagerBase
{
	public override void Initialize()
	{
	}

	public override void RegisterEvents()
	{
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
	}

	public override void DoUpdate(float dt)
	{
	}

	public override void DoLateUpdate(float dt)
	{
	}

	public override void Destroy()
	{
	}
}
