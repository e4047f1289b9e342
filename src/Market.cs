/*
 * Runs a market dialog with a listings tab and a sell tab, talking to the server through Recv.send
 * with op codes 4001 to 4004. display fetches one category's listings, builds a row per listing
 * and hides rows outside the scroll view in Update; clicking a row opens a buy confirmation, and
 * buy then updates gold and inventory and reloads the same category. On the sell tab, myItemList
 * lays out the inventory in a three-column grid, setSell prefills the chosen item, and evt_itemUp
 * posts the listing. refreshMyList reloads the player's own listings into mylist, and update shows
 * them in level-gated slots, where clicking a slot withdraws it through evt_itemDown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using entity;
using common;
using libs.util;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Market : UIDialogBase{

  /// <summary>
  /// Set in Awake; MarketMyItem reaches evt_itemDown through it.
  /// </summary>
  public static Market instance = null;
  public Transform __tr_toggle_group;
  public Toggle[] __btn_menu;
  public Button __btn_search;
  public Text __txt_keyword;
  public GameObject __go_list_scroll;
  public GameObject __go_list_item;
  public GameObject __go_list_content;
  public GameObject __go_item_scroll;
  public GameObject __go_item_item;
  public GameObject __go_item_content;
  public GameObject __go_list;
  public GameObject __go_sell;
  public Image __img_icon;
  public InputField __txt_price;
  public Text __txt_fees;
  public Text __txt_num;
  public Toggle[] __btn_time;
  public Button __btn_add;
  public Button __btn_duce;
  public Button __btn_submit;
  public GameObject __go_loading;
  public GameObject __go_tips;

  /// <summary>
  /// Slot i unlocks at level i*10, so slot 0 is open from level 0.
  /// </summary>
  public  GameObject[] __go_items;

  /// <summary>
  /// True while the matching button is held; Update keeps stepping itemNum until release.
  /// </summary>
  private bool add = false;
  private bool reduce = false;
  private int itemNum = 0;
  /// <summary>
  /// updateDelay counts time since the last repeat step; updateDelay2 spaces the row-visibility
  /// pass to about every 0.1 s.
  /// </summary>
  private float updateDelay = 0;
  private float updateDelay2 = 0;
  private RectTransform rectTransform;

  /// <summary>
  /// Kept so a purchase can reload the category the player was viewing.
  /// </summary>
  private string selectType;
  private int focusLabelId = 1;
  private int total;
  /// <summary>
  /// Repeat interval in seconds for held buttons; it starts at 0.3 and shrinks each frame.
  /// </summary>
  private float step = 0.3f;

  /// <summary>
  /// Listing id to row object for the rows of the current category, walked by the visibility pass
  /// in Update.
  /// </summary>
  private Dictionary<string,GameObject> elemList = new Dictionary<string,GameObject>();
  public int itemId = 0;
  /// <summary>
  /// Own listings in reply order, each keyed by listing id; slot i of __go_items shows entry i.
  /// </summary>
  private List<KeyValuePair<int, JsonData>> mylist = new List<KeyValuePair<int, JsonData>>();
  private Dictionary<int, StorageItem> myitem = new Dictionary<int, StorageItem>();
  /// <summary>
  /// Hours, since MarketListItem multiplies the expire field by 3600 to get seconds; selectExpire
  /// replaces it with the pressed time toggle's object name.
  /// </summary>
  private string expire = "3";

  void Awake () {
    instance = this;
    Util.o(__btn_close).press(evt_hide_dialog,"UI_DIALOG_MARKET");
    Util.o(__btn_submit).press(evt_itemUp);
    // Tabs are numbered from 1; select returns early for the id already focused, so only a change
    // of tab swaps panels and reloads.
    Toggle[] lableArray = __tr_toggle_group.GetComponentsInChildren<Toggle>();
    for(int i=0;i<lableArray.Length;i++){
      TabItem tabItem=lableArray[i].gameObject.AddComponent<TabItem>();
      tabItem.index = i+1;
      tabItem.selectCallback = select;
      if(tabItem.index == focusLabelId){
        tabItem.selected();
      }
    }
    for(int i=0;i<__btn_menu.Length;i++){
      // Each menu toggle is renamed to its 1-based index, and selectMenu sends that name as the
      // category type, matching the display("1") call at the end of Awake.
      __btn_menu[i].name = (i+1).ToString();
      EventTriggerListener.Get(__btn_menu[i].transform).onClick = selectMenu;
    }
    for(int i=0;i<__btn_time.Length;i++){
      EventTriggerListener.Get(__btn_time[i].transform).onClick = selectExpire;
    }
    __img_icon.gameObject.SetActive(false);
    __txt_price.text = "1";
    __txt_fees.text = "0";
    __txt_num.text = "1";
    rectTransform = __go_list_scroll.GetComponent<RectTransform>();
    EventTriggerListener.Get(__btn_add.gameObject).onDown = _=>{
      // One step happens at once on press, capped at the owned count; a value above the owned
      // count is pulled down to it, e.g. owning 5 with itemNum 7 gives 5.
      itemNum = itemNum >= UserData.instance.itemNum(itemId)  ? UserData.instance.itemNum(itemId) : itemNum +1;
      add = true;
      // Resetting the timer and interval makes each press start slow.
      updateDelay = 0;
      step = 0.3f;
    };
    EventTriggerListener.Get(__btn_add.gameObject).onUp = _=>{
      add = false;
      updateDelay = 0;
      step = 0.3f;
    };
    EventTriggerListener.Get(__btn_duce.gameObject).onDown = _=>{
      // The quantity never goes below 1.
      itemNum = itemNum <= 1 ? 1 : itemNum -1;
      reduce = true;
      updateDelay = 0;
      step = 0.3f;
    };
    EventTriggerListener.Get(__btn_duce.gameObject).onUp = _=>{
      reduce = false;
      updateDelay = 0;
      step = 0.3f;
    };
    display("1");
  }

  void Update(){
    // While a button is held, step drops by 0.01 per frame down to 0.03, so repeats speed up the
    // longer it is held; the shown number is only written while a button is held.
    if(updateDelay > step){
      updateDelay = 0;
      if(add){
        itemNum = itemNum >= UserData.instance.itemNum(itemId) ? UserData.instance.itemNum(itemId) : itemNum +1;
      }
      if(reduce){
        itemNum = itemNum <= 1 ?  1 : itemNum -1;
      }
    }
    if(add||reduce){
      step = step < 0.03f ? 0.03f : step-0.01f;
      updateDelay += Time.deltaTime;
      __txt_num.text = itemNum.ToString();
    }
    try{
      // A row counts as visible when its local y distance from the scroll rect's pivot is below
      // the view height; others are deactivated to save rendering.
      if(updateDelay2 > 0.1f){
        updateDelay2 = 0;
          //循环取的list子元素
          foreach(string key in elemList.Keys){
            GameObject elem = elemList[key];
            //判断子元素是否在可视范围
            bool isInVis = Mathf.Abs(rectTransform.InverseTransformPoint(elem.transform.position).y) < rectTransform.rect.height ;
            //如果子元素状态跟判断条件不符合
            if(isInVis != elem.activeSelf){
              //设置子元素状态
              elem.SetActive(isInVis);
            }
          }
      }
      updateDelay2 += Time.deltaTime;
    } catch ( MissingReferenceException e ){
      // A row destroyed while still listed raises this; the pass is dropped for that frame and
      // retried later.
      Debug.LogWarning("e: "+ e);
    }
  }

  private void selectMenu(GameObject go){
    display(go.name);
  }

  private void selectExpire(GameObject go){
    expire = go.name;
  }

  private void select(int lableId){
    if(focusLabelId==lableId){
      return;
    }
    if(lableId == 1){
      __go_list.SetActive(true);
      __go_sell.SetActive(false);
      refreshMyList();
    } else {
      __go_list.SetActive(false);
      __go_sell.SetActive(true);
      refreshMyList();
      myItemList();
    }
    focusLabelId = lableId;
  }

  private void display(string type){
    selectType = type;
    Dictionary<string,string> map = new Dictionary<string,string>();
    map.Add("perpage","100");
    map.Add("page", "1");
    map.Add("type", type);
    map.Add("uid", "-1");
    // The spinner stays on until a 4004 reply arrives.
    __go_loading.SetActive(true);
    __go_tips.SetActive(false);
    elemList.Clear();
    Recv.send(4004, Json.encode(map),res=>{
      for(int i=0;i<res.Length;i++){
        Parse rs = Json.parse(res[i]);
        // A reply can bundle several messages; only the first 4004 message is used.
        if(rs.op.Equals("4004")){
          // Old rows are destroyed only when the reply arrives, so the previous list stays visible
          // while loading; rows an overlapping reply added go too.
          for(int xx=0;xx<__go_list_content.transform.childCount;xx++){
            Destroy(__go_list_content.transform.GetChild(xx).gameObject);
          }
          elemList.Clear();
          // When the list field is not an object, the tips panel shows and no rows are built.
          if(!rs.msg["list"].IsObject){
            __go_tips.SetActive(true);
          } else {
            float item_height = __go_list_item.GetComponent<RectTransform>().rect.height;
            // Content height is row height times listing count, e.g. 100 px rows and 4 listings
            // give 400 with rows at y 0, -100, -200 and -300.
            __go_list_content.GetComponent<RectTransform>().sizeDelta = new Vector2( 0,item_height * rs.msg["list"].Count);
            int n = 0;
            foreach(string key in rs.msg["list"].Inst_Object.Keys){
              GameObject go = Instantiate(__go_list_item) as GameObject;
              go.SetActive(true);
              MarketListItem ct = go.GetComponent<MarketListItem>();
              ct.setData(key, rs.msg["list"][key]);
              go.transform.SetParent(__go_list_content.transform);
              go.transform.localPosition = new Vector3(0, n *item_height * -1, 0);
              go.transform.localScale=__go_item_item.transform.localScale;
              elemList.Add(key, go);
              n++;
            }
          }
          __go_loading.SetActive(false);
          break;
        }
      }
    });
  }

  public void buy(int id, int num){
    Dictionary<string,string> map = new Dictionary<string,string>();
    map.Add("id",id.ToString());
    map.Add("num", num.ToString());
    Recv.send(4003, Json.encode(map),res=>{
      for(int i=0;i<res.Length;i++){
        Parse rs = Json.parse(res[i]);
        // Only a reply carrying itemId counts as a completed purchase; the locals here shadow the
        // fields of the same names.
        if(rs.op.Equals("4003") && rs.msg.Inst_Object.ContainsKey("itemId")){
          int itemId = int.Parse(rs.msg["itemId"].ToString());
          int itemNum = int.Parse(rs.msg["num"].ToString());
          int price = int.Parse(rs.msg["price"].ToString());
          UserData.instance.addItem(itemId, itemNum);
          Storage.instance.refresh(itemId);
          // The price is forced negative, so gold drops whatever sign the server sends, e.g. 50 or
          // -50 both give addGold(-50).
          UserData.instance.addGold( Mathf.Abs(price) * -1 );
          UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
          display(selectType);
          break;
        }
      }
    });
  }

  /// <summary>
  /// Type -1 with the session user's id asks for the player's own listings; mylist is rebuilt and
  /// then pushed into the slots.
  /// </summary>
  private void refreshMyList(){
    Dictionary<string,string> map = new Dictionary<string,string>();
    map.Add("perpage","100");
    map.Add("page", "1");
    map.Add("type", "-1");
    map.Add("uid", Const.Session.userId.ToString());
    Recv.send(4004, Json.encode(map),res=>{
      for(int i=0;i<res.Length;i++){
        Parse rs = Json.parse(res[i]);
        if(rs.op.Equals("4004")){
          mylist.Clear();
          if(rs.msg["list"].IsObject){
            foreach(string key in rs.msg["list"].Inst_Object.Keys){
              mylist.Add( new KeyValuePair<int, JsonData>(int.Parse(key), rs.msg["list"][key] ));
            }
          }
          update();
          break;
        }
      }
    });
  }

  private void myItemList(){
    for(int xx=0;xx<__go_item_content.transform.childCount;xx++){
      Destroy(__go_item_content.transform.GetChild(xx).gameObject);
    }
    // Cells are spaced 2 px less than the template size, so neighbours overlap by 2 px; n and xn
    // both track the column and reset together after every third item.
    float item_height = __go_item_item.GetComponent<RectTransform>().rect.height - 2;
    float item_width  = __go_item_item.GetComponent<RectTransform>().rect.width - 2;
    // Rows are the item count divided by 3 and rounded up, e.g. 7 items give 3 rows.
    __go_item_content.GetComponent<RectTransform>().sizeDelta = new Vector2( 0,item_height * Mathf.CeilToInt(UserData.instance.ITEM.Count/3f));
    int xn = 0,yn=0,n=0;myitem.Clear();
    foreach(int key in UserData.instance.ITEM.Keys){
      GameObject go = Instantiate(__go_item_item) as GameObject;
      go.SetActive(true);
      StorageItem ct = go.GetComponent<StorageItem>();
      ct.setData(key, UserData.instance.ITEM[key],70,2);
      myitem.Add(key, ct);
      go.transform.SetParent(__go_item_content.transform);
      go.transform.localPosition = new Vector3(item_width  * n , yn *item_height * -1, 0);
      go.transform.localScale=__go_item_item.transform.localScale;
      n++;
      xn++;
      if(xn == 3){
        yn++;
        xn=0;
        n=0;
      }
    }
  }

  /// <summary>
  /// total is the number of unlocked slots and is the listing limit checked in evt_itemUp, e.g.
  /// level 25 unlocks slots 0, 1 and 2 for a total of 3.
  /// </summary>
  public void update(){
    total=0;
    for(int i=0;i<__go_items.Length;i++){
      MarketMyItem mmi = __go_items[i].GetComponent<MarketMyItem>();
      if(UserData.instance.level >= i*10){
        total++;
        // unlock hides the slot's content, so an unlocked slot with no listing stays empty.
        mmi.unlock();
        if(mylist.Count>i){
          mmi.setData(mylist[i].Key, mylist[i].Value);
        }
      } else {
        mmi.locked("Lv."+i*10);
      }
    }
  }

  /// <summary>
  /// On "succeed" the withdrawn quantity is found in mylist by listing id and returned to
  /// inventory, so mylist must still hold that listing when the reply arrives.
  /// </summary>
  public void evt_itemDown(int id){
    Dictionary<string,string> map = new Dictionary<string,string>();
    map.Add("id", id.ToString());
    Recv.send(4002, Json.encode(map), res=>{
      for(int i=0;i<res.Length;i++){
        Parse rs = Json.parse(res[i]);
        if(rs.op.Equals("4002") && rs.msg.ToString().Equals("succeed")){
          for(int n=0;n<mylist.Count;n++){
            if(mylist[n].Key == id){
              int itemId = int.Parse(mylist[n].Value["itemId"].ToString());
              int itemNum = int.Parse(mylist[n].Value["num"].ToString());
              UserData.instance.addItem(itemId, itemNum);
              Storage.instance.refresh(itemId);
              break;
            }
          }

          refreshMyList();
          break;
        }
      }
    });
  }

  /// <summary>
  /// Checks run in order: quantity present, quantity within the owned count, price present, then a
  /// free unlocked slot; the first failure shows a tip and stops.
  /// </summary>
  private void evt_itemUp(GameObject go,string args){
    if(__txt_num.text.Trim().Equals(string.Empty)){
        UIDialog.instance.tips("数量不能为空。");
        return;
    }
    if(int.Parse(__txt_num.text) > UserData.instance.itemNum(itemId)){
        UIDialog.instance.tips("您拥有的数量不足。");
        return;
    }
    if(__txt_price.text.Trim().Equals(string.Empty)){
        UIDialog.instance.tips("价格不能为空。");
        return;
    }
    if(mylist.Count >= total){
        UIDialog.instance.tips("您不能放置更多的货物了。");
        return;
    }
    Dictionary<string,string> map = new Dictionary<string,string>();
    map.Add("itemId", itemId.ToString());
    map.Add("num", __txt_num.text);
    // The price goes to the server as typed.
    map.Add("price", __txt_price.text);
    map.Add("expire", expire);
    int upId = itemId, upNum = int.Parse(__txt_num.text);
    Recv.send(4001, Json.encode(map), res=>{
      for(int i=0;i<res.Length;i++){
        Parse rs = Json.parse(res[i]);
        if(rs.op.Equals("4001") && rs.msg.ToString().Equals("succeed")){
          // The item and quantity sent are deducted, whatever the fields show when the reply
          // arrives.
          UserData.instance.addItem(upId, upNum *-1);
          refreshMyList();
          Storage.instance.refresh(upId);
          Worker.instance.market();
          break;
        }
      }
    });
  }

  /// <summary>
  /// An item that already has a grid cell is refreshed in place; an unknown item rebuilds the whole
  /// grid so it gets a cell.
  /// </summary>
  public void refresh(int itemId){
    if(myitem.ContainsKey(itemId)){
      myitem[itemId].refresh();
    } else{
      myItemList();
    }
  }

  public void setSell(int _itemId)
  {
    itemId = _itemId;
    ItemVo vo =Conf.item(itemId);
    __txt_num.text = "1";
    itemNum = 1;
    // Default price is the item's sell value plus half, rounded up, e.g. sell 7 gives 10.5, shown
    // as 11.
    __txt_price.text = Mathf.CeilToInt(vo.sell + (vo.sell * 0.5f) ).ToString();
    __img_icon.gameObject.SetActive(true);
    Atlas.setName(__img_icon, vo.icon, 120f);
  }
}

/// <summary>
/// A listing row: it keeps the listing id and item id, and on click opens the buy confirmation with
/// the price, quantity and seller name read back from its own text fields.
/// </summary>
public class MarketListItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler{
  public Image __img_icon;
  public Text __txt_name;
  public Text __txt_num;
  public Text __txt_cdtime;
  public Text __txt_price;
  public Text __txt_nickname;
  private string id;
  private int itemId;
  public RectTransform __rect_content;
  public void setData(string _id,JsonData data){
    id = _id;
    itemId = int.Parse(data["itemId"].ToString());
    ItemVo vo = Conf.item(itemId);
    __txt_name.text = vo.name;
    __txt_num.text = data["num"].ToString();
    // The expire field is read as hours and turned into seconds for the countdown text.
    __txt_cdtime.text = Util.sec2cd(int.Parse(data["expire"].ToString()) * 3600);
    __txt_price.text = data["price"].ToString();
    __txt_nickname.text = data["nickname"].ToString();
    Atlas.setName(__img_icon, vo.icon, 120f);
  }
  public void OnPointerClick(PointerEventData data){
    UIDialog.instance.show("UI_DIALOG_BUY_CONFIRM");
    BuyConfirm.instance.setData(int.Parse(id),itemId,int.Parse(__txt_price.text), int.Parse(__txt_num.text), __txt_nickname.text);
  }
  public void OnPointerDown(PointerEventData data){
    // Press feedback shrinks the content to 95% over 0.3 s and grows it back on release.
    __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
  }
  public void OnPointerUp(PointerEventData data){
    __rect_content.DOScale(new Vector3(1, 1, 1), 0.3f);
  }
}

/// <summary>
/// One own-listing slot: setData shows a listing, unlock clears the slot without the lock mask,
/// locked shows the mask with the required level, and a click asks the market to withdraw the
/// stored listing id.
/// </summary>
public class MarketMyItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler{
  public Image __img_icon;
  public Button __btn_del;
  public Text __txt_price;
  public Text __txt_unlevel;
  public Text __txt_num;
  public GameObject __go_mask;
  public GameObject __go_item;
  private int itemId;
  private int id;
  public void setData(int _id,JsonData data){
    id = _id;
    itemId = int.Parse(data["itemId"].ToString());
    ItemVo vo = Conf.item(itemId);
    __img_icon.gameObject.SetActive(true);
    __go_item.SetActive(true);
    Atlas.setName(__img_icon, vo.icon, 70f);
    __txt_price.text = data["price"].ToString();
    // Quantity is shown with an "x" prefix, e.g. "x3".
    __txt_num.text = "x"+data["num"].ToString();
  }

  public void unlock(){
    __img_icon.gameObject.SetActive(false);
    __go_item.SetActive(false);
    __go_mask.SetActive(false);
  }

  public void locked(string lv){
    __img_icon.gameObject.SetActive(false);
    __go_item.SetActive(false);
    __go_mask.SetActive(true);
    __txt_unlevel.text = lv;
  }

  public void OnPointerClick(PointerEventData data){
    Market.instance.evt_itemDown(id);
  }
  public void OnPointerDown(PointerEventData data){
    // Unlike the listing row, the whole slot is scaled here, not an inner content rect.
    transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
  }
  public void OnPointerUp(PointerEventData data){
    transform.DOScale(new Vector3(1, 1, 1), 0.3f);
  }
}
