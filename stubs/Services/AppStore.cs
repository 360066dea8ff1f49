// Stand-in for the app store (billing): offers the game's IAP store items as products and answers on a
// later frame. Unpaid: a purchase is cancelled and nothing is owned, unless a test's own call marks it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrataRen.ALDATIA;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.StoreSystem;

public class AppStore : IStore, IProvider
{
    /// <summary>Set only by a test's own call.</summary>
    public readonly HashSet<string> paid = new HashSet<string>(), owned = new HashSet<string>();

    public bool didFetchProducts { get; private set; }
    public Product[] products { get; private set; } = new Product[0];

    public void Awake() { }
    public void Start() { }
    public void Destroy() { }

    public void FetchProducts(Action<bool> onComplete)
    {
        Network.Later(() =>
        {
            var items = (StoreItem[])Context.Context.GetInstance().GetData("game_context", "store_data");
            products = items.Where(i => i.isIAP).Select(i => new Product
            {
                id = i.id,
                localPrice = (i.price / 100m).ToString("0.00", CultureInfo.InvariantCulture),
                currencyText = "USD"
            }).ToArray();
            didFetchProducts = true;
            onComplete(true);
        });
    }

    public void RestorePurchases(Action<bool, Product[]> onComplete)
    {
        Network.Later(() => onComplete(didFetchProducts, products.Where(p => owned.Contains(p.id)).ToArray()));
    }

    public Product? GetProductWithID(string id)
    {
        foreach (var p in products) if (p.id == id) return p;
        return null;
    }

    public void PurchaseProductWithID(string id, Func<Product, bool> onSuccess, Action<StoreError> onFail)
    {
        Network.Later(() =>
        {
            Product? product = GetProductWithID(id);
            if (!didFetchProducts) onFail(StoreError.PRODUCTS_NOT_FETCHED);
            else if (product == null) onFail(StoreError.PRODUCT_NOT_AVAILABLE);
            else if (!paid.Contains(id)) onFail(StoreError.PURCHASE_CANCELLED);
            else onSuccess(product.Value);
        });
    }
}
