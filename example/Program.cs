using System;
using pac8172WNet;
using pac_i8028UNet;

// pac8172W: slot 0, port 0, group 0; AO channel 0 at 16 bits, +-10 V (type code 0)
pac8172W.Init(0);
pac8172W.WriteDOGroup(0, 0, 0, 0x00A5);
pac8172W.WriteAOFloat(0, 0, 0, 16, 0, 0, 2.5f, 0);
float ai = 0;
pac8172W.ReadAI_Ch(0, 0, 0, 16, 0, 0, ref ai);
Console.WriteLine($"pac8172W: DO group 0x00A5 reads back 0x{pac8172W.ReadDIGroup(0, 0, 0):X4}, AO 2.5 V reads back {ai} V");

// pac8028U: slot 1; channel 0 at gain 0 (-10..+10 V), channel 1 at gain 2 (0..20 mA)
short[] gains = { 0, 2 };
float[] written = { 5.0f, 12.0f };
pac8028U.Init(1);
for (int ch = 0; ch < 2; ch++)
    pac8028U.WriteAO(1, ch, gains[ch], written[ch]);
for (int ch = 0; ch < 2; ch++)
{
    short gain = 0, code = 0;
    float value = 0;
    pac8028U.ReadAO(1, ch, ref gain, ref value);
    pac8028U.ReadAOHex(1, ch, ref gain, ref code);
    Console.WriteLine($"pac8028U: channel {ch} wrote {written[ch]} at gain {gains[ch]}, reads back {value:F3} at gain {gain}, code 0x{code:X4}");
}
