/*
 * Drives one day cell of the daily sign-in grid: reward sprite, count, day label, and a look
 * chosen from SignEverydayState.
 */
using UnityEngine;

public class SpriteDayCtrl : MonoBehaviour {
    public UISprite Sprite_Reward;
    public UIAtlas UIAtlas_Weapons;
    public UILabel UILabel_Count;
    public GameObject obj;
    public UILabel UILabel_DayIndex;
    public UISprite Sprite_YiLingQu;
    public UISprite Sprite_Frame;
    public UISprite Sprite_bg;
    public UISprite Sprite_DayIndexBg;
    public Color NormalLabelBg;
    public Color HighlightLabelBg;
    public Color NormalFrame;
    public Color HighlightFrame;
    public string NormalBgSpriteName;
    public string HighlightBgSpriteName;

    public void setSpriteReward(string name)
    {
        if (Sprite_Reward == null || name==null)
        {
            return;
        }
        // Other names keep the current atlas. A sprite wider than 100 gets a fixed width of 160;
        // otherwise the width is unchanged.
        if (name.Contains("Tier"))
		{
			Sprite_Reward.atlas = UIAtlas_Weapons;
		}
        Sprite_Reward.spriteName = name;
        UISpriteData data = Sprite_Reward.atlas.GetSprite(name);
        if (data == null)
        {
            return;
        }
        Sprite_Reward.width = data.width > 100 ? 160 : Sprite_Reward.width;
    }

    public void setCount(int count)
    {
        if (UILabel_Count != null)
        {
            // A count of zero or below clears the label.
            UILabel_Count.text = count>0 ? "X" + count : string.Empty;
        }
    }

    public void setDayIndex(int index)
    {
        if (UILabel_DayIndex != null)
        {
            UILabel_DayIndex.text = "第" + index + "天";
        }
    }

    /// <summary>
    /// Normal and CurrentDay each set the marker alpha, label background, frame color and
    /// background sprite; any other value changes nothing.
    /// </summary>
    public void setState(SignEverydayState state)
    {
        switch(state)
        {
            case SignEverydayState.Normal:
                Sprite_YiLingQu.alpha = 0;
                Sprite_DayIndexBg.color = NormalLabelBg;
                Sprite_Frame.color = NormalFrame;
                Sprite_bg.spriteName = NormalBgSpriteName;
                break;
            case SignEverydayState.Signed:
                // Signed reuses the Normal look and then shows Sprite_YiLingQu, so the alpha must
                // be set after the recursive call.
                setState(SignEverydayState.Normal);
                Sprite_YiLingQu.alpha = 1;
                break;
            case SignEverydayState.CurrentDay:
                Sprite_YiLingQu.alpha = 0;
                Sprite_DayIndexBg.color = HighlightLabelBg;
                Sprite_Frame.color = HighlightFrame;
                Sprite_bg.spriteName = HighlightBgSpriteName;
                break;
        }
    }
}
