using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 风景
/// </summary>
public class UICloud : MonoBehaviour
{
    public Image __img_sky;
    public Image[] __img_cloud;

    public static UICloud instance = null;

    void Start()
    {
        instance = this;
    }
        
    public void close()
    {
        this.gameObject.SetActive(false);
    }
}
