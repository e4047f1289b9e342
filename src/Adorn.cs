using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 地图装饰：荒地（广告宣传牌）、断桥、煤球精灵。
/// Each UserData.obstruct entry "area|pos|status|time[|n]" is a 3 x 3 plot: areas "a" and "c" lie on
/// the home island, "b" and "d" past the bridge, and pos 1..5 run along y. Status 1 may be cleared,
/// 3 is being cleared, 0 with a time is cleared land; any other entry is still locked.
/// </summary>
public class Adorn : MonoBehaviour {
	public static Adorn instance = null;

	public GameObject __go_board;		// 荒地宣传牌
	public GameObject __go_bridge;		// 断桥
	public GameObject __go_coal_ghost;	// 煤球精灵

	public List<Vector2> obstacle = new List<Vector2>();		// 不能放置的格子
	public List<Vector2> flowerObstacle = new List<Vector2>();	// 不能行走的荒地格子
	public List<CoalGhost> coalGhost = new List<CoalGhost>();
	public Dictionary<string, string> lawn = new Dictionary<string, string>();	// "x{X}y{Y}" => 荒地信息，'|' 换成 '_'
	public List<string> bridge = new List<string>();			// 桥的格子

	// First cell of each area; pos n starts (n - 1) * SIZE rows further.
	private Dictionary<string, Vector2> area = new Dictionary<string, Vector2>() {
		{"a", new Vector2(0, 0)}, {"c", new Vector2(33, 0)}, {"b", new Vector2(0, 21)}, {"d", new Vector2(33, 21)}
	};
	private const int SIZE = 3;
	private const int GHOST_TOTAL = 3;
	private List<GameObject> boards = new List<GameObject>();

	void Awake() {
		instance = this;
		// The bridge spans x 17..19 over the water rows 17..20.
		for (int x = 17; x <= 19; x++) {
			for (int y = 17; y <= 20; y++) {
				bridge.Add("x" + x + "y" + y);
			}
		}
		layout();
	}

	/// <summary>
	/// 荒地状态变化后刷新
	/// </summary>
	public void refresh() {
		layout();
		Worker.instance.refreshAStar();
	}

	/// <summary>
	/// 修桥后刷新，桥那边的格子可以行走
	/// </summary>
	public void openBridge() {
		refresh();
	}

	private void layout() {
		obstacle.Clear();
		flowerObstacle.Clear();
		lawn.Clear();
		for (int i = 0; i < boards.Count; i++) {
			Destroy(boards[i]);
		}
		boards.Clear();
		// Nothing is placed on the water rows, the bridge included.
		for (int x = 0; x < 36; x++) {
			for (int y = 17; y <= 20; y++) {
				obstacle.Add(new Vector2(x, y));
			}
		}
		for (int i = 0; i < UserData.instance.obstruct.Count; i++) {
			string[] info = UserData.instance.obstruct[i].ToString().Split('|');
			if (info[2] == "0" && info[3] != "0") {
				continue;	// 已开垦
			}
			int ox = (int)area[info[0]].x;
			int oy = (int)area[info[0]].y + (int.Parse(info[1]) - 1) * SIZE;
			for (int x = ox; x < ox + SIZE; x++) {
				for (int y = oy; y < oy + SIZE; y++) {
					obstacle.Add(new Vector2(x, y));
					flowerObstacle.Add(new Vector2(x, y));
					if (info[2] == "1" || info[2] == "3") {
						lawn.Add("x" + x + "y" + y, string.Join("_", info));
					}
				}
			}
			GameObject go = Instantiate(__go_board) as GameObject;
			go.SetActive(true);
			go.name = "board_" + info[0] + info[1];
			go.transform.SetParent(transform);
			go.transform.localPosition = Util.GridPoint(ox + 1, oy + 1, 1, 1);
			boards.Add(go);
		}
		__go_bridge.SetActive(!UserData.instance.bridge["status"].ToString().Equals("2"));
	}

	/// <summary>
	/// 在一个空闲的格子上放一个煤球精灵，最多三个
	/// </summary>
	public void RefreshCoalGhost() {
		if (coalGhost.Count >= GHOST_TOTAL || Worker.normalList.Count == 0) {
			return;
		}
		Vector2 pos = Worker.normalList[Random.Range(0, Worker.normalList.Count)].pos;
		// A taken cell skips this round; a later one tries again.
		if (UserData.instance.isCollide((int)pos.x, (int)pos.y, 1, 1, -1)) {
			return;
		}
		for (int i = 0; i < coalGhost.Count; i++) {
			if (coalGhost[i].position.Equals(pos)) {
				return;
			}
		}
		GameObject go = Instantiate(__go_coal_ghost) as GameObject;
		go.SetActive(true);
		go.name = "CoalGhost-x" + pos.x + "y" + pos.y;
		go.transform.SetParent(transform);
		go.transform.localScale = new Vector3(100, 100, 100);
		go.transform.localPosition = Util.GridPoint(pos.x, pos.y, 1, 1);
		CoalGhost ghost = go.GetComponent<CoalGhost>();
		ghost.position = pos;
		coalGhost.Add(ghost);
	}
}
