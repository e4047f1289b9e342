/*
 * Drives the harbour scene: the boat flagged for display in UserData.BOAT, drawn under __go_boat,
 * and the ports in __go_gangkou where boats berth. Boat data comes from request 9001 into
 * UserData.BOAT, and each port's state lives in UserData.BERTH under the port's name, its 1-based
 * index. evt_select_port stores the chosen port in pos, and berth, leave and expel all send that
 * pos, so a port must be selected first. On a 9003 reply they update BERTH locally and slide the
 * port's sprite in or out. The market and locked-port handlers do nothing when
 * Const.Session.userId differs from viewId, and evt_select_port takes a separate path in that
 * case.
 */
using UnityEngine;
using libs.obdeno;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;

public class UIBoat : MonoBehaviour
{
    public GameObject[] __go_gangkou;
    public GameObject __go_market;
    public GameObject __go_boat;

    public static UIBoat instance =null;

    /// <summary>
    /// Name of the port last passed to evt_select_port; it is sent as posId, and minus 1 it indexes
    /// __go_gangkou.
    /// </summary>
    private string pos;

    void Awake()
    {
    	instance = this ;
    	// Clicks on the market are ignored while any dialog is open or while viewing another
    	// player's harbour.
    	UIEventListener.Get(__go_market).onClick = delegate(GameObject go) {
			Sound.instance.Play("ButtonOn");
			if (UIDialog.DIALOG_IS_OPEN)
			{
				return;
			}
    		if (Const.Session.userId != Const.Session.viewId)
    		{
    			return;
    		}
    		UIDialog.instance.show("UI_DIALOG_BOAT");
    	} ;
    	// Port names become their 1-based index, the key into UserData.BERTH; every port starts
    	// bound to evt_lock_port until update() rebinds it.
    	for (int i = 0; i < __go_gangkou.Length; i++) {
            __go_gangkou[i].name = (i + 1).ToString();
    		UIEventListener.Get(__go_gangkou[i]).onClick = evt_lock_port;
    	}

        // A visitor's view is drawn from the boat data already held; on one's own harbour the list
        // is fetched first and drawn in the callback.
        if (Const.Session.userId != Const.Session.viewId)
        {
            setBoat(0);
        }
        else
        {
            Recv.send(9001, "{}", delegate(string[] res)
            {
                // The reply may hold several messages; only the first with op 9001 is used,
                // replacing the whole BOAT dictionary and the three totals.
                for (int i = 0; i < res.Length; i++)
                {
                    Parse p = libs.util.Json.parse(res[i]);
                    if (p.op.Equals("9001"))
                    {
                        JsonData j = p.msg;
                        UserData.instance.BOAT.Clear();
                        // If list is not a JSON object, BOAT stays empty.
                        if (j["list"].IsObject) 
                        {
                            foreach (string k in j["list"].Inst_Object.Keys)
                            {
                                UserData.instance.BOAT.Add(int.Parse(k), j["list"][k]);
                            }
                        }
                        UserData.instance.BOAT_TOTAL = int.Parse(j["total"].ToString());
                        UserData.instance.BOAT_EXTEND = int.Parse(j["extend"].ToString());
                        UserData.instance.BOAT_COUNT = int.Parse(j["count"].ToString());
                        setBoat(0);
                        break;
                    }
                }
            });
        }
    }

