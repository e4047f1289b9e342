// Job tests for work on the farm (notes/jobs.md A8-A15, A34, A35): workshops, speed-ups, storage, the
// shop, orders, tasks, level-up, selling and workers, each through the game's own code with the start's
// typed commands against the server stand-in, checking what the job changes.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the farm's work jobs on fresh accounts. UserData is edited directly where reaching a
/// state by play would be slow, and then the game's screens are tapped through with Play.Do. Bakery
/// writes a workshop record into BUILD and has Build draw it, and Touch taps the middle of its
/// footprint, so most tests go Bakery, Touch, then the factory's buttons. Checks mostly follow a
/// tap directly. Play.Until is used where a server reply, a timer or a redraw has to land first,
/// with Play.Log as the failure message.
/// </summary>
public class WorkJobTests
{
    // A bakery (4001, or the workshop named) with one queue slot, as the shop and a finished construction
    // leave it (a long grind for a new player): added to the farm's data and drawn by Build as at load.
    static BuildDataVo Bakery(UserData u, string complete = "", string build = "4001")
    {
        // Sets the level to 2 before creating the workshop. Callers raise it afterwards when a
        // recipe needs more.
        u.level = 2;
        // The incremented buildCount becomes the new building's id.
        u.buildCount++;
        int t = Util.dt2time();
        // Pipe-separated fields carry the workshop type and the current time. The JSON part holds
        // an empty work queue and the given finished items, so passing "2001" puts one finished
        // 2001 in it.
        BuildDataVo b = new BuildDataVo(u.buildCount.ToString(), build + "|1|" + t + "|12|12|1|" + t + "|1|{\"work\":[],\"complete\":[" + complete + "]}|" + t);
        u.BUILD[b.id.ToString()] = b;
        // The record has to be in BUILD before doCreate draws it.
        Build.instance.doCreate(b);
        return b;
    }

    // A map touch on the middle of a building's footprint.
    static void Touch(BuildDataVo b) { Play.TouchCell(b.x + b.w / 2f, b.y + b.h / 2f); }

    [Fact]
    public void WorkshopTakesMaterialsIntoTheQueueAndBuysASlot()
    {
        UserData u = Play.NewPlayer();
        BuildDataVo bakery = Bakery(u);
        // Raises the level after creation so the corn bread recipe is available.
        u.level = 8;
        // Gives four corn, while the account's own wheat supplies the rest.
        u.ITEM[1002] = 4;
        int busy = u.worker;
        Touch(bakery);
        // The factory dialog opens straight from the map touch.
        Assert.True(Factory.instance.isShow, Play.Log.ToString());
        Play.Do("tap 2002"); // corn bread: a wheat and two corn
        // Shows held over needed: four corn held, two needed.
        Assert.Equal("4/2", Play.Live<Factory>().__go_detailItem2.transform.FindChild("Num").GetComponent<UnityEngine.UI.Text>().text);
        Play.Do("tap Factory.__btn_dowork");
        // One dowork queues 2002 and takes its materials. Wheat drops from 4 to 3, corn from 4 to
        // 2, and one more worker is busy.
        Assert.Equal(new[] { 2002 }, bakery.work);
        Assert.Equal(3, u.itemNum(1001));
        Assert.Equal(2, u.itemNum(1002));
        Assert.Equal(busy + 1, u.worker);
        int diamond = u.diamond;
        // The next queue slot costs 2 diamonds.
        Assert.Equal("2", Play.Live<Factory>().__btn_addRank.transform.FindChild("PriceVal").GetComponent<UnityEngine.UI.Text>().text);
        Play.Do("tap Factory.__btn_addRank");
        Play.Do("tap AddRank.__btn_submit");
        // args1 is the workshop's queue slot count, which rises to 2 once the server answers.
        Assert.True(Play.Until(() => bakery.args1 == 2, 5), Play.Log.ToString());
        Assert.Equal(diamond - 2, u.diamond);
        Play.Do("tap 2003"); // a cookie needs an egg, which the player lacks
        Play.Do("tap Factory.__btn_dowork");
        // A missing material opens the Unenough dialog, whose first row names the missing item.
        Assert.True(Unenough.instance.gameObject.activeInHierarchy);
        Assert.StartsWith("鸡蛋", Unenough.instance.__go_items[0].transform.FindChild("ItemName").GetComponent<UnityEngine.UI.Text>().text);
        // The queue and the stock are left as they were.
        Assert.Equal(new[] { 2002 }, bakery.work);
        Assert.Equal(3, u.itemNum(1001));
    }

