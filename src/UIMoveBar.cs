/*
 * Shows a floating button bar over a building while it is placed, moved or placed from an item,
 * and tracks the cell it is dragged to. show records the building's key and its starting cell (ox,
 * oy), draws a footprint grid and lays out the buttons. setPosition is then called as the building
 * is dragged: it tints the grid when UserData reports a collision and toggles the joining pieces
 * of continuous == 2 buildings. Submit, cancel and take-back close the session, and reset or
 * tkback clears Build.instance.oBuildId as they finish.
 */
using UnityEngine;
using System.Collections.Generic;
using entity;

public class UIMoveBar : MonoBehaviour {

	/// <summary>
	/// Mode strings for show: CREATE and USE place a new entry that cancel deletes, while MOVE
	/// relocates an existing one.
	/// </summary>
	public const string MOVE = "UI_MOVE_BAR_MOVE";
	public const string CREATE = "UI_MOVE_BAR_CREATE";
	public const string USE = "UI_MOVE_BAR_USE";

	public static UIMoveBar instance = null;

	public GameObject __go_adorn, __go_focus, __btn_submit, __btn_cancel, __btn_rotate, __btn_tkback;

	//------
	private Vector3 position;
	/// <summary>
	/// ox and oy hold the building's cell when show ran, and cancel writes them back.
	/// </summary>
	private int typeId = 0;
	public int ox;
	public int oy;
	/// <summary>
	/// Last cell handled by setPosition; -1 makes the next call recompute even if the cell has not
	/// changed.
	/// </summary>
	private float lastX = -1;
	private float lastY = -1;

	private string mode;
	/// <summary>
	/// Key of the building in UserData.instance.BUILD, stored as a string because the dictionary is
	/// keyed by strings.
	/// </summary>
	private string sBuildId;

	/// <summary>
	/// Result of the latest collision test in setPosition; submit refuses to place while it is
	/// true.
	/// </summary>
	private bool isCollideState = false;
	
	void Awake(){
		instance = this;

		UIEventListener.Get (__btn_submit).onClick = evt_move_submit;
		UIEventListener.Get (__btn_cancel).onClick = evt_move_cancel;
		UIEventListener.Get (__btn_rotate).onClick = evt_move_rotate;
		UIEventListener.Get (__btn_tkback).onClick = evt_move_tkback;
	}

	/// <summary>
	/// Starts a session for vo and arranges the buttons by mode and typeId; the later layout step
	/// overrides the earlier one.
	/// </summary>
	public void show(BuildDataVo vo, string _mode){
		mode = _mode;
		sBuildId = vo.id.ToString();
		position = vo.position;
		typeId = vo.typeId;
		ox = vo.x;
		oy = vo.y;
		lastX = -1;
		lastY = -1;
		gameObject.SetActive (true);

		drawGrid( vo );
		vo.blink();

		Transform t1 = __btn_submit.transform;
		Transform t2 = __btn_cancel.transform;
		Transform t3 = __btn_rotate.transform;
		Transform t4 = __btn_tkback.transform;
		t3.gameObject.SetActive(true);
		t4.gameObject.SetActive(true);


		// Default layout has submit, cancel and rotate 90 apart; the take-back button starts
		// visible and is hidden below unless kept.
		t1.localPosition = new Vector3(-90, 0, 0);
		t2.localPosition = new Vector3(0, 0, 0);
		t3.localPosition = new Vector3(90, 0, 0);

		// Take-back stays only for typeId 5 in a mode other than CREATE or USE, and then four
		// buttons sit 100 apart, from -150 to 150.
		if (typeId != 5 || mode.Equals(CREATE) || mode.Equals(USE)){
			t4.gameObject.SetActive(false);
		}else{
			t1.localPosition = new Vector3(-150, 0, 0);
			t2.localPosition = new Vector3(-50, 0, 0);
			t3.localPosition = new Vector3(50, 0, 0);
			t4.localPosition = new Vector3(150, 0, 0);
		}

		// Rotate is dropped for typeId 1, 2 and 3 and for continuous == 2 buildings, leaving
		// submit and cancel at -60 and 60.
		if ( typeId == 2 || typeId == 1 || typeId == 3 || vo.continuous == 2){
			t3.gameObject.SetActive(false);
			t1.localPosition = new Vector3(-60, 0, 0);
			t2.localPosition = new Vector3(60, 0, 0);
		}

		Debug.Log ("typeId:" + typeId);
		if (typeId == 1){
			Build.instance.__go_adorn_light.transform.localPosition = vo.go.transform.localPosition;
		}

		// The bar sits 32 units above the building and at z -150.
		this.transform.localPosition = new Vector3 (position.x, position.y + 32, -150);

		// Reuses or adds a TweenScale so each show pops the bar from half size to full in 0.2 s;
		// ResetToBeginning restarts it.
		TweenScale twsc = GetComponent<TweenScale> ();
		if (twsc == null) {
			twsc = gameObject.AddComponent <TweenScale>();
		}
		twsc.from = new Vector3 (0.5f, 0.5f, 0.5f);
		twsc.to = new Vector3 (1f, 1f, 1f);
		twsc.duration = 0.2f;
		twsc.enabled = true;
		twsc.ResetToBeginning ();
	}
	
