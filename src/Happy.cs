/*
 * A dialog in which the player pays diamonds to refill happy up to happyCount. It shows the price
 * and the current fill level as a bar and a percentage.
 */
using DG.Tweening;
using libs.entity;
using UnityEngine;
using UnityEngine.UI;

public class Happy : UIDialogBase
{
	public static Happy instance = null;

	public Button __btn_submit;
	public Button __btn_submit2;
	public Text __txt_price;
	public Text __txt_price2;
	public Image __img_slider;
    public Text __txt_slider;

	// 费用，钻石
	private int diamond;
	void Awake()
	{
		instance = this;
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_HAPPY");
		Util.o(__btn_submit).press(evt_submit);
		Util.o(__btn_submit2).press(evt_submit);
	}

    void OnEnable()
    {
        update();
    }
	
	public void update()
	{
		// A negative happy is clamped to 0 and written back to UserData before any use.
		if (UserData.instance.happy < 0)
		{
			UserData.instance.happy = 0;
		}

        int gap = UserData.instance.happyCount - UserData.instance.happy;
        // The price is one diamond for each started 100 missing points. With happyCount 1000 and
        // happy 350 the gap is 650, so CeilToInt(6.5) = 7. Abs turns a negative gap into a
        // positive price: -150 gives 1.
        diamond = Mathf.CeilToInt((float)gap/100);
		diamond = Mathf.Abs(diamond);
		__txt_price.text = diamond.ToString();
		__txt_price2.text = diamond.ToString();

        __img_slider.fillAmount = (float)UserData.instance.happy / (float)UserData.instance.happyCount;
        // The percentage is rounded down, so a fill of 0.355 shows as 35%.
        __txt_slider.text = Mathf.FloorToInt(__img_slider.fillAmount*100) + "%";
    }

    void evt_submit(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        UIStatus.instance.update();
        
        if (UserData.instance.happy < 0)
		{
			UserData.instance.happy = 0;
		}

        // The price is recomputed from the current values rather than read from the label.
        int gap = UserData.instance.happyCount - UserData.instance.happy;
        diamond = Mathf.CeilToInt((float)gap/100);
		diamond = Mathf.Abs(diamond);

        if (diamond > UserData.instance.diamond)
        {
            UIDialog.instance.tips("您的钻石不足哟。");
        }
        else {
            UserData.instance.consume(2, diamond, delegate(bool status)
			{
				// Happy is filled and the dialog is closed only when consume reports success.
				if(status)
				{
					UserData.instance.happy = UserData.instance.happyCount;
					
					UIDialog.instance.hide("UI_DIALOG_HAPPY");
				}
			});
        }
    }
}
