// The harbour and social jobs (notes/jobs.md A12, A16-A23), each run as a player runs it: the start's taps and
// typing against the server stand-in on loopback, with two accounts where the job needs another player.
using System.Linq;
using entity;
using GameStart;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the harbour and social jobs through the game's own screens, as a player would. Each test
/// creates fresh accounts with NewPlayer or NewFarm, then drives the UI with Tap and Play.Do, and
/// polls with Play.Until until server replies reach UserData or the dialogs. NewFarm reads
/// Const.Session.userId right after NewPlayer, so the account created last is the one acting. Tests
/// that need a second player therefore create the other account first and keep its id. The helpers
/// chain: Profile searches an id in the friends dialog, Visit goes on from that card and waits for
/// Loaded, and OpenMarket opens the market from the player's own boat.
/// </summary>
public class SocialJobTests
{
    /// <summary>
    /// After the tap, the engine is advanced one step so that whatever the tap triggered has run
    /// before the caller checks the UI.
    /// </summary>
    static void Tap(GameObject go) { Host.Tap(go); EngineHost.Step(); }

    /// <summary>
    /// A null component, such as a dialog whose instance was never created, counts as not shown.
    /// Otherwise its object must be active through all of its parents.
    /// </summary>
    static bool Shown(Component c) { return c != null && c.gameObject.activeInHierarchy; }

    /// <summary>
    /// Collects T from the direct children of a list's content object, in child order, skipping
    /// children that lack it. Grandchildren are not searched.
    /// </summary>
    static T[] Rows<T>(GameObject content) where T : Component
    {
        return Enumerable.Range(0, content.transform.childCount).Select(i => content.transform.GetChild(i).GetComponent<T>()).Where(c => c != null).ToArray();
    }

    /// <summary>A new account on its own farm; its user id.</summary>
    static int NewFarm() { Play.NewPlayer(); return Const.Session.userId; }

    /// <summary>
    /// All three must hold at once: the main scene is active, the session views that user's farm,
    /// and Build has finished entering it.
    /// </summary>
    static bool Loaded(int viewId)
    {
        return EngineHost.SceneName == "NMain" && Const.Session.viewId == viewId && Build.instance != null && Build.instance.overEnter;
    }

    /// <summary>Looks a player up in the friends dialog: their profile card shows.</summary>
    static void Profile(int uid)
    {
        Play.Do("tap UIMain.__btn_friend");
        // The search keyword is the plain user id.
        Play.Do("type dialog.Friend.__txt_keyword " + uid);
        Play.Do("tap dialog.Friend.__btn_search");
        // The wait checks the id text on the card, so a card still showing another player does not
        // pass.
        Assert.True(Play.Until(() => Shown(UserDetail.instance) && UserDetail.instance.__txt_id.text == uid.ToString(), 5), "no profile card");
    }

    /// <summary>Visits a player's farm from the profile card.</summary>
    static void Visit(int uid)
    {
        Profile(uid);
        Play.Do("tap UserDetail.__btn_visit");
        // The long timeout covers loading the whole farm scene for the visited user.
        Assert.True(Play.Until(() => Loaded(uid), 30), "the friend's farm never opened");
    }

    /// <summary>The displayed own boat: a press on it opens the market.</summary>
    static void OpenMarket()
    {
        // The boat exists only after UIBoat has drawn it under __go_boat, so the press on its
        // Background child waits for that.
        Assert.True(Play.Until(() => UIBoat.instance.__go_boat.transform.FindChild("boat") != null, 5), "no boat on show");
        Tap(UIBoat.instance.__go_boat.transform.FindChild("boat/Background").gameObject);
        // No polling here: the market has to be shown right after the single engine step in Tap.
        Assert.True(Shown(Market.instance), "market closed");
    }

