using System;
using System.Collections.Generic;

namespace Spine {
	/// <summary>
	/// A factory with one method per attachment kind. The skin argument may be null.
	/// </summary>
	public interface AttachmentLoader {
		/** @param skin May be null. */
		RegionAttachment NewRegionAttachment(Skin skin, String name, String path);

		/** @param skin May be null. */
		MeshAttachment NewMeshAttachment(Skin skin, String name, String path);

		/** @param skin May be null. */
		SkinnedMeshAttachment NewSkinnedMeshAttachment(Skin skin, String name, String path);

		/** @param skin May be null. */
		BoundingBoxAttachment NewBoundingBoxAttachment(Skin skin, String name);
	}

	/// <summary>
	/// Members take implicit values 0 to 3 in this order.
	/// </summary>
	public enum AttachmentType {
		region,
		boundingbox,
		mesh,
		skinnedmesh
	}

	public enum Format {
		Alpha,
		Intensity,
		LuminanceAlpha,
		RGB565,
		RGBA4444,
		RGB888,
		RGBA8888
	}

	public enum TextureFilter {
		Nearest,
		Linear,
		MipMap,
		MipMapNearestNearest,
		MipMapLinearNearest,
		MipMapNearestLinear,
		MipMapLinearLinear
	}

	/// <summary>
	/// Load fills an atlas page from a path. Unload may receive null.
	/// </summary>
	public interface TextureLoader {
		void Load (AtlasPage page, String path);

		/** @param texture May be null. */
		void Unload (Object texture);
	}

	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}

	/// <summary>
	/// Applies the values for the range from lastTime to time, blended by alpha. Passing null for
	/// events skips collecting fired events.
	/// </summary>
	public interface Timeline {
		/** Sets the value(s) for the specified time.
		 * @param events May be null to not collect fired events. */
		void Apply (Skeleton skeleton, float lastTime, float time, List<Event> events, float alpha);
	}
}
