/*
 * Runs a dialog that lets the player pay to finish a countdown early, in one of two modes held in
 * SpeedType. setData puts it in mode 1 for an entry of UserData.BUILD, and setDataByOther or
 * setDataByRank put it in mode 2 for a timer passed in as a total and a start time. Each setter
 * picks the visible buttons and the icon, then calls update, which refreshes the cost labels, time
 * text and slider and closes the dialog once the slider is full. A submit press goes to
 * evt_speed_up, whose callbacks change the game data and hide the dialog only on success. A setter
 * must run before a press, because the stored fields decide every branch.
 */
using UnityEngine;
using UnityEngine.UI;
using common;
using entity;


public class SpeedUpConfirm : UIDialogBase
{
	public Button __btn_submit;
	public Button __btn_submit1;
	public Button __btn_submit2;
	public Text __txt_submit;
	public Text __txt_submit1;
	public Text __txt_submit2;
	public Image __img_icon;
	public Text __txt_cdtime;
	public Image __img_slider;

	private string buildId;
	public Sprite __spr_extend_land;
	/// <summary>
	/// Mode switch: 1 is set by setData and 2 by setDataByOther. While it is still 0, a press does
	/// nothing and update only checks the slider.
	/// </summary>
	private int SpeedType;
	private int total;
	private int ctime;
	/// <summary>
	/// Chooses the mode-2 effect: 1 rewrites the matching obstruct entry, and 2 clears the delay of
	/// ORDER[rindex].
	/// </summary>
	private int types;
	/// <summary>
	/// Set only by setDataByRank; setDataByOther keeps whatever value was there before.
	/// </summary>
	private int rindex;

	public static SpeedUpConfirm instance = null;

	void Awake()
	{
		instance = this;
		Util.o(__btn_close).press (evt_hide_dialog, "UI_DIALOG_SPEED_UP_CONFIRM");
		// __btn_submit and __btn_submit1 both send "sig", which leads to speedup(false) in build
		// mode; "all" leads to speedup(true).
		Util.o(__btn_submit).press (evt_speed_up, "sig");
		Util.o(__btn_submit1).press(evt_speed_up, "sig");
		Util.o(__btn_submit2).press(evt_speed_up, "all");
	}

	private void evt_speed_up(GameObject go, string args)
	{
		Sound.instance.Play ("ButtonOn");
		if (SpeedType == 1) {	
			if (args.Equals ("sig")) {
				UserData.instance.BUILD [buildId].speedup (false, (bool status) => {
					if (status) { 
						Guide.instance.DoSpeed();
						UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM"); 
					}
				});
			} else {
				UserData.instance.BUILD [buildId].speedup (true, (bool status) => {
					if (status) { 
						Guide.instance.DoSpeed();
						UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM"); 
					}
				});
			}
		} else if (SpeedType == 2) {
			if (types == 1) {
				// Remaining seconds are total minus the time since ctime, and the cost is one unit
				// for each started 900 seconds. For example, total 3600 with 2600 elapsed leaves
				// 1000, and ceil(1000/900) gives 2. The cost is worked out again at press time.
				int resultTime = total - (Util.dt2time() - ctime);
				int num = Mathf.CeilToInt (resultTime / (15.0f * 60));

				UserData.instance.consume (2, num, (bool status) => {
					if (status) { 
						for(int i = 0; i < UserData.instance.obstruct.Count; i++){
							// Entries are "a|b|c|d" strings, matched on their first two fields
							// against SpeedUp.instance.infos. Only the first match is changed: its
							// third field becomes 0 and its fourth the current time. If its second
							// field is below 5, the entry after it is overwritten with that field
							// plus 1, a third field of 1 and a fourth of 0. That list position
							// must exist.
							string[] arr = UserData.instance.obstruct[i].ToString().Split('|');
							if(arr[0].Equals(SpeedUp.instance.infos[0]) && arr[1].Equals(SpeedUp.instance.infos[1])){
								UserData.instance.obstruct[i] = arr[0] + "|" + arr[1] + "|" + 0 + "|" + Util.dt2time();
								if(int.Parse(arr[1]) < 5){
									UserData.instance.obstruct[i + 1] = arr[0] + "|" + (int.Parse(arr[1]) + 1) + "|" + 1 + "|" + 0;
								}
								break;
							}
						}
						UIStatus.instance.update ();
						Adorn.instance.refresh ();
						UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM"); 
					}
				});
			} else if (types == 2) {
				int resultTime = total - (Util.dt2time() - ctime);
				int num = Mathf.CeilToInt (resultTime / (15.0f * 60));

				UserData.instance.consume (2, num, (bool status) => {
					if (status) {
						UserData.instance.ORDER[rindex].delay = 0;
						UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM"); 
					}
				});
			}
		}
	}

