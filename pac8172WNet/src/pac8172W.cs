/*
 * Wraps a native digital, analog input and analog output library behind static methods that
 * callers address by slot, port and group. Each public method hands its arguments unchanged to a
 * matching P/Invoke declaration in the private NativeMethods class and returns that call's result,
 * or nothing for the void calls. The managed side keeps no state between calls. Some
 * digital-output writers print a trace line to the console before the native call. The two string
 * helpers turn native byte buffers into .NET strings.
 */
using System;

namespace pac8172WNet
{
    public class pac8172W
    {
        /// <summary>
        /// Returns the native version number as is, with no decoding on the managed side.
        /// </summary>
        public static short LibVersion()
        {
            return (NativeMethods.pac_i8172W_GetLibVersion());
        }

        /// <summary>
        /// The native call fills a zero-initialised 32-byte buffer but gets no length, so it must
        /// write 32 bytes or fewer. AscArr2Str then decodes all 32 bytes, so the result keeps
        /// trailing '\0' characters wherever the native side wrote nothing.
        /// </summary>
        public static string LibDate()
        {
            Byte[] b = new Byte[32];

            NativeMethods.pac_i8172W_GetLibDate(b);
            return AscArr2Str(b);
        }

        public static short Init(int slot)
        {
            return NativeMethods.pac_i8172W_Init(slot);
        }

        public static void WriteDOGroup(int iSlot, int iPort, int iGroup, UInt16 iData)
        {
            // Each call prints a trace line to standard output, so callers that poll fast will
            // flood the console.
            Console.WriteLine("WriteDOGroup");
            NativeMethods.pac_i8172W_WriteDOGroup(iSlot, iPort, iGroup, iData);
        }
        
        public static void DIO_WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel, int iStatus)
        {
            Console.WriteLine("DIO_WriteDOBit");
            NativeMethods.pac_i8172W_DIO_WriteDOBit(iSlot, iPort, iGroup, iChannel, iStatus);
        }
        
        public static void DIO_WriteDOGroup(int iSlot, int iPort, int iGroup, UInt16 iData)
        {
            // WriteLine already appends a newline, so the embedded "\n" leaves an extra blank line
            // after each trace.
            Console.WriteLine("DIO Write DO Group\n");
            NativeMethods.pac_i8172W_DIO_WriteDOGroup(iSlot, iPort, iGroup, iData);
        }

