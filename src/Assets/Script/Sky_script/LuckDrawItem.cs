using UnityEngine;

/// <summary>
/// Holds one draw slot's icon, name and count widgets.
/// </summary>
public class LuckDrawItem : MonoBehaviour
{
    public UISprite target;
    public int num = 0;
    public string ID;
    public UISprite sprite;
    public UILabel NameLable;
    public UILabel NumLable;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

}
