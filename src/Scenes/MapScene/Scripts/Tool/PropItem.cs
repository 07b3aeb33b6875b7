/// <summary>
/// One reward entry: game ID, display name and sprite name. The parameterless constructor sets all
/// three to empty strings.
/// </summary>
public class PropItem
{
    public string GameID;
    public string Name;
    public string SpriteName;

    public PropItem()
    {
        GameID = string.Empty;
        Name = string.Empty;
        SpriteName = string.Empty;
    }

    public PropItem(string gameID, string name, string spriteName)
    {
        this.GameID = gameID;
        this.Name = name;
        this.SpriteName = spriteName;
    }
}
