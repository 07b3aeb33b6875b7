/*
 * Fills a reward message box with a reward sprite and a count label.
 */
using UnityEngine;

public class SignRewardMsgBoxCtrl : MonoBehaviour {
    public UISprite Sprite_Reward;
    public UILabel UILabel_Count;
    public UIAtlas weaponAtlas;

    public void setSpriteReward(string name)
    {
        if (Sprite_Reward == null || name == null)
        {
            return;
        }

        // "Tier" names switch to the weapon atlas, and others use the sprite's current atlas. The
        // width follows the atlas sprite only when that sprite is wider than 100.
        if (name.Contains("Tier"))
        {
            Sprite_Reward.atlas = weaponAtlas;
            Sprite_Reward.spriteName = name;
        }
        else 
        {
            Sprite_Reward.spriteName = name;
        }

        UISpriteData data = Sprite_Reward.atlas.GetSprite(name);

        if (data == null)
        {
            return;
        }
        Sprite_Reward.width = data.width > 100 ? data.width : Sprite_Reward.width;
    }

    public void setCount(int count)
    {
        if (UILabel_Count != null)
        {
            // A count of zero or below shows no text; 3 shows "X3".
            UILabel_Count.text = count>0? "X" + count:string.Empty;
        }
    }
}
