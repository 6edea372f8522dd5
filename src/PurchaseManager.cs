using UnityEngine;
using UnityEngine.Purchasing;
using System;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

/// <summary>
/// Sells the four hint packs through Unity IAP and grants 5 hints for a finished Unity ad or a
/// closed interstitial.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener {
    public GameObject iapError;
    public GameObject adError;
    public GameObject thanks;
    /// <summary>
    /// Static, so a later instance sees the controller an earlier one received, and Start does not
    /// initialize the store again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    private string adUnitId = "YOUR_AD_UNIT_ID";

    private InterstitialAd interstitial;

    private void Start()  {
        interstitial = new InterstitialAd(adUnitId);

        // Starts the first load. WatchAd can only show the interstitial after this completes and
        // IsLoaded turns true.
        NewInterstitial();

        interstitial.OnAdClosed += AdClosed;

        //If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            //begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Tries a Unity video first, then a loaded interstitial, then the error panel if one is
    /// assigned. Otherwise it only logs.
    /// </summary>
    public void WatchAd()    {
				try {
	        AnalyticsAndAdsAssistant.main.LogAdEvent("bonus", "watch", 0);
				}
				//If there is no AnalyticsAssistant or if chosen analytics solution is not enabled, catch exception and just log it in the console
				catch(NullReferenceException ex) {
					UnityEngine.Debug.Log(ex.Message);
				}

        if (Advertisement.IsReady())        {
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            Advertisement.Show(string.Empty, options); //Default placement
            if (AnalyticsAndAdsAssistant.main != null)
                AnalyticsAndAdsAssistant.main.LogAdEvent("HintAd", "VideoStart", 0);
        }
        else if (interstitial.IsLoaded()){
            if (AnalyticsAndAdsAssistant.main != null)
                AnalyticsAndAdsAssistant.main.LogAdEvent("HintAd", "InterStart", 0);
            interstitial.Show();
        }
        else if(adError != null) {
            if (AnalyticsAndAdsAssistant.main != null)
                AnalyticsAndAdsAssistant.main.LogAdEvent("HintAd", "ErrorStart", 0);
            adError.SetActive(true);
        } else {
            if (AnalyticsAndAdsAssistant.main != null)
                AnalyticsAndAdsAssistant.main.LogAdEvent("HintAd", "Nothing", 0);
        }
    }

    //IAP
    public void InitializePurchasing()
    {
        //if already initialized, don't initialize again
        if (IsInitialized()) {
            // Initialize is asked for only once, since IsInitialized turns true in OnInitialized.
            return;
        }

        //create the builder
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //add all our products
        builder.AddProduct(k100hintsId, ProductType.Consumable, new IDs
        {
            {k100HintsAppleId, AppleAppStore.Name},
            {k100HintsPlayStore, GooglePlay.Name}
        });

        builder.AddProduct(k250hintsId, ProductType.Consumable, new IDs
        {
            {k250HintsAppleId, AppleAppStore.Name},
            {k250HintsPlayStore, GooglePlay.Name}
        });

        builder.AddProduct(k500hintsId, ProductType.Consumable, new IDs
        {
            {k500HintsAppleId, AppleAppStore.Name},
            {k500HintsPlayStore, GooglePlay.Name}
        });

        builder.AddProduct(k1000hintsId, ProductType.Consumable, new IDs
        {
            {k1000HintsAppleId, AppleAppStore.Name},
            {k1000HintsPlayStore, GooglePlay.Name}
        });

        //Do the initialization
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Both are assigned together in OnInitialized, so this stays false until that callback has
    /// run.
    /// </summary>
    private bool IsInitialized()
    {
        //Check that the initial configuration was done and that we have an IAP scheme
        return (m_StoreController != null && m_StoreExtensionProvider != null);
    }

    //define all the ids
    private static string k100hintsId = "hints_100";
    /// <summary>
    /// ProcessPurchase and OnInitialized match against these ids. The hint amount granted is set
    /// per branch in ProcessPurchase and is not derived from the string.
    /// </summary>
    private static string k250hintsId = "hints_250";
    private static string k500hintsId = "hints_500";
    private static string k1000hintsId = "hints_1000";

    //apple app store ids
    private static string k100HintsAppleId = "com.unity3d.test.services.purchasing.consumable";
    private static string k250HintsAppleId = "com.unity3d.test.services.purchasing.consumable";
    private static string k500HintsAppleId = "com.unity3d.test.services.purchasing.consumable";
    private static string k1000HintsAppleId = "com.unity3d.test.services.purchasing.consumable";

    //google play ids
    private static string k100HintsPlayStore = "hints_100";
    private static string k250HintsPlayStore = "hints_250";
    private static string k500HintsPlayStore = "hints_500";
    private static string k1000HintsPlayStore = "hints_1000";

    public void Buy100Hints()
    {
        BuyProductID(k100hintsId);
    }

    public void Buy250Hints()
    {
        BuyProductID(k250hintsId);
    }

    public void Buy500Hints()
    {
        BuyProductID(k500hintsId);
    }

    public void Buy1000Hints()
    {
        BuyProductID(k1000hintsId);
    }

    void BuyProductID(string productId)
    {
        try {
            // Hidden first so a thank-you from an earlier purchase or ad is not showing while this
            // one is pending. ProcessPurchase shows it again.
            thanks.SetActive(false);
            //If the stores throw an unexpected exception, use try..catch to protect my logic here.
            //If Unity Purchasing has been initiliazed
            if (IsInitialized()) {
                //Retrieve the product reference at purchasing system by product id string
                Product product = m_StoreController.products.WithID(productId);

                AnalyticsAndAdsAssistant.main.LogGameEvent("BuyProduct", productId, 0);

                //If the product is found and available to purchase, go ahead!
                if (product != null && product.availableToPurchase) {
                    //... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    m_StoreController.InitiatePurchase(product);
                }
                //Product not found or not available for purchase - display debug log
                else {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            //If stores initialization failed - display debug message
            else {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        //Unknown exception response - display debug messge
        catch (Exception e) {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases()
    {
        //If store initialization failed - display debug message
        if (!IsInitialized())  {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform ==RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions appleExt = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // The result only reports whether the restore ran. Restored transactions come back
            // through ProcessPurchase.
            appleExt.RestoreTransactions((bool result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //callbacks

    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Stored before anything else so IsInitialized is true and the product lookups below have
        // a controller.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        //determines if we have bought some of the hint products
        //if so, marks that a purchase was made
        if (m_StoreController.products.WithID(k100hintsId).hasReceipt) {
            GameModel.Instance.PurchaseMade = true;
        }
        else if (m_StoreController.products.WithID(k250hintsId).hasReceipt) {
            GameModel.Instance.PurchaseMade = true;
        }
        else if (m_StoreController.products.WithID(k500hintsId).hasReceipt) {
            GameModel.Instance.PurchaseMade = true;
        }
        else if (m_StoreController.products.WithID(k1000hintsId).hasReceipt) {
            GameModel.Instance.PurchaseMade = true;
        }

		// Saves after the flag is set so the saved state includes it.
		if(PlayGamesAssistant.main != null) {
			PlayGamesAssistant.main.SaveState();
		}
    }

    public void OnInitializeFailed (InitializationFailureReason error)
    {
        // iapError must be assigned, or this callback throws before the reason is logged.
        iapError.SetActive(true);
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Each known id grants its own amount. For example, hints_250 adds 250 to Hints, sets
    /// PurchaseMade and shows the thank-you panel. Complete is returned for every id, unrecognized
    /// ones included, so no purchase is delivered again at next launch and hints must be granted
    /// before returning.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
    {
        //Test whether the purchase was successful
        if (String.Equals(args.purchasedProduct.definition.id, k100hintsId, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //The consumable item has been successfully purchased, add 100 hints to the player's inventory
            GameModel.Instance.Hints += 100;
      			GameModel.Instance.PurchaseMade = true;

            thanks.SetActive(true);

            AnalyticsAndAdsAssistant.main.LogGameEvent("Bought", k100hintsId, 0);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, k250hintsId, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //The consumable item has been successfully purchased, add 250 hints to the player's inventory
            GameModel.Instance.Hints += 250;
      			GameModel.Instance.PurchaseMade = true;

            thanks.SetActive(true);
            AnalyticsAndAdsAssistant.main.LogGameEvent("Bought", k250hintsId, 0);
            }
        else if (String.Equals(args.purchasedProduct.definition.id, k500hintsId, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //The consumable item has been successfully purchased, add 500 hints to the player's inventory
            GameModel.Instance.Hints += 500;
      			GameModel.Instance.PurchaseMade = true;

            thanks.SetActive(true);
            AnalyticsAndAdsAssistant.main.LogGameEvent("Bought", k500hintsId, 0);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, k1000hintsId, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //The consumable item has been successfully purchased, add 1000 hints to the player's inventory
            GameModel.Instance.Hints += 1000;
      			GameModel.Instance.PurchaseMade = true;

            thanks.SetActive(true);
            AnalyticsAndAdsAssistant.main.LogGameEvent("Bought", k1000hintsId, 0);
        }
        //Or ... an unknown product has been purchased by this user.
        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

		// Runs after the hints are added, so the saved state already holds the new total. It also
		// runs for unrecognized products.
		if(PlayGamesAssistant.main != null) {
			PlayGamesAssistant.main.SaveState();
		}

        //Return a flag indicating whether this product has completely been received, or if the application needs
        //to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
    {
        // Shown for every failure reason, since failureReason is only logged.
        iapError.SetActive(true);

        //purchase failed, log why
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// An interstitial is shown only once, so after it closes it is destroyed and replaced. The
    /// handler goes on the new object because the old subscription goes with the destroyed one.
    /// Every close grants 5 hints.
    /// </summary>
    private void AdClosed(System.Object sender, System.EventArgs e) {
        interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdClosed += AdClosed;
        NewInterstitial();
        GameModel.Instance.Hints += 5;
        thanks.SetActive(true);
				try {
	        AnalyticsAndAdsAssistant.main.LogAdEvent("HintAd", "Inter", 0);
				}
				//If there is no AnalyticsAssistant or if chosen analytics solution is not enabled, catch exception and just log it in the console
				catch(NullReferenceException ex) {
					UnityEngine.Debug.Log(ex.Message);
				}
    }

    //Inter helper
    private void NewInterstitial()
    {
        // Loading is asynchronous, and IsLoaded stays false until the request completes.
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    //Unity helper
    private void HandleShowResult(ShowResult result)
    {
        // Only Finished grants hints, the same 5 as a closed interstitial. Skipped grants nothing,
        // and Failed shows adError when one is assigned.
        switch (result)
        {
            case ShowResult.Finished:
                if (AnalyticsAndAdsAssistant.main != null)
                    AnalyticsAndAdsAssistant.main.LogGameEvent("HintAd", "Success", 0);
                UnityEngine.Debug.Log("The ad was successfully shown.");
                //give hints
                GameModel.Instance.Hints += 5;
                thanks.SetActive(true);
                break;
            case ShowResult.Skipped:
                if (AnalyticsAndAdsAssistant.main != null)
                    AnalyticsAndAdsAssistant.main.LogGameEvent("HintAd", "Skipped", 0);
                UnityEngine.Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                if(adError != null) {
                    adError.SetActive(true);
                }

                if (AnalyticsAndAdsAssistant.main != null)
                    AnalyticsAndAdsAssistant.main.LogGameEvent("HintAd", "Failed", 0);
                UnityEngine.Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
