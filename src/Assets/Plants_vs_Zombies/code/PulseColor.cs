using UnityEngine;

public class PulseColor : MonoBehaviour
{
    public Color Col1 = Color.black;
    public Color Col2 = Color.white;
    public float Rate = 4f;

    void Start()
    {
    }

    void Update()
    {
        //Interpolate the material colour between the two colours over time
        float fv = Time.timeSinceLevelLoad * Rate * Mathf.PI;
        // Sin ranges from −1 to 1, so t spans −0.5 to 1.5 and Lerp clamps it, holding each colour
        // for part of the cycle. At Rate 4 it completes two cycles per second.
        float t = Mathf.Sin(fv) + 0.5f;
        Color alpha = Color.Lerp(Col1, Col2, t);
        renderer.material.color = alpha;
    }
}
