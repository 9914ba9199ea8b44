// The extensions that EyesComponent uses (FindAllInChildren, EqualsIgnoreCase) stand in the
// global namespace, where the files without this using reach them too.
namespace Bellafen.Extended {
}
