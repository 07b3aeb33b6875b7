using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>Which direction an animation is supposed to move.</summary>
	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are -1 and +1, the sign of travel; Toggle is zero.
		/// </summary>
		Reverse	= -1,	///< direction is towards the beginning
		Toggle	= 0,	///< animation will move forward if it was moving backward, and vice versa
		Forward	= 1		///< direction is towards the end
	}

	/// <summary>Direction an animation is expected to end with.</summary>
	public enum DisableCondition
	{
		/// <summary>
		/// These mirror Direction's signs: -1 disables at the start, +1 at the end.
		/// </summary>
		DisableAfterReverse	= -1,	///< disable the animation gameobject when it's animation reached the start
		DoNotDisable		= 0,	///< do not disable the game object when the animation is done
		DisableAfterForward	= 1		///< disable the game object when the animation has finished playing
	}

	/// <summary>What to do with the game object when the tween is enabled.</summary>
	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is zero, the default.
		/// </summary>
		DoNothing		= 0,	///< Enabling the tween won't change the state of the game object
		EnableThenPlay	= 1,	///< Enable the game object before beginning playback
	}
}