        public static void WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel,int iStatus)
        {
            Console.WriteLine("writeDOBit");
            NativeMethods.pac_i8172W_WriteDOBit(iSlot, iPort, iGroup, iChannel,iStatus);
        }

        public static UInt16 ReadDIGroup(int iSlot, int iPort, int iGroup)
        {
            return (NativeMethods.pac_i8172W_ReadDIGroup(iSlot, iPort, iGroup));
        }

        public static UInt16 ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel)
        {
            return (NativeMethods.pac_i8172W_ReadDIBit(iSlot, iPort, iGroup, iChannel));
        }

        /// <summary>
        /// Calls the same native entry point as ReadInputGroupStatus, so the two methods return the
        /// same value for the same arguments.
        /// </summary>
        public static Int16 ReadDIGroupstatus(int iSlot, int iPort, int iGroup)
        {
            return (NativeMethods.pac_i8172W_ReadInputGroupStatus(iSlot, iPort, iGroup));
        }

        public static Int16 ReadInputGroupStatus(int iSlot, int iPort, int iGroup)
        {
            return (NativeMethods.pac_i8172W_ReadInputGroupStatus(iSlot, iPort, iGroup));
        }

        public static UInt16 DIO_ReadDIGroup(int iSlot, int iPort, int iGroup)
        {
            return (NativeMethods.pac_i8172W_DIO_ReadDIGroup(iSlot, iPort, iGroup));
        }

        public static UInt16 DIO_ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel)
        {
            return (NativeMethods.pac_i8172W_DIO_ReadDIBit(iSlot, iPort, iGroup, iChannel));
        }

        /// <summary>
        /// chIndex and aiHex are passed by reference, so the native call can read the caller's
        /// values and overwrite them. The short return value comes back unchanged.
        /// </summary>
        public static short ReadAIHex(int iSlot, int iPort, int iGroup, short bitMode, ref short chIndex, ref short aiHex)
        {
            return (NativeMethods.pac_i8172W_ReadAIHex(iSlot, iPort, iGroup, bitMode, ref chIndex, ref aiHex));
        }

        /// <summary>
        /// The converted value arrives only through fData, which the native routine writes through
        /// the reference. The method returns nothing.
        /// </summary>
        public static void AIHexToFloat(short hexData, short typeCode, short bitMode, ref float fData)
        {
            NativeMethods.pac_i8172W_AIHexToFloat(hexData, typeCode, bitMode, ref fData);
        }

        public static short ReadAI_Ch(int iSlot, int iPort, int iGroup, short bitMode, short typeCode, short chIndex, ref float aiFloat)
        {
            return (NativeMethods.pac_i8172W_ReadAI_Ch(iSlot, iPort, iGroup, bitMode, typeCode, chIndex, ref aiFloat));
        }


        /// <summary>
        /// Both arrays are passed as pointers with no length. The caller must size typeCode and
        /// aiFloat to whatever the native routine reads and writes. Because float and short arrays
        /// are blittable, they are pinned during the call, so values the native side writes into
        /// aiFloat show up in the caller's array.
        /// </summary>
        public static short ReadAI_All(int iSlot, int iPort, int iGroup, short bitMode, short isSingleEnded, short[] typeCode, float[] aiFloat)
        {
            return (NativeMethods.pac_i8172W_ReadAI_All(iSlot, iPort, iGroup, bitMode, isSingleEnded, typeCode, aiFloat));
        }

        public static short WriteAOHex(int iSlot, int iPort, int iGroup, short bitMode, short iChannel, short aoHexData, Int16 ifDelay)
        {
            return (NativeMethods.pac_i8172W_WriteAOHex(iSlot, iPort, iGroup, bitMode, iChannel, aoHexData, ifDelay));
        }
        public static short WriteAOFloat(int iSlot, int iPort, int iGroup, short bitMode, short iChannel, short typeCode, float aoFloat, Int16 ifDelay)
        {
            return (NativeMethods.pac_i8172W_WriteAOFloat(iSlot, iPort, iGroup, bitMode, iChannel, typeCode, aoFloat, ifDelay));
        }





        /// <summary>
        /// Decodes every byte as ASCII and re-encodes it as UTF-16 before turning it into a string.
        /// A 0 byte becomes '\0', and a byte above 127 becomes '?' through the default replacement
        /// fallback. For example, 0x41 0x42 followed by 30 zero bytes gives "AB" plus 30 '\0'
        /// characters.
        /// </summary>
        private static string AscArr2Str(byte[] b)
        {
          return (System.Text.UnicodeEncoding.Unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.ASCII, System.Text.Encoding.Unicode, b)));
        }

        /// <summary>
        /// Reads the buffer as UTF-16 little-endian, two bytes per character. For example,
        /// {0x41,0x00,0x42,0x00} gives "AB". An odd trailing byte decodes to a replacement
        /// character, and a null buffer throws when buffer.Length is read.
        /// </summary>
        public static string Arr2Str(byte[] buffer)
        {
          return (new System.Text.UnicodeEncoding()).GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Each declaration binds by name to an export of pac_i8172W.dll using the default calling
        /// convention and marshalling. The library is loaded on the first call, and a missing DLL
        /// or export throws at that point, not when the class loads.
        /// </summary>
        private class NativeMethods
        {
            #region PCI-8172W for .Net (Low level)

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_GetLibVersion();

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_GetLibDate(byte[] libDate);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_Init(int Slot);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_WriteDOGroup(int iSlot, int iPort, int iGroup, UInt16 iData);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel, int iStatus);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern UInt16 pac_i8172W_ReadDIGroup(int iSlot, int iPort, int iGroup);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern UInt16 pac_i8172W_ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_ReadInputGroupStatus(int iSlot, int iPort, int iGroup);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_DIO_WriteDOGroup(int iSlot, int iPort, int iGroup, UInt16 iData);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_DIO_WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel, int iStatus);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern UInt16 pac_i8172W_DIO_ReadDIGroup(int iSlot, int iPort, int iGroup);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern UInt16 pac_i8172W_DIO_ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel);
              
            /// <summary>
            /// Both ref Int16 parameters are marshalled as pointers to 16-bit values, so the native
            /// signature must take short pointers in this order.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_ReadAIHex(int iSlot, int iPort, int iGroup, Int16 bitMode, ref Int16 iChannel, ref Int16 aiHex);
               
            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern void pac_i8172W_AIHexToFloat(Int16 hexData, Int16 typeCode, Int16 bitMode, ref float fData);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_ReadAI_Ch(int iSlot, int iPort, int iGroup, Int16 bitMode, Int16 typeCode, Int16 iChannel, ref float aiFloat);

            /// <summary>
            /// The arrays are marshalled as pointers to their first elements, and their lengths are
            /// not sent.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]   
            public static extern Int16 pac_i8172W_ReadAI_All(int iSlot, int iPort, int iGroup, Int16 bitMode, Int16 isSingleEnded, Int16[] typeCode, float[] aiFloat);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_WriteAOHex(int iSlot, int iPort, int iGroup, Int16 bitMode, Int16 iChannel, Int16 aoHexData, Int16 ifDelay);

            [System.Runtime.InteropServices.DllImport("pac_i8172W.dll")]
            public static extern Int16 pac_i8172W_WriteAOFloat(int iSlot, int iPort, int iGroup, Int16 bitMode, Int16 iChannel, Int16 typeCode, float aoFloat, Int16 ifDelay);
            #endregion
        }
    }
}
