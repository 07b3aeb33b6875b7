/*
 * Runs a coin that drops into the world. The static FindCoinLandingPos picks a visible, unoccluded
 * ground spot near the spawn point. Each pooled coin is then tossed in an arc to that spot, waits
 * about four seconds (blinking near the end), and then either times out or is collected. Init must
 * follow allocation, because it sets the landing target and increments the entity manager's
 * active-coin count. Collection by touch or by the coin-magnet perk disables the collider, awards
 * cash, combo and challenge credit, and flies the coin toward the camera before it returns to the
 * pool.
 */
using System;
using System.Linq;
using UnityEngine;

public class PTCoinPickUp : PTPickUp
{
    public int CurrencyValue;
    public AudioClip DropSound;
    public AudioClip CollectSound;

    public GameObject m_CoinMesh;
    public GameObject m_GlowMesh;    

    private AudioSource m_AudioSource;
    private SphereCollider m_Collider;

    private float m_fTossTimer = 0.0f;
    private float m_fWaitTimer = 0.0f;
    private float m_fGrabTimer = 0.0f;
    /// <summary>
    /// Random factor from 0.75 to 1.25, set on each allocation; it scales both the toss arc height
    /// and the toss duration.
    /// </summary>
    private float m_fHeightScale = 0.0f;    
    private float m_fArcHeight = 0.0f;
    private float m_fGrabArcHeight = 0.0f;
    private float m_fColliderRadius = -1.0f;
    /// <summary>
    /// Set by AwardCoin, which has already decremented the active-coin count; the timeout path
    /// checks it so it does not decrement a second time.
    /// </summary>
    private bool m_bAwarded = false;
    private Vector3 m_vSpawnPos;
    private Vector3 m_vTargetPos;
    private Vector3 m_vOrigMeshScale;
    private Vector3 m_vOrigGlowScale;

    public override void Awake()
    {
        base.Awake();

        m_AudioSource = GetComponent<AudioSource>();
        m_Collider = GetComponent<SphereCollider>();
        m_Collider.enabled = true;

        m_vOrigMeshScale = m_CoinMesh.transform.localScale;
        m_vOrigGlowScale = m_GlowMesh.transform.localScale;
    }

    // PTPoolable
    public override void OnAllocFromPool()
    {
        // The toss timer drops at 1.2 / m_fHeightScale per second, so a scale of 1.25 gives a toss
        // of about 1.04 s and a scale of 0.75 gives 0.625 s.
        m_fHeightScale = UnityEngine.Random.Range(0.75f, 1.25f);
        m_fTossTimer = 1.0f;
        m_fWaitTimer = 1.0f;
        m_fGrabTimer = 1.0f;
        m_fArcHeight = 1.0f * m_fHeightScale;
        m_fGrabArcHeight = 0.5f;
        m_bAwarded = false;
        m_bPickedUp = false;
        // When allocated through the position overload of AllocFromPool, the transform is already
        // placed before this runs, so this is the true spawn point.
        m_vSpawnPos = transform.position;        

        UpdateColliderSize();
        // At 1.0 the blink sine is zero, so the coin and glow go back to full size if this
        // instance last ended while shrinking.
        UpdateTimeoutAnim(1.0f);

        collider.enabled = true;
    }
    
    // PTCoinPickUp
    public void Init(Vector3 vLandingPos, int iCoinIdx, int iTotal)
    {     
        m_vTargetPos = vLandingPos;

        // For several coins, each is moved around a circle by its index. For example, index 1 of 4
        // gives an angle of pi/2, so x grows by a radius of 0.5 to 1 and z stays put.
        if(iTotal > 1)
        {
            // Randomize xz Position
            float fAngle = (float)iCoinIdx / (float)iTotal * 2.0f * Mathf.PI;
            float fRadius = UnityEngine.Random.Range(0.5f, 1.0f);
            m_vTargetPos.x += Mathf.Sin(fAngle) * fRadius;
            m_vTargetPos.z += Mathf.Cos(fAngle) * fRadius;

            // If the spread spot has no ground, is off-screen or is blocked, the coin goes back to
            // the pool before IncActiveCoins, so the count stays balanced.
            if(!GetLandingPos(m_vTargetPos, out m_vTargetPos))
            {
                Debug.Log("** Coin spawn rejected! (Occluded or no valid groundpos) **");
                PTPoolManager.ReturnToPool(gameObject);
                return;
            }
        }

        // Balanced by DecActiveCoins, called either in AwardCoin or in Update's final timeout
        // branch.
        m_EntityMgr.IncActiveCoins();
    }

