/*
 * Marks a gun part with its upgrade type and its inclusive visible level range for GunModel to
 * read, and the component disables itself at Start.
 */
using UnityEngine;

public class GunModelComponent : MonoBehaviour 
{
    public EGunModelUpgrade UpgradeType; 
    public int FirstVisibleLevel;
    public int LastVisbleLevel = 10;
    
    void Start()
    {
        enabled = false;
    }
}
