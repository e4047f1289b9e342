// Packs the config tables that the server stand-in serves under /res/ and src/Check.cs downloads as they are.
// Source: res/tables/<name>.txt, plain text exactly as Util.load returns it (first line: the ids, comma-separated;
// then one JSON object a line, in the same order). Output: res/<name>.json in the format Util.save writes
// (int32 length, int32 key, then each byte of the text's base64 plus key + 2), and res/version.dy, one line
// "<file>;<size>;0;<md5>" a file, so that Check fetches each file whose md5 it has not stored yet.
// Run after editing a table: dotnet run res/pack.cs
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

string res = Here ();
StringBuilder version = new StringBuilder ();
foreach (string txt in Directory.GetFiles (Path.Combine (res, "tables"), "*.txt").OrderBy (f => f, StringComparer.Ordinal)) {
	byte[] brr = Encoding.UTF8.GetBytes (Convert.ToBase64String (File.ReadAllBytes (txt)));
	// A fixed key keeps the output the same from run to run; Util.load reads any key.
	int k = 170;
	MemoryStream ms = new MemoryStream ();
	BinaryWriter bw = new BinaryWriter (ms);
	bw.Write (brr.Length);
	bw.Write (k);
	for (int i = 0; i < brr.Length; i++) {
		bw.Write ((byte)(brr [i] + k + 2));
	}
	bw.Flush ();
	byte[] bytes = ms.ToArray ();
	string name = Path.GetFileNameWithoutExtension (txt) + ".json";
	File.WriteAllBytes (Path.Combine (res, name), bytes);
	version.Append (name + ";" + bytes.Length + ";0;" + Convert.ToHexStringLower (MD5.HashData (bytes)) + "\n");
}
File.WriteAllText (Path.Combine (res, "version.dy"), version.ToString ());
Console.WriteLine (version.ToString ());

static string Here ([CallerFilePath] string path = "") => Path.GetDirectoryName (path);
