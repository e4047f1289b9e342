/*
 * Builds the farm map's scene objects from UserData.instance.BUILD and turns pointer input into
 * grid cells that drive selecting, tapping, planting, feeding and moving buildings. Awake runs
 * setting on each stored building, which also registers press colliders whose callbacks store a
 * pending building in fid, fx and fy. touchDown starts a press; Update then resolves the touched
 * building once, enters move mode after a held long press and calls beginMove each frame while
 * dragging it. touchUp runs the tap action for the selected building's typeId, commits any move
 * target and ends with clear. create and useAdorn add a temporary building under id "-1" and go
 * straight into move mode.
 */
using UnityEngine;  
using System.Collections.Generic;
using System;
using DG.Tweening; 
using entity;
using Spine;
using LitJson;

public class Build : MonoBehaviour
{
	public GameObject __go_adorn;	// 装饰物列表
	public GameObject __go_adorn_light;	// 装饰物列表
	public GameObject __go_map;	// 地图组件
	public UIMoveBar __ui_move_bar;	// 移动按钮
	public GameObject __go_pet;	// 地图上的动物对象
	public Camera __go_camera;	// 主相机
	public GameObject __tx_light_star;	// 灯火星

	/// <summary>
	/// Target grid cell of the building being moved; -1 means no target, and touchUp writes the
	/// pair into oBuildId's data only when moveToX is not -1.
	/// </summary>
	private int moveToX = -1;	// 移动到X轴
	private int moveToY = -1;	// 移动到Y轴

	public bool isMove = false;	// 移动状态
	/// <summary>
	/// Id of the building in move mode; create and useAdorn set it to "-1" for a building not yet
	/// placed.
	/// </summary>
	public string oBuildId;	// 建筑对象
	/// <summary>
	/// Set in setting to staticId minus 6000 for staticIds 6001 to 6005, and used to pick that
	/// building's animation name.
	/// </summary>
	public int master = 0;	// 小主人

	/// <summary>
	/// True until the first Update frame of a press has resolved which building was touched; clear
	/// sets it back.
	/// </summary>
	private bool isFirst = true;
	
	public bool isDown = false;
	/// <summary>
	/// Seconds the current press has been held; over 0.5 it can start move mode.
	/// </summary>
	private float delay = 0f;
	
	/// <summary>
	/// Camera position when the press began; a move of under 3 units on both axes from here counts
	/// as a tap rather than a drag.
	/// </summary>
	private float sx;
	private float sy;
	
	/// <summary>
	/// Grid cell under the pointer from Util.getMouse; -1 on either axis means the pointer is off
	/// the grid.
	/// </summary>
	private int mx;
	private int my;
	
	private float px;
	private float py;

	/// <summary>
	/// Orthographic size set by pinch zoom, kept between 0.5 and 1.5.
	/// </summary>
	private float distance = 1f;

	private GameObject tempBox;

	/// <summary>
	/// Colliders of typeId 2, 4 and 6 buildings keyed by building id; Collider2D toggles them and
	/// removes entries whose objects were destroyed.
	/// </summary>
	private Dictionary<int,BoxCollider2D> buildCollider2D = new Dictionary<int, BoxCollider2D>();

	public string sBuildId;

	/// <summary>
	/// Ids of typeId 3 buildings whose getIsPetFeed was true when set up.
	/// </summary>
	public List<int> farmpets = new List<int>(){};
	/// <summary>
	/// args1 values of typeId 1 plots that had status 3 when set up, without duplicates.
	/// </summary>
	public List<int> farmland = new List<int>();

	/// <summary>
	/// Grid cell captured on the first beginMove of a press; drag offsets are measured from it, and
	/// 0 means not yet captured.
	/// </summary>
	private int teX = 0;
	private int teY = 0;

	/// <summary>
	/// When above zero, presses plant this crop or feed this item instead of selecting; clear
	/// leaves these modes in place.
	/// </summary>
	public int crop_plant_id = 0;
	public int farm_feed_id = 0;
	public string farm_build_id = "";
	public bool harvest = false;
	/// <summary>
	/// Cell and id stored by setCollider when a building collider is pressed; Update and touchUp
	/// adopt them as the selection.
	/// </summary>
	public int fx = -1;
	public int fy = -1;
	private GameObject tmpCreateGo = null;

	/// <summary>
	/// Starting cell written into the record of a building made by create or useAdorn.
	/// </summary>
	private int oBuildX;
	private int oBuildY;

	public static Build instance = null;

	private void Awake() {
		instance = this;
		buildCollider2D.Clear();
		__go_camera.transform.localPosition = new Vector3(-974.0f,1018.0f,0.0f);
		farmpets.Clear();
		farmland.Clear();
		// Emptied because setting adds each decoration under its "x_y" key only when that key is
		// absent.
		UserData.instance.ADORN.Clear();
		// 加载自己的模型
		foreach(string key in UserData.instance.BUILD.Keys) {
			setting(UserData.instance.BUILD[key]);
		}
	}