    // 设置船
    public void setBoat(int toId)
    {
        // With toId above 0, the boat with that key is drawn and every other boat scanned gets
        // display "0"; with toId 0 or less, the first boat already flagged is drawn.
        foreach (int key in UserData.instance.BOAT.Keys)
        {
            
            if (toId > 0)
            {
                //视角玩家
                if (key == toId)
                {
                    // A boat already flagged as displayed is not rebuilt, and the scan stops
                    // there.
                    if (int.Parse(UserData.instance.BOAT[key]["display"].ToString()) == 1)
                    {
                        break;
                    }
                    else
                    {
                        // Any previous sprite is removed first, so only one boat named boat stays
                        // under __go_boat.
                        if (__go_boat.transform.FindChild("boat") != null)
                        {
                            Destroy(__go_boat.transform.FindChild("boat").gameObject);
                        }
                        UserData.instance.BOAT[key]["display"] = "1";
                        createBoat(key);
                    }
                }
                else
                {
                    UserData.instance.BOAT[key]["display"] = "0";
                }
            }
            else
            {
                if (int.Parse(UserData.instance.BOAT[key]["display"].ToString()) > 0)
                {
                    createBoat(key);
                    break;
                }
            }
        }

        // Each port is redrawn from BERTH: a userId above 0 marks it occupied, and boatSid names
        // the boat config whose photo is loaded.
        if (UserData.instance.BERTH.Count > 0)
        {
            for (int i = 0; i < __go_gangkou.Length; i++)
            {
                __go_gangkou[i].name = (i + 1).ToString();
                Transform bs = __go_gangkou[i].transform.FindChild("Boat");
                JsonData port = UserData.instance.BERTH[__go_gangkou[i].name];
                // The boat drawn at the port goes first; an occupied port then draws its berthed boat.
                if (bs.FindChild("boat") != null)
                {
                    Destroy(bs.FindChild("boat").gameObject);
                }
                if (int.Parse(port["userId"].ToString()) > 0)
                {
                    entity.BoatVo boat = Conf.boat(int.Parse(port["boatSid"].ToString()));
                    GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/" + boat.photo)) as GameObject;
                    go.name = "boat";
                    go.transform.SetParent(bs);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    go.transform.localScale = new Vector3(1, 1, 1);

                    // GetComponentsInChildren lists the root first, so the root keeps its z and
                    // each later transform has its index subtracted from its local z.
                    Transform[] trs = go.GetComponentsInChildren<Transform>();
                    for (int j = 0; j < trs.Length; j++)
                    {
                        trs[j].localPosition -= new Vector3(0, 0, j);
                    }
                }
            }
        }
    }

    // 创建船
    private void createBoat(int id)
    {
        // The BOAT entry's boatId field is the config id passed to Conf.boat; the dictionary key
        // is the id sent as boatId in requests.
        entity.BoatVo boat = Conf.boat(int.Parse(UserData.instance.BOAT[id]["boatId"].ToString()));

        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/"+boat.photo)) as GameObject;
        go.name = "boat";
        go.transform.SetParent(__go_boat.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = new Quaternion(0, 0, 0, 0);
        go.transform.localScale = new Vector3(1, 1, 1);
		// Pressing the sprite's Background collider opens the market; UIDragCamera is added so a
		// drag that starts on the boat still moves the camera.
		PolygonCollider2D poly = go.transform.FindChild("Background").GetComponent<PolygonCollider2D>();
		if (poly != null)
		{
			UIDragCamera dca = poly.gameObject.AddComponent<UIDragCamera>();
			dca.draggableCamera = Build.instance.__go_camera.GetComponent<UIDraggableCamera>();
			UIEventListener.Get(poly.gameObject).onPress = (gos, state) => {
				if (state)
				{
					openMarket();
				}
			} ;
		}
		
        // Here the index is added to z, the opposite sign from the berthed boats.
        Transform[] trs = go.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trs.Length; i++)
        {
            trs[i].localPosition += new Vector3(0, 0, i);
        }
    }

	private void openMarket()
	{
		Sound.instance.Play("ButtonOn");
		// Nothing opens while another dialog is up.
		if (UIDialog.DIALOG_IS_OPEN)
		{
			return;
		}
		UIDialog.instance.show("UI_DIALOG_MARKET");
	}

    public void update()
    {
    	// Ports at indexes 0 to 4 unlock at levels 10, 20, 30, 40 and 50, the levels evt_lock_port
    	// quotes; an unlocked port swaps its Bad child for Active and gets evt_select_port.
    	// Nothing here locks a port again, and reaching level 50 needs at least five ports.
    	if (UserData.instance.level >= 10) 
    	{
			__go_gangkou[0].transform.FindChild("Active").gameObject.SetActive(true);
			__go_gangkou[0].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(__go_gangkou[0]).onClick = evt_select_port;
    	}
		if (UserData.instance.level >= 20) 
		{
			__go_gangkou[1].transform.FindChild("Active").gameObject.SetActive(true);
			__go_gangkou[1].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(__go_gangkou[1]).onClick = evt_select_port;
		}
		if (UserData.instance.level >= 30) 
		{
			__go_gangkou[2].transform.FindChild("Active").gameObject.SetActive(true);
			__go_gangkou[2].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(__go_gangkou[2]).onClick = evt_select_port;
		}
		if (UserData.instance.level >= 40) 
		{
			__go_gangkou[3].transform.FindChild("Active").gameObject.SetActive(true);
			__go_gangkou[3].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(__go_gangkou[3]).onClick = evt_select_port;
		}
		if (UserData.instance.level >= 50) 
		{
			__go_gangkou[4].transform.FindChild("Active").gameObject.SetActive(true);
			__go_gangkou[4].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(__go_gangkou[4]).onClick = evt_select_port;
		}
    }

