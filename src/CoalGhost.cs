/*
 * Runs one tappable ghost in its Spine animations. Start picks a variant tag, plays its appear
 * animation and switches to a looping float when that completes. The first tap marks the ghost
 * dead: the "da" variant vanishes after three seconds and the other at once. Vanishing awards
 * experience and plays an exit animation; when that finishes, the ghost is removed from Adorn's
 * list and destroyed.
 */
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;
public class CoalGhost : MonoBehaviour {
	public SkeletonAnimation skeleton;
	private string tags;
	private bool dead;
	private bool vanish;
	public Vector2 position;

	// Use this for initialization
	void Start () {
		// The int overload of Random.Range excludes the maximum, so rd is 1 to 9 and "da" comes up
		// one time in nine.
		int rd = UnityEngine.Random.Range (1, 10);
		if (rd == 1) {
			tags = "da";
		} else {
			tags = "xiao";
		}
		skeleton.AnimationName = tags + "chuxian";
		skeleton.Reset ();
		skeleton.state.Complete += beginComplete;
		transform.localPosition += new Vector3 (0, 32, 0);
	}
	
	void beginComplete (AnimationState state, int trackIndex, int loopCount){
		skeleton.state.Complete -= beginComplete;
		skeleton.AnimationName = tags + "piao";
		skeleton.Reset ();
	}

	public void click(){
		Sound.instance.Play ("ButtonOn");
		// During the three seconds before a "da" ghost vanishes, each further tap awards one more
		// experience point; vanish turns this off.
		if (dead) {
			//可以吃掉
			if (tags.Equals ("da") && !vanish) {
				skeleton.AnimationName = tags + "dianji";
				skeleton.Reset ();
				UserData.instance.addExp(1);
				// Same offset as in timeoutDead: the ghost's position minus the camera's, e.g.
				// camera x 100 and ghost x 160 give 60.
				float x = (Build.instance.__go_camera.transform.localPosition.x - transform.localPosition.x) * -1;
				float y = (Build.instance.__go_camera.transform.localPosition.y - transform.localPosition.y) * -1;
				UIMain.instance.getExp(new Vector2(x, y));
			}
			return;
		}
		dead = true;
		skeleton.AnimationName = tags + "dianji";
		skeleton.Reset ();
		if (tags.Equals ("da")) {
			Invoke ("timeoutDead", 3);
		} else {
			timeoutDead ();
		}
	}

	void timeoutDead(){
		vanish = true;
		if (tags.Equals ("da")) {
			skeleton.AnimationName = tags + "xiaoshi";
		} else {
			skeleton.AnimationName = "xiaoshi";
		}
		UserData.instance.addExp(1);
		float x = (Build.instance.__go_camera.transform.localPosition.x - transform.localPosition.x) * -1;
		float y = (Build.instance.__go_camera.transform.localPosition.y - transform.localPosition.y) * -1;
		UIMain.instance.getExp(new Vector2(x, y));
		skeleton.Reset ();
		skeleton.state.Complete += xiaoshiComplete;
		UserData.instance.SetEvent (18, 1);
	}

	void xiaoshiComplete (AnimationState state, int trackIndex, int loopCount){
		skeleton.state.Complete -= xiaoshiComplete;
		Adorn.instance.coalGhost.Remove(this);
		Destroy (this.gameObject);
	}
}
