// Empty stand-ins of the SimpleJSON library and Unity's Advertisements package: the scripts import
// these namespaces and call nothing in them.
namespace SimpleJSON { }

namespace UnityEngine.Advertisements { }
