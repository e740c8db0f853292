// Stand-ins for namespaces the plug-in imports without using any of their types.
namespace Echelon.LNS.DatabaseLibrary
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Echelon.GarlaTia.Common
{
    internal static class NamespacePlaceholder
    {
    }
}
