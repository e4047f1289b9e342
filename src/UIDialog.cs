/*
 * Keeps one GameObject per dialog key, built in Start, and opens or closes them by key with a
 * pop-in scale tween, a shared mask and a global open flag. show refuses while Guide is paused
 * unless the key and UserData step form a listed pair, while Build is moving, for INFO when
 * viewing another user, and for null entries. hide deactivates the window, runs and drops a
 * callback stored by the two-argument show, and schedules invoke_close. invoke_close then
 * recomputes the mask, flag and Build colliders from what is still active, and opens the next
 * queued level up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Dialog界面管理
/// </summary>
public partial class UIDialog : MonoBehaviour {

	/// <summary>
	/// These are dialog keys for dict and callbackDict; each must be distinct because Start uses
	/// Dictionary.Add, which throws on a duplicate.
	/// </summary>
	public const string FRIEND 			= "UI_DIALOG_FRIEND"; 
	public const string BOAT				= "UI_DIALOG_BOAT"; 
	public const string ROLE               = "UI_DIALOG_ROLE";
	public const string NOTICE             = "UI_DIALOG_NOTICE";
	public const string SETTING            = "UI_DIALOG_SETTING";
	public const string TASK               = "UI_DIALOG_TASK";
	public const string PAY                = "UI_DIALOG_PAY";
	public const string INFO               = "UI_DIALOG_INFO";
	public const string TIPS               = "UI_DIALOG_TIPS";
	public const string SHOP               = "UI_DIALOG_SHOP";
	public const string MARKET             = "UI_DIALOG_MARKET";
	public const string MSTORE             = "UI_DIALOG_MAIN_STORE";
	public const string REWARD             = "UI_DIALOG_REWARD";
	public const string HAPPY              = "UI_DIALOG_HAPPY";
	public const string LEVELUP			= "UI_DIALOG_LEVELUP";
	public const string LOTTERY			= "UI_DIALOG_LOTTERY";
	public const string BOATBERTH			= "UI_DIALOG_BOAT_BERTH";
	public const string EMAIL				= "UI_DIALOG_EMAIL";
	public const string SET_SIGN			= "UI_DIALOG_SET_SIGN";
	public const string SIGN				= "UI_DIALOG_SIGN";
	public const string POINT             	= "UI_DIALOG_POINT";
	public const string LOGOUT				= "UI_DIALOG_LOGOUT";
	public const string GUIDE_WINDOW       = "UI_DIALOG_GUIDE_WINDOW";
	public const string UNENOUGH			= "UI_DIALOG_UNENOUGH";
	public const string GIFTCODE			= "UI_DIALOG_GIFTCODE";
	public const string SET_NICKNAME       = "UI_DIALOG_SET_NICKNAME";
	public const string GUESTBOOK			= "UI_DIALOG_GUESTBOOK";
	public const string STORAGE_EXTEND		= "UI_DIALOG_STORAGE_EXTEND";
	public const string TIPS_EXTEND		= "UI_DIALOG_TIPS_EXTEND";
	public const string BUY_CONFIRM		= "UI_DIALOG_BUY_CONFIRM";
    public const string SELL_CONFIRM		= "UI_DIALOG_SELL_CONFIRM";
    public const string USER_DETAIL		= "UI_DIALOG_USER_DETAIL";
    public const string SPEED_UP		    = "UI_DIALOG_SPEED_UP";
    public const string SPEED_UP_CONFIRM	= "UI_DIALOG_SPEED_UP_CONFIRM";
    public const string ADD_RANK	        = "UI_DIALOG_ADD_RANK";
	
	/// <summary>
	/// Pending levels for the level-up window; invoke_close takes one per close, and only once that
	/// window is active.
	/// </summary>
	public static Queue<int> QUEUE_LEVEL_UP = new Queue<int>();

	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static UIDialog instance = null;

	/// <summary>
	/// True while the mask is up; show sets it, and invoke_close resets it to whether any
	/// registered dialog is still active.
	/// </summary>
	public static bool DIALOG_IS_OPEN = false;

	#region inspector
	public GameObject __go_mask;				// 遮罩
	public GameObject __go_friend;				// 好友页面
	public GameObject __go_boat;				// 船页面
	public GameObject __go_role;				// 人物页面
	public GameObject __go_notice;				// 公告页面
	public GameObject __go_setting;				// 设置页面
	public GameObject __go_task;				// 任务页面
	public GameObject __go_pay; 				// 充值页面
	public GameObject __go_tips;				// 提示页面
	public GameObject __go_shop;                // 道具页面
	public GameObject __go_market;				// 市场页面
	public GameObject __go_info;				// 土地详细页面
	public GameObject __go_main_store;          // 仓库页面
	public GameObject __go_reward;              // 获得奖励
	public GameObject __go_levelup;				// 升级窗口
	public GameObject __go_lottery;				// 抽奖
	public GameObject __go_boatberth;			// 船位置
	public GameObject __go_email;				// email
	public GameObject __go_guestbook;			// guestbook
	public GameObject __go_sign;				// 签到
	public GameObject __go_point;				// 点券
	public GameObject __go_logout;				// 退出登陆
	public GameObject __go_happy;				// 欢乐树
	public GameObject __go_set_sign;			// 设置签名
	public GameObject __go_guide_window;		// 引导窗口
	public GameObject __go_unenough;			// 点券不足
	public GameObject __go_giftcode;			// 礼品卡
	public GameObject __go_set_nickname;		// 设置昵称
	public GameObject __go_storage_extend;		// 扩建窗口
	public GameObject __go_tips_extend;			// 扩建提示窗口
	public GameObject __go_buy_confirm;			// 购买确认窗口
    public GameObject __go_sell_confirm;        // 出售确认窗口
    public GameObject __go_user_detail;         // 用户详细窗口
    public GameObject __go_speed_up_confirm;    // 加速确认窗口
    public GameObject __go_speed_up;            // 加速窗口
    public GameObject __go_add_rank;            // 充值排行窗口

    /// <summary>
    /// This is not registered in dict, so it never counts toward the open check in invoke_close.
    /// </summary>
    public GameObject __go_txt_tips;            // 提示文字
	#endregion

	/// <summary>
	/// Filled only in Start; show, hide and invoke_close all look windows up here by key.
	/// </summary>
	public Dictionary<string, GameObject> dict = new Dictionary<string, GameObject>();

	/// <summary>
	/// Holds at most one callback per key; hide runs it and removes it.
	/// </summary>
	private Dictionary<string, DIALOG_CLOSE_EVENT> callbackDict = new Dictionary<string, DIALOG_CLOSE_EVENT>();

	void Start(){
		instance = this;

		dict.Add (FRIEND,	__go_friend);
		dict.Add (BOAT,		__go_boat);
		dict.Add (ROLE,     __go_role);
		dict.Add (NOTICE,   __go_notice);
		dict.Add (SETTING,  __go_setting);
		dict.Add (TASK,		__go_task);
		dict.Add (PAY,		__go_pay);
		dict.Add (TIPS,		__go_tips);
		dict.Add (SHOP,		__go_shop);
		dict.Add (MARKET, 	__go_market);
		dict.Add (INFO, 	__go_info);
		dict.Add (MSTORE, 	__go_main_store);
		dict.Add (REWARD,   __go_reward);
        dict.Add(LEVELUP, __go_levelup);
		dict.Add (LOTTERY, __go_lottery);
		dict.Add (BOATBERTH, __go_boatberth);
		dict.Add (EMAIL, __go_email);
		dict.Add (GUESTBOOK, __go_guestbook);
		dict.Add (HAPPY, __go_happy);
		dict.Add (SIGN, __go_sign);
		dict.Add (POINT, __go_point);
		dict.Add (LOGOUT, __go_logout);
		dict.Add (GUIDE_WINDOW, __go_guide_window);
		dict.Add (UNENOUGH, __go_unenough);
		dict.Add (SET_SIGN, __go_set_sign);
		dict.Add (GIFTCODE, __go_giftcode);
		dict.Add (SET_NICKNAME, __go_set_nickname);
		dict.Add (STORAGE_EXTEND, __go_storage_extend);
		dict.Add (TIPS_EXTEND, __go_tips_extend);
		dict.Add (BUY_CONFIRM, __go_buy_confirm);
        dict.Add(SELL_CONFIRM, __go_sell_confirm);
        dict.Add(USER_DETAIL, __go_user_detail);
        dict.Add(SPEED_UP_CONFIRM, __go_speed_up_confirm);
        dict.Add(SPEED_UP, __go_speed_up);
        dict.Add(ADD_RANK, __go_add_rank);
	}

	/// <summary>
	/// 显示指定窗口
	/// </summary>
	public void show( string tags ){
		// While the guide is paused, only GUIDE_WINDOW and the listed step/key pairs get through;
		// for example, step 100602 allows TASK, but SHOP at that step falls to the final else and
		// returns.
		if( Guide.instance.isPause() && tags != GUIDE_WINDOW )
		{
			if( UserData.instance.step == 100602 && tags == TASK ){//manual
			}
			else if( UserData.instance.step == 100702 && tags == SHOP ){//manual
			}
            else if ( UserData.instance.step == 101102 && tags == SPEED_UP_CONFIRM ){//manual
            }
            else if (UserData.instance.step == 101302 && tags == TASK)
            {//manual
            }
            else if (UserData.instance.step == 101502 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 101503 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 101606 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 101702 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 101703 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 101902 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 102102 && tags == SHOP)
            {//manual
            }
            else if (UserData.instance.step == 102202 && tags == TASK)
            {//manual
            }
            else if (UserData.instance.step == 102502 && tags == MSTORE)
            {//manual
            }
            else if (UserData.instance.step == 102902 && tags == TASK)
            {//manual
            }
            else if (UserData.instance.step == 103102 && tags == SHOP)
            {//manual
            }
            else{
				return;
			}
		}

        // This blocks every key, GUIDE_WINDOW included, while Build reports a move.
        if (Build.instance.isMove) return;

		if( !dict.ContainsKey( tags ) ){
			Debug.LogError( "Dialog " + tags + " not exists." );
			return;
		}
		if( tags == INFO ){
			if( Const.Session.userId != Const.Session.viewId ){
				return;
			}
		}
		// Checked after ContainsKey, so a key whose inspector field was left unassigned is
		// silently ignored.
		if( dict[ tags ] == null ) return;

		// SPEED_UP opens without the mask, but invoke_close sets the mask from anyOpen, so it
		// shows once another dialog closes while SPEED_UP is still active.
		if( tags != SPEED_UP ) {
            __go_mask.SetActive( true );
        }

		DIALOG_IS_OPEN = true;

		UITouchArea.instance.stopDrag();
		
		// A destroyed window raises MissingReferenceException here; it is logged, and the Build
		// calls below still run.
		try{
			dict[tags].SetActive( true );
			// The window starts at half size and tweens to full over 0.3 s with OutBack, which
			// overshoots slightly before settling.
			dict[tags].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			dict[tags].transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
		}catch( MissingReferenceException err ){
			Debug.LogWarning ("tags: " + tags + " : " + err );
		}

		// Build gets false, false while a dialog is up; invoke_close passes true, true once
		// nothing is open and Factory is not showing.
		Build.instance.Collider2D( false, false );
		Build.instance.unCollider ();
	}

	/// <summary>
	/// 显示指定窗口并添加回调函数
	/// </summary>
	public void show( string tags, DIALOG_CLOSE_EVENT callback ){
		// show runs first, and the callback is stored even if show returned early, so it can fire
		// on a later hide of that key.
		show( tags );

		// If a callback already exists for the key, it is kept and the new one is dropped until
		// hide removes the old one.
		if( !callbackDict.ContainsKey( tags ) ){
			callbackDict.Add( tags, callback );
		}
	}

	/// <summary>
	/// 关闭指定窗口
	/// </summary>
	public void hide( string tags ){
		if( !dict.ContainsKey( tags ) ){
			Debug.LogError( "Dialog " + tags + " not exists." );
			return;
		}

		dict[ tags ].SetActive( false );
		// The callback runs once, after the window is already inactive, and is then removed.
		if( callbackDict.ContainsKey( tags ) ){
			callbackDict[ tags ]();
			callbackDict.Remove( tags );
		}

		// Closing the shop clears the new-item flag and both new-item badges on UIMain.
		if( tags.Equals( SHOP ) ){
			UserData.instance.newShopItem = false;
			UIMain.instance.__go_menu_new.SetActive( false );
			UIMain.instance.__go_shop_new.SetActive( false );
		}

		Guide.instance.closeDialog( tags );
		
		// The mask and Build state are decided 0.05 s later from whatever dialogs are active then,
		// so a dialog opened in that gap keeps the mask up.
		Invoke( "invoke_close", 0.05f );
	}

	void invoke_close() {
		// 不要关闭遮罩
		bool anyOpen = false;
		// Every registered window is scanned, and the first active one is enough to keep the mask.
		foreach(string _key in dict.Keys)
		{
			if( dict[_key].activeSelf )
			{
				anyOpen = true;
				break;
			}
		}

		// Colliders come back only when no dialog is active and Factory.instance.isShow is false.
		if( !anyOpen && !Factory.instance.isShow ){
			Build.instance.Collider2D( true, true );
			Build.instance.unCollider ();
		}

		__go_mask.SetActive( anyOpen );
		DIALOG_IS_OPEN = anyOpen;

		Debug.Log( "UIDialog.QUEUE_LEVEL_UP.Count: " + QUEUE_LEVEL_UP.Count );
		// One queued level up is shown per close; closing it runs this again for the next. It is
		// taken from the queue only once show has opened the window: show returns early during the
		// guide, and the level then waits for a later close.
		if( QUEUE_LEVEL_UP.Count > 0 ) {
			instance.show( LEVELUP );
			if( dict[ LEVELUP ].activeSelf ) LevelUp.instance.setData( QUEUE_LEVEL_UP.Dequeue() );
		}
	}

    /// <summary>
    /// A parameterless close callback, run by hide for the key it was registered with.
    /// </summary>
    public delegate void DIALOG_CLOSE_EVENT();

	public void tips( string txt ){
		// Forwards to the two-argument overload with the second argument set to true.
		tips( txt, true );
	}

	private void hideTxtTips() {
		__go_txt_tips.SetActive( false );
	}
}
