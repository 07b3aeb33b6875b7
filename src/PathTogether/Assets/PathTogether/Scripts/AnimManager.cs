/*
 * Serves player animation clips, assigned in the inspector, by enum value through a static
 * accessor. Awake records the instance and wraps the clips in an array indexed by the enum, so Get
 * returns null until an instance has woken.
 */
using UnityEngine;



//**********************************************************************

class AnimManagerAnim
{
	public AnimationClip m_Anim;
	
	public AnimManagerAnim(AnimationClip ac)
	{
		m_Anim = ac;
	}
};

//**********************************************************************

public class AnimManager : MonoBehaviour 
{
	/// <summary>
	/// Member order must match the array built in Awake: Player_Hit is index 0 and Player_Dead is
	/// index 1.
	/// </summary>
	public enum EAnim { Player_Hit, Player_Dead, NUM_ANIMS };
	
	private AnimManagerAnim[] m_aAnims;
	
	public AnimationClip m_PlayerHit;
	public AnimationClip m_PlayerDead;

	//------------------------------------------------------------------------------------------
	// static
	private static AnimManager s_Instance = null;

	//------------------------------------------------------------------------------------------
	public void 	Awake()
	{
		// Each later Awake replaces the static instance.
		s_Instance = this;
		
		m_aAnims = new AnimManagerAnim[] 
		{
			new AnimManagerAnim( m_PlayerHit ),
			new AnimManagerAnim( m_PlayerDead )
		};
	}
	
	//------------------------------------------------------------------------------------------
	static public AnimationClip Get(EAnim eAnim)
	{
		if (s_Instance)
			return s_Instance.GetAnim(eAnim);
		
		return null;
	}
	
	//------------------------------------------------------------------------------------------
	public AnimationClip GetAnim(EAnim eAnim)
	{
		AnimManagerAnim anim = m_aAnims[ (int)eAnim ];
		if(anim.m_Anim != null)
			return anim.m_Anim;
		
		return null;
	}
};