	public void setData(string _buildId)
	{
		SpeedType = 1;

		buildId = _buildId;

		BuildDataVo buildData = UserData.instance.BUILD [buildId];
		// A type-4 build with status 0 shows the build's own icon and only the single button. Any
		// other build shows an item icon: work[0] for type 4, args1 for type 1, otherwise the
		// config itemId1, with both the single and the all buttons shown.
		if (buildData.typeId == 4 && buildData.status == 0) {
			Atlas.setName (__img_icon, Conf.build (buildData.staticId).icon, 80);
			__btn_submit.gameObject.SetActive(true);
			__btn_submit1.gameObject.SetActive(false);
			__btn_submit2.gameObject.SetActive(false);
		} else {
			int itemId = 0;
			if(buildData.typeId == 4){
				itemId = buildData.work[0];
			} else if(buildData.typeId == 1){
				itemId = buildData.args1;
			} else {
				itemId = Conf.build(buildData.staticId).itemId1;
			}

			ItemVo item = Conf.item( itemId );
			Atlas.setName (__img_icon, item.icon, 80);
			__btn_submit.gameObject.SetActive(false);
			__btn_submit1.gameObject.SetActive(true);
			__btn_submit2.gameObject.SetActive(true);
		}
		update();
		// The guide is told only in build mode.
		Guide.instance.OpenSpeedUpConfirm ();
	}

	public void setDataByOther(int _types,int _total,int _ctime)
	{
		SpeedType = 2;
		types = _types;
		total = _total;
		ctime = _ctime;

		__img_icon.sprite = __spr_extend_land;
		// The sprite is assigned directly, so its size is set by hand here.
		__img_icon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (80, 80);
		__btn_submit.gameObject.SetActive(true);
		__btn_submit1.gameObject.SetActive(false);
		__btn_submit2.gameObject.SetActive(false);
		update();
	}

	public void setDataByRank(int _types,int _total,int _ctime,int _rindex)
	{
		rindex = _rindex;
		setDataByOther (_types, _total, _ctime);
	}

	public void update()
	{
		if (SpeedType == 1) {
			__txt_cdtime.text = UserData.instance.BUILD [buildId].cdtime;
			// The single and the first submit label share sPrice, and the all button shows aPrice.
			__txt_submit1.text = __txt_submit.text = UserData.instance.BUILD [buildId].sPrice ().ToString ();
			__txt_submit2.text = UserData.instance.BUILD [buildId].aPrice ().ToString ();
			__img_slider.fillAmount = UserData.instance.BUILD [buildId].fillAmount;
		} else if (SpeedType == 2) {
			int resultTime = total - (Util.dt2time() - ctime);
			__txt_cdtime.text = Util.sec2cd(resultTime);
			// Fill is the elapsed fraction; 2600 seconds elapsed of 3600 gives about 0.72.
			__img_slider.fillAmount = (float)(Util.dt2time() - ctime) / (float)total;

			// One cost, one unit per started 900 seconds, goes on all three button labels.
			string temp = Mathf.CeilToInt (resultTime / (15.0f * 60)).ToString ();
			__txt_submit2.text = temp;
			__txt_submit1.text = __txt_submit.text = temp;
		}

		// Closes the dialog once the countdown is done, but only while its object is active, so
		// update can run while the dialog is hidden without hiding it.
		if(__img_slider.fillAmount >= 1.0f && UIDialog.instance.__go_speed_up_confirm.activeSelf) {
			UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM"); 
		}
	}

}
