// Job tests (notes/jobs.md A24-A38): land and bridge, happiness, characters, profile and sign, nickname,
// gift codes, pay/VIP, settings, notice board, map extras, tutorial and the HUD menu, each run
// through the start's taps against the server stand-in.
using UnityEngine;
using Xunit;

/// <summary>
/// Every test here starts from Play.NewPlayer, which signs up a fresh account on the shared server
/// and data folder. The tests keep static game state, so they rely on the run's one-at-a-time
/// setting.
/// </summary>
public class ProfileJobTests
{
    // A touch on map cell (x, y): Build reads the cell back from the touch point.
    static void TouchCell(int x, int y) { Play.TouchCell(x + 0.5f, y + 0.5f); }

    /// <summary>
    /// Looks only at a direct child of the dialog root named by the tag; a missing child fails the
    /// pattern and gives false, and only the child's own active flag counts.
    /// </summary>
    static bool Open(string tag) { return UIDialog.instance.transform.FindChild(tag) is Transform t && t.gameObject.activeSelf; }

    [Fact]
    public void ClearingAPlotAndRepairingTheBridgeCostGoldAndOpenTheLand()
    {
        UserData u = Play.NewPlayer();
        // Level 10 and 2000 gold make both the 100-gold plot and the 1000-gold bridge affordable:
        // 2000 - 100 = 1900, then 1900 - 1000 = 900.
        u.level = 10; u.gold = 2000;
        TouchCell(1, 1); // plot a|1
        Assert.Contains("100金币", TipsExtend.instance.__txt_tips.text);
        Play.Do("tap TipsExtend.__btn_submit");
        Assert.Equal(1900, u.gold);
        // The plot's third field is 3 right after paying; the wait further down expects it to fall
        // to 0 once the clearing is over.
        Assert.StartsWith("a|1|3|", u.obstruct[0].ToString());
        TouchCell(18, 18); // the broken bridge
        Assert.Contains("1000金币", TipsExtend.instance.__txt_tips.text);
        Play.Do("tap TipsExtend.__btn_submit");
        Assert.Equal(900, u.gold);
        // Paying sets the bridge status to "2" at once and hides the broken bridge.
        Assert.Equal("2", u.bridge["status"].ToString());
        Assert.False(Adorn.instance.__go_bridge.activeSelf);
        // Clearing runs on the game clock, so this runs frames for up to 20 seconds.
        Assert.True(Play.Until(() => u.obstruct[0].ToString().StartsWith("a|1|0|"), 20), "the plot was never cleared");
        // After the first plot is cleared, the second entry reads "a|2|1|0". The lawn loses x1y1
        // but keeps x1y4.
        Assert.Equal("a|2|1|0", u.obstruct[1].ToString());
        Assert.False(Adorn.instance.lawn.ContainsKey("x1y1"));
        Assert.True(Adorn.instance.lawn.ContainsKey("x1y4"));
    }

    [Fact]
    public void TappingACoalGhostGivesExp()
    {
        UserData u = Play.NewPlayer();
        // Build.Update calls the spawner on about one tick in nine: called here so the wait is not left to chance.
        Assert.True(Play.Until(() => { Adorn.instance.RefreshCoalGhost(); return Adorn.instance.coalGhost.Count > 0; }, 10), "no ghost");
        CoalGhost ghost = Adorn.instance.coalGhost[0];
        int exp = u.exp;
        Play.Do("wait 0.2");
        // The ghost's position is truncated to its cell, and TouchCell then aims at that cell's
        // middle.
        TouchCell((int)ghost.position.x, (int)ghost.position.y);
        // A ghost gives exactly one exp point.
        Assert.True(Play.Until(() => u.exp == exp + 1, 5), "no exp for the ghost");
        // Keeps the reference taken before the touch and waits until it compares equal to null.
        Assert.True(Play.Until(() => ghost == null, 10), "the ghost never vanished");
    }

    [Fact]
    public void HappyTreeRefillsHappinessForDiamonds()
    {
        UserData u = Play.NewPlayer();
        u.happyCount = 1000; // a farm with more happy buildings
        // At 750 of 1000 happiness, the tree's price for the missing 250 shows as 3 diamonds.
        u.happy = 750;
        Play.Do("tap UIMain.__btn_happy");
        Assert.Equal("3", Happy.instance.__txt_price.text);
        Play.Do("tap Happy.__btn_submit");
        Assert.True(Play.Until(() => u.happy == u.happyCount, 10), "happiness never refilled");
        // A new player starts with 50 diamonds, as the reload in the pay test also shows, so 47 is
        // 50 less the price of 3.
        Assert.Equal(47, u.diamond);
        Assert.True(Play.Until(() => UIStatus.instance.__txt_diamond.text == "47", 5));
    }

