// Job tests for the farm's start-up and map (notes/jobs.md A1-A7): each runs a job through the game's own
// code with the start's typed commands against the server stand-in, and checks what the job changes.
using System.IO;
using System.Linq;
using GameStart;
using UnityEngine;
using UnityEngine.UI;
using entity;
using Xunit;

public class FarmJobTests
{
    // A map touch where a building shows.
    static void Touch(BuildDataVo b) { Play.Do("touch " + b.go.name); }

    static string EnterTip() { return Enter.instance.__txt_tips.gameObject.activeSelf ? Enter.instance.__txt_tips.FindChild("Text").GetComponent<Text>().text : null; }

    [Fact]
    public void StartUpDownloadsTheConfigTablesThenOpensLogin()
    {
        Play.Start();
        Play.Mark();
        if (Directory.Exists(Util.RES_PATH)) Directory.Delete(Util.RES_PATH, true);
        Host.Boot("Check");
        Assert.True(Play.Until(() => EngineHost.SceneName == "Login"), "Login never opened");
        foreach (string f in Directory.GetFiles(Play.Res))
            Assert.Equal(File.ReadAllText(f), f.EndsWith(".json") ? Util.load(Util.RES_PATH + Path.GetFileName(f)) : File.ReadAllText(Util.RES_PATH + Path.GetFileName(f)));
        Assert.True(Play.AtLogin(), "the menu never showed");
        Assert.True(Play.Logged("init...itemVo.." + File.ReadLines(Play.Res + "/item.json").Count(l => l.StartsWith("{")) + " rows."));
    }

    [Fact]
    public void StartUpKeepsTheTablesItHasWhenADownloadFails()
    {
        Play.Start();
        Play.Mark();
        Host.Boot("Check");
        Assert.True(Play.AtLogin(), "the menu never showed");
        string ver = Util.RES_PATH + "version.dy", res = Path.Combine(Play.Root, "res");
        try
        {
            // No server: version.dy stays as it is and Login opens.
            Play.Serve(null);
            Host.Boot("Check");
            Assert.True(Play.AtLogin(), "the menu never showed");
            Assert.Equal(File.ReadAllText(Play.Res + "/version.dy"), File.ReadAllText(ver));
            // An empty version.dy fetches every table; vip.json, missing on the server, keeps its copy and
            // leaves version.dy unwritten, so the next start fetches it again.
            Directory.CreateDirectory(res);
            foreach (string f in Directory.GetFiles(Play.Res))
                if (!f.EndsWith("vip.json")) File.Copy(f, Path.Combine(res, Path.GetFileName(f)), true);
            Play.Serve(res);
            File.WriteAllText(ver, "");
            Host.Boot("Check");
            Assert.True(Play.AtLogin(), "the menu never showed");
            Assert.Equal(File.ReadAllText(Play.Res + "/vip.json"), Util.load(Util.RES_PATH + "vip.json"));
            Assert.Equal("", File.ReadAllText(ver));
        }
        finally { Play.Serve(Play.Res); }
    }

    [Fact]
    public void QuickStartRegistersThenQuickAndAccountLoginsReturnToTheSameFarm()
    {
        Play.NewPlayer();
        int uid = Const.Session.userId;
        string[] account = Util.cookie();
        Assert.True(uid > 0 && account[0] != null && account[1] != null);
        // Quick start again: the kept account logs in (op 1002) instead of a new one.
        Play.QuickStart();
        Assert.Equal(uid, Const.Session.userId);
        // The account form: a wrong password gives the server's tip, the right one the farm.
        Util.delCookie();
        Host.Boot("Check");
        Assert.True(Play.AtLogin(), "the menu never showed");
        Play.Do("tap Enter.__btn_login");
        Play.Do("type Login.__txt_passport " + account[0]);
        Play.Do("type Login.__txt_password wrong");
        Play.Do("tap Login.__btn_submit");
        Assert.True(Play.Until(() => EnterTip() != null, 5));
        Assert.Equal("账号或密码错误", EnterTip());
        Assert.Equal("Login", EngineHost.SceneName);
        Play.Do("type Login.__txt_password " + account[1]);
        Play.Do("tap Login.__btn_submit");
        Assert.True(Play.AtFarm(), "account login never reached the farm");
        Assert.Equal(uid, Const.Session.userId);
        // The platform's sign-in replies, as the Android host sends them: a failure shows its tip, a signed-in
        // new user gets a farm of its own through 1014.
        Host.Boot("Check");
        Assert.True(Play.AtLogin(), "the menu never showed");
        Play.Do("send Enter LoginCallback 登录失败|0|0|1");
        Assert.Equal("登录失败", EnterTip());
        Play.Do("send Enter LoginCallback 1|4711|0|0");
        Assert.True(Play.AtFarm(), "the platform's sign-in never reached the farm");
        Assert.True(Play.Logged("?op=1014&") && Const.Session.userId != uid);
    }

    [Fact]
    public void LoadingAFarmBringsBackWhatTheServerKeeps()
    {
        UserData u = Play.NewPlayer();
        u.gold = 777;
        u.BUILD["2"].x = 30;
        Recv.time_save(); // what the 20-second ping does
        Play.Until(() => false, 1);
        Host.Boot("Check");
        Assert.True(Play.AtLogin(), "the menu never showed");
        Play.Mark();
        Play.Do("tap Enter.__btn_quick");
        Assert.True(Play.AtFarm(), "the farm never loaded");
        Assert.True(Play.Logged("Canvas/Loading/__txt_status: 100"));
        u = UserData.instance;
        Assert.Equal("777", UIStatus.instance.__txt_gold.text);
        Assert.Equal(5, u.BUILD.Count);
        Assert.Equal("plant_nongtian-x30y4", u.BUILD["2"].go.name);
        Assert.NotNull(u.BUILD["1"].go);
    }