	/// <summary>
	/// The bar and grid follow pos on every call, but neighbour, light and collision work runs only
	/// when the cell differs from lastX/lastY.
	/// </summary>
	public void setPosition(int moveToX, int moveToY, Vector3 pos){

		transform.localPosition = pos;
		__go_focus.transform.localPosition = pos;

		if (lastX != moveToX || lastY != moveToY) {

			BuildDataVo vo = UserData.instance.BUILD[sBuildId];
			// Background1 to 4 face the +x, +y, -y and -x sides; each shows when a building with
			// the same staticId is there, except at the start cell. Example: starting at (5,5) and
			// dragged to (4,5), the +x cell is (5,5), so Background1 stays hidden.
			if (vo.continuous == 2){
				if (Build.instance.getNeighbour(moveToX + 1, moveToY, vo.staticId) != null && (moveToX+1 != ox || moveToY != oy)){
					vo.go.transform.FindChild("Build/Background1").gameObject.SetActive(true);
				}else{
					vo.go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
				}
				if (Build.instance.getNeighbour(moveToX, moveToY + 1, vo.staticId) != null && (moveToX != ox || moveToY+1 != oy)){
					vo.go.transform.FindChild("Build/Background2").gameObject.SetActive(true);
				}else{
					vo.go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
				}
				if (Build.instance.getNeighbour(moveToX, moveToY - 1, vo.staticId) != null && (moveToX != ox || moveToY-1 != oy)){
					vo.go.transform.FindChild("Build/Background3").gameObject.SetActive(true);
				}else{
					vo.go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
				}
				if (Build.instance.getNeighbour(moveToX - 1, moveToY, vo.staticId) != null && (moveToX-1 != ox || moveToY != oy)){
					vo.go.transform.FindChild("Build/Background4").gameObject.SetActive(true);
				}else{
					vo.go.transform.FindChild("Build/Background4").gameObject.SetActive(false);
				}
				
				// Once off the start cell, the old neighbours hide the piece that faced it: +x
				// neighbour Background4, +y Background3, -y Background2, -x Background1.
				if (ox!=moveToX || oy!=moveToY){
					string bid1 = Build.instance.getNeighbour(ox + 1, oy, vo.staticId);
					string bid2 = Build.instance.getNeighbour(ox, oy + 1, vo.staticId);
					string bid3 = Build.instance.getNeighbour(ox, oy - 1, vo.staticId);
					string bid4 = Build.instance.getNeighbour(ox - 1, oy, vo.staticId);

					if (bid1 != null){
						UserData.instance.BUILD[bid1].go.transform.FindChild("Build/Background4").gameObject.SetActive(false);
					}
					if (bid2 != null){
						UserData.instance.BUILD[bid2].go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
					}
					if (bid3 != null){
						UserData.instance.BUILD[bid3].go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
					}
					if (bid4 != null){
						UserData.instance.BUILD[bid4].go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
					}
				}
			}

			SpriteRenderer[] srs = __go_focus.GetComponentsInChildren<SpriteRenderer>();

			if (vo.typeId == 1){
				Build.instance.__go_adorn_light.transform.localPosition = UserData.instance.BUILD[sBuildId].go.transform.localPosition;
			}

			// isCollide tests the w by h footprint at the new cell, passing the building's own id;
			// the result sets isCollideState and the grid colour.
			if ( UserData.instance.isCollide (moveToX, moveToY, vo.w, vo.h, vo.id) ){
				isCollideState = true;
				for(int i=0,size=srs.Length;i<size;i++){
					srs[i].color = new Color(255.0f,0.0f,0.0f,255.0f);
				}
			}else{
				isCollideState = false;
				for(int i=0,size=srs.Length;i<size;i++){
					srs[i].color = new Color(1.0f,1.0f,1.0f,1.0f);
				}
			}
		}

		lastX = moveToX;
		lastY = moveToY;

	}
	
