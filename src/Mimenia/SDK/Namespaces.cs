// Namespaces the first commit imports while using nothing from them; each holds one placeholder so it exists.
namespace Mimenia.SDK.API { internal static class ApiNamespace { } }
namespace Mimenia.SDK.Amazon { internal static class AmazonNamespace { } }
namespace Mimenia.SDK.Collections { internal static class CollectionsNamespace { } }
namespace Mimenia.SDK.Entities.Components { internal static class ComponentsNamespace { } }
namespace Mimenia.SDK.Locomotion { internal static class LocomotionNamespace { } }
namespace Mimenia.SDK.Visual { internal static class VisualNamespace { } }
namespace Mimenia.SDK.UI { internal static class UINamespace { } }
namespace Mimenia.SDK.UI.Icons { internal static class IconsNamespace { } }
namespace Mimenia.SDK.Utils { internal static class UtilsNamespace { } }
