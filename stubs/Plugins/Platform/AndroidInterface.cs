// Stand-in for the Android Java bridge AndroidInterface (replacement for running the game outside Unity): billing answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidInterface : MonoBehaviour
{
    public static bool TestPurchasesSucceed = false;

    public static event Action<string, bool> PurchaseFinished;

    static AndroidInterface s_instance;

    readonly Queue<string> m_pending = new Queue<string>();

    public static AndroidInterface Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("AndroidInterface");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<AndroidInterface>();
            }
            return s_instance;
        }
    }

    public void AndroiaStartPurchase(string gameID)
    {
        Debug.Log("AndroidInterface: purchase requested: " + gameID);
        m_pending.Enqueue(gameID);
    }

    public int isMusicOn()
    {
        return -1;
    }

    void Update()
    {
        while (m_pending.Count > 0)
        {
            string gameID = m_pending.Dequeue();
            bool succeeded = TestPurchasesSucceed;
            Debug.Log("AndroidInterface: purchase " + gameID + (succeeded ? " succeeded (test)" : " failed: not paid"));
            Action<string, bool> handler = PurchaseFinished;
            if (handler != null)
            {
                handler(gameID, succeeded);
            }
        }
    }
}
