/*
 * Keeps the shared order queue in UserData.instance.ORDER and the spine figures that show it.
 * orderList tops the queue up to twice Build.instance.master plus one, stamping each new order
 * with the current time and a delay. init, isGuest and update only consider orders whose time
 * since stime exceeds that delay, and update admits at most one unshown order per run. gotoBack
 * removes a served order and calls orderList to refill. The static instance is set in Awake, so it
 * is null until this component has woken.
 */
using UnityEngine;
using System.Collections.Generic;
using libs.core;
using entity;
using LitJson;
using DG.Tweening;

public class Order : MonoBehaviour {

	public static Order instance = null;
	private void Awake () {instance = this;}

	public GameObject __go_spine;

	public void init () {
		// Only due orders get a fresh figure here, placed by their list index; orders not yet due
		// are picked up later by update, which creates a figure when none exists.
		int sd = Util.dt2time();
		for (int i=0; i<UserData.instance.ORDER.Count; i++) {
			if ((sd - UserData.instance.ORDER[i].stime) > UserData.instance.ORDER[i].delay) {
				GameObject go = Instantiate(__go_spine) as GameObject;
				go.SetActive(true);
				go.transform.SetParent(transform);
				go.transform.localScale = new Vector3(100, 100, 1);
				OrderRole _or = UserData.instance.ORDER[i];
				_or.skeleton = go.GetComponent<SkeletonAnimation>();
				_or.setPos(i);
			}
		}
	}

	/// <summary>
	/// True when some due order has show set but not init; an empty queue gives false.
	/// </summary>
	public bool isGuest {
		get {
			int sd = Util.dt2time();
			for (int i=0; i<UserData.instance.ORDER.Count; i++) {
				if ((sd - UserData.instance.ORDER[i].stime) > UserData.instance.ORDER[i].delay) {
					if (UserData.instance.ORDER[i].show && !UserData.instance.ORDER[i].init) {
						return true;
					}
				}
			}
			return false;
		}
	}

	public int updateDelay = 0;
	public void update () {
		// With the counter starting at 0, the body first runs on the fifth call and then on every
		// fourth call, because the reset to 0 is followed by the increment below.
		if (updateDelay > 3) {
			updateDelay = 0;
			int sd = Util.dt2time();
			for (int i=0; i<UserData.instance.ORDER.Count; i++) {
				if ((sd - UserData.instance.ORDER[i].stime) > UserData.instance.ORDER[i].delay) {
					if (!UserData.instance.ORDER[i].show) {
						OrderRole or = UserData.instance.ORDER[i];
						if (or.skeleton == null) {
							GameObject go = Instantiate(__go_spine) as GameObject;
							go.SetActive(true);
							go.transform.SetParent(transform);
							go.transform.localScale = new Vector3(100, 100, 1);
							or.skeleton = go.GetComponent<SkeletonAnimation>();
						}
						// The break moves only the first due, unshown order per run, to its
						// current index.
						or.gotoPos(i);
						break;
					}
				}
			}
		}
		updateDelay++;
	}

	/// <summary>
	/// Gives each order its current list position, so indices match the list again after removals.
	/// </summary>
	public void flushRank () {
		for (int j=0; j<UserData.instance.ORDER.Count; j++) {
			UserData.instance.ORDER[j].resetIndex(j);
		}
	}

	public void gotoBack (int orderId, int type) {
		for (int i=0; i<UserData.instance.ORDER.Count; i++) {
			if (UserData.instance.ORDER[i].orderId == orderId) {
				OrderRole or = UserData.instance.ORDER[i];
				UserData.instance.ORDER.RemoveAt(i);
				or.gotoBack(type);
			}
		}
		// The refill delay is compared against the dt2time difference, so type 1 orders reappear
		// much sooner than others.
		if (type == 1) {
			orderList(5);
		} else {
			orderList(600);
		}
	}

	public void DestroyOrderRole (GameObject go) {
		Destroy(go);
	}

