/*
 * A dialog that shows a title, a tip and one of two skeleton animations, chosen by a numeric type
 * code.
 */
using DG.Tweening;
using libs;
using UnityEngine;
using UnityEngine.UI;

public class GuideWindow : UIDialogBase
{
	public static GuideWindow instance = null;

    public Text __txt_title;
    public Text __txt_tips;
    public SkeletonAnimation __sk_product;
    public SkeletonAnimation __sk_plant;

    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_GUIDE_WINDOW");
        
        
    }

    public void setData(string title, string tips, int type)
    {
        __txt_title.text = title;
        __txt_tips.text = tips;

        // Both skeletons are hidden first, so a type other than 1 to 5 leaves neither one visible.
        __sk_product.gameObject.SetActive(false);
        __sk_plant.gameObject.SetActive(false);

        // Types 1, 2, 3 and 5 reuse the same skeleton with different animation names. Type 4 shows
        // the other skeleton without changing it.
        if (type==1)
        {
            __sk_plant.gameObject.SetActive(true);
            __sk_plant.AnimationName = "zhongxiaomai";
            // Reset follows each name change so the skeleton restarts with the newly set
            // animation.
            __sk_plant.Reset();
        }
        else if(type==2)
        {
            __sk_plant.gameObject.SetActive(true);
            __sk_plant.AnimationName = "zhongyumi";
            __sk_plant.Reset();
        }
        else if(type==3)
        {
            __sk_plant.gameObject.SetActive(true);
            __sk_plant.AnimationName = "shouxiaomai";
            __sk_plant.Reset();
        }
        else if (type==5)
        {
            __sk_plant.gameObject.SetActive(true);
            __sk_plant.AnimationName = "weiji";
            __sk_plant.Reset();
        }
        else if(type == 4)
        {
            __sk_product.gameObject.SetActive(true);
        }
    }
}