	/// <summary>
	/// Starts a press: records the camera's start position for the tap test and stops any camera
	/// tween, so a follow move cannot drag the view under the finger.
	/// </summary>
	public void touchDown() {
		delay = 0f;
		teX = 0;
		isDown = true;
		sx = __go_camera.transform.localPosition.x;
		sy = __go_camera.transform.localPosition.y;
		__go_camera.transform.DOKill(false);
		followDelay = 0;
	}

	public void touchUp() {
		// Planting and feeding presses end here without any tap action.
		if(instance.crop_plant_id > 0 || instance.farm_feed_id > 0) {
			clear();
			return;
		}

		// The check passes only when neither axis moved 3 units or more, so a drag is no tap.
		if(Mathf.Abs(__go_camera.transform.localPosition.x - sx) < 3.0f && Mathf.Abs(__go_camera.transform.localPosition.y - sy) < 3.0f) {
			if(!instance.isMove) {
				if(Const.Session.userId == Const.Session.viewId) {
					// Lawn and bridge cells use keys built as "x" + mx + "y" + my, so cell 12,7
					// gives "x12y7".
					if(Adorn.instance.lawn.ContainsKey("x" + mx + "y" + my)) {
						Sound.instance.Play("ButtonOn");
						if(UserData.instance.level < 5) {
							UIDialog.instance.tips(string.Format("需要达到{0}级解锁", 5));
							return;
						}
						evt_expand_land(Adorn.instance.lawn["x" + mx + "y" + my]);
						return;
					} else if(Adorn.instance.bridge.Contains("x" + mx + "y" + my)) {
						Sound.instance.Play("ButtonOn");
						// The level needed for the bridge is read from the time field of
						// Conf.roleprice(900).
						if(UserData.instance.level < Conf.roleprice(900).time) {
							UIDialog.instance.tips(string.Format("需要达到{0}级解锁", Conf.roleprice(900).time));
							return;
						}
						if(int.Parse(UserData.instance.bridge["status"].ToString()) != 2) {
							UIDialog.instance.show("UI_DIALOG_TIPS_EXTEND");
							TipsExtend.instance.setData("e",0);
						}
						return;
					}
				}
			}
		}

		// A collider press stored by setCollider becomes the selection when Update has not picked
		// one and nothing is moving.
		if(sBuildId == null && fid > 0 && !isMove) {
			mx = fx;
			my = fy;
			sBuildId = fid.ToString();
			UserData.instance.BUILD[sBuildId].flip();
		}

		if(sBuildId != null && !sBuildId.Equals(string.Empty) && !isMove) {
			if(Mathf.Abs(__go_camera.transform.localPosition.x - sx) < 3.0f && Mathf.Abs(__go_camera.transform.localPosition.y - sy) < 3.0f) {
				Sound.instance.Play("ButtonOn");

				// The tap action depends on typeId: 6, 4, 3, 2 and 1 each have their own branch,
				// and each acts only on the session user's own farm.
				if(UserData.instance.BUILD[sBuildId].typeId == 6) {
					if(Const.Session.userId == Const.Session.viewId) {
						if(UserData.instance.level >= 4) {
							if(!Order.instance.isGuest) {
								UIDialog.instance.tips("还没有喵星人来买东西哟！");
							} else {
								UIDialog.instance.show("UI_DIALOG_MAIN_STORE");
								MasterStore.instance.__go_main.SetActive(true);
								MasterStore.instance.refresh(0);
								Guide.instance.OpenMaster();
							}
						}
					}
				} else if(UserData.instance.BUILD[sBuildId].typeId == 4) {
					if(Const.Session.userId == Const.Session.viewId) {
						if(UserData.instance.BUILD[sBuildId].status == 0) {
							UIDialog.instance.show("UI_DIALOG_SPEED_UP");
							SpeedUp.instance.setData(sBuildId);
						} else {
							Factory.instance.show(sBuildId);
						}
					}

				} else if(UserData.instance.BUILD[sBuildId].typeId == 3) {
					if(Const.Session.userId == Const.Session.viewId) {
						// getPetStatus 0 or 1 shows the bubble, 2 opens speed-up, 3 collects, and
						// any other value shows the purchase tip.
						if(UserData.instance.BUILD[sBuildId].getPetStatus() == 0 || UserData.instance.BUILD[sBuildId].getPetStatus() == 1) {
							Bubble.instance.show(sBuildId);
						} else if(UserData.instance.BUILD[sBuildId].getPetStatus() == 2) {
							UIDialog.instance.show("UI_DIALOG_SPEED_UP");
							SpeedUp.instance.setData(sBuildId);
						} else if(UserData.instance.BUILD[sBuildId].getPetStatus() == 3) {
							// args1 is read before collect() so the guide gets the value held at
							// tap time.
							int plantId = UserData.instance.BUILD[sBuildId].args1;
							UserData.instance.BUILD[sBuildId].collect();
							Guide.instance.PlantCollect(plantId);
						} else {
							UIDialog.instance.tips(string.Format("需要购买{0}",Tools.getPetName(UserData.instance.BUILD[sBuildId].staticId)));
						}
					}

				} else if(UserData.instance.BUILD[sBuildId].typeId == 2) {
					if(Const.Session.userId == Const.Session.viewId) {
						if(UserData.instance.BUILD[sBuildId].status == 4) {
							if(UserData.instance.BUILD[sBuildId].collect()) {
								// The "tx" child is destroyed only when collect() reports success.
								Destroy(UserData.instance.BUILD[sBuildId].go.transform.FindChild("tx").gameObject);
							}
						} else if(UserData.instance.BUILD[sBuildId].status == 3) {
							UIDialog.instance.show("UI_DIALOG_SPEED_UP");
							SpeedUp.instance.setData(sBuildId);
						}
					}
				} else if(UserData.instance.BUILD[sBuildId].typeId == 1) {
					// During these guide steps, tapping a plot only drops the selection and ends
					// the press.
					if( UserData.instance.step == 100602 || 
						UserData.instance.step == 100702 || 
						UserData.instance.step == 100902 || 
						UserData.instance.step == 101102 || 
						UserData.instance.step == 101202 || 
						UserData.instance.step == 101302 || 
						UserData.instance.step == 101502 || 
						UserData.instance.step == 101604 || 
						UserData.instance.step == 101702 || 
						UserData.instance.step == 102502 || 
						UserData.instance.step == 101606 || 
						UserData.instance.step == 102202) {
						UserData.instance.BUILD[sBuildId].unflip();
						clear();
						return;
					}
					if(Const.Session.userId == Const.Session.viewId) {
						if(UserData.instance.BUILD[sBuildId].args1 == 0) {
							// isCollect is set when this press already harvested, so no bubble is
							// shown afterwards.
							if(!isCollect) {
								Bubble.instance.show(sBuildId);
							}
						} else {
							if(UserData.instance.BUILD[sBuildId].status == 3) {
								UIDialog.instance.show("UI_DIALOG_SPEED_UP");
								SpeedUp.instance.setData(sBuildId);
							}
						}
						instance.__go_adorn_light.transform.localPosition = UserData.instance.BUILD[sBuildId].go.transform.localPosition;
						Guide.instance.isPlant();
					}
				}
			}
			if(sBuildId != null) {
				UserData.instance.BUILD[sBuildId].unflip();
			}
		}

		// Each release in move mode stores the latest target cell in the moved building's data.
		if(moveToX != -1 && oBuildId != null && !oBuildId.Equals(string.Empty)) {
			UserData.instance.BUILD[oBuildId].x = moveToX;
			UserData.instance.BUILD[oBuildId].y = moveToY;
		}

		if(Const.Session.userId == Const.Session.viewId) {
			// Only the first coal ghost on the tapped cell is clicked.
			for(int i = 0; i < Adorn.instance.coalGhost.Count; i++){
				if(Adorn.instance.coalGhost[i].position.Equals(new Vector2(mx,my))){
					Adorn.instance.coalGhost[i].click();
					break;	
				}
			}
		}

		clear();
		Guide.instance.reset();
	}
	
