/*
 * Pins down how PatternConverter maps Ule and Gigabyte.IC lighting modes to the button numbers of
 * the general, ENE and ITE panels and back, and where those mappings lose information. Also covers
 * how LedConverter packs colours and how the USB and memory records clone and compare. The last
 * three tests check how the background workers and the service controller fail without what they
 * need.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Gigabyte.IC.Data.LED;
using Gigabyte.ULightingEffects.Devices;
using MB.CPNT.Internal.LED;
using MB.CPNT.Internal.LED.BackgroundWorkers;
using Xunit;

namespace MB.CPNT.Internal.Tests
{
    public class LedTests
    {
        /// <summary>
        /// Each mode in the loop must come back unchanged through its ENE button number.
        /// DoubleFlash is kept out of the loop because its button, 23, reads back as Wave.
        /// </summary>
        [Fact]
        public void EnePatternNumbersRoundTripAndShareTheirFallbacks()
        {
            foreach (var mode in new[] { UleLightingEffectModes.Still, UleLightingEffectModes.Breath, UleLightingEffectModes.Blink,
                UleLightingEffectModes.AutoAction, UleLightingEffectModes.Off, UleLightingEffectModes.Wave,
                UleLightingEffectModes.SmartLights2Ch, UleLightingEffectModes.SmartLights3Ch })
            {
                Assert.Equal(mode, PatternConverter.EneUiToLibLedMode(PatternConverter.ToEneUiPattern(mode)));
            }
            Assert.Equal(23, PatternConverter.ToEneUiPattern(UleLightingEffectModes.DoubleFlash));
            Assert.Equal(UleLightingEffectModes.Wave, PatternConverter.EneUiToLibLedMode(23));
            Assert.Equal(UleLightingEffectModes.Still, PatternConverter.EneUiToLibLedMode(24));
            // The overload taking Gigabyte.IC modes maps SmartLights3Ch to 29 and VolumeLevel to
            // 23, the same button as the Ule DoubleFlash.
            Assert.Equal(29, PatternConverter.ToEneUiPattern(ICLightingEffectModes.SmartLights3Ch));
            Assert.Equal(23, PatternConverter.ToEneUiPattern(ICLightingEffectModes.VolumeLevel));
        }

        [Fact]
        public void LibraryModesDecodeDdrAndOddNumbers()
        {
            Assert.Equal(UleLightingEffectModes.DdrLoad, PatternConverter.ToLibLedMode(29));
            Assert.Equal(UleLightingEffectModes.Ddr25, PatternConverter.ToLibLedMode(25));
            Assert.Equal(UleLightingEffectModes.AutoAction, PatternConverter.ToLibLedMode(5));
            // Number 2 yields -1, which names no UleLightingEffectModes member, hence the int
            // cast. An unknown 99 instead falls back to Still.
            Assert.Equal(-1, (int)PatternConverter.ToLibLedMode(2));
            Assert.Equal(UleLightingEffectModes.Still, PatternConverter.ToLibLedMode(99));
        }

        /// <summary>
        /// Wave falls to Type_Default in the general table but has its own ITE button. The ITE
        /// table puts DdrFree on Type_DDR1 and DdrLoad on Type_DDR6, and gives SmartLights2Ch
        /// Type_Default.
        /// </summary>
        [Fact]
        public void GeneralAndItePatternsDifferOnWaveAndDdr()
        {
            Assert.Equal((int)UiPatterns.Type_Flash, (int)PatternConverter.ToGenUiPattern(UleLightingEffectModes.Blink));
            Assert.Equal((int)UiPatterns.Type_Default, (int)PatternConverter.ToGenUiPattern(UleLightingEffectModes.Wave));
            Assert.Equal((int)UiPatterns.Type_Wave, (int)PatternConverter.ToIteUiPattern(UleLightingEffectModes.Wave));
            Assert.Equal((int)UiPatterns.Type_DDR6, (int)PatternConverter.ToIteUiPattern(UleLightingEffectModes.DdrLoad));
            Assert.Equal((int)UiPatterns.Type_DDR1, (int)PatternConverter.ToIteUiPattern(UleLightingEffectModes.DdrFree));
            Assert.Equal((int)UiPatterns.Type_Default, (int)PatternConverter.ToIteUiPattern(UleLightingEffectModes.SmartLights2Ch));
        }

        [Fact]
        public void PanelButtonsDecodeToTheirEffectAndSelectThemselvesAgain()
        {
            // Each listed button decodes to a mode that the general table shows as that same
            // button again. Type_Cycle is checked on its own as decoding to AutoAction.
            foreach (UiPatterns button in new[] { UiPatterns.Type_Static, UiPatterns.Type_Pulse, UiPatterns.Type_Flashing,
                UiPatterns.Type_DoubleFlash, UiPatterns.Type_Rainbow, UiPatterns.Type_Off })
            {
                Assert.Equal(button, PatternConverter.ToGenUiPattern(PatternConverter.ToLibLedMode((int)button)));
            }
            Assert.Equal(UleLightingEffectModes.AutoAction, PatternConverter.ToLibLedMode((int)UiPatterns.Type_Cycle));
            // These casts work by number, so they hold only while the modes decoded from Static
            // and Off carry the values of Gigabyte.IC's Static and Disable.
            Assert.Equal(ICLightingEffectModes.Static, (ICLightingEffectModes)PatternConverter.ToLibLedMode((int)UiPatterns.Type_Static));
            Assert.Equal(ICLightingEffectModes.Disable, (ICLightingEffectModes)PatternConverter.ToLibLedMode((int)UiPatterns.Type_Off));
        }

        [Fact]
        public void IteMemoryButtonsRoundTripAndSmallModulesHaveSevenOfThem()
        {
            foreach (UiPatterns button in new[] { UiPatterns.Type_Static, UiPatterns.Type_DoubleFlash, UiPatterns.Type_Off,
                UiPatterns.Type_Wave2, UiPatterns.Type_ColorCasade })
            {
                Assert.Equal(button, PatternConverter.ToIteUiPattern(PatternConverter.ToIteLedMode((int)button)));
            }
            // Small modules use a table of their own. Off still decodes to Disable, but Wave2
            // gives Static, and IteRainbow is shown as the Static button.
            Assert.Equal(ICLightingEffectModes.Disable, PatternConverter.ToIteW3SmallLedMode((int)UiPatterns.Type_Off));
            Assert.Equal(ICLightingEffectModes.Static, PatternConverter.ToIteW3SmallLedMode((int)UiPatterns.Type_Wave2));
            Assert.Equal(UiPatterns.Type_Static, PatternConverter.ToIteW3SmallUiPattern(ICLightingEffectModes.IteRainbow));
        }

        [Fact]
        public void ColoursPackAsArgbAndZeroGivesNoComponents()
        {
            Color c = Color.FromArgb(200, 16, 32, 48);
            // Alpha 200, red 16, green 32 and blue 48 pack as 0xC8, 0x10, 0x20, 0x30, with alpha
            // in the top byte.
            Assert.Equal(0xC8102030u, LedConverter.ToUint(c));
            Assert.Equal(c.ToArgb(), LedConverter.ToColor(0xC8102030u).ToArgb());

            // ToColorValue drops the alpha byte, so 0xFF102030 yields 16, 32, 48.
            LedConverter.ToColorValue(0xFF102030u, out int r, out int g, out int b);
            Assert.Equal((16, 32, 48), (r, g, b));
            LedConverter.ToColorValue(0, out r, out g, out b);
            Assert.Equal((0, 0, 0), (r, g, b));
        }

        [Fact]
        public void UsbDevicesCloneDeeplyAndEqualByValue()
        {
            var active = new UsbActiveTypes { ActionIndex = 2 };
            active.lstUsbDevices.Add(new UsbDevice { index = 1, uleMiscDeviceVendor = UleMiscDeviceVendor.WD_P40, bSyncFlag = true });

            var copy = (UsbActiveTypes)active.Clone();
            Assert.True(active.Equals(copy));
            Assert.True(active.lstUsbDevices[0].Equals(copy.lstUsbDevices[0]));
            // Only the copy's flag changes. The original keeping true shows that Clone copied each
            // device. The lists and devices then comparing unequal shows that Equals compares by
            // value.
            copy.lstUsbDevices[0].bSyncFlag = false;

            Assert.Equal(2, copy.ActionIndex);
            Assert.Equal(UleMiscDeviceVendor.WD_P40, copy.lstUsbDevices[0].uleMiscDeviceVendor);
            Assert.True(active.lstUsbDevices[0].bSyncFlag);
            Assert.True(active.Equals(active));
            Assert.False(active.Equals(copy));
            Assert.False(active.lstUsbDevices[0].Equals(copy.lstUsbDevices[0]));
            Assert.False(active.Equals(null));
        }

        [Fact]
        public void DramInfoComparesSlotsInOrderAndClonesThem()
        {
            var info = new DramInfo { ProductType = DramProductTypes.Generic, LedCount = 8, DimmCount = 2 };
            info.dramDimmInfos = new List<DramDimmInfo>
            {
                new DramDimmInfo { BankLabel = "BANK 0", DeviceLocator = "ChannelA-DIMM0", Tag = "Physical Memory 0" },
                new DramDimmInfo { BankLabel = "BANK 1", DeviceLocator = "ChannelB-DIMM0", Tag = "Physical Memory 1" }
            };
            var copy = (DramInfo)info.Clone();
            Assert.True(info.Equals(copy));
            // Clone makes new DramDimmInfo objects, yet the set of all four holds only two, so
            // equal slots also hash alike.
            Assert.NotSame(info.dramDimmInfos[0], copy.dramDimmInfos[0]);
            Assert.Equal(2, new HashSet<DramDimmInfo>(info.dramDimmInfos.Concat(copy.dramDimmInfos)).Count);

            // Slots compare in list order, so reversing the copy's list breaks equality until it
            // is reversed back.
            copy.dramDimmInfos.Reverse();
            Assert.False(info.Equals(copy));
            copy.dramDimmInfos.Reverse();
            copy.dramDimmInfos[1].Tag = "Physical Memory 2";
            Assert.False(info.Equals(copy));
            Assert.False(info.Equals(new DramInfo { ProductType = DramProductTypes.SelteviaEne, LedCount = 8, DimmCount = 2 }));
        }

        [Fact]
        public void SpdDumpWorkerGivesFalseWithoutTheTool()
        {
            object result = null;
            var done = new System.Threading.ManualResetEventSlim();
            var worker = new SpdDumpBackgroundWorker();
            // The worker completes asynchronously, so the test waits up to ten seconds for the
            // handler before reading the result it stored.
            worker.RunWorkerCompleted += (s, e) => { result = e.Result; done.Set(); };
            worker.RunWorkerAsync();
            Assert.True(done.Wait(10000));
            Assert.Equal(false, result);
        }

        [Fact]
        public void CorsairWorkerFailsWhenItsServiceIsNotInstalled()
        {
            System.Exception error = null;
            var done = new System.Threading.ManualResetEventSlim();
            var worker = new CorsairServiceStatusBackgroundWorker();
            // An exception thrown in the worker's work comes back as RunWorkerCompleted's Error
            // rather than being raised here.
            worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            worker.RunWorkerAsync();
            Assert.True(done.Wait(10000));
            Assert.IsType<System.NotSupportedException>(error);
        }

        [Fact]
        public void ServiceControllerWithoutANameRefusesEveryCall()
        {
            // CheckInstall answers false both for a blank name and for a service that is not
            // installed on the machine running the test.
            Assert.False(EngineServiceController.CheckInstall(" "));
            Assert.False(EngineServiceController.CheckInstall("CorsairService"));
            var controller = new EngineServiceController();
            // A new controller has no ServiceName, so reading Status and calling Start throw
            // ArgumentException. An empty name makes Stop throw as well.
            Assert.Throws<System.ArgumentException>(() => controller.Status);
            Assert.Throws<System.ArgumentException>(() => controller.Start());
            controller.ServiceName = "";
            Assert.Throws<System.ArgumentException>(() => controller.Stop());
        }
    }
}
