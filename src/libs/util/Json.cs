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
        /// A value starting with '[' is inserted raw and the others are quoted, escaped as JSON
        /// strings like the keys. For example, a=1 and b=[2] give {"a":"1","b":[2]}.
        /// </summary>
        public static string encode(Dictionary<string, string> dict)
        {
            string json = "{";
            foreach (string key in dict.Keys)
            {
                if (dict[key].IndexOf('[') == 0)
                    json += "\"" + escape(key) + "\":" + dict[key] + ",";
                else
                    json += "\"" + escape(key) + "\":\"" + escape(dict[key]) + "\",";
            }
            // Replaces the trailing comma, if any, with the closing brace.
            json = json.TrimEnd(',') + "}";
            return json;
        }

        /// <summary>
        /// A quote or backslash gets a backslash before it, a control character such as a line break its \u escape.
        /// </summary>
        static string escape(string text)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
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
        /// tip and returns the fields filled so far; a piece that is no JSON reads as one with no keys.
        /// </summary>
        public static Parse parse(string param)
        {
            Parse parse = new Parse();
            try
            {
                JsonData data = decode(param) ?? new JsonData();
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
