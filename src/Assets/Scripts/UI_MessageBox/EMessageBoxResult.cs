using UnityEngine;

/// <summary>
/// Defines the indices of the buttons on the MessageBox
/// </summary>
public enum EMessageBoxResult
{
	Yes     = 0,    ///< the Yes button results in this value
	No      = 1,    ///< the No button results in this value
	OK      = 2,    ///< the Ok button results in this value
	Cancel  = 3,    ///< the Cancel button results in this value
	
	// These are some special states which the MessageBox can be in. None of these values should be returned to the 
	// delegate function that's registered with the MessageBox
	Waiting = 4,    // Don't bother even comparing the result to these values
	None    = 5     // If None is returned from Show(), it's because the MessageBoxResult callback is
	//   registered and will be called when we know the answer.
}