	public void orderList (int delay = 0) {
		Dictionary<int, OrderVo> __config = BaseEntity<OrderVo>.list;
		// Example: master 2 gives a target of 5; with 3 queued, 2 new orders are made; a queue
		// already at or above the target gets none.
		int order = Build.instance.master * 2 + 1;
		int slevel = UserData.instance.level;
		int sdOrderNum = UserData.instance.ORDER.Count;
		if (order > sdOrderNum) {
			order = order - sdOrderNum;
			Dictionary<int, Dictionary<int, int>> dic = new Dictionary<int, Dictionary<int, int>>();
			foreach (int e in __config.Keys) {
				// Only entries with unlock <= level <= uplock count, and each such entry's group
				// gets a bucket even if every entry in it is then filtered out.
				if (slevel >= __config[e].unlock && slevel <= __config[e].uplock) {
					if (!dic.ContainsKey(__config[e].group)) dic.Add(__config[e].group, new Dictionary<int, int>());
					// Below level 10, a player who owns any items only gets entries whose itemId
					// is in ITEM; a player with no items gets all of them.
					if (UserData.instance.level < 10) {
						if (UserData.instance.ITEM.Count > 0) {
							if (UserData.instance.ITEM.ContainsKey(__config[e].itemId)) {
								dic[__config[e].group].Add(e, 1);
							}
						} else {
							dic[__config[e].group].Add(e, 1);
						}
					} else if (UserData.instance.level < 20) {
						// Random.Range on ints excludes the upper bound, so this is 1 or 2 and
						// about half the entries at levels 10 to 19 skip the item filter; from
						// level 20 every entry is kept.
						if (Random.Range(1,3) == 1) {
							dic[__config[e].group].Add(e, 1);
						} else {
							if (UserData.instance.ITEM.Count > 0) {
								if (UserData.instance.ITEM.ContainsKey(__config[e].itemId)) {
									dic[__config[e].group].Add(e, 1);
								}
							} else {
								dic[__config[e].group].Add(e, 1);
							}
						}
					} else {
						dic[__config[e].group].Add(e, 1);
					}
				}
			}
			// One candidate id is drawn from each non-empty group, so an order's items come from
			// different groups.
			List<int> groupKeysList = new List<int>();
			foreach (int group in dic.Keys) {
				if (dic[group].Count > 0) {
					int id = Util.rand(dic[group]);
					groupKeysList.Add(id);
				}
			}
			// Keys 1 to 4 are paired with the level's odds1 to odds4; the key Util.rand returns is
			// passed to Util.rands with the candidate ids.
			Dictionary<int, int> dicGroupNum = new Dictionary<int, int>();
			dicGroupNum.Add(1,Conf.level(slevel).odds1);
			dicGroupNum.Add(2,Conf.level(slevel).odds2);
			dicGroupNum.Add(3,Conf.level(slevel).odds3);
			dicGroupNum.Add(4,Conf.level(slevel).odds4);
			for (int i=0; i<order; i++) {
				// Rebuilt for every order so each draw starts from the full candidate set; the
				// dictionary keys drop any repeated id.
				Dictionary<int, int> _groupKeysList = new Dictionary<int, int>();
				for (int j=0; j<groupKeysList.Count; j++) {
					if (!_groupKeysList.ContainsKey(groupKeysList[j])) {
						_groupKeysList.Add(groupKeysList[j] ,1);
					}
				}
				int star = 1;
				int group = Util.rand(dicGroupNum);
				int exp = 0;
				int gold = 0;
				List<int> keys = Util.rands(_groupKeysList, group, true);

				JsonWriter w = new JsonWriter ();
				w.WriteArrayStart();
				for (int j=0; j<keys.Count; j++) {
					// Example: level exp 3000, order exp 5, unlock 10 gives 50/10 = 5, 60*5*5 =
					// 1500, 3000/1500 + 1 = 3, so num is 3 and the order earns 15 exp and three
					// times the item's gold.
					int num = Mathf.RoundToInt(Conf.level(slevel).exp/(60f*Conf.order(keys[j]).exp*(50f/Conf.order(keys[j]).unlock))+1);
					int itemId = Conf.order(keys[j]).itemId;
					w.WriteObjectStart();
					w.WritePropertyName("itemId"); w.Write(itemId);
					w.WritePropertyName("num"); w.Write(num);
					w.WriteObjectEnd();
					exp = exp + Conf.order(keys[j]).exp * num;
					gold = gold + Conf.order(keys[j]).gold * num;
				}
				w.WriteArrayEnd ();

				OrderRole or = new OrderRole();
				// Incremented before use, so each new order takes the next unused id.
				UserData.instance.orderCount += 1;
				or.orderId = UserData.instance.orderCount;
				or.item = JsonMapper.ToObject(w.ToString());
				or.star = star;
				// Gives a style from 1 to 12.
				or.style = Random.Range(1,13);
				or.exp = exp;
				or.gold = gold;
				or.stime = Util.dt2time();
				or.delay = delay;
				// Set before Add: the slot the order takes in ORDER.
				or.atIndex = UserData.instance.ORDER.Count;

				// Unlike init, every new order gets its figure at once, even while it is still
				// waiting out its delay.
				GameObject go = Instantiate(__go_spine) as GameObject;
				go.SetActive(true);
				go.transform.SetParent(transform);
				go.transform.localScale = new Vector3(100, 100, 1);
				or.skeleton = go.GetComponent<SkeletonAnimation>();

				UserData.instance.ORDER.Add(or);
			}
		}
	}
}
