/*
 * Pulses the shader value "_FlashAmount" on this object's materials and on those of its direct
 * children, but not on deeper descendants.
 */
using UnityEngine;

public class Flash : MonoBehaviour
{	
	public float			m_Rate = 2f;
	
	private float			m_fTimer = 0;
	
	void Start ()
	{	
		m_fTimer = 0;
	}
	
	void Update ()
	{
		m_fTimer += Time.deltaTime;
		// Shifts the sine from the range -1 to 1 into 0 to 1. With m_Rate at 2, one full pulse
		// takes about 3.14 seconds (2π / 2).
		float flashlevel = Mathf.Sin(m_fTimer * m_Rate) * 0.5f + 0.5f;
		for( int i=0; i<renderer.materials.Length; i++ )
			renderer.materials[i].SetFloat( "_FlashAmount", flashlevel );

		for(int i=0; i < transform.childCount;i++)
		{
			Renderer child_renderer = transform.GetChild(i).GetComponent<Renderer>();
            if (child_renderer != null)
            {
                for (int ii = 0; ii < child_renderer.materials.Length; ii++)
                    child_renderer.materials[ii].SetFloat("_FlashAmount", flashlevel );
            }
		}
	}
}
