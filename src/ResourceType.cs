/// <summary>
/// Three resources (counters and events take indexes below 3); only Gold is collected.
/// </summary>
public enum ResourceType
{
	Gold,
	Wood,
	Stone
}
