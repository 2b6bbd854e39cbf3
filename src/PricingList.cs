/*
 * Tracks one furniture item on the price list and keeps its two UI rows, ProtList and LandList, in
 * step. The count changes through the rows' minus/plus buttons, which mark it as edited and ask
 * the DesignController to recount, and through FurnitureDeleted. Accounting also changes it:
 * unless the user edited the count, it adopts the number of AddTempOne calls since the last
 * recount. It then writes the count and count times price into both rows and returns that total.
 */
using UnityEngine;
using UnityEngine.UI;
public class PricingList
{
    private string _itemID;
    private string _itemName;
    private Sprite _itemIcon;
    private int _amount;
    private float _singlePrice;
    private bool _amountEdited;
    private Transform _protList;
    private Transform _landList;

    /// <summary>
    /// Counts AddTempOne calls since the last Accounting; the constructor's own call starts it at
    /// 1.
    /// </summary>
    private int _tempAmount;

    public string ItemID
    {
        set { _itemID = value; }
        get { return _itemID; }
    }

    public int Amount
    {
        set { _amount = value; }
        get { return _amount; }
    }
    public float SinglePrice
    {
        set { _singlePrice = value; }
        get { return _singlePrice; }
    }
    public bool AmountEdited
    {
        set { _amountEdited = value; }
        get { return _amountEdited; }
    }
    public Transform ProtList
    {
        set { _protList = value; }
        get { return _protList; }
    }
    public Transform LandList
    {
        set { _landList = value; }
        get { return _landList; }
    }
    public string ItemName
    {
        set { _itemName = value; }
        get { return _itemName; }
    }

    public Sprite ItemIcon
    {
        set { _itemIcon = value; }
        get { return _itemIcon; }
    }

    public PricingList(string ID, string itemName,Sprite itemIcon, float singlePrice, Transform protUI, Transform landUI)
    {
        ItemID = ID;
        ItemName = itemName;
        ItemIcon = itemIcon;
        SinglePrice = singlePrice;
        // A zero or negative price falls back to 1200 per item.
        if (SinglePrice <= 0) SinglePrice = 1200;
        ProtList = protUI;
        LandList = landUI;
        Amount = 1;
        AmountEdited = false;

        //set ProtUI
        ProtList.Find("Name").GetComponent<Text>().text = ItemName;
        ProtList.Find("FurnitureIcon/Image").GetComponent<Image>().sprite = ItemIcon;
        // Both rows get the same listeners, so a button in either row changes the one shared
        // Amount.
        ProtList.Find("AmountGroup/NevBtn").GetComponent<Button>().onClick.AddListener(() => { UpdateAmount(-1); });
        ProtList.Find("AmountGroup/AddBtn").GetComponent<Button>().onClick.AddListener(() => { UpdateAmount(1); });

        //set LandUI
        LandList.Find("Name").GetComponent<Text>().text = ItemName;
        LandList.Find("FurnitureIcon/Image").GetComponent<Image>().sprite = ItemIcon;
        LandList.Find("AmountGroup/NevBtn").GetComponent<Button>().onClick.AddListener(() => { UpdateAmount(-1); });
        LandList.Find("AmountGroup/AddBtn").GetComponent<Button>().onClick.AddListener(() => { UpdateAmount(1); });

        // With the count at 1 and Amount at 1, the first Accounting leaves Amount at 1.
        AddTempOne();
    }

    public void AddTempOne()
    {
        _tempAmount++;
    }

    public void UpdateAmount(int amount)//voluntary changes
    {
        // A decrease is ignored only when Amount is already 0.
        if (amount < 0 && Amount == 0) return;

        Amount += amount;
        AmountEdited = true;
        // Each press triggers a full recount through the DesignController found on the
        // ControllerContainer object, so that object must exist in the scene.
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().Accounting();
    }

    public void FurnitureDeleted()
    {
        // Once the user has set the amount by hand, deletions no longer lower it.
        if (AmountEdited) return;//do not change if edited
        Amount--;
    }


    /***
     * 更新价目单
     */
    public float Accounting()//automatic allocation of prices
    {
        float totalPrice = 0;
        // Example: Amount 1, not edited, and three AddTempOne calls since the last recount make
        // Amount 3. With no calls the count is 0 and Amount keeps any decrements from
        // FurnitureDeleted. The count resets on every recount.
        if (!AmountEdited && Amount != _tempAmount && _tempAmount!=0) Amount = _tempAmount;
        _tempAmount = 0;

        // Example: Amount 3 at 1200 gives 3600, which is written as text to both rows.
        totalPrice = Amount * SinglePrice;

        //update Amount in ProtList
        ProtList.Find("AmountGroup/Amount").GetComponent<Text>().text = Amount + "";

        //update Amount in LandList
        LandList.Find("AmountGroup/Amount").GetComponent<Text>().text = Amount + "";

        //update Price in ProtList
        ProtList.Find("Price").GetComponent<Text>().text = totalPrice + "";

        //update Price in LandList
        LandList.Find("Price").GetComponent<Text>().text = totalPrice + "";

        return totalPrice;
    }
}
