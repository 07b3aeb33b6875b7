/*
 * Runs a weapon pickup animation with an optional gun mesh. StartAnim shows the mesh and restarts
 * every animation state from the beginning at full speed and full weight. IsFinished reports
 * completion once no state is enabled and hides the mesh at that point.
 */
using UnityEngine;

public class WeaponPickup : MonoBehaviour
{
    public GameObject GunMesh;

    public void StartAnim()
    {
        if( GunMesh != null )
            GunMesh.SetActive( true );

        foreach( AnimationState animState in animation)
        {
            animState.speed = 1f;
            animState.weight = 1f;
            animState.normalizedTime = 0;
            animState.enabled = true;
        }
    }

    public bool IsFinished()
    {
        bool bPlaying = false;
        foreach( AnimationState animState in animation)
        {
            // Any single enabled state counts as still playing, and the loop checks every state.
            if( animState.enabled )
                bPlaying = true;
        }
        if( !bPlaying && GunMesh != null )
            GunMesh.SetActive( false );

        return !bPlaying;
    }    
}
