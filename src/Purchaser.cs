/*
 * Handles in-app purchases through Unity IAP. Start initializes the store once, registering every
 * product from DatabaseItem as consumable. The controller and extension provider are static, so
 * all instances share one store connection. Buy requests only start a purchase and report whether
 * it could start; the actual grant happens later in ProcessPurchase, which adds 100 gold for the
 * gold-100 product and marks every purchase complete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
    public class Purchaser : MonoBehaviour, IStoreListener
    {
     
        /// <summary>
        /// Product id that ProcessPurchase rewards; it has to match a productId registered from
        /// DatabaseItem to be buyable at all.
        /// </summary>
        public string mGold100 = "product_gold_100";

        private static IStoreController m_StoreController; 
        private static IExtensionProvider m_StoreExtensionProvider;
       private static Action<bool> mt;
        public static string kProductIDConsumable =  "consumable";
        public static string kProductIDNonConsumable = "nonconsumable";
        public static string kProductIDSubscription =  "subscription";

        private static string kProductNameAppleSubscription =  "com.unity3d.subscription.new";
        private static string kProductNameGooglePlaySubscription =  "com.unity3d.subscription.original"; 

        void Start()
        {
            // The controller is static, so once one instance has initialized, later Purchaser
            // instances skip initialization.
            if (m_StoreController == null)
            { 
                InitializePurchasing();
            }
      }


        public void InitializePurchasing() 
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

          var allProductList = DatabaseItem.GetAllProducts();
            for (int i = 0; i < allProductList.Count; i++)
            {
                var item = allProductList[i];
                builder.AddProduct(item.productId, ProductType.Consumable);
            }
            // Initialization is asynchronous: the store answers through OnInitialized or
            // OnInitializeFailed on this instance, and buy calls fail until OnInitialized has run.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }



        /// <summary>
        /// The parameterless buy methods use fixed ids that go through the same availability check,
        /// so they proceed only if those ids were registered during initialization.
        /// </summary>
        public void BuyConsumable()
        {
            BuyProductID(kProductIDConsumable, null);
        }
        public void BuyConsumable(string pid, Action<bool> callback)
        {
            BuyProductID(pid, callback);
        }


        public void BuyNonConsumable()
        {
            BuyProductID(kProductIDNonConsumable, null);
        }


        public void BuySubscription()
        {
            BuyProductID(kProductIDSubscription, null);
        }


        /// <summary>
        /// callback(true) means only that the store began the purchase, not that it was paid. It
        /// gets false when the store isn't initialized or the product is unknown or unavailable,
        /// and a null callback is allowed.
        /// </summary>
        void BuyProductID(string productId,Action<bool> callback)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                    if(callback != null) {
                      callback(true);
                    }
                }
                else
                {
                if(callback != null) {
                  callback(false);
                }
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                if(callback != null) {
                  callback(false);
                }
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }



        /// <summary>
        /// Restoring runs only on iPhone and macOS players; restored transactions come back through
        /// ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((result) => {
                    Debug.Log("RestorePurchases continuing: " + result +". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Storing both objects is what makes IsInitialized return true.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
           Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }
      
      /// <summary>
      /// Called by Unity IAP for each completed or restored purchase. Only an exact ordinal match
      /// on mGold100 grants 100 gold to UniversalClass.playerData, and any other product is only
      /// logged. Returning Complete in both cases tells the store the transaction is finished, so
      /// it is not delivered again.
      /// </summary>
      public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        if (String.Equals(args.purchasedProduct.definition.id, mGold100, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            UniversalClass.playerData.gold = UniversalClass.playerData.gold + 100;
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        
        return PurchaseProcessingResult.Complete;
      }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
              Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
