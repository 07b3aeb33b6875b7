/*
 * Spawns a severed body part on a character. It picks a prefab for the requested part, takes an
 * instance from the pool and lets the character's texture swappers retexture it. It then places
 * the part on the matching bone, flings it away from the damage source with random spin, and
 * records a dismember event for the coop challenge. Left parts reuse the right-side prefabs and
 * are mirrored.
 */
using UnityEngine;


public class PTGibSpawner : MonoBehaviour
{
    #region public fields
    public GameObject RightLegGib;
    public GameObject RightFootGib;
    public GameObject RightArmGib;
    public GameObject RightHandGib;
	public GameObject HeadGib;
#endregion

    public void Spawn(EGib eGib, EGibSource eSource, Vector3 vSrc)
    {
        GameObject gibInst = null;
        // This flag selects the left attach bone, the mirrored scale and a flipped sideways push.
        bool bLeftSide = false;
        
        // switch on eGib
        switch (eGib)
        {
            case EGib.RightLeg:
                gibInst = RightLegGib;
                bLeftSide = false;
                break;
            case EGib.RightFoot:
                gibInst = RightFootGib;
                bLeftSide = false;
                break;
            case EGib.LeftLeg:
                gibInst = RightLegGib;
                bLeftSide = true;
                break;
            case EGib.LeftFoot:
                gibInst = RightFootGib;
                bLeftSide = true;
                break;
            case EGib.RightArm:
                gibInst = RightArmGib;
                bLeftSide = false;
                break;
            case EGib.RightHand:
                gibInst = RightHandGib;
                bLeftSide = false;
                break;
            case EGib.LeftArm:
                gibInst = RightArmGib;
                bLeftSide = true;
                break;
            case EGib.LeftHand:
                gibInst = RightHandGib;
                bLeftSide = true;
                break;
			case EGib.Head:
				gibInst = HeadGib;
				bLeftSide = false;
				break;
        }

        // if we have something to spawn
        if (gibInst)
        {

			// This is reached only when a prefab was chosen. A part the switch does not handle, or
			// an unassigned prefab field, spawns nothing.
			GameObject newGibInstance = PTPoolManager.AllocFromPool(gibInst);
			PTGib gib = newGibInstance.GetComponent<PTGib>();

			PTTextureSwapper[] swappers = gameObject.GetComponents<PTTextureSwapper>();
			foreach(PTTextureSwapper swapper in swappers)
			{
				swapper.SwapGibTextures(gib.gameObject);
			}

			if (gib != null)
			{
				// Each gib prefab names its own left and right bones, so one prefab fits either
				// side.
				string attachBone = bLeftSide ? gib.AttachBoneLeft : gib.AttachBoneRight;

				// find attch point for gib
				GameObject attach = SceneUtil.FindChildGameObject(gameObject, attachBone, true);

                // mirror scale if left side
                if (bLeftSide)
                {
                    // The attach bone's world scale is copied and one axis, chosen per prefab, is
                    // negated to mirror the part. A bone scale of (1,1,1) with FlipAxis X gives
                    // (-1,1,1), and any other FlipAxis value leaves it unmirrored.
                    Vector3 scale = attach.transform.lossyScale;
                    switch (gib.FlipAxis)
                    {
                        case EGibFlip.X:
                            scale.x = -scale.x;
                            break;
                        case EGibFlip.Y:
                            scale.y = -scale.y;
                            break;
                        case EGibFlip.Z:
                            scale.z = -scale.z;
                            break;
                    }
                    newGibInstance.transform.localScale = scale;
                }
                else
                {
                    newGibInstance.transform.localScale = attach.transform.lossyScale;
                }

				// scale heads by haed size
				if (eGib == EGib.Head)
				{
					// A head takes the scale of the character's Head bone when one is found,
					// overriding the attach bone's scale.
					GameObject head = SceneUtil.FindChildGameObject(gameObject, "Head", true);
					if (head != null)
					{
						newGibInstance.transform.localScale = head.transform.lossyScale;
					}
				}

				newGibInstance.transform.position = attach.transform.position;
				newGibInstance.transform.rotation = attach.transform.rotation;

				// apply force to gib if rgb
				if (!newGibInstance.rigidbody.isKinematic)
				{
					// Example for a shot: a sideways direction of (1,0,0) and a source direction
					// of (0,0.6,0.8) give (2,2.1,2.8). Quartering the height then gives
					// (2,0.525,2.8).
					if (eSource == EGibSource.Shot)
					{
						Vector3 vForceDir = newGibInstance.transform.position - vSrc;
						vForceDir.Normalize();

						Vector3 vLatDir = newGibInstance.transform.right;
                        if (bLeftSide)
                        {
                            vLatDir = -vLatDir;
                        }

						Vector3 vGibForce = vLatDir * 2.0f + vForceDir * 3.5f;
						vGibForce.y *= 0.25f;

						newGibInstance.rigidbody.AddForce(vGibForce, ForceMode.Impulse);
					}
					else
					{
						// Other sources push the gib straight away from the source point with an
						// impulse of 5.
						Vector3 vForceDir = newGibInstance.transform.position - vSrc;
						vForceDir.Normalize();

						Vector3 vGibForce = vForceDir * 5.0f;

						newGibInstance.rigidbody.AddForce(vGibForce, ForceMode.Impulse);
					}
					
					// add random torque
					float fTorqueMax = 175.0f;
					// Each axis gets a random torque impulse between -175 and 175.
					Vector3 vTorque = new Vector3(UnityEngine.Random.Range(-fTorqueMax, fTorqueMax), UnityEngine.Random.Range(-fTorqueMax, fTorqueMax), UnityEngine.Random.Range(-fTorqueMax, fTorqueMax));
					newGibInstance.rigidbody.AddTorque(vTorque, ForceMode.Impulse);

				}

				// register kill
				GameDataCoopChallenge gdCoop = GameData.GetInstance().GetCoopData();
				// One event is recorded for each spawned part that carries the gib component.
				gdCoop.RegisterEvent(GameDataCoopChallengeType.Dismember, 1);
			}
		}
	}
}