    [Fact]
    public void ChoosingAnOwnedCharacterChangesTheAvatar()
    {
        UserData u = Play.NewPlayer();
        u.addRole(101);
        // Role 101 shows two bonuses, exp and gold, while 108 shows the exp one and "无加成" in the
        // second slot.
        u.addRole(108); // one bonus only
        Play.Do("tap UIMain.__btn_role");
        Play.Do("tap RoleItem#101");
        Assert.Equal(101, u.roleStyle);
        Assert.Equal("任务经验+5%", dialog.Role.instance.__txt_args1.text);
        Assert.Equal("任务金币+5%", dialog.Role.instance.__txt_args2.text);
        Play.Do("tap RoleItem#108");
        Assert.Equal(108, u.roleStyle);
        Assert.Equal("任务经验+5%", dialog.Role.instance.__txt_args1.text);
        Assert.Equal("无加成", dialog.Role.instance.__txt_args2.text);
    }

    [Fact]
    public void EditingTheSignSavesItOnTheServer()
    {
        UserData u = Play.NewPlayer();
        Play.Do("tap UIMain.__btn_info");
        Assert.Equal(Const.Session.viewId.ToString(), Info.instance.__txt_userId.text);
        Play.Do("tap Info.__btn_edit_sign");
        // In the C# source "\\n" is a backslash and an n, two characters rather than a line break,
        // and the saved sign must keep both.
        Play.Do("type SetSign.__txt_sign 今天的麦子真好\\n");
        Play.Do("tap SetSign.__btn_submit");
        Assert.True(Play.Until(() => u.sign == "今天的麦子真好\\n", 10), "sign never saved");
        // A successful save also closes the sign dialog.
        Assert.False(Open("__go_set_sign"));
        // The server keeps it as typed, backslash and all.
        Play.QuickStart();
        Assert.Equal("今天的麦子真好\\n", UserData.instance.sign);
    }

    [Fact]
    public void TheGuidesNicknameStepSetsNicknameAndGender()
    {
        // With guide set, NewPlayer leaves step as it is, so the tutorial runs.
        UserData u = Play.NewPlayer(guide: true);
        Assert.True(Play.Until(() => u.step == 1001, 5), "the guide never started");
        u.step = 1051; // the guide's last line, once the player has 12 fields
        // One tap on the guide's text moves the step from 1051 to 1052, and the nickname form's
        // controls are then tapped.
        Play.Do("tap Guide.__go_txt");
        Assert.Equal(1052, u.step);
        Play.Do("tap SetNickname.__btn_gender2");
        Play.Do("type SetNickname.__txt_nickname 小麦农夫");
        Play.Do("tap SetNickname.__btn_submit");
        Assert.True(Play.Until(() => u.nickname == "小麦农夫", 10), "nickname never set");
        Assert.Equal(2, u.gender);
    }

    [Fact]
    public void AKnownGiftCodePaysAndAnUnknownOneIsRefused()
    {
        UserData u = Play.NewPlayer();
        Play.Do("tap UIMain.__btn_giftcode");
        Play.Do("type GiftCode.__ipt_code NEWFARM");
        Play.Do("tap GiftCode.__btn_submit");
        Assert.True(Play.Until(() => u.gold == 1000 && u.diamond == 70, 10), "the gift was not paid");
        // The reward dialog is closed first, so that the gift code dialog can open again.
        Play.Do("tap Reward.__btn_close");
        Play.Do("tap UIMain.__btn_giftcode");
        Play.Do("type GiftCode.__ipt_code NOSUCHCODE");
        Play.Do("tap GiftCode.__btn_submit");
        Assert.True(Play.Until(() => Play.Logged("您输入的电子券不存在"), 10), "no 'not exists' tip");
        // The refused code leaves the 1000 gold from the first code untouched.
        Assert.Equal(1000, u.gold);
    }

    [Fact]
    public void AnUnpaidPurchaseCreditsNothing()
    {
        UserData u = Play.NewPlayer();
        EngineHost.BillingPays = false;
        Play.Do("tap UIMain.__btn_pay");
        Assert.Contains("元", dialog.Pay.instance.__txt_next_price.text);
        u.diamond = 0; // the reload after the billing answer brings back the server's count
        Play.Do("tap PayItem.__btn_pay");
        Assert.True(Play.Until(() => u.diamond == 50, 10), "the balance was not reloaded");
        // The extra second makes sure no late credit arrives: the balance stays 50 and the VIP exp
        // stays 0.
        Play.Do("wait 1");
        Assert.Equal(50, u.diamond);
        Assert.Equal("0", u.vip["exp"].ToString());
    }

