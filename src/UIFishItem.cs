/*
 * Sends a fish on a repeating linear swim through five random points near its spawn and back,
 * flipping it to face each next waypoint.
 */
using UnityEngine;
using DG.Tweening;

public class UIFishItem : MonoBehaviour {

	public void setData( Vector3 begin ){
		Vector3[] path = new Vector3[6];
		path[ 0 ] = rand( begin );
		path[ 1 ] = rand( begin );
		path[ 2 ] = rand( begin );
		path[ 3 ] = rand( begin );
		path[ 4 ] = rand( begin );
		// Ending at begin closes the loop; rand offsets each other point by up to 200 on x and 100
		// on y.
		path[ 5 ] = begin;

		if( path[0].x > transform.localPosition.x ){
			transform.localRotation = new Quaternion( 0, -180, 0, 0 );
		}else{
			transform.localRotation = new Quaternion( 0, 0, 0, 1 );
		}

		// The 20 s path plays forward, then backward, for 999 yoyo loops; at each waypoint change
		// the fish flips if path[index] lies right of its current x, else takes the identity
		// rotation.
		transform.DOLocalPath(path, 20f, PathType.Linear).OnWaypointChange( delegate(int index){
			if( index < path.Length ){
				if( path[index].x > transform.localPosition.x ){
					transform.localRotation = new Quaternion( 0, -180, 0, 0 );
				}else{
					transform.localRotation = new Quaternion( 0, 0, 0, 1 );
				}
			}
		} ).SetEase(Ease.Linear).SetLoops(999, LoopType.Yoyo);
	}

	private Vector3 rand( Vector3 pos ){
		float x = Random.Range( -200f, 200f);
		float y = Random.Range( -100f, 100f);
		return pos + new Vector3( x, y, 0 );
	}

}
