// Stand-ins for namespaces that the scripts import but use nothing from (Unity's SceneManagement,
// SocialPlatforms and Experimental.Networking, and the MaterialUI asset): each holds one empty marker
// so that the namespace exists for the build.
namespace UnityEngine.SceneManagement { internal static class Marker { } }
namespace UnityEngine.SocialPlatforms { internal static class Marker { } }
namespace UnityEngine.Experimental.Networking { internal static class Marker { } }
namespace MaterialUI { internal static class Marker { } }
