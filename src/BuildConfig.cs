/*
 * Copies each non-.meta file from one fixed source folder into another on Start, writing each one
 * through Util.save.
 */
using UnityEngine;
using System.IO;

public class BuildConfig : MonoBehaviour
{
	void Start ()
	{
		string url = "D:/totoro/totoro-client/resource2";
		string to = "D:/totoro/totoro-client/resource/";
		DirectoryInfo dir = new DirectoryInfo (url);

		foreach (FileInfo file in dir.GetFiles()) {
			// A name containing .meta anywhere is skipped, not only one ending in it.
			if(file.FullName.LastIndexOf(".meta") == -1){
				StreamReader sr= new StreamReader(file.FullName); 
				string _to = to + file.Name;
				Util.save (_to, sr.ReadToEnd ());
				sr.Close ();
			}
		}

		Debug.Log ("Done.");
	}

}
