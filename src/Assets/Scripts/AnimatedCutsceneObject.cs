/*
 * Hides and shows a cutscene object without fully deactivating objects that carry Animation
 * components. On such an object the animations are rewound or played, and every other component's
 * enabled property is toggled through reflection. Direct children are deactivated or activated,
 * and the object itself is parked far below the scene. Start records the position that
 * SetActiveSpecial restores on enable.
 */
using System;
using System.Reflection;
using UnityEngine;

public class AnimatedCutsceneObject : MonoBehaviour
{ const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.SetField;
  private Vector3 m_OriginalPosition = new Vector3(0, 0, 0);

  private static Vector3 InactivePosition = new Vector3(0, -10000, 0);

  void Start()
  {
    m_OriginalPosition = transform.position;
  }

  void Update()
  {
  }

	public void SetActiveSpecial(bool bEnable)
	{
		SetTransformActiveSpecial(transform, bEnable);

		if (transform.childCount > 0)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				child.gameObject.SetActive(bEnable);
			}
		}

		// The stored position comes from Start, so enabling before Start has run moves the object
		// to the origin.
		transform.position = bEnable ? m_OriginalPosition : InactivePosition;
	}

  protected void SetTransformActiveSpecial(Transform transform, bool active)
  {
    Animation[] anims = transform.GetComponents<Animation>();
	  if(anims.Length > 0)
		{
		  // special disable for animation component, as it can't be activated/deactivated - usually it causes animation[""] to return null on first frame
		  // it's more like just the component is removed (like an audio source)
		  
		  foreach(Animation anim in anims)
		  {
			  if(active)
			  {
				  anim.Play();
			  }
			  else
			  {
				  // Sampling before Stop leaves the object posed on the current clip's sampled
				  // frame rather than wherever playback stopped.
				  anim.Sample();	// jump to first frame of animation
				  anim.Stop();
			  }
			}
		  
		  // This list also holds components with no enabled property, such as Transform; the null
		  // check below skips them.
		  Component[] comps = transform.GetComponents<Component>();
		  
		  foreach(Component comp in comps)
		  {
			  Type type = comp.GetType();
			  if(type != typeof(Animation))
				{
				  PropertyInfo enabled = type.GetProperty ("enabled", flags);
				  if(enabled != null)
					  enabled.SetValue(comp, active, null);
				}
		  }
		}
	  else
	  {
      transform.gameObject.SetActive(active);
    }
  }

  private PropertyInfo FilterProperty(PropertyInfo[] properties, string name)
  {
    foreach(PropertyInfo property in properties)
    {
      if(property.Name == name)
      {
        return property;
      }
    }
    
    return null;
  }
}
