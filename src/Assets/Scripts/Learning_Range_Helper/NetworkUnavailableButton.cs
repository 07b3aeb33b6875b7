/*
 * On OK, hides the ShopSelect screen's shop bar when that screen exists, then navigates back one
 * screen.
 */
using UnityEngine;

public class NetworkUnavailableButton : MonoBehaviour 
{
	private void NetworkUnavailableOkButtonPressed()
	{
		UIScreen_ShopSelect shopSelectScreen = UIScreenManager.GetInstance().FindScreenByName( "ShopSelect" ) as UIScreen_ShopSelect;
		if ( shopSelectScreen != null )
		{
			shopSelectScreen.ShowShopBar( false );	
		}

		UIScreenManager.GetInstance().Back();
	}
}
