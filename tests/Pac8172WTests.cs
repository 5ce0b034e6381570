/*
 * Exercises the pac8172W module in slot 0 through its static calls: digital outputs read back
 * through inputs, a separate DIO image, group status checks, and analog outputs read back through
 * inputs as raw codes and scaled floats, including range checks. Each test calls Init first, and a
 * nonzero return marks a refused call.
 */
using System.Text;
using pac8172WNet;
using Xunit;

namespace tests
{
    public class Pac8172WTests
    {
        private const int Slot = 0;
        private const int UnopenedSlot = 7;
        private const short Bits16 = 16;
        /// <summary>
        /// Type code 0 is the ±10 V range: at 16 bits, code 16384 is 16384 / 32768 * 10 = 5.0 V.
        /// </summary>
        private const short Volts10 = 0;

        [Fact]
        public void LibVersionAndDate()
        {
            Assert.NotEqual(0, pac8172W.LibVersion());
            Assert.Matches(@"^[A-Z][a-z]{2} [ \d]\d \d{4} \d{2}:\d{2}:\d{2}$", pac8172W.LibDate().TrimEnd('\0'));
        }

        [Fact]
        public void InitOpensOnlySlotsZeroToSeven()
        {
            Assert.Equal(0, pac8172W.Init(Slot));
            Assert.NotEqual(0, pac8172W.Init(8));
        }

        [Fact]
        public void DigitalOutputsReadBackThroughInputs()
        {
            pac8172W.Init(Slot);
            pac8172W.WriteDOGroup(Slot, 1, 3, 0x1234);
            Assert.Equal(0x1234, pac8172W.ReadDIGroup(Slot, 1, 3));

            pac8172W.WriteDOBit(Slot, 1, 3, 0, 1);
            pac8172W.WriteDOBit(Slot, 1, 3, 4, 0);
            // Setting bit 0 turns 0x1234 into 0x1235, and clearing bit 4 then gives 0x1225.
            Assert.Equal(0x1225, pac8172W.ReadDIGroup(Slot, 1, 3));
            Assert.Equal(1, pac8172W.ReadDIBit(Slot, 1, 3, 0));
            Assert.Equal(0, pac8172W.ReadDIBit(Slot, 1, 3, 4));
        }

        [Fact]
        public void DioCallsKeepTheirOwnImage()
        {
            pac8172W.Init(Slot);
            pac8172W.WriteDOGroup(Slot, 0, 2, 0x00F0);
            pac8172W.DIO_WriteDOGroup(Slot, 0, 2, 0xA500);
            pac8172W.DIO_WriteDOBit(Slot, 0, 2, 15, 0);
            pac8172W.DIO_WriteDOBit(Slot, 0, 2, 1, 1);

            // The DIO image starts at 0xA500; clearing bit 15 gives 0x2500 and setting bit 1 gives
            // 0x2502.
            Assert.Equal(0x2502, pac8172W.DIO_ReadDIGroup(Slot, 0, 2));
            Assert.Equal(1, pac8172W.DIO_ReadDIBit(Slot, 0, 2, 1));
            Assert.Equal(0, pac8172W.DIO_ReadDIBit(Slot, 0, 2, 15));
            // The plain group still reads the 0x00F0 written first, so the DIO calls kept to their
            // own image.
            Assert.Equal(0x00F0, pac8172W.ReadDIGroup(Slot, 0, 2));
        }

        [Fact]
        public void GroupStatusOfOpenedAndUnopenedSlot()
        {
            pac8172W.Init(Slot);
            Assert.Equal(0, pac8172W.ReadDIGroupstatus(Slot, 1, 15));
            Assert.Equal(0, pac8172W.ReadInputGroupStatus(Slot, 1, 15));
            Assert.NotEqual(0, pac8172W.ReadDIGroupstatus(UnopenedSlot, 1, 15));
            Assert.NotEqual(0, pac8172W.ReadInputGroupStatus(UnopenedSlot, 1, 15));
            // Group 15 is accepted on the opened slot while group 16 is refused, as is any group
            // on the unopened slot 7.
            Assert.NotEqual(0, pac8172W.ReadInputGroupStatus(Slot, 1, 16));
        }