    [Fact]
    public void SpeedUpFinishesTheWorkshopsItemForADiamond()
    {
        UserData u = Play.NewPlayer();
        BuildDataVo bakery = Bakery(u);
        Touch(bakery);
        Play.Do("tap 2001");
        Play.Do("tap Factory.__btn_dowork");
        int diamond = u.diamond, busy = u.worker;
        Play.Do("tap Factory.__btn_speed");
        // The first speed-up choice finishes the single running item for 1 diamond.
        Play.Do("tap SpeedUpConfirm.__btn_submit1");
        // The item moves from work to complete, and its worker is freed.
        Assert.True(Play.Until(() => bakery.complete.Count == 1, 5), Play.Log.ToString());
        Assert.Empty(bakery.work);
        Assert.Equal(diamond - 1, u.diamond);
        Assert.Equal(busy - 1, u.worker);
    }

    [Fact]
    public void SpeedingUpAllPaysForEveryQueuedItem()
    {
        UserData u = Play.NewPlayer();
        BuildDataVo bakery = Bakery(u);
        bakery.args1 = 2; // two queue slots
        Touch(bakery);
        Play.Do("tap 2001");
        Play.Do("tap Factory.__btn_dowork");
        // Two items queue, one per slot.
        Play.Do("tap Factory.__btn_dowork");
        int diamond = u.diamond;
        Play.Do("tap Factory.__btn_speed");
        // The second choice pays for every queued item: two items cost 2 diamonds.
        Play.Do("tap SpeedUpConfirm.__btn_submit2");
        Assert.True(Play.Until(() => bakery.complete.Count == 2, 5), Play.Log.ToString());
        Assert.Equal(diamond - 2, u.diamond);
    }

    [Fact]
    public void FeedMillAtLevelEightListsItsThreeFeedsAndTheNextLocked()
    {
        UserData u = Play.NewPlayer();
        // A 4002 workshop built through the same helper.
        BuildDataVo mill = Bakery(u, "", "4002");
        u.level = 8; // chicken, cow and pig feed; sheep feed opens at 10
        Touch(mill);
        Assert.True(Factory.instance.isShow, Play.Log.ToString());
        // The cell named 1022 shows its Mask child, marking it locked at level 8.
        Assert.True(GameStart.Host.Resolve("1022").transform.FindChild("Mask").gameObject.activeSelf);
    }

    [Fact]
    public void StorageShowsNoCellForAnItemUsedUp()
    {
        UserData u = Play.NewPlayer(); // wheat, corn, chicken and cow feed
        // The storage button is tapped around the change, so the list is drawn again after 1020 is
        // set to zero.
        Play.Do("tap Storage.__btn_storage");
        Play.Do("tap Storage.__btn_storage");
        u.ITEM[1020] = 0;
        Play.Do("tap Storage.__btn_storage");
        // The fourth cell (index 3) then hides its count.
        Assert.False(Storage.instance.__go_content.transform.GetChild(3).GetComponent<StorageItem>().__go_num.activeSelf);
    }

    [Fact]
    public void StorageExtensionBuysTheMissingMaterialAndAddsThreeCells()
    {
        UserData u = Play.NewPlayer();
        // Holds one each of 3001 to 3004, so the fifth material, 3005, is the one missing.
        for (int id = 3001; id <= 3004; id++) u.addItem(id, 1);
        Play.Do("tap Storage.__btn_storage");
        Play.Do("tap Storage.__btn_extend");
        // The extension screen shows the capacity after extending: 33.
        Assert.Equal("扩充后容量：33", StorageExtend.instance.__txt_next.text);
        int diamond = u.diamond;
        // Tapping the fifth material's slot offers to buy it. Confirming costs 5 diamonds and adds
        // one 3005.
        Play.Do("tap __go_items4");
        Play.Do("tap dialog.Tips.__btn_submit");
        Assert.True(Play.Until(() => u.itemNum(3005) == 1, 5), Play.Log.ToString());
        Assert.Equal(diamond - 5, u.diamond);
        Play.Do("tap StorageExtend.__btn_extend");
        // Extending counts one extension and uses up one unit of each of the five materials.
        Assert.Equal(1, u.PACK_EXTEND);
        Assert.All(new[] { 3001, 3002, 3003, 3004, 3005 }, id => Assert.Equal(0, u.itemNum(id)));
        // The capacity text reads held over capacity.
        Assert.Equal("4/33", Storage.instance.__txt_capacity.text);
    }

