/// <summary>
/// Base pickup: caches the entity manager in Awake, and OnPickUp sets m_bPickedUp, which subclasses
/// extend and read.
/// </summary>
public class PTPickUp : PTPoolable
{
    protected bool m_bPickedUp = false;

    protected EntityManager m_EntityMgr;

    public virtual void Awake()
    {
        m_EntityMgr = Gameplay.GetInstance().GetEntityManager();
    }

    public virtual void Update()
    {
        
    }

    public virtual void OnPickUp()
    {
        m_bPickedUp = true;
    }
}
