// Job tests for the farm's start-up and map (notes/jobs.md A1-A7): each runs a job through the game's own
// code with the start's typed commands against the server stand-in, and checks what the job changes.
using System.IO;
using System.Linq;
using GameStart;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using entity;
using Xunit;

public class FarmJobTests
{
    // A map touch on the middle of a building's first cell.
    static void Touch(BuildDataVo b) { Play.TouchCell(b.x + 0.5f, b.y + 0.5f); }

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
    public void QuickStartRegistersThenQuickAndAccountLoginsReturnToTheSameFarm()
    {
        Play.NewPlayer();
        int uid = Const.Session.userId;
        string[] account = Util.cookie();
        Assert.True(uid > 0 && account[0] != null && account[1] != null);
        // Quick start again: the kept account logs in (op 1002) instead of a new one.
        Host.Boot("Check");
        Assert.True(Play.AtLogin(), "the menu never showed");
        Play.Do("tap Enter.__btn_quick");
        Assert.True(Play.AtFarm(), "quick login never reached the farm");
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
        Touch(field);
        Assert.True(Play.Until(() => Bubble.instance.showState, 3), "no seed bubble");
        int wheat = u.itemNum(1001);
        Play.Do("tap BubbleItem#Item0"); // level 1 grows wheat only
        Assert.Equal(1001, field.args1);
        Assert.Equal(wheat - 1, u.itemNum(1001));
        Assert.Equal(3, field.status);
        Assert.False(Bubble.instance.showState);
    }

    // A finger held on the map (as `touch` does, for longer), slid by (dx, dy) screen pixels before it lifts.
    static void Hold(BuildDataVo b, float dx, float dy)
    {
        Vector3 p = Host.ScreenPoint(b.go) + new Vector3(0, 32, 0);
        PointerEventData e = new PointerEventData { position = p };
        EngineHost.MousePosition = p;
        UITouchArea.instance.OnPointerDown(e);
        Play.Until(() => false, 0.8f);
        EngineHost.MousePosition = p + new Vector3(dx, dy, 0);
        Play.Until(() => false, 0.2f);
        UITouchArea.instance.OnPointerUp(e);
        EngineHost.Step();
    }

    [Fact]
    public void PlacingABoughtFlowerBedThenMovingAndTakingItBack()
    {
        UserData u = Play.NewPlayer();
        u.level = 6; // moving needs level 6
        int gold = u.gold, builds = u.BUILD.Count;
        Play.Do("tap UIMain.__btn_shop");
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
        Hold(bed, 0, 128); // two cells up the screen: x+2, y+2
        Assert.True(UIMoveBar.instance.__btn_tkback.activeSelf, "no take-back in the move bar");
        Play.Do("tap UIMoveBar.__btn_submit");
        Assert.Equal((x + 2, y + 2), (bed.x, bed.y));
        Hold(bed, 0, 0);
        Play.Do("tap UIMoveBar.__btn_tkback");
        Assert.DoesNotContain(bed, u.BUILD.Values);
        Assert.Equal(1, u.itemNum(ItemVo.list.Values.Single(i => i.typeId == 2 && i.buildId == 5001).id));
    }

    [Fact]
    public void FeedingAChickenUsesFeedAndStartsItsTimer()
    {
        UserData u = Play.NewPlayer();
        u.level = 3; // the chicken pen opens at level 3
        Play.Do("tap UIMain.__btn_shop");
        Play.Do("tap Tab3");
        Play.Until(() => Host.Resolve("33") != null, 2);
        Play.Do("tap 33");
        Assert.True(Play.Until(() => UIMoveBar.instance.gameObject.activeSelf, 2), "no move bar");
        Play.Do("tap UIMoveBar.__btn_submit");
        BuildDataVo pen = u.BUILD.Values.Single(b => b.staticId == 3001);
        Play.Do("tap UIMain.__btn_shop");
        Play.Until(() => Host.Resolve("31") != null, 2);
        Play.Do("tap 31");
        Play.Do("tap BuyConfirm.__btn_submit");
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
