/*
 * Runs the in-game store. While open, it pauses game time, looping sounds and the game status. It
 * loads product data through the store provider if needed, then builds one button per configured
 * item under the gold or diamond pack parent. In-app items go through the provider's purchase
 * callbacks and credit diamonds. Other items swap diamonds for gold locally. Restored purchases
 * credit diamonds as well. Failures show a connection error popup, and closing either popup
 * restores the pause state and pops the menu.
 */
using System;
using BrataRen.ALDATIA;
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Utils;
using BrataRen.Framework.Context;
using Entitas;
using BrataRen.Framework.Services.StoreSystem;

public class StoreMenu : Menu
{
	public Button StoreCloseButton;
	public TextMeshProUGUI TransactionInProgress;
	public TextMeshProUGUI AccessingStore;
	public GameObject Store;
	public StoreItem[] items;
	public Transform goldPackParent;
	public Transform diamondPackParent;

	/// <summary>
	/// Fetched in Start, and fetched again in OnMenuWillAppear if still null, because that can run
	/// before Start.
	/// </summary>
	private IStore storeProvider;
	/// <summary>
	/// Stops the buttons from being built twice when the menu is shown again after products were
	/// already fetched.
	/// </summary>
	private bool isStorePopulated;
	private float lastClick;
	private bool isPaused;
	public GameObject ConnectionErrorPopUp;
	public Button ConnectionErrorCloseButton;
	public Button ConnectionErrorOkButton;
	public GameObject inforBar, logo;
	public GameObject currencyContainer;
	/// <summary>
	/// Holds the game status from before the store paused the game, so TogglePause(false) can
	/// restore it.
	/// </summary>
	private GameStatus previousGameStatus;

	void Start()
	{
		storeProvider = GameServices.GetStore ();

		StoreCloseButton.onClick.AddListener(OnCloseStoreMenuButtonClicked);
		ConnectionErrorCloseButton.onClick.AddListener (OnCloseConnectionErrorMenuButtonClicked);
		ConnectionErrorOkButton.onClick.AddListener (OnCloseConnectionErrorMenuButtonClicked);
	}

	void OnFetchProducts(bool isSuccessful)
	{
		// Hides the "accessing store" overlay on success and on failure; a failed fetch then shows
		// the error popup.
		ToggleAccessingStore (false);
		if (isSuccessful)
		{
			Debug.Log("Fetch successful");

			PopulateStore();

			// Restoring only runs after a successful fetch, since the store must be populated to
			// match product ids.
			storeProvider.RestorePurchases(OnRestorePurchases);
		}
		else
		{
			ConnectionErrorPopUp.SetActive (true);
		}
	}

	/// <summary>
	/// For each restored product, the first item with the same id credits its diamonds, marks the
	/// player as an IAP buyer and hides the banner ad. The break stops a second match for the same
	/// product.
	/// </summary>
	void OnRestorePurchases(bool isSuccessful, Product[] products){
		int i, j;

		for (i = 0; i < products.Length; i++) {
			for (j = 0; j < items.Length; j++) {
				if (products [i].id == items [j].id) {
					GameServices.GetAudioService ().PlayEffect ("purchasesuccessful");

					PlayerUtils.EarnCurrency (items [j].diamonds, Currency.Hard, true);
					AnalyticsUtils.SendEconEarnEvent ("iap", 0, Currency.Hard, items [j].diamonds);
					AnalyticsUtils.SendStoreFunnelEvent ("success", "store_menu", items [j].id);

					PlayerUtils.SetDidIAP (true, true);
					GameServices.GetAdManager ().HideBanner ();

					break;
				}
			}
		}
	}

