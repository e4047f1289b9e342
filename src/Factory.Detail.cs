/*
 * Two halves of the factory production panel. hide slides the list down and the rank up out of
 * view and gives map input back. detial fills the detail pane for the tapped product and refuses
 * items above the player's level.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using entity;

public partial class Factory {

	/// <summary>
	/// 收起生产面板，与 show 相反
	/// </summary>
	public void hide(){
		isShow = false;
		__go_detail.SetActive (false);
		__go_list.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -500), 0.3f, false);
		__go_rank.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 500), 0.3f, false);
		// As in UIDialog.invoke_close, the map colliders come back only when no window is open.
		if (!UIDialog.DIALOG_IS_OPEN) {
			Build.instance.Collider2D (true, true);
		}
		Guide.instance.CloseFactory();
	}

	/// <summary>
	/// 选中一个产品：按钮的名字是物品id，显示所需材料和生产时间
	/// </summary>
	public void detial(GameObject go, string args){
		Sound.instance.Play ("ButtonOn");
		ItemVo vo = Conf.item (int.Parse (go.name));
		// A locked item only shows a tip, and the previous selection stays.
		if (UserData.instance.level < vo.unlock) {
			UIDialog.instance.tips (string.Format (Lang.USER.UNLEVEL2, vo.unlock), true);
			return;
		}
		selectItemId = vo.id;
		selectItem = go;
		__go_detail.SetActive (true);
		__txt_name.text = vo.name;
		// The countdown shows ctime after UserData.buffer with kind 7, not the raw table value.
		__txt_time.text = Util.sec2cd (UserData.instance.buffer (7, vo.ctime));
		// Materials are stored flat as item, count pairs. Slot i reads indices 2i-2 and 2i-1; for
		// example, slot 3 reads useItem3 at 4 and useNum3 at 5.
		int[] use = new int[] {vo.useItem1, vo.useNum1, vo.useItem2, vo.useNum2, vo.useItem3, vo.useNum3, vo.useItem4, vo.useNum4};
		expend.Clear ();
		for (int i = 1; i <= 4; i++) {
			int itemId = use[i * 2 - 2];
			int num = use[i * 2 - 1];
			detailItem[i].SetActive (itemId > 0);
			if (itemId > 0) {
				// expend is rebuilt for each selection and keyed by item id.
				expend[itemId] = num;
				common.Atlas.setName (detailItem[i].transform.FindChild ("Icon").GetComponent<Image> (), Conf.item (itemId).icon, 60);
				// Shows owned over needed, for example 3/5.
				detailItem[i].transform.FindChild ("Num").GetComponent<Text> ().text = UserData.instance.itemNum (itemId) + "/" + num;
			}
		}
		Guide.instance.ClickFactoryItem();
	}
}
