/*
 * Groups the game's Chinese display text as string constants by area: system messages, tips,
 * voucher messages, item hints, level texts, animal names, labels, and friend, role-bonus and shop
 * texts. Texts containing {0} or {1} are format strings to be filled with string.Format before
 * display; the rest are shown as they are. Because each is const, callers get the text inlined
 * when compiled.
 */
namespace Lang {
    public struct SYS {
		public const string ZONE_NAME = "山神岛";
		public const string EMPTY = "无";
		/// <summary>
		/// WARNING needs one argument for {0}, and VERSION below needs two; string.Format with
		/// fewer arguments throws FormatException.
		/// </summary>
		public const string WARNING = "数据异常，请联系客服人员。{0}";
        public const string VERSION = "您的游戏版本过低，请您下载最新的版本{0}（{1}）";
        public const string NETWORK_ERR = "网络异常，请稍后再试。";
        public const string SING = "这家伙很懒，什么都没有留下。";
		public const string NUM_ERROR = "数量错误";
        public const string LOAD_DATA = "正在读取角色信息...";
		public const string SDK_LOGIN = "正在使用{0}登录...";
	}
    public struct TIPS {
        /// <summary>
        /// DAY and TIME each wrap one value in {0}.
        /// </summary>
        public const string DAY = "第{0}天";
        public const string USE_DIAMOND_E = "使用钻石失败，请稍后再试。";

        public const string LACK_GOLD = "您的金币不足哟。";
        public const string LACK_DIAMOND = "您的钻石不足哟。";
        public const string LACK_GOOD = "您的赞数不足哟。";
        public const string LACK_NUMS = "您拥有的数量不足。";
		public const string LACK_STUFF = "您用的材料不足哟。";
		public const string STUFF_FULL = "材料足够，不需要购买。";
		public const string NUM_EMPTY = "数量不能为空。";
		public const string PRICE_EMPTY = "价格不能为空。";

        public const string PUT_UPPER = "您不能放置更多的货物了。";

        public const string NOT_FARM = "您还没有购买{0}呢。";
        public const string NOT_PET = "您拥有{0}的数量已经达到上限。";

        public const string PRIO_MAIN = "请先升级低等级的主建筑。";

        public const string INPUT_FID = "请输入好友的ID。";
        public const string INPUT_EMPTY = "您输入的内容不能为空。";
        public const string TIME = "{0}/分钟";

        public const string NOT_SEARCH_SELF = "不能搜索自己。";
        public const string SEARCH_EMPTY = "没有查找到该玩家。";

		public const string ROLE_EMPTY = "没有空闲的工人啦！";

		public const string CAT_EMPTY = "还没有喵星人来买东西哟！";

		public const string WORK_FULL = "生产队列满了";
		public const string POS_FULL = "该位置无法放置物体";

        /// <summary>
        /// The BUY_ confirmations wrap the amount {0} in a &lt;color=#990000&gt; tag, which renders
        /// as colour only in text with rich text enabled and otherwise appears literally.
        /// </summary>
        public const string BUY_BOAT = "你确定使用<color=#990000>{0}钻石</color>增加船舶数量的上限（+1）吗？";
        public const string BUY_BERTH = "你确定使用<color=#990000>{0}钻石</color>增加今日停泊次数（+1）吗？";
        public const string BUY_FRIEND = "你确定使用<color=#990000>{0}钻石</color>增加好友数量的上限（+5）吗？";
        public const string BUY_BRIDGE = "你确定使用<color=#990000>{0}金币</color>修复这个桥吗？";
        public const string BUY_EXTEND = "你确定使用<color=#990000>{0}金币</color>开垦这片荒地吗？";
        public const string BUY_STUFF = "你确定使用<color=#990000>{0}钻石</color>购买材料么？";
    }
	/// <summary>
	/// CASH messages have no placeholders and can be shown directly.
	/// </summary>
	public struct CASH{
		public const string INPUT_CASH = "请输入电子卷";
		public const string USEED = "您输入的电子券已使用";
		public const string EXPIRE = "您输入的电子券已过期";
		public const string NOT_EXISTS = "您输入的电子券不存在";
	}
    public struct ITEM {
        public const string LACK = "缺少<color=#990000>{0}</color>";
        /// <summary>
        /// HAVE takes two arguments, the coloured {0} and {1}.
        /// </summary>
        public const string HAVE = "<color=#990000>{0}</color>可以在<color=#990000>{1}</color>获得";
    }

    public struct USER {
        /// <summary>
        /// UPLEVEL, NEW_OPEN, UNLEVEL and UNLEVEL2 each take one argument.
        /// </summary>
        public const string UPLEVEL = "恭喜你等级提升到{0}!";
        public const string NEW_OPEN = "{0}级开启新功能";
        public const string UNLEVEL = "{0}级解锁";
        public const string UNLEVEL2 = "需要达到{0}级解锁";
        public const string INPUT_NAME = "需要输入一个响亮的昵称哟！";
        public const string NAME_EXISTS = "这个响亮的昵称已经被别人使用啦！";
    }

    public struct PET_NAME {
        public const string CHOOK = "鸡";
        public const string COW = "奶牛";
        public const string PIG = "猪";
        public const string SHEEP = "绵羊";
        public const string GOAT = "山羊";
    }

    public struct LABEL {
        /// <summary>
        /// TRACE, CANCEL and BERTH put a space between their two characters, which changes how the
        /// label reads on screen if removed.
        /// </summary>
        public const string TRACE = "跟 踪";
        public const string CANCEL = "取 消";
        public const string BERTH = "停 船";
        public const string SHOW_BOAT = "展示船只";
        
        public const string EXP = "经验";
        public const string GOLD = "金币";
        public const string DIAMOND = "钻石";
        

        /// <summary>
        /// These end with a full-width colon and have no placeholder, so any value has to be
        /// appended.
        /// </summary>
        public const string NOW_CAPACITY = "当前容量：";
        public const string NEXT_CAPACITY = "扩充后容量：";

		public const string UNIT = "元";
    }

    public struct FRIEND {
        public const string EXISTS = "你们已经是好友啦。";
    }

    public struct ROLE {
        public const string TASK_EXP = "任务经验";
        public const string TASK_GOLD = "任务金币";
        public const string SELL_EXP = "售卖经验";
        public const string SELL_GOLD = "售卖金币";
        public const string WORK_EXP = "生产经验";
        public const string WORK_TIME = "生产时间";
        public const string EMPTY = "无加成";
    }

    public struct SHOP {
        /// <summary>
        /// HAVE_NUM and NEED_BUY each take one argument.
        /// </summary>
        public const string HAVE_NUM = "该建筑只能购买{0}次。";
        public const string NEED_BUY = "需要购买{0}";
    }

}
