/*
 * Holds the reward popup's icon sprite and count label, which UIScreen_Liveness fills.
 */
using UnityEngine;

public class LuckMessBox : MonoBehaviour
{
    public UISprite obj;
    public UILabel num;
}
