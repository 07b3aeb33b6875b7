/*
 * Declares a callback that receives notification info as a non-generic IDictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void NotificationCallback(IDictionary infoDict);
