/*
 * Holds one item's data (ID, name, tag, level, points, ability, speed and custom color) and drives
 * the widgets that show it. These widgets are a sprite, a name label, and clicked, selected and
 * frame objects that are toggled on and off. Each widget can be assigned directly or looked up by
 * child name under the slot. On Start the slot finds the ItemSlotRoot on its grandparent, and a
 * click passes only itemID to that root. The item name is stored both in a field and on the label,
 * and it is read back from the label.
 */
using UnityEngine;

public class ItemSlot : MonoBehaviour {
	
	public ItemSlotRoot itemSlotRoot;   //컨트롤러
	
	public int itemID;
	public string itemName;
	public string itemTag;
	public int itemLevel;
	public int itemKpoint;
	public int itemAbility;
	public float itemSpeed;
	public UISprite itemSprite;
	public UILabel itemNameLabel;
	public GameObject selectedObj;
	public GameObject clickedObj;
	public GameObject[] defaultFrame;
	public GameObject selectColorObj;
	public GameObject colorFrame;
	

	public bool isClicked; 
	public bool isSelected;
	
	/// <summary>
	/// Stays -1 until SetCustomColorIndex assigns a value.
	/// </summary>
	public int customColorIndex = -1;
    public bool isCustomColor;

	public string itemSpriteObjName = "ItemSprite";
	public string itemLabelObjName = "ItemLabel";	
	public string clickedObjName = "ClickedSprite";
	public string selectedObjName = "SelectedSprite";
	
	public virtual int GetItemID()
	{
		return itemID;
	}
	
	public virtual void SetItemID(int itemID)
	{
		this.itemID = itemID;
	}	
	
	public virtual string GetItemName()
	{
		// Reads the label rather than the itemName field, so an empty label gives null even when
		// the field was set.
		if( !string.IsNullOrEmpty( itemNameLabel.text ) )  return itemNameLabel.text; 
		SMDebug.Log("ItemName is null");
		return null;
	}	
	
	public virtual void SetItemName(string itemName)
	{
		// A null or empty name is logged and leaves both the field and the label unchanged.
		if( !string.IsNullOrEmpty( itemName ) ) { 
			this.itemName = itemName;
			itemNameLabel.text = itemName;
			return;
		}
		SMDebug.Log("ItemName is null");
	}
	
	public virtual string GetItemTag()
	{
		return itemTag;
	}	
	
	public virtual void SetItemTag(string tag)
	{
		itemTag = tag;
	}	
	
	public virtual int GetItemLevel()
	{
		return itemLevel;
	}	
	
	public virtual void SetItemLevel(int level)
	{
		itemLevel = level;
	}
	
	public virtual int GetItemKpoint()
	{
		return itemKpoint;
	}	
	
	public virtual  void SetItemKpoint(int kpoint)
	{
		itemKpoint = kpoint;
	}		
	
	public virtual int GetItemAbility()
	{
		return itemAbility;
	}	
	
	public virtual  void SetItemAbility(int ability)
	{
		itemAbility = ability;
	}	
	
	public virtual float GetItemSpeed()
	{
		return itemSpeed;
	}	
	
	public virtual  void SetItemSpeed(float speed)
	{
		itemSpeed = speed;
	}	
	
	/**
	 Image
	 */
	
	public virtual void SetItemImage(string  spriteName)
	{
		if( !string.IsNullOrEmpty( spriteName ) ) itemSprite.spriteName = spriteName;   
	}
	
	public virtual UISprite GetItemSprite()
	{
		return itemSprite;
	}	
	
	public virtual void SetItemSprite(string spriteName)
	{
		if( !string.IsNullOrEmpty( spriteName ) ) {
			// The argument is the name of a child object under this slot. If no such child exists,
			// the lookup fails with an exception instead of being logged.
			itemSprite = (UISprite)transform.FindChild(spriteName).GetComponent(typeof(UISprite)); return; 
			// 플레이어 ItemSlot 하위에 있는 ItemSprite 존재해야됨.
		}    
	}	

