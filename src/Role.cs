/*
 * Drives one walking worker sprite on a tile grid: it wanders between random free tiles, takes
 * plant, feed, market or other jobs, and plays idle, sleep, ball and click animations. findPath
 * and findYield both run an A* search over Worker.instance's grid from the tile in position, then
 * hand the resulting points to doMove, which tweens the transform along them. The goto methods
 * only store a target and a callback and raise _gotoLabour. The search is redirected when that
 * flag is seen at the next waypoint or by the sleep and ball animation handlers. Spine Complete
 * handlers are added before each animation and removed once their loop count is reached, so every
 * add must be paired with its removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using System;

public class Role : MonoBehaviour {
		
	public SkeletonAnimation skeleton;
	/// <summary>
	/// Grid tile the role stands on; every search starts here, so callers recompute it from the
	/// local position before starting a new search.
	/// </summary>
	public Vector2 position = new Vector2();
	/// <summary>
	/// Nonzero while the role holds a plant job; it is the key into Worker.instance.plantDict and
	/// is matched against args1 of the BUILD entries.
	/// </summary>
	public int itemId;
	/// <summary>
	/// Nonzero while the role holds a feed job; it is the key into Worker.instance.feedDict and
	/// into UserData.instance.BUILD as a string.
	/// </summary>
	public int buildId;
	public Node[,] nodes;
	/// <summary>
	/// Counts plant() calls; once it is above zero, later plant walks use the slower 1.2 seconds
	/// per point.
	/// </summary>
	public int yieldLoop = 0;

	/// <summary>
	/// Alternates on each plant walk so that successive plant stops land on opposite sides of the
	/// tile, and plant() reads it to choose the facing.
	/// </summary>
	private bool isLeft = false;
	/// <summary>
	/// Invoked when a findYield walk arrives; it is set by the goto methods.
	/// </summary>
	private RoleDelegate _callback;
	private Vector2 _target;
	/// <summary>
	/// A pending job request; doMove and the sleep and ball handlers consume it by clearing it and
	/// starting findYield(_target).
	/// </summary>
	public  bool _gotoLabour = false;
	/// <summary>
	/// When set, the next waypoint stops the walk and restarts wandering.
	/// </summary>
	public  bool _cancelWork = false;
	/// <summary>
	/// Cleared here whenever a job is released.
	/// </summary>
	public  bool doWork = false;

	/// <summary>
	/// Set during the tutorial entrance; it freezes setRotation and makes playClick ignore clicks.
	/// </summary>
	private bool isNew = false;
	private bool isMarket = false;
	/// <summary>
	/// Animation to return to after a jump animation ends.
	/// </summary>
	private string lastAnimation = string.Empty;
	/// <summary>
	/// Skeleton data to restore after the click animation.
	/// </summary>
	private SkeletonDataAsset lastDataAsset;
	private int roleState = 1; // 1 不做任何事  2 睡觉 3 皮球

	public delegate void RoleDelegate();

	void Awake()
	{
		skeleton = GetComponent<SkeletonAnimation> ();
	}

	/// <summary>
	/// Wandering: picks a random tile from Worker.normalList and walks to it; on arrival it calls
	/// randomAnimation(2), and on an empty path it retries through randomAnimation(1).
	/// </summary>
	IEnumerator findPath()
	{
		// The rest of the method runs on the next frame.
		yield return null;
		if (skeleton.AnimationName != "yidong") {
			skeleton.AnimationName = "yidong";
			skeleton.Reset ();
		}	
		nodes = new Node[Worker. instance.cols, Worker. instance.rows];

		for (var x = 0; x < Worker. instance.cols; x++) {
			for (var y = 0; y < Worker. instance. rows; y++) {
				nodes [x, y] = Worker. instance.nodes [x, y];
				nodes [x, y].reset ();
			}
		}
			
		// The int overload of Range excludes its upper bound, so any index from 0 to Count-1 can
		// be picked.
		var rd = UnityEngine.Random.Range (0, Worker.normalList.Count);
		var target = Worker.normalList [rd].pos;

		// New Open List is empty
		PriorityQueue openList = new PriorityQueue ();
		// Negative tiles would index outside the node array, so they are clamped to 0.
		if (position.x < 0) {
			position.x = 0;	
		}
		if(position.y <0)
		{
			position.y = 0;	
		}
		// Insert the Start Node to the Open List
		Node start = nodes [(int)position.x, (int)position.y];
		Node goals = nodes [(int)target.x, (int)target.y];
		openList.Push (start);
		// The start node is given zero cost before the loop, so the costs of its neighbours build
		// on it.
		start.nodeTotalCost = 0.0f;
		start.estimatedCost = HeuristicEstimateCost (start.pos, goals.pos);

		// Close List is empty now
		PriorityQueue closeList = new PriorityQueue ();
		Node node = null;

		int next = 0;
		// While the Open List is not empty
		while (openList.Length != 0) {
			// Get the first element of the open list and smallest total cost
			node = openList. First ();
			// Check whether the node is a goal node
			if (node.pos == goals.pos) {
				// Found the Path
				break;
			}
			// Stops after 200 expansions; the walk then goes to whichever node was expanded last
			// rather than to the goal.
			if(next>=200)
			{
				break;
			}
									
			// Get its neighbours
			ArrayList neighbours = new ArrayList ();
			GetNeighbour (node.pos, neighbours);
			for (int i=0; i<neighbours.Count; i++) {
				Node neighbourNode = (Node)neighbours [i];
				// Check whether this neighbour is in close list

				// If this neighbour is not in close list, add it to close list
				if (!closeList.Contains (neighbourNode)) {
					// The step cost uses the same Euclidean distance as the heuristic, so each
					// orthogonal step costs 1. Every neighbour that is not yet closed gets its
					// cost and parent overwritten from the current node.
					float cost = HeuristicEstimateCost (node.pos, neighbourNode.pos);
					float totalCost = node.nodeTotalCost + cost;
					float neighbourNodeEstCost = HeuristicEstimateCost (neighbourNode.pos, goals.pos);
					// Assign the values to the node
					neighbourNode.nodeTotalCost = totalCost;
					neighbourNode.parent = node;
					neighbourNode.estimatedCost = totalCost + neighbourNodeEstCost;
					// Check if this node is not in openList
					// Add this node to the open list
					if (!openList.Contains (neighbourNode)) {
						openList.Push (neighbourNode);
					}
				}
			}
			closeList.Push (node);
			openList.Remove (node);
			next++;
		}
		// Get the nodes from goal node to 
		ArrayList al = new ArrayList ();
		// Follows the parent links back to the start, because the start has no parent at this
		// point.
		while (node != null) {
			al.Add (node.pos);
			node = node.parent; // Returns the root node, 			 
		}
		al.Reverse ();

		// Drops the start tile itself. If the start already equals the target, the list becomes
		// empty.
		al.RemoveAt (0);
		Vector3[] path = new Vector3[al.Count];
		for (int i=0; i<al.Count; i++) {
			var pos = (Vector2)al [i];
			// Converts each tile to a local point and pulls it 1 unit along z.
			path [i] = Util.GridPoint (pos.x, pos.y,1,1)- new Vector3(0,0,1);
		}
		
		// An empty path happens when the random target is the current tile, and a new search is
		// then started.
		if(path.Length<=0)
		{
			randomAnimation(1);
		}
		else
		{
			// The second argument is the total tween time, so each point takes 1.2 seconds; for
			// example, 5 points take 6 seconds.
			doMove(path,path.Length * 1.2f,()=>{
				randomAnimation(2);
			});
		}
	}

	/// <summary>
	/// Job walk: the same search as findPath, but with a given target and no expansion cap. On
	/// arrival it runs _callback, which is plant, feeding, market or a custom callback.
	/// </summary>
	IEnumerator findYield(Vector2 target)
	{		
		yield return null;
		if (skeleton.AnimationName != "run") {
			skeleton.AnimationName = "run";
			skeleton.Reset ();
		}	
		nodes = new Node[Worker. instance.cols, Worker. instance.rows];

		for (var x = 0; x < Worker. instance.cols; x++) {
			for (var y = 0; y < Worker. instance. rows; y++) {
				nodes [x, y] = Worker. instance.nodes [x, y];
				nodes [x, y].reset ();
			}
		}

		// New Open List is empty
		PriorityQueue openList = new PriorityQueue ();
		// Insert the Start Node to the Open List
		if (position.x < 0) {
			position.x = 0;	
		}
		if(position.y <0)
		{
			position.y = 0;	
		}
		// A feed spot past the grid's last row or column (a pen on the map's edge) is taken as the
		// edge cell.
		if (target.x >= Worker.instance.cols) {
			target.x = Worker.instance.cols - 1;
		}
		if (target.y >= Worker.instance.rows) {
			target.y = Worker.instance.rows - 1;
		}
		Node start = nodes [(int)position.x, (int)position.y];
		Node goals = nodes [(int)target.x, (int)target.y];
		openList.Push (start);
		start.nodeTotalCost = 0.0f;
		start.estimatedCost = HeuristicEstimateCost (start.pos, goals.pos);

		// Close List is empty now
		PriorityQueue closeList = new PriorityQueue ();
		Node node = null;

		// While the Open List is not empty
		while (openList.Length != 0) {
			// Get the first element of the open list and smallest total cost
			node = openList. First ();
			// Check whether the node is a goal node
			if (node.pos == goals.pos) {
				// Found the Path
				break;
			}

			// Get its neighbours
			ArrayList neighbours = new ArrayList ();
			GetNeighbour (node.pos, neighbours);
			for (int i=0; i<neighbours.Count; i++) {
				Node neighbourNode = (Node)neighbours [i];
				// Check whether this neighbour is in close list
				
				// If this neighbour is not in close list, add it to close list
				if (!closeList.Contains (neighbourNode)) {
					float cost = HeuristicEstimateCost (node.pos, neighbourNode.pos);
					float totalCost = node.nodeTotalCost + cost;
					float neighbourNodeEstCost = HeuristicEstimateCost (neighbourNode.pos, goals.pos);
					// Assign the values to the node
					neighbourNode.nodeTotalCost = totalCost;
					neighbourNode.parent = node;
					neighbourNode.estimatedCost = totalCost + neighbourNodeEstCost;
					// Check if this node is not in openList
					// Add this node to the open list
					if (!openList.Contains (neighbourNode)) {
						openList.Push (neighbourNode);
					}
				}
			}
			closeList.Push (node);
			openList.Remove (node);
		}

		// Target unreachable: the job is not run; a plant or feed job is let go as a finished one is,
		// and the role goes back to wandering.
		if (node.pos != target) {
			Debug.LogWarning("没有找到 : "+target);
			if (itemId > 0 || buildId > 0) {
				Worker.instance.plantDict.Remove(itemId);
				Worker.instance.feedDict.Remove(buildId);
				itemId = buildId = 0;
				doWork = false;
				UserData.instance.worker--;
				UIStatus.instance.update();
			}
			StartCoroutine(findPath());
		} else {			
			ArrayList al = new ArrayList ();
			while (node != null) {
				al.Add (node.pos);
				node = node.parent; // Returns the root node, 			 
			} 
			al.Reverse ();
			al.RemoveAt(0);

			// Plant walks with at least two points get one extra slot for a standing spot beside
			// the goal tile.
			var ofset = 0;
			if(itemId>0 && al.Count>=2)
			{
				ofset = 1;
			}

			Vector3[] path = new Vector3[al.Count+ofset];
			for (int i=0; i<al.Count; i++) {
				var pos = (Vector2)al [i];
				path [i] = Util.GridPoint (pos.x, pos.y, 1, 1) - new Vector3 (0, 0, 1);
			}

			// The last point is replaced by a spot offset by (±64, 32) from the goal tile. The
			// side alternates: when isLeft is false the offset is -64 and isLeft becomes true.
			if(itemId>0)
			{
				if(al.Count>=2)
				{
					if(isLeft){
						path[path.Length-1] = path[path.Length-2]+new Vector3(64,32,0);
						isLeft = false;
					}
					else
					{
						path[path.Length-1] = path[path.Length-2]+new Vector3(-64,32,0);
						isLeft = true;
					}
				}
				else if(path.Length==1)
				{
					// With a one-tile path, both points start at that tile and the second is then
					// offset, so the role still steps aside.
					var pos = (Vector2)al [0];
					path = new Vector3[2];
					path [0] = Util.GridPoint (pos.x, pos.y, 1, 1) - new Vector3 (0, 0, 1);
					path [1] = Util.GridPoint (pos.x, pos.y, 1, 1) - new Vector3 (0, 0, 1);
					if(isLeft){
						path[path.Length-1] = path[path.Length-1]+new Vector3(64,32,0);
						isLeft = false;
					}
					else
					{	
						path[path.Length-1] = path[path.Length-1]+new Vector3(-64,32,0);
						isLeft = true;
					}
				}
			}
			// Seconds per point: 0.4 normally, or 1.2 with the "yidong" animation once plant() has
			// run at least once. For example, 4 points take 1.6 seconds or 4.8 seconds.
			var speed = 0.4f;
			if(itemId>0 && yieldLoop>0)
			{
				skeleton.AnimationName = "yidong";
				skeleton.Reset ();
				speed = 1.2f;
			}
				
			// An empty path means the role is already at the target, so the job callback runs at
			// once.
			if(path.Length<=0)
			{
				_callback();
			}
			else
			{
				doMove(path,path.Length * speed,()=>{
					_callback();
				});
			}
		}
	}

	/// <summary>
	/// Four-way neighbours only, so paths never step diagonally.
	/// </summary>
	void GetNeighbour(Vector2 pos,ArrayList neighbours)
	{
		int posx = (int)pos.x;
		int posy = (int)pos.y;
		int cs = 0;
		int cr = 0;

		// 左
		cs = posx - 1;
		cr = posy;
		AssignNeighbour (cs, cr, neighbours);

		// 右
		cs = posx + 1;
		cr = posy;
		AssignNeighbour (cs, cr, neighbours);

		// 下
		cs = posx;
		cr = posy+1;
		AssignNeighbour (cs, cr, neighbours);

		// 上
		cs = posx;
		cr = posy-1;
		AssignNeighbour (cs, cr, neighbours);

	}

	/// <summary>
	/// Adds the node only if it lies inside the grid and is not an obstacle.
	/// </summary>
	void AssignNeighbour(int col,int row,ArrayList neighbours)
	{
		if (col >= 0 && row >= 0 && col < Worker. instance.cols && row < Worker. instance.rows) {
			Node neighbourNode = nodes [col, row];
			if (!neighbourNode.obstacle) {
				neighbours.Add (neighbourNode);
			}
		}
	}

	/// <summary>
	/// Returns the nodes from the root to the given node, following parent links.
	/// </summary>
	ArrayList CalculatePath(Node node)
	{
		ArrayList list = new ArrayList ();
		while (node != null) {
			list.Add (node);
			node = node.parent; // Returns the root node, 			 
		} 
		list.Reverse ();

		return list;
	}

	/// <summary>
	/// Euclidean distance; for example, from (0,0) to (3,4) it is 5.
	/// </summary>
	float HeuristicEstimateCost(Vector2 curNode,Vector2 goalNode)
	{
		Vector2 vecCost = curNode - goalNode;
		return vecCost.magnitude;
	}

	/// <summary>
	/// Queues a plant job; the walk starts only when _gotoLabour is consumed.
	/// </summary>
	public void gotoPlant(Vector2 target)
	{
		_gotoLabour = true;
		_callback = plant;
		_target = target;
	}
	/// <summary>
	/// Plays the plant animation at the current spot; CompletePlantAnimation then chooses the next
	/// plant or releases the job.
	/// </summary>
	public void plant()
	{
		yieldLoop++;		
		skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
		skeleton.Reset();
		skeleton.AnimationName = "jiaoshui";
		skeleton.Reset ();
		skeleton.state.Complete += CompletePlantAnimation;
		// A true isLeft means the last offset was -64, so the sprite is mirrored by rotating 180
		// degrees on y.
		if (isLeft) {
			transform.localEulerAngles = new Vector3 (0,180,0);
		} else {
			transform.localEulerAngles = new Vector3 (0, 0,0);
		}
	}

	/// <summary>
	/// Runs on each Complete event of the plant animation and acts from the first event with a loop
	/// count of 1 or more.
	/// </summary>
	private void CompletePlantAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (loopCount >= 1) {
			skeleton.state.Complete -= CompletePlantAnimation;
			skeleton.Reset ();
			// Candidates are BUILD entries with typeId 1 whose args1 matches itemId and whose
			// status is 3.
			var tobuild = new List<BuildDataVo>();
			foreach (var item in UserData.instance.BUILD.Keys) {
				if (UserData.instance.BUILD [item].typeId == 1 && UserData.instance.BUILD [item].args1 == itemId&&UserData.instance.BUILD[item].status == 3) {
					tobuild.Add (UserData.instance.BUILD [item]);				
				}
			}
            if (tobuild.Count == 0)
            {
                // When no candidate is left, the job is released: the dictionary entry, the worker
                // count and the UI are updated, and the role goes back to wandering.
                Worker.instance.plantDict.Remove(itemId); 
                itemId = 0;
                doWork = false;
                randomAnimation(1);
                UserData.instance.worker--;
                UIStatus.instance.update();
            }
            else
            {
                // Picks a candidate at random. _callback is still plant, so the arrival plants
                // again and repeats this check.
                var rd = UnityEngine.Random.Range(0, tobuild.Count);
                var bt = tobuild[rd];
                // Converts the current local position to a tile. Taking off the map offsets adds 78 to x,
                // and y gets +780+32, the same offsets used wherever a local point becomes a tile.
                position = Util.getMouse(transform.localPosition.x - Const.MAP.OFFSET_X, transform.localPosition.y - Const.MAP.OFFSET_Y + 32);
                StartCoroutine(findYield(new Vector2(bt.x, bt.y)));
            }
		}

	}
	/// <summary>
	/// Queues a feed job in the same way as gotoPlant.
	/// </summary>
	public void gotoFeed(Vector2 target)
	{
		_gotoLabour = true;
		_callback = feeding;
		_target = target;
	}

	public void feeding()
	{
		skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
		skeleton.Reset();
		skeleton.AnimationName = "weiyangsiliao";
		skeleton.Reset ();
		skeleton.state.Complete += CompleteFeedAnimation;
	}

	/// <summary>
	/// Acts from the first Complete event with a loop count of 1 or more.
	/// </summary>
	private void CompleteFeedAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (loopCount >= 1) {
			skeleton.state.Complete -= CompleteFeedAnimation;
			skeleton.Reset ();
			// BUILD is keyed by the string form of the id.
			var bd = UserData.instance.BUILD[""+buildId];
			if(!bd.getIsPetFeed())
			{
				Worker.instance.feedDict.Remove(buildId); 
				buildId = 0;
				doWork = false;
				randomAnimation(1);
				UserData.instance.worker--;
				UIStatus.instance.update();
				return;
			}
			// Feed spots run along the row just past the building's bottom edge and the column
			// just past its right edge, corners excluded. For example, w=3 and h=2 at (10,4) give
			// (11,6), (12,6) and (13,5).
			List<Vector2> tofeed = new List<Vector2>();
			for(int i=1;i<bd.w;i++)
			{
				tofeed.Add(new Vector2(bd.x+i,bd.y+bd.h));
			}
			for(int j=1;j<bd.h;j++)
			{
				tofeed.Add(new Vector2(bd.x+bd.w,bd.y+j));
			}
			var rd = UnityEngine.Random.Range (0, tofeed.Count);
			Vector2 target = tofeed[rd];
			// The local position is converted back to a tile so that the search starts where the
			// role is now.
			position = Util.getMouse(transform.localPosition.x-Const.MAP.OFFSET_X, transform.localPosition.y-Const.MAP.OFFSET_Y+32);
			StartCoroutine(findYield(target));
		}
		
	}

	/// <summary>
	/// Starts wandering from the current local position.
	/// </summary>
	public void begin(){
		changeAvatar ();
		position = Util.getMouse(transform.localPosition.x-Const.MAP.OFFSET_X, transform.localPosition.y-Const.MAP.OFFSET_Y+32);
		StartCoroutine(findPath());
	}

	/// <summary>
	/// Like the other goto methods, but with any callback to run on arrival.
	/// </summary>
	public void gotoPos(Vector2 target,RoleDelegate callback)
	{
		_gotoLabour = true;
		_callback = callback;
		_target = target;
	}
	// 移动
	private void doMove(Vector3[] path,float speed,Const.PathDelegate callback)
	{
		// Sets facing toward the first point before the tween begins.
		setRotation(path[0]);
		// The handler treats path[index-1] as the point just reached, and index equal to
		// path.Length as arrival.
		transform.DOLocalPath(path,speed,PathType.Linear).OnWaypointChange(index =>{
			// A cancel stops the tween, recomputes the tile from the point just reached and
			// wanders again.
			if(_cancelWork)
			{
				_cancelWork = false;
				DOTween.Kill(transform, false);
				position = Util.getMouse(path[index-1].x-Const.MAP.OFFSET_X, path[index-1].y-Const.MAP.OFFSET_Y+32);
				StartCoroutine(findPath());
				return;
			}
			// A pending job replaces the current walk with a search from the point just reached.
			if(_gotoLabour)
			{
				_gotoLabour = false;
				DOTween.Kill(transform, false);
				position = Util.getMouse(path[index-1].x-Const.MAP.OFFSET_X, path[index-1].y-Const.MAP.OFFSET_Y+32);
				StartCoroutine(findYield(_target));
				return;
			}
			if(index<path.Length)
			{
				setRotation(path[index]);

				// Heading angle in degrees from 0 to 360. For example, a move of (+64, +32) gives
				// about 296.6, which falls in the last quadrant.
				var jd = 180 - Mathf.Atan2(transform.localPosition.x - path[index].x,transform.localPosition.y - path[index].y) * 180 / Mathf.PI;
				// In each quadrant, two ADORN tiles keyed "x_y" are checked: the tile just reached
				// for upward moves, or the next tile for downward moves, plus one neighbour. If
				// both are present, the jump animation plays and CompleteSkip restores the
				// previous one.
				if(jd >=0f && jd <90f){
					Vector2 last = Util.getMouse(path[index-1].x-Const.MAP.OFFSET_X, path[index-1].y-Const.MAP.OFFSET_Y+32);
					string key = last.x+"_"+last.y;
					string upKey = last.x+"_"+(last.y-1);

					if(UserData.instance.ADORN.ContainsKey(key)&&UserData.instance.ADORN.ContainsKey(upKey))
					{
						lastAnimation = skeleton.AnimationName;
						skeleton.AnimationName = "dz_tiao";
						skeleton.state.Complete += CompleteSkip;
					}
				}
				else if(jd >=90f && jd <180f){
					Vector2 last = Util.getMouse(path[index].x-Const.MAP.OFFSET_X, path[index].y-Const.MAP.OFFSET_Y+32);
					string key = last.x+"_"+last.y;
					string upKey = (last.x-1)+"_"+last.y;
					if(UserData.instance.ADORN.ContainsKey(key)&&UserData.instance.ADORN.ContainsKey(upKey))
					{
						lastAnimation = skeleton.AnimationName;
						skeleton.AnimationName = "dz_tiao";
						skeleton.state.Complete += CompleteSkip;
					}
				}else if(jd >=180f && jd <270f){
					Vector2 last = Util.getMouse(path[index].x-Const.MAP.OFFSET_X, path[index].y-Const.MAP.OFFSET_Y+32);
					string key = last.x+"_"+last.y;
					string upKey = (last.x)+"_"+(last.y-1);
					
					if(UserData.instance.ADORN.ContainsKey(key)&&UserData.instance.ADORN.ContainsKey(upKey))
					{
						lastAnimation = skeleton.AnimationName;
						skeleton.AnimationName = "dz_tiao";
						skeleton.state.Complete += CompleteSkip;
					}
				}else if(jd >=270f && jd <360f){
					Vector2 last = Util.getMouse(path[index-1].x-Const.MAP.OFFSET_X, path[index-1].y-Const.MAP.OFFSET_Y+32);
					string key = last.x+"_"+last.y;
					string upKey = (last.x-1)+"_"+(last.y);
					
					if(UserData.instance.ADORN.ContainsKey(key)&&UserData.instance.ADORN.ContainsKey(upKey))
					{
						lastAnimation = skeleton.AnimationName;
						skeleton.AnimationName = "dz_tiao";
						skeleton.state.Complete += CompleteSkip;
					}
				}

			}
			else
			{
				// Arrival: the final tile is stored before the callback so that the next search
				// starts from it.
				position = Util.getMouse(path[index-1].x-Const.MAP.OFFSET_X, path[index-1].y-Const.MAP.OFFSET_Y+32);
				callback();
			}
		}).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Chooses the back or front skeleton and the mirroring from the heading toward next; it is
	/// skipped during the tutorial.
	/// </summary>
	private void setRotation(Vector3 next)
	{	
		if (isNew) {
			return;		
		}
		// From 0 to 90 is up and left: back skeleton, not mirrored. From 90 to 180 is down and
		// left: front, not mirrored. From 180 to 270 is down and right: front, mirrored. From 270
		// to 360 is up and right: back, mirrored.
		var jd = 180 - Mathf.Atan2(transform.localPosition.x - next.x,transform.localPosition.y - next.y) * 180 / Mathf.PI;
		if(jd >=0f && jd <90f){
			// Swaps data only when the asset name differs, so Reset is not repeated on every
			// waypoint.
			if(skeleton.skeletonDataAsset.name!="longmao_bei_SkeletonData")
			{
				skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,0,0);
		}else if(jd >=90f && jd <180f){
            if (skeleton.skeletonDataAsset.name != "longmao_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,0,0);
		}else if(jd >=180f && jd <270f){
            if (skeleton.skeletonDataAsset.name != "longmao_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,180,0);
		}else if(jd >=270f && jd <360f){
			if(skeleton.skeletonDataAsset.name!="longmao_bei_SkeletonData")
			{
				skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,180,0);
		}
	}

	//新手

	public void newRole()
	{
		// Tutorial entrance: the role shrinks from scale 250 to 100 over 3 seconds while it walks
		// to a fixed point in the same time, then plays "huanhu".
		changeAvatar ();
		skeleton.AnimationName = "1xingongren";
		skeleton.Reset ();
		isNew = true;
		Guide.instance.BuyRole ();
		TweenScale ts = gameObject.transform.gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3 (250, 250, 250);
		ts.to = new Vector3 (100, 100, 100);
		ts.duration = 3f;
		ts.ResetToBeginning ();
		Vector3[] path = new Vector3[]{new Vector3(-725,-18,-73)};
		// On arrival the scale tween is stopped and the scale is set to 100, in case the two
		// timings do not line up.
		doMove(path,3,()=>{
			skeleton.AnimationName = "huanhu";
			skeleton.Reset();
			gameObject.transform.gameObject.GetComponent<TweenScale>().enabled = false;
			transform.localScale = new Vector3(100f,100f,100f);
			skeleton.state.Complete += CompleteAnimation;
		});
	}

	/// <summary>
	/// Restores the animation saved before the jump and unsubscribes after the first completed
	/// loop.
	/// </summary>
	private void CompleteSkip( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (loopCount >= 1) {
			skeleton.AnimationName = lastAnimation;
			skeleton.Reset ();
			skeleton.state.Complete -= CompleteSkip;
		}
	}


	private void CompleteAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		// After two loops of "huanhu", the tutorial step is reported complete, isNew is cleared
		// and wandering starts.
		if (loopCount >= 2) {
			skeleton.AnimationName = "yidong";
			skeleton.Reset ();
			skeleton.state.Complete -= CompleteAnimation;
			doWork = false;

			UIStatus.instance.update();
			Guide.instance.BuyRoleComplete ();
			isNew = false;
			StartCoroutine(findPath());
		}
		
	}

	//去集市
	public void gotoMarket(Vector2 target)
	{
		// Queues a market trip; market runs after the walk to target.
		_gotoLabour = true;
		_callback = market;
		_target = target;
	}

	public void market()
	{
		// A fixed four-point route lasting 4 seconds, one per point; afterwards isMarket stays
		// set, which blocks clicks.
		Vector3[] path = new Vector3[4]{new Vector3(-1375,-285,-85),new Vector3(-1585,-465,-85),new Vector3(-1870,-440,-74),new Vector3(-2040,-500,-74)};
		doMove (path, path.Length, () => {
			skeleton.AnimationName = "dz_paojinpi";
			skeleton.Reset();
			isMarket = true;
		});
	}
	/// <summary>
	/// 玩家点击
	/// </summary>
	public void playClick()
	{
		// Clicks are ignored while the role holds a job, is at the market, or is in the tutorial.
		if (itemId > 0 || buildId > 0||isMarket||isNew) {
			return;		
		}
		// Idle or walking: the tween is paused, the click animation plays, and
		// CompletePlayClickAnimation resumes the same tween with the saved skeleton data.
		if (roleState == 1) {
			transform.DOPause ();
			lastDataAsset = skeleton.skeletonDataAsset;
			skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
			skeleton.Reset ();
			skeleton.AnimationName = "dianjidonghua";
			skeleton.Reset ();
			skeleton.state.Complete += CompletePlayClickAnimation;
		} else if (roleState == 2) {
			// While sleeping or playing ball, the role plays a reaction and ContinueAnimation then
			// sends it wandering after two loops.
			skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
			skeleton.Reset ();
			skeleton.AnimationName = "dz_shengqitaio" ;
			skeleton.Reset ();
			skeleton.state.Complete += ContinueAnimation;
		} else if (roleState == 3) {
			transform.DOPause ();
			lastDataAsset = skeleton.skeletonDataAsset;
			skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
			skeleton.Reset ();
			skeleton.AnimationName = "dz_duojiao";
			skeleton.Reset ();
			skeleton.state.Complete += ContinueAnimation;
		}
		
	}

	private void ContinueAnimation(Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (loopCount >= 2) {
			skeleton.state.Complete -= ContinueAnimation;
			roleState = 1;
			StartCoroutine(findPath());
		}
	}

	/// <summary>
	/// Restores the skeleton data saved in playClick and resumes the paused tween.
	/// </summary>
	private void CompletePlayClickAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (loopCount >= 1) {
			skeleton.state.Complete -= CompletePlayClickAnimation;
			roleState = 1;
			skeleton.skeletonDataAsset = lastDataAsset;
			skeleton.AnimationName = "yidong";
			skeleton.Reset ();
			transform.DOPlay();
		}
	}

	/// <summary>
	/// 周围有障碍物时继续寻路，否则约四分之一的概率睡觉，其余打皮球
	/// </summary>
	private void randomAnimation(int type)
	{
		// Type 1 always wanders again; any other value rolls for an idle animation.
		if (type == 1) {
			StartCoroutine(findPath());
		} else {
			// Checks all eight surrounding tiles; any obstacle there makes the role wander instead
			// of idling.
			var obs = false;
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x,position.y+1)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x,position.y-1)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x+1,position.y)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x-1,position.y)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x+1,position.y-1)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x-1,position.y+1)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x-1,position.y-1)))
			{
				obs = true;	
			}
			if(Adorn.instance.obstacle.Contains(new Vector2(position.x+1,position.y+1)))
			{
				obs = true;	
			}
			// Range(1,20) yields 1 to 19, so 5 of 19 rolls choose sleep and the other 14 choose
			// the ball. The rd <= 20 branch therefore always holds.
			var rd = UnityEngine.Random.Range(1,20);
			if(rd <= 5)
			{		
				if(obs){
					StartCoroutine(findPath());
				}
				else{	
					skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
					skeleton.Reset();
					skeleton.AnimationName = "dz_shuijiao";
					skeleton.Reset();
					skeleton.state.Complete += SleepCompleteAnimation;
					roleState = 2;
				}
			}
			else if(rd <=20)
			{
				if(obs){
					StartCoroutine(findPath());
				}
				else{ 
					skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
					skeleton.Reset();
					skeleton.AnimationName = "zhanli_2";
					skeleton.Reset();
					skeleton.state.Complete += BallCompleteAnimation;
					roleState = 3;
				}
			}
		}
	}

	/// <summary>
	/// Called on every loop of the sleep animation: a pending job interrupts it at once; otherwise
	/// it ends after 15 loops.
	/// </summary>
	private void SleepCompleteAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (_gotoLabour) {
			skeleton.state.Complete -= SleepCompleteAnimation;
			skeleton.Reset ();
			roleState = 1;
			this._gotoLabour = false;
			DOTween.Kill (transform, false);
			StartCoroutine(findYield(_target));
		} else {
			if (loopCount >= 15) {
				skeleton.state.Complete -= SleepCompleteAnimation;
				skeleton.Reset ();
				roleState = 1;
				StartCoroutine(findPath());
			} 
		}
	}

	/// <summary>
	/// The same as the sleep handler, but the ball animation ends after 10 loops.
	/// </summary>
	private void BallCompleteAnimation( Spine.AnimationState state,int trackIndex,int loopCount)
	{
		if (_gotoLabour) {
			skeleton.state.Complete -= BallCompleteAnimation;
			skeleton.Reset ();
			roleState = 1;
			this._gotoLabour = false;
			DOTween.Kill (transform, false);
			StartCoroutine(findYield(_target));
		} else {
			if (loopCount >= 10) {
				skeleton.state.Complete -= BallCompleteAnimation;
				skeleton.Reset ();
				roleState = 1;
				StartCoroutine (findPath ());
			} 
		}
	}

	/// <summary>
	/// Applies the skin for UserData.instance.roleStyle; Reset makes the skin take effect.
	/// </summary>
	public void changeAvatar()
	{
		skeleton.initialSkinName = Tools.RoleStyleById(UserData.instance.roleStyle);
		skeleton.Reset();
	}
}
