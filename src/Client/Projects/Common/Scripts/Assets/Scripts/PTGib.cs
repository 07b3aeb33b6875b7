/*
 * Runs a pooled severed body part's lifetime. It lives three to five seconds, then either
 * dissolves, if it has a dissolver, or goes straight back to the pool. A dissolving part returns
 * to the pool once the dissolve finishes.
 */
using UnityEngine;

public class PTGib : PTPoolable
{
    #region public fields
    public string AttachBoneRight = string.Empty;
    public string AttachBoneLeft = string.Empty;
    public EGibFlip FlipAxis;
#endregion

#region private members
    private PTCharacterDissolver m_Dissolver;
	private bool m_bDissolving;
	private float m_fLifeTime;
#endregion

    public override void OnAllocFromPool()
	{
		m_Dissolver = GetComponent<PTCharacterDissolver>();
		m_bDissolving = false;

		m_fLifeTime = UnityEngine.Random.Range(3.0f, 5.0f);

		// Velocity is cleared only when physics drives the body, so a reused gib does not keep the
		// motion from its last use.
		if (!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}

	}

	void Update()
	{
        if(!m_bDissolving)
		{
			m_fLifeTime -= Time.deltaTime;
			if (m_fLifeTime < 0.0f)
			{	
				if (m_Dissolver != null)
				{
					m_bDissolving = true;
					m_Dissolver.Begin();
				}
				else
				{
					PTPoolManager.ReturnToPool(gameObject);
				}
			}
        }
		else
		{
			if (m_Dissolver.IsFinished())
			{
				PTPoolManager.ReturnToPool(gameObject);
			}
		}
	}
}
