using UnityEngine;
using System.Collections.Generic;

public class ShopPanelAssetOveride : MonoBehaviour 
{
	public bool					m_CanDestroy	= false;
	public bool					m_OverideSticker = false;
	public bool					m_OverideRibbon = false;
	
	public GameObject			m_RoundSticker;
	public UILabel				m_StickerPercentage;
	
	public GameObject			m_Ribbon;
	public UILabel				m_RibbonLabel;
	
	public UILabel				m_CoinReward;
	public UILabel				m_GoldReward;
	
	bool						m_ParentTransformComplete;
	[SerializeField]
	List<Transform>				m_ObjectListToChangeRootTransform;
	
	private void Awake()
	{
		// Ribbon and sticker start hidden. They show only after a matching Set...Text call
		// succeeds.
		ShowRibbon(false);
		ShowSticker(false);
	}
	
	public void SetStickerPercentageText( string Value )
	{
		// Ignored unless overriding is enabled, so the sticker then stays hidden.
		if(m_OverideSticker && m_StickerPercentage != null)
		{
			m_StickerPercentage.text = Value;
			
			ShowSticker( true );
		}
		
	}
	
	public void SetRibbonLabelText( string Value )
	{
		if(m_OverideRibbon && m_RibbonLabel != null)
		{
			m_RibbonLabel.text = Value;
			
			ShowRibbon( true );
		}
	}
	
	public void SetCoinReward( string Value )
	{
		// A null or empty value keeps the label's current text.
		if(m_CoinReward != null && !string.IsNullOrEmpty(Value))
		{
			m_CoinReward.text = Value;
		}
	}
	
	public void SetGoldReward( string Value )
	{
		if(m_GoldReward != null && !string.IsNullOrEmpty(Value))
		{
			m_GoldReward.text = Value;
		}
	}
	
	/*There are multiple spots where they will want to attach and access ui props. It makes sense to make them ui scroll panel items, but we need to use the scroll panel
	 * Animation so we need to pass them a new root transform in order for them to run their scroll in animation.
	 */
	public void SetButtonAnimationIgnoreListParent( Transform NewParent )
	{
		// Runs once only. Later calls keep the first parent, because the listed transforms have
		// already moved.
		if(!m_ParentTransformComplete)
		{
			m_ParentTransformComplete = true;
			if(m_ObjectListToChangeRootTransform != null)
			{
				for (int i = 0; i < m_ObjectListToChangeRootTransform.Count ; ++i) 
				{
					m_ObjectListToChangeRootTransform[i].parent = NewParent;
				}
			}
		}
	}
	
	public void ShowRibbon( bool Value )
	{
		if( m_Ribbon != null )
		{
			SceneUtil.RecursiveSetActive(m_Ribbon,Value);
		}
	}
	
	public void ShowSticker( bool Value )
	{
		if( m_RoundSticker != null )
		{
			SceneUtil.RecursiveSetActive(m_RoundSticker,Value);
		}
	}

	public void DestroyAllCreated()
	{
		// Does nothing unless m_CanDestroy is set. Otherwise this object and the moved transforms
		// stay alive.
		if( m_CanDestroy )
		{
			if(m_ObjectListToChangeRootTransform != null)
			{
				for (int i = 0; i < m_ObjectListToChangeRootTransform.Count ; ++i) 
				{
					Destroy (m_ObjectListToChangeRootTransform[i].gameObject);
				}
			}
			
			Destroy(gameObject);
		}
	}
}
