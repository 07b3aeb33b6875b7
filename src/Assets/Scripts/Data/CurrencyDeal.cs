// A one-off currency pack offered by the currency deal interstitial
public class CurrencyDeal
{
	public string m_gameID;		// IAP item (an IAPCurrencyPackItem in PTInAppPurchasing)
	public string m_shortCode;	// deal type for analytics

	public CurrencyDeal(string gameID, string shortCode)
	{
		m_gameID = gameID;
		m_shortCode = shortCode;
	}
}