    [Fact]
    public void A12_MarketListsAnItemThatAnotherPlayerBuys()
    {
        // The seller's id is kept, because the buyer later finds the offer by a nickname built
        // from it.
        int seller = NewFarm();
        // Keeps the seller's data by reference, so its storage can still be checked once the
        // listing is answered.
        UserData s = UserData.instance;
        OpenMarket();
        Play.Do("tap Tab2");
        // The own listings loaded: slot 2 shows the level that opens it.
        Assert.True(Play.Until(() => Market.instance.__go_item_content.transform.childCount > 0 && Market.instance.__go_items[1].GetComponent<MarketMyItem>().__txt_unlevel.text == "Lv.10", 5));
        // Picks the first storage row as the thing to list. Market.itemId then holds the chosen
        // item.
        Tap(Market.instance.__go_item_content.transform.GetChild(0).gameObject);
        // had is the stored count before listing, so exactly one unit leaving can be checked.
        int item = Market.instance.itemId, had = s.itemNum(item);
        Play.Do("type Market.__txt_price 7");
        Play.Do("tap Market.__btn_submit");
        // Storage drops by one only after the server answers the listing, hence the wait.
        Assert.True(Play.Until(() => s.itemNum(item) == had - 1, 5), "the listed unit never left the storage");

        // A second account acts as the buyer. Its market list shows other players' offers.
        UserData b = Play.NewPlayer();
        int gold = b.gold, has = b.itemNum(item);
        OpenMarket();
        MarketListItem row = null;
        // New accounts carry a default nickname made of a fixed prefix followed by the user id, so
        // the seller's row is found by that text.
        Assert.True(Play.Until(() => (row = Rows<MarketListItem>(Market.instance.__go_list_content).FirstOrDefault(r => r.__txt_nickname.text == "玩家" + seller)) != null, 5), "the offer is not listed");
        // The row shows the price exactly as typed when listing.
        Assert.Equal("7", row.__txt_price.text);
        Tap(row.gameObject);
        Assert.True(Shown(BuyConfirm.instance));
        Play.Do("tap BuyConfirm.__btn_submit");
        Assert.True(Play.Until(() => b.itemNum(item) == has + 1, 5), "the bought unit never arrived");
        // The buyer pays the listed price and nothing more. For example, 500 gold becomes 493.
        Assert.Equal(gold - 7, b.gold);
    }

    [Fact]
    public void A16_LotteryDrawSpendsGoldAndGrantsThePrize()
    {
        UserData u = Play.NewPlayer();
        // UIMain.Awake hides __btn_lottery on every farm, so the dialog is opened as that button would.
        UIDialog.instance.show("UI_DIALOG_LOTTERY");
        // The prize list must be drawn before the draw, or no prize row could be found afterwards.
        Assert.True(Play.Until(() => Lottery.instance.__go_content.transform.childCount > 0, 5));
        // Label 1's price and luck total come from config, so the checks follow the data rather
        // than fixed numbers.
        LotlabelVo label = Conf.lotlabel(1);
        int gold = u.gold;
        Play.Do("tap Lottery.__btn_submit1");
        // The won prize is the active row that has a Name child.
        Transform prize = Rows<Transform>(Lottery.instance.__tran_content.gameObject).FirstOrDefault(t => t.FindChild("Name") != null && t.gameObject.activeSelf);
        Assert.NotNull(prize);
        string name = prize.FindChild("Name").GetComponent<UnityEngine.UI.Text>().text, num = prize.FindChild("Num").GetComponent<UnityEngine.UI.Text>().text;
        // Maps the shown name and the "x" plus count back to one lottery entry of label 1. Single
        // fails when no entry matches or two look alike.
        LotteryVo vo = libs.core.BaseEntity<LotteryVo>.list.Values.Single(v => v.labelId == 1 && v.itemName == name && "x" + v.itemNum == num);
        // Gold drops by the label price, and a prize of type 3 adds its itemNum back as gold. With
        // 1000 gold, price 100 and a type-3 prize of 50, gold ends at 950.
        Assert.Equal(gold - label.price + (vo.typeId == 3 ? vo.itemNum : 0), u.gold);
        // After one draw on a new account, label 1's luck equals the won entry's luckodds.
        Assert.Equal(vo.luckodds, u.lotteryLuck[1]);
        Assert.Equal(vo.luckodds + "/" + label.luckTotal, Lottery.instance.__txt_luck.text);
        // The draw button hides while the prize is shown and comes back when that ends.
        Assert.True(Play.Until(() => Lottery.instance.__btn_submit.gameObject.activeSelf, 3), "the prize never finished showing");
    }

