/*
 * Toggle button that swaps between a checked and an unchecked sprite and sets the label to the
 * matching localized text. A click flips the state only while the target screen is active.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/ToggleLabelIcon")]
[ExecuteInEditMode]
public class UIToggleLabelIcon : UIScreenButton {
	
	public bool startsActive = true;
	
	public UILabel label;
	public UISprite checkedSprite;
	public UISprite uncheckedSprite;
	public string checkedLocalisedText;
	public string uncheckedLocalisedText;

	bool oldValue;
	bool value;

	public bool isChecked {
		get{ 
			return value; 
		}
		set{ 
			// Setting isChecked only stores the flag; unlike Set, it does not refresh the sprites
			// or the label.
			this.value = value; 			
		}				
	}
		
	// Use this for initialization
	void Start () {			
		value = startsActive;
		Set (value);
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();

	}

	public override void OnClick(){	
		// onClickTarget must carry a UIScreen component. The base click handling runs whether or
		// not the state flipped.
		if( onClickTarget.GetComponent<UIScreen>().GetState() == EUIScreenState.Active ){
			Set( !value );
		}
		base.OnClick();
	}


    public void Set (bool state)
    {
        // Each branch checks only one sprite before toggling both, so both sprites need to be
        // assigned.
        if (state && checkedSprite != null)
        {           
            uncheckedSprite.gameObject.SetActive(false);
            checkedSprite.gameObject.SetActive(true);

            if (label != null)
            {
                label.text = Text.Get(checkedLocalisedText);
            }
        }

        if (!state && uncheckedSprite != null)
        {           
            checkedSprite.gameObject.SetActive(false);            
            uncheckedSprite.gameObject.SetActive(true);

            if (label != null)
            {
                label.text = Text.Get(uncheckedLocalisedText);
            }
        }

        value = state;
    }
}