	private bool firstEnter = false;
	public bool overEnter = false;
	/// <summary>
	/// Resets per-press state only; isMove, oBuildId, crop_plant_id and farm_feed_id are left as
	/// they are, so those modes last across presses.
	/// </summary>
	private void clear() {
		harvest = false;
		isDown = false;
		isFirst = true;
		sBuildId = null;
		isCollect = false;
		moveToX = -1;
		moveToY = -1;
		delay = 0f;
		teX = 0;
		fx = -1;
		fy = -1;
		fid = 0;
	}

	/// <summary>
	/// Shows clouds and tweens the camera to Y 218 over 2 seconds; on completion it hides the guide
	/// mask, closes the clouds and sets overEnter. Update calls it once, guarded by firstEnter.
	/// </summary>
	private void firstPurdah() {
		UICloud.instance.display();
		__go_camera.transform.DOLocalMoveY(218.0f,2.0f,false).OnComplete(() => {
			Guide.instance.__go_mask.SetActive(false);
			UICloud.instance.close();
			UIMain.instance.firstPurdah();
			instance.overEnter = true;
		});
	}

	private float lastDist = 0;

	public bool feedorplant = false;

	public entity.StoreVo storeCreate;
	public int useItemId = 0;

	public float updateDelay = 0.0f;

	private bool isCollect = false;
	
	private float followDelay = 0.0f;

	public int fid = 0;
	public int lastNX = 0;
	public int lastNY = 0;

