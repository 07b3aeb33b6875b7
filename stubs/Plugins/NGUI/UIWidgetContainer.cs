// Stand-in for NGUI's UIWidgetContainer, the base of NGUI's interaction scripts (NGUI replacement for running the game outside Unity).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
