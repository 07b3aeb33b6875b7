/*
 * Sizes an underline sprite to fit a label's text once, at start. Both are found by a fixed scene
 * path built from this object's name.
 */
using UnityEngine;

public class UnderlineAdjust : MonoBehaviour
{
    private UILabel label;
    private UISprite horizBar;

    private void Start()
    {
        // If either lookup fails, Start returns and the bar keeps its width.
        if (label == null)
        {
            GameObject labelObj = GameObject.Find("[MapScene]/ChallengeMap/Origin/" + gameObject.name + "/Root/Label");
            if (labelObj == null)
            {
                return;
            }
            else
            {
                label = labelObj.GetComponent<UILabel>();
            }
        }

        if (horizBar == null)
        {
            GameObject horizBarObj = GameObject.Find("[MapScene]/ChallengeMap/Origin/" + gameObject.name + "/Root/HorizBar");
            if (horizBarObj == null)
            {
                return;
            }
            else
            {
                horizBar = horizBarObj.GetComponent<UISprite>();
            }
        }

        if (label == null || horizBar == null)
        {
            return;
        }

        // Width is estimated from character counts, with each char above 127 counting double.
        // Example: "ab" plus one such char gives (1*2 + 2) * 10.6 = 42.4, truncated to 42, plus 10
        // = 52.
        string text = label.text;
        int ascCount = 0;
        int bscCount = 0;
        char[] cs = text.ToCharArray();
        if (cs == null)
        {
            return;
        }
        for (int i = 0; i < cs.Length; i++)
        {
            if (cs[i] > 127)
            {
                bscCount++;
            }
            else
            {
                ascCount++;
            }
        }

        horizBar.width = (int)((bscCount * 2 + ascCount) * 10.6F);
        horizBar.width += 10;
        if (text.Contains("！"))
        {
            horizBar.width -= 10;
        }
        horizBar.width -= (text.Length - text.Replace("I", string.Empty).Length) * 3;
    }

    private void Update()
    {
    }
}
