// Stands in for the game's Unity scene files and Resources art: builds each scene from the game's own
// classes (the objects, components, prefabs and named children the scripts use), with blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart {
    /// <summary>
    /// Register hands EngineHost the scene builders and Resource. Each builder composes Go, Kids,
    /// Add, Field, Arr and Prefab. Because Add consults the wire table, adding one component builds
    /// the placeholders of every component nested under it: UIDialog makes Shop, whose wiring makes
    /// the ShopItem prefab, whose wiring makes its __go_unlock child.
    /// </summary>
    public static class Scenes {
        /// <summary>
        /// Caches T's lookups under the exact name asked for. A failed lookup throws and is not
        /// stored, so asking for that name again throws again.
        /// </summary>
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        /// <summary>
        /// The assemblies are searched in this order, so where both define a matching name the
        /// engine's type wins.
        /// </summary>
        static readonly Assembly[] assemblies = { typeof(GameObject).Assembly, typeof(Check).Assembly };

        /// <summary>A type of the engine stand-in or the game by full name, else by simple name.</summary>
        public static Type T(string name) {
            if (!types.TryGetValue(name, out Type t)) {
                // This covers all types of both assemblies, and each FirstOrDefault enumerates it
                // again; this only happens on a cache miss.
                IEnumerable<Type> all = assemblies.SelectMany(a => a.GetTypes());
                // A full-name match in either assembly beats any simple-name match, and simple
                // names skip nested types. So "dialog.Pay" is found by its namespace-qualified
                // name, while "Toggle" falls back to the first non-nested type with that simple
                // name.
                t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && !x.IsNested)
                    ?? throw new ArgumentException("no type " + name);
                types[name] = t;
            }
            return t;
        }

        /// <summary>Adds a component and wires what the scene would give it.</summary>
        public static Component Add(GameObject go, Type t) {
            // The order is: add the component, fill from siblings (game types only), run the wire
            // action, then size the scroll objects. A wire action may call Add again through Make,
            // Prefab or a spec, so wiring recurses through nested components.
            Component c = go.AddComponent(t);
            // Plain fields of the game's components take the engine component beside them (e.g. CoalGhost.skeleton).
            if (t.Assembly == typeof(Check).Assembly)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.Name.StartsWith("__") && typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null
                        && f.FieldType.Assembly == typeof(GameObject).Assembly && f.FieldType != typeof(Transform))
                        f.SetValue(c, go.GetComponent(f.FieldType));
            // Runs after the sibling fill, so a wire action finds those engine fields already set.
            // Types with no entry get nothing beyond the fill and the scroll sizing.
            if (wire.TryGetValue(t, out Action<Component> a)) a(c);
            // Scroll views span the screen, so the lists' visibility culling shows what a player would see.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.Name.Contains("scroll") && f.FieldType == typeof(GameObject) && f.GetValue(c) == null)
                    Field(c, f.Name).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            return c;
        }

        /// <summary>
        /// Makes a named object, a root when parent is null, carrying the children and components
        /// that Kids builds from spec.
        /// </summary>
        public static GameObject Go(string name, Transform parent, string spec = null) {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false); // local values, as a scene file keeps them
            return Kids(go, spec);
        }

        /// <summary>spec: space-separated "path[:Type+Type]"; an empty path means the object itself,
        /// a "!" before a name makes that child start inactive. E.g. ":Button Icon:Image Mask Mask/Level:Text".</summary>
        public static GameObject Kids(GameObject go, string spec) {
            // A null spec leaves the object as it is; an empty string also adds nothing, since
            // RemoveEmptyEntries yields no tokens.
            if (spec == null) return go;
            foreach (string tok in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
                string[] p = tok.Split(':');
                Transform t = go.transform;
                // Each segment is found or made under the previous one. With ":Button Icon:Image
                // Mask Mask/Level:Text": ":Button" has no segments and adds a Button to go itself;
                // "Icon:Image" makes Icon with an Image; "Mask" makes Mask; "Mask/Level:Text"
                // reuses that Mask and makes Level under it with a Text.
                foreach (string seg in p[0].Split('/', StringSplitOptions.RemoveEmptyEntries)) {
                    string n = seg.TrimStart('!');
                    // Reusing an existing child of that name lets later tokens extend objects made
                    // by earlier ones.
                    Transform c = t.FindChild(n);
                    if (c == null) {
                        c = Go(n, t).transform;
                        // The "!" is read from the raw segment and takes effect only when the
                        // child is created here; an existing child keeps its state. So "Boat
                        // !Active Bad" leaves only Active inactive.
                        if (seg[0] == '!') c.gameObject.SetActive(false);
                    }
                    t = c;
                }
                // A token without ":" only makes its objects. Each type name goes through T and
                // Add, so components named in a spec are wired too.
                if (p.Length > 1)
                    foreach (string tn in p[1].Split('+')) Add(t.gameObject, T(tn));
            }
            return go;
        }

        /// <summary>
        /// Gives what an object offers a field of type ft: its Transform, or its RectTransform
        /// (null if it has none), or a component of ft already on it, else a newly added and wired
        /// one. Any other type gets the GameObject itself.
        /// </summary>
        static object Value(GameObject go, Type ft) =>
            ft == typeof(Transform) ? go.transform : ft == typeof(RectTransform) ? go.GetComponent<RectTransform>()
            : typeof(Component).IsAssignableFrom(ft) ? go.GetComponent(ft) ?? Add(go, ft) : go;

        /// <summary>An object for the field, named after it, under the component, carrying the field's type.</summary>
        public static GameObject Field(Component c, string field, string spec = null, bool active = true) {
            // The field must be a public instance field of c's type, or f is null and the SetValue
            // below throws.
            FieldInfo f = c.GetType().GetField(field);
            // The spec is built before the value is taken. So when the field's type is among the
            // components the spec puts on the object itself, Value finds that component instead of
            // adding another.
            GameObject go = Go(field, c.transform, spec);
            f.SetValue(c, Value(go, f.FieldType));
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>An array field of n objects (named by `names` or field+index); plain arrays (sprites) stay blank.</summary>
        public static GameObject[] Arr(Component c, string field, int n, string spec = null, string[] names = null, bool active = true) {
            FieldInfo f = c.GetType().GetField(field);
            // The element type decides the case. GameObject and component elements get one object
            // each. Any other element type, such as the __spr_ sprite arrays, leaves n null slots,
            // and the returned array holds only nulls.
            Type et = f.FieldType.GetElementType();
            Array a = Array.CreateInstance(et, n);
            GameObject[] gos = new GameObject[n];
            if (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et))
                for (int i = 0; i < n; i++) {
                    // Names come from names[i], which then needs at least n entries, or else from
                    // field plus an index from 0. For example, Arr(c, "__go_gangkou", 5, ...)
                    // makes __go_gangkou0 to __go_gangkou4.
                    gos[i] = Go(names != null ? names[i] : field + i, c.transform, spec);
                    a.SetValue(Value(gos[i], et), i);
                    if (!active) gos[i].SetActive(false);
                }
            // The array is assigned whole, replacing whatever the field held before.
            f.SetValue(c, a);
            return gos;
        }

        /// <summary>A prefab for a GameObject field: spec gives its components (":ShopItem") and children.</summary>
        public static GameObject Prefab(Component c, string field, string spec = null) {
            // When the spec starts with ":", the prefab is named after its first type: ":ShopItem"
            // gives ShopItem, ":SkeletonAnimation+BoxCollider2D" gives SkeletonAnimation, and
            // ":Image Num:Text Name:Text" gives Image. Otherwise, or with no spec, it takes the
            // field name.
            string name = spec != null && spec.StartsWith(":") ? spec.Substring(1).Split(' ', '+')[0] : field;
            // The object is made without a parent, then built, passed to EngineHost.MakePrefab,
            // and only after that stored in the field.
            GameObject go = Kids(new GameObject(name), spec);
            EngineHost.MakePrefab(go);
            c.GetType().GetField(field).SetValue(c, go);
            return go;
        }

        /// <summary>A child object carrying the component type, wired.</summary>
        public static Component Make(Type t, string name, Transform parent, bool active = true) {
            // The component is added while the object is still active; it is switched off
            // afterwards only when active is false.
            GameObject go = Go(name, parent);
            Component c = Add(go, t);
            if (!active) go.SetActive(false);
            return c;
        }

        /// <summary>
        /// Stores v in the public field exactly as given, with no conversion. Callers pass Make's
        /// result either as the component or as its gameObject, to match the field.
        /// </summary>
        static void Set(Component c, string field, object v) => c.GetType().GetField(field).SetValue(c, v);

        /// <summary>Tabs Tab1..n under a toggle group object, their Toggles in its group.</summary>
        static void Tabs(GameObject group, int n, string spec) {
            // Each spec must put a Toggle on the tab itself, or GetComponent returns null. The
            // group object must carry a ToggleGroup, as Field(c, "__tr_toggle_group",
            // ":ToggleGroup") gives it; Shop, for example, gets Tab1 to Tab5.
            for (int i = 1; i <= n; i++) Go("Tab" + i, group.transform, spec).GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
        }

        // What the scene's inspector gives each component beyond blank placeholders (notes/jobs.md B4-B6).
        static readonly Dictionary<Type, Action<Component>> wire = new Dictionary<Type, Action<Component>> {
            [typeof(Enter)] = c => Field(c, "__txt_tips", "Text:Text", false),
            [typeof(UIDialog)] = c => {
                Field(c, "__go_mask", null, false);
                Field(c, "__go_txt_tips", "Text:Text", false);
                // Each entry becomes an inactive child of UIDialog, named after its field and
                // carrying the listed type. Make goes through Add, so each dialog's own wire entry
                // runs too. dialogs is declared further down, but it is only read when a UIDialog
                // is added, after every static initializer has run.
                foreach (KeyValuePair<string, string> d in dialogs)
                    Set(c, d.Key, Make(T(d.Value), d.Key, c.transform, false).gameObject);
            },
            [typeof(Build)] = c => {
                Prefab(c, "__go_adorn", ":SpriteRenderer");
                Prefab(c, "__go_pet", ":SkeletonAnimation");
                Prefab(c, "__tx_light_star");
                // The move bar is made inactive under Build and stored as the component itself.
                // Its own wiring then adds the adorn prefab and four collider buttons.
                Set(c, "__ui_move_bar", Make(typeof(UIMoveBar), "UIMoveBar", c.transform, false));
            },
            [typeof(UIMoveBar)] = c => {
                Prefab(c, "__go_adorn", ":SpriteRenderer");
                foreach (string b in new[] { "__btn_submit", "__btn_cancel", "__btn_rotate", "__btn_tkback" }) Field(c, b, ":BoxCollider2D");
            },
            [typeof(Worker)] = c => Prefab(c, "__go_worker", ":SkeletonAnimation+BoxCollider2D"),
            [typeof(Order)] = c => Prefab(c, "__go_spine", ":SkeletonAnimation"),
            [typeof(Adorn)] = c => { Prefab(c, "__go_board", ":SpriteRenderer"); Prefab(c, "__go_coal_ghost", ":SkeletonAnimation+CoalGhost"); },
            [typeof(UIBoat)] = c => {
                // Makes __go_gangkou0 to __go_gangkou4. Each has a BoxCollider2D of its own and
                // the children Boat, Active (inactive) and Bad.
                Arr(c, "__go_gangkou", 5, ":BoxCollider2D Boat !Active Bad");
                Field(c, "__go_market", ":BoxCollider2D");
            },
            [typeof(UICrab)] = c => { Prefab(c, "__go_crab", ":BoxCollider2D"); Kids(c.gameObject, "P1 P2 P3 P4"); },
            [typeof(UIFish)] = c => { Prefab(c, "__go_fish", ":SkeletonAnimation+BoxCollider2D+UIFishItem"); Kids(c.gameObject, "P1 P2 P3 P4 P5 P6"); },
            [typeof(UICloud)] = c => Arr(c, "__img_cloud", 4),
            [typeof(UITouchArea)] = c => Arr(c, "__ui_drag_camera", 1),
            [typeof(UIMain)] = c => {
                // A spec of "add" makes a plain child named add under the __btn_point object.
                Field(c, "__btn_point", "add");
                // Unlike the dialogs, UIFriend is made active; its wiring gives it the
                // UIFriendItem prefab.
                Set(c, "__go_friend", Make(typeof(UIFriend), "__go_friend", c.transform).gameObject);
                Prefab(c, "__go_light_star");
            },
            [typeof(UIFriend)] = c => Prefab(c, "__go_item", ":UIFriendItem"),
            [typeof(UIStatus)] = c => { Arr(c, "__spr_vip", 16); Arr(c, "__spr_gender", 2); Arr(c, "__spr_avatar", 10); Arr(c, "__spr_month", 13); },
            [typeof(Storage)] = c => Prefab(c, "__go_item", ":StorageItem"),
            [typeof(Factory)] = c => {
                // Eight list items, then three B items, four detail items and nine rank items,
                // each a separately named field whose children come from its spec.
                for (int i = 1; i <= 8; i++) Field(c, "__go_listItem" + i, ":Button Icon:Image Mask Mask/Level:Text");
                for (int i = 1; i <= 3; i++) Field(c, "__go_listItemB" + i, ":Button Icon:Image Mask Mask/Level:Text");
                for (int i = 1; i <= 4; i++) Field(c, "__go_detailItem" + i, "Icon:Image Num:Text");
                for (int i = 1; i <= 9; i++) Field(c, "__go_rankItem" + i, "Icon:Image");
                Field(c, "__btn_addRank", "PriceVal:Text");
            },
            [typeof(Bubble)] = c => {
                // Sixteen inactive layouts, __go_content0 to __go_content15. Layout i gets i+1
                // items, Item0 to Item i, so layout 0 holds one item and layout 15 holds sixteen.
                GameObject[] layouts = Arr(c, "__go_content", 16, null, null, false);
                for (int i = 0; i < layouts.Length; i++)
                    for (int j = 0; j <= i; j++) Go("Item" + j, layouts[i].transform, ":Button Icon:Image Num:Text");
            },
            [typeof(Guide)] = c => { foreach (string b in new[] { "__go_mask", "__go_txt", "__go_ntxt" }) Field(c, b, ":Button"); },
            // The dialogs (UIDialog) and what they instantiate.
            [typeof(Shop)] = c => {
                Prefab(c, "__go_item", ":ShopItem");
                // Field returns the group object, which carries the ToggleGroup its spec adds, so
                // Tabs can join the five tabs to it.
                Tabs(Field(c, "__tr_toggle_group", ":ToggleGroup"), 5, ":Toggle Icon:Image New");
                Arr(c, "__img_cloud", 2);
            },
            [typeof(ShopItem)] = c => Field(c, "__go_unlock", "UnlockVal:Text"),
            [typeof(Market)] = c => {
                Prefab(c, "__go_list_item", ":MarketListItem");
                Prefab(c, "__go_item_item", ":StorageItem");
                Arr(c, "__go_items", 5, ":MarketMyItem");
                Tabs(Field(c, "__tr_toggle_group", ":ToggleGroup"), 2, ":Toggle Icon:Image");
                Arr(c, "__btn_menu", 5);
                // Named from the names array, so the objects are "3", "12" and "24" rather than
                // __btn_time0 to __btn_time2.
                Arr(c, "__btn_time", 3, null, new[] { "3", "12", "24" });
            },
            [typeof(MasterStore)] = c => {
                // An inactive MasterStoreList, stored as the component. Its wiring adds the
                // MasterStoreItem prefab, whose own wiring fills that item's arrays.
                Set(c, "__ms_order_list", Make(typeof(MasterStoreList), "__ms_order_list", c.transform, false));
                // Each of the four objects gets a Button on itself, plus icon, num and question
                // children.
                Arr(c, "__have_item", 4, ":Button icon:Image num:Text question");
                Arr(c, "__sell_item", 4, "icon:Image num:Text complete:Image basket:Image basketVal:Text");
                Arr(c, "__go_star", 3);
            },
            [typeof(MasterStoreList)] = c => Prefab(c, "__go_item", ":MasterStoreItem"),
            [typeof(MasterStoreItem)] = c => { Arr(c, "__go_item", 4, "icon:Image num:Text complete:Image"); Arr(c, "__go_star", 3); },
            [typeof(Lottery)] = c => {
                Prefab(c, "__go_item", ":LotteryItem");
                // The prefab is named Image, after the first type in its spec.
                Prefab(c, "__go_rewitem", ":Image Num:Text Name:Text");
                Arr(c, "__go_label", 6, ":Button txt:Text");
            },
            [typeof(Reward)] = c => Arr(c, "__go_item", 6, "icon:Image num:Text name:Text"),
            [typeof(LevelUp)] = c => Arr(c, "__go_item", 5, "icon:Image name:Text"),
            [typeof(StorageExtend)] = c => Arr(c, "__go_items", 5, ":Button Icon:Image Num:Text Full Price Price/PriceVal:Text"),
            [typeof(Unenough)] = c => Arr(c, "__go_items", 4, "ItemIcon:Image ItemName:Text"),
            [typeof(EMail)] = c => { Prefab(c, "__go_item", ":EMailItem"); Arr(c, "__go_items", 6, "icon:Image num:Text"); },
            [typeof(dialog.Pay)] = c => { Prefab(c, "__go_item", ":PayItem"); Prefab(c, "__go_explain", ":PayExItem"); },
            [typeof(PayExItem)] = c => Arr(c, "__go_rows", 10, "Price1:Text"),
            [typeof(dialog.Friend)] = c => Prefab(c, "__go_item", ":FriendItem"),
            [typeof(Boat)] = c => Prefab(c, "__go_item", ":BoatItem"),
            [typeof(dialog.Role)] = c => Prefab(c, "__go_item", ":RoleItem"),
            [typeof(RoleItem)] = c => {
                // Both objects get four children, and all of them start inactive because each name
                // carries "!".
                foreach (string t in new[] { "__tran_pro1", "__tran_pro2" }) Field(c, t, "!expIcon !goldIcon !sellIcon !timeIcon");
            },
            [typeof(Task)] = c => Prefab(c, "__go_item", ":TaskItem"),
            [typeof(SignReward)] = c => Prefab(c, "__go_item", ":SignItem"),
            [typeof(GuestBook)] = c => Prefab(c, "__go_item", ":GuestBookItem"),
            [typeof(Info)] = c => { Prefab(c, "__go_item", ":UIFriendItem"); Prefab(c, "__go_aitem", ":UIPhotoItem"); },
        };

        /// <summary>UIDialog's dialog objects and the component each carries (they start inactive).</summary>
        static readonly Dictionary<string, string> dialogs = new Dictionary<string, string> {
            ["__go_friend"] = "dialog.Friend", ["__go_boat"] = "Boat", ["__go_role"] = "dialog.Role", ["__go_notice"] = "Notice",
            ["__go_setting"] = "Setting", ["__go_task"] = "Task", ["__go_pay"] = "dialog.Pay", ["__go_tips"] = "dialog.Tips",
            ["__go_shop"] = "Shop", ["__go_market"] = "Market", ["__go_info"] = "Info", ["__go_main_store"] = "MasterStore",
            ["__go_reward"] = "Reward", ["__go_levelup"] = "LevelUp", ["__go_lottery"] = "Lottery", ["__go_boatberth"] = "BoatBerth",
            ["__go_email"] = "EMail", ["__go_guestbook"] = "GuestBook", ["__go_sign"] = "SignReward", ["__go_point"] = "Point",
            ["__go_logout"] = "Logout", ["__go_happy"] = "Happy", ["__go_set_sign"] = "SetSign", ["__go_guide_window"] = "GuideWindow",
            ["__go_unenough"] = "Unenough", ["__go_giftcode"] = "GiftCode", ["__go_set_nickname"] = "SetNickname",
            ["__go_storage_extend"] = "StorageExtend", ["__go_tips_extend"] = "TipsExtend", ["__go_buy_confirm"] = "BuyConfirm",
            ["__go_sell_confirm"] = "SellConfirm", ["__go_user_detail"] = "UserDetail", ["__go_speed_up_confirm"] = "SpeedUpConfirm",
            ["__go_speed_up"] = "SpeedUp", ["__go_add_rank"] = "AddRank",
        };

        /// <summary>The HTTP object persists from the first scene; a scene started directly makes it.</summary>
        static void Http() {
            // Scans every object, so a new root HTTP object is made only when no existing object
            // carries an HTTP component.
            if (!Host.AllObjects().Any(go => go.GetComponent<HTTP>() != null)) Add(Go("HTTP", null), typeof(HTTP));
        }

        public static void Register() {
            // Each name maps to a builder, and every builder except Test first makes sure an HTTP
            // object exists.
            EngineHost.RegisterScene("Check", () => { Http(); Add(Go("Check", null), typeof(Check)); });
            EngineHost.RegisterScene("Login", () => {
                Http();
                Add(Go("SDK", null), typeof(SDK));
                // Enter and Login become children of one Canvas, added in this order.
                Transform canvas = Go("Canvas", null).transform;
                Add(Go("Enter", canvas), typeof(Enter));
                Add(Go("Login", canvas), typeof(Login));
            });
            EngineHost.RegisterScene("Loading", () => { Http(); Add(Go("Loading", Go("Canvas", null).transform), typeof(Loading)); });
            EngineHost.RegisterScene("NMain", NMain);
            EngineHost.RegisterScene("Test", () => Add(Go("Main", null), typeof(Main)));
            EngineHost.ResourceProvider = Resource;
        }

        static void NMain() {
            Http();
            Add(Go("SDK", null), typeof(SDK));
            // The world is laid out in pixels under a root scaled to camera units (an orthographic size of 1
            // shows 720 pixels; Build zooms between 0.5 and 1.5).
            Transform world = Go("World", null).transform;
            // At 1/360, 360 pixels of local layout make one world unit. A child at local x 720
            // sits 2 units across, and the 2-unit height seen at orthographic size 1 holds 720
            // pixels.
            world.localScale = new Vector3(1 / 360f, 1 / 360f, 1 / 360f);
            // The camera object gets all three components from one spec; its UIDraggableCamera is
            // taken below for the drag areas.
            GameObject cam = Go("Camera", world, ":Camera+UIDraggableCamera+UICamera");
            cam.GetComponent<Camera>().orthographicSize = 1;
            // The HUD first: Build.Awake reaches UIStatus.instance (Unity's script execution order).
            Transform canvas = Go("Canvas", null).transform;
            // Map is only a parent at this point; its components are added after the HUD ones.
            Transform map = Go("Map", world).transform;
            Add(Go("UIStatus", canvas), typeof(UIStatus));
            Add(Go("UICloud", canvas), typeof(UICloud));
            UITouchArea touch = (UITouchArea)Add(Go("UITouchArea", canvas, ":Image"), typeof(UITouchArea));
            // The __ui_drag_camera array exists because UITouchArea's wiring filled it with one
            // element during Add. Each element gets the camera's UIDraggableCamera.
            foreach (UIDragCamera d in touch.__ui_drag_camera) d.draggableCamera = cam.GetComponent<UIDraggableCamera>();
            Add(Go("UIMain", canvas), typeof(UIMain));
            Add(Go("Storage", canvas), typeof(Storage));
            Add(Go("Factory", canvas), typeof(Factory));
            Guide guide = (Guide)Add(Go("Guide", canvas), typeof(Guide));
            // Set only after Add has returned, so only code that runs later sees the camera in
            // this field. The same holds for Build's map and camera below.
            guide.__go_camera = cam.GetComponent<Camera>();
            Add(Go("Adorn", map), typeof(Adorn));
            Build build = (Build)Add(Go("Build", map), typeof(Build));
            build.__go_map = map.gameObject;
            build.__go_camera = cam.GetComponent<Camera>();
            Add(Go("Worker", map), typeof(Worker));
            Add(Go("Order", map), typeof(Order));
            Add(Go("UIBoat", map), typeof(UIBoat));
            Add(Go("UICrab", map), typeof(UICrab));
            Add(Go("UIFish", map), typeof(UIFish));
            Add(Go("Bubble", map), typeof(Bubble));
            // UIDialog comes last and, through its wiring, builds every dialog under the Canvas.
            Add(Go("UIDialog", canvas), typeof(UIDialog));
        }

        // Resources: the building, decoration and boat prefabs by path, Spine data, blank sprites, text files.
        static readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();
        /// <summary>The game's src/Resources folder (text files), found from the working folder or the program's up.</summary>
        public static string ResourcesDir = FindUp("src/Resources");

        /// <summary>
        /// The working folder and its ancestors are tried before the program's folder and its
        /// ancestors; the nearest folder that contains rel wins.
        /// </summary>
        static string FindUp(string rel) {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, rel))) return Path.Combine(d.FullName, rel);
            // With no match, the relative path is returned unchanged, so later file reads resolve
            // it against the working folder.
            return rel;
        }

        static UnityEngine.Object Resource(string path, Type type) {
            // Keyed by type name and path, so a Sprite and a GameObject at the same path are
            // cached separately.
            string key = type.Name + ":" + path;
            if (!loaded.TryGetValue(key, out UnityEngine.Object o)) {
                o = Load(path, type);
                if (o != null) o.name = Path.GetFileName(path);
                // Null results are cached too, so a missing resource is looked up only once and
                // answers null from then on.
                loaded[key] = o;
            }
            return o;
        }

        static UnityEngine.Object Load(string path, Type type) {
            if (type == typeof(GameObject)) {
                string[] p = path.Split('/');
                // The prefab's shape depends on the path prefix. Production builds get a Donghua
                // child with a collider and Spine animation plus ten effect items. Farms get a
                // sprite and five effect items; shu paths get a collider Background and a Guoshi
                // sprite. Decorations get four inactive backgrounds, and boats a sprite and a
                // polygon-collider Background.
                string spec = path.StartsWith("Builds/Production/build/") ? "Donghua:BoxCollider2D+SkeletonAnimation" + Effects(10)
                    : path.StartsWith("Builds/Production/farm/") ? ":SpriteRenderer" + Effects(5)
                    : path.StartsWith("Builds/Production/shu/") ? ":SpriteRenderer Background:BoxCollider2D Guoshi:SpriteRenderer"
                    : path.StartsWith("Builds/Decoration/") ? ":SpriteRenderer !Background1:SpriteRenderer !Background2:SpriteRenderer !Background3:SpriteRenderer !Background4:SpriteRenderer"
                    : path.StartsWith("Builds/Boat/") ? ":SpriteRenderer Background:PolygonCollider2D" : null;
                // Paths under none of these prefixes give null, which Resource then caches.
                if (spec == null || p.Length < 3) return null;
                // Named by the last path segment, built as a root object, then handed to
                // MakePrefab.
                return EngineHost.MakePrefab(Kids(new GameObject(p[p.Length - 1]), spec));
            }
            if (type == typeof(Sprite)) {
                // Makes a fresh 2x2 texture for each distinct path; after that the sprite is
                // shared through Resource's cache.
                Sprite s = Sprite.Create(new Texture2D(2, 2, TextureFormat.RGB24, false), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
                return s;
            }
            if (type == typeof(TextAsset)) {
                // Text files are read from ResourcesDir with ".txt" appended; a missing file gives
                // null.
                string file = Path.Combine(ResourcesDir, path + ".txt");
                return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
            }
            // Matched by type name and made with its parameterless constructor; any other type
            // gives null.
            if (type.Name == "SkeletonDataAsset") return (UnityEngine.Object)Activator.CreateInstance(type);
            return null;
        }

        static string Effects(int n) {
            // The leading space lets the result be appended straight onto a spec, and PutItemEff
            // starts inactive.
            string s = " !PutItemEff";
            // Effects(1) gives " !PutItemEff PutItemEff/Item1
            // PutItemEff/Item1/ItemEff1:SpriteRenderer PutItemEff/Item1/TX_Light_star_1". Kids
            // reuses PutItemEff and Item1 across the tokens, so each Item i holds ItemEff1 with a
            // SpriteRenderer, plus TX_Light_star_1.
            for (int i = 1; i <= n; i++) s += " PutItemEff/Item" + i + " PutItemEff/Item" + i + "/ItemEff1:SpriteRenderer PutItemEff/Item" + i + "/TX_Light_star_1";
            return s;
        }
    }
}
