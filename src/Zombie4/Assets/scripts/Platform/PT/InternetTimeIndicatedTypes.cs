using System;

/// <summary>
/// Using the InternetTimeDLL is kind of a pain, as it returns SNTPDateTime when can't be implicitly casted to a normal
/// DateTime. In addition to that some of the types have enums which are not the same between the two classes, even
/// though they are the same conceptually. So these classes allow us to interface into the types without having to
/// worry about the issues above. 
/// </summary>
namespace InternetTime
{
	/// <summary>Mode of the NTP provider interface.</summary>
	public enum _Mode
	{
		/// <summary>
		/// Values are implicit from zero, so they don't equal NTP's own mode numbers.
		/// </summary>
		SymmetricActive, 
		SymmetricPassive, 
		Client, 
		Server, 
		Broadcast, 
		Unknown,
	}

	/// <summary>Stratum of the NTP provider's server.</summary>
	public enum _Stratum
	{
		Unspecified, 
		PrimaryReference, 
		SecondaryReference,
		Reserved,
	}

	/// <summary>Leap indicator of the NTP provider's time source.</summary>
	public enum _LeapIndicator
	{
		/// <summary>
		/// Explicit 0 to 3, the full range of NTP's two-bit leap indicator.
		/// </summary>
		NoWarning = 0, 
		LastMinute61 = 1, 
		LastMinute59 = 2, 
		Alarm = 3,
	}
}
