/*
 * Declares two plain structs: a vertex with position, UV and color, and a min-max rectangle with a
 * color.
 */
using UnityEngine;

public struct BasicVtx {
    
    public Vector2 vPos;
    public Vector2 vUV;
    public Color col;
};

public struct DebugRect2D {
    public Vector2 vMin, vMax;
    public Color col;
};