    [Fact]
    public void A17_SignInClaimsTodaysRewardOnce()
    {
        UserData u = Play.NewPlayer();
        Play.Do("tap UIMain.__btn_sign");
        SignItem today = null;
        // Today's cell is the one whose claim button is active. If none is active, there is
        // nothing to claim and the test fails.
        Assert.True(Play.Until(() => (today = Rows<SignItem>(SignReward.instance.__go_content).FirstOrDefault(r => r.__btn_submit.gameObject.activeSelf)) != null, 5), "no cell to claim today");
        // Today's config row is looked up by local month and day. Single needs exactly one row for
        // the date.
        SignVo row = libs.core.BaseEntity<SignVo>.list.Values.Single(v => v.month == System.DateTime.Now.Month && v.day == System.DateTime.Now.Day);
        Assert.Equal(string.Format("第{0}天", row.day), today.__txt_day.text);
        int diamond = u.diamond;
        Tap(today.gameObject);
        Assert.True(Play.Until(() => Shown(Reward.instance), 5), "no reward shown");
        // The claim redraws the list: a different SignItem with the same day label shows the
        // claimed mark.
        Assert.True(Play.Until(() => Rows<SignItem>(SignReward.instance.__go_content).Any(r => r.__txt_day.text == today.__txt_day.text && r != today && r.__img_gived.gameObject.activeSelf), 5), "today is not marked claimed");
        // After the claim, no cell offers a claim button any more.
        Assert.DoesNotContain(Rows<SignItem>(SignReward.instance.__go_content), r => r.__btn_submit.gameObject.activeSelf);
        Transform slot = Reward.instance.__go_item[0].transform;
        // The first reward slot shows the same name and count as the claimed cell.
        Assert.Equal(today.__txt_name.text + " " + today.__txt_nums.text, slot.FindChild("name").GetComponent<UnityEngine.UI.Text>().text + " x" + slot.FindChild("num").GetComponent<UnityEngine.UI.Text>().text);
        // Only type-2 rows pay diamonds, with rewardId as the amount. A type-2 row with rewardId 5
        // raises 20 diamonds to 25, and any other type leaves them unchanged.
        Assert.True(Play.Until(() => u.diamond == diamond + (row.type == 2 ? row.rewardId : 0), 5), "the diamonds never came");
    }

    [Fact]
    public void A18_MailAttachmentIsClaimed()
    {
        UserData u = Play.NewPlayer();
        Play.Do("tap UIMain.__btn_email");
        EMailItem mail = null;
        // The welcome mail is found by its title among the mail rows.
        Assert.True(Play.Until(() => (mail = Rows<EMailItem>(EMail.instance.__go_content).FirstOrDefault(m => m.title == "欢迎来到农场")) != null, 5), "no welcome mail");
        // A fresh account has not opened the mail yet, so its new marker is on.
        Assert.True(mail.__img_new.gameObject.activeSelf);
        Tap(mail.gameObject);
        Assert.True(EMail.instance.__go_mail_content.activeSelf);
        Assert.Equal("欢迎来到农场", EMail.instance.__txt_title.text);
        // Only active attachment slots are read, in order. The second one, 10, is the amount
        // checked as diamonds below.
        Assert.Equal(new[] { "200", "10" }, EMail.instance.__go_items.Where(g => g.activeSelf).Select(g => g.transform.FindChild("num").GetComponent<UnityEngine.UI.Text>().text));
        int diamond = u.diamond;
        Play.Do("tap EMail.__btn_give");
        Assert.True(Play.Until(() => Shown(Reward.instance) && u.diamond == diamond + 10, 5), "the attachment never came");
        // Claiming the attachment also closes the mail dialog.
        Assert.False(Shown(EMail.instance));
    }

    [Fact]
    public void A19_GuestbookTakesAndDeletesAMessage()
    {
        int me = NewFarm();
        Play.Do("tap UIMain.__btn_sguestbook");
        // A fresh farm's guestbook starts empty and shows the empty notice.
        Assert.True(Play.Until(() => GuestBook.instance.__txt_empty.gameObject.activeSelf, 5), "the empty book is not shown");
        Play.Do("type GuestBook.__txt_content 你好，农场！");
        Play.Do("tap GuestBook.__btn_submit");
        GuestBookItem note = null;
        Assert.True(Play.Until(() => (note = Rows<GuestBookItem>(GuestBook.instance.__go_content).FirstOrDefault()) != null, 5), "the message is not listed");
        // A row has two layouts, and the message can sit in either, so both texts are checked.
        Assert.Contains("你好，农场！", new[] { note.__txt_content1.text, note.__txt_content2.text });
        Assert.Contains("玩家" + me, new[] { note.__txt_nickname1.text, note.__txt_nickname2.text });
        // Deletes through whichever delete button the row's layout shows.
        Tap((note.__btn_del1.gameObject.activeInHierarchy ? note.__btn_del1 : note.__btn_del2).gameObject);
        // Both the empty notice and zero rows are required, so a stale row left after the delete
        // still fails.
        Assert.True(Play.Until(() => GuestBook.instance.__txt_empty.gameObject.activeSelf && Rows<GuestBookItem>(GuestBook.instance.__go_content).Length == 0, 5), "the message was not deleted");
    }

