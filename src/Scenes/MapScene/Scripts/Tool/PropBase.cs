/*
 * Maps reward item IDs to a display name and a sprite name. IDs containing "Tier" resolve through
 * the store's weapon data; all others use the fixed table.
 */
using System.Collections.Generic;

public class PropBase
{
    private static List<PropItem> PropItems = new List<PropItem>()
    {
        #region 道具名称、id、对应图片编辑    
        new PropItem("Coin", "银币", "Luck_Coins"),
        new PropItem("Mod", "扳手", "modpoint"),
        new PropItem("Gold", "金条", "gold"),
        new PropItem("EnergyDrinks", "疯牛饮料", "Perk_Icon_EnergyDrink"),
        new PropItem("Grenades", "手雷", "Perk_Icon_Grenade"),
        new PropItem("HeadPop", "爆头弹药", "Perk_Icon_HeadPopper"),
        new PropItem("DoubleDamage", "双倍伤害", "Perk_Icon_DoubleDamage"),
        new PropItem("CoinMagnet", "钱币磁铁", "Perk_Icon_Magnet"),
        new PropItem("Shield", "护盾", "Perk_Icon_Shield")        
    #endregion
    };

    public static void GetPropItem(string ID, out string name, out string spriteName)
    {
        if (ID.Contains("Tier"))
        {
            spriteName = ID;
            name = GameData.GetInstance().GetStoreData().GetWeapon(ID).GetName();
            return;
        }

        name = string.Empty;
        spriteName = string.Empty;
        // The scan does not stop at a match, so a repeated GameID yields its last entry, and an
        // unknown ID leaves both outputs empty. Example: "Gold" gives sprite "gold".
        foreach (PropItem item in PropItems)
        {
            if (item.GameID == ID)
            {
                name = item.Name;
                spriteName = item.SpriteName;
            }
        }
    }    
}
