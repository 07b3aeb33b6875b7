/*
 * Runs a pooled consumable pickup. It pops in with a bounce scale, then waits out m_LifeTime
 * seconds, blinking and shrinking in the last 1.5 s, and returns to the pool if nobody takes it.
 * On pickup it hands the player the contents chosen by m_Contents, such as a perk, a life or ammo,
 * once only. It then flies toward the lower right of the camera and returns to the pool when both
 * the flight and its sound are done. The entity manager's active-pickup count goes up on enable
 * and down on pickup or disable, guarded by one flag so each increment is matched once.
 */
using System.Linq;
using UnityEngine;

public class PTConsumablePickUp : PTPickUp
{
    public enum EPickupContents
    {
        Grenade,
        FlashBang,
        EnergyDrink,
        Life,
        DoubleDamage,
        CoinMagnet,
        HeadPop,
        Ammo,
        Shield
    }
    public EPickupContents m_Contents;
    /// <summary>
    /// How many units are added to a perk or to ammo; the Life case ignores it.
    /// </summary>
    public int m_Amount = 1;
    public float m_LifeTime = 10.0f;

    public GameObject m_ScaleNode;
    public GameObject m_GlowMesh;

    private bool m_bGivenPlayerContents = false;
    /// <summary>
    /// Runs from 1 to 0 during the fly-to-camera flight after pickup.
    /// </summary>
    private float m_fPickUpTimer = 1.0f;
    /// <summary>
    /// Runs from 1 to 0 during the pop-in scale animation.
    /// </summary>
    private float m_fSpawnTimer = 0.0f;
    private float m_fLifeTimer = 0.0f;
    /// <summary>
    /// Start point of the pickup flight. It is recorded in Awake and again on each allocation,
    /// after the pool has placed the transform.
    /// </summary>
    private Vector3 m_vInitialPos;
    private Vector3 m_vOrigGlowScale;
    private AudioSource m_AudioSource;
    /// <summary>
    /// Guards the active-pickup count, so OnDisable and OnPickUp together decrement at most once
    /// per OnEnable increment.
    /// </summary>
    private bool m_bPickupAddedToEntityMgr = false;

    public override void Awake()
    {
        base.Awake();

        m_vInitialPos = transform.position;
        m_AudioSource = gameObject.GetComponent<AudioSource>();
        m_vOrigGlowScale = m_GlowMesh.transform.localScale;
    }

    // PTPoolable
    public override void OnAllocFromPool()
    {
        // This sets the scale node to full size, so it must run before the node is zeroed below;
        // the spawn pop-in then starts from zero.
        UpdateTimeoutAnim(1.0f);

        m_vInitialPos = transform.position;
        m_bGivenPlayerContents = false;
        m_fPickUpTimer = 1.0f;

        collider.enabled = true;
        m_ScaleNode.transform.localScale = Vector3.zero;
        m_fSpawnTimer = 1.0f;
        m_bPickedUp = false;
        m_fLifeTimer = m_LifeTime;
    }

    public void OnEnable()
    {
        if(!m_bPickupAddedToEntityMgr)
        {
            m_bPickupAddedToEntityMgr = true;
            m_EntityMgr.IncActivePickups();
        }
    }

    public void OnDisable()
    {
        if(m_bPickupAddedToEntityMgr)
        {
            m_bPickupAddedToEntityMgr = false;
            m_EntityMgr.DecActivePickups();
        }
    }

