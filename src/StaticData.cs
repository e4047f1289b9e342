/*
 * Loads named data tables from text files under Util.RES_PATH and caches them in static
 * dictionaries. A file's first line is a comma-separated id list, and each later line is one JSON
 * row keyed by the id at its position.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class StaticData
{
    /// <summary>
    /// Keyed by the name as passed, while the file path lowercases it, so names differing only in
    /// case are cached separately.
    /// </summary>
    private static Dictionary<string, Dictionary<int, JsonData>> tableRows = new Dictionary<string, Dictionary<int, JsonData>>();
    private static Dictionary<string, string[]> tableIds = new Dictionary<string, string[]>();
	public static Dictionary<int, JsonData> Load(string name)
	{
        if (tableRows.ContainsKey(name))
            return tableRows[name];

        Dictionary<int, JsonData> dict = new Dictionary<int, JsonData>();

        string file = Util.RES_PATH + name.ToLower() + ".json";

        // A missing file returns null without caching, so a later call tries again.
        if (!System.IO.File.Exists(file))
        {
            Debug.LogError(file + " file not exists.");
            return null;
        }

        string json = Util.load(file);

        string[] tmp = json.Split('\n');

        string[] id = tmp[0].Split(',');

        int i = 0;
        for (int j = 1; j < tmp.Length; j++)
        {
            // Skipped blank lines still use up their id slot, because the id index follows j.
            if (tmp[j] == null || tmp[j] == string.Empty)
                continue;
            try
            {
                JsonData jd = JsonMapper.ToObject(tmp[j]);

                dict.Add(int.Parse(id[j - 1]), jd);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(tmp[j] + ": " + e);
            }
            i++;
        }
        tableRows.Add(name, dict);
        return dict;
	}
    
	public static string[] LoadIds(string name)
	{
		if (tableIds.ContainsKey(name))
			return tableIds[name];
		
		string file = Util.RES_PATH + name.ToLower() + ".json";

		if (!System.IO.File.Exists(file))
		{
			Debug.LogError(file + " file not exists.");
			return null;
		}
		
		string json = Util.load(file);
		
		string[] tmp = json.Split('\n');
		
		string[] id = tmp[0].Split(',');
		
		// Only the id header is cached here.
		tableIds.Add(name, id);
		
		return id;
	}
}
