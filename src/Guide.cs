/*
 * Runs a step-by-step tutorial whose only progress state is the integer UserData.instance.step,
 * shared with the rest of the game. Four-digit steps such as 1001 show an NPC speech line through
 * showNpc, and a tap routed to evt_next moves either to the next line or, through hideNpc, into a
 * six-digit action step such as 100201. Update polls about every 0.3 seconds and, for most action
 * steps ending in 01, places a looping arrow or hand tween and moves the step to its 02 form so
 * that setup runs once. The public methods are hooks called on player actions such as opening a
 * factory, buying, planting or closing a dialog, and each advances the step only when it matches
 * the step that hook expects. At step 100, or while Session.viewId differs from userId, Update and
 * most hooks do nothing.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using Const;


/// <summary>
/// A scene component that publishes itself through the static instance field so that its hooks can
/// be reached without a reference.
/// </summary>
public class Guide : MonoBehaviour {
	/// <summary>
	/// Null until Awake runs, and the camera-pan callback in Update calls AddOrderRole through it.
	/// </summary>
	public static Guide instance = null;
	public GameObject __ui_guide;
	/// <summary>
	/// The __ui_ pointers are placed in local canvas coordinates, usually with Util.differ()
	/// applied to y, while the __st_ pointers use z -200 and are sometimes placed from the world
	/// position of a build.
	/// </summary>
	public GameObject __ui_arrow;
	public GameObject __ui_hand;
	public Canvas __ui_canvas;
	public GameObject __st_arrow;
	public GameObject __st_hand;
	/// <summary>
	/// The mask is switched on around camera pans and NPC lines, and because it carries a Button
	/// wired to evt_next, a tap on it advances dialogue.
	/// </summary>
	public GameObject __go_mask;
	public GameObject __go_npc;
	public GameObject __go_txt;
	/// <summary>
	/// This panel replaces the NPC and bubble for steps 1026, 1027 and 1042 to 1045, and showNpc
	/// copies the bubble text into it.
	/// </summary>
	public GameObject __go_ntxt;
	public Text __txt_txt;
	public Text __txt_ntxt;
	/// <summary>
	/// Panned by gotoPos, by DOLocalMove and by DOLocalPath, and those tweens' OnComplete callbacks
	/// advance the step.
	/// </summary>
	public Camera __go_camera;
	/// <summary>
	/// Deactivated together with this object by reset when the tutorial is over or another island
	/// is being viewed.
	/// </summary>
	public GameObject __go_guide;
	
	/// <summary>
	/// Accumulates frame time in Update until it reaches 0.3 seconds, then goes back to 0.
	/// </summary>
	private float updateDelay;
	
	/// <summary>
	/// Counts FactoryDoWork calls while the step is 100904, and 3 of them lead to step 1010. It is
	/// never cleared, so work done before CloseFactory sends the step back to 100901 still counts
	/// after the factory is reopened.
	/// </summary>
	private int factoryCount;
	private int feedCount;
	/// <summary>
	/// Kept apart from feedCount so that the second feeding phase (step 104906, petId 1020) needs
	/// its own 3 calls.
	/// </summary>
	private int feedCount2;
	/// <summary>
	/// Shared by both planting phases and never reset. The first phase stops at exactly 4 (step
	/// 100402, item 1001), so the second phase, which checks for 8, needs only 4 more plantings of
	/// item 1002 at step 101603.
	/// </summary>
	private int plantCount;
	/// <summary>
	/// Counts PlantCollect calls with args1 1001 at step 100202, and the 4th ends that phase.
	/// </summary>
	private int collectCount;
	/// <summary>
	/// A flag that makes the next reset call return early once and clear it. It is set by
	/// OpenSpeedUp and by isPlant.
	/// </summary>
	private bool exec;

	// Use this for initialization
	void Awake () {
		// Every pointer and NPC panel starts hidden, and only the mask is switched back on at the
		// end of Awake.
		__ui_arrow.SetActive(false);
		__ui_hand.SetActive(false);
		__st_arrow.SetActive(false);
		__st_hand.SetActive(false);
		
		__go_mask.SetActive (false);
		__go_npc.SetActive (false);
		__go_txt.SetActive (false);
		
		// evt_next is passed to press for the mask, the bubble text and the NPC-less text panel,
		// so tapping any of them runs the same dialogue transition.
		Util.o (__go_mask.GetComponent<Button> ()).press (evt_next);
		Util.o (__go_txt.GetComponent<Button> ()).press (evt_next);
		Util.o (__go_ntxt.GetComponent<Button> ()).press (evt_next);
		
		// Set before the mask is re-enabled, so anything that reacts to the mask can already reach
		// Guide.instance.
		instance = this;
		
		// The mask was hidden above together with the other panels and is shown again last, so the
		// scene opens with it active.
		__go_mask.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		// Does nothing while another player's island is being viewed, and no step or tween changes
		// there.
		if (Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		// Waits until Build reports overEnter, so build objects (go) exist before the lookups
		// below read their positions.
		if (!Build.instance.overEnter) {
			return;
		}
		
		// The checks run at most once per 0.3 seconds of frame time. At 60 fps about 18 frames add
		// their deltaTime before one pass runs and the accumulator is set back to 0.
		if (updateDelay < 0.3f) {
			updateDelay += Time.deltaTime;
			return;
		}
		updateDelay = 0;
		
		if (UserData.instance == null) {
			return;
		}
		
		// A step of zero or below starts the tutorial at its first line, 1001.
		if (UserData.instance.step <= 0) {
			UserData.instance.step = 1001;
			showNpc();
		} else if (UserData.instance.step == 100201) {
			// Finds the first build of typeId 1 that has a scene object and aims 0.2 above it.
			// Only a match advances to 100202, so with no such object the step stays 100201 and
			// this branch runs again on the next pass.
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD[_id].typeId == 1 && UserData.instance.BUILD[_id].go != null) {
					v3 = UserData.instance.BUILD[_id].go.transform.position + new Vector3(0, 0.2f, 0);
					UserData.instance.step = 100202;
					break;
				}
			}
			// The guide object is moved to the target before gotoPos pans the camera there. The
			// gotoPos callback then sees step 100202 and opens the guide window.
			transform.position = v3;
			gotoPos(v3);
		} else if (UserData.instance.step == 100401) {
			// The guide window opens and the step moves to 100402 only once a type-1 build with a
			// scene object exists. The hand setup after the loop still runs on every pass while
			// the step is 100401.
			foreach (string _id in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD[_id].typeId == 1 && UserData.instance.BUILD[_id].go != null) {
					UserData.instance.step = 100402;
					UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
					GuideWindow.instance.setData("种植小麦", "把小麦拖动到农田上，即可完成种植哟！", 1);
					break;
				}
			}
			__st_arrow.SetActive(false);
			__st_hand.SetActive(true);
			// Every animated pointer kills its old tweens before it gets a new infinite loop,
			// otherwise the loops would stack on the same transform.
			DOTween.Kill(__st_hand.transform);
			__st_hand.transform.localPosition = new Vector3(0, 100, -200);
			// The hand goes from y 100 to y 25 and back forever. SetSpeedBased turns 150 into
			// units per second, so 75 units take 0.5 s each way.
			__st_hand.transform.DOLocalPath(new Vector3[] {new Vector3(0, 25, -200)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
		} else if (UserData.instance.step == 100601) {
			__st_arrow.SetActive (false);
			DOTween.Kill (__st_arrow.transform);
			
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			// Util.differ() is taken off both the start and the end point, so the bounce length
			// stays 45 whatever it returns. At speed 160 that is about 0.28 s each way.
			__ui_arrow.transform.localPosition = new Vector3 (-407, -100-Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-407, -145-Util.differ(), 0)}, 160, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 100602;
		} else if (UserData.instance.step == 100701) {
			__st_arrow.SetActive (false);
			
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			UserData.instance.step = 100702;
			
			// The menu arrow's spot depends on UIMain.toggle_menu: true uses x 165 with y from
			// -125 to -170, false uses x 497 with y from -60 to -120, each less Util.differ(). The
			// same choice recurs in several steps below and in ClickMainMenu.
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		} else if (UserData.instance.step == 100901) {
			__ui_hand.SetActive(false);
			DOTween.Kill(__ui_hand.transform);
			
			__st_hand.SetActive(false);
			__st_arrow.SetActive(true);
			DOTween.Kill (__st_arrow.transform);
			DOTween.Kill (__st_hand.transform);
			
			// A fixed position in the __st_arrow's parent space, not taken from a build.
			// OpenFactory hides this arrow at step 100902.
			__st_arrow.transform.localPosition = new Vector3(730f, -50f, -200f);
			__st_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(730f, -100f, -200f)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 100902;
		} else if (UserData.instance.step == 101101) {
			__st_arrow.SetActive(false);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive(false);
			DOTween.Kill(__ui_hand.transform);
				
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			// Aims at x 80 for step 101102, which OpenSpeedUpConfirm looks for next.
			__ui_arrow.transform.localPosition = new Vector3 (80f, -150 - Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(80, -200 - Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 101102;
		} else if (UserData.instance.step == 101301) {
			__st_arrow.SetActive(false);
			DOTween.Kill (__st_arrow.transform);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive(false);
			DOTween.Kill (__ui_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			// The same x -410 spot as step 102901. ClickMenu then answers step 101302 by moving on
			// to 101303.
			__ui_arrow.transform.localPosition = new Vector3 (-410, -100 - Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-410, -150 - Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 101302;
		} else if (UserData.instance.step == 101501) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			// Drag input is stopped before the menu arrow is shown for step 101502.
			UITouchArea.instance.stopDrag();
			
			UserData.instance.step = 101502;
		} else if (UserData.instance.step == 101601) {
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				// Unlike the other field lookups, this one also needs args1 == 0, and v3 stays
				// zero when no build matches.
				if (UserData.instance.BUILD[_id].typeId == 1 && UserData.instance.BUILD[_id].go != null && UserData.instance.BUILD[_id].args1 == 0) {
					v3 = UserData.instance.BUILD[_id].go.transform.position;
					break;
				}
			}
			
			__st_arrow.SetActive(false);
			
			__st_hand.SetActive(true);
			DOTween.Kill (__st_hand.transform);
			// The hand takes the field's world position, is raised 120 in local y, and then
			// bounces 80 units down at speed 250, which is 0.32 s each way.
			__st_hand.transform.position = v3;
			__st_hand.transform.localPosition += new Vector3(0, 120, -200);
			__st_hand.transform.DOLocalPath(new Vector3[] {__st_hand.transform.localPosition - new Vector3(0, 80, -200)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
			GuideWindow.instance.setData("种植玉米", "把玉米拖动到农田上，即可完成种植哟！", 2);
			
			// OpenBubble moves 101602 to 101603, and setPlant counts plantings only at 101603.
			UserData.instance.step = 101602;
		} else if (UserData.instance.step == 101701) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			// ClickMenu looks for 101702 next and moves it to 101703, where buyBuild and
			// closeDialog take over.
			UserData.instance.step = 101702;
		} else if (UserData.instance.step == 101901) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			// ClickMenu at 101902 moves to 101903 and at once calls SelectShopLabel(3).
			UserData.instance.step = 101902;
		} else if (UserData.instance.step == 102101) {
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__st_arrow.SetActive (true);
			DOTween.Kill (__st_arrow.transform);
			
			Vector3 v3 = Vector3.zero;
			// Aims at the first build whose staticId is 3001. v3 stays zero if none is found, and
			// this lookup does not check go for null.
			foreach (string _id in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD[_id].staticId == 3001) {
					v3 = UserData.instance.BUILD[_id].go.transform.position;
					break;
				}
			}
			__st_arrow.transform.position = v3;
			// Raised 320 above the build in local y, then bounced 80 down at speed 250.
			__st_arrow.transform.localPosition += new Vector3 (0, 320, -200);
			__st_arrow.transform.DOLocalPath (new Vector3[] {__st_arrow.transform.localPosition - new Vector3 (0, 80, -200)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops (-1, LoopType.Yoyo).SetSpeedBased ().SetEase (Ease.Linear);
			
			UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
			GuideWindow.instance.setData("饲养小鸡", "把鸡饲料拖动到鸡身上，即可完成饲养啦！", 5);
			
			// FeedPet counts feedings with petId 1019 only while the step is 102102, and 3 of them
			// lead to 1022.
			UserData.instance.step = 102102;
		} else if (UserData.instance.step == 102201) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			__ui_arrow.transform.localPosition = new Vector3(-410f, -60f - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-410, -120 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 102202;
		} else if (UserData.instance.step == 102301) {
			// Order is called before the camera pan starts.
			Order.instance.orderList(-1);
			Order.instance.updateDelay = 4;
			Order.instance.update();
			
			Vector3 path = new Vector3(-1298, -581, 0);
			__go_mask.SetActive (true);
			// The pan takes 1 second, and its callback calls AddOrderRole, which acts only at
			// 102302. That is why the step is set just below, long before the pan ends.
			__go_camera.transform.DOLocalMove (path, 1f).OnComplete (() => {
				instance.AddOrderRole();
			});
			
			UserData.instance.step = 102302;
		} else if (UserData.instance.step == 102501) {
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__st_arrow.SetActive (true);
			DOTween.Kill (__st_arrow.transform);
			
			// Aims at a fixed spot, and OpenMaster at 102502 hides the arrow and moves on to 1026.
			__st_arrow.transform.localPosition = new Vector3(470f, 300f, -200f);
			__st_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(470f, 250f, -200f)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 102502;
		} else if (UserData.instance.step == 102701) {
			__st_arrow.SetActive(false);
			DOTween.Kill(__st_arrow.transform);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive(true);
			DOTween.Kill(__ui_hand.transform);
			// The hand's loop ends near (-280, 145), and ClickSellItem at 102702 hides it and
			// moves to 102703.
			__ui_hand.transform.localPosition = new Vector3(-268, 185, 0);
			__ui_hand.transform.DOLocalPath(new Vector3[] {new Vector3(-280, 145, 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 102702;
		} else if (UserData.instance.step == 102901) {
			__st_arrow.SetActive(false);
			DOTween.Kill(__st_arrow.transform);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive (false);
			DOTween.Kill (__ui_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			// Set up like step 101301, and ClickMenu answers 102902 with 102903.
			__ui_arrow.transform.localPosition = new Vector3(-410, -100 - Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-410, -150 - Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 102902;
		} else if (UserData.instance.step == 103101) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497f, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			// ClickMenu at 103102 moves to 103103 and then calls SelectShopLabel(1).
			UserData.instance.step = 103102;
		} else if (UserData.instance.step == 103301) {
			__st_arrow.SetActive(false);
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			// ClickMenu at 103302 moves to 103303, and MoveBarSubmit later turns 103303 into 1034.
			UserData.instance.step = 103302;
		} else if (UserData.instance.step == 103501) {
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__st_arrow.SetActive (true);
			DOTween.Kill (__st_arrow.transform);
			
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				// The same first-match lookup as step 102101, but for staticId 4002.
				if(UserData.instance.BUILD[_id].staticId == 4002) {
					v3 = UserData.instance.BUILD[_id].go.transform.position;
					break;
				}
			}
			__st_arrow.transform.position = v3;
			__st_arrow.transform.localPosition += new Vector3(0, 320, -200);
			__st_arrow.transform.DOLocalPath(new Vector3[] {__st_arrow.transform.localPosition - new Vector3(0, 80, -200)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			// OpenFactory takes 103502 to 103503, ClickFactoryItem takes it to 103504, and one
			// FactoryDoWork then jumps to 1023.
			UserData.instance.step = 103502;
		} else if (UserData.instance.step == 103701) {
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive(false);
			DOTween.Kill (__ui_hand.transform);
			
			__ui_arrow.SetActive (false);
			DOTween.Kill (__ui_arrow.transform);
			
			DOTween.Kill(__st_arrow.transform);
			__st_arrow.SetActive(true);
			__st_arrow.transform.localPosition = new Vector3(175, 480, -200);
			__st_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(175, 400, -200)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			// The arrow is set to 103702 first, and the camera callback later overwrites the step
			// with 1038 and shows the NPC line for it.
			UserData.instance.step = 103702;
			
			__go_mask.SetActive (true);
			__go_camera.transform.DOLocalMove (new Vector3(-1265, 440, 0), 1f).OnComplete (() => {
				UserData.instance.step = 1038;
				showNpc();
			});
		} else if (UserData.instance.step == 101605) {
			__st_arrow.SetActive (false);
			
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath (path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops (-1, LoopType.Yoyo).SetSpeedBased ().SetEase (Ease.Linear);
			
			UserData.instance.step = 101606;
		} else if (UserData.instance.step == 104101) {
			__st_arrow.SetActive(false);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			// Unlike most UI arrows here, this position does not use Util.differ().
			__ui_arrow.transform.localPosition = new Vector3(-510, -80, 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-510, -140, 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			// ClickMenu at 104102 aims at (-440, 100) and moves to 104103, which SelectOrder then
			// ends at 1042.
			UserData.instance.step = 104102;
		} else if (UserData.instance.step == 104701) {
			__st_arrow.SetActive (false);
			
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			UserData.instance.step = 104702;
		} else if (UserData.instance.step == 104901) {
			__st_arrow.SetActive(false);
			
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			
			UserData.instance.step = 104902;
		} else if (UserData.instance.step == 105001) {
			__st_arrow.SetActive (false);
			DOTween.Kill (__st_arrow.transform);
			
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				// This takes the first field of type 1 that has a scene object, as the checks at
				// steps 100201 and 100401 do.
				if (UserData.instance.BUILD [_id].typeId == 1 && UserData.instance.BUILD [_id].go != null) {
					v3 = UserData.instance.BUILD [_id].go.transform.position;
					break;
				}
			}
			// gotoPos's callback sees 105002, hides the mask and puts up the menu arrow. ClickMenu
			// then moves on to 105003.
			gotoPos (v3);
			
			UserData.instance.step = 105002;
		} else if (UserData.instance.step == 104905) {
			__st_hand.SetActive (false);
			DOTween.Kill (__st_hand.transform);
			
			__st_arrow.SetActive (true);
			DOTween.Kill (__st_arrow.transform);
			
			// OpenBubble hides this arrow at 104906, and FeedPet waits there for 3 feedings with
			// petId 1020.
			__st_arrow.transform.localPosition = new Vector3(-73f, 220f, -200f);
			__st_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-73f, 165f, -200f)}, 250, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 104906;
		}
	}
	
	/// <summary>
	/// Every tap plays the button sound first. Taps on steps that are not listed below change
	/// nothing else. Most pairs run from a first line (showNpc) to a second line, and then into a
	/// six-digit action step with hideNpc.
	/// </summary>
	private void evt_next(GameObject go, string args) {
		Sound.instance.Play ("ButtonOn");
		// Example chain: 1001 -> 1002 shows the next line, a tap at 1002 hides the NPC and sets
		// 100201, and Update then pans to the field.
		if (UserData.instance.step == 1001) {
			UserData.instance.step = 1002;
			showNpc ();
		} else if (UserData.instance.step == 1002) {
			UserData.instance.step = 100201;
			hideNpc();
		} else if (UserData.instance.step == 1003) {
			UserData.instance.step = 1004;
			showNpc ();
		} else if (UserData.instance.step == 1004) {
			UserData.instance.step = 100401;
			hideNpc();
		} else if (UserData.instance.step == 1005) {
			UserData.instance.step = 1006;
			showNpc ();
		} else if (UserData.instance.step == 1006) {
			UserData.instance.step = 100601;
			hideNpc();
		} else if (UserData.instance.step == 1007) {
			UserData.instance.step = 100701;
			hideNpc();
		} else if (UserData.instance.step == 1008) {			
			UserData.instance.step = 1009;
			showNpc ();
		} else if (UserData.instance.step == 1009) {
			// The guide window opens before the step leaves 1009, so it comes up as the NPC slides
			// away.
			UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
			GuideWindow.instance.setData("生产面包", "按照这个顺序执行就可以生产面包啦！", 4);
			
			UserData.instance.step = 100901;
			hideNpc();
		} else if (UserData.instance.step == 1010) {
			UserData.instance.step = 1011;
			showNpc ();
		} else if (UserData.instance.step == 1011) {
			UserData.instance.step = 101101;
			hideNpc();
		} else if (UserData.instance.step == 1012) {
			// Factory is hidden here, and CloseFactory, if it is then called at 101201, moves on
			// to 101202.
			UserData.instance.step = 101201;
			Factory.instance.hide();
			hideNpc();
		} else if (UserData.instance.step == 1013) {
			UserData.instance.step = 101301;
			hideNpc();
		} else if (UserData.instance.step == 1014) {
			// The step moves to 1015 before gotoPos, because the camera callback re-shows the NPC
			// only when it finds 1015.
			UserData.instance.step = 1015;
			hideNpc();
			
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD[_id].typeId == 1 && UserData.instance.BUILD[_id].go != null) {
					v3 = UserData.instance.BUILD[_id].go.transform.position;
					break;
				}
			}
			gotoPos(v3);
		} else if (UserData.instance.step == 1015) {
			UserData.instance.step = 101501;
			hideNpc();
		} else if (UserData.instance.step == 1016) {
			UserData.instance.step = 101601;
			hideNpc();
		} else if (UserData.instance.step == 101604) {
			UserData.instance.step = 101605;
			hideNpc();
		} else if (UserData.instance.step == 1017) {
			UserData.instance.step = 101701;
			hideNpc();
		} else if (UserData.instance.step == 1018) {
			UserData.instance.step = 1019;
			showNpc();
		} else if (UserData.instance.step == 1019) {
			UserData.instance.step = 101901;
			hideNpc();
		} else if (UserData.instance.step == 1020) {
			UserData.instance.step = 1021;
			showNpc ();
		} else if (UserData.instance.step == 1021) {
			UserData.instance.step = 102101;
			hideNpc();
		} else if (UserData.instance.step == 1022) {
			UserData.instance.step = 102201;
			hideNpc();
		} else if (UserData.instance.step == 102204) {
			hideNpc();
			
			Vector3 v3 = Vector3.zero;
			foreach (string _id in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD[_id].typeId == 1 && UserData.instance.BUILD[_id].go != null) {
					v3 = UserData.instance.BUILD[_id].go.transform.position;
					break;
				}
			}
			gotoPos(v3);
		} else if (UserData.instance.step == 1023) {
			// Factory is hidden before the action step 102301 starts the camera pan in Update.
			Factory.instance.hide ();
			
			UserData.instance.step = 102301;
			hideNpc();
		}  else if (UserData.instance.step == 1024) {
			UserData.instance.step = 1025;
			showNpc();
		} else if (UserData.instance.step == 1025) {
			UserData.instance.step = 102501;
			hideNpc();
		} else if (UserData.instance.step == 1026) {
			UserData.instance.step = 1027;
			showNpc ();
		} else if (UserData.instance.step == 1027) {
			UserData.instance.step = 102701;
			hideNpc();
		} else if (UserData.instance.step == 1028) {
			UserData.instance.step = 1029;
			showNpc();
		} else if (UserData.instance.step == 1029) {
			UserData.instance.step = 102901;
			hideNpc();
		} else if (UserData.instance.step == 102904) {
			hideNpc();
		} else if (UserData.instance.step == 1030) {
			UserData.instance.step = 1031;
			showNpc ();
		} else if (UserData.instance.step == 1031) {
			UserData.instance.step = 103101;
			hideNpc();
		} else if (UserData.instance.step == 1032) {
			UserData.instance.step = 1033;
			showNpc ();
		} else if (UserData.instance.step == 1033) {
			UserData.instance.step = 103301;
			hideNpc();
		} else if (UserData.instance.step == 1034) {
			UserData.instance.step = 1035;
			showNpc();
		} else if (UserData.instance.step == 1035) {
			UserData.instance.step = 103501;
			hideNpc();
		} else if (UserData.instance.step == 1036) {
			UserData.instance.step = 1037;
			showNpc();
		} else if (UserData.instance.step == 1037) {
			Factory.instance.hide();
			UserData.instance.step = 103701;
			hideNpc();
		} else if (UserData.instance.step == 1038) {
			UserData.instance.step = 103801;
			hideNpc();
		} else if (UserData.instance.step == 1039) {
			UserData.instance.step = 1040;
			showNpc();
		} else if (UserData.instance.step == 1040) {
			UserData.instance.step = 1041;
			showNpc();
		} else if (UserData.instance.step == 1041) {
			UserData.instance.step = 104101;
			hideNpc ();
		} else if (UserData.instance.step == 1042) {
			UserData.instance.step = 1043;
			showNpc();
		} else if (UserData.instance.step == 1043) {
			UserData.instance.step = 1044;
			showNpc ();
		} else if (UserData.instance.step == 1044) {
			// Step 100 stops most hooks here, and a later reset deactivates the guide objects.
			UserData.instance.step = 100;
			UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
			
			hideNpc();
		} else if (UserData.instance.step == 1046) {
			UserData.instance.step = 1047;
			showNpc();
		} else if (UserData.instance.step == 1047) {
			UserData.instance.step = 104701;
			hideNpc();
		} else if (UserData.instance.step == 1048) {
			UserData.instance.step = 1049;
			showNpc();
		} else if (UserData.instance.step == 1049) {
			UserData.instance.step = 104901;
			hideNpc();
		} else if (UserData.instance.step == 104904) {
			UserData.instance.step = 104905;
			hideNpc();
		} else if (UserData.instance.step == 1050) {
			UserData.instance.step = 105001;
			hideNpc();
		} else if (UserData.instance.step == 1051) {
			// The nickname dialog opens. When it is closed at 1052, closeDialog shows the NPC line
			// that includes UserData.nickname.
			UserData.instance.step = 1052;
			hideNpc();
			UIDialog.instance.show("UI_DIALOG_SET_NICKNAME");
		} else if (UserData.instance.step == 1052) {
			UserData.instance.step = 1053;
			hideNpc();
			
		} else if (UserData.instance.step == 1053) {
			// The only place where showNpc runs with step 105301. The next tap moves to 1054.
			UserData.instance.step = 105301;
			showNpc();
		} else if (UserData.instance.step == 105301) {
			UserData.instance.step = 1054;
			hideNpc();
		} else if (UserData.instance.step == 1054) {
			UserData.instance.step = 1055;
			hideNpc();
		} else if (UserData.instance.step == 1055) {
			UserData.instance.step = 1056;
			hideNpc();
		} else if (UserData.instance.step == 1056) {
			UserData.instance.step = 1057;
			hideNpc();
		} else if (UserData.instance.step == 1057) {
			UserData.instance.step = 1058;
			hideNpc();
		} else if (UserData.instance.step == 1058) {
			UserData.instance.step = 1059;
			hideNpc();
		}
	}
	
	
	/// <summary>
	/// The NPC and bubble stay active and only slide to their hidden anchors. The bubble starts 0.2
	/// s after the NPC, and both use OutBack easing for 0.5 s.
	/// </summary>
	private void hideNpc() {
		__go_mask.SetActive (false);
		__go_ntxt.SetActive (false);
		
		
		__go_npc.GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (350f, -270f), 0.5f).SetEase (Ease.OutBack);
		__go_txt.GetComponent<RectTransform> ().DOAnchorPos (new Vector2(-290,-225), 0.5f).SetDelay(0.2f).SetEase (Ease.OutBack);
	}
	
	/// <summary>
	/// The order matters: the panels are activated before they slide, and the statistics event and
	/// text both read the step that the caller has just set.
	/// </summary>
	private void showNpc() {
		__go_mask.SetActive (true);
		__go_npc.SetActive (true);
		__go_txt.SetActive (true);
		__go_ntxt.SetActive (false);

		__go_npc.GetComponent<RectTransform> ().DOAnchorPos (new Vector2(0, 0), 0.5f).SetEase (Ease.OutBack);
		__go_txt.GetComponent<RectTransform> ().DOAnchorPos (new Vector2(-290, 20), 0.5f).SetDelay(0.2f).SetEase (Ease.OutBack);
		
		// The event label is "G", the step and "|4" joined together, for example G1001|4 for step
		// 1001.
		Util.Statistics ("_DATA_EYE_TASK_COMPLETE_", "G" + UserData.instance.step + "|4");
		
		// The text is picked by exact step, and a step that is not listed keeps the previous text.
		if(UserData.instance.step == 1001) {
			__txt_txt.text = "嗨，亲爱的，欢迎来到龙猫岛！";
		} else if(UserData.instance.step == 1002) {
			__txt_txt.text = "我们先从最基础的事情做起，收获小麦，首先点击田地，然后在成熟的小麦上拖动，来试试吧。";
		} else if(UserData.instance.step == 1003) {
			__txt_txt.text = "就是这样，比想象中的简单多了吧~";
		} else if(UserData.instance.step == 1004) {
			__txt_txt.text = "既然收获了小麦，那我们继续再种植一些小麦上去吧，点击空地，然后选择小麦，拖动到空地上。";
		} else if(UserData.instance.step == 1005) {
			__txt_txt.text = "没错~时间就是金钱！";
		} else if(UserData.instance.step == 1006) {
			__txt_txt.text = "已经了解收获了小麦和种植小麦，似乎有些得心应手了，点击左下角的任务，来完成任务吧。";
		} else if(UserData.instance.step == 1007) {
			__txt_txt.text = "等级提升后，会解锁更多的建筑与道具哦，打开商点，先让我们来建造一个面包房吧~";
		} else if(UserData.instance.step == 1008) {
			__txt_txt.text = "看啊！这个面包房瞧起来厉害极了。";
		} else if(UserData.instance.step == 1009) {
			__txt_txt.text = "面包房主要来烘焙各种食物，我们先从简单的做起吧，制作3个面包，让我来看看你的实力。";
		} else if(UserData.instance.step == 1010) {
			__txt_txt.text = "这样面包就开始烘焙了哦，顺便告诉你个小秘密：面包房中可以安排生产更多的东东哦。";
		} else if(UserData.instance.step == 1011) {
			__txt_txt.text = "生产面包是可以加速的哦，来试试吧~";
		} else if(UserData.instance.step == 1012) {
			__txt_txt.text = "面包生产好啦！快点收获吧！";
		} else if(UserData.instance.step == 1013) {
			__txt_txt.text = "又有新的任务完成啦，让我们来领取任务奖励吧~";
		} else if(UserData.instance.step == 1014) {
			__txt_txt.text = "提升等级后又解锁了玉米！这个我们以后一定会用到，让我看看你还记得怎样种植农作物么，种植玉米吧~";
		} else if(UserData.instance.step == 1015) {
			__txt_txt.text = "等等，土地之有四块么，这怎么能够满足我们的种植需求呢，在购买4块农田吧。";
		} else if(UserData.instance.step == 1016) {
			__txt_txt.text = "很好，时间宝贵，让我们来种植玉米吧。";
		} else if(UserData.instance.step == 101604) {
			__txt_txt.text = "很好，我们的助手都忙碌起来了，让我们再购买一位助手吧。";
		} else if(UserData.instance.step == 1017) {
			__txt_txt.text = "嗯，看来我们可以干更多的事情了，再来建造一个养鸡场吧。";
		} else if(UserData.instance.step == 1018) {
			__txt_txt.text = "太棒了，有了养鸡场，我们的小岛是不是更加有庄园的味道了。";
		} else if(UserData.instance.step == 1019) {
			__txt_txt.text = "当然，光有养鸡场肯定是不行的咯，再去商店购买3只鸡来饲养吧~";
		} else if(UserData.instance.step == 1020) {
			__txt_txt.text = "瞧~这些鸡这么健康，一定可以下好多鸡蛋~";
		} else if(UserData.instance.step == 1021) {
			__txt_txt.text = "现在让我们去喂饱那些可爱的小鸡~";
		} else if(UserData.instance.step == 1022) {
			__txt_txt.text = "看看小鸡吃的有多开心~又有任务完成了，让我们领取奖励吧。";
		} else if(UserData.instance.step == 102204) {
			// The task dialog is also hidden for this line, and the same happens at 102904.
			UIDialog.instance.hide("UI_DIALOG_TASK");
			__txt_txt.text = "好了，接下来看看我们的小麦成熟了吗？是不是需要收获呢。";
		} else if(UserData.instance.step == 1023) {
			__txt_txt.text = "咦？貌似海边来了许多小伙伴，看看他们是来干什么的吧？";
		} else if(UserData.instance.step == 1024) {
			__txt_txt.text = "原来这些喵星人是来购买货物的，让我们来看看我们都能卖点什么东东给TA们吧。";
		} else if(UserData.instance.step == 1025) {
			__txt_txt.text = "点击我们的主建筑，打开售卖界面。";
		} else if(UserData.instance.step == 1026) {
			// For these steps the text goes to __go_ntxt, and the NPC and bubble are turned off
			// even though they were just activated above.
			__txt_txt.text = "原来是要购买面包啊，还好我们刚才生产了一个，现在可以出售给TA啦";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1027) {
			__txt_txt.text = "点击货柜里面的面包";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1028) {
			__txt_txt.text = "很好，这样我们就可以通过出售我们自己生产的货物来赚取金币啦。";
		} else if(UserData.instance.step == 1029) {
			__txt_txt.text = "完成了第一个订单，完成任务啦，快去领取任务奖励吧。";
		} else if(UserData.instance.step == 102904) {
			UIDialog.instance.hide("UI_DIALOG_TASK");
			__txt_txt.text = "接下来看看，还有什么需要我们去干的活儿吧。";
		} else if(UserData.instance.step == 1030) {
			__txt_txt.text = "现在我们的小岛越来越有起色了，那我们就再建造一个饲料厂吧。";
		} else if(UserData.instance.step == 1031) {
			__txt_txt.text = "助手越来越忙碌了呢，让我们再购买一位助手吧。";
		} else if(UserData.instance.step == 1032) {
			__txt_txt.text = "嗯，这下好了。";
		} else if(UserData.instance.step == 1033) {
			__txt_txt.text = "这样就有人来负责生产饲料的工作啦。";
		} else if(UserData.instance.step == 1034) {
			__txt_txt.text = "让我们购买一个饲料厂吧";
		} else if(UserData.instance.step == 1035) {
			__txt_txt.text = "快快点击“饲料厂”生产我们的鸡饲料吧。";
		} else if(UserData.instance.step == 1036) {
			__txt_txt.text = "好了，现在我们大致熟悉了该怎么建造建筑，和生产物品了，那么我们就来扩充一下我们的农田吧。";
		} else if(UserData.instance.step == 1037) {
			__txt_txt.text = "现在购买了三个建筑以后，发现我们的使用区域已经不够用了呢，那么我们来扩展我们的土地吧。";
		} else if(UserData.instance.step == 1038) {
			__txt_txt.text = "点击黄色的草丛区域，就可以解锁新的地格啦。";
		} else if(UserData.instance.step == 1039) {
			__txt_txt.text = "很好，等待我们的助手们把这些杂草清除掉，我们就可以使用这片区域啦。";
		} else if(UserData.instance.step == 1040) {
			__txt_txt.text = "对啦，还有一个便捷的小功能，就是可以快速查阅前来购买货物的订单哦";
		} else if(UserData.instance.step == 1041) {
			__txt_txt.text = "点击屏幕左下角的“订单”按钮吧";
		} else if(UserData.instance.step == 1042) {
			__txt_txt.text = "到此为止，我们的引导就算完成啦，整个操作流程您是不是已经明白了呢？";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1043) {
			__txt_txt.text = "希望您通过自己的努力，把这个小岛建设的丰富多彩吧。";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1044) {
			__txt_txt.text = "不过这个订单貌似货物储备不足呢，快去按照刚才学习的方法，去生产更多的货物吧。";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1045) {
			__txt_txt.text = "希望您玩儿的愉快哟";
			__txt_ntxt.text = __txt_txt.text;
			__go_ntxt.SetActive(true);
			__go_npc.SetActive(false);
			__go_txt.SetActive (false);
		} else if(UserData.instance.step == 1046) {
			__txt_txt.text = "随着等级的提升，我们解锁了奶牛场，让我们立即建造一个奶牛场吧。";
		} else if(UserData.instance.step == 1047) {
			__txt_txt.text = "这些建造的方式你应该要牢牢记住哟，以后会常用到的。现在跟着引导操作吧";
		} else if(UserData.instance.step == 1048) {
			__txt_txt.text = "太好了，我们可以养牛啦，让我们去商城买1只牛回来吧。";
		} else if(UserData.instance.step == 1049) {
			__txt_txt.text = "依然点开商城界面，这个你应该已经很熟悉了吧？";
		} else if(UserData.instance.step == 104904) {
			__txt_txt.text = "好了，然后把这些可爱的奶牛都喂饱吧，点击奶牛场，开始喂牛吧。";
		} else if(UserData.instance.step == 1050) {
			__txt_txt.text = "亲爱的，你对我们的小岛熟悉了吗？让我们再购买几块田地吧。";
		} else if(UserData.instance.step == 1051) {
			__txt_txt.text = "好了，我就暂时先离开一下，你可以自己尝试经营这个岛啦，快给自己起一个响亮的名字吧。";
		} else if(UserData.instance.step == 1052) {
			// The nickname is read when the line is shown, which is after the nickname dialog has
			// closed.
			__txt_txt.text = "嗨，亲爱的" + UserData.instance.nickname + "，这个岛就是你的啦，你要好好打理啊！";
		} else if(UserData.instance.step == 1053) {
			__txt_txt.text = "嗯哼，又升级啦，并且解锁了乳品厂呢，这样我们可以生产更多的产品啦。";
		} else if(UserData.instance.step == 105301) {
			__txt_txt.text = "6级以后，就可以挪动我们的建筑位置啦，长按建筑就可以了哟。";
		} else if(UserData.instance.step == 1054) {
			__txt_txt.text = "蔗糖厂！看来我们需要多种植一些甘蔗来满足我们的生产需求了。";
		} else if(UserData.instance.step == 1055) {
			__txt_txt.text = "随着等级的提升，我们又可以生产更丰富的道具了呢。去面包房生产玉米面包吧。";
		} else if(UserData.instance.step == 1056) {
			__txt_txt.text = "又解锁爆米花厂了，快去建造吧。";
		} else if(UserData.instance.step == 1057) {
			__txt_txt.text = "随着等级的提高，我们的小岛越来越繁荣了呢。";
		} else if(UserData.instance.step == 1058) {
			__txt_txt.text = "。";
		}
	}
	
	
	/// <summary>
	/// Pans the camera's world position for 1 s with the mask on, then runs one of four
	/// step-specific finishes. For other steps the mask stays on after the pan.
	/// </summary>
	private void gotoPos(Vector3 poss) {
		__go_mask.SetActive (true);
		__go_camera.transform.DOMove (poss, 1f).OnComplete (() => {
			// Opens the wheat-harvest guide window and hides the mask. closeDialog at 100202 later
			// starts the swipe-hand animation.
			if(UserData.instance.step == 100202) {
				UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
				GuideWindow.instance.setData("收获小麦", "用手滑动成熟的小麦区域，即可收获小麦", 3);
				
				__go_mask.SetActive(false);
			}
			// The NPC line for 1015 appears only after the camera has reached the field.
			if(UserData.instance.step == 1015) {
				showNpc();
			}
			// Repeats the toggle_menu arrow placement used elsewhere, but only after the pan has
			// finished.
			if (UserData.instance.step == 105002) {
				__go_mask.SetActive(false);
				__ui_arrow.SetActive(true);
				DOTween.Kill (__ui_arrow.transform);
				Vector3[] path = new Vector3[1];
				if (UIMain.instance.toggle_menu) {
					__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
					path[0] = new Vector3 (165, -170 - Util.differ (), 0);
				} else {
					__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
					path[0] = new Vector3 (497, -120 - Util.differ (), 0);
				}
				__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
			}
			if(UserData.instance.step == 102204) {
				__go_mask.SetActive(false);
			}
		});
	}
	
	
	/// <summary>
	/// Re-aims the menu arrow whenever the menu is toggled while the step is waiting on the menu
	/// button, and leaves the step unchanged. Unlike most hooks, it has no check for step 100 or
	/// for the viewed island.
	/// </summary>
	public void ClickMainMenu() {
		if (UserData.instance.step == 100702 || UserData.instance.step == 101502 || UserData.instance.step == 101702 ||
		    UserData.instance.step == 101606 || UserData.instance.step == 101902 || UserData.instance.step == 103102 ||
		    UserData.instance.step == 103302 || UserData.instance.step == 104702) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}

		Debug.Log ("ClickMainMenu: " + UserData.instance.step);
	}
	
	
	public void OpenSpeedUp() {
		// This guard appears in most hooks: nothing happens once the step is 100 or while another
		// player's island is being viewed.
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100402) {
			// exec makes the next reset return early, so the reset that follows this opening does
			// not drop 100402 back to 100401.
			exec = true;
			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);
			// Placed in world space, offset 1.2 right and 0.5 up from SpeedUp's submit button.
			__ui_guide.transform.position = SpeedUp.instance.__btn_submit.transform.position + new Vector3(1.2f, 0.5f, 0);
			UserData.instance.step = 100403;
		}

		Debug.Log ("OpenSpeedUp: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Only 101102 reacts: the arrow is aimed at (-155, 60) and the step moves to 101103, and
	/// DoSpeed finishes it.
	/// </summary>
	public void OpenSpeedUpConfirm() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 101102) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-155f, 60f, 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-155, 5, 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101103;
		}

		Debug.Log ("ClickSpeedUp: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// The two ifs run in sequence, but each only matches its own 03 step, so one call advances at
	/// most one phase.
	/// </summary>
	public void ClickFactoryItem() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100903) {
			__st_arrow.SetActive(false);
			__ui_hand.SetActive(false);
			DOTween.Kill(__ui_hand.transform);
			__ui_arrow.SetActive(true);
			DOTween.Kill(__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(500, 40 + Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(500, 0 + Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 100904;
		}
		if (UserData.instance.step == 103503) {
			__st_arrow.SetActive(false);
			__ui_hand.SetActive(false);
			DOTween.Kill(__ui_hand.transform);
			__ui_arrow.SetActive(true);
			DOTween.Kill(__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(500, 40 + Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(500, 0 + Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			UserData.instance.step = 103504;
		}

		Debug.Log ("ClickFactoryItem: " + bak + " => " + UserData.instance.step);
	}
	
	public void FactoryDoWork() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100904) {
			factoryCount++;
			// The arrow stays until the 3rd work call. For example, two calls leave the step at
			// 100904 and the third sets 1010.
			if (factoryCount >= 3) {
				__ui_arrow.SetActive(false);
				UserData.instance.step = 1010;
				showNpc();
			}
		}
		// In this phase a single work call is enough to go to 1023.
		if (UserData.instance.step == 103504) {
			__ui_hand.SetActive(false);
			__ui_arrow.SetActive(false);
			UserData.instance.step = 1023;
			showNpc();
		}
		
		Debug.Log ("FactoryDoWork: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Replaces the world arrow with the UI hand near (230, 120) and moves 02 to 03.
	/// ClickFactoryItem expects that 03 step.
	/// </summary>
	public void OpenFactory() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100902) {
			__st_arrow.SetActive (false);
			
			__ui_hand.SetActive (true);
			DOTween.Kill (__ui_hand.transform);
			__ui_hand.transform.localPosition = new Vector3 (230, 120 + Util.differ (), 0);
			__ui_hand.transform.DOLocalPath (new Vector3[] {new Vector3 (210, 90 + Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops (-1, LoopType.Yoyo).SetSpeedBased ().SetEase (Ease.Linear);
			
			UserData.instance.step = 100903;
		}
		if (UserData.instance.step == 103502) {
			__st_arrow.SetActive (false);
			
			__ui_hand.SetActive (true);
			DOTween.Kill (__ui_hand.transform);
			__ui_hand.transform.localPosition = new Vector3 (230, 120 + Util.differ (), 0);
			__ui_hand.transform.DOLocalPath (new Vector3[] {new Vector3 (210, 90 + Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops (-1, LoopType.Yoyo).SetSpeedBased ().SetEase (Ease.Linear);
			
			UserData.instance.step = 103503;
		}

		Debug.Log ("OpenFactory: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Closing the factory moves the sell/collect phase 101201 on to 101202, but sends the bakery
	/// phase back.
	/// </summary>
	public void CloseFactory() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 101201) {
			__st_hand.SetActive(false);
			DOTween.Kill (__st_hand.transform);
			
			__ui_hand.SetActive(false);
			DOTween.Kill (__ui_hand.transform);
			
			__ui_arrow.SetActive(false);
			DOTween.Kill (__ui_arrow.transform);
			
			__st_arrow.SetActive(true);
			DOTween.Kill (__st_arrow.transform);
			__st_arrow.transform.localPosition = new Vector3(730f, -50f, -200f);
			__st_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(730f, -100f, -200f)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101202;
		}
		// A close during 100903 or 100904 goes back to 100901, so Update shows the world arrow
		// again. factoryCount keeps its value.
		if (UserData.instance.step == 100903 || UserData.instance.step == 100904) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 100901;
		}

		Debug.Log ("CloseFactory: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Cancelling a placement undoes the latest step of the guide.
	/// </summary>
	public void MoveBarCancel() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100704) {
			UserData.instance.step = 100702;
			// The step is set to 100702 first so that ClickMenu treats it as a fresh menu opening,
			// aims the arrow and moves it on to 100703.
			ClickMenu ("UI_DIALOG_SHOP");
		}
		if(UserData.instance.step == 101502) {
			// Going back to 101501 lets Update run the menu-arrow setup again.
			UserData.instance.step = 101501;
		}
		if(UserData.instance.step == 33) {
			UserData.instance.step = 32;
		}
		
		Debug.Log ("MoveBarCancel: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Confirming a placement ends the build phase that is waiting and shows its next NPC line.
	/// Some phases also need a minimum build count.
	/// </summary>
	public void MoveBarSubmit() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100704) {
			UserData.instance.step = 1008;
			showNpc ();
		}
		// The phase ends only when buildNum(1001) is at least 8. A lower count leaves the step at
		// 101504 for the next submit.
		if (UserData.instance.step == 101504 && UserData.instance.buildNum (1001) >= 8) {
			UserData.instance.step = 1016;
			showNpc ();
		}
		if (UserData.instance.step == 101704) {
			UserData.instance.step = 1018;
			showNpc ();
		}
		if (UserData.instance.step == 103303) {
			UserData.instance.step = 1034;
			showNpc ();
		}
		if (UserData.instance.step == 104703) {
			UserData.instance.step = 1048;
			showNpc ();
		}
		
		// The same rule as 101504, but buildNum(1001) must reach 12.
		if (UserData.instance.step == 105004 && UserData.instance.buildNum (1001) >= 12) {
			UserData.instance.step = 1051;
			showNpc ();
		}

		Debug.Log ("MoveBarSubmit: " + bak + " => " + UserData.instance.step);
	}
	
	
	/// <summary>
	/// Reacts to a bubble opening in four steps, and only 101602 changes the step.
	/// </summary>
	public void OpenBubble() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100402) {
			DOTween.Kill(__st_hand.transform);
			__st_hand.transform.localPosition = new Vector3(-50, 100, -200);
			// Without LoopType.Yoyo the hand runs the four points and then restarts from the first
			// one. reset returns 100402 to 100401, where Update brings back the up-down bounce.
			__st_hand.transform.DOLocalPath(new Vector3[] {new Vector3(0, 40, -200), new Vector3(70, 10, -200), new Vector3(10, -30, -200), new Vector3(-60, 0, -200)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 101602) {
			__st_hand.SetActive(false);
			UserData.instance.step = 101603;
		}
		if(UserData.instance.step == 102102) {
			__st_hand.SetActive(false);
			__st_arrow.SetActive(false);
		}
		
		if(UserData.instance.step == 104906) {
			__st_hand.SetActive(false);
			__st_arrow.SetActive(false);
		}

		Debug.Log ("OpenBubble: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Has no step-100 or viewed-island guard. Both ifs run, but each needs its own step and petId.
	/// </summary>
	public void FeedPet(int petId) {
		int bak = UserData.instance.step;
		if (UserData.instance.step == 102102 && petId == 1019) {
			feedCount++;
			// The 3rd matching feeding ends the phase. Feeding other pets at this step does not
			// count.
			if (feedCount >= 3) {
				UserData.instance.step = 1022;
				showNpc();
			}
		}
		if (UserData.instance.step == 104906 && petId == 1020) {
			feedCount2++;
			if (feedCount2 >= 3) {
				UserData.instance.step = 1050;
				showNpc();
			}
		}

		Debug.Log ("FeedPet: " + bak + " => " + UserData.instance.step + " petId: " + petId);
	}
	
	/// <summary>
	/// For each shop step, the arrow points at the expected item when labelId is the expected tab
	/// and also Shop's focusLabelId, and otherwise at that tab.
	/// </summary>
	public void SelectShopLabel(int labelId) {
		if(UserData.instance.step == 100703) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			// Both conditions must hold. For example, at 100703 with labelId 4 focused the arrow
			// goes to (-445, 160 - Util.differ()), and any other label sends it to the tab at x
			// -105.
			if(labelId == 4 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3 (-445f, 160 - Util.differ (), 0);
				path[0] = new Vector3 (-445f, 120 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (-105, 300 - Util.differ (), 0);
				path[0] = new Vector3 (-105, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 101503) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 1 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3 (-200f, 160f - Util.differ (), 0);
				path[0] = new Vector3 (-200, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (-460f, 300 - Util.differ (), 0);
				path[0] = new Vector3 (-460f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 101703) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 3 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3 (50f, 160f - Util.differ (), 0);
				path[0] = new Vector3 (50, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (-225f, 300 - Util.differ (), 0);
				path[0] = new Vector3 (-225f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if (UserData.instance.step == 101903) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if (labelId == 3 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3 (-450f, 160f - Util.differ (), 0);
				path[0] = new Vector3 (-450, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (-225f, 300 - Util.differ (), 0);
				path[0] = new Vector3 (-225f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath (path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops (-1, LoopType.Yoyo).SetSpeedBased ().SetEase (Ease.Linear);
		}
		if(UserData.instance.step == 103303) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 4 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3 (-445f, 160f - Util.differ (), 0);
				path[0] = new Vector3 (-445f, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (-105, 300 - Util.differ (), 0);
				path[0] = new Vector3 (-105, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if (UserData.instance.step == 103103) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 1 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3(-450f, 160f - Util.differ (), 0);
				path[0] = new Vector3(-450, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3(-460f, 300f - Util.differ (), 0);
				path[0] = new Vector3(-460f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 101607) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 1 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3(-450f, 160f - Util.differ (), 0);
				path[0] = new Vector3(-450, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3(-460f, 300f - Util.differ (), 0);
				path[0] = new Vector3(-460f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 104703) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			// Only this branch checks Shop.instance for null and falls back to the tab position
			// when it is missing.
			if(Shop.instance != null && labelId == 3 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3(280f, 160f - Util.differ (), 0);
				path[0] = new Vector3(280f, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3(-225f, 300f - Util.differ (), 0);
				path[0] = new Vector3(-225f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if(UserData.instance.step == 104903) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 3 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3(-200f, 160f - Util.differ (), 0);
				path[0] = new Vector3(-200f, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3(-225f, 300f - Util.differ (), 0);
				path[0] = new Vector3(-225f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}
		if (UserData.instance.step == 105003) {
			__ui_arrow.SetActive (true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if(labelId == 1 && labelId == Shop.instance.focusLabelId) {
				__ui_arrow.transform.localPosition = new Vector3(-200f, 160f - Util.differ (), 0);
				path[0] = new Vector3(-200f, 120f - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3(-460f, 300f - Util.differ (), 0);
				path[0] = new Vector3(-460f, 250 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}

		Debug.Log ("SelectShopLabel: " + UserData.instance.step + " labelId: " + labelId);
	}
	
	/// <summary>
	/// After a purchase, the camera pans 1 s to local (-700, 0, 0) with the mask on.
	/// BuyRoleComplete moves on from the 04 step set here.
	/// </summary>
	public void BuyRole() {
		if(UserData.instance.step == 103103) {
			__ui_arrow.SetActive (false);
			
			UserData.instance.step = 103104;
			__go_mask.SetActive (true);
			__go_camera.transform.DOLocalMove (new Vector3(-700, 0, 0), 1f);
		}
		if(UserData.instance.step == 101607) {			
			__ui_arrow.SetActive (false);
			
			UserData.instance.step = 101608;
			__go_mask.SetActive (true);
			__go_camera.transform.DOLocalMove (new Vector3(-700, 0, 0), 1f);
		}

		Debug.Log ("BuyRole: " + UserData.instance.step);
	}
	
	public void BuyRoleComplete() {
		if(UserData.instance.step == 103104) {
			UserData.instance.step = 1032;
			showNpc();
		}
		if(UserData.instance.step == 101608) {
			UserData.instance.step = 1017;
			showNpc();
		}

		Debug.Log ("BuyRoleComplete: " + UserData.instance.step);
	}
	
	/// <summary>
	/// Has no step-100 guard, and only the matching item counts in each phase.
	/// </summary>
	public void setPlant(int itemId) {
		if (UserData.instance.step == 100402 && itemId == 1001) {
			plantCount++;
			if(plantCount >= 4) {
				UserData.instance.step = 1005;
				__st_hand.SetActive (false);
				showNpc();
			}
		}
		if (UserData.instance.step == 101603 && itemId == 1002) {
			plantCount++;
			// plantCount already holds 4 from the wheat phase, so reaching 8 takes 4 more
			// plantings of item 1002.
			if(plantCount >= 8) {
				UserData.instance.step = 101604;
				__st_hand.SetActive (false);
				showNpc();
			}
		}

		Debug.Log ("setPlant: " + UserData.instance.step + " itemId: " + itemId);
	}
	
	/// <summary>
	/// Two different phases end here: a counted harvest at 100202 and a single collect at 101202.
	/// </summary>
	public void PlantCollect(int args1) {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100202) {
			if(args1 == 1001) {
				collectCount++;
				if(collectCount >= 4) {
					DOTween.Kill(__st_hand.transform);
					__st_hand.SetActive (false);
					
					UserData.instance.step = 1003;
					showNpc();
				}
			}
		}
		// Any args1 ends this phase, unlike the 100202 check above.
		if(UserData.instance.step == 101202) {
			__st_arrow.SetActive (false);
			
			UserData.instance.step = 1013;
			showNpc();
		}

		Debug.Log ("PlantCollect: " + bak + " => " + UserData.instance.step + " args1: " + args1);
	}
	
	public void DoSpeed() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 6) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 7;
			
			UIDialog.instance.show("UI_DIALOG_GUIDE_WINDOW");
			GuideWindow.instance.setData("收获小麦", "用手滑动成熟的小麦区域，即可收获小麦", 3);
		}
		if (UserData.instance.step == 101103) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 1012;
			showNpc();
		}
		if (UserData.instance.step == 21) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 22;
		}
		if (UserData.instance.step == 30) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 31;
		}
		if (UserData.instance.step == 30) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 31;
		}
		if (UserData.instance.step == 40) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 41;
		}

		Debug.Log ("DoSpeed: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Most build purchases move 03 to 04, where MoveBarSubmit or MoveBarCancel take over.
	/// </summary>
	public void buyBuild() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100703) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 100704;
		}
		if (UserData.instance.step == 101503) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 101504;
		}
		if (UserData.instance.step == 101703) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 101704;
		}
		// At 103303 and 104703 only the arrow is hidden, and the step stays for MoveBarSubmit,
		// which moves them to 1034 and 1048.
		if (UserData.instance.step == 103303) {
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 104703) {
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 105003) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 105004; 
		}

		Debug.Log ("buyBuild: " + bak + " => " + UserData.instance.step);
	}
	
	public void OpenMaster() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if(UserData.instance.step == 102502) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1026;
			showNpc();
		}

		Debug.Log ("OpenMaster: " + bak + " => " + UserData.instance.step);
	}
	
	public void SelectOrder() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if(UserData.instance.step == 104103) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 1042;
			showNpc();
		}

		Debug.Log ("SelectOrder: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// Finishing a task in one of four 03 steps moves it to 04 and hides the arrow. closeDialog
	/// then uses those 04 steps for level-up and reward lines.
	/// </summary>
	public void CompleteTask(int taskId) {
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100603) {
			UserData.instance.step = 100604;
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 101303) {
			UserData.instance.step = 101304;
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 102203) {
			UserData.instance.step = 102204;
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 102903) {
			UserData.instance.step = 102904;
			__ui_arrow.SetActive(false);
		}

		Debug.Log ("CompleteTask: " + bak + " => " + UserData.instance.step);
	}
	
	public void CompleteGuide() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		if (UserData.instance.step == 100) {
			return;
		}
		
		if(UserData.instance.step == 102703) {
			UserData.instance.step = 1028;
			__go_mask.SetActive (true);
			showNpc ();
		}
		
		// Also runs right after the 102703 branch above, because 1028 is not 104702. At every step
		// other than 104702 all four pointers are hidden.
		if (UserData.instance.step != 104702) {
			__st_arrow.SetActive (false);
			__ui_arrow.SetActive (false);
			__st_hand.SetActive (false);
			__ui_hand.SetActive (false);
		}

		Debug.Log ("Complete guide !!!!!!");
	}
	
	/// <summary>
	/// Only sets exec, so that the next reset returns without changing the step.
	/// </summary>
	public void isPlant() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		Debug.Log ("isPlant: " + UserData.instance.step);
		exec = true;
	}
	
	/// <summary>
	/// Clicking the item to sell at 102702 hides the hand and turns the mask on, and CompleteGuide
	/// takes 102703 on to 1028.
	/// </summary>
	public void ClickSellItem() {
		if(UserData.instance.step == 102702) {
			__ui_hand.SetActive(false);
			__go_mask.SetActive(true);
			UserData.instance.step = 102703;
		}

		Debug.Log ("ClickSellItem: " + UserData.instance.step);
	}
	
	/// <summary>
	/// Only hides the arrow during confirmation, and BuyItem decides the next step.
	/// </summary>
	public void BuyItemConfirm() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 101607) {
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 103103) {
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 104903) {
			__ui_arrow.SetActive(false);
		}
		if (UserData.instance.step == 101903) {
			__ui_arrow.SetActive(false);
		}

		Debug.Log ("BuyItemConfirm: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// A purchase ends the phase only when petNum has reached 2. Otherwise the step drops back to
	/// 01 and Update sets up the menu arrow again.
	/// </summary>
	public void BuyItem() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 101903) {
			// For example, with petNum(301) at 1 the step returns to 101901, and at 2 it goes to
			// 1020 and the NPC line is shown.
			if (UserData.instance.petNum(301) >= 2) {
				__st_arrow.SetActive (false);
				__ui_arrow.SetActive (false);
				UserData.instance.step = 1020;
				showNpc();
			} else {
				UserData.instance.step = 101901;
			}
		}
		if (UserData.instance.step == 104903) {
			if (UserData.instance.petNum (302) >= 2) {
				__st_arrow.SetActive (false);
				__ui_arrow.SetActive (false);
				UserData.instance.step = 104904;
				showNpc();
			} else {
				UserData.instance.step = 104901;
			}
		}

		Debug.Log ("BuyItem: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// The ifs run top to bottom, so one call can advance a step and then re-aim it in a later
	/// block: 101606 becomes 101607, and the 101607 block then calls SelectShopLabel(1).
	/// </summary>
	public void ClickMenu(string args) {
		if (UserData.instance.step == 100602) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(350, 190 + Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(350, 230 + Util.differ(), 0)}, 200, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			// The task arrow sits at y 190 and bounces up to 230 at speed 200. CompleteTask moves
			// 100603 to 100604.
			UserData.instance.step = 100603;
		}
		if (UserData.instance.step == 100702) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-105f, 280f - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-105, 240 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 100703;
		}
		if(UserData.instance.step == 101302) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(350, 190+Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(350, 230+Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101303;
		}
		if (UserData.instance.step == 101502) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-460f, 300 - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-460, 250 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101503;
		}
		if (UserData.instance.step == 101702) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-225f, 300 - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-225, 250 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101703;
		}
		if(UserData.instance.step == 101902) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-225f, 300 - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-225, 250 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101903;
			
			// The new step 101903 matches SelectShopLabel's branch, so the arrow at once takes its
			// tab or item position for label 3.
			SelectShopLabel (3);
		}
		if (UserData.instance.step == 102202) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(345f, 250f+Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(345, 200+Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 102203;
		}
		if (UserData.instance.step == 102902) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(345f, 250f+Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(345, 200+Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 102903;
		}
		if (UserData.instance.step == 103102) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-460f, 300f - Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-460, 250 - Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 103103;
		}
		if(UserData.instance.step == 101606) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-460f, 300f - Util.differ (), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-460, 250 - Util.differ (), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 101607;
		}
		// Kept after the 101606 block so that a step set there, as well as one that was already
		// 101607, gets the label-1 placement.
		if (UserData.instance.step == 101607) {
			SelectShopLabel (1);
		}
		if (UserData.instance.step == 103302) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-105f, 300 - Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-105, 250 - Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 103303;
		}
		if (UserData.instance.step == 103103) {
			SelectShopLabel(1);
		}
		if(UserData.instance.step == 104102) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-440f, 100, 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-440, 20, 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			// This spot does not use Util.differ(), while the 104702, 104902 and 105002 blocks
			// below do.
			UserData.instance.step = 104103;
		}
		if (UserData.instance.step == 104702) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-440f, 100 + Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-440, 20 + Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 104703;
		}
		if (UserData.instance.step == 104703) {
			SelectShopLabel (3);
		}
		if(UserData.instance.step == 104902) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-440f, 100 + Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-440, 20 + Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 104903;
		}
		if (UserData.instance.step == 104903) {
			SelectShopLabel(3);
		}
		if(UserData.instance.step == 105002) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			__ui_arrow.transform.localPosition = new Vector3(-440f, 100 + Util.differ(), 0);
			__ui_arrow.transform.DOLocalPath(new Vector3[] {new Vector3(-440, 20 + Util.differ(), 0)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear) ;
			
			UserData.instance.step = 105003;
		}
		if (UserData.instance.step == 105003) {
			SelectShopLabel(1);
		}

		Debug.Log ("ClickMenu: " + UserData.instance.step + " args: " + args);
	}
	
	/// <summary>
	/// Sets the step to 102303 at once, then pans the camera along two local points over 5 seconds.
	/// The finish sets 1024 and shows the NPC.
	/// </summary>
	public void setFocusTotoro() {
		Vector3[] path = new Vector3[2];
		path[0] = new Vector3(-1445, -395, 0);
		path[1] = new Vector3(-915, 140, 0);
		__go_mask.SetActive (true);
		__go_camera.transform.DOLocalPath (path, 5, PathType.Linear, PathMode.Ignore, 10).OnComplete (() => {
			UserData.instance.step = 1024;
			showNpc ();
		}).SetEase (Ease.Linear);
		
		UserData.instance.step = 102303;
	}
	
	/// <summary>
	/// The same two-point pan as setFocusTotoro, but over 10 seconds and only when the step is
	/// 102302, which is the value Update sets before its 1 s pan calls this.
	/// </summary>
	public void AddOrderRole() {
		if (UserData.instance.step == 102302) {
			Vector3[] path = new Vector3[2];
			path[0] = new Vector3(-1445, -395, 0);
			path[1] = new Vector3(-915, 140, 0);
			
			__go_mask.SetActive (true);
			__go_camera.transform.DOLocalPath (path, 10, PathType.Linear, PathMode.Ignore, 10).OnComplete (() => {
				UserData.instance.step = 1024;
				showNpc ();
			}).SetEase (Ease.Linear);
			
			// Set right after the pan starts, so a second call during the pan does nothing.
			UserData.instance.step = 102303;
		}
	}
	
	/// <summary>
	/// The ifs run in order on the current step, so one close can pass through two transitions: at
	/// 100604, a UI_DIALOG_LEVELUP close first sets 100605 and then 1007 and the NPC line.
	/// </summary>
	public void closeDialog(string name) {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100604) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 100605;
		}
		// Closing the guide window at 100202 starts the swipe hand, a five-point restarting loop
		// at speed 150.
		if (UserData.instance.step == 100202) {
			__st_arrow.SetActive(false);
			
			__st_hand.SetActive(true);
			DOTween.Kill (__st_hand.transform);
			__st_hand.transform.localPosition = new Vector3(0, 100, -200);
			__st_hand.transform.DOLocalPath(new Vector3[] {new Vector3(0, 100, -200), new Vector3(0, 45, -200), new Vector3(70, 10, -200), new Vector3(10, -30, -200), new Vector3(-60, 0, -200)}, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1).SetSpeedBased().SetEase(Ease.Linear);
		}
		
		// At 100605, only closing the level-up dialog moves on, and closing other dialogs leaves
		// the step where it is.
		if (name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 100605) {
			UserData.instance.step = 1007;
			showNpc ();
		}
		
		if (name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 101304) {
			UserData.instance.step = 1014;
			showNpc();
		}
		
		if (name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 102204) {
			UserData.instance.step = 1030;
			showNpc ();
		}
		
		if (name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 102904) {
			UserData.instance.step = 1046;
			showNpc ();
		}
		
		
		// Steps 1053 to 1057 show the NPC line for the current step again when a level-up dialog
		// closes, without changing the step.
		if(name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 1053) {
			showNpc();
		}
		if(name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 1054) {
			showNpc();
		}
		if(name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 1055) {
			showNpc();
		}
		if(name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 1056) {
			showNpc();
		}
		if(name.Equals ("UI_DIALOG_LEVELUP") && UserData.instance.step == 1057) {
			showNpc();
		}
		
		
		// Closing the task dialog before completing the task goes back to the 01 step, so Update
		// re-aims at the task button.
		if (name.Equals ("UI_DIALOG_TASK") && UserData.instance.step == 100603) {
			UserData.instance.step = 100601;
		}
		if (name.Equals ("UI_DIALOG_TASK") && UserData.instance.step == 101303) {
			UserData.instance.step = 101301;
		}
		
		
		// Closing the shop without buying sends each shop phase back to its 01 step, where Update
		// sets up the menu arrow again.
		if(name.Equals ("UI_DIALOG_SHOP") && UserData.instance.step == 100703) {
			UserData.instance.step = 100701;
		}
		if(name.Equals ("UI_DIALOG_SHOP") && UserData.instance.step == 101503) {
			UserData.instance.step = 101501;
		}
		if(name.Equals ("UI_DIALOG_SHOP") && UserData.instance.step == 101703) {
			UserData.instance.step = 101701;
		}
		
		// Closing the reward dialog at 102204 or 102904 shows the NPC line, and for those steps
		// showNpc also hides the task dialog.
		if (name.Equals ("UI_DIALOG_REWARD") && UserData.instance.step == 102204) {
			showNpc ();
		}
		if (name.Equals ("UI_DIALOG_REWARD") && UserData.instance.step == 102904) {
			showNpc ();
		}
		
		if (name.Equals ("UI_DIALOG_TIPS_EXTEND") && UserData.instance.step == 103801) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1039;
			showNpc ();
		}
		
		if (name.Equals ("UI_DIALOG_SET_NICKNAME") && UserData.instance.step == 1052) {
			__st_arrow.SetActive(false);
			showNpc ();
		}

		Debug.Log ("closeDialog: " + bak + " => " + UserData.instance.step + " name: " + name);
	}
	
	/// <summary>
	/// At step 100 or on another island it deactivates the guide objects and returns. Otherwise,
	/// unless exec is set, it moves some waiting steps back so that their setup runs again.
	/// </summary>
	public void reset() {
		if (UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			// __go_guide is turned off first, then this object, whose Update stops with it.
			__go_guide.SetActive (false);
			gameObject.SetActive (false);
			return;
		}
		
		
		// A set exec skips exactly one reset, and clearing it here means the next reset works
		// normally.
		if (exec) {
			Debug.Log ("reset ret");
			exec = false;
			return;
		}
		
		int bak = UserData.instance.step;
		if (UserData.instance.step == 100402) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 100401;
		}
		if (UserData.instance.step == 101203) {
			__ui_arrow.SetActive (false);
			UserData.instance.step = 101202;
		}
		// Both checks run in sequence, so 101603 first drops to 101602 and then to 101601 in one
		// call, and Update then redoes the planting setup.
		if (UserData.instance.step == 101603) {
			UserData.instance.step = 101602;
		}
		if (UserData.instance.step == 101602) {
			UserData.instance.step = 101601;
		}
		// Re-aims the menu arrow for 101606 and keeps the step unchanged.
		if (UserData.instance.step == 101606) {
			__ui_arrow.SetActive(true);
			DOTween.Kill (__ui_arrow.transform);
			Vector3[] path = new Vector3[1];
			if (UIMain.instance.toggle_menu) {
				__ui_arrow.transform.localPosition = new Vector3 (165f, -125 - Util.differ (), 0);
				path[0] = new Vector3 (165, -170 - Util.differ (), 0);
			} else {
				__ui_arrow.transform.localPosition = new Vector3 (497, -60 - Util.differ (), 0);
				path[0] = new Vector3 (497, -120 - Util.differ (), 0);
			}
			__ui_arrow.transform.DOLocalPath(path, 150, PathType.Linear, PathMode.Ignore, 10).SetLoops(-1, LoopType.Yoyo).SetSpeedBased().SetEase(Ease.Linear);
		}

		Debug.Log ("reset: " + bak + " => " + UserData.instance.step);
	}
	
	/// <summary>
	/// A plain lookup that returns true for a fixed list of waiting steps and false for all others.
	/// It changes no state.
	/// </summary>
	public bool isPause() {
		if (UserData.instance.step == 100202) {
			return true;
		}
		if (UserData.instance.step == 100402) {
			return true;
		}
		if (UserData.instance.step == 100602 || UserData.instance.step == 101302) {
			return true;
		}
		if (UserData.instance.step == 100702 || UserData.instance.step == 101502 || UserData.instance.step == 101503 || UserData.instance.step == 101703) {
			return true;
		}
		if (UserData.instance.step == 100902 || UserData.instance.step == 100903) {
			return true;
		}
		if (UserData.instance.step == 101102) {
			return true;
		}
		if (UserData.instance.step == 101202) {
			return true;
		}
		if (UserData.instance.step == 101602) {
			return true;
		}
		if (UserData.instance.step == 101606) {
			return true;
		}
		if (UserData.instance.step == 101702) {
			return true;
		}
		if (UserData.instance.step == 101902) {
			return true;
		}
		if (UserData.instance.step == 102102) {
			return true;
		}
		if (UserData.instance.step == 102202) {
			return true;
		}
		if (UserData.instance.step == 102502) {
			return true;
		}
		if (UserData.instance.step == 102902) {
			return true;
		}
		if (UserData.instance.step == 103102) {
			return true;
		}
		return false;
	}
	
	
	
}
