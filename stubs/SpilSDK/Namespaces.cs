// Stand-in for three publisher SDK namespaces that game files import but use no type from
// (SpilGames.Unity.Core.Interface, SpilGames.Unity.Developer.Signals, SpilGames.Unity.IAP):
// a namespace exists only with a type in it, so each holds one empty internal marker.
namespace SpilGames.Unity.Core.Interface { internal static class NamespaceMarker { } }
namespace SpilGames.Unity.Developer.Signals { internal static class NamespaceMarker { } }
namespace SpilGames.Unity.IAP { internal static class NamespaceMarker { } }
