/*
 * Each frame, shows or hides a notice mark by changing sprite alpha according to the GameObject's
 * name. "Luck" stays visible until the first-draw flag stops being "true". "Liveness" is visible
 * when today's prize is unclaimed and the stored meter is exactly 100.
 */
using UnityEngine;

public class Tanhao : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (name == "Luck")
        {
            if (PlayerPrefs.GetString("UIScreen_LuckDraw.firstDraw", "true") == "true")
            {
                gameObject.GetComponent<UISprite>().color = new Color32(255,255,255,255);
            }
            else
            {
                gameObject.GetComponent<UISprite>().color = new Color32(255,255,255,0);
            }
        }
        else if (name == "Liveness")
        {
            // This matches the Liveness screen's claim condition only while its m_LevelMax is 100.
            if(PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness",0)==0&&PlayerPrefs.GetFloat("UIScreen_Liveness.LevelValue",0)==100)
            {
                gameObject.GetComponent<UISprite>().color = new Color32(255,255,255,255);
            }
            else
            {
                gameObject.GetComponent<UISprite>().color = new Color32(255,255,255,0);
            }
        }
    }
}
