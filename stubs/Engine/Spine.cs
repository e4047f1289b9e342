// Stand-in for the Spine runtime (Spine, Spine.Unity), written from the callers in src/: a
// SkeletonAnimation plays its named clip, each clip one second long, and raises state.Complete at the end
// of every loop with the count of loops played (once for a clip that does not loop). There is no skeleton
// data or drawing: a clip is only a name. src/Spine/Spine.cs declares the rest of namespace Spine.
using UnityEngine;

namespace Spine {
    public class AnimationState {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;

        internal string animation;
        internal bool loop;
        float time;
        int loopCount;

        internal void SetAnimation(string name, bool loop) {
            animation = name;
            this.loop = loop;
            time = 0;
            loopCount = 0;
        }

        internal void Update(float deltaTime) {
            if (string.IsNullOrEmpty(animation) || (!loop && loopCount > 0)) return;
            time += deltaTime;
            if (time < Spine.Unity.SkeletonAnimation.ClipLength) return;
            time -= Spine.Unity.SkeletonAnimation.ClipLength;
            loopCount++;
            if (Complete != null) Complete(this, 0, loopCount);
        }
    }

    public class Skeleton {
        public float r = 1, g = 1, b = 1;
    }

    // Named by src/Spine/Spine.cs only.
    public class Skin { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class SkinnedMeshAttachment { }
    public class BoundingBoxAttachment { }
    public class AtlasPage { }
    public class Event { }
}

namespace Spine.Unity {
    public class SkeletonDataAsset : Object { }

    public class SkeletonAnimation : MonoBehaviour {
        // Every clip is taken to last this long, in seconds.
        internal const float ClipLength = 1f;

        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        // The scenes' skeletons (not written) played looping clips.
        public bool loop = true;

        string animationName;
        // Set here too, so that a copy made by Instantiate never shares the original's state.
        AnimationState animationState = new AnimationState();
        Skeleton currentSkeleton = new Skeleton();

        public AnimationState state { get { return animationState; } }

        public Skeleton skeleton { get { return currentSkeleton; } }

        public string AnimationName {
            get { return animationName; }
            set {
                if (value == animationName && state.loop == loop) return;
                animationName = value;
                state.SetAnimation(value, loop);
            }
        }

        // Rebuilds the skeleton and the animation state, and starts the current clip from its beginning.
        public void Reset() {
            currentSkeleton = new Skeleton();
            animationState = new AnimationState();
            animationState.SetAnimation(animationName, loop);
        }

        void Awake() {
            Reset();
        }

        void Update() {
            state.Update(Time.deltaTime);
        }
    }
}

namespace Spine.Unity.Modules.AttachmentTools {
    // Nothing of it is used: src/Worker.cs imports the namespace only.
    public static class AttachmentRegionExtensions { }
}