    public static bool FindCoinLandingPos(Vector3 vSpawnPos, out Vector3 vLandingPos)
    {
        // The "forward" amount is applied along the camera's right axis below, so it gives a small
        // sideways jitter of up to ±0.125.
        float fMaxForwardAmt = 0.125f;
        float fMaxRightAmt = 0.0f;

        Camera cam = Gameplay.GetInstance().GetCamera();
        vLandingPos = vSpawnPos;

        bool bValidFound = false;
        int iAttempts = 0;
        do
        {
            vLandingPos = vSpawnPos;

            // This depends only on the spawn point and the camera, so every attempt uses the same
            // band; only the random amounts change.
            Vector3 vEntityFlatDist = vSpawnPos - cam.transform.position;
            vEntityFlatDist.y = 0.0f;
            float fEntityFlatDist = vEntityFlatDist.magnitude;
            // Far coins (over 8.5 flat units) are pulled toward the camera, near coins (under 4)
            // are pushed well away, and the rest move 2 units away. For example, at 10 units the
            // coin moves 1.5 to 2 units closer.
            if(fEntityFlatDist > 8.5f)
            {
                fMaxRightAmt = -2.0f;
            }
            else if(fEntityFlatDist < 4.0f)
            {
                fMaxRightAmt = 4.0f;
            }
            else
            {
                fMaxRightAmt = 2.0f;
            }

            // Randomize xz Position
            float fForwardAmt = UnityEngine.Random.Range(-1.0f, 1.0f) * fMaxForwardAmt;
            float fRightAmt = UnityEngine.Random.Range(0.75f, 1.0f) * fMaxRightAmt;
            Vector3 vCamForward = cam.transform.forward;
            Vector3 vCamRight = cam.transform.right;
            vCamForward.y = 0.0f;
            vCamForward.Normalize();
            vCamRight.y = 0.0f;
            vCamRight.Normalize();

            // The "right" amount is applied along the flattened camera forward, so the main shift
            // is toward or away from the camera.
            vLandingPos = vLandingPos + (fForwardAmt * vCamRight);
            vLandingPos = vLandingPos + (fRightAmt * vCamForward);

            if(GetLandingPos(vLandingPos, out vLandingPos))
            {
                bValidFound = true;
            }
            iAttempts++;
        }
        while(!bValidFound && iAttempts < 3);

        return bValidFound;
    }

    static private bool GetLandingPos(Vector3 vPos, out Vector3 vLandingPos)
    {
        Camera cam = Gameplay.GetInstance().GetCamera();

        vLandingPos = vPos;        
        float fGroundHeight = vLandingPos.y;
        // The out height is only used when ground is hit; on a miss GetGroundY leaves it at the
        // input y.
        bool bGroundFound = GetGroundY(out fGroundHeight, vLandingPos);
        if(bGroundFound)
        {
            // Rules are in effect: We know the exact destination           
            vLandingPos.y = fGroundHeight + 0.25f; // Lift it a little above ground

            // The spot must be inside the padded view of the unzoomed camera and have a clear line
            // to the gameplay camera.
            if(!IsFrustumCulled(vLandingPos))
            {
                if(!IsOccluded(cam.transform.position, vLandingPos))
                {                    
                    return true;
                }                
            }                          
        }

        return false;
    }

    public override void Update()
    {
        base.Update();

        // Read every frame; it only acts during the wait phase below.
        bool bPlayerHasMagnet = Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.CoinMagnet);