	private void PopulateStore()
	{
		Debug.Log("Populating store");
		// The item list comes from the shared game context data, replacing the serialized array.
		items = (StoreItem[])Context.GetInstance().GetData("game_context", "store_data");
		Debug.Log("Items length: " + items);
		Debug.Log("Store is populated with " + items.Length + " items");

		GameObject storeItem = Resources.Load<GameObject>("Store/StoreItem");
		GameObject storeItemIAP = Resources.Load<GameObject>("Store/StoreItemIAP");

		Transform parent = null;

		Debug.Log ("Did fetch products: " + GameServices.GetStore().didFetchProducts);

		for (int i = 0; i < GameServices.GetStore ().products.Length; i++) {
			Debug.Log (GameServices.GetStore ().products [i]);
		}
				
		for (int i = 0; i < items.Length; i++)
		{
			Debug.Log (items [i]);

			// A pack type other than these two keeps the parent of the item before it; the first
			// such item gets a null parent.
			switch (items [i].type) {
			case PackType.GoldPack:
				parent = goldPackParent;
				break;
			case PackType.DiamondPack:
				parent = diamondPackParent;
				break;
			}

			if (items [i].isIAP) {
				Debug.Log ("Requested item ID: " + items [i].id + ": " + GameServices.GetStore ().GetProductWithID (items [i].id).HasValue);

				// The price label joins the provider's local price and currency text for that
				// product id.
				items [i].priceText = GameServices.GetStore ().GetProductWithID (items [i].id).Value.localPrice 
					+ " " + GameServices.GetStore ().GetProductWithID (items [i].id).Value.currencyText;

				var item = GameObject.Instantiate (storeItemIAP, parent, false);
				// Both prefabs share one controller that receives the item, the click handler and
				// the item's index.
				item.GetComponent<StoreItemButtonController> ().Initialize (items [i], OnClickBuyItem, i);
			} else {
				var item = GameObject.Instantiate (storeItem, parent, false);
				item.GetComponent<StoreItemButtonController> ().Initialize (items [i], OnClickBuyItem, i);
			}
		}

		isStorePopulated = true;
	}
	
	private void OnClickBuyItem(StoreItem item)
	{
		AnalyticsUtils.SendStoreFunnelEvent ("item_clicked", "store_menu", item.id);

		// In-app items show the transaction overlay until one of the two callbacks hides it. Other
		// items are bought with diamonds straight away.
		if (item.isIAP) {
			ToggleTransactionInProgress(true);
			storeProvider.PurchaseProductWithID(item.id, 
				(Product product) => { return OnIAPItemPurchaseSuccess(product);},
				(StoreError storeError) => { OnIAPItemPurchaseFail(storeError, item.id);});
		} else {
			BuyItem (item);
		}
	}

	private bool OnIAPItemPurchaseSuccess(Product product){
		ToggleTransactionInProgress(false);

		// There is no break here, so every item sharing the purchased id is credited.
		for (int i = 0; i < items.Length; i++) {
			if (items [i].id == product.id) {
				GameServices.GetAudioService ().PlayEffect ("purchasesuccessful");

				PlayerUtils.EarnCurrency (items [i].diamonds, Currency.Hard, true);
				AnalyticsUtils.SendEconEarnEvent ("iap", 0, Currency.Hard, items [i].diamonds);
				AnalyticsUtils.SendStoreFunnelEvent ("success", "store_menu", items [i].id);
				PlayerUtils.SetDidIAP (true, true);
			}
		}

		// Refreshes the logo and info bar now that the player has made a purchase.
		CheckForIAP ();

		return true;
	}

	private void OnIAPItemPurchaseFail(StoreError storeError, string itemID){
		ToggleTransactionInProgress(false);

		// Only a cancelled purchase is logged as "cancel"; every other listed error is logged as
		// "fail".
		switch (storeError) {
		case StoreError.PRODUCTS_NOT_FETCHED:
			AnalyticsUtils.SendStoreFunnelEvent ("fail", "store_menu", itemID);
			break;
		case StoreError.PRODUCT_NOT_AVAILABLE:
			AnalyticsUtils.SendStoreFunnelEvent ("fail", "store_menu", itemID);
			break;
		case StoreError.PURCHASE_CANCELLED:
			AnalyticsUtils.SendStoreFunnelEvent ("cancel", "store_menu", itemID);
			break;
		case StoreError.ALREADY_OWNED:
			AnalyticsUtils.SendStoreFunnelEvent ("fail", "store_menu", itemID);
			break;
		case StoreError.STORE_ERROR:
			AnalyticsUtils.SendStoreFunnelEvent ("fail", "store_menu", itemID);
			break;
		}

		GameServices.GetAudioService().PlayEffect("purchasefailed");

		// The error popup opens for every failure, including a cancel. Closing it also closes the
		// store.
		ConnectionErrorPopUp.SetActive (true);
	}

	private void BuyItem(StoreItem item){
		Debug.Log ("buyitem");

		// Gold is granted only if SpendCurrency reports that the diamond price was paid.
		if (PlayerUtils.SpendCurrency (item.price, Currency.Hard)) {
			PlayerUtils.EarnCurrency (item.gold, Currency.Soft, true);

			AnalyticsUtils.SendEconEarnEvent ("convert", 0, Currency.Soft, item.gold);
			AnalyticsUtils.SendEconSpendEvent ("convert", "diamond", 0, Currency.Hard, item.price);
			GameServices.GetAudioService().PlayEffect("purchasesuccessful");
		}
	}

