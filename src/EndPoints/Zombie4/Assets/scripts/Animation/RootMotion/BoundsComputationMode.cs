using UnityEngine;

/// <summary>Programmer Naming of bounds computation modes..</summary>
public enum RootMotionComputationMode
{
	/// <summary>
	/// Explicit values keep serialized modes stable if entries are reordered.
	/// </summary>
	ZTranslation = 0,
	XZTranslation = 1,
	TranslationAndRotation = 2
}
