/*
 * Startup updater. With no network it goes straight to Login. Otherwise it fetches the remote
 * version list, reads the fourth field of each line in the local copy, and queues every remote
 * file whose fourth field is not among them. loadAssets then downloads the queue one file per
 * coroutine step. It writes the fetched version list and loads Login only after the last file; a
 * download error loads Login at once.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class Check : MonoBehaviour
{

	/// <summary>
	/// Files still to fetch, given as paths relative to RES_PATH.
	/// </summary>
	private  Queue<string> sFile = new Queue<string> (); 
	/// <summary>
	/// Fourth fields from the local version lines, collected before the remote list is compared.
	/// </summary>
	private  List<string> update = new List<string> ();
	// The fetched version.dy, written only once every file it lists has come down.
	private  byte[] version;

	void Awake () {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.LogWarning ("not connect network");
			Application.LoadLevel ("Login");
		} else {
			StartCoroutine (loadVersion ());
		}
	}

	IEnumerator loadVersion () {
		WWW www = new WWW ("http://assets.example:8988/res/version.dy");
		yield return www;
		if (www.error == null) {
			string[] line = www.text.Split (new char[]{ '\n' });
			string ver = Util.RES_PATH + "version.dy";
			Debug.Log (ver);
			if (File.Exists (ver)) {
				FileStream fs = new FileStream (ver, FileMode.Open);
				StreamReader sr = new StreamReader (fs);

				string ids = sr.ReadLine () ?? "";
				string[] node = ids.Split (new char[]{';'});
				// Reading stops at the first line with fewer than four fields or at the end of the
				// file.
				while (node.Length > 3) {
					update.Add(node [3].ToString ().Trim ()); 
					ids = sr.ReadLine ();
					if (ids == null) {
						break;
					}
					node = ids.Split (new char[]{';'});
				}
        
				fs.Close ();  
				sr.Close ();
			}

			for (int i = 0; i < line.Length; i++) {
				// Lines without a semicolon, such as an empty trailing line, are skipped.
				if (line [i].IndexOf (';') != -1) {
					string[] node = line [i].Split (new char[]{';'});
					if (!update.Contains (node [3].ToString ().Trim ())) {
						sFile.Enqueue (node [0]); 
					}
				}
			}

			version = www.bytes;

			StartCoroutine (loadAssets ());


		} else {
			// The local files stay as they are, as when there is no network.
			Debug.LogError (www.error);
			Application.LoadLevel ("Login");
		}
	}

	IEnumerator loadAssets () {
		if (sFile.Count > 0) {
			string file = sFile.Dequeue ();
			string path = Util.RES_PATH + file;
			// Paths that resolve outside RES_PATH, or to RES_PATH itself, are skipped without a
			// download.
			if (!isInResPath (path)) {
				Debug.LogWarning ("skip: " + file);
				StartCoroutine (loadAssets ());
				yield break;
			}
			WWW www = new WWW ("http://assets.example:8988/res/" + file);
			yield return www;
			if (www.error == null) {
				Debug.Log("path: " + path);
				Util.writeAssets (path, www.bytes);
				StartCoroutine (loadAssets ());
			} else {
				// version.dy is not written, so the next start fetches this file again.
				Debug.LogError (www.error);
				Application.LoadLevel ("Login");
			}
		} else {
			Util.writeAssets (Util.RES_PATH + "version.dy", version);
			Application.LoadLevel ("Login");
		}

	}

	private static bool isInResPath (string path) {
		string root = Path.GetFullPath (Util.RES_PATH);
		if (!root.EndsWith (Path.DirectorySeparatorChar.ToString ()) && !root.EndsWith (Path.AltDirectorySeparatorChar.ToString ())) {
			root += Path.DirectorySeparatorChar;
		}
		string full = Path.GetFullPath (path);
		// The trailing separator on root stops a sibling folder such as jsonx from matching, and
		// the length test excludes the folder itself.
		return full.Length > root.Length && full.StartsWith (root, StringComparison.Ordinal);
	}

}
