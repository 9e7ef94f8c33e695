/*
 * Shop entry for either a levelled upgrade, whose price doubles with each level, or a single-price
 * item such as a coin pack. A purchase needs a touch followed by a release within half a second.
 * Buy then charges coins and raises the level, and either applies the item through UserData or
 * hands coin packs to PurchasesManager. The consume events from GoogleIABManager reach
 * PurchaseSuccesful, which grants the pack, and PurchaseEnded, which clears the item lock and the
 * global input lock.
 */
using UnityEngine;
using System.Collections;

public class ItemController : MenuButton
{
    #region Public Variables
    /// <summary>
    /// Zero or less makes this a single-price item; above zero, the item is levelled up to this
    /// value.
    /// </summary>
    public int ItemMaxLevel;
    public int Count;
    public Renderer[] Markers;
    public TextMesh CounterText;
    public GameObject marker;
    public EItemType itemType;
    public bool IsLocked;
    public int Cost;
    #endregion

    #region Private Variables
    private TextMesh PriceText;
    private int itemLevel = 1;
    #endregion

    #region Public Functions
    #endregion
    #region Private Functions
    #endregion

    #region Virtual Functions
    // Use this for initialization
    private static bool eventSet = false;
    void Start()
    {
        transform.FindChild("shop_active_bar").renderer.enabled = false;
        Transform price = transform.FindChild("InfoPrice");
        if (price != null)
        {
            PriceText = price.GetComponent<TextMesh>();
        }
        // eventSet is static, so the grant and error handlers are subscribed once across all
        // instances. The PurchaseEnded handlers below are added by every instance.
        if (!eventSet)
        {
            GoogleIABManager.consumePurchaseSucceededEvent += PurchaseSuccesful;
            GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
            eventSet = true;
        }
        GoogleIABManager.consumePurchaseSucceededEvent += PurchaseEnded;
        GoogleIABManager.consumePurchaseFailedEvent += PurchaseEnded;
        Debug.Log("Buying event add");
        // Prepare runs first so that SetItemlevel gets the level stored in UserData rather than
        // the default of 1.
        Prepare();
        SetItemlevel(itemLevel);

    }

    /// <summary>
    /// The two overloads match the two event signatures. Either outcome of a consume clears this
    /// item's lock and the input manager's global lock.
    /// </summary>
    private void PurchaseEnded(string obj)
    {
        Debug.Log("Unlock");
        IsLocked = false;
        Locked = false;
        TalvemexInputManager.UnlockAllItems();
    }

    private void PurchaseEnded(GooglePurchase obj)
    {
        Debug.Log("Unlock");
        IsLocked = false;
        Locked = false;
        TalvemexInputManager.UnlockAllItems();
    }

    void GoogleIABManager_consumePurchaseFailedEvent(string obj)
    {
        Debug.Log("Consume error: " + obj);
    }

