/*
 * Drives a pet's spine animation and its wandering over an isometric grid. flushStatus and setPos
 * set the state, and status 1 lets randAnimationPath pick an animation at random. The walking
 * choice starts randPath, which searches a fresh node grid from the last target cell to a random
 * cell, turns the path into local positions with AtPoint and hands them to move. When the tween
 * passes its last waypoint, move calls randAnimationPath again, so each walk is followed by a new
 * random choice, and the two non-walking choices end that chain. setPos must run before a walk
 * because it supplies the grid size.
 */
using UnityEngine;
using System.Collections;
using libs.core;
using DG.Tweening;

public class Pet : MonoBehaviour {

	public int status = 0;
	public int etime = 0;
	public int px = 0;
	public int py = 0;

	public SkeletonAnimation skeleton;
	public string petName;
	private int rows;
	private int cols;
	public Vector2 position = default(Vector2);

	public void flushStatus (int _status) {
		status = _status;
		// Statuses 0 and 2 show the resting animation and stop movement; DOKill(false) stops
		// tweens without jumping them to their end.
		if (status == 0 || status == 2) {
			skeleton.AnimationName = petName + "xiuxi";
			transform.DOKill(false);
		} else if (status == 1) {
			randAnimationPath();
		}
		// Looping and Reset restart whichever animation name was just set.
		skeleton.loop = true;
		skeleton.Reset();
	}

	void move (Vector3[] path) {
		// Faces the pet left, using the flipped rotation, when the next waypoint lies to its left,
		// and turns it again at each waypoint.
		if (path[0].x < transform.localPosition.x) {
			transform.localRotation = new Quaternion(0,-180,0,0);
		} else {
			transform.localRotation = new Quaternion(0,0,0,1);
		}
		transform.DOLocalPath(path, 30, DG.Tweening.PathType.Linear, PathMode.Ignore, 10, null).OnWaypointChange((index) =>{
			// Once the index passes the last path entry the walk is over and a new action is
			// chosen.
			if (index < path.Length) {
				if (path[index].x < transform.localPosition.x) {
					transform.localRotation = new Quaternion(0,-180,0,0);
				} else {
					transform.localRotation = new Quaternion(0,0,0,1);
				}
			} else {
				randAnimationPath();
			}
		}).SetEase(Ease.Linear);
	}

	private void randAnimationPath () {
		// Random.Range(1, 5) gives 1 to 4, so two of the four outcomes walk.
		int orderNum = Random.Range(1, 5);
		if (orderNum == 1) {
			skeleton.AnimationName = petName + "yinshi";
			transform.DOKill(false);
		} else if (orderNum == 2) {
			skeleton.AnimationName = petName + "daiji";
			transform.DOKill(false);
		} else {
			skeleton.AnimationName = petName + "yidong";
			transform.DOKill(false);
			StartCoroutine(randPath());
		}

	}

	/// <summary>
	/// Index 1 to 5 picks one of five slots around yy, offset by ox or oy, each at its own depth;
	/// any other index leaves the position unchanged. The status is then reapplied.
	/// </summary>
	public void setPos(int index, float yy, float ox, float oy, int _cols, int _rows) {
		rows = _rows;
		cols = _cols;
		switch (index) {
		case 1:
			transform.localPosition = new Vector3(0, yy, -0.05f);
			break;
		case 2:
			transform.localPosition = new Vector3(-80-ox, yy, -0.05f);
			break;
		case 3:
			transform.localPosition = new Vector3(80+ox, yy, -0.05f);
			break;
		case 4:
			transform.localPosition = new Vector3(0, yy-oy, -0.1f);
			break;
		case 5:
			transform.localPosition = new Vector3(0, yy+oy, -0.01f);
			break;
		}
		flushStatus(status);
	}

	private Vector3 AtPoint (float x, float y) {
		// Isometric mapping: cell (2,3) gives x = 3*32 - 2*32 = 32, y = 2*16 + 3*16 + 20 = 100, z
		// = -(20-5)/100 = -0.15.
		return new Vector3(y*32f-x*32f, x*16f+y*16f+20f, (20-(x+y))/100f*-1);
	}

