/*
 * Static helpers used by the dialogs. They cover button wiring through UtilTools, scene changes, a
 * server-synced clock with time formatting, weighted random picks, isometric map conversion, and
 * file I/O for assets, the cookie file and encoded saves. RealTime depends on SyncServerTime
 * having run, so dt2time, time stamps and screenshot names do too. save and load form a pair, and
 * load undoes save's byte shift and base64.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
///工具类
/// </summary>
public class Util
{

	/// <summary>
	/// Unixtime
	/// </summary>
	public static long unixtime = 0;

	/// <summary>
	/// The RE s_ PATH.
	/// </summary>
	public static string RES_PATH = Util.assetsPath + "/json/"; 

	/// <summary>
	/// The LO g_ PATH.
	/// </summary>
	public static string LOG_PATH = Util.assetsPath + "/logs/"; 

	/// <summary>
	/// The COOKIE PATH.
	/// </summary>
	public static string COOKIE_PATH = Util.assetsPath + "/cookie.dy";

	/// <summary>
	/// The DAT a_ PATH.
	/// </summary>
	public static string DATA_PATH = Util.assetsPath + "/data/";

	/// <summary>
	/// The TADAY.
	/// </summary>
	public static string TADAY = "0000-00-00";

	/// <summary>
	/// Server time in DateTime ticks at the last sync, and the whole seconds since startup at that
	/// moment; RealTime adds the seconds that have passed since then.
	/// </summary>
	private static long _serverTimeTicks = 0;
	private static long _syncRelativeTime = 0;


	/// <summary>
	/// Os the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public static UtilTools o (UnityEngine.UI.Button go)
	{
		return new UtilTools (go);
	}

	/// <summary>
	/// Os the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public static UtilTools o (GameObject go)
	{
		return new UtilTools (go);
	}

	/// <summary>
	/// Statistics the specified key and args.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="args">Arguments.</param>
	public static void Statistics (string key, string args)
	{
	}

	public static Vector2 getVector (RectTransform rectTran, float x, float y)
	{
		Vector2 vector;
		// Treats the anchored position as a screen point, converts it into the guide canvas's
		// local space, then adds the offset.
		RectTransformUtility.ScreenPointToLocalPointInRectangle (Guide.instance.__ui_canvas.transform as RectTransform, rectTran.anchoredPosition, Guide.instance.__ui_canvas.worldCamera, out vector);
		return (vector + new Vector2 (x, y));
	}

	/// <summary>
	/// Differ this instance.
	/// </summary>
	public static float differ ()
	{
		return 0;
	}
		
	/// <summary>
	/// Go the specified scenes.
	/// </summary>
	/// <param name="scenes">Scenes.</param>
	public static void Go (string scenes) //跳转
	{
		// Clears the click handlers on the __go_gangkou objects and renames them 1, 2, ... before
		// the scene changes.
		if (UIBoat.instance != null) {
			for (int i = 0; i < UIBoat.instance.__go_gangkou.Length; i++) {
				UIBoat.instance.__go_gangkou [i].name = (i + 1).ToString ();
				UIEventListener.Get (UIBoat.instance.__go_gangkou [i]).onClick = null;
			}
		}
		UIDialog.DIALOG_IS_OPEN = false;
		UserData.instance = null;
		UIBoat.instance = null;

		Loading.scenesName = scenes;
		Application.LoadLevel ("Loading");
	}

	/// <summary>
	/// Go the specified viewId.
	/// </summary>
	/// <param name="viewId">View identifier.</param>
	public static void Go (int viewId) //跳转
	{
		// Sets whose data is viewed, then reloads NMain; the dialogs compare viewId with userId to
		// pick the own or the visiting view.
		Const.Session.viewId = viewId;	
		Go ("NMain");
	}

	/// <summary>
	/// 时间转换
	/// </summary>
	public static int dt2time ()
	{
		// Both RealTime and the epoch are turned into local time, so the zone offset cancels and
		// the result is Unix seconds by the server clock.
		return Convert.ToInt32 ((RealTime.Ticks - TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1)).Ticks) * 0.0000001);
	}

	public static string time2str (long timestamp)
	{
		// Unix seconds become a UTC DateTime shown in local time, and the fields are not
		// zero-padded, so a single-digit month or minute comes out as one digit.
		long ticks = timestamp * 10000000 + new System.DateTime (1970, 1, 1).Ticks;
		System.DateTime time = TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime(ticks));
		return time.Year + "-" + time.Month + "-" + time.Day + " " + time.Hour + ":" + time.Minute + ":" + time.Second;
	}

	public static string time2path (long timestamp)
	{
		// Same as time2str, but every separator is a hyphen so the text can be used in a file
		// name.
		long ticks = timestamp * 10000000 + new System.DateTime (1970, 1, 1).Ticks;
		System.DateTime time = TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (ticks));
		return time.Year + "-" + time.Month + "-" + time.Day + "-" + time.Hour + "-" + time.Minute + "-" + time.Second;
	}

	/// <summary>
	/// Syncs the server time.
	/// </summary>
	/// <param name="timestamp">Timestamp.</param>
	public static void SyncServerTime (long timestamp) {
		unixtime = timestamp;
		// realtimeSinceStartup is cut to whole seconds here and in RealTime, so RealTime advances
		// in one-second steps.
		_serverTimeTicks = timestamp * 10000000 + new System.DateTime (1970, 1, 1).Ticks;
		_syncRelativeTime = (long)(Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Gets the real time.
	/// </summary>
	/// <value>The real time.</value>
	public static System.DateTime RealTime {
		get {
			if (_serverTimeTicks == 0) {
				Debug.LogError("Use RealTime before init.");
			}
			return (new System.DateTime (_serverTimeTicks)).AddTicks(((long)Time.realtimeSinceStartup - _syncRelativeTime) * 10000000).ToLocalTime();
		}
	}

	/// <summary>
	/// Rand the specified list.
	/// </summary>
	/// <param name="list">List.</param>
	public static int rand (Dictionary<int, int> list)
	{
		// Picks a key with probability proportional to its weight: weights a:1 and b:3 give a
		// total of 4, a roll of 1 returns a, and rolls of 2 to 4 return b. An empty map or
		// all-zero weights make Range(1,1) return 1, no key reaches it, and -1 comes back.
		int total = 0;
		foreach (int key in list.Keys) {
			total += list [key];
		}
		int uplimit = UnityEngine.Random.Range (1, total + 1);
		int num = 0;
		foreach (int key in list.Keys) {
			num += list [key];
			if (uplimit <= num) {
				return key;
			}
		}
		return -1;
	}

	public static List<int> rands (Dictionary<int, int> data, int num, bool reduce)
	{
		List<int> arr = new List<int> ();
		// Draws up to num keys. With reduce, each drawn key is removed from the caller's own
		// dictionary, so no key repeats, and the loop ends early once rand returns -1.
		for (; num > 0; num--) {
			int v = rand (data);
			if (v != -1) {
				arr.Add (v);
			} else {
				break;
			}
			if (reduce) {
				data.Remove (v);
			}
		}
		return arr;
	}

	/// <summary>
	/// Stime the specified date.
	/// </summary>
	/// <param name="date">Date.</param>
	public static System.DateTime str2dt (string date)
	{
		return Convert.ToDateTime (date);
	}

	/// <summary>
	/// Stime the specified date.
	/// </summary>
	/// <param name="date">Date.</param>
	public static int str2time (string date)
	{
		// Parses the text with the current culture and counts seconds from the epoch taken in
		// local time.
		return Convert.ToInt32 ((Convert.ToDateTime (date).Ticks - TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1)).Ticks) * 0.0000001);
	}

	/// <summary>
	/// TIMEs the format.
	/// </summary>
	/// <returns>The format.</returns>
	/// <param name="sec">Seconds.</param>
	public static string sec2cd (float sec)
	{
		if (sec <= 0) {
			return "00:00:00";
		}
		// The modulo 86400 drops whole days, so 90061 seconds shows 01:01:01, and an hour part of
		// 00 is left out, giving mm:ss.
		string hh = Mathf.Floor (sec % 86400 / 3600) + string.Empty;
		string mm = Mathf.Floor ((sec % 86400) % 3600 / 60) + string.Empty;
		string ss = Mathf.Floor (((sec % 86400) % 3600) % 60) + string.Empty;
		if (hh.Length == 1) {
			hh = "0" + hh;
		}
		if (mm.Length == 1) {
			mm = "0" + mm;
		}
		if (ss.Length == 1) {
			ss = "0" + ss;
		}
		if (hh.Equals ("00")) {
			return mm + ":" + ss;
		}
		return hh + ":" + mm + ":" + ss;
	}

	/// <summary>
	/// Grids the point.
	/// </summary>
	/// <returns>The point.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="w">The width.</param>
	/// <param name="h">The height.</param>
	public static Vector3 GridPoint (float x, float y, float w, float h)
	{
		float fh = 0;
		if (h > 1) {
			fh = 1f * (h - 1);
		}
		// Each step in x lowers u by 64 and raises v by 32, each step in y raises both by 64 and
		// 32, and then the map offset is added. z works out to x+y-99, plus h-1 for objects taller
		// than one tile.
		float u = 1f * (y * 64) - (x * 64) + Const.MAP.OFFSET_X;
		float v = 1f * (x * 32) + (y * 32) + Const.MAP.OFFSET_Y;
		float z = (100 - (((x + y) * 32) + 32) / 32) * -1 + fh;
		return new Vector3 (u, v, z);
	}

	public static Vector2 getMouse (float px, float py)
	{
		// Maps a point relative to the map origin back to a tile column and row. Either part comes
		// back -1 when it falls outside, which happens for negative py or for values beyond
		// Const.MAP.COLS or ROWS.
		float l = Mathf.Abs (py / 0.5f);
		float tileEdge = Mathf.Sqrt (Mathf.Pow (32, 2) + Mathf.Pow (64, 2));
		float k = Mathf.Abs (py) / l;

		float x, y;
		if (px > 0) {
			x = (l + Mathf.Abs (px)) / 2;
		} else {
			x = (l - Mathf.Abs (px)) / 2;
		}

		if (px > 0) {
			y = (l - Mathf.Abs (px)) / 2;
		} else {
			y = (l + Mathf.Abs (px)) / 2;
		}

		float m = k * x;
		float line_2 = Mathf.Sqrt (Mathf.Pow (m, 2) + Mathf.Pow (x, 2));

		float n = k * y;
		float line_4 = Mathf.Sqrt (Mathf.Pow (n, 2) + Mathf.Pow (y, 2));

		float d1 = Mathf.Sqrt (Mathf.Pow (py, 2) + Mathf.Pow (l, 2)) - line_2;
		float ex = Mathf.Floor (d1 / tileEdge);

		float d2 = Mathf.Sqrt (Mathf.Pow (py, 2) + Mathf.Pow (l, 2)) - line_4;
		float ey = Mathf.Floor (d2 / tileEdge);

		if (py < 0) {
			ex = -1;
			ey = -1;
		}
		if (m < 0) {
			ey = -1;
		}
		if (n < 0) {
			ex = -1;
		}
		if (ey > Const.MAP.ROWS) {
			ey = -1;
		}
		if (ex > Const.MAP.COLS) {
			ex = -1;
		}
		return new Vector2 (ex, ey);
	}

	/// <summary>
	/// 写入文件
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="context">Context.</param>
	public static void writeAssets (string path, byte[] context)
	{
		// Only RES_PATH itself is created, so a path in a subfolder of it needs that folder to
		// exist already.
		if (!Directory.Exists (Util.RES_PATH)) {
			Directory.CreateDirectory (Util.RES_PATH);
		}

		if (File.Exists (path)) {
			File.Delete (path);
		}

		StreamWriter sw = new StreamWriter (path, false);
		BinaryWriter bw = new BinaryWriter (sw.BaseStream);
		bw.Write (context);
		bw.Close ();
	}

	/// <summary>
	/// Gets the assets path.
	/// </summary>
	/// <value>The assets path.</value>
	public static string assetsPath {
		get {
			return Application.persistentDataPath;
		}
	}

	public static string[] cookie ()
	{
		// Returns two nulls when there is no cookie file; otherwise the first two lines are
		// base64-decoded with the platform default encoding, mirroring setCookie.
		string[] context = new string[2];
		if (File.Exists (COOKIE_PATH)) {
			StreamReader sr = new StreamReader (COOKIE_PATH, false);

			context [0] = Encoding.Default.GetString (Convert.FromBase64String (sr.ReadLine ()));
			context [1] = Encoding.Default.GetString (Convert.FromBase64String (sr.ReadLine ()));

			sr.Close ();
		}
		return context;
	}

	public static void setCookie (string[] context)
	{
		string str = string.Empty;
		for (int i = 0; i < context.Length; i++) {
			// Each entry becomes one base64 line, and WriteLine adds one more line break, so the
			// file ends with an empty line that cookie never reads.
			str += Convert.ToBase64String (Encoding.Default.GetBytes (context [i])) + "\n";
		}
		
		StreamWriter sw = new StreamWriter (COOKIE_PATH, false);
		sw.WriteLine (str);
		sw.Close ();
	}

	public static void delCookie ()
	{
		File.Delete (COOKIE_PATH);
	}

	/// <summary>
	/// 安全保存
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="content">Content.</param>
	public static bool save (string path, string content)
	{
		// Writes a 32-bit length, then a 32-bit k from 160 to 199, then each byte of the base64
		// text plus k+2, wrapping past 255. Only DATA_PATH is created, whatever folder path names.
		if (!Directory.Exists (Util.DATA_PATH)) {
			Directory.CreateDirectory (Util.DATA_PATH);
		}

		byte[] arr = Encoding.UTF8.GetBytes (content);
		string temp = Convert.ToBase64String (arr);
		byte[] brr = Encoding.UTF8.GetBytes (temp);

		StreamWriter sw = new StreamWriter (path, false);
		BinaryWriter bw = new BinaryWriter (sw.BaseStream);

		int len = brr.Length;
		bw.Write (len);

		int k = UnityEngine.Random.Range (160, 200);
		bw.Write (k);

		for (int i = 0; i < len; i++) {
			bw.Write ((byte)(brr [i] + k + 2));
		}

		bw.Close ();

		return true;
	}//保存

	/// <summary>
	/// 安全载入
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="path">Path.</param>
	public static string load (string path)
	{
		// Returns null for a missing file; subtracting k+2 and casting back to byte undoes the
		// wrap, then base64 and UTF-8 give back the saved text.
		if (!File.Exists (path)) {
			return null;
		}
		StreamReader sr = new StreamReader (path);
		BinaryReader br = new BinaryReader (sr.BaseStream);

		int len = br.ReadInt32 ();
		int k = br.ReadInt32 ();

		byte[] arr = new byte[len];
		for (int i = 0; i < len; i++) {
			arr [i] = br.ReadByte ();
			arr [i] = (byte)(arr [i] - k - 2);
		}

		string src = Encoding.UTF8.GetString (arr);
		byte[] brr = Convert.FromBase64String (src);
		string content = Encoding.UTF8.GetString (brr);

		br.Close ();
		sr.Close ();
		return content;
	}//载入

	/// <summary>
	/// Captures the camera.
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="camera">Camera.</param>
	/// <param name="rect">Rect.</param>
	public static string CaptureCamera (Camera camera, Rect rect)
	{
		// 创建一个RenderTexture对象  
		RenderTexture rt = new RenderTexture ((int)rect.width, (int)rect.height, 0);  
		// 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
		camera.targetTexture = rt;  
		camera.Render();  

		// 激活这个rt, 并从中中读取像素。
		RenderTexture.active = rt;  
		Texture2D screenShot = new Texture2D ((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		screenShot.ReadPixels (rect, 0, 0);  
		screenShot.Apply();

		// 重置相关参数，以使用camera继续在屏幕上显示  
		camera.targetTexture = null;  
		RenderTexture.active = null ;
		GameObject.Destroy(rt);  
		// 最后将这些纹理数据，成一个png图片文件  
		byte[] bytes = screenShot.EncodeToPNG();  
		GameObject.Destroy(screenShot);
		// The file name uses the synced clock, so SyncServerTime must have run; Recv.time_save is
		// called after the PNG is written.
		string filename = Util.assetsPath + "/totoro.screenshot." + Util.time2path (dt2time ()) + ".png";  
		System.IO.File.WriteAllBytes(filename, bytes);  
		Debug.Log(string.Format("截屏了一张照片: {0}", filename));  
		Recv.time_save ();
		return filename;
	}//截图
}


/// <summary>
/// Util Tools(Comp)
/// </summary>
public class UtilTools
{

	/// <summary>
	/// An instance wraps either a Button or a GameObject, and the other field stays null, so press
	/// needs the Button form and pos or scale needs the GameObject form.
	/// </summary>
	private GameObject obj;
	private UnityEngine.UI.Button btn;

	public UtilTools (UnityEngine.UI.Button _btn)
	{
		btn = _btn;
	}

	public UtilTools (GameObject _obj)
	{
		obj = _obj;
	}

	public void pos (float x, float y, float z) //API
	{
		obj.transform.localPosition = new Vector3 (x, y, z);
	}

	public void scale (float x, float y, float z)
	{
		obj.transform.localScale = new Vector3 (x, y, z);
	}

	public void press (Const.ButtonDelegate callback, string args)
	{
		// The listener captures args, so the same string reaches the callback on every click.
		btn.onClick.AddListener (() => {
			callback (btn.gameObject, args);
		});
	}

	public void press (Const.ButtonDelegate callback)
	{
		btn.onClick.AddListener (() => {
			callback (btn.gameObject, null);
		});
	}
}
