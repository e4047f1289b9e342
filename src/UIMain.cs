/*
 * Drives the main screen HUD. Awake registers the click handlers and shows either the owner or the
 * visitor set of panels, depending on whether the session user is viewing their own scene (userId
 * equals viewId) or someone else's. Most buttons go through evt_open_dialog, which hands a tag
 * string to UIDialog and the Guide; while the Guide is paused, only listed step and tag pairs get
 * through. evt_toggle_menu and evt_toggle_friend slide panels with DOTween, and toggle_menu
 * records whether the menu is open. getItem, getExp, getGold and SeedItem spawn temporary icons
 * that fly to HUD targets and destroy themselves when their tweens end.
 */
using libs.util;
using common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening;
using DG.Tweening.Plugins.Options;


public class UIMain : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; evt_toggle_menu reaches its own fields through this static rather than this.
	/// </summary>
	public static UIMain instance = null;
    public Button __btn_info;
    public Button __btn_player;
    public Button __btn_happy;
    public Button __btn_pay;
    public Button __btn_point;
    public Button __btn_task;
    public Button __btn_order;

    public Button __btn_notice;
    public Button __btn_role;
    public Button __btn_shop;
    public Button __btn_boat;
    public Button __btn_friend;
    public Button __btn_setting;

    public Button __btn_lottery;
	public Button __btn_weixin_share;
    public Button __btn_sign;
    public Button __btn_email;
    public Button __btn_sguestbook;
    /// <summary>
    /// Background strip whose width evt_toggle_menu tweens between 60 (collapsed) and 450
    /// (expanded), with the height held at 33.
    /// </summary>
    public Image  __img_floor;

    public GameObject __go_task_new;
    public GameObject __go_task_amazed;
    public GameObject __go_menu_new;
    public GameObject __go_shop_new;

    public SkeletonAnimation __sk_menu_toggle;
    public Button __btn_menu_toggle;

    public RectTransform __rect_right_up;
    public RectTransform __rect_right_down;
    public RectTransform __rect_left_up;
    public RectTransform __rect_left_down;

    /// <summary>
    /// Each self/friend pair below is set in Awake so that exactly one of the two is active: self
    /// for the owner, friend for a visitor.
    /// </summary>
    public GameObject __go_right_up_self;
    public GameObject __go_right_up_friend;

    public GameObject __go_right_down_self;
    public GameObject __go_right_down_friend;
    

    public GameObject __go_left_down_self;
    public GameObject __go_left_down_friend;

    public GameObject __go_happyAdd;
    /// <summary>
    /// Template that getItem and getExp clone, activate and scale by 320 as a glow on the flying
    /// icon.
    /// </summary>
    public GameObject __go_light_star;


    public Button __btn_giftcode;
    public Text __txt_debug;
    public Button __btn_goback;
    public Button __btn_good;
    public Button __btn_guestbook;
    public Toggle __tog_friend;
    public GameObject __go_friend;
    

    /// <summary>
    /// Visitor-only like display: the count text plus two images, of which at most one is shown.
    /// </summary>
    public Text      __txt_good;
	public Image     __img_good;
	public Image     __img_gooded;


    public RectTransform __rect_storage;
	/// <summary>
	/// True means the menu buttons sit at y=5, false means they sit at y=-120; it starts false, so
	/// the first toggle click expands the menu.
	/// </summary>
	public bool toggle_menu;
	void Awake()
	{
		instance = this;
        Sound.instance.setMain();
		// The share button is hidden here, though its handler is still registered further down.
		__btn_weixin_share.gameObject.SetActive(false);


        // These two controls use EventTriggerListener with one-argument handlers; the other
        // buttons go through Util.o(...).press.
        EventTriggerListener.Get(__btn_menu_toggle.transform).onClick = evt_toggle_menu;
        EventTriggerListener.Get(__tog_friend.transform).onClick = evt_toggle_friend;
        
		// The string given to press is what evt_open_dialog receives as tags and passes on to
		// UIDialog.show.
		Util.o(__btn_notice).press(evt_open_dialog, "UI_DIALOG_NOTICE");
		Util.o(__btn_role).press(evt_open_dialog, "UI_DIALOG_ROLE");
		Util.o(__btn_shop).press(evt_open_dialog, "UI_DIALOG_SHOP");
		Util.o(__btn_boat).press(evt_open_dialog, "UI_DIALOG_BOAT");
		Util.o(__btn_friend).press(evt_open_dialog, "UI_DIALOG_FRIEND");
		Util.o(__btn_setting).press(evt_open_dialog, "UI_DIALOG_SETTING");

		Util.o(__btn_lottery).press(evt_open_dialog, "UI_DIALOG_LOTTERY");
		Util.o(__btn_email).press(evt_open_dialog, "UI_DIALOG_EMAIL");
		Util.o(__btn_sguestbook).press(evt_open_dialog, "UI_DIALOG_GUESTBOOK");
		Util.o(__btn_task).press(evt_open_dialog, "UI_DIALOG_TASK");
        // The order button gets no tag and opens the store through its own handler.
        Util.o(__btn_order).press(evt_open_mstore);


		Util.o(__btn_weixin_share).press(evt_weixin_share);

        Util.o(__btn_happy).press(evt_open_dialog, "UI_DIALOG_HAPPY");
        Util.o(__btn_pay).press(evt_open_dialog, "UI_DIALOG_PAY");
        Util.o(__btn_info).press(evt_open_dialog, "UI_DIALOG_INFO");
        // The player button opens the same dialog as the role button.
        Util.o(__btn_player).press(evt_open_dialog, "UI_DIALOG_ROLE");
        Util.o(__btn_giftcode).press(evt_open_dialog, "UI_DIALOG_GIFTCODE");
        Util.o(__btn_sign).press(evt_open_dialog, "UI_DIALOG_SIGN");

        if ( Const.Session.userId == Const.Session.viewId ) {
            __go_right_up_self.SetActive(true);
            __go_right_up_friend.SetActive(false);
            //right
            __go_right_down_self.SetActive(true);
            __go_right_down_friend.SetActive(false);
            //left
            __go_left_down_self.SetActive(true);
            __go_left_down_friend.SetActive(false);
            // The lottery button is hidden in both branches.
            __btn_lottery.gameObject.SetActive(false);
            __go_happyAdd.SetActive(true);


            __rect_storage.gameObject.SetActive(true);
        }
        else {
            
            //right
            __go_right_up_self.SetActive(false);
            __go_right_up_friend.SetActive(true);
            //right
            __go_right_down_self.SetActive(false);
            __go_right_down_friend.SetActive(true);
            //left
            __go_left_down_self.SetActive(false);
            __go_left_down_friend.SetActive(true);

            __btn_lottery.gameObject.SetActive(false);
            __go_happyAdd.SetActive(false);

            __rect_storage.gameObject.SetActive(false);
            // goback, guestbook and good are wired only in the visitor branch, so in owner mode
            // this code attaches no handlers to them.
            Util.o(__btn_goback).press(evt_goback);
            Util.o(__btn_guestbook).press(evt_open_dialog, "UI_DIALOG_GUESTBOOK");


            __img_good.gameObject.SetActive(false);
            __img_gooded.gameObject.SetActive(false);

            // isGood > 0 means the like has already been given: only the gooded image shows and no
            // click handler is attached; otherwise the good image shows and evt_click_good is
            // wired.
            if (UserData.instance.isGood > 0) {
                __img_gooded.gameObject.SetActive(true);
            }
            else {
                Util.o(__btn_good).press(evt_click_good); 
                __img_good.gameObject.SetActive(true);
            }

            
            // Seeded from UserData.good; after a successful like, evt_click_good increments this
            // text locally rather than rereading UserData.
            __txt_good.text = UserData.instance.good.ToString();
        }

        // The point button's "add" child is hidden and the button gets an empty handler, so it
        // responds to clicks but does nothing.
        __btn_point.gameObject.transform.FindChild("add").gameObject.SetActive(false);
        Util.o(__btn_point).press((GameObject go, string args) => {});


        // Both new-markers start hidden; evt_toggle_menu can later show __go_menu_new.
        __go_menu_new.SetActive(false);
        __go_shop_new.SetActive(false);
	}


	void evt_weixin_share(GameObject go, string args)
	{
		
		// Captures the full screen through the Build camera and passes ph, the value returned, to
		// SDK.Share with a fixed title.
		string ph = Util.CaptureCamera(Build.instance.__go_camera, new Rect(0f, 0f, Screen.width, Screen.height));
		SDK.instance.Share("分项测试", ph);
	}

    void evt_click_good(GameObject go, string args)
    {
		// Guards against a second like once the gooded image is visible.
		if (__img_gooded.gameObject.activeSelf) {
			return;
		}
        Build.instance.unCollider();
        // Sends request 7007 carrying the viewed user's uid as JSON; the callback receives an
        // array of response strings and parses each one.
        Recv.send(7007, "{\"uid\":\"" + Const.Session.viewId + "\"}", delegate (string[] res)
        {
            for (int i = 0; i < res.Length; i++) {
                Parse parse = Json.parse(res[i]);
                // Only a response with op "7007" and msg "succeed" changes the UI; any other entry
                // is skipped.
                if (parse.op.Equals("7007") && parse.msg.Equals("succeed")) {
					__img_good.gameObject.SetActive(false);
						__img_gooded.gameObject.SetActive(true);
                    // Adds one to the displayed count, e.g. "12" becomes "13"; int.Parse throws if
                    // the text is not an integer.
                    __txt_good.text = (int.Parse(__txt_good.text) + 1).ToString();
					// After recording event 14, sends request 1013 with the M_TASK content; the
					// null callback means its reply is not handled here.
					UserData.instance.SetEvent(14, 1);
                    Dictionary<string, string> args_1013_play = new Dictionary<string, string>();
                    args_1013_play.Add("M_TASK", Recv.content("USER_DATA_MODE_TASK"));
                    Recv.send(1013, args_1013_play, null);
                }
            }
        });
    }

    void evt_goback(GameObject go, string args)
    {
        // Returns to the session user's own view.
        Util.Go(Const.Session.userId);
    }

    void evt_open_mstore(GameObject go, string args)
    {
		Sound.instance.Play("ButtonOn");
		// While the Guide is paused, the order button does nothing beyond the click sound.
		if (Guide.instance.isPause()) { return; }
        Guide.instance.ClickMenu(args);
        UIDialog.instance.show("UI_DIALOG_MAIN_STORE");
        MasterStore.instance.__go_main.SetActive(false);
        // mainOpen is set on the order list before show() is called, with the store's main panel
        // already hidden.
        MasterStore.instance.__ms_order_list.mainOpen = true;
        MasterStore.instance.__ms_order_list.show();
    }
    
    /// <summary>
    /// Tweens the four corner panels to their anchored origin and the storage panel to (62, 0) over
    /// 0.5 s; it does not check owner or visitor mode.
    /// </summary>
    public void firstPurdah()
    {
        __rect_right_up.DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.InOutBack);
        __rect_right_down.DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.InOutBack);
        __rect_left_up.DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.InOutBack);
        __rect_left_down.DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.InOutBack);
        __rect_storage.DOAnchorPos(new Vector2(62, 0), 0.5f).SetEase(Ease.InOutBack);
    }
	void evt_open_dialog(GameObject go, string tags)
	{
		Sound.instance.Play("ButtonOn");
        // While the Guide is paused, only the step and tag pairs below may open a dialog; their
        // empty bodies just fall through to show it.
        if (Guide.instance.isPause()) {
            // For example, step 100702 with UI_DIALOG_SHOP reaches the show call, but step 100702
            // with UI_DIALOG_TASK matches no branch and returns.
            if (UserData.instance.step == 100602 && tags == "UI_DIALOG_TASK") {
            }
            else if (UserData.instance.step == 100702 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101302 && tags == "UI_DIALOG_TASK") {
            }
            else if (UserData.instance.step == 101502 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101503 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101606 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101702 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101703 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 101902 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 102102 && tags == "UI_DIALOG_SHOP") {
            }
            else if (UserData.instance.step == 102202 && tags == "UI_DIALOG_TASK") {
            }
            else if (UserData.instance.step == 102902 && tags == "UI_DIALOG_TASK") {
            }
            else if (UserData.instance.step == 103102 && tags == "UI_DIALOG_SHOP") {
            }
            else {
                return;
            }
        }
		// The dialog is shown before the Guide is told which menu was clicked.
		UIDialog.instance.show(tags);
        Guide.instance.ClickMenu(tags);
	}
        

    /// <summary>
    /// Slides the friend panel, keeping its x: to y=85 when the toggle is on and to y=-100 when it
    /// is off, over 0.2 s.
    /// </summary>
    void evt_toggle_friend(GameObject go)
    {
        Build.instance.unCollider();

        if (go.GetComponent<Toggle>().isOn)
        {
            Sound.instance.Play("ButtonOff");
            __go_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__go_friend.GetComponent<RectTransform>().anchoredPosition.x, 85), 0.2f);
        }
        else
        {
            Sound.instance.Play("ButtonOn");
    		__go_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__go_friend.GetComponent<RectTransform>().anchoredPosition.x, -100), 0.2f);
        }
    }
	
    public void evt_toggle_menu(GameObject go)
	{
        Build.instance.unCollider();
		// Collapse path: the strip narrows and the buttons drop to y=-120 with default easing and
		// staggered 0.2–0.4 s durations.
		if (toggle_menu) {
			Sound.instance.Play("ButtonOff");
			DOTween.To(() => __img_floor.GetComponent<RectTransform>().sizeDelta, x => __img_floor.GetComponent<RectTransform>().sizeDelta = x, new Vector2(60, 33), 0.3f);
			__btn_notice.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_notice.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.2f);
			__btn_role.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_role.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.3f);
			__btn_shop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_shop.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.3f);
			__btn_boat.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_boat.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.2f);
			__btn_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_friend.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.3f);
			__btn_setting.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_setting.GetComponent<RectTransform>().anchoredPosition.x, -120), 0.4f);
			toggle_menu = false;
			// The skeleton's animation is switched and Reset so the toggle icon matches the new
			// state.
			__sk_menu_toggle.AnimationName = "maojia";
			__sk_menu_toggle.Reset();

            // When a new shop item exists, its marker shows while the menu is collapsed and is
            // hidden again on expand.
            if (UserData.instance.newShopItem) {
                instance.__go_menu_new.SetActive(true);
            }
		} else {
			Sound.instance.Play("ButtonOn");
			DOTween.To(() => __img_floor.GetComponent<RectTransform>().sizeDelta, x => __img_floor.GetComponent<RectTransform>().sizeDelta = x, new Vector2(450, 33), 0.3f);
			// Expand path: the buttons rise to y=5 with InOutBack easing, which briefly
			// overshoots.
			__btn_notice.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_notice.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.4f).SetEase(Ease.InOutBack);
			__btn_role.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_role.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.3f).SetEase(Ease.InOutBack);
			__btn_shop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_shop.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.2f).SetEase(Ease.InOutBack);
			__btn_boat.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_boat.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.3f).SetEase(Ease.InOutBack);
			__btn_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_friend.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.2f).SetEase(Ease.InOutBack);
			__btn_setting.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_setting.GetComponent<RectTransform>().anchoredPosition.x, 5), 0.4f).SetEase(Ease.InOutBack);

			toggle_menu = true;
			

			__sk_menu_toggle.AnimationName = "maojian";
			__sk_menu_toggle.Reset();

            if (UserData.instance.newShopItem) {
                instance.__go_menu_new.SetActive(false);
            }
		}
        // The Guide is notified on both expand and collapse.
        Guide.instance.ClickMainMenu();
	}

    public void PayCallback(string msg)
    {
        // Shows the payment callback message in the debug text.
        __txt_debug.text = msg;
    }
    
    public void getItem(Vector2 begin, int itemId)
    {
        GameObject tmp = new GameObject();
        RectTransform trans = tmp.AddComponent<RectTransform>();
        // Layer 5 is Unity's built-in UI layer.
        trans.gameObject.layer = 5;
        trans.SetParent(this.transform);
        trans.localScale = new Vector3(1, 1, 1);
        Image img = tmp.AddComponent<Image>();
        // The icon comes from Conf.item(itemId).icon, with 80 passed to Atlas.setName.
        common.Atlas.setName(img, Conf.item(itemId).icon, 80);
        trans.localPosition = new Vector3(begin.x, begin.y, 0);
        GameObject go_star = UnityEngine.Object.Instantiate(__go_light_star) as GameObject;
        go_star.SetActive(true);
        go_star.transform.SetParent(trans);
        go_star.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        go_star.transform.localScale = new Vector3(320.0f, 320.0f, 320.0f);

        // X moves for 2 s while Y rises to 0.2 above the storage button in 0.8 s and settles onto
        // it in 1.2 s; both finish at 2 s, tracing an arc.
        trans.DOMoveX(Storage.instance.__btn_storage.transform.position.x - 0.1f, 2).SetEase(Ease.Linear);
        trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y + 0.2f, 0.8f).SetEase(Ease.Linear)
         .OnComplete(delegate() {
             trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y, 1.2f).SetEase(Ease.Linear);
         });
        // Shrinking starts after a 1 s delay and lasts 1 s, so it ends with the moves at 2 s; then
        // the icon is destroyed and storage shakes.
        trans.DOScale(new Vector3(0.3f, 0.3f, 0.3f), 1.0f).SetDelay(1.0f)
             .OnComplete(delegate() {
                 Destroy(tmp);
                 Storage.instance.shake();
             }); ;
    }

    public void getExp(Vector3 begin)
    {
        GameObject tmp = new GameObject();
        RectTransform trans = tmp.AddComponent<RectTransform>();
        trans.gameObject.layer = 5;
        trans.SetParent(this.transform);
        trans.localScale = new Vector3(1, 1, 1);
        Image img = tmp.AddComponent<Image>();
        common.Atlas.setName(img, "Icon_exp", 80);
        trans.localPosition = new Vector3(begin.x, begin.y , 0);
        // Local waypoints offset from the start, e.g. from (0,0) through (10,50), (30,0), (60,20)
        // to (70,0), give a hop over 1 s while the icon shakes.
        Vector3[] wayPointsB = new Vector3[4];
        wayPointsB[0] = trans.localPosition + new Vector3(10f, 50, 0);
        wayPointsB[1] = trans.localPosition + new Vector3(30f, 0, 0);
        wayPointsB[2] = trans.localPosition + new Vector3(60f, 20, 0);
        wayPointsB[3] = trans.localPosition + new Vector3(70f, 0, 0);

        trans.DOShakeRotation(1.0f, 90, 10, 90);
        trans.DOLocalPath(wayPointsB, 1.0f, PathType.Linear, PathMode.Ignore, 10, null)
             .OnComplete(delegate() {
                 GameObject go_star = UnityEngine.Object.Instantiate(__go_light_star) as GameObject;
                 go_star.SetActive(true);
                 go_star.transform.SetParent(trans);
                 go_star.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                 go_star.transform.localScale = new Vector3(320.0f, 320.0f, 320.0f);

                 // Runs only after the hop finishes, then flies the icon toward the exp slider for
                 // another 2 s.
                 trans.DOMoveY(UIStatus.instance.__img_exp_slider.transform.position.y, 2).SetEase(Ease.Linear);

                 // The x target gets random jitter of up to ±2 units, then ±0.9 units for the
                 // final 1.2 s leg, so successive icons land at slightly different points.
                 float rd = UnityEngine.Random.Range(-2f, 2f);
                 trans.DOMoveX(UIStatus.instance.__img_exp_slider.transform.position.x + rd, 0.8f).SetEase(Ease.Linear)
                      .OnComplete(delegate() {
                          rd = UnityEngine.Random.Range(-0.9f, 0.9f);
                          trans.DOMoveX(UIStatus.instance.__img_exp_slider.transform.position.x + rd, 1.2f).SetEase(Ease.Linear);
                      });
                 // Shrinks from 1 s into the flight and ends at 2 s, when the icon is destroyed,
                 // the sound plays and the slider shakes.
                 trans.DOScale(new Vector3(0.3f, 0.3f, 0.3f), 1.0f).SetDelay(1.0f)
                  .OnComplete(delegate() {
                      Destroy(tmp);
					Sound.instance.Play("GetExp");
                      UIStatus.instance.expShake();
                  });
             });
    }

    /// <summary>
    /// Same arc timing as getItem, but the target is the gold text, approached from 0.1 below, with
    /// no glow and no shake at the end.
    /// </summary>
    public void getGold(Vector3 begin)
   {
        GameObject tmp = new GameObject();
        RectTransform trans = tmp.AddComponent<RectTransform>();
        trans.gameObject.layer = 5;
        trans.SetParent(this.transform); 
        trans.localScale = new Vector3(1, 1, 1);
        Image img = tmp.AddComponent<Image>();
        common.Atlas.setName(img, "gold", 80);
        trans.localPosition = begin;

        trans.DOMoveX(UIStatus.instance.__txt_gold.transform.position.x, 2).SetEase(Ease.Linear);
        trans.DOMoveY(UIStatus.instance.__txt_gold.transform.position.y - 0.1f, 0.8f).SetEase(Ease.Linear)
         .OnComplete(delegate() {
            trans.DOMoveY(UIStatus.instance.__txt_gold.transform.position.y, 1.2f).SetEase(Ease.Linear);
         });
        // Spins one turn per 0.5 s for 99 loops, far longer than the icon's 2 s life.
        trans.DOLocalRotate(new Vector3(0, 0, 359), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.InSine).SetLoops(99);
        trans.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 1.0f).SetDelay(1.0f)
         .OnComplete(delegate() {
             Destroy(tmp);
         });
    }

    /// <summary>
    /// Unlike the other effects, this is a world-space SpriteRenderer under Build on layer 13,
    /// scaled by 100.
    /// </summary>
    public void SeedItem(Vector3 begin, int itemId)
    {
		GameObject tmp = new GameObject();
        tmp.layer = 13;
        SpriteRenderer srd = tmp.AddComponent<SpriteRenderer>();
        tmp.transform.SetParent(Build.instance.transform);
        tmp.transform.localScale = new Vector3(100f, 100f, 100f);
        common.Atlas.setName(srd, Conf.item(itemId).icon, 45);
        // Subtracting (0, -0.25, 0.1) raises the sprite by 0.25 and shifts z by -0.1, e.g. begin
        // (1,2,0) becomes (1,2.25,-0.1).
        tmp.transform.position = begin - new Vector3(0, -0.25f, 0.1f);

        // It then sinks from begin.y+0.25 to begin.y+0.1 over 1 s and is destroyed.
        tmp.transform.DOMoveY(begin.y + 0.1f, 1)
         .OnComplete(delegate() {
             Destroy(tmp);
         });
    }
}