    public override void Update()
    {
        base.Update();

        if(m_fSpawnTimer > 0.0f)
        {
            // At 2 per second the pop-in takes 0.5 s. The pop-in runs alongside the pickup and
            // lifetime branches below, not instead of them.
            m_fSpawnTimer = Mathf.Max(0.0f, m_fSpawnTimer - Time.deltaTime * 2.0f);

            float fScale = MathUtil.BounceIn(1.0f - m_fSpawnTimer);
            m_ScaleNode.transform.localScale = new Vector3(fScale, fScale, fScale);
        }
        if(m_bPickedUp)
        {
            m_fPickUpTimer = Mathf.Max(0.0f, m_fPickUpTimer - Time.deltaTime * 1.5f);
            
            Camera cam = Gameplay.GetInstance().GetCamera();

            Vector3 vTargetPos = cam.transform.position +
                cam.transform.right * 0.6f +
                cam.transform.up * -0.6f;

            // The timer goes from 1 to 0, so the pickup moves from its start point to 0.6 right
            // and 0.6 below the camera. The sine adds a 0.5 hump halfway.
            Vector3 vPos = Vector3.Lerp(vTargetPos, m_vInitialPos, m_fPickUpTimer);

            vPos.y += (Mathf.Sin(m_fPickUpTimer * Mathf.PI) * 0.5f);

            transform.position = vPos;

            // Waits for the pickup sound to finish, so it is not cut off when the object is
            // pooled.
            if (m_fPickUpTimer <= 0.0f && !m_AudioSource.isPlaying)
            {
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
        else if(m_fLifeTimer > 0.0f)
        {
            m_fLifeTimer = Mathf.Max(0.0f, m_fLifeTimer - Time.deltaTime);

            // In the last 1.5 s fAnim runs from 1 to 0. For example, 0.75 s left gives 0.5, which
            // is mid-blink before the shrink starts at 0.25.
            if(m_fLifeTimer < 1.5f)
            {
                float fAnim = m_fLifeTimer / 1.5f;
                UpdateTimeoutAnim(fAnim);

                if (m_fLifeTimer <= 0.0f)
                {
                    PTPoolManager.ReturnToPool(gameObject);
                }
            }                      
        }
    }

    // PTPickUp
    public override void OnPickUp()
    {
        base.OnPickUp();

        collider.enabled = false;
        m_AudioSource.Play();

        // Restores full size in case the pickup was taken while blinking or shrinking.
        UpdateTimeoutAnim(1.0f);

        // Contents are given only once per allocation, even if OnPickUp is called again.
        if(!m_bGivenPlayerContents)
        {
            GiveContents();
            m_bGivenPlayerContents = true;
        }

        // Removes the pickup from the active count at pickup time and clears the flag, so the
        // later OnDisable does not decrement again.
        if(m_bPickupAddedToEntityMgr)
        {
            m_bPickupAddedToEntityMgr = false;
            m_EntityMgr.DecActivePickups();
        }
    }

    public void GiveContents()
    {
        GameDataPerks perks = GameData.GetInstance().GetPerkData();
        // Every perk case adds m_Amount to the equipped quantity, refreshes that perk on the HUD
        // and records a combo action. Contents without a case, such as FlashBang, give nothing.
        switch (m_Contents)
        {
            case EPickupContents.Grenade:
                {
                    GameDataPerk grenadePerk = perks.GetPerk(EPerk.Grenades);
                    grenadePerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.Grenades);
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Grenade);
                }
                break;
            case EPickupContents.HeadPop:
                {
                    GameDataPerk headPopPerk = perks.GetPerk(EPerk.HeadPop);
                    headPopPerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.HeadPop);
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.HeadPop);
                }
                break;
            case EPickupContents.EnergyDrink:
                {
                    GameDataPerk energyDrinkPerk = perks.GetPerk(EPerk.EnergyDrinks);
                    energyDrinkPerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.EnergyDrinks);
                    // Energy drinks record the MadCow combo action.
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.MadCow);
                }
                break;
            case EPickupContents.Life:
                {
                    Gameplay.GetInstance().GetPlayer().AddExtraLife();
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Life);                    
                }
                break;
            case EPickupContents.DoubleDamage:
                {
                    GameDataPerk doubleDamagePerk = perks.GetPerk(EPerk.DoubleDamage);
                    doubleDamagePerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.DoubleDamage);
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.DoubleDamage);
                }
                break;
            case EPickupContents.CoinMagnet:
                {
                    GameDataPerk coinMagnetPerk = perks.GetPerk(EPerk.CoinMagnet);
                    coinMagnetPerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.CoinMagnet);
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.CoinMagnet);
                }                
                break;
            case EPickupContents.Ammo:
                {
                    // Ammo goes straight to the player's weapon, with no HUD refresh or combo
                    // action.
                    Gameplay.GetInstance().GetPlayer().GetWeapon().AddAmmo(m_Amount);
                }
                break;
            case EPickupContents.Shield:
                {
                    GameDataPerk shieldPerk = perks.GetPerk(EPerk.Shield);
                    shieldPerk.IncrementEquippedQuantity(m_Amount);
                    Gameplay.GetInstance().GetHUD().UpdatePerk(EPerk.Shield);
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Shield);
                }
                break;
        }
    }
    
    private void UpdateTimeoutAnim(float fAnim)
    {
        float fBlink = Mathf.Sin(fAnim * Mathf.PI * 8.0f);
        // Over fAnim from 1 to 0 the glow makes four pulse cycles between 0.8 and 1.2 times its
        // original size.
        float fGlowScale = 1.0f - (fBlink * 0.2f);
        float fScale = 1.0f;
        if (fAnim < 0.25f)
        {
            fScale = MathUtil.EaseIn(fAnim / 0.25f);
        }

        // The scale node is set from Vector3.one, not from any stored original scale, so it
        // assumes a unit rest scale.
        m_ScaleNode.transform.localScale = Vector3.one * fScale;
        m_GlowMesh.transform.localScale = m_vOrigGlowScale * fGlowScale;
    }
}
