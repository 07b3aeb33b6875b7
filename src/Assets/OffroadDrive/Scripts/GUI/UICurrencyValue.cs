/*
 * Shows a currency amount as a label beside one of three currency icons and lays the pair out
 * horizontally. Each setter stores text, type or greyed flag and then calls UpdateAndReposition,
 * which Start also runs once so Inspector values apply; it measures the text, shows the matching
 * icon, tints both and positions them by alignment.
 */
using UnityEngine;

public class UICurrencyValue : MonoBehaviour {

	public UILabel m_Label = null;
	public UISprite m_SpriteCash = null;
	public UISprite m_SpriteGold = null;
	public UISprite m_SpriteModPoints = null;
	public Color m_ColorCash = Color.white;
	public Color m_ColorGold = Color.white;
	public Color m_ColorModPoints = Color.white;
	public Color m_ColorGreyed = Color.grey;
	public bool m_bGreyedOut = false;
	public ECurrencyAlign m_eAlign = ECurrencyAlign.Center;

	public string m_strTextValue = string.Empty;
	public ECurrencyType m_eType = ECurrencyType.Cash;

	void Start()
	{
		UpdateAndReposition();
	}

	public void SetValue(ECurrencyType eType, int iValue)
	{
		// Group separators follow the current culture and no decimals are shown, e.g. 1234567
		// becomes 1,234,567 under en-US and 0 stays 0.
		m_strTextValue = string.Format("{0:#,0}", iValue);
		m_eType = eType;

		UpdateAndReposition();
	}
	public void SetValue(ECurrencyType eType, string strValue)
	{
		m_strTextValue = strValue;
		m_eType = eType;

		UpdateAndReposition();
	}
	public void SetGreyedOut(bool bGreyed)
	{
		m_bGreyedOut = bGreyed;
		UpdateAndReposition();
	}

	public ECurrencyType GetCurrency()
	{
		return m_eType;
	}

	void UpdateAndReposition()
	{
		m_Label.text = m_strTextValue;
		float fTextWidth = 0.0f;
		if(m_Label.bitmapFont != null)
		{
			// Font units times pixelSize, capped at the label width, then times the label's x
			// scale give the width used for layout.
			Vector2 vTextSize = m_Label.bitmapFont.CalculatePrintedSize( m_strTextValue ) * m_Label.bitmapFont.pixelSize;
			if(vTextSize.x > m_Label.width)
				vTextSize.x = m_Label.width;
			fTextWidth = vTextSize.x * m_Label.transform.localScale.x;
		}
		else
		{
			// guesstimate width of currency value based on the character count
			fTextWidth = 13.8f * m_strTextValue.Length;
			// Example: a 5-character value estimates 69, kept only if it does not exceed half the
			// label width plus 7.
			if( fTextWidth > (m_Label.width / 2 + 7))
			{
				fTextWidth = m_Label.width / 2 + 7;
			}
		}

		{
			bool bCash = m_eType == ECurrencyType.Cash;
			if(m_SpriteCash != null)
				m_SpriteCash.gameObject.SetActive( bCash );

			bool bGold = m_eType == ECurrencyType.Gold;
			if(m_SpriteGold != null)
				m_SpriteGold.gameObject.SetActive( bGold );

			bool bModPoints = m_eType == ECurrencyType.ModPoints;
			if(m_SpriteModPoints != null)
				m_SpriteModPoints.gameObject.SetActive( bModPoints );

			if(bCash)
			{
				if(m_SpriteCash != null)
					m_SpriteCash.spriteName = m_bGreyedOut ? "Coins_greyed" : "Coins";
			}
			else
			{
				if(m_SpriteGold != null)
					m_SpriteGold.spriteName = m_bGreyedOut ? "gold_greyed" : "gold";
			}

			UISprite sprite = null;
			if(m_eType == ECurrencyType.Cash)
				sprite = m_SpriteCash;
			if(m_eType == ECurrencyType.Gold)
				sprite = m_SpriteGold;
			if(m_eType == ECurrencyType.ModPoints)
				sprite = m_SpriteModPoints;

			if(m_eType == ECurrencyType.Cash)
				m_Label.color = m_ColorCash;
			if(m_eType == ECurrencyType.Gold)
				m_Label.color = m_ColorGold;
			if(m_eType == ECurrencyType.ModPoints)
				m_Label.color = m_ColorModPoints;

			// Greyed out overrides the per-type label colour set just above, so this must come
			// after it.
			if(m_bGreyedOut)
			{
				m_Label.color = m_ColorGreyed;
				if(sprite != null)
					sprite.color = m_ColorGreyed;
			}
			else
			{
				if(sprite != null)
					sprite.color = Color.white;
			}

			// Example: icon 20 wide at scale 1, text 40 wide: label x = 10, icon x = 10 - (20 + 4)
			// = -14.
			if(m_eAlign == ECurrencyAlign.Center)
			{
                float currencySpriteWidth = (sprite==null) ? 0.0f : (float)sprite.width * sprite.transform.localScale.x;
				Vector3 vLPos = m_Label.transform.localPosition;
                vLPos.x = currencySpriteWidth * 0.5f;
				m_Label.transform.localPosition = vLPos;
				if(sprite != null)
				{
					vLPos = sprite.transform.localPosition;
                    vLPos.x = currencySpriteWidth * 0.5f - (fTextWidth / 2 + 4);
					sprite.transform.localPosition = vLPos;
				}
			}
			else if(m_eAlign == ECurrencyAlign.Right)
			{
				Vector3 vLPos = m_Label.transform.localPosition;
				vLPos.x = 0;
				m_Label.transform.localPosition = vLPos;

				if(sprite != null)
				{
					vLPos = sprite.transform.localPosition;
					// The label sits at x 0 and the icon goes left of the text; text 40 wide puts
					// the icon at x -42.
					vLPos.x = -(fTextWidth + 2);
					sprite.transform.localPosition = vLPos;
				}
			}
		}
	}
}
