/*
 * Exercises the pac8028U analog output module in slot 1 through its static calls and checks what
 * they report back: status codes, live outputs read as a scaled value and as a raw 14-bit code,
 * power-on and safe values, the module watchdog, calibration pairs and version strings. Each test
 * calls Init on the slot first, and its later reads depend on values written earlier in the same
 * test. A nonzero return marks a refused call.
 */
using System.Text;
using System.Threading;
using pac_i8028UNet;
using Xunit;

namespace tests
{
    public class Pac8028UTests
    {
        private const int Slot = 1;
        private const int UnopenedSlot = 6;
        /// <summary>
        /// Tolerance of one raw step: a 14-bit code spans 0..0x3FFF over a range 20 wide, so 20 /
        /// 16383 is about 0.00122.
        /// </summary>
        private const float OneCodeOf20V = 20f / 0x3FFF;

        [Fact]
        public void VersionsAndDate()
        {
            pac8028U.Init(Slot);
            short firmware = 0;
            Assert.Equal(0, pac8028U.FirmwareVersion(Slot, ref firmware));
            Assert.NotEqual(0, firmware);
            Assert.NotEqual(0, pac8028U.FirmwareVersion(8, ref firmware));
            Assert.NotEqual(0, pac8028U.LibVersion());
            // The layout is "Mmm dd yyyy hh:mm:ss" with a space-padded day, and trailing NUL
            // characters are trimmed before matching.
            Assert.Matches(@"^[A-Z][a-z]{2} [ \d]\d \d{4} \d{2}:\d{2}:\d{2}$", pac8028U.LibDate().TrimEnd('\0'));
        }

        [Fact]
        public void InitOpensOnlySlotsZeroToSeven()
        {
            Assert.Equal(0, pac8028U.Init(Slot));
            Assert.NotEqual(0, pac8028U.Init(8));
        }

        [Fact]
        public void LiveOutputReadsBackAsValueAndCode()
        {
            pac8028U.Init(Slot);
            short gain = -1, code = -1;
            float value = -1;

            Assert.Equal(0, pac8028U.WriteAO(Slot, 0, 0, 5.0f));
            pac8028U.ReadAOHex(Slot, 0, ref gain, ref code);
            // Gain 0 maps -10..+10 onto 0..16383, so (5 + 10) / 20 * 16383 = 12287.25 becomes code
            // 12287.
            Assert.Equal((0, 12287), (gain, code));
            pac8028U.ReadAO(Slot, 0, ref gain, ref value);
            Assert.Equal(5.0f, value, OneCodeOf20V);

            Assert.Equal(0, pac8028U.WriteAOHex(Slot, 1, 3, 0x3FFF));
            pac8028U.ReadAO(Slot, 1, ref gain, ref value);
            Assert.Equal((3, 20.0f), (gain, value));
            pac8028U.ReadAOHex(Slot, 1, ref gain, ref code);
            Assert.Equal((3, 0x3FFF), (gain, code));
        }

        [Fact]
        public void RejectedWriteStoresNothingAndIsReported()
        {
            pac8028U.Init(Slot);
            Assert.Equal(0, pac8028U.LastOutputStatus(Slot));
            // This accepted write sets channel 2 to gain 1, whose top is 10.0, so 4.0 / 10 * 16383
            // = 6553.2 gives the 6553 checked below.
            Assert.Equal(0, pac8028U.WriteAO(Slot, 2, 1, 4.0f));

            Assert.NotEqual(0, pac8028U.WriteAO(Slot, 8, 1, 4.0f));
            Assert.NotEqual(0, pac8028U.LastOutputStatus(Slot));
            // -1.0 is below gain 1's range, 0x4000 exceeds the 14-bit maximum 0x3FFF, and gain 4
            // is past the highest gain 3, so each is refused.
            Assert.NotEqual(0, pac8028U.WriteAO(Slot, 2, 1, -1.0f));
            Assert.NotEqual(0, pac8028U.WriteAOHex(Slot, 2, 0, 0x4000));
            Assert.NotEqual(0, pac8028U.WriteAOHex(Slot, 2, 4, 0));
            Assert.NotEqual(0, pac8028U.LastOutputStatus(Slot));

            short gain = -1, code = -1;
            pac8028U.ReadAOHex(Slot, 2, ref gain, ref code);
            // None of the refused writes changed channel 2, which still holds the last accepted
            // gain 1 and code 6553.
            Assert.Equal((1, 6553), (gain, code));

            gain = -1;
            float value = -1;
            pac8028U.ReadAO(UnopenedSlot, 2, ref gain, ref value);
            // A read from a slot that was never opened leaves both ref arguments at their -1
            // markers.
            Assert.Equal((-1, -1f), (gain, value));
        }

        [Fact]
        public void PowerOnValuesAndEnableStatus()
        {
            pac8028U.Init(Slot);
            short gain = -1, code = -1;
            float value = -1;

            Assert.Equal(0, pac8028U.WriteAO(Slot, 3, 0, 1.0f));
            Assert.Equal(0, pac8028U.WritePowerOn_AO(Slot, 3, 2, 12.0f));
            pac8028U.ReadPowerOnHex_AO(Slot, 3, ref gain, ref code);
            // Gain 2 spans 0..20, so 12.0 / 20 * 16383 = 9829.8 is stored as 9830.
            Assert.Equal((2, 9830), (gain, code));
            pac8028U.ReadAOHex(Slot, 3, ref gain, ref code);
            // The power-on write did not touch the live output, which keeps gain 0 from the write
            // above.
            Assert.Equal(0, gain);

            Assert.Equal(0, pac8028U.WritePowerOnHex_AO(Slot, 4, 1, 0x3FFF));
            pac8028U.ReadPowerOn_AO(Slot, 4, ref gain, ref value);
            Assert.Equal((1, 10.0f), (gain, value));

            short enabled = -1;
            Assert.Equal(0, pac8028U.SetPowerOnEnableStatus(Slot, 1));
            // The enable flag 2 is refused, so the stored 1 remains.
            Assert.NotEqual(0, pac8028U.SetPowerOnEnableStatus(Slot, 2));
            Assert.Equal(0, pac8028U.GetPowerOnEnableStatus(Slot, ref enabled));
            Assert.Equal(1, enabled);
        }

