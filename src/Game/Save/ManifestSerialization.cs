// The namespace State.cs and WalkOnTrigger.cs name in a using; nothing in it is used.
namespace Manifest.Serialization
{
}
