/// <summary>
/// Phone platforms; qihu is zero, so an unset value defaults to it.
/// </summary>
public enum PhonePlatform
{
	qihu,
	mi,
	telecom,
	other,
	GooglePlay
}
