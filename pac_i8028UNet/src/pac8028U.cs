/*
 * Exposes the native pac_i8028U.dll to .NET through P/Invoke: each public static method forwards
 * its arguments unchanged to one extern function and hands back that function's status code, or
 * nothing for the void reads. Analog output values go in as engineering floats or raw 16-bit hex
 * codes, in three sets: live output, power-on value and safe value. Watchdog calls set, query,
 * refresh and reset the module watchdog. The managed class keeps no state of its own and enforces
 * no call order. Every call is keyed by slot, so sequencing rests on the caller and the native
 * library. Two helpers turn native byte buffers into strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace pac_i8028UNet
{
    public class pac8028U
    {
        /// <summary>
        /// Every DllImport below resolves this one file name when first called. If the DLL cannot
        /// be loaded, the first wrapper invoked throws DllNotFoundException rather than returning a
        /// status.
        /// </summary>
        private const String lib = "pac_i8028U.dll";
        [DllImport(lib)]
        private static extern short pac_i8028U_GetLibVersion();
        [DllImport(lib)]
        private static extern void pac_i8028U_GetLibDate(byte[] libDate);
        [DllImport(lib)]
        private static extern short pac_i8028U_GetFirmwareVersion(int slot, ref short ver);

        [DllImport(lib)]
        private static extern short pac_i8028U_Init(int slot);
        [DllImport(lib)]
        private static extern short pac_i8028U_GetModuleLastOutputStatus(int slot);
        [DllImport(lib)]
        private static extern short pac_i8028U_SetPowerOnEnStatus(int slot, short status);
        [DllImport(lib)]
        private static extern short pac_i8028U_GetPowerOnEnStatus(int slot, ref short status);

        [DllImport(lib)]
        private static extern short pac_i8028U_WriteAO(int slot, int ch, short gain, float aoData);
        /// <summary>
        /// Like the other void reads, results come back only through the ref arguments. With no
        /// status code, a failed read is not visible here: the variables keep whatever values the
        /// caller put in them.
        /// </summary>
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadAO(int slot, int ch, ref short gain, ref float aoData);

        [DllImport(lib)]
        private static extern short pac_i8028U_WritePowerOn_AO(int slot, int ch, short gain, float aoData);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadPowerOn_AO(int slot, int ch, ref short gain, ref float aoData);

        [DllImport(lib)]
        private static extern short pac_i8028U_WriteSafe_AO(int slot, int ch, short gain, float aoData);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadSafe_AO(int slot, int ch, ref short gain, ref float aoData);


        [DllImport(lib)]
        private static extern short pac_i8028U_WriteAOHex(int slot, int ch, short gain, short aoHex);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadAOHex(int slot, int ch, ref short gain, ref short aoHex);

        [DllImport(lib)]
        private static extern short pac_i8028U_WritePowerOnHex_AO(int slot, int ch, short gain, short aoHex);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadPowerOnHex_AO(int slot, int ch, ref short gain, ref short aoHex);

        [DllImport(lib)]
        private static extern short pac_i8028U_WriteSafeHex_AO(int slot, int ch, short gain, short aoHex);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadSafeHex_AO(int slot, int ch, ref short gain, ref short aoHex);

        [DllImport(lib)]
        private static extern short pac_i8028U_FRAM_WriteByte(int slot, int block, int address, byte data);
        [DllImport(lib)]
        private static extern short pac_i8028U_FRAM_ReadByte(int slot, int block, int address, ref byte data);

        [DllImport(lib)]
        private static extern short pac_i8028U_GetModuleWDTStatus(int slot);
        [DllImport(lib)]
        private static extern short pac_i8028U_GetModuleWDTConfig(int slot, ref short enStatus, ref uint wdtTimeout, ref int ifWDT_Overwrite);
        [DllImport(lib)]
        private static extern short pac_i8028U_SetModuleWDTConfig(int slot, short enStatus, uint wdtTimeout, int ifWDT_Overwrite);
        [DllImport(lib)]
        private static extern void pac_i8028U_ResetModuleWDT(int slot);
        [DllImport(lib)]
        private static extern void pac_i8028U_RefreshModuleWDT(int slot);
        [DllImport(lib)]
        private static extern void pac_i8028U_ReadAO_GainOffset(int slot, int ch, short gain, ref ushort gVal, ref short oVal);



        public static short LibVersion()
        {
            return pac_i8028U_GetLibVersion();
        }

        public static short FirmwareVersion(int slot, ref short firmware)
        {
            return pac_i8028U_GetFirmwareVersion(slot, ref firmware);
        }

        /// <summary>
        /// The whole 32-byte buffer is converted, not just up to the first zero. If the native side
        /// writes 11 characters, the string has 11 visible characters followed by 21 '\0'
        /// characters, so callers comparing or printing it may want to trim them.
        /// </summary>
        public static String LibDate()
        {
            byte[] buffer = new byte[32];
            pac_i8028U_GetLibDate(buffer);
            return (AscArr2Str(buffer));
        }



        public static short Init(int slot)
        {
            return pac_i8028U_Init(slot);
        }

        public static short LastOutputStatus(int slot)
        {
            return pac_i8028U_GetModuleLastOutputStatus(slot);
        }

        public static short SetPowerOnEnableStatus(int slot, short powerType)
        {
            return pac_i8028U_SetPowerOnEnStatus(slot, powerType);
        }

        public static short GetPowerOnEnableStatus(int slot, ref short powerType)
        {
            return pac_i8028U_GetPowerOnEnStatus(slot, ref powerType);
        }

        /// <summary>
        /// Power-on values are written with the same gain/value pair as WriteAO. Whether they are
        /// used at startup is set separately through SetPowerOnEnableStatus.
        /// </summary>
        public static short WritePowerOn_AO(int slot, int ch, short gain, float aoData)
        {
            return pac_i8028U_WritePowerOn_AO(slot, ch, gain, aoData);
        }

        public static void ReadPowerOn_AO(int slot, int ch, ref short gain, ref float aoData)
        {
            pac_i8028U_ReadPowerOn_AO(slot, ch, ref gain, ref aoData);
        }

        public static short WriteSafe_AO(int slot, int ch, short gain, float aoData)
        {
            return pac_i8028U_WriteSafe_AO(slot, ch, gain, aoData);
        }

        public static void ReadSafe_AO(int slot, int ch, ref short gain, ref float aoData)
        {
            pac_i8028U_ReadSafe_AO(slot, ch, ref gain, ref aoData);
        }

        /// <summary>
        /// The Hex variants take the raw output code as a short instead of a float. The gain still
        /// selects the range that code is interpreted in.
        /// </summary>
        public static short WritePowerOnHex_AO(int slot, int ch, short gain, short hVal)
        {
            return pac_i8028U_WritePowerOnHex_AO(slot, ch, gain, hVal);
        }

        public static void ReadPowerOnHex_AO(int slot, int ch, ref short gain, ref short hVal)
        {
            pac_i8028U_ReadPowerOnHex_AO(slot, ch, ref gain, ref hVal);
        }

        public static short WriteSafeHex_AO(int slot, int ch, short gain, short hVal)
        {
            return pac_i8028U_WriteSafeHex_AO(slot, ch, gain, hVal);
        }

        public static void ReadSafeHex_AO(int slot, int ch, ref short gain, ref short hVal)
        {
            pac_i8028U_ReadSafeHex_AO(slot, ch, ref gain, ref hVal);
        }

        public static short SetModuleWDTConfig(int slot, short enStatus, uint wdtTimeout, int ifWDT_Overwrite)
        { return (pac_i8028U_SetModuleWDTConfig(slot, enStatus, wdtTimeout, ifWDT_Overwrite)); }

        public static short GetModuleWDTConfig(int slot, ref short enStatus, ref uint wdtTimeout, ref int ifWDT_Overwrite)
        { return (pac_i8028U_GetModuleWDTConfig(slot, ref enStatus, ref wdtTimeout, ref ifWDT_Overwrite)); }

        /// <summary>
        /// The native status is returned as-is, not converted to bool. Callers must test the short
        /// themselves.
        /// </summary>
        public static short IsWDTTimeout(int slot)
        { return (pac_i8028U_GetModuleWDTStatus(slot)); }

        public static void RefreshWDT(int slot)
        { pac_i8028U_RefreshModuleWDT(slot); }

        public static void ResetWDT(int slot)
        { pac_i8028U_ResetModuleWDT(slot); }


        public static short WriteAO(int slot, int ch, short gain, float aoData)
        {
            return pac_i8028U_WriteAO(slot, ch, gain, aoData);
        }

        public static void ReadAO(int slot, int ch, ref short gain, ref float aoData)
        {
            pac_i8028U_ReadAO(slot, ch, ref gain, ref aoData);
        }

        public static short WriteAOHex(int slot, int ch, short gain, short aoHex)
        {
            return pac_i8028U_WriteAOHex(slot, ch, gain, aoHex);
        }

        public static void ReadAOHex(int slot, int ch, ref short gain, ref short aoHex)
        {
            pac_i8028U_ReadAOHex(slot, ch, ref gain, ref aoHex);
        }

        /// <summary>
        /// Here gain is an input that picks which range's calibration to read. Only gVal and oVal
        /// are filled in, and the gain value is unsigned while the offset value is signed.
        /// </summary>
        public static void ReadGainOffset(int slot, int ch, short gain, ref ushort gVal, ref short oVal)
        { pac_i8028U_ReadAO_GainOffset(slot, ch, gain, ref gVal, ref oVal); }

        /// <summary>
        /// The bytes are decoded as ASCII by going through UTF-16: each byte becomes one two-byte
        /// char before GetString. Bytes above 0x7F become '?' under Encoding.ASCII's default
        /// replacement fallback.
        /// </summary>
        private static String AscArr2Str(byte[] b)
        {
            Encoding asc = Encoding.ASCII;
            Encoding utf16 = Encoding.Unicode;
            byte[] t = Encoding.Convert(asc, utf16, b);
            return utf16.GetString(t);
        }

        /// <summary>
        /// Unlike AscArr2Str, this reads the buffer as little-endian UTF-16 pairs. For example,
        /// 0x41 0x00 0x42 0x00 gives "AB", while plain ASCII bytes would be paired into wrong
        /// characters. A trailing odd byte decodes to U+FFFD, and a null buffer throws at
        /// buffer.Length.
        /// </summary>
        public static String Arr2Str(byte[] buffer)
        {
            return new UnicodeEncoding().GetString(buffer, 0, buffer.Length);
        }

    }
}
