// Namespaces of the project that files import but take nothing from (their types are gone from
// the project); one empty marker type in each lets those using directives resolve.

namespace RALNEREX.SFS2X.Network.Shared_Data
{
    /// <summary>Imported by SGSFBaseExtensionManager.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.SFS2X.Rooms
{
    /// <summary>Imported by OverloadUnet.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.SFS2X.Core
{
    /// <summary>Imported by MainGameNotification.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.SFS2X.Entities.Data
{
    /// <summary>Imported by MainGameNotification.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.UI
{
    /// <summary>Imported by CarListComp.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.UI.Toast
{
    /// <summary>Imported by BaseGun and SkillTreeUI.</summary>
    internal static class NamespaceMarker { }
}

namespace RALNEREX.Utils
{
    /// <summary>Imported by CharacterListComp.</summary>
    internal static class NamespaceMarker { }
}
