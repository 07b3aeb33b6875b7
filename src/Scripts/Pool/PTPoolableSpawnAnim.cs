using UnityEngine;

/// <summary>
///  Replays animation from start when allocated from pool. Auto-returns to pool when done
/// </summary>
public class PTPoolableSpawnAnim : PTPoolable
{
	/// <summary>
	/// Only direct children are restarted; deeper descendants keep whatever state they had when
	/// returned.
	/// </summary>
	public override void OnAllocFromPool()
	{
		// Loop through children and restart animations from beginning
		for ( int i = 0; i < transform.childCount; ++i )
		{
			GameObject child = transform.GetChild(i).gameObject;

			if ( child.particleSystem != null )
			{
				// Clear first so particles left over from the previous use don't show when
				// playback restarts.
				child.particleSystem.Clear();
				child.particleSystem.Play();
			}

			if ( child.animation != null )
			{
				foreach ( AnimationState state in child.animation )
				{
					state.normalizedTime = 0;
					state.weight = 1;
					state.enabled = true;
				}
			}

			if ( child.audio != null )
			{
				child.audio.Play();
			}
		}
	}

    void Update()
    {
		// Loop through children; once none of them is still playing, return to pool
		bool bDead = false;
		// The flag ends up true if any child is still busy. A spawn with no particle, animation or
		// audio children returns on its first Update.
		for ( int i = 0; i < transform.childCount; ++i )
		{
			GameObject child = transform.GetChild(i).gameObject;

			if ( child.particleSystem != null )
			{
				bDead |= child.particleSystem.isPlaying;
			}

			if ( child.animation != null )
			{
				foreach ( AnimationState state in child.animation )
				{
					bDead |= state.enabled;
				}
			}

			if ( child.audio != null )
			{
				bDead |= child.audio.isPlaying;
			}
		}

		if ( bDead == false )
		{
			PTPoolManager.ReturnToPool( gameObject );
		}
    }
}
