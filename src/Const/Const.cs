/*
 * Holds game-wide compile-time constants and callback delegate types. MAP holds grid and
 * coordinate values, and Worker subtracts OFFSET_X and OFFSET_Y from the camera position before
 * mapping the pointer. SCENES names scenes, STORE_TYPE and PRICE_TYPE are small integer codes, NET
 * builds server addresses from a host and port, APP holds feature switches and STATISTICS holds
 * event keys. Every value is const, so it is inlined wherever it is used.
 */
using LitJson;
using UnityEngine;
namespace Const {
    public struct MAP {
        public const float OFFSET_X = -78;
        public const float OFFSET_Y = -780;
        public const float WIDTH = 128;
        public const float HEIGHT = 64;
        public const float INCREMENT = 0.5f;
        public const int COLS = 35;
        public const int ROWS = 39;
        /// <summary>
        /// 5 * 3600 is folded to 18000 when compiled.
        /// </summary>
        public const int EXTENDS_TIME = 5 * 3600;
    }
    /// <summary>
    /// ButtonDelegate passes a GameObject and a string; the two HTTP delegates differ only in
    /// whether the reply comes as parsed LitJson JsonData or as a string array.
    /// </summary>
    public delegate void ButtonDelegate(GameObject go, string args);
    public delegate void HttpDelegateJsonData(JsonData res);
    public delegate void HttpDelegate(string[] res);
    public delegate void PathDelegate();
    /// <summary>
    /// ConfirmDelegate and ConsumeDelegate share a signature but are separate types, so a variable
    /// of one cannot hold an instance of the other without wrapping.
    /// </summary>
    public delegate void ConfirmDelegate(bool status);
    public delegate void ConsumeDelegate(bool status);

    public struct SCENES {
        public const string LOGIN = "Login";
        public const string LOADING = "Loading";
        public const string CHECK = "Check";
        public const string MAIN = "NMain";
        public const string TEST = "Test";
    }

    public struct STORE_TYPE {
        public const int BUILD = 1;
        public const int ROLE = 2;//其他
        public const int IMTE = 3;
        public const int PAY = 4;
    }

    public struct PRICE_TYPE {
        public const int RMB = 1;//RMB充值
        public const int DIAMOND = 2;//钻石购买
        public const int GOLD = 3;//金币购买
        public const int GOOD = 4;//点赞数
    }

    public struct MARKET {
        /// <summary>
        /// 60 * 10 folds to 600.
        /// </summary>
        public const int CANNCEL = 60 * 10;
        public const int COMPLETEL = 5;
    }

    /**
	 * 远程访问配置
	 * */
    public struct NET {
        public const string APP_UUID = "UUID";
        public const string APP_KEYS = "YOUR_APP_KEY";
        public const string APP_IP = "game-server.example";
        /// <summary>
        /// APP_HOST and the address constants below are joined at compile time, so editing APP_IP
        /// or APP_PORT changes all of them, but other assemblies keep the old text until they are
        /// rebuilt.
        /// </summary>
        public const string APP_HOST = "http://" + APP_IP;
        public const string APP_PORT = "8988";
        public const string APP_RES = APP_HOST + ":" + APP_PORT + "/res/";
        public const string APP_VER = "version.dy";//游戏版本
        public const string PAY_CALLBACK = APP_HOST + ":" + APP_PORT + "/callback/pay_mobile.php";
        public const string UPLOAD_FILE = APP_HOST + ":" + APP_PORT + "/";

    }


    public struct APP {
        public const string ID = "4";
        /// <summary>
        /// The switches are const bool, so code branching on them has the unused branch fixed at
        /// compile time; flipping one needs a rebuild of every user.
        /// </summary>
        public const bool USE_AD_POINT = false;
        public const bool USE_AD = false;
        public const bool USE_SDK_LOGIN = false;

        public const bool USE_LJ_SDK = false;

        public const string SDK_NAME = "咪咕游戏";

        public const bool USE_WEIBO = false;

        public const string SDK_PAYS = "mobile";
        public const string UPGRADE_URL = "http://www.baidu.com";
    }

    public struct STATISTICS {
        public const string DATA_EYE_LOGIN = "_DATA_EYE_LOGIN_";//玩家登录游戏上报
        public const string DATA_EYE_LOGOUT = "_DATA_EYE_LOGOUT_";
        public const string DATA_EYE_LEVEL = "_DATA_EYE_LEVEL_";//玩家等级变化上报
        public const string DATA_EYE_TASK_BEGIN = "_DATA_EYE_TASK_BEGIN_";
        public const string DATA_EYE_TASK_FAIL = "_DATA_EYE_TASK_FAIL_";
        public const string DATA_EYE_TASK_COMPLETE = "_DATA_EYE_TASK_COMPLETE_";
        public const string DATA_EYE_ITEM_BUY = "_DATA_EYE_ITEM_";//道具购买*
        public const string DATA_EYE_ITEM_CONSUME = "_DATA_EYE_ITEM_CONSUME_";//道具消耗
        public const string DATA_EYE_ITEM_GET = "_DATA_EYE_ITEM_GET_";//道具获得上报
        public const string DATA_EYE_COIN_SET = "_DATA_EYE_COIN_SET_";
        public const string DATA_EYE_COIN_GAIN = "_DATA_EYE_COIN_GAIN_";//通过游戏获得虚拟币上报
        public const string DATA_EYE_COIN_LOST = "_DATA_EYE_COIN_LOST_";//消耗掉虚拟币上报
        public const string DATA_EYE_LEVELS_BEGIN = "_DATA_EYE_LEVELS_BEGIN_";
        public const string DATA_EYE_LEVELS_FAIL = "_DATA_EYE_LEVELS_FAIL_";
        public const string DATA_EYE_LEVELS_COMPLETE = "_DATA_EYE_LEVELS_COMPLETE_";
    }
}
