// UsbMiscPanel imports MB.CPNT.Utilities; the utilities it uses stand in MB.CPNT.Internal.Utilities.
namespace MB.CPNT.Utilities
{
    internal static class NamespaceAnchor
    {
    }
}