	public virtual void SetItemSprite(GameObject spriteObj)   {
		if(spriteObj != null ) itemSprite = (UISprite)spriteObj.GetComponent(typeof(UISprite));
		else SMDebug.Log("Error : Sprite is null");
	}	

	public virtual GameObject GetClickedObj()
	{
		return clickedObj;
	}	

	public virtual void SetClickedObj(string  spriteName)
	{
		if( !string.IsNullOrEmpty( spriteName ) ) clickedObj = transform.FindChild(spriteName).gameObject;          
	}	
	
	public virtual void SetClickedObj(GameObject spriteObj)
	{
		if(spriteObj != null ) clickedObj = spriteObj;
		else SMDebug.Log("Error : Sprite is null");
	}	
	
	public virtual void SetClicked(bool clicked)
	{
		isClicked = clicked;
		// clickedObj must already be assigned, by the inspector or a SetClickedObj overload,
		// before this is called; SetSelected below has the same need for selectedObj.
		clickedObj.active = clicked;
	}

	public virtual GameObject GetSelectedObj()
	{
		return selectedObj;
	}	

	public virtual void SetSelectedObj(string  spriteName)
	{
		if( !string.IsNullOrEmpty( spriteName ) ) selectedObj = transform.FindChild(spriteName).gameObject;          
	}	
	
	public virtual void SetSelectedObj(GameObject spriteObj)
	{
		if(spriteObj != null ) selectedObj = spriteObj;
		else SMDebug.Log("Error : Sprite is null");
	}	
	
	public virtual void SetSelected(bool selected)
	{
		isSelected = selected;
		selectedObj.active = selected;
	}	
	
	
	/**
	 * CustomColor
	 */
	
	public virtual void SetCustomColor(bool isCustomColor)
	{
		this.isCustomColor = isCustomColor;
	}	
	
	public virtual void SetCustomColorIndex(int index)
	{
		customColorIndex = index;
	}	
	
	public virtual int GetCustomColorIndex()
	{
		return customColorIndex;
	}
	
	public virtual void SetDefaultFrame(bool isActive)
	{
		// Every entry of defaultFrame must be non-null here.
		for(int i=0; i<defaultFrame.Length; i++) { defaultFrame[i].active = isActive; }	   
	}	
	
	public virtual void SetColorFrame(bool isActive)
	{
		colorFrame.active = isActive;
	}	
	
	/**
	 Label
	 */
	
	public virtual UILabel GetItemLabel()
	{
		return itemNameLabel;
	}	
	
	public virtual void SetItemLabel(string labelName)
	{
		if( !string.IsNullOrEmpty( labelName ) ) itemNameLabel = (UILabel)transform.FindChild(labelName).gameObject.GetComponent(typeof(UILabel));   
	}	
	

	public virtual void SetItemLabel(GameObject labelObj)   {
	  if(labelObj != null ) itemNameLabel = (UILabel)labelObj.GetComponent(typeof(UILabel));
	  else SMDebug.Log("Error : Label is null");
	}

	public virtual GameObject GetSelectColorObj()
	{
		return selectColorObj;
	}	
	
	//-----------------------------
	public virtual void Start () 
	{
		// The root is taken from the grandparent, so the slot must sit exactly two levels below
		// the ItemSlotRoot object in the hierarchy.
		itemSlotRoot = (ItemSlotRoot)transform.parent.parent.GetComponent(typeof(ItemSlotRoot));
		if(itemSlotRoot == null ) SMDebug.Log("Cannot Found ItemSlotRoot!!");
	}

	public virtual void Update () 
	{
	}
	
	public virtual void OnClick()
	{
		// Relies on itemSlotRoot having been found in Start.
		itemSlotRoot.OnItemClick(itemID);
	}
}