        [Fact]
        public void AnalogOutputsReadBackThroughInputs()
        {
            pac8172W.Init(Slot);
            Assert.Equal(0, pac8172W.WriteAOHex(Slot, 0, 5, Bits16, 0, 0x1000, 0));
            Assert.Equal(0, pac8172W.WriteAOFloat(Slot, 0, 5, Bits16, 1, Volts10, 5.0f, 0));

            short channel = -1, code = 0;
            // Successive ReadAIHex calls step through the channels: the first returns channel 0
            // with its code, the second channel 1.
            Assert.Equal(0, pac8172W.ReadAIHex(Slot, 0, 5, Bits16, ref channel, ref code));
            Assert.Equal((0, 0x1000), (channel, code));
            Assert.Equal(0, pac8172W.ReadAIHex(Slot, 0, 5, Bits16, ref channel, ref code));
            Assert.Equal((1, 16384), (channel, code));

            float value = 0;
            pac8172W.AIHexToFloat(code, Volts10, Bits16, ref value);
            Assert.Equal(5.0f, value);
            Assert.Equal(0, pac8172W.ReadAI_Ch(Slot, 0, 5, Bits16, Volts10, 0, ref value));
            // Channel 0 holds 0x1000, so 4096 / 32768 * 10 = 1.25 V.
            Assert.Equal(1.25f, value);

            var all = new float[16];
            Assert.Equal(0, pac8172W.ReadAI_All(Slot, 0, 5, Bits16, 1, new short[16], all));
            // With the zeroed short array, channels 0 and 1 scale as ±10 V, and unwritten channel
            // 2 reads 0.
            Assert.Equal(new[] { 1.25f, 5.0f, 0f }, all[..3]);
        }

        [Fact]
        public void AnalogScalingRoundsClampsAndRejects()
        {
            pac8172W.Init(Slot);
            short channel = 0, code = 0;
            float value = 0;

            // +-5 V at 12 bits: 1.2 V is 491.52 codes, rounded to 492; 7 V clamps to 2047
            Assert.Equal(0, pac8172W.WriteAOFloat(Slot, 1, 0, 12, 0, 1, 1.2f, 0));
            Assert.Equal(0, pac8172W.WriteAOFloat(Slot, 1, 0, 12, 1, 1, 7.0f, 0));
            pac8172W.ReadAIHex(Slot, 1, 0, 12, ref channel, ref code);
            Assert.Equal(492, code);
            pac8172W.ReadAIHex(Slot, 1, 0, 12, ref channel, ref code);
            Assert.Equal(2047, code);

            // 2048 is past the 12-bit maximum 2047, 14 is not an accepted resolution, type code 4
            // is unknown, channel 16 is past 15, and slot 7 was never opened, so each call is
            // refused.
            Assert.NotEqual(0, pac8172W.WriteAOHex(Slot, 1, 0, 12, 2, 2048, 0));
            Assert.NotEqual(0, pac8172W.WriteAOHex(Slot, 1, 0, 14, 2, 100, 0));
            Assert.NotEqual(0, pac8172W.WriteAOFloat(Slot, 1, 0, 16, 2, 4, 1.0f, 0));
            Assert.NotEqual(0, pac8172W.ReadAI_Ch(Slot, 1, 0, 12, 1, 16, ref value));
            Assert.NotEqual(0, pac8172W.WriteAOHex(UnopenedSlot, 1, 0, 12, 2, 100, 0));

            value = 9f;
            pac8172W.AIHexToFloat(100, 4, Bits16, ref value);
            // An unknown type code leaves the output value untouched at 9.
            Assert.Equal(9f, value);

            // differential mode fills 8 channels only
            var all = new float[16];
            all[8] = -3f;
            Assert.Equal(0, pac8172W.ReadAI_All(Slot, 1, 0, 12, 0, new short[16], all));
            Assert.Equal(-3f, all[8]);
            // Channel 1 holds the clamped 2047 and is read here with type code 0 from the zeroed
            // array, so ±10 V scaling gives 10 * 2047 / 2048 ≈ 9.995.
            Assert.Equal(10f * 2047 / 2048, all[1], 4);
        }

        [Fact]
        public void Arr2StrDecodesUtf16()
        {
            Assert.Equal("AB", pac8172W.Arr2Str(Encoding.Unicode.GetBytes("AB")));
        }
    }
}
