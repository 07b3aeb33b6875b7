/*
 * Steps a flipbook through a grid of frames[0] by frames[1] UV cells over cycleTime seconds, and
 * sends the current cell offset and cell size to every shader through the global _UVData vector.
 */
using UnityEngine;
 
public class GunEffectController : MonoBehaviour {
 
	[SerializeField]
	private float cycleTime = 0.5f;
	[SerializeField]
	private int[] frames = new int[] { 2,2 };
	private float effectTimer;
	private float frameTime;
	private int totalFrames;
	
	private Vector2 uvOffset = new Vector2(0.0f, 0.0f);
	private Vector2 frameOffset = Vector2.zero;   
	
	// Use this for initialization
	void Start () 
	{
		effectTimer = 0.0f;
		totalFrames = frames[0] * frames[1];
		// For example, a cycleTime of 0.5 and a 2x2 grid give 4 frames of 0.125 s each.
		frameTime = cycleTime / totalFrames;
		frameOffset.x = 1.0f / frames[0];
		frameOffset.y = 1.0f / frames[1];
	}	  
	
	void Update () 
	{
		effectTimer += Time.deltaTime;
		if (effectTimer >= frameTime) 
		{
			float newX = uvOffset.x + frameOffset.x;
			float newY = uvOffset.y;
			if (newX >= 1.0f) 
			{
				newX = 0.0f;
				newY = uvOffset.y + frameOffset.y;
				if (newY >= 1.0f) 
				{
					newY = 0.0f;
				}				
			}
			uvOffset = new Vector2(newX,newY);
			
			Shader.SetGlobalVector("_UVData", new Vector4(newX, newY, frameOffset.x, frameOffset.y));
			
			// The timer is reset to zero rather than reduced by frameTime, so at most one cell
			// advances per Update and any leftover time is dropped.
			effectTimer = 0.0f;
		}
	}
}
