/*
 * Sends form POST requests to a server and runs a repeating TCP reachability check. Start resolves
 * the configured host to an IPv4 endpoint and starts the check loop. Each check opens a fresh
 * socket, and connectCallback stores the outcome in the static connect flag. post starts a request
 * coroutine that sends the form fields with session headers. On success it hands the reply, split
 * on '|', to the caller's callback; on a network error it shows a dialog tip and the callback is
 * not called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

public class HTTP : BaseMonoBehaviour<HTTP> {
	private Socket socket;
	private IPAddress ip;
    private IPEndPoint ipe;

    /// <summary>
    /// Static flag: the connect callback sets it to whether the connect succeeded, a ping timeout to false.
    /// </summary>
    public static bool connect = false;
    void Start()
    {
        DontDestroyOnLoad(gameObject);

		// Takes the first IPv4 address of the host, because ping creates InterNetwork sockets
		// only.
		ip = Array.Find(Dns.GetHostAddresses(Const.NET.APP_IP), a => a.AddressFamily == AddressFamily.InterNetwork);
		ipe = new IPEndPoint(ip, int.Parse(Const.NET.APP_PORT));
        StartCoroutine(ping());
    }

    Vector3 cameraPos()
    {
        if (Camera.main == null)
            return Vector3.zero;
        return Camera.main.transform.localPosition;
    }

    public void post(string url, Dictionary<string, string> param, Const.HttpDelegate callback)
    {
        StartCoroutine(request(url, param, callback, "POST"));
    }

    IEnumerator request(string url, Dictionary<string, string> param, Const.HttpDelegate callback, string method)
    {
        WWW www;
        if (method == "GET")
        {
            www = new WWW(url);
        }
        else
        {
            // query is built only for the log line below; the form is what goes in the request
            // body.
            string query = "/?";
            WWWForm form = new WWWForm();
            foreach (string key in param.Keys)
            {
                form.AddField(key, param[key]);
                query += key + "=" + param[key] + "&";
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("UUID", Const.Session.userId.ToString());
            headers.Add("X-Client-Tag", "CLIENT_TAG_PLACEHOLDER");
            // Substring drops the trailing '&'. For example, a=1 gives "/?a=1", and an empty param
            // leaves just "/".
            Debug.Log("send: " + url + query.Substring(0, query.Length - 1) + "&userId=" + Const.Session.userId);
            www = new WWW(url, form.data, headers);
        }
        yield return www;
        if (www.error != null)
        {
            UIDialog.instance.tips("网络异常，请稍后再试。\n" + www.error);
        }
        else
        {
            // For example, a reply of "1|ok" reaches the callback as ["1","ok"].
            string[] ret = www.text.Split('|');
            if (callback != null)
            {
                callback(ret);
            }
        }
    }

    IEnumerator ping()
    {
        // Each check waits 20 s and then, frame by frame, up to 5 s for the connect. It repeats by
        // starting a new coroutine.
        yield return new WaitForSeconds(20);
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        IAsyncResult pending = socket.BeginConnect(ipe, new AsyncCallback(connectCallback), socket);
        // realtimeSinceStartup ignores timeScale, so the 5 s limit still runs out while the game
        // is paused.
        float until = Time.realtimeSinceStartup + 5;
        while (!pending.IsCompleted && Time.realtimeSinceStartup < until)
        {
            yield return null;
        }
        // IsCompleted is also true for a failed connect, so this branch only means the attempt
        // finished; connect carries the result.
        bool success = pending.IsCompleted;
        if (!success)
        {
            connect = false;
            Debug.LogError("connect Time Out");
        }
        else
        {
            Recv.time_save();
        }
        StartCoroutine(ping());
    }

	void connectCallback(IAsyncResult asyncConnect)
	{
		Socket s = (Socket)asyncConnect.AsyncState;
		try {
			// EndConnect raises SocketException when the connect failed, which clears the flag.
			s.EndConnect(asyncConnect);
			connect = true;
		} catch (SocketException) {
			connect = false;
		}
		// Each ping connects a new socket, so this one is closed.
		s.Close();
	}
}
