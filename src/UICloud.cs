/*
 * Holds the sky and cloud images behind a static instance; display shows them and slides each
 * cloud 800 units sideways over 2 s, even indexes left and odd right, and close hides the whole
 * object.
 */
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
        
    public void display()
    {
        this.gameObject.SetActive(true);
        __img_sky.gameObject.SetActive(true);
        // The clouds part to both sides during the 2 s opening pan.
        for (int i = 0; i < __img_cloud.Length; i++)
        {
            __img_cloud[i].transform.DOLocalMoveX(__img_cloud[i].transform.localPosition.x + (i % 2 == 0 ? -800f : 800f), 2f, false);
        }
    }

    public void close()
    {
        this.gameObject.SetActive(false);
    }
}
