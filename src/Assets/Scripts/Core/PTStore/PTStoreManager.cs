using UnityEngine;
using System;

/// <summary>
/// Static class for specific store implementations.
/// </summary>
public abstract class PTStoreManager
{
    // The singleton instance (held here for static access).
    public static PTStoreManager instance = null;

    // Logging function for this subsystem.
    public static void Log(string strString = "")
    {
    }

    /// <summary>
    /// Create the appropriate instance for the platform we're running on. 
    /// </summary>
    public static void CreateInstance()
    {
        instance = null;

        DebugUtil.Assert(instance != null, "No Store implementation on this platform yet!");
    }

    /// <summary>
    /// Returns a singleton instance of the Store manager.
    /// </summary>
    public static PTStoreManager GetInstance()
    {
        // Each call while instance is null runs CreateInstance again. The result can still be
        // null, so callers need a null check.
        if (instance == null)
        {
            CreateInstance();
        }

        return instance;
    }

    // Delegate for async purchase result callbacks.
    public delegate void PurchaseEndedDelegate(EPurchaseResult result, string message);

    /// <summary>
    /// Pass the callback delegates over when initialising the store. Initialisation syncs with the
    /// actual store transactions.
    /// </summary>
    public static PurchaseEndedDelegate s_PurchaseEndedDelegate;

    /// <summary>
    /// Second callback delegate for purchases in progress.
    /// </summary>
    public static SimplePurchaseDelegate s_PurchaseInProgDelegate;

    /// <summary>
    /// Whether the store has been initialised.
    /// </summary>
    protected bool m_Initialised;

    /// <summary>
    /// Initalises product data. This involves first async call to the App Store.
    /// The callback will be given a flag to indicate an ok, and a list of returned
    /// product ID failures.
    /// </summary>
    public abstract void Initialise(PurchaseEndedDelegate purchaseEnded, SimplePurchaseDelegate purchaseInProg = null);

    // The delegates which are stashed in Initialise and passed on to above as necessary.
    protected PurchaseEndedDelegate m_PurchaseResult;
    /// <summary>
    /// Stashed by the subclass implementation. The handlers below invoke them and skip any that are
    /// null.
    /// </summary>
    protected SimplePurchaseDelegate m_PurchaseAwaitingConfirmation;
    protected SimplePurchaseDelegate m_RestoreSuccess;
    protected SimplePurchaseDelegate m_RestoreFailure;

    /// <summary>
    /// Stashes the time of last successful product data sync with the App Store.
    /// </summary>
    protected System.DateTime m_ProductDataTime = System.DateTime.Now;

    /// <summary>
    /// Simple delegate for checking purchase tokens when no
    /// PTPapaManagerInstance exists.
    /// </summary>
    public delegate void SimplePurchaseDelegate();

    /// <summary>
    /// Requests a build of the list of products from store data receieved 
    /// from Apple or Google. Data is ready of interrogation after a call 
    /// to the ProductDataReceived callback of the delegate.
    /// </summary>
    public abstract void RequestStoreProductData(string[] productIds);

    /// <summary>
    /// Public base class trigger for GUI purposes only.
    /// </summary>
    public abstract void productListReceivedEvent(object productList);

    /// <summary>
    /// Returns true if sufficient are have already been acquired to purchase a product.
    /// </summary>
    /// <returns><b>true/false</b> Can we purchase?</returns>
    public abstract bool CanPurchase();

    /// <summary>
    /// Purchase package with a specific store product identifier.
    /// This can fail if the product id is not valid, or if any currency
    /// is required that we cannot aquire.
    /// </summary>
    /// <param name="PurchaseID"> The full app id of the purchase item.</param>
    /// <param name="quantity"> The qunatity of the purchase item to buy.</param>
    public abstract void purchaseProduct(string PurchaseID, int quantity);

    /// <summary>
    /// This is a utility function for individual implementations to feed
    /// relevant context information into their implementation of purchasing.
    /// Context will give us "buy package 1" etc -- and we will ask for it
    /// appropriately.
    /// </summary>
    public abstract string ExtractStrStoreConnectID(string strMessage);

    /// <summary>
    /// Trigger a platform-appropriate restore of completed transactions to retrieve items purchased
    /// of indeterminate status and/or those which are restoreable.
    /// </summary>
    public abstract void RestoreCompletedTransactions(SimplePurchaseDelegate restoreSuccess, SimplePurchaseDelegate restoreFailed);

