/*
 * Sells catalog items either for in-game virtual currency through PlayFab or for real money
 * through Unity IAP, with Google Play receipts checked by PlayFab. On enable it publishes a
 * locally saved catalog, then subscribes to the PlayFab manager's store contract, login and
 * payload streams. Each login refetches the PlayFab catalog, saves it and rebuilds Unity IAP from
 * its in-app items; OnInitialized then copies localized prices into the catalog. A real-money
 * purchase goes through InitiatePurchase, then ProcessPurchase, which returns Pending until
 * validation succeeds, confirms the transaction and asks PlayFab for a new payload. The payload
 * change runs the stored success callback. _processingItems, _restoredItems and
 * IsProcessingPurchase are the shared state that keeps a receipt from being handled twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using SyvaNix.SomethingIO.UI;
using com.adjust.sdk;
using DevToDev;
using I2.Loc;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace SyvaNix.SomethingIO.Cloud
{
  public class StoreController : MonoBehaviour, IStoreListener
  {
    /// <summary>
    /// Name of the CloudScript function that GrantUserItems runs on PlayFab.
    /// </summary>
    private const string GRANT_ITEMS_TO_USER = "grantUserItems";
    /// <summary>
    /// Sent with the catalog request and with every virtual-currency purchase, so both must use the
    /// same catalog version.
    /// </summary>
    [SerializeField] private string _catalogVersion;
    /// <summary>
    /// When set, OnInitialized logs title, type, description and price of every Unity IAP product.
    /// </summary>
    [SerializeField] private bool _debugLogProducts;

    private IStoreController _storeCore;
    private IExtensionProvider _storeExtensionProvider;
    private CrossPlatformValidator _validator;
    /// <summary>
    /// Ids whose receipts are being validated. ProcessPurchase completes a second delivery of an id
    /// found here without validating it again. The id is removed after a successful grant or when
    /// the item is already owned.
    /// </summary>
    private List<string> _processingItems;
    /// <summary>
    /// Ids whose receipt PlayFab reported as already used. ProcessPurchase completes them at once,
    /// and the product success handler skips revenue tracking for them and removes them.
    /// </summary>
    private List<string> _restoredItems;
    /// <summary>
    /// Purchase data of the real-money purchase in progress. Its OnSuccess runs on the next payload
    /// change. OnPurchaseFailed clears it.
    /// </summary>
    private PurchaseData _purchaseDataForRealMoney;

    /// <summary>
    /// UpdateCatalog changes this list in place and never assigns a new Value.
    /// </summary>
    private readonly ReactiveProperty<List<ItemPreview>> _catalog = new ReactiveProperty<List<ItemPreview>>();
    private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

    private bool IsProcessingPurchase { get; set; }

    /// <summary>
    /// Both fields are set together in OnInitialized and cleared together in GetCatalogItems.
    /// </summary>
    private bool IsInitialized => _storeCore != null && _storeExtensionProvider != null;

    private CPlayFabManager _playFab;
    private ISerializerPlugin JsonSerializer => PluginManager.GetPlugin<ISerializerPlugin>(PluginContract.PlayFab_Serializer);

    private CStoreController _contract;

    /// <summary>
    /// True only for a non-consumable in-app item that is already in the PlayFab inventory. Unknown
    /// ids, consumables and virtual-currency items give false. For example, a non-consumable id
    /// present in UserInventory.Items returns true.
    /// </summary>
    private bool IsPurchased(string itemId)
    {
      ItemPreview i = GetItemPreview(itemId);

      if (i == null)
        return false;

      ItemInstance instance = _playFab.UserInventory.Items.Find(item => item.ItemId == itemId);

      if (i.IsInAppPurchase)
        return !i.IsConsumable && instance != null;

      Product product = GetProduct(itemId);

      return false;
    }

    /// <summary>
    /// Created here so they exist before any Unity IAP callback can reach ProcessPurchase.
    /// </summary>
    private void Awake()
    {
      _processingItems = new List<string>();
      _restoredItems = new List<string>();
    }


    /// <summary>
    /// The saved catalog is published before the await, but the subscriptions below only start once
    /// CPlayFabManager has been resolved.
    /// </summary>
    private async void OnEnable()
    {
      _catalog.Value = SaveSystem.LoadCatalog() ?? new List<ItemPreview>();
      _playFab = await App.Common.ResolveAsync<CPlayFabManager>();

      _contract = _playFab.Store;
      _contract.CatalogItems = new ReadOnlyReactiveProperty<List<ItemPreview>>(_catalog);

      // A non-empty saved catalog marks the catalog as ready before any login has fetched a fresh
      // one.
      if (_catalog.Value.Count > 0)
        _contract.CatalogIsInitialized.Value = true;

      _contract.PurchaseItem
        .Subscribe(PurchaseItem)
        .AddTo(_lifeTimeDisposables);

      _contract.RestorePurchases
        .Subscribe(r => { RestorePurchases(); })
        .AddTo(_lifeTimeDisposables);

      _playFab.OnLogin
        .Subscribe((r) => { GetCatalogItems(); })
        .AddTo(_lifeTimeDisposables);

      _playFab.Payload
        .Subscribe(info => { OnPayloadChangedEventHandler(); })
        .AddTo(_lifeTimeDisposables);
    }

    /// <summary>
    /// Clear disposes the subscriptions but leaves the container usable, so the next OnEnable can
    /// add to it again.
    /// </summary>
    private void OnDisable()
    {
      _lifeTimeDisposables.Clear();
    }

    /// <summary>
    /// Both purchase paths execute UpdatePayload on success, so a payload change is the point where
    /// a validated real-money purchase reports success. Before IAP is initialized the handler does
    /// nothing.
    /// </summary>
    private void OnPayloadChangedEventHandler()
    {
      if (!IsInitialized || _contract.CatalogItems == null)
        return;

      UpdateStorePrices();

      if (_purchaseDataForRealMoney != null)
      {
        _purchaseDataForRealMoney.OnSuccess?.Invoke();
        _purchaseDataForRealMoney = null;
      }

      ClosePopup();
    }

    /// <summary>
    /// Clearing the IAP fields lets InitializeUnityPurchasing pass its IsInitialized guard and
    /// rebuild products from the new catalog. If the catalog is null, both ready flags stay false.
    /// </summary>
    private void GetCatalogItems()
    {
      _storeCore = null;
      _storeExtensionProvider = null;

      _contract.CatalogIsInitialized.Value = false;
      _contract.UnityIAPIsInitialized.Value = false;

      PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest() { CatalogVersion = _catalogVersion },
        result =>
        {
          if (result.Catalog == null)
          {
            Debug.LogError(
              $"CATALOG {_catalogVersion} is NULL! Please check name and catalog on PlayFab.");
            return;
          }

          UpdateCatalog(result.Catalog);
          _contract.CatalogItems = new ReadOnlyReactiveProperty<List<ItemPreview>>(_catalog);
          _contract.CatalogIsInitialized.Value = true;

          InitializeUnityPurchasing();
        },
        error => Debug.LogError(error.GenerateErrorReport()));
    }

    /// <summary>
    /// Replaces the catalog contents with previews of the PlayFab items and saves them, so the next
    /// OnEnable can publish them before login.
    /// </summary>
    private void UpdateCatalog(List<CatalogItem> originalCatalog)
    {
      _catalog.Value.Clear();

      foreach (CatalogItem ci in originalCatalog)
      {
        _catalog.Value.Add(new ItemPreview(ci));
      }

      SaveSystem.SaveCatalog(_catalog.Value);
    }

    private void ClosePopup()
    {
      var uiManager = App.Common.Resolve<CUIManager>();
      uiManager.ClosePopup.Execute();
    }

    /// <summary>
    /// Starts a purchase from the contract. It refuses while a real-money receipt is being
    /// processed and shows an info popup when PlayFab is not logged in. Otherwise it opens the
    /// loading popup, which each outcome path below closes.
    /// </summary>
    private void PurchaseItem(PurchaseData purchaseData)
    {
      if (IsProcessingPurchase)
      {
        Debug.LogWarning("Processing purchase! Can't start new purchase.");
        return;
      }

      var uiManager = App.Common.Resolve<CUIManager>();

      if (!_playFab.IsLogged)
      {
        PopupData pd = new PopupData()
        {
          okButtonAction = ClosePopup,
          informationMessage = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_NO_INTERNET_CONNECTION")
        };

        uiManager.ShowInfoPopup.Execute(pd);
        return;
      }

      uiManager.ShowPopup.Execute(PopupType.LoadingProcess);

      // Virtual-currency items are bought on PlayFab directly, and success is reported here rather
      // than through the payload handler.
      if (!purchaseData.ItemPreview.IsInAppPurchase)
      {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
          {
            ItemId = purchaseData.ItemPreview.ItemId,
            StoreId = purchaseData.ItemPreview.StoreId,
            VirtualCurrency = purchaseData.ItemPreview.VirtualCurrencyName,
            Price = purchaseData.ItemPreview.VirtualCurrencyPrice,
            CatalogVersion = _catalogVersion
          },
          result =>
          {
            Debug.Log("PlayFab. Successfully purchased item!");

            _playFab.UpdatePayload.Execute();
            purchaseData.OnSuccess?.Invoke();
            uiManager.ClosePopup.Execute();
          },
          error =>
          {
            Debug.LogError(error.GenerateErrorReport());

            purchaseData.OnError?.Invoke();
            uiManager.ClosePopup.Execute();
          });

        return;
      }

      // Real-money items need Unity IAP to be initialized first.
      if (_storeCore == null)
      {
        Debug.LogWarning("STORE CORE IS NULL!");
        return;
      }

      Product product = _storeCore.products.WithID(purchaseData.ItemPreview.ItemId);

      if (product != null && product.availableToPurchase)
      {
        Debug.Log($"Purchasing product asynchronously: {product.definition.id}");

        _storeCore.InitiatePurchase(product);
        // The result arrives later in ProcessPurchase or OnPurchaseFailed. OnSuccess waits for the
        // payload change.
        _purchaseDataForRealMoney = purchaseData;
        return;
      }

      Debug.LogError($"Purchasing failed. ItemId: {purchaseData.ItemPreview.ItemId}");
      uiManager.ClosePopup.Execute();
    }

    /// <summary>
    /// Registers each in-app catalog item with its ItemId as the product id. For example, a
    /// consumable catalog item becomes ProductType.Consumable, and any other becomes NonConsumable.
    /// </summary>
    private void InitializeUnityPurchasing()
    {
      if (IsInitialized)
        return;

      ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

      List<ItemPreview> iap = _catalog.Value.FindAll(i => i.IsInAppPurchase);

      foreach (ItemPreview p in iap)
      {
        builder.AddProduct(p.ItemId, p.IsConsumable ? ProductType.Consumable : ProductType.NonConsumable);
      }

      UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Unity IAP success callback. It stores the controller and extensions, which makes
    /// IsInitialized true, and fills localized prices before announcing readiness.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      _storeCore = controller;
      _storeExtensionProvider = extensions;
      UpdateStorePrices();

      _contract.UnityIAPIsInitialized.Value = true;

      if (!_debugLogProducts)
        return;

      foreach (Product p in controller.products.all)
      {
        Debug.Log(
          $"{p.metadata.localizedTitle}, {p.definition.type}, {p.metadata.localizedDescription}, {p.metadata.localizedPriceString}");
      }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      _contract.UnityIAPIsInitialized.Value = false;
      Debug.LogError($"OnInitializeFailed InitializationFailureReason:{error}");
    }

    /// <summary>
    /// Returns Complete for null purchases, empty receipts, ids already in progress, restored ids
    /// and non-consumables already owned. Otherwise it starts validation and returns Pending, so
    /// Unity IAP holds the transaction until ConfirmPendingPurchase is called in the success
    /// handler or in the ReceiptAlreadyUsed branch.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
      // Resets the busy flag and closes the loading popup on every early exit.
      Action exit = () =>
      {
        IsProcessingPurchase = false;
        ClosePopup();
      };

      if (e?.purchasedProduct == null)
      {
        exit();

        Debug.Log("Null information! Skip this product.");
        return PurchaseProcessingResult.Complete;
      }

      Product product = e.purchasedProduct;
      string itemId = product.definition.id;

      Dictionary<string, string> dict = GetReceiptData(product);

      // The Unity receipt JSON is read as a string map whose Payload entry holds the
      // store-specific receipt.
      if (!dict.ContainsKey("Payload") || string.IsNullOrEmpty(dict["Payload"]))
      {
        exit();

        Debug.Log("Product receipt is empty. Skip.");
        return PurchaseProcessingResult.Complete;
      }

      if (_processingItems.Contains(itemId))
      {
        exit();

        Debug.Log($"Already processing item.");
        return PurchaseProcessingResult.Complete;
      }

      if (_restoredItems.Contains(itemId))
      {
        exit();

        Debug.Log("Item is restored.");
        return PurchaseProcessingResult.Complete;
      }

      IsProcessingPurchase = true;

      _processingItems.Add(itemId);

      Debug.Log($"PRODUCT ID: {product.definition.id}, TYPE: {product.definition.type}");

      if (IsPurchased(itemId))
      {
        Debug.Log("Product id contains in inventory, already purchased!");

        _processingItems.Remove(itemId);

        IsProcessingPurchase = false;
        // Confirming tells Unity IAP to stop delivering a purchase the inventory already holds.
        _storeCore.ConfirmPendingPurchase(product);
        ClosePopup();
        return PurchaseProcessingResult.Complete;
      }

      ValidateReceipt(product,
        item => { OnPurchaseItemEventHandler(item); },
        OnPurchaseErrorEventHandler);

      return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Dropping the stored purchase data keeps a later payload change from reporting this purchase
    /// as a success.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
      Debug.LogError(
        $"OnPurchaseFailed: FAIL. Product: '{i.definition.storeSpecificId}', PurchaseFailureReason: {p}");

      _purchaseDataForRealMoney = null;

      ClosePopup();
      IsProcessingPurchase = false;
    }

    private void RestorePurchases()
    {
      if (!IsInitialized)
      {
        Debug.LogWarning("Store not initialized!");
        return;
      }

      App.Common.Resolve<CUIManager>().ShowPopup.Execute(PopupType.LoadingProcess);
    }

    /// <summary>
    /// Completion shared by both success paths. It frees the id and the busy flag, then asks
    /// PlayFab for a new payload, which leads to OnPayloadChangedEventHandler.
    /// </summary>
    private void OnPurchaseItemEventHandler(ItemPreview ip,
      IEnumerable<ItemInstance> purchasedItems = null, Action onSuccess = null)
    {
      _processingItems.Remove(ip.ItemId);

      IsProcessingPurchase = false;

      Debug.Log($"Success! Purchased item: {ip.ItemId}");

      _playFab.UpdatePayload.Execute();
    }

    /// <summary>
    /// Confirms the pending transaction after validation or a restore grant. Only bundles bought
    /// now, not restored ones, are tracked. The revenue is VirtualCurrencyPrice / 100 in USD, so
    /// 199 is reported as 1.99.
    /// </summary>
    private void OnPurchaseItemEventHandler(Product product,
      IEnumerable<ItemInstance> items = null)
    {
      ItemPreview preview = GetItemPreview(product.definition.id);

      OnPurchaseItemEventHandler(preview, items, null);

      _storeCore.ConfirmPendingPurchase(product);

      if (preview.IsBundle && !_restoredItems.Contains(product.definition.id))
      {
        AdjustEvent adjustEvent = new AdjustEvent(GetComponent<AdjustController>().InAppTokenAndroid);

        adjustEvent.setRevenue(preview.VirtualCurrencyPrice / 100f, "USD");
        adjustEvent.setTransactionId(product.transactionID);

        Adjust.trackEvent(adjustEvent);

        DevToDev.Analytics.RealPayment(product.transactionID, (float)product.metadata.localizedPrice,
          product.definition.id, product.metadata.isoCurrencyCode);
      }
      else
      {
        _restoredItems.Remove(product.definition.id);
      }
    }

    /// <summary>
    /// InvalidReceipt and ReceiptCancelled only reset state. ReceiptAlreadyUsed marks the id as
    /// restored and confirms the transaction. If the inventory lacks the item, it is granted
    /// through CloudScript, and the grant result goes through the product success handler. Other
    /// error codes are only logged.
    /// </summary>
    private void OnPurchaseErrorEventHandler(PlayFabError error, Product product = null)
    {
      Debug.Log($"Purchase error report: {error.GenerateErrorReport()}");

      switch (error.Error)
      {
        case PlayFabErrorCode.InvalidReceipt:
          Debug.LogError("OnPurchaseItem error: Invalid receipt.");

          IsProcessingPurchase = false;
          ClosePopup();
          break;
        case PlayFabErrorCode.ReceiptCancelled:
          Debug.LogError("OnPurchaseItem error: Receipt cancelled.");

          IsProcessingPurchase = false;
          ClosePopup();
          break;
        case PlayFabErrorCode.ReceiptAlreadyUsed:
          Debug.Log($"Receipt already used. Product id: {product?.definition.id}");

          if (product != null)
          {
            _restoredItems.Add(product.definition.id);

            IsProcessingPurchase = false;
            _storeCore.ConfirmPendingPurchase(product);

            if (!_playFab.UserInventory.Items.Exists(i => i.ItemId == product.definition.id))
            {
              Debug.Log("Item not found in inventory! Start restore process.");

              GrantUserItem(product.definition.id,
                items => { OnPurchaseItemEventHandler(product, items); },
                grantError => { OnPurchaseErrorEventHandler(grantError, product); });
            }
          }

          break;
      }
    }

    private void OnRestorePurchasesEventHandler(bool success)
    {
      Debug.Log($"RESTORE PURCHASES PROCESS TRIGGERED. STATUS: {success.ToString()}");

      ClosePopup();
    }

    private void ValidateReceipt(Product p,
      Action<Product> onSuccess, Action<PlayFabError, Product> onError)
    {
      ValidateGooglePlayReceipt(p, onSuccess, onError);
    }

    /// <summary>
    /// For Google Play the Payload is itself JSON with "json" and "signature" fields, and PlayFab
    /// needs both together with the price from GetPrice.
    /// </summary>
    private void ValidateGooglePlayReceipt(Product p, Action<Product> onSuccess,
      Action<PlayFabError, Product> onError)
    {
      string receipt = GetReceipt(p);

      if (string.IsNullOrEmpty(receipt))
      {
        Debug.LogWarning("Validate GooglePlay receipt. Is empty!");
        return;
      }

      Dictionary<string, object> dict = JsonSerializer.DeserializeObject<Dictionary<string, object>>(receipt);

      string receiptJson = (string)dict["json"];
      string signature = (string)dict["signature"];

      PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest()
        {
          CurrencyCode = p.metadata.isoCurrencyCode,
          PurchasePrice = (uint)GetPrice(p),
          ReceiptJson = receiptJson,
          Signature = signature
        }, result => { onSuccess?.Invoke(p); },
        error => { onError?.Invoke(error, p); });
    }

    /// <summary>
    /// Sends the whole Payload string as ReceiptData, with the same price and currency values as
    /// the Google Play variant.
    /// </summary>
    private void ValidateIOSReceipt(Product p, Action<Product> onSuccess, Action<PlayFabError, Product> onError)
    {
      PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest()
        {
          CurrencyCode = p.metadata.isoCurrencyCode,
          PurchasePrice = GetPrice(p),
          ReceiptData = GetReceipt(p)
        }, result => { onSuccess?.Invoke(p); },
        error => { onError?.Invoke(error, p); });
    }

    /// <summary>
    /// An empty id returns without calling either callback.
    /// </summary>
    private void GrantUserItem(string itemId, Action<IEnumerable<ItemInstance>> onSuccess,
      Action<PlayFabError> onError)
    {
      if (string.IsNullOrEmpty(itemId))
        return;

      GrantUserItems(new[] { itemId }, onSuccess, onError);
    }

    /// <summary>
    /// Sends the ids as CloudScriptArgs JSON to the CloudScript function. Empty input or no login
    /// returns silently, and neither callback runs.
    /// </summary>
    private void GrantUserItems(IEnumerable<string> itemIds, Action<IEnumerable<ItemInstance>> onSuccess,
      Action<PlayFabError> onError)
    {
      if (itemIds == null || !itemIds.Any() || !_playFab.IsLogged)
        return;

      string idsJson = JsonConvert.SerializeObject(new CloudScriptArgs<IEnumerable<string>>(itemIds));

      PlayFabClientAPI.ExecuteCloudScript<IEnumerable<ItemInstance>>(new ExecuteCloudScriptRequest()
      {
        FunctionName = GRANT_ITEMS_TO_USER,
        FunctionParameter = idsJson,
        GeneratePlayStreamEvent = true
      }, result =>
      {
        // Serializing FunctionResult and deserializing it again turns the untyped CloudScript
        // result into ItemInstance objects.
        string publisherExecutionResultJson = JsonSerializer.SerializeObject(result.FunctionResult);
        var items = JsonSerializer.DeserializeObject<IEnumerable<ItemInstance>>(publisherExecutionResultJson);

        Debug.Log($"Successfully granted items.");
        onSuccess?.Invoke(items);
      }, error => { onError?.Invoke(error); });
    }

    /// <summary>
    /// Returns null until Unity IAP is initialized.
    /// </summary>
    private Product GetProduct(string itemId)
    {
      if (!IsInitialized)
        return null;

      Product p = _storeCore.products.WithID(itemId);

      return p;
    }

    /// <summary>
    /// Returns the store-specific receipt, or an empty string when Payload is missing.
    /// </summary>
    private string GetReceipt(Product p)
    {
      Dictionary<string, string> dict = GetReceiptData(p);

      if (dict != null && dict.ContainsKey("Payload"))
        return dict["Payload"];

      return string.Empty;
    }

    private Dictionary<string, string> GetReceiptData(Product product)
    {
      return JsonSerializer.DeserializeObject<Dictionary<string, string>>(product.receipt);
    }

    /// <summary>
    /// Linear search by ItemId that returns the first match. Null, empty or unknown ids give null.
    /// </summary>
    private ItemPreview GetItemPreview(string itemId)
    {
      if (string.IsNullOrEmpty(itemId))
        return null;

      ItemPreview preview = _catalog.Value.Find(ip => ip.ItemId == itemId);

      return preview;
    }

    /// <summary>
    /// Turns the decimal price into an integer by removing the invariant-culture decimal point. For
    /// example, 4.99 becomes "4.99", then "499", then 499. A null product gives 0.
    /// </summary>
    private int GetPrice(Product p)
    {
      if (p == null)
        return 0;

      return int.Parse(
        p.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture).Replace(".", "")
      );
    }

    /// <summary>
    /// Copies each Unity IAP price string into the catalog preview with the same id. Products that
    /// cannot be bought show "NOT AVAILABLE".
    /// </summary>
    private void UpdateStorePrices()
    {
      foreach (Product product in _storeCore.products.all)
      {
        GetItemPreview(product.definition.id).LocalizedPrice =
          product.availableToPurchase ? product.metadata.localizedPriceString : "NOT AVAILABLE";
      }
    }
  }
}
