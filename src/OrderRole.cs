/*
 * Drives one order figure on an isometric grid. It places the Spine skeleton in one of eleven
 * slots, walks it in, moves it between slots, and walks it out before Order destroys it. Every
 * move goes through doMove, which tweens along a waypoint list and calls setRotation at each
 * waypoint, so the figure swaps between the two skeleton assets and mirrors itself to face the
 * next point. The flags show, init and reback stop resetIndex from moving a figure that is hidden,
 * still entering or already leaving. gotoBack stores type and speed, and doback reuses both for
 * the exit walk that follows an animation.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using Spine.Unity;
using Spine;
using LitJson;

public class OrderRole {
    public int orderId;
    public JsonData item;
    public int star;
    public int style;
    public int exp;
    public int gold;
    public int stime;
    public int delay;
    public bool show;
    public SkeletonAnimation skeleton;
    /// <summary>
    /// Index into pathList, so valid values run from 0 to 10. Slot 0 sits on row 14 and is reached
    /// along that row, while every other slot is reached from the x=36 column.
    /// </summary>
    public int atIndex;
    /// <summary>
    /// True for the whole gotoPos entry walk and cleared in its completion callback, so resetIndex
    /// cannot start a second tween while the figure is entering.
    /// </summary>
    public bool init;

    /// <summary>
    /// Grid cells for the slots. Slot 0 is (39,14), and slots 1 to 10 sit at x=37 with y rising by
    /// 2 from 15 to 33.
    /// </summary>
    Vector2[] pathList= new Vector2[]{new Vector2(39,14),new Vector2(37,15), new Vector2(37, 17), new Vector2(37, 19), new Vector2(37, 21), new Vector2(37, 23), new Vector2(37, 25), new Vector2(37, 27), new Vector2(37, 29), new Vector2(37, 31), new Vector2(37, 33) };

    public const float WIDTH = 64f;
    /// <summary>
    /// GridPoint uses HEIGHT (32) as the horizontal step per cell and a literal 16, half of it, as
    /// the vertical step.
    /// </summary>
    public const float HEIGHT = 32f;
    private float speed;
    private int type;
    /// <summary>
    /// Set once by gotoBack and never cleared, so each OrderRole leaves only once.
    /// </summary>
    private bool reback;

    /// <summary>
    /// Places the figure at its slot at once, with no tween. Slot 0 uses the longmao_bei asset and
    /// the other slots use longmao.
    /// </summary>
    public void setPos(int target){
        show = true;
        atIndex = target;
        if(target == 0){
            skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
        }else{
            skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
        }
        skeleton.loop = true;
        string wear = "xfz_"+style;
        skeleton.initialSkinName = wear;
        skeleton.AnimationName = "zhanli";
        skeleton.Reset();
        skeleton.transform.localPosition = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
    }

    /// <summary>
    /// Isometric projection. For (39,14,1,1): x = (14-39)*32 = -800 plus OFFSET_X, y = (39+14)*16 =
    /// 848 plus OFFSET_Y, and z = (39.5+14.5)/2 - 100 = -73, so cells with larger x+y get a larger
    /// z.
    /// </summary>
    Vector3 GridPoint(float x, float y, float w, float h)
    {
        float centerX = x + (w / 2);
        float centerY = y + (h / 2);
        return new Vector3((y * HEIGHT) - (x * HEIGHT) + Const.MAP.OFFSET_X, (x * 16) + (y * 16) + Const.MAP.OFFSET_Y, (((centerX / 2) + (centerY / 2)) - 100));
    }

    //返回方式
    public void gotoBack(int _type)
    {
        if (reback) return;
        reback = true;
        type = _type;
        // Type 1 moves at 120 and type 2 at 60. Any other type keeps the speed from an earlier
        // assignment.
        if (type == 1)
        {
            speed = 120;
        }
        else if (type == 2)
        {
            speed = 60;
        }

        Vector3[] path = null;
        // Slot 0 walks three cells along row 14 and then plays a one-off animation. Its Complete
        // handler starts doback, which finishes the exit.
        if (atIndex == 0)
        {
            path = new Vector3[3];
            path[0] = GridPoint(38, 14, 1, 1);
            path[1] = GridPoint(37, 14, 1, 1);
            path[2] = GridPoint(36, 14, 1, 1);

            if(type == 1){
                skeleton.AnimationName = "run";
            }else{
                skeleton.AnimationName = "yidong";
            }
            doMove(path, this.speed, delegate
                {
                    if(type == 1){
                        skeleton.AnimationName = "huanhu";
                        skeleton.Reset();
                        // The handler is added after Reset, so it listens to the state of the
                        // reset skeleton.
                        skeleton.state.Complete+=CompleteAnimation;
                    }else{
                        skeleton.AnimationName = "zhanli";
                        skeleton.Reset();
                        skeleton.state.Complete+=CancelAnimation;
                    }
                });
        }
        else
        {
            var y = (int)pathList[atIndex].y;
            // Room for one sideways step onto x=36, y column cells and three fixed screen points.
            // For slot 1 (y=15) that is 1+15+3 = 19 waypoints.
            path = new Vector3[y + 4];
            path[0] = GridPoint(pathList[atIndex].x - 1, pathList[atIndex].y, 1, 1);
            var index = 1;
            for (int i = y-1; i >= 0; i--)
            {
                path[index] = GridPoint(36, i, 1, 1);
                index+=1;
            }

            // Fixed local positions past the grid, shared with doback and, in reverse, with
            // gotoPos.
            path[index] = new Vector3(-1375, -285, -85);
            index += 1;
            path[index] = new Vector3(-1585, -465, -85);
            index += 1;
            path[index] = new Vector3(415, -1280, -85);
            
            if(type == 1){
                skeleton.AnimationName = "run";
            }else{
                skeleton.AnimationName = "yidong";
            }
            // Called before the tween starts, while this figure is already marked reback.
            Order.instance.flushRank();
            doMove(path, speed, delegate
                {
                    Order.instance.DestroyOrderRole(skeleton.gameObject);
                });
        }
    }

    void CancelAnimation(Spine.AnimationState state, int trackIndex, int loopCount){
        // Unsubscribes before doback so a later Complete of the looping "zhanli" cannot start a
        // second exit.
        skeleton.state.Complete-=CancelAnimation;
        doback();

    }

    void CompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount){
        // Waits until the reported loopCount reaches 2, then unsubscribes, exits and completes the
        // guide step.
        if(loopCount >= 2){
            skeleton.state.Complete-=CompleteAnimation;
            doback();
            Guide.instance.CompleteGuide();
        }
    }

    void doback()
    {
        Order.instance.flushRank();
        if(type == 1){
            skeleton.AnimationName = "run";
        }else{
            skeleton.AnimationName = "yidong";
        }

        var y = (int)pathList[atIndex].y;
        // Starts from row y-1 of column 36, so it continues from the cell where the slot 0 walk in
        // gotoBack ended. For pathList[0] (y=14) it gives 14+3 = 17 waypoints.
        var path = new Vector3[y + 3];
        var index = 0;
        for (int i = y - 1; i >= 0; i--)
        {
            path[index] = GridPoint(36, i, 1, 1);
            index += 1;
        }

        path[index] = new Vector3(-1375, -285, -85);
        index += 1;
        path[index] = new Vector3(-1585, -465, -85);
        index += 1;
        path[index] = new Vector3(415, -1280, -85);

        doMove(path, speed, delegate
            {
                Order.instance.DestroyOrderRole(skeleton.gameObject);
            });

    }

    //重置位置
    public void resetIndex(int target){
        // Slot changes are ignored while leaving, during the entry walk, or before setPos or
        // gotoPos has shown the figure. A target equal to atIndex does nothing.
        if (reback || init || !show) return;
        if (target != atIndex)
        {
            atIndex = target;
            Vector3[] path = null;
            skeleton.AnimationName = "run";
            skeleton.loop = true;
            if (atIndex == 0)
            {             
                // Slot 0 is reached by walking along row 14 from x=37 to x=39. Other slots are
                // tweened straight to their cell.
                path = new Vector3[3];
                path[0] = GridPoint(37, 14, 1, 1);
                path[1] = GridPoint(38, 14, 1, 1);
                path[2] = GridPoint(39, 14, 1, 1);
            }else{
                path = new Vector3[1];       
                path[0] = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
            }

            doMove(path, 100, delegate
                {
                    skeleton.AnimationName = "zhanli";
                });
        }
    }
    //重新开始
    public void gotoPos(int target)
    {
        show = true;
        init = true;
        atIndex = target;
        // The walk starts from one of two off-grid points chosen by UserData step. The path then
        // always runs through the same two fixed points.
        if(UserData.instance.step == 100){
            skeleton.transform.localPosition = new Vector3(415, -1280, -85);
        }else{
            skeleton.transform.localPosition = new Vector3(-1298, -581, -85);
        }
      
        skeleton.transform.localRotation = new Quaternion(0, 0, 0, 0);
        skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
        string wear = "xfz_"+style;
        skeleton.initialSkinName = wear;
        skeleton.AnimationName = "run";
        skeleton.Reset();
        Vector3[] path = null;
        if (atIndex == 0)
        {
            path = new Vector3[6];
            path[0] = new Vector3(-1585, -465, -85);
            path[1] = new Vector3(-1375, -285, -85);
            path[2] = GridPoint(36, 14, 1, 1);
            path[3] = GridPoint(37, 14, 1, 1);
            path[4] = GridPoint(38, 14, 1, 1);
            path[5] = GridPoint(39, 14, 1, 1);

            doMove(path, 120, delegate
                {
                    init = false;

                    skeleton.AnimationName = "zhanli";

                    Order.instance.flushRank();
                });
        }
        else
        {
            int y = (int)pathList[atIndex].y;
            // Two fixed points, column 36 from row 0 to row y+1 (y+2 cells), then the slot's x one
            // row past it, then the slot itself. For slot 2 (y=17) that is 2+19+2 = 25 waypoints.
            path = new Vector3[y + 6];
            path[0] = new Vector3(-1585, -465, -85);
            path[1] = new Vector3(-1375, -285, -85);
            var index = 2;
            for (int i = 0; i < y+2; i++)
            {
                path[index] = GridPoint(36, i, 1, 1);
                index += 1;
            }
            path[index] = GridPoint(pathList[atIndex].x, pathList[atIndex].y + 1, 1, 1);
            index += 1;
            path[index] = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
     
            doMove(path, 120, delegate
                {
                    init = false;
                    skeleton.AnimationName = "zhanli";

                    Order.instance.flushRank();
                });

        }
    }

    /// <summary>
    /// Turns toward the first waypoint before the tween starts, because the waypoint callback
    /// reports the start position too.
    /// </summary>
    void doMove(Vector3[] path, float speed, Const.PathDelegate callback)
    {
        setRotation(path[0]);
        skeleton.transform.DOLocalPath(path, speed, PathType.Linear, PathMode.Ignore, 10).
            OnWaypointChange(delegate (int index)
            {
                // The tween's own start counts as waypoint 0, so index i means path[i-1] was
                // reached and the figure turns toward path[index]. Index path.Length is the last
                // point and runs the callback.
                if (index < path.Length)
                {
                    setRotation(path[index]);
                }
                else
                {
                    callback();
                }
            }).SetEase(Ease.Linear).SetSpeedBased();
    }

    void setRotation(Vector3 next)
    {
        // Gives a bearing in [0, 360). Moving up on screen gives 0 to 90 or 270 to 360, and moving
        // down gives 90 to 270. A zero-length move gives atan2(0,0) = 0, so the angle is 180.
        float angle = 180 - Mathf.Atan2(skeleton.transform.localPosition.x - next.x, skeleton.transform.localPosition.y - next.y) * 180 / Mathf.PI;
        // Up-left uses the longmao_bei asset facing forward and down-left uses longmao facing
        // forward. Down-right and up-right use the same assets turned 180 degrees about Y.
        if (angle >= 0 && angle < 90)
        {
            // Compares by asset name so Reset, which restarts the animation, runs only when the
            // asset really changes.
            if(skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData"){
                skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (angle >= 90 && angle < 180)
        {
            if(skeleton.skeletonDataAsset.name != "longmao_SkeletonData"){
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (angle >= 180 && angle < 270)
        {
            if(skeleton.skeletonDataAsset.name != "longmao_SkeletonData"){
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 180, 0);
        }else if(angle >= 270 && angle < 360){
            if(skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData"){
                skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }
}
