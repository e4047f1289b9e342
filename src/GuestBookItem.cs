/*
 * Fills one guest book row from a JSON entry and lets the player delete it. setData picks one of
 * two layouts, depending on whether the entry's fromId is the logged-in user. It fills both
 * layouts with the same data, so either one can be shown. Deleting sends request 1010 and then has
 * GuestBook.instance rebuild the whole list, which destroys this row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using libs.util;

public class GuestBookItem : MonoBehaviour
{
	public Image __img_icon1;
	public Image __img_icon2;
	public Text __txt_nickname1;
	public Text __txt_nickname2;
	public Text __txt_time1;
	public Text __txt_time2;
	public Text __txt_content1;
	public Text __txt_content2;
	public Image __img_gender1;
	public Image __img_gender2;
	public Button __btn_del1;
	public Button __btn_del2;
	public GameObject __go_content1;
	public GameObject __go_content2;

	/// <summary>
	/// The entry key from the list reply; it is sent as the id in the delete request.
	/// </summary>
	private string id;

	public void setData(string _id, JsonData data)
	{
		id = _id;
		// Int32.Parse throws if fromId is not numeric; the same holds for gender, avatar and atime
		// below.
		if (System.Int32.Parse(data["fromId"].ToString())==Const.Session.userId)
		{
			__go_content1.SetActive(false);
			__go_content2.SetActive(true);
		}
		else
		{
			__go_content1.SetActive(true);
			__go_content2.SetActive(false);
		}

		Util.o(__btn_del1).press(evt_delete);
		Util.o(__btn_del2).press(evt_delete);

		int gender = System.Int32.Parse(data["gender"].ToString());
		int avatar = System.Int32.Parse(data["avatar"].ToString());
		Tools.setGender(__img_gender1, gender);
		Tools.setGender(__img_gender2, gender);
		Tools.setAvatar(__img_icon1, avatar);
		Tools.setAvatar(__img_icon2, avatar);
		
		string nickname = data["nickname"].ToString();
		__txt_nickname1.text = __txt_nickname2.text = nickname;
		
		string time = Util.time2str(System.Int64.Parse(data["atime"].ToString()));
		__txt_time1.text = __txt_time2.text = time;
		
		string text = data["text"].ToString();
		__txt_content1.text = __txt_content2.text = text;
	}

	void evt_delete(GameObject go, string args)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		d.Add("id", id);
		// typeId 3 matches the value GuestBook sends when listing entries.
		d.Add("typeId", "3");
		string json = libs.util.Json.encode(d);

		Recv.send(1010, json, delegate(string[] res)
		{
			for (int i = 0; i < res.Length; i++)
			{
				Parse data = libs.util.Json.parse(res[i]);
				if (data.op.Equals("1010"))
				{
					GuestBook.instance.display();
				}
			}
		});
	}
}