    /// <summary>
    /// Returns Title of the store item by ID.
    /// </summary>
    /// <returns>Human readable title from the store.</returns>
    /// <param name="strID">String holding store product id.</param>
    public abstract string GetProductTitle(string strID);

    /// <summary>
    /// Returns Description of the store item by ID.
    /// </summary>
    /// <returns>Human readable description from the store.</returns>
    /// <param name="strID">String holding store product id.</param>

    public abstract string GetProductDescription(string strID);


    /// <summary>
    /// Returns Price of the store item by ID.
    /// </summary>
    /// <returns>Human readable price from the store.</returns>
    /// <param name="strID">String holding store product id.</param>
    public abstract string GetProductPrice(string strID);

    /// <summary>
    /// Returns the formatted price of the store item by ID from store API.
    /// </summary>
    /// <returns>Human readable price from the store, suitably localised.</returns>
    /// <param name="strID">String holding store product id.</param>
    public abstract string GetProductFormattedPrice(string strID);

    /// <summary>
    /// Returns the currency code for the product.
    /// </summary>
    /// <returns>Currency code from the store.</returns>
    /// <param name="strID">String holding store product id.</param>
    public abstract string GetProductCurrencyCode(string strID);

    /// <summary>
    /// Return the currency symbol for the product in question.
    /// </summary>
    /// <returns>Currency symbol from the store.</returns>
    /// <param name="strID">String holding store product id.</param>
    public abstract string GetProductCurrencySymbol(string strID);

    /// <summary>
    /// Returns date/time of last successful connection to the App Store to validate
    /// products in my public string list with actual data and price levels from the App Store.
    /// </summary>
    /// <returns><b>DateTime</b> containing time of last successful required query in p_psIAPIdList.</returns>
    public System.DateTime GetProductDataTime()
    {
        // Initialised to construction time, so until a sync updates it, this returns the time the
        // manager was created.
        return m_ProductDataTime;
    }

    // Various handlers for messages from native Store code to take action on success/fail.
    public void purchaseFailed(string error)
    {
        // Logs, then passes the native error text through unchanged. Results go to the delegate
        // stored on this instance, m_PurchaseResult, not to the static s_PurchaseEndedDelegate.
        Log(error);

        if (m_PurchaseResult != null)
        {
            m_PurchaseResult(EPurchaseResult.Failed, error);
        }
    }

    public void purchaseCancelled(string error)
    {
        Log(error);

        if (m_PurchaseResult != null)
        {
            m_PurchaseResult(EPurchaseResult.Cancelled, error);
        }
    }

    /// <summary>
    /// Same pattern as the failure handlers: with no delegate stored, the result is only logged.
    /// </summary>
    public void purchaseSuccessful(string result)
    {
        Log(result);

        if (m_PurchaseResult != null)
        {
            m_PurchaseResult(EPurchaseResult.Succeeded, result);
        }
    }

    // Restore callbacks.
    public void restoreTransactionsFailed(string error)
    {
        // Without a stored failure delegate, the error is only logged.
        Log(error);

        if (m_RestoreFailure != null)
        {
            m_RestoreFailure();
        }
    }

    /// <summary>
    /// The native side passes no message here, so an empty string is logged.
    /// </summary>
    public void restoreTransactionsFinished()
    {
        Log(string.Empty);

        if (m_RestoreSuccess != null)
        {
            m_RestoreSuccess();
        }
    }

    /// <summary>
    /// A simple enum to reveal the productData state to the calling Application.
    /// </summary>
    public enum EProductDataState
    {
        /// <summary>
        /// Explicit values keep each state's integer fixed if the members are reordered.
        /// </summary>
        Null          = 0,
        Requested     = 1,
        Available     = 2,
        Updating      = 3,
        Unavailable   = 4,
    }

    /// <summary>
    /// Returns our current product data state for GUI
    /// </summary>
    public EProductDataState GetProductDataState()
    {
        return m_ProductDataState;
    }

    /// <summary>
    /// Starts as Null until a subclass moves it on.
    /// </summary>
    protected EProductDataState m_ProductDataState = EProductDataState.Null;

    /// <summary>
    /// Returns true if I already own a specific PurchaseID. This is currently only supported
    /// on Android -- where the store lets you restore and cache packages between logins.
    /// This should show as Owned in the GUI, and not require an ATM visit.
    /// </summary>
    /// <returns><c>true</c> if owned, otherwise <c>false</c>.</returns>
    /// <param name="purchaseID">The Purchase ID of the store SKU to check.</param>
    public virtual bool IsOwned(string purchaseID)
    {
        // The base answer is false for every id; platforms that track ownership override this.
        return false;
    }
}
