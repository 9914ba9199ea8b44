// The workbench's helpers that CombatBehavior, CollisionBehavior, ComboBehavior and
// ControlBehavior use (Range, Sphere, Line, the extension methods) stand in the global
// namespace, where the files without these usings reach them too.
namespace bellafen.Workbench {
}

namespace bellafen.Workbench.Extensions {
}
