public enum DealType
{
	Normal,
	Upgrade
}
