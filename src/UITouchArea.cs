/*
 * A background touch surface. A press sets IS_TOUCH, enables the drag cameras and closes the
 * bubble, speed-up, factory, storage and tips-extend panels if open, then calls Build.touchDown. A
 * release clears IS_TOUCH and calls Build.touchUp.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UITouchArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public static UITouchArea instance = null;

	public static bool IS_TOUCH = false;

	public UIDragCamera[] __ui_drag_camera; 
	
	void Awake(){
		instance = this;
		stopDrag ();
	}

	public void OnPointerDown(PointerEventData e)
	{

		IS_TOUCH = true;
		for (int i=0; i < __ui_drag_camera.Length; i++) {
			if (__ui_drag_camera[i] != null){
				__ui_drag_camera [i].enabled = true;
			}
		}

		if (Bubble.instance.showState) {
			Bubble.instance.close();
		}

		if (SpeedUp.instance != null && SpeedUp.instance.gameObject.activeSelf){
			UIDialog.instance.hide ("UI_DIALOG_SPEED_UP");
		}

		Build.instance.touchDown();

		if (Factory.instance.isShow){
			Factory.instance.hide();
		}

		if (Storage.instance.isShow){
			Storage.instance.hide();
		}

		if (TipsExtend.instance != null && TipsExtend.instance.gameObject.activeSelf) {
			UIDialog.instance.hide("UI_DIALOG_TIPS_EXTEND");
		}

	}
	
	public void OnPointerUp(PointerEventData e)
	{
		IS_TOUCH = false;
		Build.instance.touchUp();
	}

	/// <summary>
	/// Disables every non-null drag camera; Awake calls it so that dragging stays off until the
	/// first press.
	/// </summary>
	public void stopDrag(){
		for (int i=0; i < __ui_drag_camera.Length; i++) {
			if (__ui_drag_camera[i] != null){
				__ui_drag_camera [i].enabled = false;
			}
		}
	}



}