	private void evt_select_port(GameObject go)
	{
		Sound.instance.Play("ButtonOn");
		if(go==null){
			return;
		}
		if (UIDialog.DIALOG_IS_OPEN)
		{
			return;
		}
		// pos is stored before branching, so a later berth, leave or expel acts on this port.
		pos = go.name;
    	if (Const.Session.userId != Const.Session.viewId)
    	{
    		// A visitor who taps an occupied port gets its berth dialog; an empty port first
    		// reloads the boat list and then opens the boat dialog.
    		if (int.Parse(UserData.instance.BERTH[go.name]["userId"].ToString()) > 0) 
    		{
    			UIDialog.instance.show("UI_DIALOG_BOAT_BERTH");
    			BoatBerth.intsance.setData(go.name);
    		}
    		else 
    		{
    			Recv.send(9001, "{}", delegate(string[] res)
    			{
    				for (int i = 0; i < res.Length; i++)
    				{
    					Parse p = libs.util.Json.parse(res[i]);
    					if (p.op.Equals("9001"))
    					{
    						JsonData j = p.msg;
    						UserData.instance.BOAT.Clear();
    						if (j["list"].IsObject) 
    						{
    							foreach (string k in j["list"].Inst_Object.Keys)
    							{
    								UserData.instance.BOAT.Add(int.Parse(k), j["list"][k]);
    							}
    						}
    						UserData.instance.BOAT_TOTAL = int.Parse(j["total"].ToString());
    						UserData.instance.BOAT_EXTEND = int.Parse(j["extend"].ToString());
    						UserData.instance.BOAT_COUNT = int.Parse(j["count"].ToString());
    						UIDialog.instance.show("UI_DIALOG_BOAT");
    						break;
    					}
    				}
    			});
    		}
    	}
    	else
    	{
			// The owner gets a tip instead of a dialog when there is no berth data or the port is
			// empty.
			if (UserData.instance.BERTH.Count > 0) 
			{
				if (int.Parse(UserData.instance.BERTH[go.name]["userId"].ToString()) > 0) 
				{
					UIDialog.instance.show("UI_DIALOG_BOAT_BERTH");
					BoatBerth.intsance.setData(go.name);
				}
				else
				{
                    UIDialog.instance.tips("还没有好友来停船呀！");
				}
			} 
			else
			{
                UIDialog.instance.tips("还没有好友来停船呀！");
			}
    	}
    }

	private void evt_lock_port(GameObject go)
	{
		Sound.instance.Play("ButtonOn");
		if (UIDialog.DIALOG_IS_OPEN)
		{
			return;
		}
		if (Const.Session.userId != Const.Session.viewId)
		{
			return;
		}
        // The unlock level is the port's name times 10, so port "3" shows 30.
        UIDialog.instance.tips(string.Format("{0}级解锁", int.Parse(go.name) * 10));
	}

	public void berth(string id)
	{
		Dictionary<string, string> obj = new Dictionary<string, string>();
		// Request 9004 carries the selected port, the harbour's owner as toId and the boat id as a
		// string.
		obj.Add("posId", pos);
		obj.Add("toId", Const.Session.viewId.ToString());
		obj.Add("boatId", id);
		Recv.send(9004, libs.util.Json.encode(obj), delegate(string[] res)
		{
			for (int i = 0; i < res.Length; i++)
			{
				Parse p = libs.util.Json.parse(res[i]);
				// Success is recognised by a message with op 9003, not 9004.
				if (p.op.Equals("9003"))
				{
					// BOAT must hold an entry for id, loaded by a 9001 fetch, to find the boat's
					// config.
					entity.BoatVo boat = Conf.boat(int.Parse(UserData.instance.BOAT[int.Parse(id)]["boatId"].ToString()));
					Transform bs = __go_gangkou[int.Parse(pos) - 1].transform.FindChild("Boat");
                    GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/" + boat.photo)) as GameObject;
					go.name = "boat";
					go.transform.SetParent(bs);
					// The new sprite starts at (-180, -80) and sails to the port's origin over 2
					// s.
					go.transform.localPosition = new Vector3(-180, -80, 0);
					go.transform.localRotation = new Quaternion(0, 0, 0, 0);
					go.transform.localScale = new Vector3(1, 1, 1);
                    Transform[] trs = go.GetComponentsInChildren<Transform>();
                    for (int j = 0; j < trs.Length; j++)
                    {
                        trs[j].localPosition -= new Vector3(0, 0, j);
                    }

					// BERTH is updated to match: the current user, the boat id, its config id as
					// boatSid, and a start time from Util.dt2time.
					UserData.instance.BERTH[pos]["userId"] = Const.Session.userId;
					UserData.instance.BERTH[pos]["boatId"] = id;
					UserData.instance.BERTH[pos]["boatSid"] = UserData.instance.BOAT[int.Parse(id)]["boatId"];
					UserData.instance.BERTH[pos]["stime"] = Util.dt2time();
					UIDialog.instance.hide("UI_DIALOG_BOAT");
					go.transform.DOLocalMove(Vector3.zero, 2f);
					break;
				}
			}
		});
	}

