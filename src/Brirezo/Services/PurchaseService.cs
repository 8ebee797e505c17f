/*
 * Handles purchases of consumable Google Play products through Unity IAP, with the receipt checked
 * by the game's payment server. Initialize gets product ids from the game server over RPC and
 * registers them with UnityPurchasing, with this object as the store listener. StartPayment keeps
 * one Transaction at a time and starts the store flow after initialization and any pending
 * purchase finish. ProcessPurchase posts the receipt to the server's finish endpoint; on success
 * the purchase is confirmed to the store and the transaction callbacks run. A purchase that
 * arrives with no transaction is still posted and confirmed, but its result reaches no caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Or.Serialization;

namespace Brirezo.Services
{
  public class PurchaseService : MonoBehaviour, IStoreListener
  {
    public delegate void OnCompleteDelegate(JsonObject result);
    public delegate void OnCancelDelegate();
    public delegate void OnErrorDelegate();

    /// <summary>
    /// Compared with finish_status in the server reply; only Success lets a purchase be confirmed.
    /// </summary>
    public enum FinishStatus
    {
      Success = 1,
      Failure = 2,
      Cancel = 3,
    }

    public class Item
    {
      public readonly string productId;
      public readonly int    quantity;
      public readonly int    price;
      public readonly string name;
      public readonly string description;

      /// <summary>
      /// quantity is always 1; the other fields are cast from the server's item dictionary.
      /// </summary>
      public Item(JsonDictionary raw)
      {
        productId   = (string)raw["product_id"];
        quantity    = 1;
        price       = (int)raw["price"];
        name        = (string)raw["name"];
        description = (string)raw["description"];
      }
    }

    /// <summary>
    /// The one purchase in progress and its callbacks; cleared after any one of them runs.
    /// </summary>
    private class Transaction
    {
      public Item item;

      public OnCompleteDelegate onComplete;
      public OnCancelDelegate   onCancel;
      public OnErrorDelegate    onError;

      public Transaction(Item item,
        OnCompleteDelegate onComplete,
        OnCancelDelegate onCancel,
        OnErrorDelegate onError
      )
      {
        this.item = item;
        this.onComplete = onComplete;
        this.onCancel   = onCancel;
        this.onError    = onError;
      }

      ~Transaction()
      {
        item        = null;
        onComplete  = null;
        onCancel    = null;
        onError     = null;
      }
    }

    private IStoreController        storeController;
    /// <summary>
    /// Set in ProcessPurchase and cleared when the purchase is confirmed or fails; new purchases
    /// wait while it is set.
    /// </summary>
    private bool                    isExistingPurchasePending;
    private Transaction             transaction;

    private bool Initialized
    {
      get
      {
        return storeController != null;
      }
    }

    /// <summary>
    /// Each id is registered as a consumable and mapped to the same id on Google Play; in the
    /// editor the fake store UI is used.
    /// </summary>
    private void Initialize(List<string> productIds)
    {
      var module = StandardPurchasingModule.Instance();
      if (Application.isEditor)
      {
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
      }
      var builder = ConfigurationBuilder.Instance(module);

      for (int i = 0; i < productIds.Count; ++i)
      {
        builder.AddProduct(productIds[i], ProductType.Consumable, new IDs(){
          { productIds[i], GooglePlay.Name }
        });
      }

      UnityPurchasing.Initialize(this, builder);
    }

    private void Purchase(string productId, string payload)
    {
      StartCoroutine(InnerPurchase(productId, payload));
    }

    /// <summary>
    /// Waits until OnInitialized has set the controller and no purchase is pending; a product that
    /// is not available to buy is skipped.
    /// </summary>
    private IEnumerator InnerPurchase(string productId, string payload)
    {
      while (!Initialized)
      {
        yield return null;
      }

      while (isExistingPurchasePending)
      {
        yield return null;
      }

      var product = GetAvailableProduct(productId);
      if (null != product)
      {
        storeController.InitiatePurchase(productId, payload);
      }
    }

    /// <summary>
    /// Clears the pending flag and tells the store the consumable has been delivered.
    /// </summary>
    private void CompletePurchase(Product product)
    {
      isExistingPurchasePending = false;
      storeController.ConfirmPendingPurchase(product);
    }

    private Product GetAvailableProduct(string productId)
    {
      var product = storeController.products.WithID(productId);
      return product.availableToPurchase ? product : null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      Debug.Log(error);
    }

    /// <summary>
    /// User cancellation and an unavailable store go to onCancel; every other reason is logged and
    /// goes to onError.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason error)
    {
      isExistingPurchasePending = false;
      switch (error)
      {
        case PurchaseFailureReason.UserCancelled:
        case PurchaseFailureReason.PurchasingUnavailable:
        {
          OnPaymentCancel();
          break;
        }
        case PurchaseFailureReason.ExistingPurchasePending:
        case PurchaseFailureReason.DuplicateTransaction:
        case PurchaseFailureReason.SignatureInvalid:
        case PurchaseFailureReason.PaymentDeclined:
        default:
        {
          Debug.Log(error);
          OnPaymentError();
          break;
        }
      }
    }

    /// <summary>
    /// Outside the editor, returns Pending so the store keeps the purchase until InnerPostFinish
    /// confirms it after the server check; the editor completes it at once.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArg)
    {
      isExistingPurchasePending = true;

      OnCompletePayment(eventArg.purchasedProduct);

      return Application.isEditor ?
        PurchaseProcessingResult.Complete :
        PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Must be run as a coroutine before any purchase can start, since InnerPurchase waits for the
    /// controller it produces.
    /// </summary>
    public IEnumerator Initialize()
    {
      var productIds  = new List<string>();

      yield return GetPurchaseInfo(productIds);
      Initialize(productIds);
    }

    /// <summary>
    /// If the RPC result is null or not a collection, productIds stays empty; null entries are
    /// skipped.
    /// </summary>
    private IEnumerator GetPurchaseInfo(List<string> productIds)
    {
      var engine    = Or.DI.Container.Get<Core.Engine>();
      var rpc       = engine.rpc;
      var response  = rpc.ObtainResponse();
      var list      = MagicShop.ListGooglePlay();

      yield return rpc.CallWait(list, response);

      var result = response.result;
      if (null == result || !result.IsCollection)
      {
        yield break;
      }

      var raws = result.collection;
      for (int i = 0; i < raws.Count; ++i)
      {
        var raw = raws[i];
        if (null != raw)
        {
          productIds.Add((string)raw["product_id"]);
        }
      }
    }

    /// <summary>
    /// The payload joins user id, world id and magic shop id with underscores; user 12, world 3,
    /// shop 7 gives "12_3_7".
    /// </summary>
    public void StartPayment(JsonDictionary item, OnCompleteDelegate onComplete, OnCancelDelegate onCancel, OnErrorDelegate onError)
    {
      var user = Or.DI.Container.Get<UserService>();
      var payload = string.Format("{0}_{1}_{2}", user.userId, user.worldId, item["magic_shop_id"]);

      StartPayment(item, payload, onComplete, onCancel, onError);
    }

    public void StartPayment(JsonDictionary item, string payload, OnCompleteDelegate onComplete, OnCancelDelegate onCancel, OnErrorDelegate onError)
    {
      // Only one purchase at a time: calling again before a callback has run throws.
      if (null != transaction)
      {
        throw new InvalidOperationException("既に購入トランザクションが存在します");
      }

      transaction = new Transaction(new Item(item), onComplete, onCancel, onError);

      Purchase((string)item["product_id"], payload);
    }

    /// <summary>
    /// With no transaction, the purchase is still posted and confirmed, but the result is
    /// discarded.
    /// </summary>
    private void OnCompletePayment(Product product)
    {
      if (null == transaction)
      {
        OnDeferredPayment(product);
        return;
      }

      PostFinish(
        product,
        OnPostSucceed,
        OnPostFailed
      );
    }

    private void OnPostSucceed(JsonObject result)
    {
      if (transaction.onComplete != null)
      {
        transaction.onComplete(result);
      }
      transaction = null;
    }

    private void OnPostFailed(JsonObject result)
    {
      if (transaction.onError != null)
      {
        transaction.onError();
      }
      transaction = null;
    }

    private void OnDeferredPayment(Product product)
    {
      PostFinish(
        product,
        (result) => {},
        (result) => {}
      );
    }

    private void OnPaymentCancel()
    {
      if (null == transaction)
      {
        return;
      }

      if (transaction.onCancel != null)
      {
        transaction.onCancel();
      }
      transaction = null;
    }

    private void OnPaymentError()
    {
      if (null == transaction)
      {
        return;
      }

      if (transaction.onError != null)
      {
        transaction.onError();
      }
      transaction = null;
    }

    private void PostFinish(Product product, Action<JsonObject> onSucceed, Action<JsonObject> onFailed)
    {
      StartCoroutine(InnerPostFinish(product, onSucceed, onFailed));
    }

    private IEnumerator InnerPostFinish(Product product, Action<JsonObject> onSucceed, Action<JsonObject> onFailed)
    {
      // The receipt's Payload field is itself a JSON string, parsed again to reach the json and
      // signature entries.
      var receipt   = Json.Deserialize(product.receipt);
      var payload   = (JsonDictionary)Json.Deserialize((string)receipt["Payload"]);
      // When these keys are missing, fixed literal strings are sent for payload_json and
      // signature.
      var payloadJson = payload.ContainsKey("json") ? (string)payload["json"] : "{\"dummy_key\":\"dummy_value\"}";
      var engine    = Or.DI.Container.Get<Core.Engine>();
      var post  = Security.Request.MakeItems(new Dictionary<string, object>{
        { "platform_id",      engine.user.guestPlatformId },
        { "platform_type_id", ((int)engine.config.general.SERVICE_PLATFORM).ToString() },
        { "secure_token",     engine.user.guestSecureToken },
        { "transaction_id",   product.transactionID },
        { "payload_json",     payloadJson },
        { "signature",        payload.ContainsKey("signature") ? (string)payload["signature"] : "dummy_signature" },
      });
      var url       = Helpers.PathHelper.Combine(
        engine.config.general.LOGIN_URI,
        engine.config.general.PAYMENT_CALLBACK_GOOGLE_PATH,
        "finish"
      );
      var request   = new Net.HttpRequest();

      var response  = string.Empty;
      // Only the success handler stores the body; on failure, response stays empty.
      request.Post(
        url,
        post,
        null,
        (req, res) => {
          response = res.text;
        },
        (req, res) => {
          Debug.Log(res.text);
        }
      );
      request.Request();

      while(!request.isDone)
      {
        yield return null;
      }

      var result = Json.Deserialize(response);
      // The editor skips the status check, so the purchase is confirmed whatever the server
      // replies.
      if (!Application.isEditor)
      {
        // Needs response_status 200 and finish_status Success; otherwise onFailed runs and
        // CompletePurchase is not called, so the store purchase is left unconfirmed.
        if ((int)result["response_status"] != 200 || (int)result["finish_status"] != (int)FinishStatus.Success)
        {
          onFailed(result);
          yield break;
        }
      }

      CompletePurchase(product);
      var adjust = Or.DI.Container.Get<AdjustService>();
      // Tracks the purchase with the product id and the localized price, parsed as a double from
      // its string form.
      adjust.Event_TrackPurchase(Double.Parse(product.metadata.localizedPrice.ToString()), product.definition.id);
      
      onSucceed(result);
    }
  }
}
