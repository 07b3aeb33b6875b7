/*
 * Caches the device's internet reachability in a static flag, refreshed at most once per second by
 * a component that creates itself. IsConnected creates that component on first use and samples the
 * flag straight away.
 */
using UnityEngine;



public class PTInternet : MonoBehaviour
{
    private const float conTestPeriod = 1f;
    //internet connect.
    static bool isConnected_flag;
    /// <summary>
    /// Starts at the period, so the first Update with any positive frame time passes the test and
    /// samples immediately.
    /// </summary>
    private float timer = conTestPeriod;

    static PTInternet instance = null;
    public static bool IsConnected()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("PTInternet");
            instance = go.AddComponent<PTInternet>();
            instance.GetComponent<PTInternet>().Update();
        }
        return isConnected_flag;
    }
    public static bool IsConnected_()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
    public void Start()
    {
        instance = this;
    }
    public void Update()
    {
        timer += Time.deltaTime;

        if (timer > conTestPeriod)
        {
            timer = 0f;
            isConnected_flag = PTInternet.IsConnected_();
        }
    }
}