    [Fact]
    public void SettingsSwitchSoundAndLogOutToLogin()
    {
        Play.NewPlayer();
        // The device's back key asks to leave: closing stays on the farm, leaving saves (1013) and ends the game.
        Play.Do("key Escape");
        Assert.True(Open("__go_logout"), "the back key showed no exit dialog");
        Play.Do("tap Logout.__btn_close");
        Assert.True(Play.Until(() => !UIDialog.DIALOG_IS_OPEN, 2), "the exit dialog never closed");
        Play.Do("key Escape");
        // Clears the log, so the check below sees only the save that leaving sends.
        Play.Mark();
        Play.Do("tap Logout.__btn_submit");
        Assert.True(Play.Logged("?op=1013&") && EngineHost.QuitRequested, "leaving did not save and end the game");
        Play.QuickStart(); // started again
        // Records the current switches, so the test holds whatever the saved settings were.
        bool music = Sound.instance.music, sound = Sound.instance.sound;
        Play.Do("tap UIMain.__btn_setting");
        Play.Do("tap Setting.__btn_music");
        Play.Do("tap Setting.__btn_sound");
        Assert.Equal(!music, Sound.instance.music);
        Assert.Equal(!sound, Sound.instance.sound);
        Assert.Equal(!music, Play.Live<Setting>().__img_music_on.gameObject.activeSelf);
        // The second taps turn both switches back, leaving the settings as they were for later
        // tests.
        Play.Do("tap Setting.__btn_music");
        Play.Do("tap Setting.__btn_sound");
        Assert.Equal(music, Sound.instance.music);
        Play.Do("tap Setting.__btn_logout");
        Assert.True(Play.Until(() => EngineHost.SceneName == "Login", 10), "logout did not reach Login");
        // Logging out clears the session's user id.
        Assert.Equal(0, Const.Session.userId);
    }

    [Fact]
    public void TheNoticeBoardShowsTheServersNotice()
    {
        Play.NewPlayer();
        Play.Do("tap UIMain.__btn_notice");
        // The notice arrives from the server after the dialog opens, so this runs frames until the
        // text holds the gift code.
        Assert.True(Play.Until(() => Play.Live<Notice>().__txt_content.text.Contains("NEWFARM"), 10), "no notice");
    }

    [Fact]
    public void TheTutorialAdvancesAsThePlayerFollowsIt()
    {
        UserData u = Play.NewPlayer(guide: true);
        Assert.True(Play.Until(() => u.step == 1001, 5), "the guide never started");
        Play.Do("tap Guide.__go_txt");
        Assert.Equal(1002, u.step);
        // After the second tap, the step moves on to 100202 over several frames, not at once.
        Play.Do("tap Guide.__go_txt");
        Assert.True(Play.Until(() => u.step == 100202, 5), "the guide never pointed at the field");
    }

    [Fact]
    public void TheMenuButtonSlidesTheMenuOpenAndShut()
    {
        Play.NewPlayer();
        RectTransform shop = UIMain.instance.__btn_shop.GetComponent<RectTransform>();
        Play.Do("tap UIMain.__btn_menu_toggle");
        // The menu slides over time, and 0.6 seconds lets the slide finish. The sizes are then
        // compared to one decimal place.
        Play.Do("wait 0.6");
        Assert.Equal(5, shop.anchoredPosition.y, 1);
        Assert.Equal(450, UIMain.instance.__img_floor.GetComponent<RectTransform>().sizeDelta.x, 1);
        Play.Do("tap UIMain.__btn_menu_toggle");
        Play.Do("wait 0.6");
        Assert.Equal(-120, shop.anchoredPosition.y, 1);
        // The camera: dragging the map pans it with the finger, a pinch zooms within Build's limits.
        Transform cam = Build.instance.__go_camera.transform;
        Vector3 at = cam.localPosition;
        Play.Do("touch 640 200 by 200 -100");
        // A drag of (200, -100) moves the camera by (-200, +100), opposite to the finger, so the
        // map follows it.
        Assert.Equal(at.x - 200, cam.localPosition.x, 1);
        Assert.Equal(at.y + 100, cam.localPosition.y, 1);
        // A spread of 300 leaves the orthographic size at 0.5, and the squeeze of 300 after it
        // leaves it at 1.5.
        Play.Do("pinch 300");
        Assert.Equal(0.5f, Camera.main.orthographicSize);
        Play.Do("pinch -300");
        Assert.Equal(1.5f, Camera.main.orthographicSize);
    }
}
