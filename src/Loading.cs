/*
 * Runs the loading scene. Awake starts the load coroutine when the static scenesName was set
 * beforehand, and otherwise shows an error. For the "NMain" scene, it first fetches the viewed
 * user's state with request 1000 and dispatches each reply entry, by its op code, to an init_
 * method that clears and refills a collection on UserData.instance. Only after that does it start
 * the asynchronous scene load; any other scene is loaded at once. show stores the AsyncOperation
 * in async, and Update turns its progress into the percentage text, while the small percent
 * strings set along the way mark which step was reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using libs.util;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{

    public Text __txt_status;

    private AsyncOperation async = null;
    /// <summary>
    /// Must be set before this scene starts. Awake checks it once, and show loads the scene it
    /// names.
    /// </summary>
    public static string scenesName = null;
    
    // Use this for initialization
    void Awake()
    {
        Sound.instance.setLoading();
        __txt_status.text = "0%";
        //同步数据
        if (scenesName != null)
        {
            // The work runs in a coroutine across frames. If scenesName is null, nothing loads and
            // the error text stays on screen.
            StartCoroutine(load());
        }
        else
        {
            __txt_status.text = "Scene Error!";
        }
    }
    private IEnumerator load()
    {
        // Waits one frame before any work, so the initial "0%" text is drawn first.
        yield return null;
        __txt_status.text = "0.1%";
        if (scenesName.Equals("NMain")) 
        {
            __txt_status.text = "0.2%";
            // userId equal to viewId means the player's own farm is being loaded; otherwise
            // another player's farm is being visited.
            if (Const.Session.userId == Const.Session.viewId)
            {
                // Counts how many of the six local cache files exist. Both outcomes below call
                // ServerData and differ only in the status text shown.
                int cacheCount = 0;
                int localUserId = 0;//在本地存储的角色的信息
                if (File.Exists(Util.DATA_PATH + "/build.dy"))
                {
                    cacheCount++;
                }
                if (File.Exists(Util.DATA_PATH + "/info.dy"))
                {
                    cacheCount++;
                }
                if (File.Exists(Util.DATA_PATH + "/item.dy"))
                {
                    cacheCount++;
                }
                if (File.Exists(Util.DATA_PATH + "/task.dy"))
                {
                    cacheCount++;
                }
                if (File.Exists(Util.DATA_PATH + "/role.dy"))                
                {
                    cacheCount++;
                }
                if (File.Exists(Util.DATA_PATH + "/order.dy"))
                {
                    cacheCount++;
                }
                if(cacheCount==6 && Const.Session.userId==localUserId)
                {
                    __txt_status.text = "0.5%";
                    ServerData();
                }
                else
                {
                    __txt_status.text = "0.6%";
                    ServerData();
                }
            }
            else
            {
                __txt_status.text = "0.4%";
                ServerData();
            }
        }
        else
        {
            __txt_status.text = "0.3%";
            StartCoroutine(show());
        }
    }
    /// <summary>
    /// Rebuilds UserData from the six local .dy files in a fixed order, parsing each file as JSON
    /// and passing it to the matching init_ method, then starts the scene load.
    /// </summary>
    private void localeData()
    {
        __txt_status.text = "0.8%";
        //build.dy
        string builds = Util.load(Util.DATA_PATH + "/build.dy");
        init_build(JsonMapper.ToObject(builds));

        //info.dy
        string info = Util.load(Util.DATA_PATH + "/info.dy");
        init_info(JsonMapper.ToObject(info));

        //item.dy
        string item = Util.load(Util.DATA_PATH + "/item.dy");
        init_item(JsonMapper.ToObject(item));

        //task.dy
        string task = Util.load(Util.DATA_PATH + "/task.dy");
        init_task(JsonMapper.ToObject(task));

        //role.dy
        string role = Util.load(Util.DATA_PATH + "/role.dy");
        init_role(JsonMapper.ToObject(role));

        //order.dy
        string order = Util.load(Util.DATA_PATH + "/order.dy");
        init_order(JsonMapper.ToObject(order));

        StartCoroutine(show());
    }
    private void ServerData()
    {
        __txt_status.text = "0.7%";
        // The reply is an array of strings, and each string is parsed with Json.parse into an op
        // and a msg.
        Recv.send(1000, "{\"uid\":" + Const.Session.viewId + "}", delegate (string[] res) {
            __txt_status.text = "0.9% "+Const.Session.viewId;

            for (int i = 0; i < res.Length; i++)
            {
                Debug.Log(" - " + res[i]);
                Parse ps = Json.parse(res[i]);
                // Ops are matched by substring with Contains, and the first code in this chain
                // that matches wins. An op containing both "2001" and "3001" therefore goes only
                // to init_info, and ops that match none of the codes are ignored.
                if (ps.op.Contains("2001"))
                {
                    init_info(ps.msg);
                }
                else if (ps.op.Contains("2008"))
                {
                    init_role(ps.msg);
                }
                else if (ps.op.Contains("3001"))
                {
                    init_build(ps.msg);
                }
                else if (ps.op.Contains("6001"))
                {
                    init_order(ps.msg);
                }
                else if (ps.op.Contains("6003"))
                {
                    init_item(ps.msg);
                }
                else if (ps.op.Contains("7001"))
                {
                    init_friend(ps.msg);
                }
                else if (ps.op.Contains("8001"))
                {
                    init_task(ps.msg);
                }
                else if(ps.op.Contains("9001"))
                {
                    init_boat(ps.msg);
                }
                else if (ps.op.Contains("9003"))
                {
                    init_berth(ps.msg);
                }
            }
            // The own farm records its tasks in the local task.dy; when viewing another player they
            // are reloaded from it so the player's own tasks replace the visited player's.
            if (Const.Session.userId != Const.Session.viewId)
            {
                //如果登录的时候记录到了任务，这里做特殊处理
                string task = Util.load(Util.DATA_PATH + "/task.dy");
                init_task(JsonMapper.ToObject(task));
            }
            else
            {
                Recv.content(UserData.M_TASK);
            }
            // The scene load starts only after every entry has been applied, so NMain opens with
            // UserData already filled.
            StartCoroutine(show());
        });

    }

    /// <summary>
    /// Replaces the building table: each top-level key becomes a BuildDataVo built from the key and
    /// the string form of its value.
    /// </summary>
    private void init_build(JsonData data)
    {
        UserData.instance.BUILD.Clear();
        foreach (string key in data.Inst_Object.Keys)
        {
            UserData.instance.BUILD.Add(key,new BuildDataVo(key, data[key].ToString()));
        }
    }

    private void init_berth(JsonData data)
    {
        UserData.instance.BERTH.Clear();
        foreach (string key in data.Inst_Object.Keys)
        {
            UserData.instance.BERTH.Add(key,data[key]);
        }
    }

    private void init_boat(JsonData data)
    {
        UserData.instance.BOAT.Clear();
        // list is walked only when it is a JSON object, and any other shape leaves BOAT empty.
        // total, extend and count are read either way, so they must be present and must parse as
        // integers.
        if(data["list"].IsObject)
        {
            foreach (string key in data["list"].Inst_Object.Keys)
            {
                UserData.instance.BOAT.Add(int.Parse(key), data["list"][key]);
            }
        }
        UserData.instance.BOAT_TOTAL = int.Parse(data["total"].ToString());
        UserData.instance.BOAT_EXTEND = int.Parse(data["extend"].ToString());
        UserData.instance.BOAT_COUNT = int.Parse(data["count"].ToString());
    }
    public void init_friend(JsonData data)
    {
        UserData.instance.FRIEND.Clear();
        IDictionary<string, JsonData> friends = data["list"].Inst_Object;
        foreach (string key in friends.Keys)
        {
            UserData.instance.FRIEND.Add(key,friends[key]);
        }
    }

    /// <summary>
    /// Rebuilds the task state from data["record"] and skips ids that Conf.task does not know.
    /// Status 3 puts an id only in TASK_COMPLETE, status 2 puts it in both TASK_COMPLETE and TASK,
    /// and any other status puts it only in TASK. For example, {"7":{"status":2}} adds 7 to both.
    /// TASK_TADAY keeps the "0000-00-00" placeholder unless record is an object, in which case
    /// data["taday"] is required.
    /// </summary>
    private void init_task(JsonData data)
    {
        UserData.instance.TASK.Clear();
        UserData.instance.TASK_COMPLETE.Clear();
        UserData.instance.TASK_TADAY = "0000-00-00";
        if (data["record"].IsObject)
        {
            foreach (string key in data["record"].Inst_Object.Keys)
            {
                if (Conf.task(int.Parse(key)) != null)
                {
                    int status = int.Parse(data["record"][key]["status"].ToString());
                    if (status == 3)
                    {
                        UserData.instance.TASK_COMPLETE.Add(int.Parse(key));
                    }
                    else
                    {
                        if(status==2)
                        {
                            UserData.instance.TASK_COMPLETE.Add(int.Parse(key));
                        }
                        UserData.instance.TASK.Add(int.Parse(key), data["record"][key]);
                    }
                }
            }
            UserData.instance.TASK_TADAY = data["taday"].ToString();
        }
    }
    private void init_order(JsonData data)
    {
        UserData.instance.ORDER.Clear();
        // data is a JSON array. Every field of every entry must hold an integer, except item,
        // which is kept as raw JsonData; a missing or non-numeric field throws.
        for (int i = 0; i < data.Count; i++)
        {
            OrderRole order = new OrderRole();
            order.orderId = int.Parse(data[i]["orderId"].ToString());
            order.item = data[i]["item"];
            order.star = int.Parse(data[i]["star"].ToString());
            order.style = int.Parse(data[i]["style"].ToString());
            order.exp = int.Parse(data[i]["exp"].ToString());
            order.gold = int.Parse(data[i]["gold"].ToString());
            order.stime = int.Parse(data[i]["stime"].ToString());
            order.delay = int.Parse(data[i]["delay"].ToString());
            UserData.instance.ORDER.Add(order);
        }
    }

    private void init_item(JsonData data)
    {
        UserData.instance.ITEM.Clear();
        // total and extend are required. list maps item-id keys to counts, so {"101": 3} gives
        // ITEM[101] = 3, and it is skipped unless it is an object.
        UserData.instance.PACK_TOTAL = int.Parse(data["total"].ToString());
        UserData.instance.PACK_EXTEND = int.Parse(data["extend"].ToString());
        if (data["list"].IsObject)
        {
            foreach (string key in data["list"].Inst_Object.Keys)
            {
                UserData.instance.ITEM.Add(int.Parse(key), int.Parse(data["list"][key].ToString()));
            }
        }
    }

    private void init_role(JsonData data)
    {
        UserData.instance.ROLE.Clear();
        foreach (string key in data.Inst_Object.Keys)
        {
            UserData.instance.ROLE.Add(int.Parse(key), data[key]);
        }
    }

    /// <summary>
    /// Keys that are read unconditionally must be present, and the numeric ones must parse as int.
    /// roleStyle, lastTime and isGood are applied only when present, so an absent one keeps its
    /// earlier value. lotteryLuck is always cleared first and then filled only when it is an
    /// object.
    /// </summary>
    private void init_info(JsonData data)
    {
        UserData.instance.userId = int.Parse(data["userId"].ToString());
        UserData.instance.nickname = data["nickname"].ToString();
        UserData.instance.gender = int.Parse(data["gender"].ToString());
        UserData.instance.sign = data["sign"].ToString();
        UserData.instance.level = int.Parse(data["level"].ToString());
        UserData.instance.exp = int.Parse(data["exp"].ToString());
        UserData.instance.fullexp = int.Parse(data["exp"].ToString());
        UserData.instance.vip = data["vip"];

        UserData.instance.use_avatar = int.Parse(data["use_avatar"].ToString());
        UserData.instance.happy = int.Parse(data["happy"].ToString());
        UserData.instance.happyCount = int.Parse(data["happyCount"].ToString());
        UserData.instance.workerCount = int.Parse(data["workerCount"].ToString());
        UserData.instance.buildCount = int.Parse(data["buildCount"].ToString());
        UserData.instance.gold = int.Parse(data["gold"].ToString());
        UserData.instance.diamond = int.Parse(data["diamond"].ToString());
        UserData.instance.good = int.Parse(data["good"].ToString());
        UserData.instance.orderCount = int.Parse(data["orderCount"].ToString());
        UserData.instance.bridge = data["bridge"];
        UserData.instance.obstruct = data["obstruct"];
        UserData.instance.firstLogin = int.Parse(data["firstLogin"].ToString());
        if (data.Inst_Object.ContainsKey("roleStyle"))
        {
            UserData.instance.roleStyle = int.Parse(data["roleStyle"].ToString());
        }
        //幸运抽奖活动
        UserData.instance.lotteryLuck.Clear();
        if (data.Inst_Object.ContainsKey("lotteryLuck") && data["lotteryLuck"].IsObject)
        {
            foreach (string key in data["lotteryLuck"].Inst_Object.Keys)
            {
                UserData.instance.lotteryLuck.Add(int.Parse(key), int.Parse(data["lotteryLuck"][key].ToString()));
            }
        }
        if (data.Inst_Object.ContainsKey("lastTime"))
        {
            UserData.instance.lastTime = int.Parse(data["lastTime"].ToString());
        }
        if (data.Inst_Object.ContainsKey("isGood"))
        {
            UserData.instance.isGood = int.Parse(data["isGood"].ToString());
        }
        UserData.instance.step = int.Parse(data["step"].ToString());
    }

    private IEnumerator show()
    {
        // Keeping the AsyncOperation in async is what lets Update report its progress.
        async = Application.LoadLevelAsync(scenesName);
        yield return async;
    }
    void Update()
    {
        if (async != null)
        {
            // progress runs from 0 to 1, so per is a percentage, and from 85 up it is shown as
            // 100. For example, 0.5 shows "50.00%" and 0.9 shows "100.00%", since "{0:F}" uses two
            // decimals by default.
            float per = async.progress * 100;
            if(per>=85)
            {
                per = 100f;
            }
            __txt_status.text = string.Format("{0:F}", per) + "%";
        }
    }
}
