// Stand-in for MainIFMonitor, the interface class of the maker's licence-monitor DLLs.
// LicHelper only holds a field of this type (oLicence) and calls no member of it, so it stays empty.
namespace QUAVENOR
{
    public class MainIFMonitor
    {
    }
}