    [Fact]
    public void ShopBuysTwoBagsOfFeedForTheirGold()
    {
        UserData u = Play.NewPlayer();
        u.level = 3;
        Play.Do("tap UIMain.__btn_shop");
        Play.Do("tap Tab5");
        Play.Do("tap ShopItem#51");
        // Raises the count to two bags before buying.
        Play.Do("tap BuyConfirm.__btn_add");
        Play.Do("tap BuyConfirm.__btn_submit");
        // The purchase applies at once with no wait, and the HUD gold text follows.
        Assert.Equal(490, u.gold);
        Assert.Equal(4, u.itemNum(1019));
        Assert.Equal("490", UIStatus.instance.__txt_gold.text);
    }

    [Fact]
    public void DeliveredOrderPaysItsGoldAndExp()
    {
        UserData u = Play.NewPlayer();
        u.level = 4;
        u.ITEM[2001] = 0;
        // The order list is built here, so u.ORDER[0] exists.
        Order.instance.orderList(); // customers as the guide or a main-building upgrade bring them
        OrderRole order = u.ORDER[0];
        // Stocks exactly the counts the first order asks for, so delivering empties each item.
        for (int i = 0; i < order.item.Count; i++) u.ITEM[int.Parse(order.item[i]["itemId"].ToString())] = int.Parse(order.item[i]["num"].ToString());
        int gold = u.gold, exp = u.exp;
        Play.Do("tap UIMain.__btn_order");
        Play.Do("tap MasterStoreItem.__btn_submit");
        Assert.Equal(order.gold.ToString(), MasterStore.instance.__txt_gold.text);
        for (int i = 0; i < order.item.Count; i++)
            for (int n = int.Parse(order.item[i]["num"].ToString()); n > 0; n--) Play.Do("tap __have_item" + i);
        Assert.Equal(gold + order.gold, u.gold);
        Assert.Equal(exp + order.exp, u.exp);
        for (int i = 0; i < order.item.Count; i++) Assert.Equal(0, u.itemNum(int.Parse(order.item[i]["itemId"].ToString())));
        // The customer leaves ORDER only after a delay, hence the wait.
        Assert.True(Play.Until(() => !u.ORDER.Contains(order), 5), "the customer never left");
    }

    [Fact]
    public void ClaimedTaskPaysItsRewardWhenTheRewardCloses()
    {
        UserData u = Play.NewPlayer();
        u.SetEvent(7, 1001, 4); // four wheat harvested: task 101 done
        int gold = u.gold;
        Play.Do("tap UIMain.__btn_task");
        Play.Do("tap TaskItem.__btn_give");
        // Claiming moves task 101 to TASK_COMPLETE and drops it from TASK. Gold is still unchanged
        // until the reward closes.
        Assert.Contains(101, u.TASK_COMPLETE);
        Assert.False(u.TASK.ContainsKey(101));
        Assert.Equal(gold, u.gold);
        Play.Do("tap Reward.__btn_close");
        Assert.True(Play.Until(() => u.gold == gold + 20 + 70, 3), Play.Log.ToString()); // 20 for the task, 70 for level 2
        // Level 2 is reached with exp back at 0.
        Assert.Equal(2, u.level);
        Assert.Equal(0, u.exp);
        // Task 104 pays 2 diamonds: the server credits them from the next save, once, and the farm's next load shows them.
        int diamond = u.diamond;
        u.level = 4;
        // Marks 102 and 103 done and sets level 4 before the event, so task 104 can be claimed.
        u.TASK_COMPLETE.AddRange(new[] { 102, 103 });
        UIStatus.instance.update();
        u.SetEvent(9, 1); // an order delivered
        Play.Do("tap UIMain.__btn_task");
        Play.Do("tap TaskItem.__btn_give");
        Assert.Contains(104, u.TASK_COMPLETE);
        Play.Do("tap Reward.__btn_close");
        // Two saves, each followed by a wait, and then a restart that loads the farm again.
        Recv.time_save(); // as HTTP's ping does every 20 s
        Play.Do("wait 1");
        Recv.time_save();
        Play.Do("wait 1");
        Play.QuickStart();
        Assert.Equal((diamond + 2).ToString(), UIStatus.instance.__txt_diamond.text);
    }

