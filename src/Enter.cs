/*
 * Drives the login screen. Start wires the button handlers, reads each local config table and logs
 * its row count, then calls begin to animate the quick-start and login buttons into place. Quick
 * start either logs in with the credentials from Util.cookie or registers a newly generated
 * account, and both paths hand the server reply to Login.instance.login. LoginCallback takes a
 * '|'-separated result string from outside and, on success, requests the role data with the
 * returned user id. The loging flag is shared by these paths, so a second quick-start press is
 * ignored while a request is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using libs.util;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;
using System;
using entity;

public partial class Enter : MonoBehaviour {

    public GameObject __go_loginBG;
    public Button __btn_quick;
    public Button __btn_login;
    public Button __btn_weibo;
    public RectTransform __rect_logo;
    public RectTransform __txt_tips;
    public GameObject __go_login;
    public Text __txt_version;

    public SkeletonAnimation __ske_movie;
    public Button __btn_skip;
    /// <summary>
    /// Set when a quick-start request goes out and cleared in its reply callback or in
    /// LoginCallback. While it is set, further quick-start presses only play the click sound.
    /// </summary>
    private bool loging = false;

    public Button __btn_about;
    public Button __btn_more_game;
    public Button __btn_exit;

    public GameObject __go_about;
    public Button __btn_close_about;

    public Text __txt_result;

    /// <summary>
    /// Assigned in Start so that other code, and LoginCallback itself, can reach the live login
    /// screen.
    /// </summary>
    public static Enter instance = null;
    void Start()
    {
        __btn_skip.gameObject.SetActive(false);
        __ske_movie.gameObject.SetActive(false);
        //启动菜单背景音
        Sound.instance.setLogin();
        instance = this;
        __txt_result.text = string.Empty;
        Util.o(__btn_quick).press(evt_quick);
        Util.o(__btn_login).press(evt_login);
        Util.o(__btn_skip).press(evt_skip);
        Util.o(__btn_about).press(evt_gameinfo, "about");
        Util.o(__btn_more_game).press(evt_gameinfo, "more");
        Util.o(__btn_exit).press(evt_gameinfo, "exit");
        Util.o(__btn_close_about).press(evt_close_about);

        // All three entry buttons start hidden. begin re-shows the quick and login buttons with an
        // intro animation, while the weibo button stays hidden.
        __btn_weibo.gameObject.SetActive(false);
        __btn_quick.gameObject.SetActive(false);
        __btn_login.gameObject.SetActive(false);

        //init local conf data...
        Dictionary<int, ItemVo> itemVo_map = libs.core.BaseEntity<ItemVo>.list;
        // Each table's list is read here, and only its row count is used, in these log lines.
        Debug.Log("init...itemVo.." + itemVo_map.Count + " rows.");
        Dictionary<int, CropVo> cropVo_map = libs.core.BaseEntity<CropVo>.list;
        Debug.Log("init...CropVo.." + cropVo_map.Count + " rows.");
        Dictionary<int, TaskVo> taskVo_map = libs.core.BaseEntity<TaskVo>.list;
        Debug.Log("init...TaskVo.." + taskVo_map.Count + " rows.");
        Dictionary<int, LevelVo> levelVo_map = libs.core.BaseEntity<LevelVo>.list;
        Debug.Log("init...LevelVo.." + levelVo_map.Count + " rows.");
        Dictionary<int, BuildVo> buildVo_map = libs.core.BaseEntity<BuildVo>.list;
        Debug.Log("init...BuildVo.." + buildVo_map.Count + " rows.");
        Dictionary<int, StoreVo> storeVo_map = libs.core.BaseEntity<StoreVo>.list;
        Debug.Log("init...StoreVo.." + storeVo_map.Count + " rows.");

        Dictionary<int, LotlabelVo> lotlabelVo_map = libs.core.BaseEntity<LotlabelVo>.list;
        Debug.Log("init...LotlabelVo.." + lotlabelVo_map.Count + " rows.");
        Dictionary<int, LotteryVo> lotteryVo_map = libs.core.BaseEntity<LotteryVo>.list;
        Debug.Log("init...LotteryVo.." + lotteryVo_map.Count + " rows.");

        begin();
    }

    public void begin()
    {
        // Every transform value is reset before animating, so a repeat call replays the same intro
        // from the start.
        Sound.instance.setLogin();
        // The about, more-games and exit buttons are shown only when Const.GAME_PLATFORM is "3";
        // on any other value they are hidden.
        if(Const.GAME_PLATFORM.Equals("3"))
        {
            __btn_about.gameObject.SetActive(true);
            __btn_more_game.gameObject.SetActive(true);
            __btn_exit.gameObject.SetActive(true);
        }
        else
        {
            __btn_about.gameObject.SetActive(false);
            __btn_more_game.gameObject.SetActive(false);
            __btn_exit.gameObject.SetActive(false);
        }
        __txt_version.text = "P4 V" + Application.version;
        //init
        Vector3 quickPos = new Vector3(-160f, -100, 0f);
        Vector3 loginPos = new Vector3(160f, -100, 0f);
        __btn_quick.gameObject.SetActive(true);
        __btn_login.gameObject.SetActive(true);

        // Both buttons start stacked at the panel centre at half size. Over 0.8 s they grow to
        // full size and move out to x = -160 and x = 160 at y = -100, and OutBack overshoots
        // slightly before settling.
        __btn_quick.transform.localPosition = Vector3.zero;
        __btn_login.transform.localPosition = Vector3.zero;

        __btn_quick.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        __btn_login.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        __btn_quick.transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
        __btn_login.transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);

        __btn_quick.transform.DOLocalMove(quickPos, 0.8f).SetEase(Ease.OutBack);
        __btn_login.transform.DOLocalMove(loginPos, 0.8f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// One handler serves three buttons, told apart by the argument bound in Start. Any other
    /// argument does nothing.
    /// </summary>
    void evt_gameinfo(GameObject go,string args)
    {
        if(args=="more")//更多游戏
        {
            SDK.instance.More();
        }
        else if (args == "about")
        {
            __go_about.SetActive(true);
        }
        else if (args == "exit")
        {
            SDK.instance.Exit();
        }
    }
    void evt_close_about(GameObject go, string args)
    {
        __go_about.SetActive(false);
    }

    void evt_quick(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        // The click sound plays before this guard, so a repeated press is still heard but sends
        // nothing.
        if (loging)
        {
            return;
        }
        loging = true;
        // Util.cookie returns stored credentials. The existing account is logged in with request
        // 1002 only when both the passport slot and the password slot are non-null.
        string[] str = Util.cookie();
        if (str[0] != null && str[1] != null)
        {
            //登录
            string passport = str[0];
            string password = str[1];
            Recv.send(1002, "{\"passport\":\"" + passport + "\", \"password\":\"" + password + "\"}", delegate(string[] res) {
                loging = false;
                Login.instance.login(passport, password, res);
            });
        }
        else
        {
            //创建临时账户
            DateTime d = DateTime.Now;
            // Otherwise a new account is registered with request 1001. The passport joins year,
            // month, day, hour and minute with no zero padding, then adds two Random.Range(10, 99)
            // values, each from 10 to 98. For example, hour 9 and minute 5 contribute "95", not
            // "0905".
            string passport = d.Year + "" + d.Month + "" + d.Day + "" + d.Hour + "" + d.Minute + "" + UnityEngine.Random.Range(10, 99) + "" +
                              UnityEngine.Random.Range(10, 99);
            // Sixteen random bytes become a 32-character uppercase hex password: BitConverter
            // produces "AB-01-..." and the dashes are then removed.
            byte[] secret = new byte[16];
            new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(secret);
            string password = BitConverter.ToString(secret).Replace("-", string.Empty);
            Recv.send(1001, "{\"passport\":\"" + passport + "\", \"password\":\"" + password + "\"}", delegate(string[] res) {
                // The generated passport and password are passed on with the reply, so Login can
                // keep them for this new account.
                loging = false;
                Login.instance.login(passport,password, res);
            });
        }
    }

    public void LoginCallback(string msg)
    {
        this.__txt_result.text = "正在读取角色信息...";
        loging = false;

        // msg holds four '|'-separated fields: ss[0], a user id, a time, and an integer result.
        // For example, "x|123|456|0" succeeds and sends request 1014 with a = 4, b = "123" and c =
        // "456". Fewer than four fields, or a non-integer result, throws.
        string[] ss = msg.Split('|');
        string sex = ss[0];

        string sUserId = ss[1];
        string sTime = ss[2];
        int result = int.Parse(ss[3]);
        if (result != 0)
        {
            // On a non-zero result, the first field is shown through tips and no request is sent.
            Enter.instance.tips(sex);
        }
        else
        {
            this.__txt_result.text = "正在读取角色信息...";
            Recv.send(1014, "{\"a\":\"" + 4 + "\", \"b\":\"" + sUserId + "\", \"c\":\"" + sTime + "\"}", delegate (string[] res) {
                // The user id is passed to Login.instance.login as both the passport and the
                // password.
                Login.instance.login(sUserId, sUserId, res);
            });
        }
    }
    void evt_login(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        // The login panel takes over, and this panel slides away through hide.
        Login.instance.show();
        hide();
    }

    void evt_skip(GameObject go, string args)
    {
        // Resets the skeleton animation and then leaves for the NMain scene.
        instance.__ske_movie.Reset();
        Util.Go("NMain");
    }

    public void show()
    {
        // show and hide only slide this panel vertically over 0.5 s, to y = 0 or y = -1000. The
        // buttons stay active throughout.
        transform.DOLocalMoveY(0f, 0.5f);
    }

    public void hide()
    {
        transform.DOLocalMoveY(-1000f, 0.5f);
    }
    private void fp()
    {
        __txt_tips.gameObject.SetActive(false);
    }
}