	void OnCloseStoreMenuButtonClicked()
	{
		GameServices.GetAudioService().PlayEffect("uitap");
		AnalyticsUtils.SendUIEvent ("close", "store_menu");

		// Game time and sounds are restored before the menu is popped.
		if (isPaused) {
			TogglePause (false);
		}
		_menuManager.Pop();
	}

	void OnCloseConnectionErrorMenuButtonClicked()
	{
		ConnectionErrorPopUp.SetActive (false);
		if (isPaused) {
			TogglePause (false);
		}
		_menuManager.Pop();
	}
		
	/// <summary>
	/// The overlay replaces the store, the close button and the currency display, so nothing can be
	/// tapped mid-purchase.
	/// </summary>
	private void ToggleTransactionInProgress(bool value)
	{
		TransactionInProgress.gameObject.SetActive(value);
		StoreCloseButton.gameObject.SetActive(!value);
		Store.SetActive(!value);
		currencyContainer.SetActive (!value);
	}

	private void ToggleAccessingStore(bool value)
	{
		AccessingStore.gameObject.SetActive(value);
		StoreCloseButton.gameObject.SetActive(!value);
		Store.SetActive(!value);
		currencyContainer.SetActive (!value);
	}

	internal override void Present (Action onComplete)
	{
		onComplete ();
	}
	void OnDestroy()
	{
		StoreCloseButton.onClick.RemoveListener(OnCloseStoreMenuButtonClicked);
		ConnectionErrorCloseButton.onClick.RemoveListener (OnCloseConnectionErrorMenuButtonClicked);
		ConnectionErrorOkButton.onClick.RemoveListener (OnCloseConnectionErrorMenuButtonClicked);
	}

	internal override void OnMenuWillAppear ()
	{
		base.OnMenuWillAppear ();

		CheckForIAP ();

		if (!isPaused) {
			// Pausing is guarded by the flag, so a second appearance does not overwrite the saved
			// game status with PAUSED.
			TogglePause(true);
		}

		if (storeProvider == null) {
			storeProvider = GameServices.GetStore ();
		}

		// Products already fetched: the store is built at most once. Otherwise a fetch is
		// requested and OnFetchProducts builds it later.
		if (storeProvider.didFetchProducts)
		{
			Debug.Log("Already fetched, populating the store");
			if (!isStorePopulated)
			{
				PopulateStore();
			}
		}
		else
		{
			Debug.Log("Did not fetch, requesting");
			storeProvider.FetchProducts(OnFetchProducts);
			ToggleAccessingStore(true);
		}
	}

	private void CheckForIAP(){
		if (PlayerUtils.DidIAP ()) {
			logo.SetActive (true);
			inforBar.SetActive (false);
		} else {
			logo.SetActive (false);
			inforBar.SetActive (true);
		}
	}

	internal override void OnMenuWillDisappear ()
	{
		base.OnMenuWillDisappear ();
	}

	/// <summary>
	/// Setting Time.timeScale to 0 stops time-scaled updates. The game status is saved and replaced
	/// only when the shared pool, its game and a status component all exist; unpausing restores it
	/// under the same checks.
	/// </summary>
	private void TogglePause(bool value){
		if (value) {
			GameServices.GetAudioService ().PauseLoopingSounds ();
			Time.timeScale = 0;
			isPaused = true;
			if (Pools.sharedInstance != null) {
				if (Pools.sharedInstance.game != null) {
					if (Pools.sharedInstance.game.hasGameStatus) {
						previousGameStatus = Pools.sharedInstance.game.gameStatus.value;
						Pools.sharedInstance.game.gameStatus.value = GameStatus.PAUSED;
					}
				}
			}
		} else {
			Time.timeScale = 1;
			isPaused = false;
			GameServices.GetAudioService ().UnpauseLoopingSounds();

			if (Pools.sharedInstance != null) {
				if (Pools.sharedInstance.game != null) {
					if (Pools.sharedInstance.game.hasGameStatus) {
						Pools.sharedInstance.game.gameStatus.value = previousGameStatus;
					}
				}
			}
		}
	}

	internal override void OnBackButtonClicked ()
	{
		base.OnBackButtonClicked ();

		// The back key closes the error popup if it is open; otherwise it closes the store. Both
		// paths pop the menu.
		if (ConnectionErrorPopUp.activeSelf) {
			OnCloseConnectionErrorMenuButtonClicked ();
		} else {
			OnCloseStoreMenuButtonClicked ();
		}
	}
}