	public Node[,] nodes { get; set; }
	IEnumerator randPath () {
		// Waits one frame so the path is built after the current animation change; a pet set to
		// rest meanwhile stays put.
		yield return null;
		if (status != 1) yield break;

		// A new grid on every walk keeps parents and costs from the previous search from leaking
		// in.
		nodes = new Node[cols, rows];
		for (int x=0; x<cols; x++) { 
			for (int y=0; y<rows; y++) {
				nodes[x,y] = new Node(new Vector2(x,y));
				nodes[x,y].reset();
			}
		}

		Vector2 target;
		// The int Range excludes the upper bound, so targets lie in 0..cols-3 and 0..rows-3.
		target.x = Random.Range(0, cols-2);
		target.y = Random.Range(0, rows-2);
		PriorityQueue openList = new PriorityQueue();
		// position is the cell the last path headed for, so a new path starts there.
		if (position.x < 0)position.x=0;
		if (position.y < 0)position.y=0;
		Node start = nodes[(int)position.x, (int)position.y];
		Node goals = nodes[(int)target.x, (int)target.y];
		openList.Push(start);
		start.nodeTotalCost = 0.0f;
		start.estimatedCost = HeuristicEstimateCost(start.pos, goals.pos); 

		PriorityQueue closeList = new PriorityQueue();
		Node node = null;
		while(openList.Length != 0) {
			node = openList.First();
			if (node.pos == goals.pos){
				break;
			}

			ArrayList neighbours = new ArrayList();
			GetNeighbour(node.pos, neighbours);

			for (int i = 0; i < neighbours.Count; i++) {
				Node neighbourNode = (Node)neighbours[i];
				// Each step costs the distance between the cells: 1 straight, about 1.414
				// diagonal.
				if ( !closeList.Contains(neighbourNode) ) {
					float cost = HeuristicEstimateCost( node.pos, neighbourNode.pos);
					float totalCost = node.nodeTotalCost + cost;
					float neighbourNodeEstCost = HeuristicEstimateCost(neighbourNode.pos, goals.pos);
					neighbourNode.nodeTotalCost = totalCost;
					neighbourNode.parent = node;
					neighbourNode.estimatedCost = totalCost + neighbourNodeEstCost;

					if (!openList.Contains(neighbourNode)) {
						openList.Push(neighbourNode);
					}
				}
			} 
			closeList.Push(node);
			openList.Remove(node);
		}

		// After the loop, node is the goal if it was reached, otherwise the last node taken from
		// the open list.
		if (node.pos != target) {
			Debug.Log("没有找到");
		} else {
			
			ArrayList al = new ArrayList();
			while (node != null) {
				al.Add(node.pos);
				node = node.parent;
			}
			al.Reverse();//从起点位置开始
			// The first entry is the start cell the pet already stands on.
			al.RemoveAt(0);
			Vector3[] path = new Vector3[al.Count];
			for (int i=0; i<al.Count; i++) {
				Vector2 pos = (Vector2)al[i];
				path[i] = AtPoint(pos.x, pos.y);
			}

			// An empty path means the target equalled the start cell, so another action is chosen.
			if (path.Length <= 0) {
				Debug.Log ("path.Length <= 0");
				randAnimationPath ();
			} else {
				position = target;
				move (path);
			}
		}
	}
	
	/// <summary>
	/// Collects up to eight surrounding cells, straight and diagonal.
	/// </summary>
	void GetNeighbour(Vector2 pos, ArrayList neighbours) {
		int col = (int)pos.x;
		int row = (int)pos.y;

		int leftNodeCol = 0;
		int leftNodeRow = 0;
		leftNodeCol = col - 1;
		leftNodeRow = row;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);
		leftNodeCol = col - 1;
		leftNodeRow = row + 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);

		leftNodeCol = col +1;
		leftNodeRow = row;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);
		leftNodeCol = col + 1;
		leftNodeRow = row - 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);

		leftNodeCol = col;
		leftNodeRow = row + 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);
		leftNodeCol = col + 1;
		leftNodeRow = row + 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);

		leftNodeCol = col;
		leftNodeRow = row - 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);
		leftNodeCol = col - 1;
		leftNodeRow = row - 1;
		AssignNeighbour(leftNodeCol, leftNodeRow, neighbours);
	}

	private void AssignNeighbour(int col, int row, ArrayList neighbours) {
		// Cells outside the cols by rows grid and obstacle cells are never added.
		if (col >= 0 && row >= 0 && col < cols && row < rows) {
			Node neigbourNode = nodes[col, row];
			if (!neigbourNode.obstacle) {
				neighbours.Add(neigbourNode);
			}
		}
	}

	/// <summary>
	/// Follows parent links back from node and reverses them, giving the nodes from the search
	/// start to node.
	/// </summary>
	ArrayList CalculatePath(Node node) {
		ArrayList list = new ArrayList();
		while(node != null) {
			list.Add(node);
			node = node.parent;
		}
		list.Reverse();
		return list;
	}

	private float HeuristicEstimateCost(Vector2 curNode,Vector2 goalNode) {
		// Straight-line distance, e.g. (0,0) to (1,1) gives about 1.414.
		Vector2 vecCost = curNode - goalNode;
		return vecCost.magnitude;
	}
}
