/*
 * Keeps the walk grid and the pool of worker roles, and hands the nearest idle role to building,
 * market, planting and feeding jobs. A coroutine rebuilds the Node grid from bridge status, flower
 * obstacles and buildings, then gathers the free cells into the static normalList used for random
 * spawn points. The first build also spawns the workers, re-sends planting and feeding, then
 * initialises Order. The static instance is set in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Spine.Unity;
using Spine;
using Spine.Unity.Modules.AttachmentTools;

public class Worker : MonoBehaviour {
    public GameObject __go_worker;
    /// <summary>
    /// Free cells from the last rebuild; static, so shared by every Worker, and cleared and
    /// refilled on each rebuild.
    /// </summary>
    public static List<Node> normalList = new List<Node>();

	/**
	 * 工人列表
	 */
	public List<Role> roleDict = new List<Role>();
	/// <summary>
	/// Item ids that already have a planting role; plant returns early for any id here.
	/// </summary>
	public List<int> plantDict = new List<int>();
	public List<int> feedDict = new List<int>();

    public static Worker instance = null;
	public Node[,] nodes;

	public SkeletonDataAsset longmao_SkeletonData;
	public SkeletonDataAsset longmao_bei_SkeletonData;


	void Start(){
		instance = this;
		longmao_SkeletonData = Resources.Load<SkeletonDataAsset>("Builds/ProductionAnimation/longmao_SkeletonData");
		longmao_bei_SkeletonData = Resources.Load<SkeletonDataAsset>("Builds/ProductionAnimation/longmao_bei_SkeletonData");
		StartCoroutine(refreshAStar(true));
	}


    /// <summary>
    /// Rebuilds the grid without respawning workers; only Start passes true to the coroutine.
    /// </summary>
    public void refreshAStar() {
		StartCoroutine(refreshAStar(false));
	}

	public int cols;
	public int rows;
	IEnumerator refreshAStar(bool first) {
		// Waits one frame before reading UserData, Adorn and Build.
		yield return null;

		// Bridge status "2" opens the full 36 by 40 grid; any other status limits rows to 0
		// through 16.
		if (UserData.instance.bridge["status"].ToString().Equals("2")) {
			cols = 36;
			rows = 40;
		} else {
			cols = 36;
			rows = 17;
		}
		nodes = null;
		normalList.Clear();
		nodes = new Node[cols, rows];
		for (int x = 0; x < cols; x++) {
			for (int y = 0; y < rows; y++) {
				Node node = new Node(new Vector2(x, y));
				nodes[x, y] = node;
			}
		}
		
		
		
		// With the bridge open, rows 17 to 20 are blocked in columns 0 to 17 and 19 to 35, leaving
		// column 18 as the only crossing.
		if (UserData.instance.bridge["status"].ToString().Equals("2")) {
			for (int x = 0; x <= 17; x++) {
				for (int y = 17; y <= 20; y++) {
					nodes[x, y].obstacle = true;
				}
			}
			for (int x = 19; x <= 35; x++) {
				for (int y = 17; y <= 20; y++) {
					nodes[x, y].obstacle = true;
				}
			}
		}

		foreach (Vector2 pos in Adorn.instance.flowerObstacle){
			if ((int)pos.x<cols && (int)pos.y<rows){
				nodes[(int)pos.x,(int)pos.y].obstacle = true;
			}
		}

		foreach(string id in UserData.instance.BUILD.Keys) {
            BuildDataVo build = UserData.instance.BUILD[id];
            // Buildings with typeId 1 stay walkable; others block offsets 1 to w-1 and 1 to h-1,
            // so a 3 by 3 building at (5,5) blocks (6,6), (6,7), (7,6) and (7,7) and leaves its
            // first row and column open.
            if (build.typeId != 1) {
                for (int x = 1; x < build.w; x++) {
                    for (int y = 1; y < build.h; y++) {
                        try {
                            nodes[build.x + x, build.y + y].obstacle = true;
                        } catch (System.IndexOutOfRangeException e) {
                            Debug.LogWarning("e: "+e);
                        }
                    }
                }
            }
		}

		for (int x = 0; x < cols; x++) {
			for (int y = 0; y < rows; y++) {
				if (!nodes[x, y].obstacle) {
					normalList.Add(nodes[x, y]);
				}
			}
		}



		if (first) {
            initWorker();
            Order.instance.init();

        }

	}

	void initWorker(){

		// Spawns workerCount minus worker roles, since market, plant and feeding raise worker as
		// they commit a role; zero or less spawns none.
		int i = UserData.instance.workerCount - UserData.instance.worker;
		for (int j = 0; j < i; j++){
			createRole(Vector2.zero);
		}
		//重置土地状态
		for (int j = 0; j < Build.instance.farmland.Count; j++){
			plant(Build.instance.farmland[j]);
		}
		//重置宠物状态
		for (int j = 0; j < Build.instance.farmpets.Count; j++){
			feeding(Build.instance.farmpets[j]);
		}
	}


	/// <summary>
	/// Vector2.zero means a random free cell, so cell (0,0) itself cannot be requested.
	/// </summary>
	public void createRole(Vector2 target){
		GameObject go = GameObject.Instantiate (__go_worker) as GameObject;
		go.SetActive (true);
		Role role = go.AddComponent<Role> ();
		go.name = "ROLE";
		go.transform.SetParent (transform);
		if (Vector2.zero.Equals (target)) {
			int rand = UnityEngine.Random.Range (0, normalList.Count);
			target = normalList [rand].pos;
		}
		go.transform.localPosition = Util.GridPoint (target.x, target.y, 1, 1);
		Util.o (go).scale (100, 100, 100);
		role.begin ();
		addRole(go,role);
	}
	/// <summary>
	/// When the prefab has a BoxCollider2D, the collider is turned off, drag-camera handling is
	/// added, and the click reaction plays on press down only.
	/// </summary>
	void addRole(GameObject go,Role role){
		roleDict.Add(role);
		BoxCollider2D __boxCollider2D = go.GetComponent<BoxCollider2D>();
		if (__boxCollider2D != null) {
			__boxCollider2D.enabled = false;
			UIDragCamera __UIDragCamera = __boxCollider2D.gameObject.AddComponent<UIDragCamera>();
			//将相机与Collider绑定  
			__UIDragCamera.draggableCamera = Build.instance.__go_camera.GetComponent<UIDraggableCamera>();
			//监听点击事件  
			UIEventListener.Get(__boxCollider2D.gameObject).onPress = delegate(GameObject gos, bool state) {
				if (state) {
					gos.GetComponent<Role>().playClick();
				}
			};
		}
	}

	/**
	 *  购买兔子
	 */
	public void buyRole(){

		GameObject go = GameObject.Instantiate (__go_worker) as GameObject;
		go.SetActive (true);
		Role role = go.AddComponent<Role> ();
		role.doWork = true;
		go.name = "ROLE";
		go.transform.SetParent (transform);

		float offsetx = Build.instance.__go_camera.transform.localPosition.x - Const.MAP.OFFSET_X;
		float offsety = Build.instance.__go_camera.transform.localPosition.y - Const.MAP.OFFSET_Y;
		role.position = Util.getMouse (offsetx, offsety);

		go.transform.localPosition = Util.GridPoint (role.position.x, role.position.y, 1, 1) - new Vector3 (0, 0, 100);
		Util.o (go).scale (100, 100, 100);
		UserData.instance.workerCount++;
		role.newRole ();
		addRole(go,role);
	}

	/**
	 * 开始建造
	 */
	public void labour(BuildDataVo build,int type){

		int roleId = getNearId(build);
		if (roleId != -1) {
			build.Work = roleDict [roleId];
			roleDict [roleId].doWork = true;
			// On arrival the building takes its new state and the role is destroyed and removed,
			// so a building role is used up rather than returned to the pool.
			roleDict [roleId].gotoPos (new Vector2 (build.x, build.y), delegate {
				build.changeState (type);
				Destroy (build.Work.gameObject);
				roleDict.Remove (build.Work);
				build.Work = null;
			});
		}
	}

	/**
	 * 升级停靠
	 */
	public void market(){
		int roleId = -1;
		float roleDis = 0;
		// Distance here uses localPosition to cell (18,0), while getNearId compares world
		// positions.
		Vector3 point = Util.GridPoint(18,0,1,1);

		bool first = true;
		for (int i = 0; i < roleDict.Count; i++) {
			if(roleDict[i].doWork){
				continue;
			}
			float tmpDis = Vector3.Distance(point,roleDict[i].transform.localPosition);

			if(first){
				first = false;
				roleId = i;
				roleDis = tmpDis;
			}else if(tmpDis < roleDis){
				roleId = i;
				roleDis = tmpDis;
			}
		}
		if (roleId != -1) {
			UserData.instance.worker ++;
			UIStatus.instance.update();
			roleDict [roleId].doWork = true;
			roleDict [roleId].gotoMarket (new Vector2(18,0));
		}
	}

	/**
	 * 物品生产
	 */
	public void plant(int itemId){
		if (plantDict.Contains (itemId)) {
			return;
		}

		BuildDataVo buildData = null;
		foreach(string key in UserData.instance.BUILD.Keys) {
			if (UserData.instance.BUILD[key].typeId == 1 && UserData.instance.BUILD[key].args1 == itemId && UserData.instance.BUILD[key].status == 3) {
				buildData = UserData.instance.BUILD[key];
				break;
			}
		}

		int roleId = getNearId(buildData);

		if (roleId != -1) {
			plantDict.Add(itemId);
			roleDict [roleId].itemId = itemId;
			UserData.instance.worker ++;
			UIStatus.instance.update();
			roleDict [roleId].doWork = true;
			roleDict [roleId].yieldLoop = 0;
			roleDict [roleId].gotoPlant (new Vector2(buildData.x,buildData.y));
		}
	}

	/**
	 * 喂食
	 */
	public void feeding(int buildId){
		if (feedDict.Contains (buildId)) {
			return;
		}

		BuildDataVo buildData = UserData.instance.BUILD[buildId+""];

		List<Vector2> poss = new List<Vector2>();
		
		// Feed spots are the cells along the x+w and y+h edges minus corners: for w=3, h=2 at
		// (0,0) they are (1,2), (2,2) and (3,1).
		for (int i = 1; i < buildData.w; i++) {
			poss.Add(new Vector2(buildData.x + i,buildData.y+buildData.h));
		}
		for (int i = 1; i < buildData.h; i++) {
			poss.Add(new Vector2(buildData.x + buildData.w,buildData.y+i));
		}
		int rand = UnityEngine.Random.Range (0, poss.Count);
		Vector2 pos = poss[rand];

		int roleId = getNearId(buildData);

		if (roleId != -1) {
			feedDict.Add(buildId);
			roleDict [roleId].buildId = buildId;
			UserData.instance.worker ++;
			UIStatus.instance.update();
			roleDict [roleId].doWork = true;
			roleDict [roleId].gotoFeed (pos);
		}
	}

	/// <summary>
	/// The first idle role sets the baseline and only a strictly smaller distance replaces it, so
	/// ties go to the lowest index; -1 means no role is idle.
	/// </summary>
	int getNearId(BuildDataVo build){
		int roleId = -1;
		float roleDis = 0;

		bool first = true;
		for (int i = 0; i < roleDict.Count; i++) {
			if(roleDict[i].doWork){
				continue;
			}
			float tmpDis = Vector3.Distance(build.go.transform.position,roleDict[i].transform.position);

			if(first){
				first = false;
				roleId = i;
				roleDis = tmpDis;
			}else if(tmpDis < roleDis){
				roleId = i;
				roleDis = tmpDis;
			}
		}
		return roleId;
	}
}
