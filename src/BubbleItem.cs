/*
 * Shows one item's icon and stock count in a bubble menu and lets the player apply that item to a
 * building by clicking or by dragging. setData must run first, since it caches the child Icon and
 * Num components and the ids that every handler reads. A click calls the building's plant
 * directly. A drag instead hands the item id to Build, where the building type decides which
 * fields get it, and moves the icon with the pointer. On release it clears those fields, puts the
 * icon back and closes the bubble.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BubbleItem
	:MonoBehaviour
	,IPointerClickHandler
	,IBeginDragHandler,IDragHandler,IEndDragHandler
{
	private Vector3 pos;
	private Vector3 old;
	private RectTransform pe;
	private RectTransform rt;
	private Image icon;
	private Text nums;
	private int itemId;
	private string buildId;
	/// <summary>
	/// Set once a drag passes its checks; the click that Unity may send after the drag sees it,
	/// clears it and returns, so a drag is not also handled as a click.
	/// </summary>
	private bool drag;

	public void setData(string _buildId,int _itemId)
	{
		this.buildId=_buildId;
		this.itemId=_itemId;
		Build.instance.feedorplant=false;
		if(icon==null)
		{
			this.icon=transform.FindChild("Icon").GetComponent<Image>();
		}
		if(nums==null)
		{
			this.nums=transform.FindChild("Num").GetComponent<Text>();
		}
		entity.ItemVo item=Conf.item(this.itemId);
		common.Atlas.setName(this.icon,item.icon,130);
		this.nums.text=UserData.instance.itemNum(this.itemId).ToString();
	}

	public void refresh()
	{
		this.nums.text=UserData.instance.itemNum(this.itemId).ToString();
	}

	#region PointerClick
	
	public void OnPointerClick(PointerEventData data)
	{
		if(drag)
		{
			drag=false;
			return;
		}
		// When the status counter text parses to zero or less, use is blocked unless one of the
		// building conditions below clears result. This is the same test that OnBeginDrag runs.
		if(int.Parse(UIStatus.instance.__txt_role_num.text)<=0)
		{
			bool result=true;
			if(UserData.instance.BUILD[this.buildId].staticId==1001)//种菜位置
			{
				foreach(string key in UserData.instance.BUILD.Keys)
				{
					if(UserData.instance.BUILD[key].typeId==1&&UserData.instance.BUILD[key].args1==this.itemId)
					{
						result=false;
						break;
					}
				}
			}
			else
			{
				if(UserData.instance.BUILD[this.buildId].getPetStatus()==1)//施肥/收获
				{
					result=false;
				}
			}
			if(result)
			{
				UIDialog.instance.tips("没有空闲的工人啦！",true);
				return;
			}
		}
		// Out of stock: opens the shortage dialog with a one-entry map of this item to quantity 1,
		// then closes the bubble.
		if(UserData.instance.itemNum(this.itemId)<=0)
		{
			UIDialog.instance.show("UI_DIALOG_UNENOUGH");
			Dictionary<int,int> param=new Dictionary<int, int>();
			param.Add(this.itemId,1);
			Unenough.instance.setData(4,param);
			Bubble.instance.close();
			return;
		}
		if(UserData.instance.BUILD[this.buildId].plant(this.itemId))
		{
			//=================================引导================================
			Guide.instance.setPlant(this.itemId);
		}
		// Build's drag fields are reset here whether or not plant returned true.
		Build.instance.crop_plant_id=0;
		Build.instance.farm_feed_id=0;
		Build.instance.farm_build_id=null;
		Bubble.instance.close();
	}
	
	#endregion
	
	#region BeginDrag
	public void OnBeginDrag(PointerEventData eventData)
	{
		this.pe=UIMain.instance.transform.parent.GetComponent<RectTransform>();
		this.rt=this.icon.transform.GetComponent<RectTransform>();
		// Kept so OnEndDrag can snap the icon back to where it started.
		old=this.rt.position;
		if(int.Parse(UIStatus.instance.__txt_role_num.text)<=0)
		{
			bool result=true;
			if(UserData.instance.BUILD[this.buildId].staticId==1001)//种菜位置
			{
				foreach(string key in UserData.instance.BUILD.Keys)
				{
					if(UserData.instance.BUILD[key].typeId==1&&UserData.instance.BUILD[key].args1==this.itemId)
					{
						result=false;
						break;
					}
				}
			}
			else
			{
				if(UserData.instance.BUILD[this.buildId].getPetStatus()==1)//施肥/收获
				{
					result=false;
				}
			}
			if(result)
			{
				Bubble.instance.close();
				UIDialog.instance.tips("没有空闲的工人啦！",true);
				return;
			}
		}
		if(UserData.instance.itemNum(this.itemId)<=0)
		{
			UIDialog.instance.show("UI_DIALOG_UNENOUGH");
			Dictionary<int,int> param=new Dictionary<int, int>();
			param.Add(this.itemId,1);
			Unenough.instance.setData(4,param);
			Bubble.instance.close();
			return;
		}
		this.drag=true;
		if(UserData.instance.BUILD[this.buildId].staticId==1001)
		{
			Build.instance.crop_plant_id=this.itemId;
		}
		else
		{
			UserData.instance.BUILD[this.buildId].setPetPos();
			Build.instance.farm_feed_id=this.itemId;
			Build.instance.farm_build_id=this.buildId;
		}
		UITouchArea.instance.stopDrag();
		Build.instance.touchDown();
	}
	#endregion
	
	#region Drag
	public void OnDrag(PointerEventData data)
	{
		if(drag)
		{
			// The icon follows the pointer only when the screen point maps onto the plane of the
			// UI root's parent rect.
			if(RectTransformUtility.ScreenPointToWorldPointInRectangle(this.pe,data.position,data.pressEventCamera,out this.pos))
			{
				this.rt.position=this.pos;
			}
		}
	}
	#endregion
	
	#region EndDrag
	public void OnEndDrag(PointerEventData eventData)
	{
		// touchUp runs while the crop and feed ids are still set; they are cleared only after it.
		Build.instance.touchUp();
		Build.instance.crop_plant_id=0;
		Build.instance.farm_feed_id=0;
		Build.instance.farm_build_id=null;
		this.rt.position=this.old;
		Bubble.instance.close();
	}
	#endregion
}
