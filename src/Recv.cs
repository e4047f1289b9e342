using System.Collections.Generic;
using libs.util;

/// <summary>
/// Requests to the game server: a form POST of op and data (the JSON string) through HTTP.post.
/// The reply is pieces joined by '|', each {"ret","op","version","unixtime","msg"}.
/// </summary>
public static class Recv
{
    private const string URL = Const.NET.APP_HOST + ":" + Const.NET.APP_PORT + "/";

    public static void send(int op, string json, Const.HttpDelegate callback)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("data", json);
        send(op, form, callback);
    }

    /// <summary>
    /// Each entry of args is sent as its own form field beside op.
    /// </summary>
    public static void send(int op, Dictionary<string, string> args, Const.HttpDelegate callback)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("op", op.ToString());
        foreach (string key in args.Keys)
        {
            form.Add(key, args[key]);
        }
        HTTP.GetInstance().post(URL, form, callback);
    }

    /// <summary>
    /// Hands the callback the msg of the reply piece whose op is the one sent.
    /// </summary>
    public static void get(int op, string json, Const.HttpDelegateJsonData callback)
    {
        send(op, json, delegate(string[] res) {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = Json.parse(res[i]);
                if (parse.op.Equals(op.ToString()))
                {
                    callback(parse.msg);
                    return;
                }
            }
        });
    }

    /// <summary>
    /// Uploads the six blocks of the player's state with op 1013. Only on the player's own farm and
    /// only after the opening of the farm is over, so UserData holds the player's own loaded data.
    /// </summary>
    public static void time_save()
    {
        if (Const.Session.userId != Const.Session.viewId || Build.instance == null || !Build.instance.overEnter)
        {
            return;
        }
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("M_INFO", content(UserData.M_INFO));
        args.Add("M_ITEM", content(UserData.M_ITEM));
        args.Add("M_TASK", content(UserData.M_TASK));
        args.Add("M_ROLE", content(UserData.M_ROLE));
        args.Add("M_ORDER", content(UserData.M_ORDER));
        args.Add("M_BUILD", content(UserData.M_BUILD));
        send(1013, args, null);
    }

    /// <summary>
    /// The JSON of one block of the state (mode is a UserData.M_* value); also writes its local cache.
    /// </summary>
    public static string content(string mode)
    {
        return UserData.instance.save(mode);
    }
}
