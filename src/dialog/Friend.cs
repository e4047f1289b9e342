/*
 * Lists the player's friends in a five-column grid and offers search by id, a random visit and a
 * capacity extension. display requests op 7001, and flush rebuilds the tiles, refills
 * UserData.FRIEND and reads total and extend. update then shows the count over total. Update
 * deactivates tiles that scroll out of view, and refresh reloads the list with the loading
 * indicator on.
 */
using common;
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using libs.util;

namespace dialog {
    public class Friend : UIDialogBase {
        public GameObject __go_scroll;
        public GameObject __go_content;
        public GameObject __go_item;
        public GameObject __go_loading;

        RectTransform rectTransform;
        float updateDelay;
        /// <summary>
        /// Tiles built by flush and scanned by the visibility pass in Update.
        /// </summary>
        List<GameObject> elemList = new List<GameObject>();
        public Text __txt_keyword;
        public Text __txt_num;
        public Button __btn_search;
        public Button __btn_add;
        public Button __btn_randView;

        public GameObject __lbl_empty;

        public static Friend instance = null;
        void Awake() {
            instance = this;
            Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_FRIEND");
            Util.o(__btn_search).press(evt_search);
            Util.o(__btn_add).press(evt_add_num);
            Util.o(__btn_randView).press(evt_random_view);

            __txt_num.text = String.Empty;

            rectTransform = __go_scroll.GetComponent<RectTransform>();
        }
        /// <summary>
        /// Hiding the content first means the next opening shows only the loading state until the
        /// new list arrives.
        /// </summary>
        void evt_hide_window(GameObject go, String args) {
            __go_content.SetActive(false);
            evt_hide_dialog(go, args);
        }
        void evt_random_view(GameObject go, String args) {
            // The reply is a single user id; 0 or less means there is no one to visit.
            Recv.get(7008, "{}", (JsonData res) => {
                int id = int.Parse(res.ToString());
                if (id > 0) {
                    Util.Go(id);
                }
            });
        }

