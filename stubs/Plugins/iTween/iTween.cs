// Stand-in for the iTween tweening library (replacement for running the game outside Unity): scales the target over time.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public string type;
    public float time;
    public Vector3 from;
    public Vector3 to;

    float m_elapsed;
    bool m_started;
    bool m_stopped;

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        if (target == null)
        {
            return;
        }
        StopByType(target, "scale");
        iTween tween = target.AddComponent<iTween>();
        tween.type = "scale";
        tween.time = time;
        tween.to = scale;
    }

    static void StopByType(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween != null && tween.type == type)
            {
                tween.m_stopped = true;
                tween.m_started = false;
                Destroy(tween);
            }
        }
    }

    void Start()
    {
        if (m_stopped)
        {
            return;
        }
        from = transform.localScale;
        m_elapsed = 0.0f;
        m_started = true;
        if (time <= 0.0f)
        {
            Finish();
        }
    }

    void Update()
    {
        if (!m_started)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= time)
        {
            Finish();
            return;
        }
        // Scales linearly with elapsed time, whereas iTween's ScaleTo eases with its default
        // easeOutExpo curve.
        transform.localScale = Vector3.Lerp(from, to, m_elapsed / time);
    }

    void Finish()
    {
        m_started = false;
        transform.localScale = to;
        Destroy(this);
    }
}
