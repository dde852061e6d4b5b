/*
 * A flags enum of evaluation rules; each value is one bit, so rules combine with bitwise OR.
 */
using System;

namespace MB.CPNT.Internal
{
    [Flags]
    public enum InternalEvaluateRules
    {
        None = 0,
        HideIfLegacyAppExist = 1 << 0
    }
}
