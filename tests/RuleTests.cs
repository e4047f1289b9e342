// Tests of the rules the jobs rest on, through the game's own classes: spending, bonuses, levels, tasks,
// the config tables' file format, map cells and reply pieces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using entity;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    static readonly string Res = Play.Res;

    // As Check leaves them: every res/<name>.json saved with Util.save in the game's json folder.
    static RuleTests()
    {
        Play.Mark(); // the shared data folder (Application.persistentDataPath is read once a run)
        Directory.CreateDirectory(Util.RES_PATH);
        foreach (string f in Directory.GetFiles(Res, "*.json"))
            Util.save(Util.RES_PATH + Path.GetFileName(f), File.ReadAllText(f));
        EngineHost.RegisterScene("Rules", () => {
            UIStatus s = new GameObject("UIStatus").AddComponent<UIStatus>();
            s.__spr_vip = new Sprite[11]; s.__spr_gender = new Sprite[2]; s.__spr_avatar = new Sprite[8];
            UIDialog d = new GameObject("UIDialog").AddComponent<UIDialog>();
            d.__go_txt_tips = new GameObject("tips");
            new GameObject("Text").AddComponent<Text>().transform.SetParent(d.__go_txt_tips.transform);
            d.__go_txt_tips.SetActive(false);
            UIDialog.instance = d;
            GameObject main = new GameObject("UIMain");
            main.SetActive(false);
            UIMain.instance = main.AddComponent<UIMain>();
        });
    }

    static List<string> Capture(Action a)
    {
        List<string> logs = new List<string>();
        Action<string> prev = EngineHost.Log;
        EngineHost.Log = logs.Add;
        try { a(); } catch (Exception e) { logs.Add(e.InnerException?.Message ?? e.Message); } finally { EngineHost.Log = prev; }
        return logs;
    }

    // A fresh player and the least of NMain the rules touch: the status bar, the dialog's tip, the main HUD.
    static UserData Player(bool scene = true)
    {
        EngineHost.Reset();
        UserData.instance = null;
        UserData u = UserData.instance;
        u.vip = JsonMapper.ToObject("{\"level\":0,\"expire\":0,\"exp\":0}");
        u.level = 1; u.happy = u.happyCount = 100;
        Const.Session.userId = Const.Session.viewId = 0;
        UIDialog.DIALOG_IS_OPEN = false;
        UIDialog.QUEUE_LEVEL_UP.Clear();
        Util.SyncServerTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        if (scene) { Application.LoadLevel("Rules"); EngineHost.Step(); }
        return u;
    }

    static string Tip() { return UIDialog.instance.__go_txt_tips.activeSelf ? UIDialog.instance.__go_txt_tips.transform.FindChild("Text").GetComponent<Text>().text : null; }

    [Fact]
    public void ConsumeSpendsOnlyWhatThePlayerHas()
    {
        UserData u = Player();
        u.gold = 100; u.diamond = 5; u.good = 3;
        List<bool> got = new List<bool>();
        u.consume(3, 30, ok => got.Add(ok));
        Assert.Equal(70, u.gold);
        Assert.Equal("70", UIStatus.instance.__txt_gold.text);
        Assert.Null(Tip());
        u.consume(3, 71, ok => got.Add(ok));
        Assert.Equal(70, u.gold);
        Assert.Equal("您的金币不足哟。", Tip());
        u.consume(2, 6, ok => got.Add(ok));
        Assert.Equal(5, u.diamond);
        Assert.Equal("您的钻石不足哟。", Tip());
        u.consume(4, 3, ok => got.Add(ok));
        Assert.Equal(0, u.good);
        u.consume(4, 1, ok => got.Add(ok));
        Assert.Equal(0, u.good);
        Assert.Equal("您的赞数不足哟。", Tip());
        // every answer came back, so no spend left the lock set
        Assert.Equal(new[] { true, false, false, true, false }, got);
    }

    [Theory]
    [InlineData(0, 100, 100, 6, 100)]  // no vip, plain role, happy: a duration is unchanged
    [InlineData(1, 100, 100, 6, 98)]   // vip 1 farmSpeed -2%
    [InlineData(2, 100, 20, 5, 96)]    // vip 2 buildSpeed -4%; profit 5 is no duration, mood does not count
    [InlineData(0, 105, 100, 7, 90)]   // role 105 yieldTime 10% off a work time
    [InlineData(0, 100, 50, 8, 125)]   // mood 30..69% adds a quarter
    [InlineData(1, 105, 20, 6, 137)]   // mood under 30% adds half of the vip-cut time, role cut taken off: 98-10+49
    [InlineData(0, 101, 20, 1, 105)]   // role 101 taskGold +5% on task gold
    public void BufferAppliesVipRoleAndMood(int vip, int role, int happy, int profit, int expected)
    {
        UserData u = Player(false);
        u.vip["level"] = vip;
        u.roleStyle = role;
        u.happy = happy;
        Assert.Equal(expected, u.buffer(profit, 100));
    }

    [Fact]
    public void AddExpCarriesOverOneLevelAndStopsAtTheTop()
    {
        UserData u = Player();
        UIDialog.DIALOG_IS_OPEN = true;
        int need = Conf.level(1).exp;
        u.exp = need - 5;
        u.addExp(3);
        Assert.Equal((1, need - 2), (u.level, u.exp));
        Assert.Empty(UIDialog.QUEUE_LEVEL_UP);
        u.addExp(10);
        Assert.Equal((2, 8), (u.level, u.exp));
        Assert.Equal(13, u.fullexp);
        Assert.Equal(new[] { 2 }, UIDialog.QUEUE_LEVEL_UP.ToArray());
        Assert.Equal("2", UIStatus.instance.__txt_lv.text);
        u.level = LevelVo.list.Count;
        u.exp = 0;
        u.addExp(50);
        Assert.Equal(0, u.exp);
        Assert.Equal(LevelVo.list.Count, u.level);
        UIDialog.DIALOG_IS_OPEN = false;
        UIDialog.QUEUE_LEVEL_UP.Clear();
    }

    static (int num, int status) Task(UserData u, int id)
    {
        return (int.Parse(u.TASK[id]["num"].ToString()), int.Parse(u.TASK[id]["status"].ToString()));
    }

    [Fact]
    public void SetEventAdvancesAndCompletesTasks()
    {
        UserData u = Player(false);
        string today = Util.TADAY;
        Const.Session.level = 2;
        // task 101: harvest 4 of item 1001 (target 7); 102 (item 2001) needs 101 done; 201 is a daily not yet given
        u.SetEvent(7, 1001, 1);
        u.SetEvent(7, 1001, 2);
        Assert.Equal((3, 1), Task(u, 101));
        u.SetEvent(7, 2001, 1);
        Assert.Equal((3, 1), Task(u, 101));
        Assert.False(u.TASK.ContainsKey(102));
        Assert.False(u.TASK.ContainsKey(201));
        u.SetEvent(7, 1001, 5);
        Assert.Equal((4, 2), Task(u, 101));
        // a given daily task counts too and stamps the day
        Util.TADAY = "2030-01-02";
        u.TASK[201] = u.newTaskData();
        u.SetEvent(7, 1001, 1);
        Assert.Equal((1, 1), Task(u, 201));
        Assert.Equal("2030-01-02", u.TASK_TADAY);
        Util.TADAY = today;
        // task 108 (target 1, reach level 8) holds the current value instead of adding
        u.TASK_COMPLETE.Add(107);
        Const.Session.level = 6;
        u.SetEvent(1, 7);
        u.SetEvent(1, 7);
        Assert.Equal((7, 1), Task(u, 108));
        u.SetEvent(1, 9);
        Assert.Equal((8, 2), Task(u, 108));
    }

    [Fact]
    public void EntityRowsFollowTheIdsLine()
    {
        Util.save(Util.RES_PATH + "msg.json", "7,8,9\n{\"ID\":7,\"Type\":2,\"text\":\"a|b\"}\n{\"id\":8,\"text\":5,\"extra\":1}\n{broken\n");
        Dictionary<int, MsgVo> list = null;
        List<string> logs = Capture(() => list = MsgVo.list);
        Assert.Equal(new[] { 7, 8, 9 }, list.Keys.ToArray());
        Assert.Equal((7, 2, "a|b"), (list[7].id, list[7].type, list[7].text));
        Assert.Equal((8, 0, "5"), (list[8].id, list[8].type, list[8].text));
        Assert.Null(list[9]);
        Assert.Equal(3, logs.Count(l => l.StartsWith("[warning]")));
        Assert.Contains(logs, l => l.Contains("hasnot field \"extra\""));
        Assert.Null(MsgVo.GetNew(10));
        Assert.Null(Conf.item(999999));
    }

    [Fact]
    public void SaveAndLoadRoundTrip()
    {
        string path = Util.DATA_PATH + "rules.dy";
        string text = "1001,1002\n{\"name\":\"小麦 | 玉米\"}\n";
        Assert.True(Util.save(path, text));
        Assert.Equal(text, Util.load(path));
        byte[] file = File.ReadAllBytes(path);
        int len = BitConverter.ToInt32(file, 0);
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).Length, len);
        Assert.Equal(8 + len, file.Length);
        Assert.InRange(BitConverter.ToInt32(file, 4), 160, 199);
        Assert.Null(Util.load(path + ".none"));
    }

    [Theory]
    [InlineData(0, 0, 0, 0)]
    [InlineData(3, 10, 3, 10)]
    [InlineData(20, 4, 20, 4)]
    [InlineData(35, 39, 35, 39)]
    [InlineData(36, 5, -1, 5)]    // past the map's last column
    [InlineData(5, 40, 5, -1)]    // past the last row
    [InlineData(-1, -1, -1, -1)]  // below the map
    public void MapCellAndBack(int x, int y, int ex, int ey)
    {
        Vector3 p = Util.GridPoint(x + 0.5f, y + 0.5f, 1, 1);
        Vector2 cell = Util.getMouse(p.x - (-78f), p.y - (-780f));
        Assert.Equal(new Vector2(ex, ey), cell);
    }

    [Fact]
    public void ReplyPieceMissingAKeyShowsTheNetworkTip()
    {
        Player();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7;
        Parse ok = libs.util.Json.parse("{\"ret\":0,\"op\":\"1016\",\"version\":\"1\",\"unixtime\":" + now + ",\"msg\":{\"code\":1}}");
        Assert.Equal((0, "1016", "1", now, "1"), (ok.ret, ok.op, ok.version, ok.unixtime, ok.msg["code"].ToString()));
        Assert.Equal(now, Util.unixtime);
        Assert.Null(Tip());
        Parse cut = libs.util.Json.parse("{\"ret\":2,\"op\":\"1017\",\"version\":\"1\",\"unixtime\":" + (now + 60) + "}");
        Assert.Equal((2, "1017", "1", now + 60, null), (cut.ret, cut.op, cut.version, cut.unixtime, cut.msg));
        Assert.Equal(now, Util.unixtime);
        Assert.Equal("网络异常，请稍后再试。", Tip());
        // A piece that is no JSON (an error page) shows the tip too and matches no op.
        UIDialog.instance.__go_txt_tips.SetActive(false);
        Assert.Equal("", libs.util.Json.parse("<html>").op);
        Assert.Equal("网络异常，请稍后再试。", Tip());
    }
}
