/*
 * Holds one shared constant: an interval of 1000 ms, which is one second.
 */
namespace MB.CPNT.Internal
{
    static class SystemEventParameter
    {
        public const double VAL_POWER_RESUME_INTERVAL_MS = 1000d;
    }
}
