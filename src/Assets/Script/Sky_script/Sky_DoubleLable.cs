using System;
using UnityEngine;

public class Sky_DoubleLable : MonoBehaviour
{

    public UISprite m_DoubleSprite;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // "Plus" only when both flags equal 1; any other value, including the default 2, shows
        // "Double".
        if (Sky_setting.buy_coin_double == 1 && Sky_setting.buy_gold_double == 1)
        {
            m_DoubleSprite.spriteName = "Plus";
        }
        else
        {
            m_DoubleSprite.spriteName = "Double";
        }

    }
}