        void OnEnable() {
            __lbl_empty.SetActive(false);
            __go_loading.SetActive(true);
            __go_content.SetActive(false);
            display();
        }
        void evt_add_num(GameObject go, String args) {
            Sound.instance.Play("ButtonOn");
            UIDialog.instance.show("UI_DIALOG_TIPS");
            // Passes (FRIEND_EXTEND + 1) × 5 to the tips dialog, so with FRIEND_EXTEND at 2 it
            // passes 15.
            Tips.instance.setData(3, (UserData.instance.FRIEND_EXTEND + 1) * 5);
        }
        /// <summary>
        /// Shows the cached friend count over FRIEND_TOTAL. display calls it before the request,
        /// and flush calls it again after both values may have changed.
        /// </summary>
        public void update() {
            __txt_num.text = UserData.instance.FRIEND.Count + "/" + UserData.instance.FRIEND_TOTAL;
        }
        void Update() {
            if (updateDelay > 0.1f) {
                updateDelay = 0;
                for (int i = 0; i < elemList.Count; i++) {

                    // Same culling as the mail list: every 0.1 s a tile is kept active only while
                    // within one rect height of the scroll rect's pivot.
                    bool visible = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).y) < rectTransform.rect.height;
                    if (visible != elemList[i].activeSelf) {
                        elemList[i].SetActive(visible);
                    }

                }
            }
            updateDelay = updateDelay + Time.deltaTime;
        }

        void evt_search(GameObject go, String args) {
            Sound.instance.Play("ButtonOn");
            // Empty, non-numeric and out-of-range input all ask for an id.
            if (!int.TryParse(__txt_keyword.text, out int uid)) {
                UIDialog.instance.tips("请输入好友的ID。");
                return;
            }
            // Searching for the logged-in user's own id is refused before any request.
            if (uid == Const.Session.userId) {
                UIDialog.instance.tips("不能搜索自己。");
                return;
            }
            __go_loading.SetActive(true);
            // The typed text is sent rather than the parsed uid, and only the first key of an
            // object reply is shown.
            Recv.send(7002, "{\"uid\":\"" + __txt_keyword.text + "\"}", res => {
                for (int i = 0; i < res.Length; i++) {
                    Parse vo = Json.parse(res[i]);
                    if (vo.op.Equals("7002")) {
                        if (vo.msg.IsObject) {
                            foreach (string key in vo.msg.Keys) {
                                showDetial(int.Parse(key), vo.msg[key]);
                                break;
                            }
                        } else {
                            UIDialog.instance.tips("没有查找到该玩家。");
                        }
                    }
                }
                // The loading indicator is cleared after the batch whatever the reply.
                __go_loading.SetActive(false);
            });
        }

        private void showDetial(int userId, JsonData msg) {
            UIDialog.instance.show("UI_DIALOG_USER_DETAIL");
            UserDetail.instance.setData(userId
                    , int.Parse(msg["gender"].ToString())
                    , int.Parse(msg["avatar"].ToString())
                    , int.Parse(msg["level"].ToString())
                    , int.Parse(msg["vip"].ToString())
                    , int.Parse(msg["buildCount"].ToString())
                    , msg["nickname"].ToString()
                    , msg["sign"].ToString());
        }

        public void refresh() {
            __go_loading.SetActive(true);
            this.display();
        }

        /// <summary>
        /// The label is refreshed from cached data at once; flush replaces the tiles when the 7001
        /// reply arrives.
        /// </summary>
        void display() {
            this.update();
            Recv.send(7001, "{}", res => {
                for (int i = 0; i < res.Length; i++) {
                    Parse vo = Json.parse(res[i]);
                    if (vo.op.Equals("7001")) {

                        this.flush(vo.msg);

                        break;
                    }
                }
            });
        }
        private void flush(JsonData msg) {
            // elemList is emptied before the old tiles are destroyed, so the Update pass no longer
            // reaches them.
            elemList.Clear();

            __go_loading.SetActive(false);


            for (int i = 0; i < __go_content.transform.childCount; i++) {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }

            // A reply with no list, or with a list that is not an object, shows the empty label
            // and returns before total and extend are read, the content is shown or the count is
            // redrawn.
            if (!msg.Inst_Object.ContainsKey("list")) {
                __lbl_empty.SetActive(true);
                return;
            }

            if (!msg["list"].IsObject) {
                __lbl_empty.SetActive(true);
                return;
            }
            __lbl_empty.SetActive(false);

            IDictionary<String, JsonData> data = msg["list"].Inst_Object;
            UserData.instance.FRIEND_TOTAL = int.Parse(msg["total"].ToString());
            UserData.instance.FRIEND_EXTEND = int.Parse(msg["extend"].ToString());

            Debug.Log("data.Count: " + data.Count);

            float height = __go_item.GetComponent<RectTransform>().rect.height;
            float width = __go_item.GetComponent<RectTransform>().rect.width;
            // Rows are counted in fives: 7 friends give CeilToInt(7 / 5f) = 2 rows, so the content
            // is two tile heights tall.
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * Mathf.CeilToInt(data.Count / 5f));
            // Rebuilt from this reply, so it holds exactly the friends drawn here.
            UserData.instance.FRIEND.Clear();
            int index = 0, hindex = 0, wIndex = 0;
            foreach (string key in data.Keys) {
                GameObject go = Instantiate(__go_item);
                go.name = key;
                UserData.instance.FRIEND.Add(key, data[key]);

                go.transform.SetParent(__go_content.transform);

                go.GetComponent<FriendItem>().setData(
                    int.Parse(key)
                    , int.Parse(data[key]["gender"].ToString())
                    , int.Parse(data[key]["avatar"].ToString())
                    , int.Parse(data[key]["level"].ToString())
                    , int.Parse(data[key]["vip"].ToString())
                    , int.Parse(data[key]["buildCount"].ToString())
                    , data[key]["nickname"].ToString()
                    , data[key]["sign"].ToString());
                go.transform.localPosition = new Vector3(width * wIndex, hindex * height * -1, 0);
                go.transform.localScale = __go_item.transform.localScale;
                wIndex++;
                index++;
                // wIndex is the column and hindex the row. After the fifth tile both wrap, so the
                // sixth tile sits at x 0, y -height.
                if (index == 5) {
                    hindex++;
                    index = 0;
                    wIndex = 0;
                }


                elemList.Add(go);
            }

            __go_content.SetActive(true);

            // Recounts now that FRIEND and FRIEND_TOTAL have been refilled.
            update();
        }
    }
}
