/// <summary>
/// Runs the monthly sign-in dialog. display sets the VIP bonus text and sends request 5002. Its
/// reply is stored in signStatus, the month's SignVo rows are filtered from config, and flush lays
/// them out five per row, passing each SignItem the reply's logs and today. OnEnable calls display
/// every time the dialog opens, and SignItem calls it again after a claim so the grid reloads.
/// Update hides rows that are more than one scroll height above or below the scroll's pivot,
/// checking about every 0.1 seconds.
/// </summary>
public class SignReward : UIDialogBase
{
	public UnityEngine.UI.Image __img_vip;
	public UnityEngine.UI.Text __txt_diamond;
	public UnityEngine.UI.Image __img_month;
	public UnityEngine.GameObject __go_scroll;
	public UnityEngine.GameObject __go_content;
	public UnityEngine.GameObject __go_item;
	public UnityEngine.GameObject __go_loading;
	private UnityEngine.RectTransform rectTransform;
	private float updateDelay;
	public LitJson.JsonData signStatus;
	private System.Collections.Generic.List<UnityEngine.GameObject> elemList = new System.Collections.Generic.List<UnityEngine.GameObject>();
	public static SignReward instance = null;
	private void Awake()
	{
		instance = this;
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_SIGN");
		rectTransform = __go_scroll.GetComponent<UnityEngine.RectTransform>();
	}
	private void OnEnable()
	{
		__go_content.SetActive(true);
		display();
	}
	private void Update()
	{
		if (updateDelay > 0.1f)
		{
			updateDelay = 0f;
			for (int i = 0; i < elemList.Count; i++)
			{
				bool visible = UnityEngine.Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).y) < rectTransform.rect.height;
				if (visible != elemList[i].activeSelf)
				{
					elemList[i].SetActive(visible);
				}
			}
		}
		updateDelay += UnityEngine.Time.deltaTime;
	}
	public void display()
	{
		int vipLevel = int.Parse(UserData.instance.vip["level"].ToString());
		Tools.setVip(__img_vip, vipLevel);
		// VIP level 0 shows "+0" without a config lookup.
		if (vipLevel > 0)
		{
			__txt_diamond.text = "+" + Conf.vip(vipLevel).sign;
		}
		else
		{
			__txt_diamond.text = "+0";
		}
		Recv.get(5002, "{}", (LitJson.JsonData res) =>
		{
			signStatus = res;
			int month = int.Parse(res["month"].ToString());
			// The server month is passed to setMonth reduced by one.
			Tools.setMonth(__img_month, month - 1);
			System.Collections.Generic.Dictionary<int, entity.SignVo> all = libs.core.BaseEntity<entity.SignVo>.list;
			System.Collections.Generic.Dictionary<int, entity.SignVo> monthSigns = new System.Collections.Generic.Dictionary<int, entity.SignVo>();
			foreach (int key in all.Keys)
			{
				if (all[key].month == month)
				{
					monthSigns.Add(key, all[key]);
				}
			}
			flush(monthSigns);
		});
	}
	/// <summary>
	/// The reply must already be in signStatus, because every cell reads its logs and today values.
	/// </summary>
	private void flush(System.Collections.Generic.Dictionary<int, entity.SignVo> data)
	{
		elemList.Clear();
		__go_loading.SetActive(false);
		for (int i = 0; i < __go_content.transform.childCount; i++)
		{
			UnityEngine.Object.Destroy(__go_content.transform.GetChild(i).gameObject);
		}
		float itemHeight = __go_item.GetComponent<UnityEngine.RectTransform>().rect.height;
		float itemWidth = __go_item.GetComponent<UnityEngine.RectTransform>().rect.width;
		// Rows are ceil(count / 5). For example, 31 days give 7 rows, so the content height is 7 *
		// itemHeight.
		__go_content.GetComponent<UnityEngine.RectTransform>().sizeDelta = new UnityEngine.Vector2(0f, itemHeight * UnityEngine.Mathf.CeilToInt(data.Count / 5f));
		int inRow = 0;
		int row = 0;
		int column = 0;
		foreach (int key in data.Keys)
		{
			UnityEngine.GameObject elem = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(__go_item);
			elem.transform.SetParent(__go_content.transform);
			elem.GetComponent<SignItem>().setData(data[key], signStatus["logs"], int.Parse(signStatus["today"].ToString()));
			// Rows grow downward as negative y. For example, the sixth cell lands at column 0, row
			// 1, which is y = -itemHeight.
			elem.transform.localPosition = new UnityEngine.Vector3(itemWidth * column, row * itemHeight * -1f, 0f);
			elem.transform.localScale = __go_item.transform.localScale;
			column++;
			inRow++;
			if (inRow == 5)
			{
				row++;
				inRow = 0;
				column = 0;
			}
			elemList.Add(elem);
		}
		__go_content.SetActive(true);
	}
}