	/// <summary>
	/// Builds one tile per footprint cell after clearing the old ones, in an isometric layout: x =
	/// j*64 - i*64, y = i*32 + j*32 + 32. Example: a 2 by 1 building gets tiles at (0,32) and
	/// (-64,64).
	/// </summary>
	void drawGrid(BuildDataVo vo){
		clearGird ();
		for(int i=0;i<vo.w;i++){
			for(int j=0;j<vo.h;j++){
				GameObject go = Instantiate (__go_adorn) as GameObject;
				common.Atlas.setName( go.GetComponent <SpriteRenderer>(),"Dibiaogezi");
				go.name = "x"+i+"y"+j;
				go.transform.SetParent(__go_focus.transform);
				Util.o(go).pos(j*64-i*64,i*32+j*32+32,-2);
				Util.o(go).scale(100,100,1);
			}
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
	/// runs.
	/// </summary>
	void clearGird(){
		for(int i=0;i<__go_focus.transform.childCount;i++){
			Destroy (__go_focus.transform.GetChild (i).gameObject);
		}
	}

	/// <summary>
	/// CREATE and USE need a free cell; CREATE also checks the price against gold for priceType 3
	/// and diamonds for priceType 2, then commits only if consume reports success in its callback.
	/// </summary>
	private void evt_move_submit(GameObject go){

		if (mode.Equals (CREATE) || mode.Equals (USE)) {

			if (isCollideState){
				UIDialog.instance.tips("该位置无法放置物体");
				return ;
			}


			if (mode.Equals(CREATE)){
				int priceType = Build.instance.storeCreate.priceType;
				int price = Build.instance.storeCreate.price;

				if (priceType == 3 && UserData.instance.gold < price) {
					UIDialog.instance.tips("您的金币不足哟。");
					return;
				}
				
				if (priceType == 2 && UserData.instance.diamond < price) {
					UIDialog.instance.tips("您的钻石不足哟。");
					return;
				}
				
				UserData.instance.consume(priceType, price, delegate(bool status){
					if ( status ){

						doSumbmit( );
						doRefresh( );

						//判断是否有下一个扩地
						if (Build.instance.storeCreate.itemId == 1001 && ((UserData.instance.level * 2 + 2) > UserData.instance.buildNum(Build.instance.storeCreate.itemId))){

							// doRefresh does not touch lastX/lastY, so they still hold the cell
							// just placed; the next placement starts one cell toward -x, and
							// (20,1) becomes (22,2). The limit is level * 2 + 2, e.g. 8 at level
							// 3.
							Build.instance.lastNX = (int)lastX - 1;
							Build.instance.lastNY = (int)lastY;

							if (Build.instance.lastNX == 20 && Build.instance.lastNY == 1){
								Build.instance.lastNX = 22;
								Build.instance.lastNY = 2;
							}

							lastX = -1;
							lastY = -1;

							Build.instance.create(Build.instance.storeCreate);

						}

					}
					
				});
			}else{

				doSumbmit( );
				doRefresh( );

			}
		}else if (mode.Equals(MOVE)){

			// A move has no cost, so once the cell is free it is kept by ending the session.
			if (isCollideState){
				UIDialog.instance.tips("该位置无法放置物体");
				return ;
			}

			doRefresh();
		}




	}



	/// <summary>
	/// Moves the entry at the "-1" key to key buildCount after the increment, e.g. 12 becomes "13",
	/// and sets its id to match. oBuildId is pointed at it so that reset can find it.
	/// </summary>
	void doSumbmit(){

		UserData.instance.buildCount++;
		
		string newId = UserData.instance.buildCount.ToString ();
		UserData.instance.BUILD.Add (newId, UserData.instance.BUILD ["-1"]);
		UserData.instance.BUILD [newId].id = int.Parse (newId);
		
		UserData.instance.BUILD.Remove ("-1");

		Build.instance.oBuildId = newId;
		
		
		// A typeId 2 building gets status 3 and the current time as etime.
		if (UserData.instance.BUILD [newId].typeId == 2) {
			UserData.instance.BUILD [newId].status = 3;
			UserData.instance.BUILD [newId].etime = Util.dt2time ();
		}
		
		
		if (mode.Equals (CREATE)) {

			// A typeId 4 building whose config has ctime > 0 starts building at once: status 0,
			// ctime now, then doCreate and a worker assignment.
			if (UserData.instance.BUILD [newId].typeId == 4 && Conf.build(UserData.instance.BUILD [newId].staticId).ctime > 0){
				UserData.instance.BUILD [newId].status = 0;
				UserData.instance.BUILD [newId].ctime = Util.dt2time ();
				Build.instance.doCreate(UserData.instance.BUILD [newId]);
				Worker.instance.labour(UserData.instance.BUILD [newId], 3);
			}

			// Records the purchase as a statistics event made of the staticId, typeId, price and
			// price type.
			Util.Statistics("_DATA_EYE_ITEM_", "B" +UserData.instance.BUILD [newId].staticId
			                +"|B"+ UserData.instance.BUILD [newId].typeId
			                +"|1|"+Build.instance.storeCreate.price
			                +"|"+Build.instance.storeCreate.priceType
			                +"|0");
		}
		
		if (mode.Equals (USE)) {
			// USE takes one of Build.instance.useItemId from the inventory.
			UserData.instance.addItem (Build.instance.useItemId, -1);
		}
		
		Guide.instance.MoveBarSubmit();

		// For each building key, event 3 is set with that building's staticId and count, and event
		// 4 with the new building's, again on each pass.
		foreach (string key in UserData.instance.BUILD.Keys) {
			UserData.instance.SetEvent(3, UserData.instance.BUILD [key].staticId, UserData.instance.buildNum(UserData.instance.BUILD [key].staticId));
			UserData.instance.SetEvent(4, UserData.instance.BUILD [newId].staticId, UserData.instance.buildNum(UserData.instance.BUILD [newId].staticId));
		}

	}

	/// <summary>
	/// reset clears oBuildId, so anything that needs the building must run before this; pathfinding
	/// and colliders are refreshed after the building is in its final cell.
	/// </summary>
	void doRefresh(){

		clearGird ();
		reset ();
		Worker.instance.refreshAStar ();
		Build.instance.Collider2D (true,true);
	}

	/// <summary>
	/// Writes ox/oy back first so that reset snaps the building to its start cell. For CREATE and
	/// USE, the entry is then destroyed and removed, and CREATE reopens the shop dialog.
	/// </summary>
	private void evt_move_cancel(GameObject go){

		BuildDataVo vo = UserData.instance.BUILD [Build.instance.oBuildId];
		vo.x = ox;
		vo.y = oy;
		
		clearGird ();
		reset ();
		
		if (mode.Equals (CREATE)) {
			Destroy (UserData.instance.BUILD [sBuildId].go);
			UserData.instance.BUILD.Remove (sBuildId);
			UIDialog.instance.show("UI_DIALOG_SHOP");
		}
		
		if (mode.Equals (USE)) {
			Destroy (UserData.instance.BUILD [sBuildId].go);
			UserData.instance.BUILD.Remove (sBuildId);
		}

		// After moving back to ox/oy, the joining pieces are worked out again from the original
		// neighbours; a moved building's old neighbours show again the pieces the drag hid.
		if (vo.continuous == 2){
			if (Build.instance.getNeighbour(ox + 1, oy, vo.staticId) != null){
				vo.go.transform.FindChild("Build/Background1").gameObject.SetActive(true);
				if (mode.Equals (MOVE)){
					UserData.instance.BUILD[Build.instance.getNeighbour(ox + 1, oy, vo.staticId)].go.transform.FindChild("Build/Background4").gameObject.SetActive(true);
				}
			}else{
				vo.go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
			}
			if (Build.instance.getNeighbour(ox, oy + 1, vo.staticId) != null){
				vo.go.transform.FindChild("Build/Background2").gameObject.SetActive(true);
				if (mode.Equals (MOVE)){
					UserData.instance.BUILD[Build.instance.getNeighbour(ox, oy + 1, vo.staticId)].go.transform.FindChild("Build/Background3").gameObject.SetActive(true);
				}
			}else{
				vo.go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
			}
			if (Build.instance.getNeighbour(ox, oy - 1, vo.staticId) != null){
				vo.go.transform.FindChild("Build/Background3").gameObject.SetActive(true);
				if (mode.Equals (MOVE)){
					UserData.instance.BUILD[Build.instance.getNeighbour(ox, oy - 1, vo.staticId)].go.transform.FindChild("Build/Background2").gameObject.SetActive(true);
				}
			}else{
				vo.go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
			}
			if (Build.instance.getNeighbour(ox - 1, oy, vo.staticId) != null){
				vo.go.transform.FindChild("Build/Background4").gameObject.SetActive(true);
				if (mode.Equals (MOVE)){
					UserData.instance.BUILD[Build.instance.getNeighbour(ox - 1, oy, vo.staticId)].go.transform.FindChild("Build/Background1").gameObject.SetActive(true);
				}
			}else{
				vo.go.transform.FindChild("Build/Background4").gameObject.SetActive(false);	
			}
		}

		// The guide is notified, and colliders are switched back on for the whole map.
		Guide.instance.MoveBarCancel();
		Build.instance.Collider2D (true,true);
	}

	/// <summary>
	/// Flips angle between 1 and 2; any other stored value becomes 1.
	/// </summary>
	private void evt_move_rotate(GameObject go){
		int angle = UserData.instance.BUILD [sBuildId].angle;
		UserData.instance.BUILD [sBuildId].angle = (angle == 1 ? 2 : 1);
		UserData.instance.BUILD [sBuildId].rotate ();
	}

	/// <summary>
	/// Gives back one of the first item with typeId 2 whose buildId is this building's staticId;
	/// the building is removed even if no item matches.
	/// </summary>
	private void evt_move_tkback(GameObject go){
		Dictionary<int, ItemVo> items = ItemVo.list;
		foreach (int id in items.Keys) {
			if (items[id].typeId == 2 && 
			    items[id].buildId == UserData.instance.BUILD [Build.instance.oBuildId].staticId){
				UserData.instance.addItem(id,1);
				break;
			}
		}
		
		Destroy (UserData.instance.BUILD [Build.instance.oBuildId].go);
		UserData.instance.BUILD.Remove (Build.instance.oBuildId);
		clearGird ();
		Build.instance.isMove = false;
		Build.instance.oBuildId = null;
		gameObject.SetActive (false);
		
		Build.instance.Collider2D (true,true);
	}

	/// <summary>
	/// Ends the session: unblinks the building and snaps it to the grid point of its current x, y.
	/// For typeId 1, it sets z 5 further and parks the light at (-3000, -3000), then clears the
	/// move state and hides the bar.
	/// </summary>
	private void reset(){
		BuildDataVo vo = UserData.instance.BUILD [Build.instance.oBuildId];
		vo.unblink ();
		Vector3 pos = Util.GridPoint (vo.x, vo.y, vo.w, vo.h);
		if (vo.typeId == 1){
			pos += new Vector3(0,0,5);
			Build.instance.__go_adorn_light.transform.localPosition = new Vector3(-3000, -3000, 0);
		}
		UserData.instance.BUILD [Build.instance.oBuildId].go.transform.localPosition = pos;
		UserData.instance.BUILD [Build.instance.oBuildId].position = pos;

		Build.instance.isMove = false;
		Build.instance.oBuildId = null;
		gameObject.SetActive (false);

	}


}
