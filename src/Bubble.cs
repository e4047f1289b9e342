/*
 * Shows a popup of choices above a building, with the choices picked by the building's type. For
 * typeId 3 one fixed id is chosen from its staticId, and for typeId 1 the list is every item of
 * typeId 4 whose unlock level the user has reached. The camera pans to the building and then fills
 * one panel of __go_content with a BubbleItem per Button and scales it in. show, refresh and close
 * share index, so refresh and close act on the panel chosen by the last show.
 */
using UnityEngine;
using libs.core;
using entity;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class Bubble : MonoBehaviour {

    public Transform[] __go_content;

    public bool showState = false;
    /// <summary>
    /// Picks the __go_content panel in use; set by show and read later by refresh and close.
    /// </summary>
    int index;

    public static Bubble instance = null;
    void Start() {
        instance = this;
    }

    public void show(string buildId) {
        // Closing first keeps only one panel active at a time.
        if (showState) {
            close();
        }
        BuildDataVo data = UserData.instance.BUILD[buildId];
        List<int> unlock = new List<int>();
        if (data.typeId == 3) {
            if (data.staticId == 3001) {
                unlock.Add(1019);
            } else if (data.staticId == 3002) {
                unlock.Add(1020);
            } else if (data.staticId == 3003) {
                unlock.Add(1021);
            } else if (data.staticId == 3004) {
                unlock.Add(1022);
            } else if (data.staticId == 3005) {
                unlock.Add(1023);
            }
            // typeId 3 gives at most one entry, so it always uses the first panel.
            index = 0;
        } else if (data.typeId == 1) {
            Dictionary<int, ItemVo> list = BaseEntity<ItemVo>.list;
            foreach (int key in list.Keys) {
                if (list[key].typeId == 4 && list[key].unlock <= UserData.instance.level) {
                    unlock.Add(list[key].id);
                }
            }
            // Layout is picked by unlocked count: three unlocked products use __go_content[2];
            // with none unlocked there is nothing to offer, so no bubble opens.
            if (unlock.Count == 0) {
                return;
            }
            // Two unlocked items, for example, give index 1.
            index = unlock.Count - 1;
        }
        float x = data.go.transform.localPosition.x;
        // Targets the camera 192 units above the building.
        float y = data.go.transform.localPosition.y + 192;
        Build.instance.__go_camera.transform.DOLocalMove(new Vector3(x, y, 0), 0.3f, false).OnComplete(() => {
            // showState becomes true only after the 0.3 s pan ends.
            showState = true;

            __go_content[index].gameObject.SetActive(true);
            EventTriggerListener.Get(__go_content[index].transform).onDown = evt_selec_bubble;
            Button[] all = __go_content[index].GetComponentsInChildren<Button>();
            // Buildings with w of 1 place the panel differently.
            if (data.w == 1) {
                __go_content[index].transform.localPosition = new Vector3(-20, -150, 0);
            } else {
                __go_content[index].transform.localPosition = new Vector3(-90, -30, 0);
            }

            // Starts at half scale so the OutBack tween grows it to full size.
            __go_content[index].localScale = new Vector3(0.5f, 0.5f, 0.5f);
            for (int i = 0; i < all.Length; i++) {
                BubbleItem item = all[i].GetComponent<BubbleItem>();
                if (item == null) {
                    item = all[i].gameObject.AddComponent<BubbleItem>();
                }
                // Pairs the i-th Button with unlock[i].
                item.setData(buildId, unlock[i]);
            }
            __go_content[index].DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack).OnComplete(delegate () {
                Guide.instance.OpenBubble();
            });

        });




        // Runs right away, before the pan finishes.
        Build.instance.Collider2D(false, false);

    }

    public void refresh() {
        Button[] all = __go_content[index].GetComponentsInChildren<Button>();
        for (int i = 0; i < all.Length; i++) {
            BubbleItem item = all[i].GetComponent<BubbleItem>();
            item.refresh();
        }
    }
    void evt_selec_bubble(GameObject go) {
        close();
        UITouchArea.instance.stopDrag();
    }

    public void close() {
        showState = false;
        __go_content[index].gameObject.SetActive(false);
        // Moves the highlight far out of view.
        Build.instance.__go_adorn_light.transform.localPosition = new Vector3(-3000f, -3000f, 0);
        if (!Factory.instance.isShow) {
            Build.instance.Collider2D(true, true);
        }
    }


}