    void PurchaseSuccesful(GooglePurchase trans)
    {
        Debug.Log("Bought: " + trans.productId);

        // A product id not listed here grants nothing, but the data is still saved and refreshed.
        switch (trans.productId)
        {
            case "robot15k":
                UserData.UseItem(EItemType.EIT_COINPACK_1, 0);
                break;
            case "robot80k":
                UserData.UseItem(EItemType.EIT_COINPACK_2, 0);
                break;
            case "robot200k":
                UserData.UseItem(EItemType.EIT_COINPACK_3, 0);
                break;
            case "robot500k":
                UserData.UseItem(EItemType.EIT_COINPACK_4, 0);
                break;
        }

        UserData.Save();
		SingletonBehaviour<MenuAchivments>.Instance.setAchivments();
        Prepare();
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void SetItemlevel(int level)
    {
        if (ItemMaxLevel > 0)
        {
            // Example with ItemMaxLevel 3: a request for 5 becomes 3, which locks the item and
            // lights the active bar, while -1 becomes 0.
            itemLevel = Mathf.Clamp(level, 0, ItemMaxLevel);
            if (itemLevel == ItemMaxLevel)
            {
                IsLocked = true;
                transform.FindChild("shop_active_bar").renderer.enabled = true;
                if (PriceText != null)
                {
                    PriceText.text = string.Empty;
                }
            }
            else
            {
                if (PriceText != null)
                {
                    // Shows Cost times two to the power of the current level. For example, Cost
                    // 100 at level 2 shows 400, the same price Buy charges.
                    PriceText.text = string.Empty + Cost * Mathf.Pow(2, itemLevel);

                }
            }
        }
        else
        {
            if (PriceText != null)
            {
                PriceText.text = string.Empty + Cost;
            }
            // Unlevelled items keep the raw level, and any level above zero counts as bought and
            // shows the active bar.
            itemLevel = level;
            if (itemLevel > 0)
            {
                transform.FindChild("shop_active_bar").renderer.enabled = true;
            }
        }
        for (int i = 0; i < Markers.Length; i++)
        {

            // Markers follow the requested level rather than the clamped itemLevel; level 2 lights
            // the first two markers.
            if (i < level)
            {
                Markers[i].enabled = true;
            }
            else
            { Markers[i].enabled = false; }
        }
    }

    #endregion
    public override void OnTouch()
    {
        Debug.Log("Islocked? " + IsLocked);
        // This only raises TouchBegin; the purchase itself waits for OnTouchEnd.
        if (IsLocked) return;
        Debug.Log("Not locked");
        TouchBegin = true;
        StartCoroutine(WaitToCancel());

    }
    bool TouchBegin = false;
    public override void OnTouchEnd()
    {
        Debug.Log("IsTouchBegin? " + TouchBegin);
        if (TouchBegin)
        {
            base.OnTouchEnd();
            TouchBegin = false;
            Buy();
        }
    }

    /// <summary>
    /// Clears TouchBegin half a second after a touch, so a release after that buys nothing.
    /// </summary>
    IEnumerator WaitToCancel()
    {
        yield return new WaitForSeconds(0.5f);

        TouchBegin = false;
    }
    private void Buy()
    {
        Debug.Log("buy Enter");
        // The price uses the level before the purchase. A levelled item with Cost 50 at level 1
        // costs 100.
        int price = ItemMaxLevel > 0 ? Cost * (int)Mathf.Pow(2, itemLevel) : Cost;
        if (price > UserData.coins || IsLocked)
        {
            return;
        }

        Debug.Log("buy process");
        // Raising the level here also relocks the item when it reaches ItemMaxLevel, before the
        // full-upgrade check compares against it.
        SetItemlevel(itemLevel + 1);
        if (itemType == EItemType.EIT_ENERGY || itemType == EItemType.EIT_MULTIPLIER || itemType == EItemType.EIT_BONUSLEVEL)
        {
            SingletonBehaviour<ScoreScript>.Instance.AchivmentOnUpgrade();
            if (itemLevel == ItemMaxLevel)
            {
                SingletonBehaviour<ScoreScript>.Instance.AchivmentOnFullUpgrade();
            }

        }
        UserData.coins -= price;
        Debug.Log("Buying1: " + ((int)itemType - 2000));
        // Coin packs go to PurchasesManager, while every other item is applied, saved and reloaded
        // at once.
        if (itemType == EItemType.EIT_COINPACK_1 || itemType == EItemType.EIT_COINPACK_2 || itemType == EItemType.EIT_COINPACK_3 || itemType == EItemType.EIT_COINPACK_4)
        {
            Debug.Log("Buying2: " + ((int)itemType - 2000));
            PurchasesManager.I.Buy(itemType);
        }
        else
        {
            UserData.UseItem(itemType, itemLevel);
            UserData.Save();
			SingletonBehaviour<MenuAchivments>.Instance.setAchivments();
            Prepare();
        }

        MenuManager.playSound(ESoundType.EST_NEXT);


    }
    private void Prepare()
    {

        // Reloads UserData before reading, so itemLevel holds the stored level rather than the one
        // SetItemlevel just set.
        UserData.Load();
        itemLevel = UserData.GetItemLevel(itemType);

        if (CounterText != null)
        {
            CounterText.text = itemLevel.ToString();

        }

    }
}
