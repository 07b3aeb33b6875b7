/*
 * Declares an interface that looks up blend data by control parameter name, and the plain struct
 * of weight, time and index it returns.
 */
using UnityEngine;

public interface AnimationInfo {
    BlendInfo GetBlendInfo(string control_param);
}

public struct BlendInfo {
    public int weight;
    public float time;
    public int index;

};
