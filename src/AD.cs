using UnityEngine;
using System.Collections;

/// <summary>
/// Stand-in for the ad offer-wall SDK (show offers, query and spend points), which is not rebuilt:
/// it has no offers, reports 0 points and spends none. Made on first use and kept across scenes;
/// like the SDK, it answers on a later frame.
/// </summary>
public class AD : MonoBehaviour
{
    private static AD _instance = null;
    public static AD instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AD");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AD>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The balance is reported to Point.changePoint.
    /// </summary>
    public void QueryPoints()
    {
        StartCoroutine(report());
    }

    private IEnumerator report()
    {
        yield return null;
        if (Point.instance != null)
            Point.instance.changePoint("0");
    }

    /// <summary>
    /// No points are ever earned here, so nothing can be spent.
    /// </summary>
    public bool SpendPoints(int amount)
    {
        return false;
    }

    public void ShowOffers()
    {
    }
}
