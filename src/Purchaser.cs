using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// 일회성 아이템 결제 예제.
/// </summary>
public class Purchaser : Singleton<Purchaser>, IStoreListener
{
    /// <summary>
    /// One inspector entry per product. productId is registered as the same ID on both the App
    /// Store and Google Play.
    /// </summary>
    [Serializable]
    public class ProductData {
        public string productId;
        public ProductType productType;
        public UnityEvent PurchaseEvent;
    }

    /// <summary>
    /// These are static, so a recreated Purchaser reuses the existing store connection and Start
    /// skips initialization.
    /// </summary>
    private static IStoreController m_StoreController;          // Unity IAP의 주요 구매 시스템
    private static IExtensionProvider m_StoreExtensionProvider; // iOS와 관련된 Apple 확장 시스템을 가져옵니다.

    public ProductData[] productSet;



    private void Start() {
        // IAP 환경 설정. 멤버 변수가 채워지지 않았을 경우 구매 초기화를 진행.
        if (m_StoreController == null) {
            InitializePurchasing();    // 구매 초기화
        }

    }

    /// <summary>
    /// IAP 초기화가 됐는지 테스트
    /// </summary>
    /// <returns>The initialized.</returns>
    private bool IsInitialized() {
        // Both are assigned together in OnInitialized, so this stays false until that callback
        // runs.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    /// <summary>
    /// 초기화 시작
    /// </summary>
    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }

        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);



        for (int i = 0; i < productSet.Length; i++) {
            builder.AddProduct(productSet[i].productId, productSet[i].productType, new IDs() {
                { productSet[i].productId, AppleAppStore.Name },
                { productSet[i].productId, GooglePlay.Name },
            });
        }
        // This is asynchronous. Until OnInitialized runs, the buy methods log or return without
        // buying.
        UnityPurchasing.Initialize(this, builder);      //  Storecontroller 를 초기화하기 위한 비동기 부름 
    }



    #region 구매 함수

    /// <summary>
    /// Buys the product with number.
    /// </summary>
    /// <param name="num">Number.</param>
    public void ItemBuyWithNum(int num) {
        if (!IsInitialized())
            return;

        // An out-of-range index is ignored without any message.
        if (num < 0 || num >= productSet.Length) {
            return;
        }
        BuyProductID(productSet[num].productId);
    }
    /// <summary>
    /// 아이템 숫자로 구매하면서 실행시킬 함수 입력
    /// </summary>
    /// <param name="num">아이템 숫자</param>
    /// <param name="purchaseFunc">Purchase func.</param>
    public void ItemBuyWithNum(int num, Action purchaseFunc) {
        if (!IsInitialized())
            return;

        if (num < 0 || num >= productSet.Length) {
            return;
        }
        // This replaces earlier runtime listeners, so only the latest purchaseFunc runs on
        // success. Listeners set in the inspector are kept.
        productSet[num].PurchaseEvent.RemoveAllListeners();
        productSet[num].PurchaseEvent.AddListener(delegate() {
            purchaseFunc();
        });
        BuyProductID(productSet[num].productId);
    }
    /// <summary>
    /// 아이템 ID
    /// </summary>
    /// <param name="id"></param>
    public void ItemBuyWithId(string id) {
        // An unknown id does nothing. The initialization check happens inside BuyProductID.
        for (int i = 0; i < productSet.Length; i++) {
            if (id == productSet[i].productId) {
                BuyProductID(productSet[i].productId);
                break;
            }
        }
    }
    /// <summary>
    /// 아이템 ID로 구매하면서 실행시킬 함수
    /// </summary>
    /// <param name="id"></param>
    /// <param name="purchaseFunc"></param>
    public void ItemBuyWithId(string id, Action purchaseFunc) {
        for (int i = 0; i < productSet.Length; i++) {
            if (id == productSet[i].productId) {

                // Same as the index version: only the latest purchaseFunc stays attached.
                productSet[i].PurchaseEvent.RemoveAllListeners();
                productSet[i].PurchaseEvent.AddListener(delegate() {

                    purchaseFunc();
                });

                BuyProductID(productSet[i].productId);
                break;
            }
        }
    }
    /// <summary>
    /// 제품 구매
    /// 비동기. 구매 방법의 결과는 ProcessPurchase 또는 OnPurchaseFailed와 같이 호출.
    /// </summary>
    void BuyProductID(string productId)
    {
        // Store exceptions are logged and swallowed, so the caller gets no result either way.
        // Success arrives later through ProcessPurchase.
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                // product is null when the id is not in the configured catalog.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }
    #endregion
    #region 비동기 구매 복원 함수
    /// <summary>
    /// 구매 복원 기능. 관련 정책 때문에 구글에서는 구현할 필요가 없음.
    /// 애플: 구독서비스의 경우 기기 변경시 이미 구매한 기능 복원. **모든 앱에서 구현해야 함.**
    /// </summary>
    public void RestorePurchases() {
        // 초기화가 되지 않았을 경우 return
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // 현재 환경이 iOS 또는 OSX 인지 확인.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {

            Debug.Log("RestorePurchases started ...");

            // Apple 환경을 가져옴.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // 구매한 트렌젝션의 목록을 검색.
            apple.RestoreTransactions((result) => {
                // 트렌젝션의 처리가 완료되면 로그 표시. 실패한 경우는 구매 복원 후 메시지 없음 로그.
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    #endregion


    #region  IStoreListener 를 참조하여, Initialized (초기화) 확인
    /// <summary>
    /// 초기화 성공 시 이벤트
    /// </summary>
    /// <param name="controller">Controller.</param>
    /// <param name="extensions">Extensions.</param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // 유니티 Purchase와 Extension 프로바이더 할당
        Debug.Log("OnInitialized: PASS");
        // Stored statically so later Purchaser instances skip initialization.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

    }
    /// <summary>
    /// 초기화 실패시 처리
    /// </summary>
    /// <param name="error">Error.</param>
    public void OnInitializeFailed(InitializationFailureReason error) {
        // 초기화 실패 처리
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// 성공적으로 구매가 이루어진 경우 호출.
    /// 실제 앱 내에서 구매 처리가 진행되는 함수
    /// </summary>
    /// <returns>The purchase.</returns>
    /// <param name="args">Arguments.</param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        for (int i = 0; i < productSet.Length; i++) {
            if (args.purchasedProduct.definition.id == productSet[i].productId) {
                // GetPersistentEventCount counts only inspector listeners, so this also logs when
                // only a runtime purchaseFunc is attached. Invoke below still runs it.
                if (productSet[i].PurchaseEvent == null
                    || productSet[i].PurchaseEvent.GetPersistentEventCount() == 0) {
                    Debug.Log("완료 시 호출할 함수가 준비되지 않았습니다;");
                }
                productSet[i].PurchaseEvent.Invoke();
                break;
            }
        }
        // Complete tells the store the purchase is finished, so it is not delivered again. A
        // product id missing from productSet is completed too, with no event.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// 구매 실패시 처리
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="failureReason">Failure reason.</param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // Logs the store-specific id, not definition.id.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    #endregion
}
