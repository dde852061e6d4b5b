/*
 * Declares two small enums, each with zero meaning unknown or none.
 */
namespace MB.CPNT.Internal.Utilities
{
    enum ChassisTypes
    {
        Unknown = 0,

        Desktop = 1,

        Notebook = 2
    }

    enum AppFunctions
    {
        None = 0,

        EasyTune = 1,

        SIV = 2,

        SSDToolBox = 3
    }
}
