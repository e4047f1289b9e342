// Namespaces that scripts import while nothing of theirs is used yet; each holds one empty marker
// type so that it exists.
namespace animation { internal static class AnimationNamespace { } }
namespace libs.FileMgr { internal static class FileMgrNamespace { } }
namespace libs.entity { internal static class EntityNamespace { } }
namespace libs.log { internal static class LogNamespace { } }
namespace libs.obdeno { internal static class ObdenoNamespace { } }
