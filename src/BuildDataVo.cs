/*
 * Keeps the live state of one placed building: the constructor parses it from a '|'-separated
 * record, and json() writes it back in the same layout. The typeId chooses the behaviour in almost
 * every method. Type 1 keeps a planted item in args1, type 2 shows a fruit child, type 3 owns a
 * dictionary of Pet components, and type 4 runs work and complete queues. The caller must assign
 * go and call init() before update(), collect() or the tween methods, because init finds the
 * effect slots and loads pets and queues from the extra JSON. update() recomputes every timer from
 * Util.dt2time(), moves finished stages forward and keeps UserData.instance.worker and the shown
 * role in step.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using LitJson;
using common;
using entity;

public class BuildDataVo
{
  public GameObject roleGo = null;
  public int id; //唯一标识
  public int staticId;//静态表id
  public int typeId;//类型
  /// <summary>
  /// Set true only by the constructor, for staticId 6001 to 6005; flip() then skips chaining the
  /// shiver shake.
  /// </summary>
  public bool master = false;
  /// <summary>
  /// Each type moves through its own values: type 1 goes 3 to 4 in update() and back to 1 in
  /// collect(); type 2 goes 3 to 4 and back to 3; type 4 uses 0 while under construction and any
  /// value above 0 after that.
  /// </summary>
  public int status;//当前状态4:可收获（已饱和）,3:未饱和【农田、果树】 2:繁殖中 1:空闲 0:建造中
  /// <summary>
  /// Start of the running timer in Util.dt2time() units. The remaining time is always the buffered
  /// duration minus (now - etime), so setting etime to 0 makes a timer finish at the next update().
  /// </summary>
  public int etime;//时间
  public int x, y, w, h, continuous;
  public int angle;
  /// <summary>
  /// Construction start for type 4. The construction branches of update(), sPrice() and aPrice()
  /// measure the elapsed time from this value.
  /// </summary>
  public int ctime;
  /// <summary>
  /// For type 1 this holds the item id planted by plant(); 0 means the plot is empty, and collect()
  /// sets it back to 0.
  /// </summary>
  public int args1;
  /// <summary>
  /// The parsed ninth record field. Only init() reads it, and only to fill pet, work and complete.
  /// </summary>
  private JsonData data;//额外数据
  /// <summary>
  /// Never changed here; json() copies it back as the tenth field.
  /// </summary>
  public int htime;
  public int gx, gy;
  public string shape, icon, name;
  public bool role = false;

  /// <summary>
  /// work[0] is the item in production, timed from etime. Later entries wait and start when the one
  /// before them finishes.
  /// </summary>
  public List<int> work = new List<int> (); //加工队列
  public List<int> complete = new List<int>(); //完成队列

  public GameObject go;
  public Transform effect = null;

  /// <summary>
  /// Keyed by the pet id from the extra JSON. A Pet's status cycles 0 (plant/feeding set it to 1),
  /// 1 (update flushes it to 2 when its timer ends) and 2 (collect resets it to 0).
  /// </summary>
  public Dictionary<int,Pet> pet = new Dictionary<int, Pet>(); //畜牧动物队列
  /// <summary>
  /// Slot objects under the effect child: five for type 3 and ten for type 4. update() shows one
  /// slot for each ready product, counting from the front.
  /// </summary>
  private List<GameObject> itemPos = new List<GameObject>(); //道具队列
  /// <summary>
  /// Rest position. shiver() refreshes it before it shakes the object, and unflip() puts the object
  /// back there.
  /// </summary>
  public Vector3 position = Vector3.zero;
  /// <summary>
  /// Elapsed share of the current timer, set by update(). Example: elapsed 150 of a 600 duration
  /// gives 0.25.
  /// </summary>
  public float fillAmount = 0;
  public string cdtime = "00:00";

  /// <summary>
  /// Role attached to this building. When the work or construction ends, the role is told to stop
  /// and this is cleared; if no role is attached, a new one is created at x,y instead.
  /// </summary>
  public Role Work;

  /// <summary>
  /// Holds the colour tweens that blink() makes through changeColor, so that unblink() can kill
  /// them.
  /// </summary>
  private List<Tweener> binker = new List<Tweener>();

  public BuildDataVo (string strId, string str)
  {
    // Layout of the parts: staticId|status|etime|x|y|angle|ctime|args1|extraJson|htime. A record
    // with fewer than ten parts throws IndexOutOfRangeException, and a non-numeric field throws
    // FormatException. The extra JSON must not contain '|', or the split shifts the fields after
    // it.
    string[] parts = str.Split ('|');
    id = int.Parse (strId);
    staticId = int.Parse (parts [0]);
    if (staticId >= 6001 && staticId <= 6005) {
      master = true;
    }
    status = int.Parse (parts [1]);
    etime = int.Parse (parts [2]);
    x = int.Parse (parts [3]);
    y = int.Parse (parts [4]);
    angle = int.Parse (parts [5]);
    ctime = int.Parse (parts [6]);
    args1 = int.Parse (parts [7]);
    // Footprint, icon, continuous flag, type and name all come from the static config for
    // staticId, not from the record.
    w = Conf.build (staticId).sx;
    h = Conf.build (staticId).sy;
    icon = Conf.build (staticId).icon;
    continuous = Conf.build (staticId).continuous;
    typeId = Conf.build (staticId).typeId;
    name = Conf.build (staticId).name;
    data = JsonMapper.ToObject (parts [8]);
    htime = int.Parse (parts [9]);
  }

  /// <summary>
  /// Rebuilds the record in the constructor's layout, so the constructor can read the result again.
  /// The extra part becomes an object with work and complete, and empty learn and helper arrays,
  /// for type 4. It becomes an object keyed by pet id for type 3 when pets exist, and "[]"
  /// otherwise.
  /// </summary>
  public string json ()
  {
    string extra = "[]";
    if (typeId == 4) {
      string workStr = string.Empty;
      // Joins the ids with commas. Example: work [5,7] and empty complete give
      // {"learn":[],"work":[5,7],"complete":[],"helper":[]}.
      for (int i = 0; i < work.Count; i++) {
        if (i > 0) {
          workStr += ",";
        }
        workStr += work [i];
      }
      string completeStr = string.Empty;
      for (int i = 0; i < complete.Count; i++) {
        if (i > 0) {
          completeStr += ",";
        }
        completeStr += complete [i];
      }
      extra = "{\"learn\":[],\"work\":[" + workStr + "],\"complete\":[" + completeStr + "],\"helper\":[]}";
    } else if (typeId == 3 && pet.Count > 0) {
      extra = "{";
      bool first = true;
      foreach (int index in pet.Keys) {
        if (!first) {
          extra += ",";
        }
        // Only each pet's status and etime are written; init() reads back exactly these two keys.
        extra += "\"" + index + "\":{\"status\":" + pet [index].status + ",\"etime\":" + pet [index].etime + "}";
        first = false;
      }
      extra += "}";
    }
    return staticId + "|" + status + "|" + etime + "|" + x + "|" + y + "|" + angle + "|" + ctime + "|" + args1 + "|" + extra + "|" + htime;
  }

  public void init(){
    // itemPos is cleared so that a second init() does not add the slots twice.
    itemPos.Clear ();

    // Pets, slots and the type 4 queues load only when the child PutItemEff exists; the
    // construction and fruit setup below run either way.
    effect = go.transform.FindChild ("PutItemEff");
    if (null != effect) {
      effect.gameObject.SetActive (false);
      //初始化小动物列表
      if (typeId == 3) {
        // An empty JSON array, which json() writes for a pen with no pets, has Count 0 and skips
        // this loop.
        if (data.Count > 0) {
          // i is the placement slot passed to setPet, counted from 1. It is separate from the pet
          // id used as the dictionary key.
          int i = 1;
          foreach (string index in data.Inst_Object.Keys) {
            int s = int.Parse (data [index] ["status"].ToString ());
            int etime = int.Parse (data [index] ["etime"].ToString ());
            setPet (i, int.Parse (index), s, etime);
            i++;
          }
        }
        for (int i = 1; i <= 5; i++) {
          itemPos.Add (effect.FindChild ("Item" + i).gameObject);
        }
      }
    //  初始化作坊状态
      if (typeId == 4) {
        for (int i = 1; i <= 10; i++) {
          itemPos.Add (effect.FindChild ("Item" + i).gameObject);
        }
        for (int i = 0; i < data ["complete"].Count; i++) {
          complete.Add (int.Parse (data ["complete"] [i].ToString ()));
        }
        for (int i = 0; i < data ["work"].Count; i++) {
          work.Add (int.Parse (data ["work"] [i].ToString ()));
        }
        // A finished workshop that already has queued work starts in the working animation and
        // counts as one busy worker. The count is decremented when its queue empties in update()
        // or speedup().
        if (status > 0) {
          if (work.Count > 0) {
            changeState (2);
            UserData.instance.worker++;
            UIStatus.instance.update ();
          } else {
            changeState (1);
          }
        }
      }
    }
    if (typeId == 4) {
      if (status == 0) {
        //如果在建造中
        changeAvatar();
        SkeletonAnimation sa = go.transform.FindChild ("Donghua").GetComponent<SkeletonAnimation> ();
        // Picks the construction animation from the elapsed time. Example: config ctime 600 and
        // elapsed 400 is past 10 and at least 300, so the third animation plays. Elapsed 5 plays
        // the first one.
        if(Util.dt2time()-ctime>10){
          if (Util.dt2time () - ctime >= Conf.build (staticId).ctime/2) {
            sa.AnimationName = "z_jianzhuzhong2";
          } else {
            sa.AnimationName = "z_jianzhuzhong1";
          }
        }else{
          sa.AnimationName = "z_jianzhuzhong";
        }
       
        sa.Reset ();
        //检查建造中状态
        UserData.instance.worker++;
        UIStatus.instance.update ();
      }
    }

    position = go.transform.localPosition;

    // The fruit child is looked up once and hidden. Status 4 shows it again with a star effect,
    // and status 3 keeps it hidden.
    if (typeId == 2){
      if(fruit == null){
        fruit = go.transform.FindChild ("Guoshi");
        fruit.gameObject.SetActive (false);
      }
      if (null != fruit) {
        if (status == 3) {
          fruit.gameObject.SetActive (false);
        } else if (status == 4) {
          fruit.gameObject.SetActive (true);
          GameObject tx = UnityEngine.Object.Instantiate (Build.instance.__tx_light_star) as GameObject;
          tx.SetActive (true);
          tx.name = "tx";
          tx.transform.SetParent (go.transform);
          tx.transform.localPosition = new Vector3 (0, 120, -0.5f);
          tx.transform.localScale = new Vector3 (1, 1, 1);
        }
      }
    }
  }

  private Transform fruit = null;

  /// <summary>
  /// Style 4 and 3 pick the construction animations, 2 the working one and 1 the idle one; any
  /// other style keeps the current animation. changeAvatar runs first so the skin is in place
  /// before Reset.
  /// </summary>
  public void changeState (int style)
  {
    SkeletonAnimation sa = go.transform.FindChild ("Donghua").GetComponent<SkeletonAnimation> ();
    changeAvatar();
    if (style == 4) {
      sa.AnimationName = "z_jianzhuzhong2"; 
    } else if (style == 3) {
      sa.AnimationName = "z_jianzhuzhong1";
    } else if (style == 2) {
      sa.AnimationName = "z_" + icon;
    } else if (style == 1) {
      sa.AnimationName = "z_" + icon + "2";
    }
    sa.loop = true;
    sa.Reset ();
  }
  
  public void changeAvatar() {
    // Only type 4 skeletons take the skin that Tools.RoleStyleById gives for the player's role
    // style.
    if (typeId == 4) {
      SkeletonAnimation sa = go.transform.FindChild ("Donghua").GetComponent<SkeletonAnimation> ();
      sa.initialSkinName = Tools.RoleStyleById (UserData.instance.roleStyle);
      sa.Reset ();
    }
  }

  public void setPet (int index, int petId, int status,int etime)
  {
    
    string petName = string.Empty;
    // Defaults are size 70, x 100, y 10 and x1 80, and each staticId branch overrides some of
    // them. Example: 3001 gives x 80, x1 50 and size 60.
    float size=70f;
    float x=100;
    float y=10;
    float x1=80;
    
    if (staticId == 3001) {
      x=80;
      x1=50;
      size=60f;
      petName = "ji";
    } else if (staticId == 3002) {
      x1=60;
      size=60f;
      petName = "nainiu";
    } else if (staticId == 3003) {
      x1=50;
      petName = "zhu";
    } else if (staticId == 3004) {
      petName = "mianyang";
    } else if (staticId == 3005){
      size=60f;
      petName = "shanyang";
    }

    // This local go is the pet's own object and is parented under the building's this.go.
    GameObject go = UnityEngine.Object.Instantiate (Build.instance.__go_pet) as GameObject;
    go.SetActive (true);
    go.transform.SetParent (this.go.transform);
    go.transform.localScale = new Vector3 (size, size, 0);
    // Dictionary.Add throws ArgumentException when the same petId is already present.
    pet.Add (petId, go.AddComponent<Pet> ());
    pet [petId].skeleton = go.GetComponent<SkeletonAnimation> ();
    pet [petId].petName = petName;
    pet [petId].status = status;
    pet [petId].etime = etime;
    // Passes the slot number, the offsets and twice the footprint size to Pet.setPos.
    pet [petId].setPos (index, x, y, x1, w * 2, h * 2);
  }

  /**
   * 加速
   * 二元素一块加速，分别加速
   */
  public void speedup (bool isAll, Const.ConsumeDelegate callback)
  {
    // Every branch charges through UserData.instance.consume(2, price). Fields change only in the
    // success callback, and the callback always gets consume's result. A type or status that
    // matches no branch never calls callback.
    if (typeId == 1 && status == 3) {
      if (isAll) {
        UserData.instance.consume (2, aPrice (), delegate(bool s) {
          if (s) {
            //解析所有类似农田bid数据
            foreach (string bid in UserData.instance.BUILD.Keys) {
              // Every growing field of this crop is finished at once, and callback is invoked a
              // single time after the loop.
              if (UserData.instance.BUILD [bid].typeId == 1 && UserData.instance.BUILD [bid].args1 == args1 && UserData.instance.BUILD [bid].status == 3) {
                UserData.instance.BUILD [bid].etime = 0;
                UserData.instance.BUILD [bid].update ();
              }
            }
            callback.Invoke (true);
          } else {
            callback.Invoke (false);
          }
        });
      } else {
        UserData.instance.consume (2, sPrice (), delegate(bool s) {
          if (s) {
            // etime 0 makes the remaining time negative, so the update() call below marks the crop
            // done at once.
            etime = 0;
            update ();
            callback.Invoke (true);
          } else {
            callback.Invoke (false);
          }
        });
      }
    }else if (typeId == 3) {
      if (isAll) {
        UserData.instance.consume (2, aPrice (), delegate(bool s) {
          if (s) {
            // Buying all zeroes the timer of every pet in status 1. The single purchase below
            // stops at the first one, the same pet that sPrice() priced.
            foreach (int index in pet.Keys) {
              if (pet [index].status == 1) {
                pet [index].etime = 0;
              }
            }
            update();
            callback.Invoke (true);
          }else{
            callback.Invoke (false);
          }
        });
      } else {
        UserData.instance.consume (2, sPrice (), delegate(bool s) {
          if (s) {
            foreach (int index in pet.Keys) {
              if (pet [index].status == 1) {
                pet [index].etime = 0;
                break;
              }
            }
            update();
            callback.Invoke (true);
          }else{
            callback.Invoke (false);
          }
        });
      }
    }else if (typeId == 2 && status == 3) {
      if (isAll) {
        UserData.instance.consume (2, aPrice (), delegate(bool s) {
          if (s) {
            // Fruit buildings are matched by staticId, while plots in the type 1 branch are
            // matched by the planted item.
            foreach (string bid in UserData.instance.BUILD.Keys) {
              if (UserData.instance.BUILD [bid].staticId == staticId && UserData.instance.BUILD [bid].status == 3) {
                UserData.instance.BUILD [bid].etime = 0;
                UserData.instance.BUILD [bid].update ();
              }
            }
            callback.Invoke (true);
          }else{
            callback.Invoke (false);
          }
        });

      } else {
        UserData.instance.consume (2, sPrice (), delegate(bool s) {
          if (s) {
            etime = 0;
            update ();
            callback.Invoke (true);
          }else{
            callback.Invoke (false);
          }
        });
      }
    }else if (typeId == 4) {
      if (status == 0) {
        UserData.instance.consume (2, sPrice (), delegate(bool s) {
          if (s) {
            // Moves the start back by the configured duration so the elapsed time passes it. The
            // build completes at the next update(), because nothing here calls it.
            ctime -= Conf.build (staticId).ctime;
            callback.Invoke (true);
          } else {
            callback.Invoke (false);
          }
        });
      } else if (work.Count > 0) {
        if (isAll) {
          UserData.instance.consume (2, aPrice (), delegate(bool s) {
            if (s) {
              //生产全部变成完成的物品
              for (int i = 0; i < work.Count; i++) {
                complete.Add (work [i]);
              }
              work.Clear ();
              etime = Util.dt2time ();
              Factory.instance.refresh(this);
              update();
              if (work.Count <= 0) {
                UserData.instance.worker--;
                changeState(1);
                UIStatus.instance.update();
                // With a Role attached, it is told to stop working and released; without one, a
                // new role is created at the building's grid position.
                if(null != Work){
                    Work._cancelWork = true;
                    Work.doWork = false;
                    Work = null;
                }else{
                  Worker.instance.createRole(new Vector2(x,y));
                }
              }
              callback.Invoke (true);
            } else {
              callback.Invoke (false);
            }
          });
        } else {
          UserData.instance.consume (2, sPrice (), delegate(bool s) {
            if (s) {
              int itemId = work [0];//无论正在生产第几个，此时变为完成第一个
              work.RemoveAt (0);
              complete.Add (itemId);
              // The timer restarts at now, so the item that moves to the head of the queue starts
              // a full duration.
              etime = Util.dt2time ();
              Factory.instance.refresh(this);
              update ();
              if (work.Count <= 0) {
                UserData.instance.worker--;
                changeState(1);
                UIStatus.instance.update();
                if(null != Work){
                    Work._cancelWork = true;
                    Work.doWork = false;
                    Work = null;
                }else{
                  Worker.instance.createRole(new Vector2(x,y));
                }
              }
              callback.Invoke (true);
            } else {
              callback.Invoke (false);
            }
          });
        }
      }
    }
  }

  /// <summary>
  /// Prices the single speed-up at one unit for each started 900 of remaining time. Example:
  /// remaining 1000 gives CeilToInt(1.11) = 2, and remaining 900 gives 1. Types or states with no
  /// branch, or a pen with no pet in status 1, give 0.
  /// </summary>
  public int sPrice ()
  {
    int price = 0;
    if (typeId == 4) {
      if (status == 0) {
        // UserData.instance.buffer adjusts the base duration, with the first argument chosen
        // separately in each branch.
        float t = UserData.instance.buffer(5,Conf.build(staticId).ctime) - (Util.dt2time() - ctime);
        price = Mathf.CeilToInt(t / 900f);
      } else if (work.Count > 0) {
        ItemVo itemVo = Conf.item (work [0]);
        float t = UserData.instance.buffer(7,itemVo.ctime) - (Util.dt2time() - etime);
        price = Mathf.CeilToInt(t / 900);
      }
    } else if (typeId == 3) {
      ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
      float t = 0;
      foreach (int index in pet.Keys) {
        if (pet [index].status == 1) {
          t = UserData.instance.buffer(9,itemVo.ctime) - (Util.dt2time () - pet [index].etime);
          break;
        }
      }
      price = Mathf.CeilToInt (t / 900);
    } else if (typeId == 2) {
      ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
      float t = UserData.instance.buffer(8,itemVo.ctime) - (Util.dt2time () - etime);
      price = Mathf.CeilToInt (t / 900f);
    } else if (typeId == 1 && status == 3) {
      ItemVo itemVo = Conf.item (args1);
      float t = UserData.instance.buffer(6,itemVo.ctime) - (Util.dt2time () - etime);
      price = Mathf.CeilToInt (t / 900f);
    }
    return price;
  }

  /// <summary>
  /// Prices the buy-all speed-up by rounding each item up on its own and then adding. Example: a
  /// workshop head with 1000 remaining costs 2, and a waiting item with a full 1800 costs 2, so the
  /// total is 4.
  /// </summary>
  public int aPrice ()
  {
    int price = 0;
    float t = 0f;
    if (typeId == 4) {
      if (status == 0) {
        t = UserData.instance.buffer(5,Conf.build(staticId).ctime) - (Util.dt2time() - ctime);
        price = Mathf.CeilToInt (t / 900f);
      } else if (work.Count > 0) {
        // 计算第一个物品
        ItemVo itemVo = Conf.item (work [0]);
        t = UserData.instance.buffer(7,itemVo.ctime) - (Util.dt2time() - etime);
        price = Mathf.CeilToInt (t/900f);
        for (int i = 1; i < work.Count; i++) {
            itemVo = Conf.item (work [i]);
            // Waiting items have not started, so each one is priced at its full buffered duration.
            t = UserData.instance.buffer(7,itemVo.ctime);
            price += Mathf.CeilToInt (t/900f);
        }
      }
    } else if (typeId == 2) {
      // For types 2 and 1, each matching building adds its full duration, not its remaining time.
      foreach (string bid in UserData.instance.BUILD.Keys) {
        if (UserData.instance.BUILD [bid].staticId == staticId && UserData.instance.BUILD [bid].status == 3) {
          ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
          t = UserData.instance.buffer(8,itemVo.ctime);
          price += Mathf.CeilToInt (t / 900f);
        }
      }
    } else if (typeId == 3) {
      ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
      foreach (int index in pet.Keys) {
        if (pet [index].status == 1) {
          t = UserData.instance.buffer(9,itemVo.ctime) - (Util.dt2time () - pet [index].etime);
          price += Mathf.CeilToInt (t / 900);
        }
      }
    } else if (typeId == 1 && status == 3) {
      foreach (string bid in UserData.instance.BUILD.Keys) {
        if (UserData.instance.BUILD [bid].typeId == 1 && UserData.instance.BUILD [bid].args1 == args1 && UserData.instance.BUILD [bid].status == 3) {
          ItemVo itemVo = Conf.item (UserData.instance.BUILD [bid].args1);
          t = UserData.instance.buffer(6,itemVo.ctime);
          price += Mathf.CeilToInt (t / 900f);
        }
      }
    }
    return price;
  }

  public void rotate ()
  {
    // Angle 1 uses the identity rotation, and any other angle uses the raw quaternion (0,180,0,0).
    if (angle == 1) {
      go.transform.localRotation = new Quaternion (0, 0, 0, 1);
    } else {
      go.transform.localRotation = new Quaternion (0, 180, 0, 0);
    }
    // GetComponentsInChildren includes the root itself, so the loop starts at 1 and leaves the
    // root's depth alone.
    Transform[] tf = go.transform.GetComponentsInChildren<Transform> ();
    for (int i = 1; i < tf.Length; i++) {
      float z = tf [i].localPosition.z;
      z = Mathf.Abs (z);
      // Angle 1 puts each child at a negative z and other angles at a positive z, keeping the
      // child's depth distance.
      if (angle == 1) {
        z *= -1;
      }
      tf [i].localPosition = new Vector3 (tf [i].localPosition.x, tf [i].localPosition.y, z);
    }
  }

  public void update ()
  {
    // Does nothing until go is assigned.
    if (null != go) {
      if (typeId == 1) {
        if (args1 > 0 && status == 3) {
          Transform _plant = go.transform.FindChild ("plant"); //植物的icon
          // The plant sprite is created only the first time; later calls reuse the child named
          // "plant".
          if (null == _plant) {
            GameObject __plant = UnityEngine.Object.Instantiate (Build.instance.__go_adorn) as GameObject;
            __plant.SetActive (true);
            __plant.name = "plant";
            _plant = __plant.transform;
            _plant.SetParent (go.transform);
            _plant.localPosition = new Vector3 (0, 0, -5);
            _plant.localScale = new Vector3 (100, 100, 1);
          }
          //改变植物成长周期样式
          shape = Tools.getCropShape (etime, args1);
          common.Atlas.setName (_plant.GetComponent<SpriteRenderer> (), shape);
          //获取成熟时间
          ItemVo itemVo = Conf.item (args1);
          int t = UserData.instance.buffer(6,itemVo.ctime) - (Util.dt2time () - etime);
          cdtime = Util.sec2cd (t);
          fillAmount = ((float)(Util.dt2time () - etime)) / UserData.instance.buffer(6,itemVo.ctime);
          // Example: duration 600 and elapsed 650 give t = -50, so the crop becomes ready with
          // status 4 and gets a star. The type 1 branch needs status 3, so the star is added once.
          if (t <= 0) {
            //完成
            status = 4;
            GameObject tx = UnityEngine.Object.Instantiate (Build.instance.__tx_light_star) as GameObject;
            tx.SetActive (true);
            tx.name = "tx";
            tx.transform.SetParent (go.transform);
            tx.transform.localPosition = _plant.transform.localPosition - new Vector3 (0, -40, 1);
            tx.transform.localScale = new Vector3 (1, 1, 1);
          }
        }
      } else if (typeId == 2 && status != 4) {
        ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
        int t = UserData.instance.buffer(8,itemVo.ctime) - (Util.dt2time () - etime);
        cdtime = Util.sec2cd (t);
        fillAmount = ((float)(Util.dt2time () - etime)) / UserData.instance.buffer(8,itemVo.ctime);
        if (t <= 0) {
          //完成
          status = 4;
          fruit.gameObject.SetActive (true);
          GameObject tx = UnityEngine.Object.Instantiate (Build.instance.__tx_light_star) as GameObject;
          tx.SetActive (true);
          tx.name = "tx";
          tx.transform.SetParent (go.transform);
          tx.transform.localPosition = new Vector3 (0, 120, -1);
          tx.transform.localScale = new Vector3 (1, 1, 1);
        }
      } else if (typeId == 3) {
        ItemVo itemVo = Conf.item (Conf.build (staticId).itemId1);
        int status2 = 0;
        bool isf = true;
        foreach (int index in pet.Keys) {
          if (pet [index].status == 1) {
            int t = UserData.instance.buffer(9,itemVo.ctime) - (Util.dt2time () - pet [index].etime);
            // Only the first pet in status 1 drives cdtime and fillAmount, but every pet in status
            // 1 is checked for completion.
            if(isf){
              cdtime = Util.sec2cd(t);
              fillAmount = ((float)(Util.dt2time () - pet [index].etime)) / UserData.instance.buffer(9,itemVo.ctime);
            }
            isf = false;
            if (t <= 0) {
              pet [index].flushStatus (2);
            }
          }
        }
        foreach (int index in pet.Keys) {
          if (pet [index].status == 2)
            status2++;
        }
        effect.gameObject.SetActive (true);
        int stat2 = 0;
        // Needs the five slots from init(). Example: two pets in status 2 show slots 0 and 1 and
        // hide slots 2 to 4, each with the product icon.
        for (int i = 0; i < 5; i++) {
          if (stat2 >= status2) {
            itemPos [i].SetActive (false);
          } else {
            itemPos [i].SetActive (true);
            SpriteRenderer icona = itemPos [i].transform.FindChild ("ItemEff1").GetComponent<SpriteRenderer> ();
              //暂时用同一个star
              if(null == icona){
                  itemPos[i].transform.FindChild("TX_Light_star_1").transform.localPosition = new Vector3(0,0,-20);
                  icona = itemPos [i].transform.FindChild ("ItemEff1").gameObject.AddComponent<SpriteRenderer>();
                  icona.transform.localScale = new Vector3(100,100,0);
                  icona.transform.localPosition = new Vector3 (0, 0, -5);
              }
            common.Atlas.setName (icona, itemVo.icon,65);
          }
          stat2++;
        }
      } else if (typeId == 4) {
        if (status > 0) {
        //  work completed
          if (work.Count > 0) {
            ItemVo itemVo = Conf.item (work [0]);
            int t = UserData.instance.buffer(7,itemVo.ctime) - (Util.dt2time () - etime);
            cdtime = Util.sec2cd (t);
            fillAmount = ((float)(Util.dt2time () - etime)) / UserData.instance.buffer(7,itemVo.ctime);
            if (t <= 0) {
                //转移到完成区
                int itemId = work[0];
                work.RemoveAt(0);
                complete.Add(itemId);
                // etime moves on by the finished duration instead of to now, so the next item
                // keeps the time already spent. Example: durations of 100, etime 0 and now 250:
                // the first call finishes item 1 and sets etime 100; the next call finishes item 2
                // and sets etime 200. Each call moves at most one item.
                etime = etime + UserData.instance.buffer(7,itemVo.ctime);//continue compute
                Factory.instance.refresh(this);
                if(work.Count <= 0){
                  UserData.instance.worker--;
                  changeState(1);
                  // With the queue empty, the idle animation starts, the busy worker count drops,
                  // etime restarts at now and a role is created.
                  etime = Util.dt2time();
                  Worker.instance.createRole(new Vector2(x,y));
                  UIStatus.instance.update();
                }
            }
          }
        //   flush effect
          if(null != effect){
            effect.gameObject.SetActive (true);
          }
          int i = 0;
          // Shows the first itemPos.Count completed items in order and hides the rest of the
          // slots.
          for (int j = 0; j < itemPos.Count; j++) {
            if (i >= complete.Count) {
              itemPos [j].SetActive (false);
            } else {
              itemPos [j].SetActive (true);
              SpriteRenderer icona = itemPos [j].transform.FindChild ("ItemEff1").GetComponent<SpriteRenderer> ();
              if(null == icona){
                  itemPos[j].transform.FindChild("TX_Light_star_1").transform.localPosition = new Vector3(0,0,-20);
                  icona = itemPos [j].transform.FindChild ("ItemEff1").gameObject.AddComponent<SpriteRenderer>();
                  icona.transform.localScale = new Vector3(100,100,0);
                  icona.transform.localPosition = new Vector3 (0, 0, -5);
              }
              ItemVo itemVo = Conf.item (complete [i]);
              common.Atlas.setName (icona, itemVo.icon,65);
            }
            i++;
          }
          rotate ();
        } else {
         // 建造中
          int t = UserData.instance.buffer(5,Conf.build(staticId).ctime) - (Util.dt2time() - ctime);
          cdtime = Util.sec2cd(t);
          fillAmount = ((float)(Util.dt2time() - ctime))/UserData.instance.buffer(5,Conf.build(staticId).ctime);
          if (t <= 0) {
            // Construction ends here: status 1, Build.instance.doCreate, one busy worker fewer,
            // and etime set to now for the first production timer.
            status = 1;
            Build.instance.doCreate (this);
            UserData.instance.worker--;
            etime = Util.dt2time ();
            UIStatus.instance.update ();
            if(null != Work){
                Work._cancelWork = true;
                Work.doWork = false;
                Work = null;
            }else{
              Worker.instance.createRole(new Vector2(x,y));
            }
          }
        }
      }
    }
  }

  public bool collect ()
  {
    if (typeId == 1 && status == 4) {
      // Offset of the building from the camera, used as the start point of the item and exp
      // pop-ups.
      Vector2 pos = ( Build.instance.__go_camera.transform.localPosition - go.transform.localPosition) * (-1);
      float addx = pos.x;
      float addy = pos.y;
      UIMain.instance.getItem (new Vector2 (addx, addy), args1);
      UIMain.instance.getExp(new Vector2(addx,addy));
      UserData.instance.SetEvent (7, args1, 2);
      // Gives the amount returned by buffer(10,2), then empties the plot: status 1 and args1 0.
      UserData.instance.addItem (args1, UserData.instance.buffer(10,2));
      UserData.instance.addExp(UserData.instance.buffer(12,Conf.item(args1).exp));
      status = 1;
      etime = Util.dt2time ();
      args1 = 0;
      update ();
      return true;
    } else if (typeId == 2 && status == 4) {
      Vector2 pos = (Build.instance.__go_camera.transform.localPosition - go.transform.localPosition) * (-1);
      float addx = pos.x;
      float addy = pos.y;
      UIMain.instance.getItem (new Vector2 (addx, addy), Conf.build (staticId).itemId1);
      UIMain.instance.getExp(new Vector2(addx,addy));
      UserData.instance.SetEvent (7, Conf.build (staticId).itemId1, 8);
      UserData.instance.addItem (Conf.build (staticId).itemId1, UserData.instance.buffer(11,8));
      UserData.instance.addExp(UserData.instance.buffer(12,Conf.item(Conf.build (staticId).itemId1).exp));
      fruit.gameObject.SetActive (false);
      // A fruit building starts its next growth at once: status 3 with etime now.
      status = 3;
      etime = Util.dt2time ();
      update ();
      return true;
    } else if (typeId == 3) {
      foreach (int index in pet.Keys) {
        // Harvests only the first pet in status 2, giving one item and resetting that pet to 0. It
        // returns false when no pet is ready.
        if (pet [index].status == 2) {
          Vector2 pos = (Build.instance.__go_camera.transform.localPosition - go.transform.localPosition) * (-1);
          float addx = pos.x;
          float addy = pos.y;

          UIMain.instance.getItem (new Vector2 (addx, addy), Conf.build (staticId).itemId1);
          UIMain.instance.getExp(new Vector2(addx,addy));
          UserData.instance.SetEvent (7, Conf.build (staticId).itemId1, 1);
          UserData.instance.addItem (Conf.build (staticId).itemId1, 1);
          UserData.instance.addExp(UserData.instance.buffer(12,Conf.item(Conf.build (staticId).itemId1).exp));
          pet [index].status = 0;
          update ();
          return true;
        }
      }
      return false;
    } else if (typeId == 4) {
      if(complete.Count > 0){
        float addx = (Build.instance.__go_camera.transform.localPosition.x - go.transform.localPosition.x) * (-1);
        float addy = (Build.instance.__go_camera.transform.localPosition.y - go.transform.localPosition.y) * (-1);
        UIMain.instance.getItem (new Vector2 (addx, addy), complete [0]);
        UIMain.instance.getExp(new Vector2(addx,addy));
        int x = 1;
        if(this.staticId == 4002){//面酒庄生产面包加5个
          x = 5;
        }
        UserData.instance.SetEvent (7, complete [0], x);
        UserData.instance.addItem (complete [0], x);
        UserData.instance.addExp(UserData.instance.buffer(12,Conf.item(complete[0]).exp));
        // Takes only the head of the completed queue for each call.
        complete.RemoveAt (0);
        update ();
        return true;
      }
      return false;
    } else {
      return false;
    }
  }

  /** 0: 正常生产     1： 未服务 2： 服务中  3： 等待拍照  4:无小动物**/
  public int getPetStatus ()
  {
    // Checks run in this order: no pets gives 4, any pet in status 2 gives 3, all statuses 0 give
    // 0, any status 0 gives 1, and the rest give 2. Example: {1,0} gives 1 and {1,1} gives 2.
    if (pet.Count == 0) return 4;
    foreach (int index in pet.Keys) {
      if (pet [index].status == 2) {
        return 3;
      }
    }
    int c = 0;
    foreach (int index in pet.Keys) {
      c += pet [index].status;
    }
    // The pet statuses set in this file are 0, 1 or 2, so a sum of 0 means every pet is 0.
    if (c == 0) {
      return 0;
    }
    foreach (int index in pet.Keys) {
      if (pet [index].status == 0) {
        return 1;
      }
    }
    return 2;
  }

  public bool getIsPetFeed ()
  {
    // True when at least one pet is in status 1.
    if (pet.Count == 0)
      return false;
    foreach (int index in pet.Keys) {
      if (pet [index].status == 1)
        return true;
    }
    return false;
  }

  public void setPetPos ()
  {
    foreach (int index in pet.Keys) {
        // Turns each pet's world position into map-local coordinates and then into a grid cell
        // through Util.getMouse. feeding() compares this cell with the tapped one.
        Vector3 op = Build.instance.__go_map.transform.InverseTransformPoint(pet[index].transform.position);
        float posx = op.x - Const.MAP.OFFSET_X;
        float posy = op.y - Const.MAP.OFFSET_Y;
        Vector2 point=Util.getMouse(posx,posy);
        // A pet off the grid stops the whole loop, so the pets after it keep their previous cells.
        if (point.x == -1 || point.y == -1) {
          return;
        } else {
        pet [index].px = (int)point.x;
        pet [index].py = (int)point.y;
      }
    }
  }

  public void feeding (int itemId, int x, int y)
  {
    // Nothing happens unless the player owns the item and Tools.FeedInBuild names it as this
    // building's feed.
    if (UserData.instance.itemNum (itemId) <= 0) {
      return;
    }
    if (Tools.FeedInBuild (staticId) != itemId) {
      return;
    }
    // Feeds every hungry pet in the tapped cell, one feed item for each, while the feed lasts.
    foreach (int index in pet.Keys) {
      if (x == pet [index].px && y == pet [index].py && pet [index].status == 0 && UserData.instance.itemNum (itemId) > 0) {
        pet [index].etime = Util.dt2time ();
        UserData.instance.addItem (itemId, -1);
        pet [index].flushStatus (1);
        UIMain.instance.SeedItem (pet [index].transform.position, itemId);
        Build.instance.feedorplant = true;
        // The sound depends on the feed item id; an id not in this list plays no sound.
        if (itemId == 1019) {
          Sound.instance.Play ("PetJi");
        } else if (itemId == 1020) {
          Sound.instance.Play ("PetNiu");
        } else if (itemId == 1021) {
          Sound.instance.Play ("PetZhu");
        } else if (itemId == 1022) {
          Sound.instance.Play ("PetMianyang");
        } else if (itemId == 1023) {
          Sound.instance.Play ("PetShanyang");
        }
        Worker.instance.feeding(id);
        Bubble.instance.refresh();
        Guide.instance.FeedPet (itemId);
        UserData.instance.SetEvent (6, Conf.build (staticId).itemId1, 1);
      }
    }
  }

  public bool plant (int itemId)
  {
    if (this.typeId == 1) {
      // Planting fails when something is already planted or no seed is in stock.
      if (args1 != 0) {
        return false;
      }
      if (UserData.instance.itemNum (itemId) <= 0) {
        return false;
      }
      Sound.instance.Play ("FarmSeed");
      if (UserData.instance.itemNum (itemId) > 0) {
        UIMain.instance.SeedItem (go.transform.position, itemId);
        UserData.instance.addItem (itemId, -1);
        Build.instance.feedorplant = true;
        // Starts growth: args1 holds the seed, status 3, and etime now; update() then draws the
        // first growth shape.
        args1 = itemId;
        status = 3;
        etime = Util.dt2time ();
        update ();
        Worker.instance.plant(itemId);
        return true;
      }
      return false;
    } else if (this.typeId == 3) {
      if (UserData.instance.itemNum (itemId) <= 0) {
        return false;
      }
      if (Tools.FeedInBuild (staticId) != itemId) {
        return false;
      }
      bool r = false;
      // Unlike feeding(), this feeds only the first pet in status 0, without matching any grid
      // cell, and it returns whether one was fed.
      foreach (int index in pet.Keys) {
        if (pet [index].status == 0) {
          pet [index].etime = Util.dt2time ();
          UserData.instance.addItem (itemId, -1);
          Build.instance.feedorplant = true;
          pet [index].flushStatus (1);
          UIMain.instance.SeedItem (pet [index].transform.position, itemId);
          Worker.instance.feeding(id);
          r = true;
          break;
        }
      }
      return r;
    }
    return false;
  }

  public Vector3 move (int txX, int txY)
  {
    // Only positions the object at the offset grid cell, at z -300, for a preview; x and y are not
    // changed.
    Vector3 v = Util.GridPoint (x + txX, y + txY, 1, 1);
    go.transform.localPosition = new Vector3 (v.x, v.y, -300);
    return v;
  }

  private void shiver () 
  {
    if (go != null) {
      TweenPosition tp = go.GetComponent<TweenPosition> ();
      position = go.transform.localPosition;
      // The ping-pong tween is added once with a 0.05 duration. Later calls only refresh its range
      // to 5 either side of the current x.
      if (tp == null) {
        tp = go.AddComponent<TweenPosition> ();
        tp.duration = 0.05f;
        tp.style = UITweener.Style.PingPong;
      }
      tp.from = new Vector3 (position.x - 5, position.y, position.z);
      tp.to = new Vector3 (position.x + 5, position.y, position.z);
      tp.enabled = true;
      tp.ResetToBeginning ();
    }
  }

  public void flip ()
  {
    if (go != null) {
      TweenScale ts = go.GetComponent<TweenScale> ();
      if (ts == null) {
        ts = go.AddComponent<TweenScale> ();
      }
      // Shrinks to 0.9 over 0.2. When the building is not master, shiver is chained to the end of
      // the shrink so the building shakes.
      ts.duration = 0.2f;
      ts.from = new Vector3 (1f, 1f, 1f);
      ts.to = new Vector3 (0.9f, 0.9f, 0.9f);
      ts.enabled = true;
      ts.ResetToBeginning ();
      if (!master) {
        EventDelegate.Add (ts.onFinished, new EventDelegate.Callback (shiver));
      }
    }
  }

  public void unflip ()
  {
    if (go != null) {
      TweenScale ts = go.GetComponent<TweenScale> ();
      if (ts != null) {
        if (EventDelegate.IsValid (ts.onFinished)) {
          // The shiver callback is removed first so that the restoring scale tween does not start
          // a new shake.
          EventDelegate.Remove (ts.onFinished, new EventDelegate.Callback (shiver));
        }
        ts.duration = 0.1f;
        ts.from = go.transform.localScale;
        ts.to = new Vector3 (1f, 1f, 1f);
        ts.enabled = true;
        ts.ResetToBeginning ();

        TweenPosition tp = go.GetComponent<TweenPosition> ();
        if (tp != null) {
          // Stops the shake and puts the object back at the position shiver() saved.
          tp.enabled = false;
          go.transform.localPosition = position;
        }
      }
    }
  }

  private Tweener changeColor (SkeletonAnimation sa)
  {
    // Tweens one value from 0.9 to 0.6 over 0.8 and copies it into the skeleton's r, g and b, back
    // and forth for 9999 loops.
    return DOTween.To ( (float value) => {
      sa.skeleton.r = value;
      sa.skeleton.g = value;
      sa.skeleton.b = value;
    }, 0.9f, 0.6f, 0.8f).SetLoops (9999, LoopType.Yoyo).SetEase (Ease.Linear);
  }

  //  闪烁
  public void blink ()
  {
    Debug.Log("this.typeId: "+this.typeId);
    // Sprite colour tweens are not kept; unblink() stops them with DOKill on each renderer.
    // Skeleton tweens go into binker, and a type that matches no branch does not blink.
    if (typeId == 1) {
      SpriteRenderer[] spriteRenderers = go.transform.GetComponentsInChildren<SpriteRenderer> ();
      for (int i = 0; i < spriteRenderers.Length; i++) {
        spriteRenderers [i].DOColor (new Color (0.6f, 0.6f, 0.6f), 0.8f).SetLoops (9999, LoopType.Yoyo).SetEase (Ease.Linear);
      }
    } else if (typeId == 3) {
      SpriteRenderer[] spriteRenderers = go.transform.GetComponentsInChildren<SpriteRenderer> ();
      for (int i = 0; i < spriteRenderers.Length; i++) {
        spriteRenderers [i].DOColor (new Color (0.6f, 0.6f, 0.6f), 0.8f).SetLoops (9999, LoopType.Yoyo).SetEase (Ease.Linear);
      }
      SkeletonAnimation[] skeletonAnimations = go.transform.GetComponentsInChildren<SkeletonAnimation> ();
      for (int i = 0; i < skeletonAnimations.Length; i++) {
        binker.Add(changeColor (skeletonAnimations [i]));
      }
    }else if(typeId == 4){
      SkeletonAnimation sa = go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>();
      binker.Add(changeColor(sa));
    }
  }

  public void unblink ()
  {
    // Kills every stored skeleton tween first, then puts the colours back to white for the same
    // types that blink() touched.
    if (binker.Count > 0) {
      for (int i = 0; i < binker.Count; i++) {
        binker [i].Kill ();
      }
      binker.Clear ();
    }
    if (typeId == 1) {
      SpriteRenderer[] spriteRenderers = go.transform.GetComponentsInChildren<SpriteRenderer> ();
      for (int i = 0; i < spriteRenderers.Length; i++) {
        spriteRenderers [i].color = new Color (1, 1, 1);
        spriteRenderers [i].DOKill ();
      }
    } else if (typeId == 3) {
      SpriteRenderer[] spriteRenderers = go.transform.GetComponentsInChildren<SpriteRenderer> ();
      for (int i = 0; i < spriteRenderers.Length; i++) {
        spriteRenderers [i].color = new Color (1, 1, 1);
        spriteRenderers [i].DOKill ();
      }
      SkeletonAnimation[] skeletonAnimations = go.transform.GetComponentsInChildren<SkeletonAnimation> ();
      for (int i = 0; i < skeletonAnimations.Length; i++) {
        skeletonAnimations [i].skeleton.r = 1;
        skeletonAnimations [i].skeleton.g = 1;
        skeletonAnimations [i].skeleton.b = 1;
      }
    }else if(typeId == 4){
        SkeletonAnimation sa = go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>();
        sa.skeleton.r = 1;
        sa.skeleton.g = 1;
        sa.skeleton.b = 1;
    }
  }
}
