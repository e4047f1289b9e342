/*
 * Fills the status bar from UserData: name, level, experience, gold, diamonds, happiness, free
 * workers, VIP, gender and avatar. update runs once from Awake and again whenever called. When the
 * viewed user is the session user, it also stores the level in the session and refreshes Info and
 * Happy if they exist.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using entity;

public class UIStatus : MonoBehaviour {

	public static UIStatus instance = null;
	
	public Sprite[] __spr_vip, __spr_gender, __spr_avatar, __spr_month;

	public Image __img_exp_slider, __img_heard_silder, __img_gender, __img_role_num_bg, __img_avatar, __img_vip;

	public Text __txt_nickname, __txt_lv, __txt_exp_full, __txt_exp_next, __txt_role_num,
				__txt_gold, __txt_diamond, __txt_happy;

	void Awake(){
		instance = this;
		update ();
	}

	/// <summary>
	/// Sets the bar to white, tweens it to a blue tint over 0.2 s, then back to white after a 0.2 s
	/// delay.
	/// </summary>
	public void expShake(){
		__img_exp_slider.color = new Color(1,1,1);
		__img_exp_slider.DOColor(new Color(164.0f/255.0f,164.0f/255.0f,1.0f),0.2f);
		__img_exp_slider.DOColor(new Color(1,1,1),0.2f).SetDelay(0.2f);
	}

	public void update(){

		__txt_nickname.text = UserData.instance.nickname;
		if (Const.Session.userId == Const.Session.viewId) {
			Const.Session.level = UserData.instance.level;
			if (Info.instance != null) {
				Info.instance.update();
			}
			if (Happy.instance != null) {
				Happy.instance.update ();
			}
		}
			
		
		Dictionary<int,LevelVo> levels = LevelVo.list;

		__txt_lv.text = UserData.instance.level.ToString ();

		// jingyan
		if (UserData.instance.level >= levels.Count) {
			__txt_exp_next.text = "-";
			__txt_exp_full.text = "-";
			__img_exp_slider.fillAmount = 1;
		} else {
			__txt_exp_next.text = UserData.instance.exp.ToString ();
			__txt_exp_full.text = Conf.level (UserData.instance.level).exp.ToString ();
			
			
			__img_exp_slider.fillAmount = (float)UserData.instance.exp / (float)Conf.level(UserData.instance.level).exp;

		}
			
		
		
		
		__txt_gold.text = UserData.instance.gold.ToString ();
		__txt_diamond.text = UserData.instance.diamond.ToString ();

		//kp
		if (UserData.instance.happy < 0) {
			UserData.instance.happy = 0;
		}
		if (UserData.instance.happy > UserData.instance.happyCount) {
			UserData.instance.happy = UserData.instance.happyCount;
		}

		__img_heard_silder.fillAmount = (float)UserData.instance.happy / (float)UserData.instance.happyCount;
		
		__txt_happy.text = Mathf.FloorToInt(__img_heard_silder.fillAmount*100).ToString ()+"%";
		
		// renkou
		int rNum = UserData.instance.workerCount-UserData.instance.worker;
		__txt_role_num.text = rNum.ToString ();
		if (rNum <= 0) {
			__img_role_num_bg.color = new Color(1,0,0);
			__txt_role_num.color = new Color(1,1,1);
		}else{
			__img_role_num_bg.color = new Color(1,1,1);
			__txt_role_num.color = new Color(170.0f/255.0f,95.0f/255.0f,45.0f/255.0f);
		}
		
		//vip
		Tools.setVip (__img_vip, int.Parse(UserData.instance.vip["level"].ToString()));
		Tools.setGender ( __img_gender, UserData.instance.gender);
		Tools.setAvatar ( __img_avatar, UserData.instance.use_avatar);

	}
}