	private void Update(){
			// Roughly once a second, while the farm's data is loaded (not in the frame after Util.Go),
			// timers for all buildings and any open panels are advanced; each panel is null-checked
			// because it may not exist yet.
			if(updateDelay > 1.0f && UserData.instance.obstruct != null) {
				updateDelay = 0.0f;
				foreach(string key in UserData.instance.BUILD.Keys) {
					UserData.instance.BUILD[key].update();
				}
				Factory.instance.update(false);
				if(SpeedUpConfirm.instance != null) {
					SpeedUpConfirm.instance.update();
				}
				if(SpeedUp.instance != null) {
					SpeedUp.instance.update();
				}
				if(Order.instance != null) {
					Order.instance.update();
				}
				if(Lottery.instance != null) {
					Lottery.instance.update();
				}
				if(dialog.Role.instance != null) {
					dialog.Role.instance.update();
				}
				if(UIBoat.instance != null) {
					UIBoat.instance.update();
				}
				if(UICrab.instance != null && UserData.instance.level >= 6) {
					UICrab.instance.update();
				}
				if(UIFish.instance != null && UserData.instance.level >= 6) {
					UIFish.instance.update();
				}
				if(BoatBerth.intsance != null) {
					BoatBerth.intsance.update();
				}
				if(MasterStoreList.instance != null) {
					foreach(int key in MasterStoreList.instance.itemList.Keys) {
						MasterStoreList.instance.itemList[key].update();
					}
				}

				// Built without zero padding, in year-month-day order.
				Util.TADAY = Util.RealTime.Year + "-" + Util.RealTime.Month + "-" + Util.RealTime.Day;

				if(UserData.instance != null) {
					bool landCleared = false;
					for(int i = 0; i < UserData.instance.obstruct.Count; i++) {
						// Entries are '|'-separated; when field 2 is 3 and the time since field 3
						// exceeds Conf.roleprice(700 + field 4).time, the entry resets to state 0
						// with the current time. If field 1 is under 5, the next entry becomes
						// field 1 plus 1 with state 1. For example "a|2|3|1000|1" at time 1500
						// with a limit of 400 becomes "a|2|0|1500", and the next entry becomes
						// "a|3|1|0". Only one entry changes per tick because of the break.
						string [] info = UserData.instance.obstruct[i].ToString().Split('|');
						try {
						if(int.Parse(info[2]) == 3 && Util.dt2time() - int.Parse(info[3]) > Conf.roleprice(700 + int.Parse(info[4])).time) {
							UserData.instance.obstruct[i] = info[0] + "|" + info[1] + "|" + 0 + "|" + Util.dt2time();
							if(int.Parse(info[1]) < 5) {
								UserData.instance.obstruct[i + 1] = info[0] + "|" + (int.Parse(info[1]) + 1) + "|" + 1 + "|0";
							}
							landCleared = true;
							break;
						}
						} catch(IndexOutOfRangeException) {
						
						}
					}
					if(landCleared) {
						Adorn.instance.refresh();
					}

					// Any task whose status is "2" turns on the new-task marker.
					bool taskCompleted = false;
					foreach(int key in UserData.instance.TASK.Keys) {
						if(UserData.instance.TASK[key]["status"].ToString().Equals("2")) {
							taskCompleted = true;
							break;
						}
					}

					UIMain.instance.__go_task_new.SetActive(taskCompleted);
				}
				// Integer Random.Range excludes the upper bound, so num is 1 to 9 and the refresh
				// has a one-in-nine chance per tick.
				int num=UnityEngine.Random.Range(1, 10);
				if(num==1&&Adorn.instance!=null){
					Adorn.instance.RefreshCoalGhost();
				}


				if(!firstEnter) {
					firstEnter = true;
					firstPurdah();
				}

				// followDelay counts ticks since the last touch; after more than 3 idle ticks in
				// move mode, the camera eases to 0.4 units above the moved building.
				if(isMove && oBuildId != null && !UITouchArea.IS_TOUCH && followDelay > 3) {
					__go_camera.transform.DOMove(UserData.instance.BUILD[oBuildId].go.transform.position + new Vector3(0,0.4f,0),1.0f,false);
				}

				if(UITouchArea.IS_TOUCH) {
					followDelay = 0.0f;
				}
				followDelay += 1;
			}
			updateDelay += Time.deltaTime;
			
			// 缩放相机
			if(UnityEngine.Input.touchCount == 2) {
				Vector2 touch0 = UnityEngine.Input.GetTouch(0).position;
				Vector2 touch1 = UnityEngine.Input.GetTouch(1).position;
				float newDist = Vector2.Distance(touch0, touch1);
				if(newDist > lastDist) {
					distance -= Vector2.Distance(UnityEngine.Input.GetTouch(0).deltaPosition,UnityEngine.Input.GetTouch(1).deltaPosition) / 200;
				} else {
					distance += Vector2.Distance(UnityEngine.Input.GetTouch(0).deltaPosition,UnityEngine.Input.GetTouch(1).deltaPosition) / 200;
				}
				if(distance > 1.5f) {
					distance = 1.5f;
				}
				if(distance < 0.5f) {
					distance = 0.5f;
				}
				__go_camera.GetComponent<Camera>().orthographicSize = distance;
				lastDist = newDist;
			}

			// 对话框开启时不能操作
			if(UIDialog.DIALOG_IS_OPEN) {
				return;
			}

			// 返回键：退出游戏
			if(UnityEngine.Input.GetKeyDown(KeyCode.Escape)) {
				UIDialog.instance.show("UI_DIALOG_LOGOUT");
			}


			if(isDown) {
				// 计算坐标
				Vector3 position = UICamera.currentCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
				
				// The pointer goes from world space into map-local space and is shifted by the map
				// offset before Util.getMouse turns it into a cell.
				Vector3 pos = __go_map.transform.InverseTransformPoint(position);
				
				px = pos.x - Const.MAP.OFFSET_X;
				py = pos.y - Const.MAP.OFFSET_Y;
				
				// 建筑和宠物都可以移动，这时要注意鼠标点到的是哪个建筑
				Vector2 vector = Util.getMouse(px,py);
				mx = (int) vector.x;
				my = (int) vector.y;

				// Off-grid frames return early and leave isFirst set, so the building is resolved
				// on the next on-grid frame.
				if(mx == -1 || my == -1) {
					return;
				}

				if(farm_feed_id > 0 && farm_build_id != null) {
					if(Const.Session.userId == Const.Session.viewId) {
						UserData.instance.BUILD[farm_build_id].feeding(farm_feed_id,mx,my);
					}
				} else if(crop_plant_id > 0 || harvest) {
					if(Const.Session.userId == Const.Session.viewId) {
						string bid = UserData.instance.TouchBuild(mx,my);
						if(bid != null) {
							int plantId = UserData.instance.BUILD[bid].args1;
							if(harvest && UserData.instance.BUILD[bid].collect()) {
								Sound.instance.Play("FarmHarvest");
								isCollect = true;
								Guide.instance.PlantCollect(plantId);
								Destroy(UserData.instance.BUILD[bid].go.transform.FindChild("plant").gameObject);
								Destroy(UserData.instance.BUILD[bid].go.transform.FindChild("tx").gameObject);
							} else {
								if(UserData.instance.BUILD[bid].plant(crop_plant_id)) {
									UserData.instance.SetEvent(6,crop_plant_id,1);
									Bubble.instance.refresh();
									Guide.instance.setPlant(crop_plant_id);
								}
							}
						}
					}
				} else {
					// 这里要克服点2次的问题
					if(isFirst) {
						// The building already in move mode wins when the cell lies in its w by h
						// footprint; x=10, y=5, w=2, h=2 covers cells 10 to 11 and 5 to 6.
						if(oBuildId != null && !oBuildId.Equals(string.Empty)) {
							BuildDataVo vo = UserData.instance.BUILD[oBuildId];
							if(mx >= vo.x && mx < (vo.x + vo.w) && my >= vo.y && my < (vo.y + vo.h)) {
								sBuildId = oBuildId;
							}
						}
						
						if(sBuildId == null || sBuildId.Equals(string.Empty)) {
							sBuildId = UserData.instance.TouchBuild(mx,my);
						}

						// Pressing a ripe plot (typeId 1, status 4) on one's own farm stops camera
						// dragging and turns on harvest, so the rest of the press harvests plots
						// it crosses.
						if(sBuildId != null && UserData.instance.BUILD[sBuildId].typeId == 1 && UserData.instance.BUILD[sBuildId].status == 4 && Const.Session.userId == Const.Session.viewId) {
							UITouchArea.instance.stopDrag();
							harvest = true;
							return;
						}

						if(sBuildId != null && !sBuildId.Equals(string.Empty) && !isMove) {
							UserData.instance.BUILD[sBuildId].flip();
						}
					}

					isFirst = false;

					delay += Time.deltaTime;
					// A long press starts move mode only on one's own farm, after 0.5 s, when
					// nothing is moving yet and the building's typeId is not 6.
					if(Const.Session.userId == Const.Session.viewId && sBuildId != null && !sBuildId.Equals(string.Empty) && delay > 0.5f && !isMove && UserData.instance.BUILD[sBuildId].typeId != 6) {
						UserData.instance.BUILD[sBuildId].unflip();
						// 只有达到权限时才能移动建筑
						if(UserData.instance.level <= 5) {
							return;
						}
						if(Mathf.Abs(__go_camera.transform.localPosition.x - sx) < 3.0f && Mathf.Abs(__go_camera.transform.localPosition.y - sy) < 3.0f) {
							Debug.Log("name: " + UserData.instance.BUILD[sBuildId].name + " - " + sBuildId);

							oBuildId = sBuildId;
							__ui_move_bar.show(UserData.instance.BUILD[sBuildId],"UI_MOVE_BAR_MOVE");
							isMove = true;
							// 移动建筑时不触发点击
							instance.Collider2D(false,true);
						}
					}
				}
			}

			// While the press stays on the moved building, beginMove recomputes its position each
			// frame.
			if(isDown && isMove && sBuildId != null && !sBuildId.Equals(string.Empty) && sBuildId.Equals(oBuildId)) {
				if(UserData.instance.level <= 5) {
					return;
				}
				beginMove();
			}

			// A pending collider press becomes the selection and re-arms the press, with a new
			// camera start position for the tap test.
			if((sBuildId == null && (fid > 0) || (isMove && fid > 0))) {
				mx = fx;
				my = fy;
				isDown = true;
				sBuildId = fid.ToString();
				if(!isMove) {
					UserData.instance.BUILD[sBuildId].flip();
				}
				sx = __go_camera.transform.localPosition.x;
				sy = __go_camera.transform.localPosition.y;
			}
	}