    [Fact]
    public void HarvestingARipeFieldStoresTheCropAndEmptiesTheField()
    {
        UserData u = Play.NewPlayer();
        BuildDataVo field = u.BUILD["2"];
        Assert.True(Play.Until(() => field.status == 4, 5), "the wheat never ripened");
        int wheat = u.itemNum(1001), exp = u.exp;
        Touch(field);
        Assert.Equal(0, field.args1);
        Assert.Equal(wheat + 2, u.itemNum(1001));
        Assert.True(u.exp > exp);
        Assert.Equal(4, u.BUILD["3"].status); // the field beside it stays ripe
    }

    [Fact]
    public void PlantingASeedOnAnEmptyFieldUsesTheSeed()
    {
        UserData u = Play.NewPlayer();
        BuildDataVo field = u.BUILD["2"];
        Assert.True(Play.Until(() => field.status == 4, 5), "the wheat never ripened");
        Touch(field); // harvested: the field is empty
        Play.Do("touch " + field.go.name + " by 300 0"); // a pan along one axis is no tap
        Assert.False(Play.Until(() => Bubble.instance.showState, 1), "a pan opened the seed bubble");
        Touch(field);
        Assert.True(Play.Until(() => Bubble.instance.showState, 3), "no seed bubble");
        int wheat = u.itemNum(1001);
        Play.Do("tap BubbleItem#Item0"); // level 1 grows wheat only
        Assert.Equal("xiaomai_1", field.shape); // the first stage's look
        Assert.Equal(1001, field.args1);
        Assert.Equal(wheat - 1, u.itemNum(1001));
        Assert.Equal(3, field.status);
        Assert.False(Bubble.instance.showState);
    }

    [Fact]
    public void PlacingABoughtFlowerBedThenMovingAndTakingItBack()
    {
        UserData u = Play.NewPlayer();
        u.level = 6; // moving needs level 6
        int gold = u.gold, builds = u.BUILD.Count;
        Play.Do("tap UIMain.__btn_shop");
        Play.Do("tap Tab2");
        Play.Do("tap Tab2"); // the selected tab stays on, so the next tab's tap switches
        Play.Do("tap Tab1");
        Assert.Null(Host.Resolve("21"));
        Play.Do("tap Tab2");
        Assert.True(Play.Until(() => Host.Resolve("21") != null, 2), "no flower bed on sale");
        Play.Do("tap 21");
        Assert.True(UIMoveBar.instance.gameObject.activeSelf, "no move bar");
        Play.Do("tap UIMoveBar.__btn_submit");
        Assert.Equal(gold - 30, u.gold);
        Assert.Equal(builds + 1, u.BUILD.Count);
        BuildDataVo bed = u.BUILD.Values.Single(b => b.staticId == 5001);
        int x = bed.x, y = bed.y;
        Assert.True(Play.Until(() => !UIDialog.DIALOG_IS_OPEN, 3), "the shop never closed");
        Play.Do("touch " + bed.go.name + " for 0.8 by 0 128"); // held, then dragged two cells up the screen: x+2, y+2
        Assert.True(UIMoveBar.instance.__btn_tkback.activeSelf, "no take-back in the move bar");
        Play.Do("tap UIMoveBar.__btn_submit");
        Assert.Equal((x + 2, y + 2), (bed.x, bed.y));
        Play.Do("touch " + bed.go.name + " for 0.8");
        Play.Do("tap UIMoveBar.__btn_tkback");
        Assert.DoesNotContain(bed, u.BUILD.Values);
        Assert.Equal(1, u.itemNum(ItemVo.list.Values.Single(i => i.typeId == 2 && i.buildId == 5001).id));
    }

    [Fact]
    public void FeedingAChickenUsesFeedAndStartsItsTimer()
    {
        UserData u = Play.NewPlayer();
        u.level = 15; // the chicken pen opens at level 3, a second one at 15
        for (int pens = 0; pens < 2; pens++)
        {
            Play.Do("tap UIMain.__btn_shop");
            Play.Do("tap Tab3");
            Play.Until(() => Host.Resolve("33") != null, 2);
            Play.Do("tap 33");
            Assert.True(Play.Until(() => UIMoveBar.instance.gameObject.activeSelf, 2), "no move bar");
            if (pens == 1) Play.Do("touch " + u.BUILD["-1"].go.name + " by 0 -128"); // off the first pen, which stands where a new one shows
            Play.Do("tap UIMoveBar.__btn_submit");
        }
        Assert.Equal(2, u.BUILD.Count(b => b.Value.staticId == 3001 && b.Key != "-1"));
        BuildDataVo pen = u.BUILD.Values.First(b => b.staticId == 3001);
        Play.Do("tap UIMain.__btn_shop");
        Play.Until(() => Host.Resolve("31") != null, 2);
        Play.Do("tap 31");
        Play.Do("tap BuyConfirm.__btn_submit");
        Assert.Single(u.BUILD.Values.SelectMany(b => b.pet.Values)); // one chicken paid, one in the pens
        Assert.Single(pen.pet);
        int feed = u.itemNum(1019);
        Assert.True(Play.Until(() => !UIDialog.DIALOG_IS_OPEN, 3), "the shop never closed");
        Touch(pen);
        Assert.True(Play.Until(() => Bubble.instance.showState, 3), "no feed bubble");
        Play.Do("tap BubbleItem#Item0");
        Assert.Equal(feed - 1, u.itemNum(1019));
        Assert.Equal(1, pen.pet.Values.Single().status);
    }
}