        if(m_fTossTimer > 0.0f)
        {
            m_fTossTimer = Mathf.Max(0.0f, m_fTossTimer - Time.deltaTime * (1.2f / m_fHeightScale));                       
            // The timer runs from 1 to 0, so lerping from the target to the spawn point moves the
            // coin from spawn to target.
            Vector3 vPos = Vector3.Lerp(m_vTargetPos, m_vSpawnPos, m_fTossTimer);           
            // The sine peaks at timer 0.5 with the full arc height and is zero at both ends, so
            // the coin lands exactly on the target.
            vPos.y += m_fArcHeight * Mathf.Sin(Mathf.PI * m_fTossTimer);
            transform.position = vPos;

            UpdateColliderSize();
        }
        else if(m_fWaitTimer > 0.0f)
        {
            // At a rate of 0.25 per second the coin rests for 4 seconds.
            m_fWaitTimer = Mathf.Max(0.0f, m_fWaitTimer - Time.deltaTime * 0.25f);

            // Below 0.375, the last 1.5 seconds, the blink/shrink animation runs as fAnim goes
            // from 1 down to 0.
            if(m_fWaitTimer < 0.375f)
            {
                float fAnim = m_fWaitTimer / 0.375f;
                UpdateTimeoutAnim(fAnim);
            }

            if(m_fWaitTimer <= 0.0f)
            {
                // Zeroing the grab timer skips the fly-to-camera phase, so on the next frame the
                // coin takes the final branch as an unawarded timeout.
                m_fGrabTimer = 0.0f;
            }

            UpdateColliderSize();

            // With the magnet perk, OnPickUp is called while resting; toss and wait values meet
            // its window, so the coin is collected at once.
            if(bPlayerHasMagnet)
            {
                OnPickUp();
            }
        }
        else if(m_fGrabTimer > 0.0f)
        {
            m_fGrabTimer = Mathf.Max(0.0f, m_fGrabTimer - Time.deltaTime * 1.5f);            

            Camera cam = Gameplay.GetInstance().GetCamera();
            // slightly different from the regular grab pos, it doesn't lag behind as you move or turn.
            Vector3 vTargetPos = cam.transform.position +
                cam.transform.right * -0.5f +
                cam.transform.up * -0.4f +
                cam.transform.forward * 0.25f;            

            // The grab timer drops at 1.5 per second (about 0.67 s). SmoothStep eases the start
            // and end of the path, and the sine adds a 0.5 hump halfway.
            float fGrabTimerLerp = Mathf.SmoothStep(0.0f, 1.0f, 1.0f - m_fGrabTimer);
            Vector3 vPos = Vector3.Lerp(m_vTargetPos, vTargetPos, fGrabTimerLerp);
            vPos.y += m_fGrabArcHeight * Mathf.Sin(Mathf.PI * m_fGrabTimer);
            transform.position = vPos;

            // No collider updates here since we're grabbing and disabling the collider anways.
        }
        else
        {
            // Reached on a timeout, or once the grab flight ends; only an unawarded coin still
            // needs its count removed.
            if(!m_bAwarded)
            {
                m_EntityMgr.DecActiveCoins();
            }            

            PTPoolManager.ReturnToPool(gameObject);
        }
    }

    private void UpdateColliderSize()
    {
        // Maintain apparent size of the collider sphere
        float fRadius = 0.4f;
        Vector3 vCamPos = Gameplay.GetInstance().GetPlayer().GetCamera().transform.position;
        Vector3 vCoinToCamWorld = transform.position - vCamPos;
        float fDistance = vCoinToCamWorld.magnitude;
        // The radius grows with camera distance so the on-screen pick target stays about the same
        // size.
        if(fDistance < 1.0f)
        {
            fRadius = 0.3f;
        }
        else if(fDistance > 100.0f)
        {
            fRadius = 2.5f;
        }
        else
        {
            // For example, a distance of 25.5 gives t = 0.5 and a radius of 1.4. Mathf.Lerp clamps
            // t, so from 50 units on the radius is already 2.5.
            fRadius = Mathf.Lerp(0.3f, 2.5f, ((fDistance - 1.0f) / 49.0f));
        }
        
        float fRatio = fRadius / m_fColliderRadius;        
        if(fRatio > 1.05f || fRatio < 0.95f)
        {
            m_Collider.radius = fRadius;
        }
    }

    private void AwardCoin()
    {
        m_bAwarded = true;
        
        // The DropSound clip is the one played on award.
        m_AudioSource.clip = DropSound;
        m_AudioSource.Play();

        // Spawn text that floats in worldspace.
        string scoreStr = ":COIN:" + CurrencyValue.ToString();
        // m_vTargetPos was just set to the coin's current position by OnPickUp, so the floater
        // appears where the coin was grabbed.
        Gameplay.GetInstance().GetHUD().SpawnScoreFloater(m_vTargetPos, scoreStr, EScoreFloaterType.Coin);
   
        // Complete transaction - add money to the game
        ScoreData.GetInstance().AddCash(CurrencyValue, 1);
        m_EntityMgr.DecActiveCoins();

        // Coin collect challenge
        GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.CollectCoins, 1);
    }

    // PTPickUp
    public override void OnPickUp()
    {
        base.OnPickUp();

        UpdateTimeoutAnim(1.0f);

        // Pickup is accepted only while resting or tossing, and only after the toss timer has
        // fallen below 0.85 (15% of the arc done). Later calls after the wait ends do nothing.
        if(m_fWaitTimer > 0.0f && m_fTossTimer < 0.85f)
        {
            m_Collider.enabled = false;
            
            // A coin grabbed mid-air counts as a catch; one grabbed after landing counts as a
            // pickup.
            if(m_fTossTimer > 0.0f)
            {
                Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.CoinCatch);
            }
            else 
            {
                Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.CoinPickup);
            }
            
            // Both timers are cleared while the grab timer is still 1, so Update moves straight
            // into the fly-to-camera phase.
            m_fTossTimer = 0.0f;
            m_fWaitTimer = 0.0f;
            // The grab flight starts from where the coin was caught.
            m_vTargetPos = transform.position;
            AwardCoin();
        }
    }

    static private bool GetGroundY(out float fHeight, Vector3 vPos)
    {
        Ray r = new Ray();
        // The ray starts 1 unit above the point and runs 4 units down, so ground is found between
        // 1 above and 3 below the input height.
        r.origin = vPos + new Vector3(0.0f, 1.0f, 0.0f);
        r.direction = new Vector3(0.0f, -1.0f, 0.0f);               
        
        // Bit 0 (the Default layer) plus the named layer.
        int layerMask2 = 1 + (1 << LayerMask.NameToLayer("T4MObj"));
        
        RaycastHit rHit;
        if(Physics.Raycast(r, out rHit, 4.0f, layerMask2))
        {
            fHeight = rHit.point.y;
            return true;
        }

        fHeight = vPos.y;
        return false;
    }

    static private bool IsOccluded(Vector3 vCamPos, Vector3 vPos)
    {
        Ray r = new Ray();
        r.origin = vCamPos;
        // The ray length is the exact distance to the point, so only geometry between the camera
        // and the coin counts as occluding.
        Vector3 vDir = vPos - vCamPos;
        float fDist = vDir.magnitude;
        vDir.Normalize();
        r.direction = vDir;

        int layerMask2 = 1 + (1 << LayerMask.NameToLayer("T4MObj"));
        RaycastHit rHit;
        if(Physics.Raycast(r, out rHit, fDist, layerMask2))
        {
            return true;
        }

        return false;
    }

    static private bool IsFrustumCulled(Vector3 vPos)
    {
        Camera cam = Gameplay.GetInstance().GetPlayer().GetUnzoomedCamera();
        Vector3 vWorldToViewport = cam.WorldToViewportPoint(vPos);
        // z > 0 means the point is in front of the camera. The x and y bounds keep coins out of a
        // 5% side margin and a 15% top and bottom margin of the viewport.
        if(vWorldToViewport.z > 0 && vWorldToViewport.y > 0.15f && vWorldToViewport.y < 0.85f && vWorldToViewport.x > 0.05f && vWorldToViewport.x < 0.95f) // give some margin for error
        {
            return false;
        }

        return true;
    }

    private void UpdateTimeoutAnim(float fAnim)
    {
        // As fAnim goes from 1 to 0 the sine makes four full cycles, so the glow pulses between
        // 0.6 and 1.4 times its size.
        float fBlink = Mathf.Sin(fAnim * Mathf.PI * 8.0f);
        float fGlowScale = 1.0f - (fBlink * 0.4f);
        float fScale = 1.0f;
        // In the last quarter both meshes also shrink to zero through EaseIn.
        if(fAnim < 0.25f)
        {
            float fEaseRatio = MathUtil.EaseIn(fAnim / 0.25f);
            fGlowScale *= fEaseRatio;
            fScale *= fEaseRatio;
        }

        m_CoinMesh.transform.localScale = m_vOrigMeshScale * fScale;
        m_GlowMesh.transform.localScale = m_vOrigGlowScale * fGlowScale;
    }                
}
