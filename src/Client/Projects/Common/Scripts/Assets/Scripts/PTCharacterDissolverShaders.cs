/*
 * Holds a table that pairs standard shaders with dissolve shaders, along with the dissolve texture
 * and glow colour, and maps a shader to its partner in either direction.
 */
using UnityEngine;

[System.Serializable]
public class PTShaderSwapDef
{
	public Shader StandardShader;
	public Shader DissolveShader;
}

public class PTCharacterDissolverShaders : ScriptableObject
{
	public PTShaderSwapDef[] SwapDefs;

	public Color DissolveCol;
	public Texture DissolveTex;

	/// <summary>
	/// Returns the counterpart from the first matching pair. A shader with no entry comes back
	/// unchanged, so that material keeps its shader.
	/// </summary>
	public Shader Swap(Shader strSrc, bool bDissolve)
	{
		Shader strDest = strSrc;

		if (bDissolve)
		{
			for (int i = 0; i < SwapDefs.Length; i++)
			{
				if (strSrc == SwapDefs[i].StandardShader)
				{
					strDest = SwapDefs[i].DissolveShader;
					return(strDest);
				}
			}
		}
		else
		{
			for (int i = 0; i < SwapDefs.Length; i++)
			{
				if (strSrc == SwapDefs[i].DissolveShader)
				{
					strDest = SwapDefs[i].StandardShader;
					return(strDest);
				}
			}
		}

		return(strDest);
	}
}
