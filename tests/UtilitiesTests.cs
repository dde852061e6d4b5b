/*
 * Checks three small utilities: that the logger takes the calling class's name, how the chassis
 * type is chosen from SMBIOS enclosure codes, and how installed program names are matched to
 * application functions.
 */
using MB.CPNT.Internal.Utilities;
using Xunit;

namespace MB.CPNT.Internal.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void LoggerIsNamedAfterTheCallingClassEvenFromALambda()
        {
            // Called from inside a lambda, the logger should still be named after this class, just
            // as with the direct call.
            System.Func<NLog.Logger> fromLambda = () => InternalLogManager.Instance.GetCurrentClassLogger();

            Assert.Equal(typeof(UtilitiesTests).FullName, InternalLogManager.Instance.GetCurrentClassLogger().Name);
            Assert.Equal(typeof(UtilitiesTests).FullName, fromLambda().Name);
        }

        [Theory]
        [InlineData(new ushort[] { 3 }, ChassisTypes.Desktop)]
        [InlineData(new ushort[] { 10 }, ChassisTypes.Notebook)]
        [InlineData(new ushort[] { 2, 31 }, ChassisTypes.Notebook)]
        [InlineData(new ushort[] { 1, 2 }, ChassisTypes.Unknown)]
        [InlineData(new ushort[0], ChassisTypes.Unknown)]
        internal void ChassisComesFromTheFirstKnownSmbiosCode(ushort[] codes, ChassisTypes expected)
        {
            // In these cases the first code that maps to a known type decides the result. The
            // array {2, 31} gives Notebook from 31, while {1, 2} and an empty array give Unknown.
            Assert.Equal(expected, GbtChassisAssistant.FromSmbiosCodes(codes));
        }

        [Theory]
        [InlineData(AppFunctions.SSDToolBox, "SSD Tool Box", true)]
        [InlineData(AppFunctions.EasyTune, "easytune", true)]
        [InlineData(AppFunctions.SIV, "SSD ToolBox", false)]
        [InlineData(AppFunctions.None, "EasyTune", false)]
        [InlineData(AppFunctions.SSDToolBox, null, false)]
        internal void InstalledProgramMatchesItsApplication(AppFunctions function, string displayName, bool expected)
        {
            // In these cases matching ignores case and spacing. A name that matches a different
            // application, or the None function, does not count, and a null name gives false.
            Assert.Equal(expected, AppInspect.IsMatch(function, displayName));
        }
    }
}