	/// <summary>
	/// Casts a 2D ray with zero direction at the pointer's viewport coordinates; on any hit the
	/// press is ignored. Otherwise the cell and id are stored for the next Update.
	/// </summary>
	private void setCollider(int x,int y,int id) {
		Vector2 CameraDirection = Vector2.zero;
	    //仅对位移信息进行转换，并不支持方向的转换，所以接受到的就是摄像机位移信息  
		
	    Vector2 v = (Vector2)instance.__go_camera.ScreenToViewportPoint(UnityEngine.Input.mousePosition);  
		if(Physics2D.Raycast(v, CameraDirection)) {
			//如果使用的是ugui 这个时候会击中ugui 返回
			 Debug.Log("this click is ugui..");
			return;
		}
		fx = x;
		fy = y;
		fid = id;
	}
	
	// 当建筑物处于移动状态又trigger开启时不能操作建筑物
	public void unCollider() {
		if(instance.fid > 0 && !isMove) {
			instance.fid = 0;
			instance.isDown = false;
			if(instance.sBuildId != null && UserData.instance.BUILD.ContainsKey(instance.sBuildId)) {
				UserData.instance.BUILD[instance.sBuildId].unflip();
			}
		}
	}

	/// <summary>
	/// state turns the drag-camera script on each collider on or off. In move mode only the moved
	/// building's collider stays enabled; for id "-1" no key matches, so all are disabled. Outside
	/// move mode each collider gets useMove. Destroyed entries are gathered and removed after the
	/// loop, since a dictionary cannot change while it is being enumerated.
	/// </summary>
	public void Collider2D(bool state,bool useMove) {
		try {
		List<int> keys = new List<int>();
		foreach(int key in buildCollider2D.Keys) {
			if(buildCollider2D[key] != null) {
				buildCollider2D[key].GetComponent<UIDragCamera>().enabled = state;
				if(isMove && oBuildId != null) {
					if(int.Parse(oBuildId) == key) {
						buildCollider2D[key].enabled=true;
					}else{
						buildCollider2D[key].enabled=false;
					}
				} else {
					buildCollider2D[key].enabled = useMove;
				}
			} else {
				keys.Add(key);
			}
		}

		for(int i = 0; i < keys.Count; i++) {
			buildCollider2D.Remove(keys[i]);
		}
		} catch(MissingReferenceException e) {
			Debug.LogWarning("e : " + e);
		}
	}

