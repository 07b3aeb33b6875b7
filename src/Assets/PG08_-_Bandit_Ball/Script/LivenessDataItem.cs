/// <summary>
/// One activity-meter prize: its index, item ID, sprite name and count.
/// </summary>
public class LivenessDataItem
{
    public int index;
    public string ID;
    public string SpriteName;
    public int Count;
}