    [Fact]
    public void LevelUpGrantsTheLevelsGoldAndItemsAndShowsItsUnlocks()
    {
        UserData u = Play.NewPlayer();
        // The bakery holds one finished 2001, ready to collect.
        BuildDataVo bakery = Bakery(u, "2001");
        // 28 exp, so collecting crosses into level 3 with 1 exp left.
        u.exp = 28;
        int gold = u.gold, feed = u.itemNum(1019);
        Touch(bakery);
        // Collecting takes effect at once: level 3, exp 1, 90 more gold and 3 more of 1019.
        Assert.Equal(3, u.level);
        Assert.Equal(1, u.exp);
        Assert.Equal(gold + 90, u.gold);
        Assert.Equal(feed + 3, u.itemNum(1019));
        // The level-up dialog may open later than the touch, hence the wait.
        Assert.True(Play.Until(() => LevelUp.instance != null && LevelUp.instance.gameObject.activeInHierarchy, 2), Play.Log.ToString());
        Assert.Equal("恭喜你等级提升到3!", LevelUp.instance.__txt_title.text);
        // The first unlock slot names what level 3 opens.
        Assert.Equal("养鸡场", LevelUp.instance.__go_item[0].transform.FindChild("name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("3", UIStatus.instance.__txt_lv.text);
    }

    [Fact]
    public void SellingToTheSystemPaysTheItemsPrice()
    {
        UserData u = Play.NewPlayer();
        int gold = u.gold;
        // No screen in the code opens this dialog; it is opened as its callers would.
        UIDialog.instance.show(UIDialog.SELL_CONFIRM);
        // Sets the dialog up for item 1001.
        SellConfirm.instance.setData(1001);
        // Two adds take the amount to three.
        Play.Do("tap SellConfirm.__btn_add");
        Play.Do("tap SellConfirm.__btn_add");
        Play.Do("tap SellConfirm.__btn_submit");
        // Four wheat less three sold leaves one, and gold rises by 3 times 2, that is 6.
        Assert.Equal(1, u.itemNum(1001));
        Assert.Equal(gold + 3 * 2, u.gold);
        Assert.Equal((gold + 6).ToString(), UIStatus.instance.__txt_gold.text);
    }

    [Fact]
    public void WheatSownWhileEveryWorkerIsBusyGetsAWorkerOnceOneIsFree()
    {
        UserData u = Play.NewPlayer();
        // Waits for the account's starting work to finish, so no worker is busy.
        Assert.True(Play.Until(() => u.worker == 0, 15), "the first watering never ended");
        BuildDataVo bakery = Bakery(u);
        u.level = 4;
        Play.Do("tap UIMain.__btn_shop");
        Play.Do("tap Tab4");
        Play.Until(() => GameStart.Host.Resolve("42") != null, 2);
        Play.Do("tap 42"); // a feed mill: a worker goes to build it
        Play.Do("tap UIMoveBar.__btn_submit");
        Touch(bakery);
        Play.Do("tap 2001");
        Play.Do("tap Factory.__btn_dowork"); // the other worker, until the bread is done
        Play.Do("tap Factory.__btn_close");
        // Now every worker is busy.
        Assert.Equal(u.workerCount, u.worker);
        foreach (string id in new[] { "2", "3" })
        {
            // Status 4 marks the field ripe.
            Assert.True(Play.Until(() => u.BUILD[id].status == 4, 15), "the wheat never ripened");
            Touch(u.BUILD[id]); // harvested
            // A second touch on the emptied field opens the seed bubble.
            Touch(u.BUILD[id]);
            Assert.True(Play.Until(() => Bubble.instance.showState, 3), "no seed bubble");
            int busy = u.worker;
            // Sowing sets status 3 either way.
            Play.Do("tap BubbleItem#Item0");
            Assert.Equal(3, u.BUILD[id].status);
            // The first field has to wait until a worker comes free. By the second field one is
            // free and is taken at once.
            if (id == "2") Assert.True(Play.Until(() => u.worker < u.workerCount, 15), "no worker came free");
            else Assert.Equal(busy + 1, u.worker);
        }
    }

    /// <summary>
    /// Counts the active objects named ROLE, one for each worker shown on the farm.
    /// </summary>
    static int Rabbits() { return GameStart.Host.AllObjects().Count(o => o.name == "ROLE" && o.activeInHierarchy); }

    [Fact]
    public void HiringAWorkerPaysItsPriceAndAddsAnIdleRabbit()
    {
        UserData u = Play.NewPlayer();
        int gold = u.gold, workers = u.workerCount, rabbits = Rabbits();
        Play.Do("tap UIMain.__btn_shop");
        Play.Do("tap Tab1");
        Play.Do("tap ShopItem#11");
        // Hiring costs 90 gold, and the purchase adds both a worker and one more active ROLE
        // object.
        Assert.Equal("90", BuyConfirm.instance.__txt_rolePrice.text);
        Play.Do("tap BuyConfirm.__btn_submit");
        Assert.Equal(workers + 1, u.workerCount);
        Assert.Equal(gold - 90, u.gold);
        Assert.Equal(rabbits + 1, Rabbits());
    }
}