	// 开始移动建筑物
	private void beginMove() {
		UITouchArea.instance.stopDrag();
		
		if(teX == 0) {
			teX = mx;
			teY = my;
		}
		int nx = (mx - teX);
		int ny = (my - teY);
	
		moveToX = UserData.instance.BUILD[oBuildId].x + nx;
		moveToY = UserData.instance.BUILD[oBuildId].y + ny;
		
		Vector3 vector = UserData.instance.BUILD[oBuildId].move(nx,ny);
		// The move bar sits 32 units below the building's new position at z -150.
		__ui_move_bar.setPosition(moveToX,moveToY,new Vector3(vector.x,vector.y - 32,-150.0f));
		
		// 移动建筑时不触发点击
		instance.Collider2D(false,true);
	}
	
	// 创建建筑
	public void create(StoreVo store) {
		storeCreate = store;
		BuildVo build = Conf.build(store.itemId);
		float x = __go_camera.transform.localPosition.x - Const.MAP.OFFSET_X;
		float y = __go_camera.transform.localPosition.y - Const.MAP.OFFSET_Y;
		Vector2 vv = Util.getMouse(x,y);
		if(vv.x <= 0) {
				vv.x = 20;
		}
		if(vv.y <= 0) {
				vv.y = 6;
		}
			if(store.itemId == 4001){
				vv.x=13;
				vv.y=3;
			}
			if(store.itemId == 4002){
				vv.x=12;
				vv.y=6;
			}
			if(store.itemId == 3001){
				vv.x=20;
				vv.y=11;
			}
			if(store.itemId == 3002){
				vv.x=11;
				vv.y=11;
			}
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==4)
		{
				vv.x=22;
				vv.y = 2;
			}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==5)
		{
				vv.x=21;
				vv.y = 2;
			}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==6)
		{
				vv.x=22;
				vv.y = 1;
			}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==7)
		{
				vv.x=21;
				vv.y = 1;
			}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==8)
		{
				vv.x=20;
				vv.y = 2;
			}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==9)
		{
			vv.x=19;
			vv.y = 2;
		}
			
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==10)
		{
				vv.x=20;
				vv.y = 1;
			}
		if(store.itemId==1001&&UserData.instance.buildNum(1001)==11)
		{
				vv.x=19;
				vv.y = 1;
			}
			
		oBuildId = "-1";
		oBuildX = (int)vv.x;
		oBuildY = (int)vv.y;
		moveToX = (int)vv.x;
		moveToY = (int)vv.y;

		if(store.itemId==1001&&UserData.instance.buildNum(1001) > 11) {
			if(lastNX > 0) {
				oBuildX = lastNX;
				moveToX = lastNX;
			}
			if(lastNY > 0) {
				oBuildY = lastNY;
				moveToY = lastNY;
			}
		}
		
		string args = "";
		if(build.typeId == 4) {
			// A pipe-separated record for the new building; typeId 4 gets 3 and an object of empty
			// arrays in the later fields, while other types get 0 and "[]".
			args = store.itemId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|3|" + "{\"learn\":[],\"work\":[],\"complete\":[],\"helper\":[]}|" + Util.dt2time();
		} else {
			args = store.itemId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|0|" + "[]|" + Util.dt2time();
		}
		BuildDataVo vo = new BuildDataVo(oBuildId,args);
		// Only one unplaced building exists at a time, since id "-1" replaces any earlier one.
		if(UserData.instance.BUILD.ContainsKey(oBuildId)) {
			UserData.instance.BUILD[oBuildId] = vo;
		} else {
			UserData.instance.BUILD.Add(oBuildId,vo);
		}
		setting (vo);

		__ui_move_bar.show(vo,"UI_MOVE_BAR_CREATE");
		isMove = true;
		
			// teX is 0 after the last press, so this call anchors on the current cell and only
			// places the move bar.
			beginMove();
			vv = UserData.instance.BUILD[oBuildId].go.transform.position + new Vector3(0,0.4f,0);
			__go_camera.transform.DOMove(vv,1.0f,false);
	}

	/// <summary>
	/// Works like create, but uses buildId for the record and its type, has no fixed cells, stores
	/// the item in useItemId and opens the bar in its use mode.
	/// </summary>
	public void useAdorn(int itemId,int buildId) {
		useItemId = itemId;
		BuildVo build = Conf.build(buildId);
		
		float x = __go_camera.transform.localPosition.x - Const.MAP.OFFSET_X;
		float y = __go_camera.transform.localPosition.y - Const.MAP.OFFSET_Y;
		Vector2 vv = Util.getMouse(x,y);
		if(vv.x <= 0) {
			vv.x = 20;
		}
		if(vv.y <= 0) {
			vv.y = 6;
		}
		 
		oBuildId = "-1";
		oBuildX = (int)vv.x;
		oBuildY = (int)vv.y;
		moveToX = (int)vv.x;
		moveToY = (int)vv.y;
		
		string args = "";
		if(build.typeId == 4) {
			args = buildId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|3|" + "{\"learn\":[],\"work\":[],\"complete\":[],\"helper\":[]}|" + Util.dt2time();
		} else {
			args = buildId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|0|" + "[]|" + Util.dt2time();
		}
		BuildDataVo vo = new BuildDataVo(oBuildId,args);
		if(UserData.instance.BUILD.ContainsKey(oBuildId)) {
			UserData.instance.BUILD[oBuildId] = vo;
		} else {
			UserData.instance.BUILD.Add(oBuildId,vo);
		}
		setting (vo);
		
		__ui_move_bar.show(vo,"UI_MOVE_BAR_USE");
		isMove = true;
		
		beginMove();
		vv = UserData.instance.BUILD[oBuildId].go.transform.position + new Vector3(0,0.4f,0);
		__go_camera.transform.DOMove(vv,1.0f,false);
	}

	/// <summary>
	/// args is '_'-separated. Prefixes other than "a" and "c" need a bridge status of 2, field 2
	/// equal to "3" opens speed-up with field 3, and anything else opens the extend tips with
	/// fields 0 and 1.
	/// </summary>
	private void evt_expand_land(string args) {
		string [] info = args.Split('_');
		if(info[0] != "a" && info[0] != "c" && int.Parse(UserData.instance.bridge["status"].ToString()) != 2) {
			return;
		}
		if(info[2] == "3") {
			UIDialog.instance.show("UI_DIALOG_SPEED_UP");
			SpeedUp.instance.setDataByOther(1,int.Parse(info[3]),info);
			return;
		}
		UIDialog.instance.show("UI_DIALOG_TIPS_EXTEND");
		TipsExtend.instance.setData(info[0],int.Parse(info[1]));
	}

	/// <summary>
	/// Destroys the building's current object and builds it again from its data.
	/// </summary>
	public void doCreate(BuildDataVo vo) {
		Destroy(vo.go);
		setting(vo);
	}
	
	// 设置建筑物
	private void setting(BuildDataVo vo) {
		// Position comes from the cell and the w by h footprint.
		Vector3 vector = Util.GridPoint(vo.x,vo.y,vo.w,vo.h);
		// Types 2, 3, 4 and 6 load prefabs from Builds/Production under "shu", "farm" or "build".
		// Type 6 always uses "zhucheng_1", and a type 4 with status 0 uses "jianzaozhong".
		if(vo.typeId == 2 || vo.typeId == 3 || vo.typeId == 4 || vo.typeId == 6) {
			string squence = "build";
			switch(vo.typeId) {
			case 2: 
				squence = "shu";
				break;
			case 3: 
				squence = "farm";
				break;
			default:
				squence = "build";
				break;
			}
			string icon = vo.icon;
			if(vo.typeId == 6) {
				icon = "zhucheng_1";
			} else if(vo.typeId == 4) {
				if(vo.status == 0) {
					icon = "jianzaozhong";
				}
			}


			string path =  "Builds/Production/" + squence + "/" + icon;
			GameObject go = null;
			try {
				// A missing prefab makes Instantiate throw ArgumentException, which the catch
				// below logs with the path.
				go = Instantiate(Resources.Load(path,typeof(GameObject))) as GameObject;
				go.name = icon + "-x" + vo.x + "y" + vo.y;
				vo.go = go;

				go.transform.SetParent(transform);
				go.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
					go.transform.localPosition = vector;
				
				// Only types 2, 4 and 6 get press colliders; each press records this building
				// through setCollider.
				if(vo.typeId == 2 || vo.typeId == 4 || vo.typeId == 6) {
					BoxCollider2D collider2d = null;
					if(vo.typeId == 2) {
					collider2d = go.transform.FindChild("Background").GetComponent<BoxCollider2D>();
					} else if(vo.typeId == 4 || vo.typeId == 6) {
					collider2d = go.transform.FindChild("Donghua").GetComponent<BoxCollider2D>();
					}
					if(collider2d != null) {
						if(!buildCollider2D.ContainsKey(vo.id)) {
							buildCollider2D.Add(vo.id,collider2d);
						} else {
							buildCollider2D[vo.id] = collider2d;
						}

						UIDragCamera dragCamera = collider2d.gameObject.AddComponent<UIDragCamera>();
						dragCamera.draggableCamera = instance.__go_camera.GetComponent<UIDraggableCamera>();
						UIEventListener.Get(collider2d.gameObject).onPress = (GameObject gos,bool state) => {
							if(state) {
								setCollider(vo.x,vo.y,vo.id);
							}
						};
					}
				}

				vo.init();

				if(vo.staticId >= 6001 && vo.staticId <= 6005) {
					master = vo.staticId - 6000;
					if(instance.master == 1) {
						go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>().AnimationName = "z_zhujianzhu";
					} else {
						go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>().AnimationName = "z_zhujianzhu" + instance.master;
					}
					go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>().Reset();
				}
				if(vo.typeId == 3 && vo.getIsPetFeed()) {
					farmpets.Add(vo.id);
				}
			} catch(ArgumentException e) {
				Debug.LogWarning("e: " + e + " - " + path);
			}
		} else if(vo.typeId == 5) {
			// Type 5 decorations go under an empty parent so the loaded prefab can sit at its
			// origin.
			GameObject parent = new GameObject();
			vo.go = parent;
			parent.name = "widget_" + vo.icon + "-x" + vo.x + "y" + vo.y;
			parent.transform.SetParent(transform);
			Util.o(parent).pos(vector.x, vector.y, vector.z);
			Util.o(parent).scale(1.0f, 1.0f, 1.0f);
		
			string path =  "Builds/Decoration/" + vo.icon;
			GameObject go = null;
			string pos = vo.x + "_" + vo.y;
			if(!UserData.instance.ADORN.ContainsKey(pos)) {
				UserData.instance.ADORN.Add(pos,vo);
			}
			try {
				go = Instantiate(Resources.Load(path,typeof(GameObject))) as GameObject;
				go.name = "Build";
				go.SetActive(true);
				go.transform.SetParent(parent.transform);
				Util.o(go).pos(0, 0, 0);
				Util.o(go).scale(1.0f, 1.0f, 1.0f);
				
				vo.rotate();

				// When continuous is 2, the extension pieces are shown toward any building with
				// the same staticId one cell to the right or above, and the parent is moved back
				// 0.5 in z.
				if(vo.continuous == 2) {
					try {
						if(getNeighbour(vo.x + 1,vo.y,vo.staticId) != null) {
							go.transform.FindChild("Background1").gameObject.SetActive(true);
						}
						if(getNeighbour(vo.x,vo.y + 1,vo.staticId) != null) {
							go.transform.FindChild("Background2").gameObject.SetActive(true);
						}
					} catch(NullReferenceException e) {
						Debug.LogWarning("e : " + e);
					}

					parent.transform.localPosition += new Vector3(0,0,0.5f);
				}
			} catch(ArgumentException e) {
				Debug.LogWarning("e: " + e);
			}
		} else if(vo.typeId == 1) {
			// Type 1 plots clone the __go_adorn sprite at scale 100 and 5 units back in z, and set
			// status to 3 once added.
			GameObject plant = new GameObject();
			vo.go = plant;
			plant.name = "plant_" + vo.icon + "-x" + vo.x+ "y" + vo.y;;
			plant.transform.SetParent(transform);
			Util.o(plant).pos(vector.x, vector.y, vector.z+5.0f);
			Util.o(plant).scale(1.0f, 1.0f, 1.0f);

			GameObject go = Instantiate(__go_adorn) as GameObject;
			go.SetActive(true);
			common.Atlas.setName(go.GetComponent<SpriteRenderer>(),vo.icon);
			go.name = "Build";
			go.SetActive(true);
			go.transform.SetParent(plant.transform);
			Util.o(go).pos(0, 0, 0);
			Util.o(go).scale(100.0f, 100.0f, 100.0f);
			if(vo.args1 > 0 && vo.status == 3 && !farmland.Contains(vo.args1)) {
				farmland.Add(vo.args1);
			}
			vo.status = 3;
		}
	}

	/// <summary>
	/// Returns the key of the first building found at this cell with this staticId, or null when
	/// there is none.
	/// </summary>
	public string getNeighbour(int x,int y,int staticId) {
		foreach(string key in UserData.instance.BUILD.Keys) {
			if(UserData.instance.BUILD[key].x == x && UserData.instance.BUILD[key].y == y && UserData.instance.BUILD[key].staticId == staticId) {
				return key;
			}
		}
		return null;
	}
}
