using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;

namespace libs.util
{
    public class Json
    {
        public Json()
        {

        }

        /// <summary>
        /// A value starting with '[' is inserted raw and the others are quoted. For example, a=1
        /// and b=[2] give {"a":"1","b":[2]}.
        /// </summary>
        public static string encode(Dictionary<string, string> dict)
        {
            string json = "{";
            foreach (string key in dict.Keys)
            {
                if (dict[key].IndexOf('[') == 0)
                    json += "\"" + key + "\":" + dict[key] + ",";
                else
                    json += "\"" + key + "\":\"" + dict[key] + "\",";
            }
            // Replaces the trailing comma with the closing brace.
            json = json.Substring(0, json.Length - 1) + "}";
            return json;
        }

        /// <summary>
        /// Returns null on malformed JSON after logging a warning.
        /// </summary>
        public static JsonData decode(string param)
        {
            JsonData ret_data = null;
            try
            {
                ret_data = JsonMapper.ToObject(param);
            }
            catch (JsonException error)
            {
                Debug.LogWarning(param + error);
            }
            return ret_data;
        }

        /// <summary>
        /// Reads ret, op, version, unixtime and msg in that order. A missing key shows a network
        /// tip and returns the fields filled so far.
        /// </summary>
        public static Parse parse(string param)
        {
            Parse parse = new Parse();
            try
            {
                JsonData data = decode(param);
                parse.ret = int.Parse(data["ret"] + "");
                parse.op = data["op"] + "";
                parse.version = data["version"] + "";
                parse.unixtime = long.Parse(data["unixtime"] + "");
                parse.msg = data["msg"];
                // Server time is synced only after all five keys have been read.
                Util.SyncServerTime(parse.unixtime);
            }
            catch (KeyNotFoundException error)
            {
                Debug.LogWarning(error);
                UIDialog.instance.tips("网络异常，请稍后再试。");
            }
            return parse;
        }
    }
}
