// The Unity helpers that SpatialHelper and SpeedHelper use (IsSet and the other extension
// methods) stand in the global namespace, where the files without this using reach them too.
namespace Galaxy.UnityHelpers {
}
