public partial class Shop : UIDialogBase
{
	/// <summary>
	/// Template card that is cloned once per listed store entry; its rect width sets the horizontal
	/// spacing and its scale is copied onto every clone.
	/// </summary>
	public UnityEngine.GameObject __go_scroll;
	public UnityEngine.GameObject __go_content;
	public UnityEngine.GameObject __go_item;
	public UnityEngine.GameObject __go_loading;
	public UnityEngine.Transform __tr_toggle_group;
	public UnityEngine.UI.Image[] __img_cloud;
	/// <summary>
	/// RectTransform of the scroll area. Update uses it as the reference frame and width for hiding
	/// off-screen cards.
	/// </summary>
	private UnityEngine.RectTransform rectTransform;
	/// <summary>
	/// Tab toggles in child order. Toggle i handles label id i + 1.
	/// </summary>
	private UnityEngine.UI.Toggle[] toggle;
	/// <summary>
	/// Seconds since the last visibility pass. Update runs a pass once this exceeds 0.1 and then
	/// resets it.
	/// </summary>
	private float updateDelay;
	/// <summary>
	/// Label whose cards are listed. toggle_disable keeps it current, so OnEnable reopens the last
	/// tab the player chose.
	/// </summary>
	public int focusLabelId = 1;
	/// <summary>
	/// Cards built by toggle_disable, in layout order, that Update shows or hides.
	/// </summary>
	public System.Collections.Generic.List<UnityEngine.GameObject> elemList = new System.Collections.Generic.List<UnityEngine.GameObject>();
	public static Shop instance = null;
	/// <summary>
	/// Gives each toggle a TabItem with index i + 1 that calls select, and marks the tab matching
	/// focusLabelId as selected. It then hides every "New" badge until select recomputes them.
	/// </summary>
	private void Awake()
	{
		instance = this;
		Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_SHOP");
		rectTransform = __go_scroll.GetComponent<UnityEngine.RectTransform>();
		toggle = __tr_toggle_group.GetComponentsInChildren<UnityEngine.UI.Toggle>();
		for (int i = 0; i < toggle.Length; i++)
		{
			TabItem tab = toggle[i].gameObject.AddComponent<TabItem>();
			tab.index = i + 1;
			tab.selectCallback = select;
			if (tab.index == focusLabelId)
			{
				tab.selected();
			}
		}
		for (int i = 0; i < toggle.Length; i++)
		{
			toggle[i].transform.FindChild("New").gameObject.SetActive(false);
		}
		cloudTween();
	}
	/// <summary>
	/// Rebuilds the list each time the dialog is shown, because the player's level and holdings may
	/// have changed since it was last open.
	/// </summary>
	public void OnEnable()
	{
		select(focusLabelId);
	}
	/// <summary>
	/// Called on enable and from each TabItem. It hides the content behind the loading indicator,
	/// recomputes the per-tab badges, then rebuilds the cards for lableId.
	/// </summary>
	private void select(int lableId)
	{
		__go_content.SetActive(false);
		__go_loading.SetActive(true);
		// Label ids 1 to 5 are scanned, so toggle must hold at least five entries or toggle[label
		// - 1] goes out of range. Each badge is cleared, then one qualifying store entry per label
		// is enough to show it, hence the break.
		if (UserData.instance.newShopItem)
		{
			System.Collections.Generic.Dictionary<int, entity.StoreVo> stores = libs.core.BaseEntity<entity.StoreVo>.list;
			for (int label = 1; label <= 5; label++)
			{
				toggle[label - 1].transform.FindChild("New").gameObject.SetActive(false);
				foreach (entity.StoreVo store in stores.Values)
				{
					if (label != store.lableId)
					{
						continue;
					}
					if (store.typeId == 2)
					{
						// For example, at level 6 the cap is 6 * 2 + 2 = 14, so owning 13 of this
						// building shows the badge and owning 14 does not.
						if (UserData.instance.level >= 6 && UserData.instance.level * 2 + 2 > UserData.instance.buildNum(store.itemId))
						{
							toggle[label - 1].transform.FindChild("New").gameObject.SetActive(true);
							break;
						}
					}
					else if (store.typeId == 3)
					{
						entity.ItemVo item = Conf.item(store.itemId);
						if (UserData.instance.level >= item.unlock && UserData.instance.itemNum(store.itemId) < 3)
						{
							toggle[label - 1].transform.FindChild("New").gameObject.SetActive(true);
							break;
						}
					}
					else if (store.typeId == 5 || store.typeId == 7 || store.typeId == 8)
					{
						// For types 5, 7 and 8, only the unlock level is checked here; the owned
						// count does not matter.
						entity.BuildVo build = Conf.build(store.itemId);
						if (UserData.instance.level >= build.unlock)
						{
							toggle[label - 1].transform.FindChild("New").gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < toggle.Length; i++)
			{
				toggle[i].transform.FindChild("New").gameObject.SetActive(false);
			}
		}
		toggle_disable(lableId);
	}
	private void Update()
	{
		// A card is hidden once its x in the scroll's local space is more than one scroll width
		// from the pivot. For example, with a width of 800, a card at local x 900 is deactivated.
		if (updateDelay > 0.1f)
		{
			updateDelay = 0f;
			for (int i = 0; i < elemList.Count; i++)
			{
				bool visible = UnityEngine.Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x) < rectTransform.rect.width;
				if (visible != elemList[i].activeSelf)
				{
					elemList[i].SetActive(visible);
				}
			}
		}
		updateDelay += UnityEngine.Time.deltaTime;
	}
	private void evt_hide_window(UnityEngine.GameObject go, string args)
	{
		int step = UserData.instance.step;
		// While the guide step equals any of these values, a close press is ignored.
		if (step == 100703 || step == 101503 || step == 101703 || step == 101606 || step == 101607 || step == 101903 || step == 101103 || step == 104703 || step == 104903)
		{
			return;
		}
		__go_content.SetActive(false);
		evt_hide_dialog(go, args);
	}
	/// <summary>
	/// Rebuilds the card row for labelId: it records the label, tells Guide, destroys the old
	/// cards, sorts this label's store entries into shown and sold out, then lays them out left to
	/// right.
	/// </summary>
	private void toggle_disable(int labelId)
	{
		focusLabelId = labelId;
		Guide.instance.SelectShopLabel(labelId);
		System.Collections.Generic.Dictionary<int, entity.StoreVo> stores = libs.core.BaseEntity<entity.StoreVo>.list;
		// Cleared before the old cards are destroyed, so Update never reads cards that are about
		// to go away.
		elemList.Clear();
		// Destroy is deferred until the end of the frame, so childCount does not shrink while this
		// loop runs.
		for (int i = 0; i < __go_content.transform.childCount; i++)
		{
			UnityEngine.Object.Destroy(__go_content.transform.GetChild(i).gameObject);
		}
		System.Collections.Generic.Dictionary<int, entity.StoreVo> shown = new System.Collections.Generic.Dictionary<int, entity.StoreVo>();
		System.Collections.Generic.Dictionary<int, entity.StoreVo> soldOut = new System.Collections.Generic.Dictionary<int, entity.StoreVo>();
		// Only the first locked entry met in store order is shown, as a preview. Later locked
		// entries of this label are left out.
		bool lockedShown = false;
		foreach (int key in stores.Keys)
		{
			entity.StoreVo store = stores[key];
			if (focusLabelId != store.lableId || store.typeId <= 0)
			{
				continue;
			}
			bool isSoldOut = false;
			// Types 7 and 8 read the build's increment mode. In mode "n" the entry is sold out
			// once the owned count reaches the number of increment levels; in mode "s" it is sold
			// out after one is owned.
			if (store.typeId == 7 || store.typeId == 8)
			{
				string mode = Conf.build(store.itemId).increment["mode"].ToString();
				if (mode.Equals("n") && UserData.instance.buildNum(store.itemId) >= Conf.build(store.itemId).increment["level"].Count)
				{
					isSoldOut = true;
				}
				else if (mode.Equals("s") && UserData.instance.buildNum(store.itemId) > 0)
				{
					isSoldOut = true;
				}
			}
			if (store.typeId == 6 && UserData.instance.petNum(store.itemId) >= 5)
			{
				isSoldOut = true;
			}
			if (isSoldOut)
			{
				soldOut.Add(key, store);
			}
			else if (store.typeId == 4)
			{
				// Only the type 4 entry whose itemId equals master + 6001 is listed. For example,
				// master 3 lists only itemId 6004.
				if (Build.instance.master + 6000 + 1 == store.itemId)
				{
					shown.Add(key, store);
				}
			}
			else if (store.typeId == 3)
			{
				entity.ItemVo item = Conf.item(store.itemId);
				// Items use the same rule as their badge: unlocked, and fewer than 3 held. They
				// never get the locked preview.
				if (UserData.instance.level >= item.unlock && UserData.instance.itemNum(store.itemId) < 3)
				{
					shown.Add(key, store);
				}
			}
			else
			{
				// Types not named in either branch below are never locked, so they are always
				// listed.
				bool locked = false;
				if (store.typeId == 1 || store.typeId == 6)
				{
					entity.RoleVo role = Conf.role(store.itemId);
					if (role.unlock > UserData.instance.level)
					{
						locked = true;
					}
				}
				else if (store.typeId == 2 || store.typeId == 4 || store.typeId == 5 || store.typeId == 7 || store.typeId == 8 || store.typeId == 9)
				{
					entity.BuildVo build = Conf.build(store.itemId);
					if (build.unlock > UserData.instance.level)
					{
						locked = true;
					}
				}
				if (locked && !lockedShown)
				{
					locked = false;
					lockedShown = true;
				}
				if (!locked)
				{
					shown.Add(key, store);
				}
			}
		}
		// Sold-out entries are added after all others, so they are laid out at the end of the row.
		foreach (int key in soldOut.Keys)
		{
			shown.Add(key, soldOut[key]);
		}
		float itemWidth = __go_item.GetComponent<UnityEngine.RectTransform>().rect.width;
		// The content width is the card width times the count. For example, 7 cards 200 wide give
		// 1400.
		__go_content.GetComponent<UnityEngine.RectTransform>().sizeDelta = new UnityEngine.Vector2(itemWidth * shown.Count, 0f);
		int index = 0;
		foreach (int key in shown.Keys)
		{
			UnityEngine.GameObject elem = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(__go_item);
			elem.name = key.ToString();
			elem.GetComponent<ShopItem>().setData(key);
			// SetParent keeps world transforms, so the local position and scale are set
			// afterwards.
			elem.transform.SetParent(__go_content.transform);
			elem.transform.localPosition = new UnityEngine.Vector3(itemWidth * index, 0f, 0f);
			elem.transform.localScale = __go_item.transform.localScale;
			index++;
			elemList.Add(elem);
		}
		__go_loading.SetActive(false);
		__go_content.SetActive(true);
	}
}
