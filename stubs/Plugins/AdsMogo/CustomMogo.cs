// Stand-in for the AdsMogo ad SDK's CustomMogo bridge (replacement for running the game outside Unity): no ad is ever ready or shown.
using UnityEngine;

public class CustomMogo
{
    public static void showAds()
    {
        Debug.Log("AdsMogo: showAds requested; no ad ready, nothing shown");
    }
}