    [Fact]
    public void A20_FriendsSearchAndInvite()
    {
        int other = NewFarm();
        // The second account is the one searching; other only has to exist.
        NewFarm();
        // Assert.Same later proves that the card's gender image came from slot 1.
        Sprite male = UIStatus.instance.__spr_gender[1] = new Sprite(); // new players are gender 1, avatar 0
        Play.Do("tap UIMain.__btn_friend");
        // The list has loaded once its loading indicator hides. A new account then has no friend
        // rows.
        Assert.True(Play.Until(() => !dialog.Friend.instance.__go_loading.activeSelf, 5), "the list never loaded");
        Assert.Empty(Rows<FriendItem>(dialog.Friend.instance.__go_content));
        Play.Do("type dialog.Friend.__txt_keyword " + other);
        Play.Do("tap dialog.Friend.__btn_search");
        Assert.True(Play.Until(() => Shown(UserDetail.instance), 5), "no profile card");
        Assert.Equal("玩家" + other, UserDetail.instance.__txt_nickname.text);
        Assert.Same(male, UserDetail.instance.__img_gender.sprite);
        Play.Do("tap UserDetail.__btn_invite");
        // The invitation lands in FRIEND under the user id as a string.
        Assert.True(Play.Until(() => UserData.instance.FRIEND.ContainsKey(other.ToString()), 5), "the friend is not listed");
        Assert.False(Shown(UserDetail.instance));
        // The count reads friends over the limit: one of 20.
        Assert.Equal("1/20", dialog.Friend.instance.__txt_num.text);
        Assert.Single(Rows<FriendItem>(dialog.Friend.instance.__go_content));
    }

    [Fact]
    public void A21_VisitAFriendFromTheStripStraightAfterTheFarmOpensAndGoBack()
    {
        int host = NewFarm();
        int me = NewFarm();
        Profile(host);
        // Makes host a friend of me, so it appears in the HUD strip after the restart.
        Play.Do("tap UserDetail.__btn_invite");
        // The game starts again on a device that has cached no tasks: the friend is in the HUD's strip.
        System.IO.File.Delete(Util.DATA_PATH + "/task.dy");
        Play.QuickStart();
        // The task ids from after the restart are the reference that visiting must not change.
        int[] tasks = UserData.instance.TASK.Keys.ToArray();
        // The strip item is named by the friend's user id.
        Play.Do("tap UIFriendItem#" + host);
        Assert.True(Play.Until(() => Loaded(host), 30), "the friend's farm never opened");
        // Visiting changes the viewed farm, not the acting user.
        Assert.Equal(me, Const.Session.userId);
        // The HUD gold stays the visitor's own.
        Assert.Equal(UserData.instance.gold.ToString(), UIStatus.instance.__txt_gold.text);
        // A farm nobody has liked shows zero likes.
        Assert.Equal("0", UIMain.instance.__txt_good.text);
        Assert.Equal(tasks, UserData.instance.TASK.Keys.ToArray());
        // The right-top group switches to the friend view while visiting, and back to the own view
        // at home.
        Assert.True(UIMain.instance.__go_right_up_friend.activeSelf);
        Assert.False(UIMain.instance.__go_right_up_self.activeSelf);
        Play.Do("tap UIMain.__btn_goback");
        Assert.True(Play.Until(() => Loaded(me), 30), "never came back home");
        Assert.True(UIMain.instance.__go_right_up_self.activeSelf);
        Assert.Equal(tasks, UserData.instance.TASK.Keys.ToArray());
    }

    [Fact]
    public void A22_LikeAFriendsFarmOnceADay()
    {
        int host = NewFarm();
        NewFarm();
        Visit(host);
        // The like button shows before the first like of the day.
        Assert.True(UIMain.instance.__img_good.gameObject.activeSelf);
        Play.Do("tap UIMain.__btn_good");
        Assert.True(Play.Until(() => UIMain.instance.__img_gooded.gameObject.activeSelf, 5), "the like never took");
        // One like raises the shown count to 1 and hides the like button.
        Assert.Equal("1", UIMain.instance.__txt_good.text);
        Assert.False(UIMain.instance.__img_good.gameObject.activeSelf);
        Play.Do("tap UIMain.__btn_goback");
        // Home is the acting user's own farm.
        Assert.True(Play.Until(() => Loaded(Const.Session.userId), 30));
        Visit(host);
        // On the second visit the same day, the farm already shows as liked and the count stays at
        // 1.
        Assert.True(UIMain.instance.__img_gooded.gameObject.activeSelf, "a second like is offered the same day");
        Assert.Equal("1", UIMain.instance.__txt_good.text);
    }

