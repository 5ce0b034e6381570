using System;
using pac8172WNet;

// pac8172W: slot 0, port 0, group 0; AO channel 0 at 16 bits, +-10 V (type code 0)
pac8172W.Init(0);
pac8172W.WriteDOGroup(0, 0, 0, 0x00A5);
pac8172W.WriteAOFloat(0, 0, 0, 16, 0, 0, 2.5f, 0);
float ai = 0;
pac8172W.ReadAI_Ch(0, 0, 0, 16, 0, 0, ref ai);
Console.WriteLine($"pac8172W: DO group 0x00A5 reads back 0x{pac8172W.ReadDIGroup(0, 0, 0):X4}, AO 2.5 V reads back {ai} V");
