/*
 * A version is held as four numbers (major.minor.bugfix.other) plus a dev flag, with parsing from
 * free-form strings and ordering operators. ConvertFromString lowercases the input and sets dev if
 * the text contains "dev". It then strips everything but digits and dots and fills the fields from
 * the dot-separated parts. The comparison operators work field by field from major down; equality
 * ignores dev, while GetHashCode includes it. Static helpers read the installed version string and
 * a saved first-played version, and classify the gap between two versions as a major or minor
 * update.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class PTVersionNumber
{
	public int major;
	public int minor;
	public int bugfix;
	public int other;
	/// <summary>
	/// Set by parsing and included in the hash, but not compared by ==, &lt; or &gt;.
	/// </summary>
	public bool dev;

        public PTVersionNumber()
        {
        }
        public PTVersionNumber(int major, int minor, int bugfix, int other, bool dev = false)
        {
		this.major = major;
		this.minor = minor;
		this.bugfix = bugfix;
		this.other = other;
		this.dev = dev;
	}
	
	public override string ToString()
	{
		// The dev flag is not written, so ConvertFromString(ToString()) always gives dev false.
		return major + "." + minor + "." + bugfix + "." + other;
	}

	public bool IsDevBuild()
	{
		return (dev);
	}

        public static PTVersionNumber ConvertFromString(string VersionString)
        {
            PTVersionNumber result = new PTVersionNumber();

            VersionString = VersionString.ToLower();

            if(VersionString.Contains("dev"))
            {
                result.dev = true;
            }

            // Example: "v1.2.3-dev" is lowercased, sets dev, and reduces to "1.2.3". The trims
            // then drop any leading or trailing dots.
            VersionString = Regex.Replace(VersionString, "[^.0-9]", string.Empty);
            VersionString = VersionString.Trim(new char[2] { ' ', '*' });
            VersionString = VersionString.Trim(new char[2] { '.', '*' });

            string[] versionArray = VersionString.Split(char.Parse("."));
            List<string> versionList = new List<string>(versionArray);

            if (versionList != null && versionList.Count > 0)
            {
                // Traced example: "0.1.2" loses its first part at i=0, and the check at i=1 ends
                // the removal. The list becomes [1,2], giving major 1 and minor 2.
                bool leadingZerosRemoved = false;
                for (int i = 0; i < versionList.Count; i++)
                {
                    if(!leadingZerosRemoved)
                    {
                        if (versionList[i] == "0")
                        {
                            versionList.RemoveAt(0);
                        }
                        else
                        {
                            leadingZerosRemoved = true;
                        }
                    }
                }

                // A single remaining part leaves every field at zero, because only two or more
                // parts are read.
                if (versionList.Count == 2)
                {
                    result.major = strToInt(versionList[0]);
                    result.minor = strToInt(versionList[1]);
                }

                if (versionList.Count >= 3)
                {
                    result.major = strToInt(versionList[0]);
                    result.minor = strToInt(versionList[1]);
                    result.bugfix = strToInt(versionList[2]);
                }

                // other comes from versionArray, the split made before zeros were removed, so it
                // is the fourth part of the cleaned string.
                if (versionArray.Length > 3)
                {
                    result.other = strToInt(versionArray[3]);
                }
            }

            return result;
        }

	private static int strToInt(string value)
	{
		int result = 0;		
		// TryParse leaves 0 on failure, for example for the empty part in "1..2".
		int.TryParse(value, out result);
		return result;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as PTVersionNumber);
	}

	public bool Equals(PTVersionNumber obj)
	{		
		// Delegates to operator ==, which compares the four numbers only.
		return !ReferenceEquals(obj, null) && !ReferenceEquals(this, null) && this == obj;
	}
	
	/// <summary>
	/// Three-way compare giving -1, 0 or 1.
	/// </summary>
	private static int CheckValue(int v1, int v2)
	{
		int result = 0;
		if(v1 == v2)
		{
			result = 0;
		}
		else if(v1 < v2)
		{
			result = -1;
		}
		else if(v1 > v2)
		{
			result = 1;
		}
		return result;
	}
	
	public override int GetHashCode()
	{
	    int hash = 17;
		hash = hash * 486187739 + major.GetHashCode();
		hash = hash * 486187739 + minor.GetHashCode();
		hash = hash * 486187739 + bugfix.GetHashCode();
		hash = hash * 486187739 + other.GetHashCode();
		hash = hash * 486187739 + dev.GetHashCode();
		return hash;
	}

	// version string of the installed app
	public static string GetCurrentVersionNumberStr()
	{
        string ver = "Not Found";

        // The "Not Found" start value is always overwritten by the version reported through
        // AndroidVersionClass.
        ver = AndroidVersionClass.AndroidAppVersion;
        return ver;
	}
	
	public static PTVersionNumber GetCurrentVersionNumber()
	{
		PTVersionNumber result = null;
		
		// parse the version string for a converted version info
		string verstr = PTVersionNumber.GetCurrentVersionNumberStr();
		result = PTVersionNumber.ConvertFromString(verstr);

		return result;
	}
	
	// returns the version label text
	private static string GetAppVersion()
	{
		return "Version No." ;
	}
	
	public bool NotSet()
	{
		bool notSet = false;
		
		// The dev flag is ignored here, so a string with no digits gives a not-set version even
		// when it contains "dev".
		if(major == 0 && minor == 0 && bugfix == 0 && other == 0)
		{
			notSet = true;
		}

		return notSet;
	}
	
	public static bool IsMajorUpdate(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		bool majorUpdate = false;
		
		// check vn1 is newer than vn2
		if(vn1 > vn2)
		{
			if(vn1.major > vn2.major || (vn1.major == vn2.major && vn1.minor > vn2.minor))
			{
				majorUpdate = true;
			}
		}
		
		return majorUpdate;
	}
	
	public static bool IsMinorUpdate(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		bool minorUpdate = false;
		
		// check vn1 is newer than vn2
		if(vn1 > vn2)
		{
			if(!IsMajorUpdate(vn1, vn2))
			{
				if(vn1.bugfix > vn2.bugfix || (vn1.bugfix == vn2.bugfix && vn1.other > vn2.other))
				{
					minorUpdate = true;
				}
			}
		}
		
		return minorUpdate;
	}
	
	public static PTVersionNumber GetVersionFirstPlayed()
	{
		string vstr = GameData.GetInstance().GetVersionFirstPlayed();
		PTVersionNumber v = GetCurrentVersionNumber();
		
		// if first played saved version exists then set it
		if(!string.IsNullOrEmpty(vstr))
		{
			// A saved first-played version takes precedence; without one, the installed version is
			// returned.
			v = ConvertFromString(vstr);
		}

        return v;
	}
	
    public static bool operator ==(PTVersionNumber vn1, PTVersionNumber vn2)
    {
		bool result = false;
		if(vn1.major == vn2.major && vn1.minor == vn2.minor && vn1.bugfix == vn2.bugfix && vn1.other == vn2.other)
		{
			result = true;
		}
        return result;
    }
	
	public static bool operator !=(PTVersionNumber vn1, PTVersionNumber vn2)
    {
		bool result = false;
		if(vn1.major != vn2.major || vn1.minor != vn2.minor || vn1.bugfix != vn2.bugfix || vn1.other != vn2.other)
		{
			result = true;
		}
        return result;
    }

    public static bool operator <(PTVersionNumber vn1, PTVersionNumber vn2)
    {
		// first number is more significant than subsequent numbers
		
		if(CheckValue(vn1.major, vn2.major) == -1)
		{
			return true;
		}
		else if(CheckValue(vn1.major, vn2.major) == 0)
		{
			if(CheckValue(vn1.minor, vn2.minor ) == -1)
			{
				return true;
			}
			else if(CheckValue(vn1.minor, vn2.minor) == 0)
			{
				if(CheckValue(vn1.bugfix, vn2.bugfix ) == -1)
				{
					return true;
				}
				else if(CheckValue(vn1.bugfix, vn2.bugfix) == 0)
				{
					if(CheckValue(vn1.other, vn2.other ) == -1)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
    }
	
	/// <summary>
	/// Mirror of &lt;, so for any two versions exactly one of &lt;, == and &gt; holds.
	/// </summary>
	public static bool operator >(PTVersionNumber vn1, PTVersionNumber vn2)
    {
		// first number is more significant than subsequent numbers
		if(CheckValue(vn1.major, vn2.major) == 1)
		{
			return true;
		}
		else if(CheckValue(vn1.major, vn2.major) == 0)
		{

			if(CheckValue(vn1.minor, vn2.minor ) == 1)
			{
				return true;
			}
			else if(CheckValue(vn1.minor, vn2.minor) == 0)
			{
				if(CheckValue(vn1.bugfix, vn2.bugfix ) == 1)
				{
					return true;
				}
				else if(CheckValue(vn1.bugfix, vn2.bugfix) == 0)
				{
					if(CheckValue(vn1.other, vn2.other ) == 1)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
    }
	
}