        [Fact]
        public void SafeValuesReadBackAsValueAndCode()
        {
            pac8028U.Init(Slot);
            short gain = -1, code = -1;
            float value = -1;

            Assert.Equal(0, pac8028U.WritePowerOn_AO(Slot, 5, 0, 1.0f));
            Assert.Equal(0, pac8028U.WriteSafe_AO(Slot, 5, 3, 12.0f));
            pac8028U.ReadSafeHex_AO(Slot, 5, ref gain, ref code);
            // Gain 3 reads 20.0 at full code, and 12.0 lands near half of 16383, which fits a
            // 4..20 span: (12 - 4) / 16 * 16383 = 8191.5, giving 8192.
            Assert.Equal((3, 8192), (gain, code));
            pac8028U.ReadPowerOn_AO(Slot, 5, ref gain, ref value);
            Assert.Equal(0, gain);
            Assert.Equal(1.0f, value, OneCodeOf20V);

            Assert.Equal(0, pac8028U.WriteSafeHex_AO(Slot, 6, 1, 0));
            pac8028U.ReadSafe_AO(Slot, 6, ref gain, ref value);
            Assert.Equal((1, 0.0f), (gain, value));
        }

        [Fact]
        public void WatchdogSettingRoundTrip()
        {
            pac8028U.Init(Slot);
            short enabled = -1;
            uint timeout = 0;
            int overwrite = -1;

            Assert.Equal(0, pac8028U.SetModuleWDTConfig(Slot, 1, 60000, 1));
            // The enable flag 2 is refused, so the read below still returns the settings made just
            // before.
            Assert.NotEqual(0, pac8028U.SetModuleWDTConfig(Slot, 2, 100, 0));
            Assert.Equal(0, pac8028U.GetModuleWDTConfig(Slot, ref enabled, ref timeout, ref overwrite));
            Assert.Equal((1, 60000u, 1), (enabled, timeout, overwrite));
            Assert.Equal(0, pac8028U.IsWDTTimeout(Slot));
        }

        [Fact]
        public void WatchdogTimesOutOnlyWhenEnabled()
        {
            pac8028U.Init(Slot);
            pac8028U.SetModuleWDTConfig(Slot, 1, 20, 0);
            // A 300 ms sleep without a refresh outlasts the timeout of 20, so the watchdog reports
            // expiry.
            Thread.Sleep(300);
            Assert.Equal(1, pac8028U.IsWDTTimeout(Slot));

            // Reconfiguring with enable 0 makes IsWDTTimeout report 0 again, even after the expiry
            // above.
            pac8028U.SetModuleWDTConfig(Slot, 0, 20, 0);
            Thread.Sleep(300);
            Assert.Equal(0, pac8028U.IsWDTTimeout(Slot));
        }

        [Fact]
        public void RefreshRestartsTheCountAndResetClearsTheTimeout()
        {
            pac8028U.Init(Slot);
            pac8028U.SetModuleWDTConfig(Slot, 1, 2000, 0);
            // The two 1200 ms sleeps total 2400, more than the 2000 timeout, but the refresh
            // between them restarts the count.
            Thread.Sleep(1200);
            pac8028U.RefreshWDT(Slot);
            Thread.Sleep(1200);
            Assert.Equal(0, pac8028U.IsWDTTimeout(Slot));

            pac8028U.SetModuleWDTConfig(Slot, 1, 300, 0);
            Thread.Sleep(600);
            pac8028U.RefreshWDT(Slot);
            // Once the 300 timeout has passed, a refresh no longer clears the flag; only ResetWDT
            // does.
            Assert.Equal(1, pac8028U.IsWDTTimeout(Slot));
            pac8028U.ResetWDT(Slot);
            Assert.Equal(0, pac8028U.IsWDTTimeout(Slot));
        }

        [Fact]
        public void GainOffsetOfTheChannelAndGainAskedFor()
        {
            pac8028U.Init(Slot);
            ushort gain03 = 0, gain30 = 0;
            short offset03 = 0, offset30 = 0;

            pac8028U.ReadGainOffset(Slot, 0, 3, ref gain03, ref offset03);
            pac8028U.ReadGainOffset(Slot, 3, 0, ref gain30, ref offset30);
            Assert.NotEqual(0, gain03);
            // Channel comes before gain: channel 0 at gain 3 and channel 3 at gain 0 return
            // different calibration pairs.
            Assert.NotEqual((gain03, offset03), (gain30, offset30));
        }

        [Fact]
        public void Arr2StrDecodesUtf16()
        {
            // Arr2Str decodes the bytes as little-endian UTF-16, the encoding Encoding.Unicode
            // produces.
            Assert.Equal("AB", pac8028U.Arr2Str(Encoding.Unicode.GetBytes("AB")));
        }
    }
}
