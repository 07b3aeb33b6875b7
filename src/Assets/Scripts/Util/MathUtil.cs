using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
///  Common maths helpers and the animation curves used by the UI and camera
/// </summary>
public class MathUtil
{
	public static int Min(int a, int b)
	{
		return (a < b) ? a : b;
	}

	public static float Min(float a, float b)
	{
		return (a < b) ? a : b;
	}

	public static int Max(int a, int b)
	{
		return (a > b) ? a : b;
	}

	public static float Max(float a, float b)
	{
		return (a > b) ? a : b;
	}

	public static float Clamp(float fValue, float fMin, float fMax)
	{
		if (fValue < fMin)
		{
			return fMin;
		}
		if (fValue > fMax)
		{
			return fMax;
		}
		return fValue;
	}

	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	// Smooth ramp from 0 to 1, flat at both ends
	public static float SmoothStep(float t)
	{
		t = Clamp(t, 0.0f, 1.0f);
		return t * t * (3.0f - 2.0f * t);
	}

	// Fast start that slows into 1, e.g. 0.5 becomes ~0.7
	public static float EaseIn(float t)
	{
		t = Clamp(t, 0.0f, 1.0f);
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}

	// Rises from 0, overshoots 1 by about 10% and settles back to 1
	public static float BounceIn(float t)
	{
		return Overshoot(t, 1.70158f);
	}

	// As BounceIn, with an overshoot of about 4%
	public static float BounceInSmall(float t)
	{
		return Overshoot(t, 1.0f);
	}

	private static float Overshoot(float t, float fAmount)
	{
		t = Clamp(t, 0.0f, 1.0f) - 1.0f;
		return 1.0f + t * t * ((fAmount + 1.0f) * t + fAmount);
	}

	// Horizontal field of view (degrees) seen by a camera with the given vertical field of view (degrees) and aspect
	public static float HorizFOVfromVertFOV(float fVertFOV, float fAspect)
	{
		float fHalfVert = fVertFOV * 0.5f * Mathf.Deg2Rad;
		return 2.0f * Mathf.Atan(Mathf.Tan(fHalfVert) * fAspect) * Mathf.Rad2Deg;
	}

	// Lower case hex MD5 of the string's UTF-8 bytes
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(strToEncrypt);

		byte[] hashBytes;
		using (MD5 md5 = MD5.Create())
		{
			hashBytes = md5.ComputeHash(bytes);
		}

		StringBuilder hashString = new StringBuilder(hashBytes.Length * 2);
		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString.Append(hashBytes[i].ToString("x2"));
		}

		return hashString.ToString();
	}
}