	public void leave(int boatId)
	{
		Dictionary<string, string> obj = new Dictionary<string, string>();
        obj.Add("posId", pos);
		obj.Add("boatId", boatId.ToString());
		Recv.send(9007, libs.util.Json.encode(obj), delegate(string[] res)
		{
			for (int i = 0; i < res.Length; i++)
			{
				Parse p = libs.util.Json.parse(res[i]);
				if (p.op.Equals("9003"))
				{
                    // The sprite sails back to (-180, -80) over 2 s and is destroyed when the
                    // tween completes.
                    Transform left = __go_gangkou[int.Parse(pos) - 1].transform.FindChild("Boat/boat");
                    left.DOLocalMove(new Vector3(-180, -80, 0), 2f).OnComplete(delegate() {
                    	Destroy(left.gameObject);	
                    });

					// Zeroing userId marks the port empty for setBoat and evt_select_port.
					UserData.instance.BERTH[pos]["userId"] = 0;
					UserData.instance.BERTH[pos]["boatId"] = 0;
					UserData.instance.BERTH[pos]["boatSid"] = 0;
					UserData.instance.BERTH[pos]["stime"] = 0;
					UIDialog.instance.hide("UI_DIALOG_BOAT_BERTH");
					break;
				}
			}
		});
	}

	/// <summary>
	/// Works like leave, but request 9006 also sends toId; the same 9003 reply clears the port.
	/// </summary>
	public void expel(int toId, int boatId)
	{
		Dictionary<string, string> obj = new Dictionary<string, string>();
        obj.Add("toId", toId.ToString());
		obj.Add("posId", pos);
        obj.Add("boatId", boatId.ToString());
		Recv.send(9006, libs.util.Json.encode(obj), delegate(string[] res)
		{
			for (int i = 0; i < res.Length; i++)
			{
				Parse p = libs.util.Json.parse(res[i]);
				if (p.op.Equals("9003"))
				{
					Transform expelled = __go_gangkou[int.Parse(pos) - 1].transform.FindChild("Boat/boat");
					expelled.DOLocalMove(new Vector3(-180, -80, 0), 2f).OnComplete(delegate() {
						Destroy(expelled.gameObject);	
					});

					UserData.instance.BERTH[pos]["userId"] = 0;
					UserData.instance.BERTH[pos]["boatId"] = 0;
					UserData.instance.BERTH[pos]["boatSid"] = 0;
					UserData.instance.BERTH[pos]["stime"] = 0;
					UIDialog.instance.hide("UI_DIALOG_BOAT_BERTH");
					break;
				}
			}
		});
	}

	private void destroyLeftBoat()
	{
        // The port index is pos minus 1, so "2" gives __go_gangkou[1].
        Destroy(__go_gangkou[int.Parse(pos) - 1].transform.FindChild("Boat/boat").gameObject);
	}

	private void destroyExpelledBoat()
	{
        Destroy(__go_gangkou[int.Parse(pos) - 1].transform.FindChild("Boat/boat").gameObject);
	}

	public void addBoat(int boatSid)
	{
		// Request 9010 sends boatSid as a JSON string value; a 9001 reply reloads BOAT and the
		// totals, but no sprite is redrawn here.
		Recv.send(9010, "{\"boatSid\":\""+boatSid+"\"}", delegate(string[] res)
		{
			for (int i = 0; i < res.Length; i++)
			{
				Parse p = libs.util.Json.parse(res[i]);
				if (p.op.Equals("9001"))
				{
					JsonData j = p.msg;
					UserData.instance.BOAT.Clear();
					if (j["list"].IsObject) 
					{
						foreach (string k in j["list"].Inst_Object.Keys)
						{
							UserData.instance.BOAT.Add(int.Parse(k), j["list"][k]);
						}
					}
					UserData.instance.BOAT_TOTAL = int.Parse(j["total"].ToString());
					UserData.instance.BOAT_EXTEND = int.Parse(j["extend"].ToString());
					UserData.instance.BOAT_COUNT = int.Parse(j["count"].ToString());
					break;
				}
			}
		});
	}
}
