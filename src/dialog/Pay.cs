/*
 * VIP recharge dialog that switches one scrolling content area between recharge items from
 * PayVo.list and explanation cards from VipVo.list. update works out the VIP level from
 * accumulated exp and fills the level, progress bar and next-level cost. Both builders clear
 * elemList and the content's children, then lay clones out horizontally by template width. Update
 * regularly hides clones lying more than one viewport width from the scroll rect's origin. On
 * enable, the loading object decides whether the content still has to be built.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using libs.core;
using entity;
using UnityEngine.UI;
using libs.FileMgr;


namespace dialog
{
    public class Pay : UIDialogBase
    {
        public GameObject __go_scroll;
        public GameObject __go_content;
        public GameObject __go_item;
        public GameObject __go_explain;
        public GameObject __go_loading;
        public Button __btn_vip_explain;
        public Button __btn_vip_pay;
        public Image __img_lv;
        public Image __img_exp_slider;
        public Text __txt_exp;
        public Image __img_next_lv;
        public Text __txt_next_price;
        public GameObject __go_footer_info;

        RectTransform rectTransform;
        /// <summary>
        /// Seconds since the last visibility pass; a pass runs once this exceeds 0.1 s.
        /// </summary>
        float updateDelay = 0f;
        public static Pay instance = null;
        void Start()
        {
            instance = this;
            Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_PAY");
            rectTransform = __go_scroll.GetComponent<RectTransform>();
            // Starts in recharge mode, so only the explain toggle is visible.
            __btn_vip_pay.gameObject.SetActive(false);
            Util.o(__btn_vip_pay).press(evt_vip_pay);
            Util.o(__btn_vip_explain).press(evt_vip_explain);
        }
        void evt_hide_window(GameObject go, string args)
        {
            __go_content.SetActive(false);
            evt_hide_dialog(go, args);
        }
        void evt_vip_pay(GameObject go, string args)
        {
            Sound.instance.Play("ButtonOn");
            __btn_vip_explain.gameObject.SetActive(true);
            __btn_vip_pay.gameObject.SetActive(false);
            display();
        }
        void evt_vip_explain(GameObject go, string args)
        {
            Sound.instance.Play("ButtonOn");
            __btn_vip_explain.gameObject.SetActive(false);
            __btn_vip_pay.gameObject.SetActive(true);
            explain();
        }
        /// <summary>
        /// On the first enable, while loading is active, the recharge list is built; later enables
        /// only show the existing content, because display turns loading off.
        /// </summary>
        void OnEnable()
        {
            if (__go_loading.activeSelf)
            {
                __go_content.SetActive(false);
                display();
            }
            else
            {
                __go_content.SetActive(true);
            }
        }
        void Update()
        {
            if (updateDelay > 0.1f)
            {
                updateDelay = 0f;
                for (int i = 0; i < elemList.Count; i++)
                {
                    // A clone is visible when its x in the scroll rect's local space lies within
                    // plus or minus the rect's width.
                    bool isShow = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x) < rectTransform.rect.width;
                    if (isShow != elemList[i].activeSelf)
                    {
                        elemList[i].SetActive(isShow);
                    }
                }
            }
            updateDelay += Time.deltaTime;
        }
        List<GameObject> elemList = new List<GameObject>();
        public void update()
        {
            // The level is the last key, in enumeration order, whose money threshold is at or
            // below exp. Example: thresholds 10, 100 and 500 for keys 1 to 3 with exp 120 give
            // level 2, shown as 120/500元 with fill 0.24 and 380元 to go. At level 10 the bar is
            // full and the text and footer are hidden.
            int level = 0;
            //经验
            int count = int.Parse(UserData.instance.vip["exp"].ToString());
            Dictionary<int, VipVo> list = VipVo.list;
            foreach (int id in list.Keys)
            {
                if (count >= list[id].money)
                {
                    level = id;
                }
            }
            // The computed level is written back into the user's vip data before the status bar is
            // updated.
            UserData.instance.vip["level"] = level;
            Tools.setVip(__img_lv, level);
            if (level + 1 <= 10)
            {
                VipVo vip = Conf.vip(level + 1);
                __txt_exp.text = count + "/" + vip.money + "元";
                __img_exp_slider.fillAmount = (float)count / (float)vip.money;
                Tools.setVip(__img_next_lv, level + 1);
                __txt_next_price.text = (vip.money - count) + "元";
            }
            __go_footer_info.SetActive(true);
            if (level >= 10)
            {
                __txt_exp.text = string.Empty;
                __img_exp_slider.fillAmount = 1;
                __go_footer_info.SetActive(false);
            }
            UIStatus.instance.update();
        }

        #region vip充值表
        void display()
        {
            update();
            elemList.Clear();
            //清空列表
            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }
            // PayVo.list is copied into a new dictionary, and the clones are built from the copy.
            Dictionary<int, PayVo> list = new Dictionary<int, PayVo>();

            foreach (int id in PayVo.list.Keys)
            {
                list.Add(id, PayVo.list[id]);
            }

            float width = __go_item.GetComponent<RectTransform>().rect.width;

            // The content width fits every item, so the scroll range covers all clones.
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * list.Count, 0);

            int index = 0;
            foreach (int id in list.Keys)
            {
                GameObject tmp = (GameObject)Instantiate(__go_item);
                tmp.name = id.ToString();
                tmp.transform.SetParent(__go_content.transform);
                tmp.GetComponent<PayItem>().setData(id);
                tmp.transform.localPosition = new Vector3(width * index, 0, 0);
                tmp.transform.localScale = __go_item.transform.localScale;
                index++;
                elemList.Add(tmp);
            }

            __go_loading.SetActive(false);
            __go_content.SetActive(true);

        }
        #endregion
        #region VIP说明
        void explain()
        {
            elemList.Clear();
            //清空列表
            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }
            Dictionary<int, VipVo> list = VipVo.list;
            float width = __go_explain.GetComponent<RectTransform>().rect.width;

            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * list.Count, 0);

            int index = 0;
            foreach (int id in list.Keys)
            {
                GameObject tmp = (GameObject)Instantiate(__go_explain);
                tmp.name = id.ToString();
                tmp.transform.SetParent(__go_content.transform);
                tmp.GetComponent<PayExItem>().setData(id);
                tmp.transform.localPosition = new Vector3(width * index, 0, 0);
                tmp.transform.localScale = __go_item.transform.localScale;
                index++;
                elemList.Add(tmp);
            }

            // Hides loading and shows the content, so later OnEnable calls skip rebuilding.
            __go_loading.SetActive(false);
            __go_content.SetActive(true);

        }
        #endregion
    }
}
