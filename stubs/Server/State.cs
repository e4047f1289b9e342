// Stand-in for the game's server: what it keeps per player and for the market, saved as JSON in
// its data folder.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Server
{
    public class State
    {
        public int NextUid = 10001;
        public int NextId = 1;
        public SortedDictionary<int, Player> Players = new SortedDictionary<int, Player>();
        public SortedDictionary<int, Offer> Market = new SortedDictionary<int, Offer>();
    }

    public class Player
    {
        public int Id;
        public string Passport, Password;
        /// <summary>The six saved blocks of op 1013, by form field (M_INFO, M_ITEM, M_TASK, M_ROLE, M_ORDER, M_BUILD).</summary>
        public Dictionary<string, string> Blocks = new Dictionary<string, string>();
        public int Diamond;
        public int VipLevel, VipExpire, VipExp;
        public List<int> Friends = new List<int>();
        public int FriendExtend;
        public SortedDictionary<int, BoatRec> Boats = new SortedDictionary<int, BoatRec>();
        public int BoatTotal = 3, BoatExtend, BoatCount = 1;
        public SortedDictionary<string, Berth> Berths = new SortedDictionary<string, Berth>();
        public SortedDictionary<int, Note> Book = new SortedDictionary<int, Note>();
        public SortedDictionary<int, Mail> Mails = new SortedDictionary<int, Mail>();
        public List<string> SysMails = new List<string>();
        public List<string> Codes = new List<string>();
        /// <summary>Claimed sign-in rows: SignVo id to the time of the claim.</summary>
        public Dictionary<string, long> Signs = new Dictionary<string, long>();
        /// <summary>Visitors, latest first: {uid, time}.</summary>
        public List<long[]> Visitors = new List<long[]>();
        public string LikeDay = "";
        public List<int> LikedBy = new List<int>();
        /// <summary>Credits the client does not add itself (market sales, mail and sign-in rewards, berths, likes), handed over with the next load of the farm.</summary>
        public int PendGold, PendExp, PendGood;
        public Dictionary<string, int> PendItems = new Dictionary<string, int>();
    }

    public class BoatRec
    {
        public int BoatId, Display, Status;
        /// <summary>Where the boat is berthed while Status is 1: the harbour's owner and port.</summary>
        public int At;
        public string Pos = "";
    }

    public class Berth
    {
        public int UserId, BoatId, BoatSid;
        public long Stime;
    }

    public class Note
    {
        public int FromId;
        public string Text;
        public long Atime;
    }

    public class Mail
    {
        public int View;
        public string Title, Text;
        public JsonObject Attach = new JsonObject();
        public long Atime;
    }

    public class Offer
    {
        public int Uid, ItemId, Num, Price, Expire;
        public long Ctime;
    }
}
