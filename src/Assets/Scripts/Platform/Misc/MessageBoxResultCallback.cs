using UnityEngine;

/// <summary>
/// Called with the result chosen on a message box.
/// </summary>
public delegate void MessageBoxResultCallback(EMessageBoxResult eResult);
