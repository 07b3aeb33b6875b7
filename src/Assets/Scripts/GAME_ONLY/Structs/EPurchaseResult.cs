/// <summary>
/// Purchase outcomes; a default-initialized value reads as Succeeded, since Succeeded is zero.
/// </summary>
public enum EPurchaseResult
{
	Succeeded,
	Failed,
	Cancelled	
}