    [Fact]
    public void A23_BoatBerthsAtAFriendsPortAndIsTakenBack()
    {
        int host = NewFarm();
        // Keeps the host's login, so the test can act as the host again later.
        string[] account = Util.cookie();
        UserData.instance.level = 20; // ports 1 and 2 open at levels 10 and 20
        Recv.time_save(); // as HTTP's ping does every 20 s
        // Gives the save time to complete before the next account is created.
        Play.Do("wait 1");
        int me = NewFarm();
        Visit(host);
        GameObject port = UIBoat.instance.__go_gangkou[0], port2 = UIBoat.instance.__go_gangkou[1];
        // A port's Active child shows once the host's level opens it.
        Assert.True(Play.Until(() => port.transform.FindChild("Active").gameObject.activeSelf, 3), "port 1 stays locked");
        Tap(port);
        Assert.True(Play.Until(() => Shown(Boat.instance) && Rows<BoatItem>(Boat.instance.__go_content).Length > 0, 5), "no boats to berth");
        BoatItem boat = Rows<BoatItem>(Boat.instance.__go_content)[0];
        // The picker offers the boat with the berth label.
        Assert.Equal("停 船", boat.__txt_display.text);
        Tap(boat.gameObject);
        // A berth counts as done when the boat object sits under the port's Boat child and no
        // dialog is open.
        Assert.True(Play.Until(() => port.transform.FindChild("Boat/boat") != null && !UIDialog.DIALOG_IS_OPEN, 5), "the boat never berthed");
        // BERTH is keyed by port number as a string, and its userId names the boat's owner.
        Assert.Equal(me.ToString(), UserData.instance.BERTH["1"]["userId"].ToString());
        Tap(port);
        // The visitor's own boat offers take-back in the berth dialog.
        Assert.True(Shown(BoatBerth.intsance) && BoatBerth.intsance.__btn_takeback.gameObject.activeSelf);
        Play.Do("tap BoatBerth.__btn_takeback");
        // A userId of 0 marks the port free again.
        Assert.True(Play.Until(() => UserData.instance.BERTH["1"]["userId"].ToString() == "0" && !UIDialog.DIALOG_IS_OPEN, 5), "the boat was not taken back");
        Tap(port2); // another port chosen while the boat glides off: the picker opens for port 2
        // The boat object is removed once its glide away ends.
        Assert.True(Play.Until(() => port.transform.FindChild("Boat/boat") == null, 5), "the boat that left stays");
        Assert.True(Play.Until(() => Shown(Boat.instance) && Rows<BoatItem>(Boat.instance.__go_content).Length > 0, 5), "no boats to berth");
        Tap(Rows<BoatItem>(Boat.instance.__go_content)[0].gameObject);
        Assert.True(Play.Until(() => port2.transform.FindChild("Boat/boat") != null && !UIDialog.DIALOG_IS_OPEN, 5), "the boat never berthed at port 2");
        // The owner expels it and chooses another port while it glides off.
        Util.setCookie(account);
        Play.QuickStart();
        // The port objects are fetched again after the restart instead of reusing the old
        // references.
        port2 = UIBoat.instance.__go_gangkou[1];
        Assert.True(Play.Until(() => port2.transform.FindChild("Boat/boat") != null, 5), "no boat at port 2");
        Tap(UIBoat.instance.__go_market); // choosing the boat on show draws the berthed boats again
        Assert.True(Play.Until(() => Shown(Boat.instance) && Rows<BoatItem>(Boat.instance.__go_content).Length > 0, 5), "no boats listed");
        // Picks the first listed boat, then closes the picker and waits until no dialog is open
        // before tapping the port.
        Tap(Rows<BoatItem>(Boat.instance.__go_content)[0].gameObject);
        Play.Do("tap Boat.__btn_close");
        Assert.True(Play.Until(() => !UIDialog.DIALOG_IS_OPEN, 2));
        Tap(port2);
        // The host, as owner of the port, expels the visitor's boat from it.
        Play.Do("tap BoatBerth.__btn_expel");
        Assert.True(Play.Until(() => UserData.instance.BERTH["2"]["userId"].ToString() == "0" && !UIDialog.DIALOG_IS_OPEN, 5), "the boat was not expelled");
        Tap(UIBoat.instance.__go_gangkou[0]);
        // The expelled boat still leaves, even though port 1 was chosen while it glided off.
        Assert.True(Play.Until(() => port2.transform.FindChild("Boat/boat") == null, 5), "the expelled boat stays");
    }
}
