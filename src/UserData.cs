/*
 * Holds the player's game state in a lazily created singleton and applies changes to it: currency,
 * experience and item counts, building placement checks, bonus calculation and task progress. Gold
 * and likes change locally. Diamond spending goes through server request 1016, and its callback
 * sets the new balance. Most changes to money or experience call UIStatus.instance.update to
 * refresh the display, and item changes call Storage.instance.refresh. save turns one section,
 * chosen by a mode string, into JSON, writes it to a file under Util.DATA_PATH and returns the
 * text. Many methods go through instance rather than this, so they act on the singleton whichever
 * object they are called on.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using libs.core;
using entity;

public class UserData {

	/// <summary>
	/// save compares its mode argument with these strings using Equals, and the match decides both
	/// which section is written and which .dy file receives it.
	/// </summary>
	public const string M_INFO = "USER_DATA_MODE_INFO";
	public const string M_ORDER = "USER_DATA_MODE_ORDER";
	public const string M_ITEM = "USER_DATA_MODE_ITEM";
	public const string M_ROLE = "USER_DATA_MODE_ROLE";
	public const string M_BUILD = "USER_DATA_MODE_BUILD";
	public const string M_TASK = "USER_DATA_MODE_TASK";

    public int userId;					//玩家ID
	public string nickname;				//玩家名称
	public int gender;					//性别
    public string sign;					//签名
    public int level;					//等级
	public int exp;						//经验
	public int fullexp;					//累计经验
    public JsonData vip;                 //vip信息
    public int use_avatar;              //使用皮肤
	public int happy;					//情绪
	public int happyCount;				//情绪满值
	public int workerCount;				//工人数
	public int buildCount;				//建筑数
	public int gold;					//金币
	public int diamond;					//钻石
	public int good;					//赞数
	public int orderCount;				//接单数
	public JsonData bridge;				//桥梁状态
	public JsonData obstruct;			//广告宣传牌
	public int roleStyle=100;			//人物形象
	public int firstLogin;              //是否首次发送登陆
	public int step;					//执行进度
	public int lastTime;				//上次执行时间
	public int isGood;					//是否已赞
	public int PACK_EXTEND;				//包裹扩充
	public int FRIEND_EXTEND;			//好友好扩充
    public int BOAT_TOTAL;              //船只栏位总数
    public int BOAT_EXTEND;             //船只扩充
    public int BOAT_COUNT;              //船只数
    public int worker;                  //工人雇佣显示标志
    /// <summary>
    /// While this is true, consume returns at once and never calls its callback. For diamonds it
    /// stays true until the server response arrives.
    /// </summary>
    private bool consumeing;            //交易锁定

    /// <summary>
    /// Keyed by an int id and written in the info section as a JSON object whose property names are
    /// those ids as strings.
    /// </summary>
    public Dictionary<int, int> lotteryLuck = new Dictionary<int,int>();   //兑奖运气

	/// <summary>
	/// Default pack size 30; it is saved together with PACK_EXTEND in the item section.
	/// </summary>
	public int PACK_TOTAL=30;		//包裹大小
	public Dictionary<int, int> ITEM = new Dictionary<int, int>();    //包裹
	public Dictionary<string, BuildDataVo> BUILD = new Dictionary<string, BuildDataVo>();   //建筑
	public Dictionary<string, BuildDataVo> ADORN = new Dictionary<string, BuildDataVo>();
	public int FRIEND_TOTAL=20;		//好友总数
	public Dictionary<string, JsonData> FRIEND = new Dictionary<string, JsonData>();    //好友

	public Dictionary<int, JsonData> ROLE = new Dictionary<int, JsonData>();  //角色
	public List<OrderRole> ORDER = new List<OrderRole>();				//订单
	public Dictionary<int, JsonData> TASK = new Dictionary<int, JsonData>();      //任务
	public List<int> TASK_COMPLETE = new List<int>();	//已完成任务
	/// <summary>
	/// Placeholder date that SetEvent replaces with Util.TADAY whenever any tracked task is a daily
	/// task; it is saved as "taday".
	/// </summary>
	public string TASK_TADAY = "0000-00-00";		//每日任务日期
    public Dictionary<int, JsonData> BOAT = new Dictionary<int, JsonData>(); //船只
    public Dictionary<string, JsonData> BERTH = new Dictionary<string, JsonData>();   //泊位

	public bool newShopItem; //商店是否有新道具	

    private static UserData _instance = null;

    /// <summary>
    /// The getter builds an empty UserData on first access. The setter ignores the assigned value
    /// and only clears the field, so assigning anything makes the next read build a fresh object
    /// with default fields.
    /// </summary>
    public static UserData instance {
        get {
            if (_instance == null) {
				_instance = new UserData();
            }
            return _instance;
        }
        set {
            _instance = null;
        }
    }

	public UserData(){

	}

	/// <summary>
	/// 点击建筑
	/// </summary>
	/// <returns>建筑ID</returns>
	public string TouchBuild(int x, int y){
		// Hit test uses half-open bounds. A building at x=4 with w=2 covers cells 4 and 5 but not
		// 6. The first match in dictionary enumeration order wins, and null means no building is
		// under the cell.
		foreach(string k in BUILD.Keys){
			BuildDataVo b = BUILD[k];
			if(x>=b.x && x<b.x+b.w && y>=b.y && y<b.y+b.h){
				return k;
			}
		}
		return null;
	}


	/// <summary>
	/// profit selects which bonus applies, and the percentage bonuses are added with CeilToInt. For
	/// example, original 100 with buildSpeed 10 and profit 5 gives 100 + ceil(10.0) = 110. Time
	/// reductions and happiness penalties go into buffer, computed from the already boosted
	/// original, and the result is original + buffer.
	/// </summary>
	public int buffer(int profit, int original){
		int buffer = 0;
		//会员1-12级，有对应加成
		int lvip = int.Parse(instance.vip["level"].ToString());
		if(lvip>0){
			VipVo v = Conf.vip(lvip);
			//会员建筑捣鼓速度
			if(v.buildSpeed!=0 && profit==5){
				original += Mathf.CeilToInt(original*(v.buildSpeed/100f));
			}
			if(v.farmSpeed!=0 && profit==6){
				original += Mathf.CeilToInt(original*(v.farmSpeed/100f));
			}
			//会员完成任务工作时间缩短
			if(v.workSpeed!=0 && profit==7){
				original += Mathf.CeilToInt(original*(v.workSpeed/100f));
			}
			//会员农场产量提升
			if(v.farmOutput!=0){
				if(profit==10 || profit==11){
					// Farm output is a flat addition, not a percentage: farmOutput 2 turns 5 into
					// 7 for profit 10 or 11.
					original += v.farmOutput;
				}
			}
		}
		
		
		//指定人物影响
		RoleVo r = Conf.role(instance.roleStyle);
		//完成任务金币加成
		if(r.taskGold!=0 && profit==1){
			// Example: taskGold 15 on a 30 gold reward adds ceil(4.5) = 5, giving 35.
			original += Mathf.CeilToInt(original*(r.taskGold/100f));
		}
		//完成任务经验加成
		if(r.taskExp!=0 && profit==2){
			original += Mathf.CeilToInt(original*(r.taskExp/100f));
		}
		//售卖金币获得加成
		if(r.sellGold!=0 && profit==3){
			original += Mathf.CeilToInt(original*(r.sellGold/100f));
		}
		//售卖经验获得加成
		if(r.sellExp!=0 && profit==4){
			original += Mathf.CeilToInt(original*(r.sellExp/100f));
		}
		//生产时间
		if(r.yieldTime!=0){
			//农场建造时间，建筑捣鼓时间，会员工作时间减少
			if(profit==6 || profit==7 || profit==8 || profit==9){
				// The reduction is subtracted from buffer, not from original. For profit 6 or 7 it
				// is a percentage of the value after any member speed bonus.
				buffer -= Mathf.CeilToInt(original*(r.yieldTime/100f));
			}
		}
		//生产经验
		if(r.yieldExp!=0 && profit==12){
			// Production experience bonus for profit 12 is kept in buffer, so it is added only
			// once in the final sum.
			buffer += Mathf.CeilToInt(original*(r.yieldExp/100f));
		}
		
		// Happiness is a percentage of happyCount. At 70 or above nothing changes, from 30 up to
		// 70 a quarter of original is added, and below 30 half is added. For example, happy 20 of
		// 100 gives h=20, so original 40 gets +20. If happyCount is 0 and happy is 0, h is NaN,
		// every comparison fails and the half penalty applies.
		if(profit==6 || profit==7 || profit==8 || profit==9){
			float h = ((float)happy/(float)happyCount)*100;
			//小于30%工作速度降低
			if(h>=70){
				buffer = buffer;
			}else if(h>=30){
				buffer += Mathf.CeilToInt(original*0.25f);
			}else{
				buffer += Mathf.CeilToInt(original*0.5f);
			}
		}
		return original + buffer;

	}

    /// <summary>
    /// Returns true when the w by h rectangle at (x,y) is blocked. Negative coordinates return
    /// false before anything else is checked. Building id is the key of the building being moved,
    /// so its own cells are ignored.
    /// </summary>
    public bool isCollide(int x, int y, int w, int h, int id)
    {
        if ( x <= -1 || y <= -1 )
        {
            return false;
        }
        // Only the top-left row is tested. With bridge status other than 2, any y of 19 or more
        // counts as blocked regardless of size.
        if( int.Parse(bridge["status"].ToString())!=2 && y>18 ){ //未通渡船禁止房屋放到桥上
			return true;
		}
		// Keys are parsed as ints for the self-comparison, so a non-numeric key in BUILD throws
		// here.
		foreach(string k in instance.BUILD.Keys){
			BuildDataVo b = instance.BUILD[k];
			//审查本建筑之外的其它建筑
			if(int.Parse(k)!=id){
				//计算该建筑占用的格子
				List<Vector2> bb = new List<Vector2>();
				// Expands the other building into single cells. For example, a 2x2 building at
				// (3,3) yields (3,3), (3,4), (4,3) and (4,4), and a 1x1 probe at (4,4) then
				// collides.
				for(int i=b.x;i<b.x+b.w;i++){
					for(int j=b.y;j<b.y+b.h;j++){
						bb.Add(new Vector2(i, j));
					}
				}
				//检查该建筑是否侵占指定的格子
				for(int i=0;i<bb.Count;i++){
					if( bb[i].x>=x && bb[i].x<x+w && bb[i].y>=y && bb[i].y<y+h){
						return true;
					}
				}
			}
		}
		// Obstacle points from Adorn use the same half-open rectangle test as the building cells.
		for(int i=0;i<Adorn.instance.obstacle.Count;i++){
			if(Adorn.instance.obstacle[i].x>=x && Adorn.instance.obstacle[i].x<x+w && Adorn.instance.obstacle[i].y>=y && Adorn.instance.obstacle[i].y<y+h){
				return true;
			}
		}
		return false;

	}

	/// <summary>
	/// 消耗确认
	/// </summary>
	/// <param name="priceType">2:钻石   3:金币    4:赞数</param>
	/// <param name="price">数量</param>
	/// <param name="callback">成功-true 失败-false</param>
	public void consume(int priceType, int price, Const.ConsumeDelegate callback){
        // A second call while a purchase is in flight is dropped silently, so its callback never
        // runs.
        if (consumeing)
        {
            return;
        }
        consumeing = true;
        // Gold is checked and deducted locally, and the lock is released in the same call.
        if (priceType == 3)
        {
            if (instance.gold < price)
            {
                UIDialog.instance.tips("您的金币不足哟。");
                callback(false);
            }
            else
            {
                addGold(price * -1);
                callback(true);
            }
            consumeing = false;
        }
        else if (priceType == 2)
        {
            // The local diamond balance is only a pre-check; the actual deduction happens on the
            // server.
            if (instance.diamond < price)
            {
                UIDialog.instance.tips("您的钻石不足哟。");
                callback(false);
                consumeing = false;
            }
            else
            {
                // The balance is replaced by the server's returned diamond value instead of being
                // reduced locally. The lock is released only when this response arrives.
                Recv.get(1016, "{\"num\":" + price + "}", delegate(JsonData res)
                {
                    Recv.time_save();
                    // Success requires the response to contain "code" and for it to equal 1; any
                    // other response reports false.
                    if (res.Inst_Object.ContainsKey("code") && int.Parse(res["code"].ToString()) == 1)
                    {
                        diamond = int.Parse(res["diamond"].ToString());
                        UIStatus.instance.update();
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                    consumeing = false;
                });
            }
        }
        else if (priceType == 4)
        {
            // Likes use the same local pattern as gold.
            if (instance.good < price)
            {
                UIDialog.instance.tips("您的赞数不足哟。");
                callback(false);
            }
            else
            {
                addGood(price * -1);
                callback(true);
            }
            consumeing = false;
        }
        else
        {
            // An unknown priceType releases the lock without calling the callback.
            consumeing = false;
        }
	}

	
	/// <summary>
	/// 确认购买
	/// </summary>
	/// <param name="itemId">道具标示</param>
	/// <param name="itemNum">道具数量</param>
	/// <param name="price">单价</param>
	/// <param name="priceType">2:钻石   3:金币</param>
	public void buyItem(int itemId, int itemNum, int price, int priceType, Const.ConsumeDelegate callback){
		// Any priceType other than 3 is treated as diamonds. For example, price 5 and itemNum 4
		// charge 20. On the diamond path, items are credited only after consume confirms with the
		// server.
		int total = price * itemNum;
		if(priceType == 3){
			if(instance.gold<total){
				UIDialog.instance.tips("您的金币不足哟。");
				callback(false);
			}else{
				addGold(total*-1);
				if(ITEM.ContainsKey(itemId)){
					instance.ITEM[itemId] += itemNum;
				}else{
					instance.ITEM[itemId] = itemNum;
				}
				//更新库存
				Storage.instance.refresh(itemId);

				// Pipe-separated record: itemId, item type, quantity, total cost, price type and a
				// trailing 0.
				Util.Statistics("_DATA_EYE_ITEM_", itemId+"|"+Conf.item(itemId).typeId+"|"+itemNum+"|"+total+"|"+priceType+"|0");
				callback(true);
			}
		}else{
			if(instance.diamond<total){
				UIDialog.instance.tips("您的钻石不足哟。");
					callback(false);
			}else{
				// If consume is already busy it returns without calling back, so this lambda and
				// buyItem's callback never run.
				consume(2, total, (bool status)=>{
					if(status){
						if(ITEM.ContainsKey(itemId)){
							instance.ITEM[itemId] += itemNum;
						}else{
							instance.ITEM[itemId] = itemNum;
						}
						//更新库存
						Storage.instance.refresh(itemId);

						Util.Statistics("_DATA_EYE_ITEM_", itemId+"|"+Conf.item(itemId).typeId+"|"+itemNum+"|"+total+"|"+priceType+"|0");
						callback(true);
					}else{
						callback(false);
					}
				});
			}
		}
	}

	/// <summary>
	/// 金币巴拉巴拉
	/// </summary>
	/// <param name="num">正为巴拉，负为拉巴拉</param>
	public void addGold(int num){
		// Negative results clamp to 0. For example, gold 50 with num -80 ends at 0 and logs a loss
		// of -80 with balance 0. A num of 0 is logged as a loss.
		gold += num;
		if(gold<0) gold = 0;
		//统计功能
		if(num>0){
			Util.Statistics("_DATA_EYE_COIN_GAIN_", "|1|1|"+num+"|"+gold);
		}else{
			Util.Statistics("_DATA_EYE_COIN_LOST_", "|1|1|"+num+"|"+gold);
		}
		UIStatus.instance.update();
	}
	
	/// <summary>
	/// 钻石刷新
	/// </summary>
	public void reloadDiamond(){
		// Asks the server (request 1017) for current diamonds and vip data. Nothing changes unless
		// the response contains "diamond", and the Pay dialog is refreshed only if one exists.
		Recv.get(1017,"{}", delegate(JsonData res) {
			if(res.Inst_Object.ContainsKey("diamond")){
				diamond = int.Parse(res["diamond"].ToString());
				vip = res["vip"];
				UIStatus.instance.update();
				if(dialog.Pay.instance!=null){
					dialog.Pay.instance.update();
				}
			}
		});
	}
	
	/// <summary>
	/// 赞数巴拉巴拉
	/// </summary>
	/// <param name="num">正为巴拉，负为拉巴拉</param>
	public void addGood(int num){
		// Unlike gold there is no clamp, so likes can go below zero; consume checks the balance
		// before calling this with a negative amount.
		good += num;
		//统计功能
		if(num>0){
			Util.Statistics("_DATA_EYE_COIN_GAIN_", "|1|3|"+num+"|"+good);
		}else{
			Util.Statistics("_DATA_EYE_COIN_LOST_", "|1|3|"+num+"|"+good);
		}
		UIStatus.instance.update();
	}
	
	/// <summary>
	/// 经验巴拉巴拉
	/// </summary>
	/// <param name="num">正为巴拉，负为拉巴拉</param>
	public void addExp(int num){
		// At or above the number of level table entries, experience is ignored entirely and the
		// status display is not refreshed.
		Dictionary<int,LevelVo> lists = BaseEntity<LevelVo>.list;
		if(level<lists.Count){
			exp += num;
			fullexp += num;
			// At most one level is gained per call. For example, needing 100 with exp 90 plus 30
			// gives level +1 and exp 20. A large gain can leave exp above the next threshold until
			// the next call.
			if(exp >= Conf.level(level).exp){
				exp = exp-Conf.level(level).exp;
				level++;
                // If a dialog is already open, the level-up notice is queued instead of shown.
                if (!UIDialog.DIALOG_IS_OPEN)
                {
                    UIDialog.instance.show("UI_DIALOG_LEVELUP");
                    LevelUp.instance.setData(level);
                }
                else
                {
                    UIDialog.QUEUE_LEVEL_UP.Enqueue(level);
                }
				//达到N级自动刷新订单
				if(level>=6) Order.instance.orderList(0);
				//播放升级音效
				Sound.instance.Play("LevelUP");
				//任务事件
				instance.SetEvent(1,level);
				//统计功能
				Util.Statistics("_DATA_EYE_LEVEL_", level.ToString());

				// The shop check runs only after a level-up.
				checkNewShop();
			}
			UIStatus.instance.update();
		}
	}
	/// <summary>
	/// 检查商店的物品，是为新物品
	/// </summary>
	void checkNewShop(){
		// Sets newShopItem on the first store entry that qualifies. Houses (type 2) need level 6
		// or more and fewer than level*2+2 owned, so level 6 allows up to 13. Type 3 needs the
		// unlock level and fewer than 3 held. Types 5, 7 and 8 need only the unlock level, and
		// types 4 and 6 are skipped.
		Dictionary<int,StoreVo> lists = BaseEntity<StoreVo>.list;
		newShopItem = false;
		foreach(int k in lists.Keys){
			StoreVo d = lists[k];
			if(d.typeId>0){
				if(d.typeId==2){//房子
					if(instance.level>=6 && instance.level*2+2 > instance.buildNum(d.itemId)){
						newShopItem = true;
						break;
					}
				}else if(d.typeId==3){//动物
					ItemVo v = Conf.item(d.itemId);
					if(instance.level >= v.unlock && instance.itemNum(d.itemId)<3) {
						newShopItem = true;
						break;
					}
				}else if(d.typeId==4){//活动动物
					continue;
				}else if(d.typeId==5){//装饰
					BuildVo v = Conf.build(d.itemId);
					if(instance.level >= v.unlock) {
						newShopItem = true;
						break;
					}
				}else if(d.typeId==6){//装饰活动
					continue;
				}else if(d.typeId == 7 || d.typeId == 8){//建筑
					BuildVo v = Conf.build(d.itemId);
					if(instance.level >= v.unlock) {
						newShopItem = true;
						break;
					}
				}
			}
		}
		//主界面菜单标示与商店Check
		if(newShopItem){
			// Markers are only switched on here. The menu marker stays hidden while toggle_menu is
			// true, and nothing is switched off when no item qualifies.
			UIMain.instance.__go_shop_new.SetActive(true);
			if(UIMain.instance.toggle_menu){
				UIMain.instance.__go_menu_new.SetActive(false);
			}else{
				UIMain.instance.__go_menu_new.SetActive(true);
			}
		}
	}
	
	
	/// <summary>
	/// 道具  正数为获得，负数为消耗
	/// </summary>
	public void addItem(int itemId, int itemNum){
		// A negative itemNum is applied without a lower bound, and an entry that reaches zero
		// stays in ITEM. A zero change is logged as consumption.
		if(ITEM.ContainsKey(itemId)){
			instance.ITEM[itemId] += itemNum;
		}else{
			instance.ITEM[itemId] = itemNum;
		}

		if(itemNum>0){
			Util.Statistics("_DATA_EYE_ITEM_GET_", itemId+"|"+Conf.item(itemId).typeId+"|"+itemNum+"|0");
		}else{
			Util.Statistics("_DATA_EYE_ITEM_CONSUME_", itemId+"|"+Conf.item(itemId).typeId+"|"+itemNum+"|0");
		}
		//更新库存
		Storage.instance.refresh(itemId);
	}
	
	/// <summary>
	/// 职业加成系数
	/// </summary>
	public void addRank(string buildId, Const.ConsumeDelegate callback){
		// Price row is 800 plus the building's next args1. For example, args1 2 reads
		// roleprice(803). A buildId missing from BUILD throws KeyNotFoundException, and args1
		// grows only after the server confirms.
		int total = Conf.roleprice(800 + (instance.BUILD[buildId].args1 + 1)).money;
		if(instance.diamond<total){
			UIDialog.instance.tips("您的钻石不足哟。");
			callback(false);
		}else{
			consume(2, total, delegate(bool status) {
				if(status){
					instance.BUILD[buildId].args1 ++;
				}
				callback(status);
			});
		}
	}
	
	/// <summary>
	/// 物品库存
	/// </summary>
	public int itemNum(int itemId){
		if(instance.ITEM.ContainsKey(itemId)){
			return instance.ITEM[itemId];
		}else{
			return 0;
		}
	}

	/// <summary>
	/// 物品数量(有上限)
	/// </summary>
	/// <returns>The number.</returns>
	public int itemNum(int itemId, int upper){
		if(instance.ITEM.ContainsKey(itemId)){
			// Caps the reported count. For example, 5 held with upper 3 returns 3, and a missing
			// item returns 0.
			return instance.ITEM[itemId]>upper ? upper:instance.ITEM[itemId];
		}else{
			return 0;
		}
	}
	/// <summary>
	/// 计算建筑个数
	/// </summary>
	public int buildNum(int buildId){
		// Counts placed buildings whose staticId matches, regardless of their position or key.
		int i = 0;
		foreach(string k in instance.BUILD.Keys){
			if(instance.BUILD[k].staticId==buildId){
				i++;
			}
		}
		return i;
	}
	
	/// <summary>
	/// 计算宠物数量
	/// </summary>
	public int petNum(int petId){
		// Pet id 100 returns workerCount. Otherwise it returns the pet count of the first building
		// with the mapped static id, or 0 if there is none.
		int num = 0;
		if(petId==100){
			return instance.workerCount;
		}else{
			int buildId = Tools.PetInBuildId(petId);
			foreach(string k in instance.BUILD.Keys){
				if(instance.BUILD[k].staticId==buildId){
					return instance.BUILD[k].pet.Count;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// 切换形象
	/// </summary>
	public void changeAvatar(int roleStyle){
		// Does nothing when the style is unchanged. Otherwise every building and every worker role
		// redraws with the new style.
		if(roleStyle!=instance.roleStyle){
			instance.roleStyle = roleStyle;
			foreach (string k in instance.BUILD.Keys) {
				instance.BUILD[k].changeAvatar();
			}
			for (int i = 0; i < Worker.instance.roleDict.Count; i++)
			{
				Worker.instance.roleDict[i].changeAvatar();
			}
		}
	}
	
	/// <summary>
	/// 生成空的任务
	/// </summary>
	public JsonData newTaskData(){
		// Fresh progress record: count 0, status 1 and the current time. It is built as text and
		// parsed back, so SetEvent can assign into its fields.
		LitJson.JsonWriter jsTask = new LitJson.JsonWriter();
		jsTask.WriteObjectStart();
		jsTask.WritePropertyName("num");jsTask.Write(0);
		jsTask.WritePropertyName("status");jsTask.Write(1);
		jsTask.WritePropertyName("etime");jsTask.Write(Util.dt2time());
		jsTask.WriteObjectEnd();
		return JsonMapper.ToObject(jsTask.ToString());
	}

	/// <summary>
	/// 任务事件触发
	/// </summary>
	/// <param name="target">1:经验达到  2:金币达到N  3:合成动物或N只动物   4:装饰N件   5:合成装饰  6:建造建筑或N个建筑 7:建筑名为N的建筑   8:级别为N的建筑   9:在田地合成   10:拥有物品1最多2个   11:卖出动物   12:卖出装饰  13:卖出建筑   14:派遣   15:出海   16:泡温泉   17:上单时开启商店  18:完成生产养成-牧场  19:完成生产养成-农场</param>
	public void SetEvent(int target, int args1, int args2){
		//根据条件触发任务
		Dictionary<int,TaskVo> lists = BaseEntity<TaskVo>.list;
		// Each task with a matching target is skipped if it is already completed, its prerequisite
		// is not completed, the player's level is too low (except daily tasks), or it is a daily
		// task not yet in TASK.
		foreach(int k in lists.Keys){
			TaskVo v = lists[k];
			if(v.target == target){
				//已经完成多次性任务
				if(instance.TASK_COMPLETE.Contains(k)) continue;
				//前置任务条件不成立
				if(v.require>0 && !instance.TASK_COMPLETE.Contains(v.require)) continue;
				//等级不够
				if(v.type!=2 && Const.Session.level<v.level) continue;
				//判断未激活的每日任务
				if(v.type==2 && !instance.TASK.ContainsKey(k)) continue;
				//判断事件是否符合
				int num = args1;
				// The amount defaults to args1. For targets 3, 4, 6, 7 and 8 with a task args1
				// above 0, the event's args1 must equal it and args2 becomes the amount. Target 10
				// always requires that match.
				if(v.target == 1){
				}else if(v.target == 2){
				}else if(v.target == 3){
					if(v.args1>0 && args1 != v.args1) continue;
					else if(v.args1>0) num = args2;
				}else if(v.target == 4){
					if(v.args1>0 && args1 != v.args1) continue;
					else if(v.args1>0) num = args2;
				}else if(v.target == 5){
				}else if(v.target == 6){
					if(v.args1>0 && args1 != v.args1) continue;
					else if(v.args1>0) num = args2;
				}else if(v.target == 7){
					if(v.args1>0 && args1 != v.args1) continue;
					else if(v.args1>0) num = args2;
				}else if(v.target == 8){
					if(v.args1>0 && args1 != v.args1) continue;
					else if(v.args1>0) num = args2;
				}else if(v.target == 9){
				}else if(v.target == 10){
					if( args1 != v.args1) continue;
					else num = args2;
				}else if(v.target == 11){
				}else if(v.target == 12){
				}else if(v.target == 13){
				}else if(v.target == 14){
				}else if(v.target == 15){
				}else if(v.target == 16){
				}else if(v.target == 17){
				}else if(v.target == 18){
				}
				//判断完成目标
				if(!instance.TASK.ContainsKey(k)){
					instance.TASK.Add(k, newTaskData());
				}
				// Event targets add the amount to the stored count.
				instance.TASK[k]["num"] = int.Parse(instance.TASK[k]["num"].ToString())+num;
				//累计性任务1：达到一定等级  2：达到金钱累计量   11:出售动物累计   12:出售物件累计  13:出售建筑累计
				if(v.target == 1 || v.target == 2 || v.target == 3 || v.target == 4 || v.target == 5 || v.target == 11 || v.target == 12 || v.target == 13){//达到一定量,当前值
					instance.TASK[k]["num"] = num;
				}
				//发生条件累计超过目标条件
				if(int.Parse(instance.TASK[k]["num"].ToString())>=v.args2){
					// Count is capped at args2 and the task is marked status 2 with the current
					// time. TASK_COMPLETE is not changed here.
					instance.TASK[k]["num"] = v.args2;
					instance.TASK[k]["status"] = 2;
					instance.TASK[k]["etime"] = Util.dt2time();
				}
			}
		}
		//包含每日任务就重置时间戳
		bool vToday = false;
		// A task id with no config entry throws NullReferenceException, which is caught and logged
		// so the scan continues.
		foreach(int k in instance.TASK.Keys){
			try{
				if(Conf.task(k).type==2){
					vToday = true;
					break;
				}
			}catch(System.NullReferenceException e){
				Debug.Log(e+" - "+k);
			}
		}
		if(vToday){
			instance.TASK_TADAY = Util.TADAY;
		}
	}

	public void SetEvent(int target, int args1){
		// Events without a second value pass 0 for args2.
		SetEvent(target, args1, 0);
		
	}
	
	/// <summary>
	/// 加入角色，初次触发任务
	/// </summary>
	public void addRole(int roleId){
		// Roles already present are left untouched. A new role starts with status 0, view 1 and
		// both timestamps set to now.
		if(instance.ROLE.ContainsKey(roleId)) return;
		//未收集角色
		LitJson.JsonWriter jsRole = new LitJson.JsonWriter();
		jsRole.WriteObjectStart();
		jsRole.WritePropertyName("status");jsRole.Write(0);
		jsRole.WritePropertyName("view");jsRole.Write(1);
		jsRole.WritePropertyName("etime");jsRole.Write(Util.dt2time());
		jsRole.WritePropertyName("atime");jsRole.Write(Util.dt2time());
		jsRole.WriteObjectEnd();
		instance.ROLE.Add(roleId, JsonMapper.ToObject(jsRole.ToString()));
	}

	/// <summary>
	/// 格式化数据为JsonString
	/// </summary>
	/// <param name="mode">基本信息:M_INFO   建筑:M_BUILD   道具:M_ITEM   角色:M_ROLE    订单:M_ORDER   任务:M_TASK</param>
	public string save(string mode){
		// Each known mode writes its own file and returns the same text. An unrecognised mode
		// writes nothing and returns an empty string.
		JsonWriter json = new JsonWriter();
		
		if(mode.Equals(M_INFO)) {//基本信息
			json.WriteObjectStart();
			json.WritePropertyName("userId");json.Write(userId);
			json.WritePropertyName("nickname");json.Write(nickname);
			json.WritePropertyName("gender");json.Write(gender);
			json.WritePropertyName("sign");json.Write(sign);
			json.WritePropertyName("level");json.Write(level);
			json.WritePropertyName("exp");json.Write(exp);
			json.WritePropertyName("fullexp");json.Write(fullexp);

			json.WritePropertyName("vip");
			json.WriteObjectStart();
			// The vip fields are parsed as ints, so a vip object missing level, expire or exp
			// throws.
			json.WritePropertyName("level"); json.Write(int.Parse(instance.vip["level"].ToString()));
			json.WritePropertyName("expire"); json.Write(int.Parse(instance.vip["expire"].ToString()));
			json.WritePropertyName("exp");json.Write(int.Parse(instance.vip["exp"].ToString()));
			json.WriteObjectEnd();
            json.WritePropertyName("use_avatar"); json.Write(use_avatar);
			json.WritePropertyName("happy");json.Write(happy);
			json.WritePropertyName("happyCount");json.Write(happyCount);
			json.WritePropertyName("workerCount");json.Write(workerCount);
			json.WritePropertyName("buildCount");json.Write(buildCount);
			json.WritePropertyName("gold");json.Write(gold);
			json.WritePropertyName("good");json.Write(good);
			json.WritePropertyName("orderCount");json.Write(orderCount);
			
			json.WritePropertyName("bridge");
			json.WriteObjectStart();
			json.WritePropertyName("status");json.Write(int.Parse(instance.bridge["status"].ToString()));
			json.WritePropertyName("etime");json.Write(int.Parse(instance.bridge["etime"].ToString()));
			json.WriteObjectEnd();
			
			json.WritePropertyName("obstruct");
			json.WriteArrayStart();
			for(int i=0; i<instance.obstruct.Count;i++){
				// Each obstruct element is written as its string form, so numeric entries come
				// back as strings.
				json.Write(instance.obstruct[i].ToString());
			}
			json.WriteArrayEnd();

			json.WritePropertyName("firstLogin");json.Write(instance.firstLogin);
			json.WritePropertyName("roleStyle");json.Write(instance.roleStyle);

			json.WritePropertyName("step");json.Write(step);
			json.WritePropertyName("lastTime");json.Write(lastTime);
			// 幸运值属性 游戏功能
			json.WritePropertyName("lotteryLuck");
			json.WriteObjectStart();

			foreach(int k in lotteryLuck.Keys){
				json.WritePropertyName(k.ToString());
				json.Write(lotteryLuck[k]);
			}
			json.WriteObjectEnd();
			//结束
			json.WriteObjectEnd();
			Util.save(Util.DATA_PATH+"/info.dy", json.ToString());
			return json.ToString();
		}else if(mode.Equals(M_ITEM)) {//道具
			json.WriteObjectStart();
			json.WritePropertyName("list");
			json.WriteObjectStart();
			foreach(int k in ITEM.Keys){
				json.WritePropertyName(k.ToString());
				json.Write(ITEM[k]);
			}
			json.WriteObjectEnd();

			json.WritePropertyName("total");json.Write(PACK_TOTAL);
			json.WritePropertyName("extend");json.Write(PACK_EXTEND);
			json.WriteObjectEnd();
			Util.save(Util.DATA_PATH+"/item.dy", json.ToString());
			return json.ToString();
		}else if(mode.Equals(M_TASK)) {//任务
			json.WriteObjectStart();
			
			json.WritePropertyName("record");
			json.WriteObjectStart();
			//已见和未完成
			foreach(int k in instance.TASK.Keys){
				json.WritePropertyName(k.ToString());
				json.WriteObjectStart();
				
				json.WritePropertyName("num");json.Write(int.Parse(instance.TASK[k]["num"].ToString()));
				json.WritePropertyName("status");json.Write(int.Parse(instance.TASK[k]["status"].ToString()));
				json.WritePropertyName("etime");json.Write(int.Parse(instance.TASK[k]["etime"].ToString()));
				
				json.WriteObjectEnd();
			}
			//已完成
			for(int i=0;i<instance.TASK_COMPLETE.Count;i++){
				int taskId = instance.TASK_COMPLETE[i];
				if(!instance.TASK.ContainsKey(taskId)){
					json.WritePropertyName(taskId.ToString());
					json.WriteObjectStart();
					
					json.WritePropertyName("num"); json.Write(0);
					json.WritePropertyName("status"); json.Write(3);
					json.WritePropertyName("etime");json.Write(0);
					
					json.WriteObjectEnd();
				}
			}
			
			
			json.WriteObjectEnd();
			
			
			json.WritePropertyName("taday");json.Write(TASK_TADAY);
			json.WriteObjectEnd();
			Util.save(Util.DATA_PATH+"/task.dy", json.ToString());
			return json.ToString();
		}else if(mode.Equals(M_ROLE)) {//角色
			json.WriteObjectStart();
			//已完成和未完成
			foreach(int k in ROLE.Keys){
				json.WritePropertyName(k.ToString());
				json.WriteObjectStart();
				
				json.WritePropertyName("status");json.Write(int.Parse(ROLE[k]["status"].ToString()));
				json.WritePropertyName("view");json.Write(int.Parse(ROLE[k]["view"].ToString()));
				json.WritePropertyName("etime");json.Write(int.Parse(ROLE[k]["etime"].ToString()));
				json.WritePropertyName("atime");json.Write(int.Parse(ROLE[k]["atime"].ToString()));
				
				json.WriteObjectEnd();
			}
			
			json.WriteObjectEnd();
			Util.save(Util.DATA_PATH+"/role.dy", json.ToString());
			return json.ToString();
		}else if(mode.Equals(M_ORDER)) {//订单
			// Orders are written as an array in list order, with each order's items written as
			// itemId and num pairs.
			json.WriteArrayStart();
			for(int i=0;i<ORDER.Count;i++){
				json.WriteObjectStart();

				json.WritePropertyName("orderId");json.Write(ORDER[i].orderId);
				
				json.WritePropertyName("item");
				json.WriteArrayStart();
				for(int j=0;j<ORDER[i].item.Count;j++){
					json.WriteObjectStart();
					json.WritePropertyName("itemId");
					json.Write(int.Parse(ORDER[i].item[j]["itemId"].ToString()));
					json.WritePropertyName("num");
					json.Write(int.Parse(ORDER[i].item[j]["num"].ToString()));
					json.WriteObjectEnd();
				}
				json.WriteArrayEnd();
				
				json.WritePropertyName("star");json.Write(ORDER[i].star);
				json.WritePropertyName("style");json.Write(ORDER[i].style);
				json.WritePropertyName("exp");json.Write(ORDER[i].exp);
				json.WritePropertyName("gold");json.Write(ORDER[i].gold);
				json.WritePropertyName("stime");json.Write(ORDER[i].stime);
				json.WritePropertyName("delay");json.Write(ORDER[i].delay);
				json.WriteObjectEnd();
			}
			json.WriteArrayEnd();
			Util.save(Util.DATA_PATH+"/order.dy", json.ToString());
			return json.ToString();
		}else if(mode.Equals(M_BUILD)) {//建筑
			json.WriteObjectStart();

			foreach(string k in instance.BUILD.Keys){
				//过滤错误数据
				if(!k.Equals("-1")){
					json.WritePropertyName(k);
					// Each building serialises itself, and its json() result becomes the value for
					// its key.
					json.Write(instance.BUILD[k].json());
				}
			}
			
			json.WriteObjectEnd();
			Util.save(Util.DATA_PATH+"/build.dy", json.ToString());
			return json.ToString();
		}
		return string.Empty;
	}
}
