/*
 * Reads and writes typed values at a byte offset in a buffer: single bits, signed and unsigned
 * integers of 8 to 64 bits, IEEE 754 floats and an 8-byte BCD date and time. Multi-byte methods
 * take a ByteOrder: ABCD puts the most significant byte at Pos, and DCAB, the default, puts the
 * least significant byte there. Any other ByteOrder value makes getters return 0 and setters leave
 * the buffer unchanged. Word, DWord and LWord delegate to the unsigned versions, and float access
 * goes through the unsigned integer of the same width. No method checks lengths, so Pos plus the
 * value size must lie within the buffer or the indexer throws.
 */
using System;

namespace MitsubishiFX3UEthernet
{
    public static class McHelper
    {
        /// <summary>
        /// Decodes one packed BCD byte as high nibble tens plus low nibble units, so 0x45 gives 45.
        /// Nibbles above 9 are not rejected, so 0x1A gives 20.
        /// </summary>
        private static int BCDtoByte(byte B)
        {
            return (B >> 4) * 10 + (B & 0x0F);
        }

        /// <summary>
        /// Packs a value from 0 to 99 as tens in the high nibble and units in the low, so 45 gives
        /// 0x45. Larger values push the tens past the nibble, so 123 gives 0xC3.
        /// </summary>
        private static byte ByteToBCD(int Value)
        {
            return (byte)((Value / 10 << 4) | (Value % 10));
        }

        private static byte[] CopyFrom(byte[] Buffer, int Pos, int Size)
        {
            var Result = new byte[Size];
            Array.Copy(Buffer, Pos, Result, 0, Size);
            return Result;
        }

        public static bool GetBitAt(byte[] Buffer, int Pos, int Bit)
        {
            // Mask table indexed by bit number, with bit 0 the least significant; Bit is clamped
            // to 0..7 first, so bit 9 reads bit 7.
            byte[] Bits = { 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80 };
            if (Bit < 0) Bit = 0;
            if (Bit > 7) Bit = 7;

            return ((Buffer[Pos] & Bits[Bit]) != 0);
        }

        public static void SetBitAt(ref byte[] Buffer, int Pos, int Bit, bool Value)
        {
            byte[] Bits = { 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80 };
            if (Bit < 0) Bit = 0;
            if (Bit > 7) Bit = 7;

            // Setting ORs the mask in and clearing ANDs its complement, so other bits keep their
            // state: 0x05 with bit 1 set becomes 0x07, and with bit 0 cleared becomes 0x04.
            if (Value)
                Buffer[Pos] = (byte)(Buffer[Pos] | Bits[Bit]);
            else
                Buffer[Pos] = (byte)(Buffer[Pos] & ~Bits[Bit]);
        }
        
        public static int GetSIntAt(byte[] Buffer, int Pos)
        {
            int value = Buffer[Pos];
            // Reinterprets the byte as two's complement, so 200 gives 200 - 256 = -56.
            if (value < 128)
                return value;
            else
                return value - 256;
        }

        public static void SetSIntAt(byte[] Buffer, int Pos, int Value)
        {
            // Out-of-range values saturate rather than wrap, so 300 stores 127. An in-range
            // negative is stored as its two's-complement byte, so -56 becomes 200.
            if (Value < -128) Value = -128;
            if (Value > 127) Value = 127;
            Buffer[Pos] = (byte)Value;
        }


        public static Int16 GetIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                // Bytes 0x12, 0x34 give 0x1234 (4660) under ABCD and 0x3412 (13330) under DCAB.
                // The Int16 cast wraps the top bit, so FF FE under DCAB gives 0xFEFF, which is
                // -257.
                case ByteOrder.ABCD:
                        return (Int16)( (Buffer[Pos + 0] << 8) | Buffer[Pos + 1]);
                case ByteOrder.DCAB:                    
                        return (Int16)(Buffer[Pos + 0]  | (Buffer[Pos + 1] << 8));
                default:
                    return 0;
            }
        }
        public static void SetIntAt(byte[] Buffer, int Pos, Int16 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        { 
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                        // Value >> 8 is an arithmetic shift on the promoted int, and the byte cast
                        // keeps the low eight bits, so -257 writes 0xFE as the high byte and 0xFF
                        // as the low one.
                        Buffer[Pos + 0] = (byte)((Value >> 8));
                        Buffer[Pos + 1] = (byte)(Value & 0xFF);
                        break;
                case ByteOrder.DCAB:
                        Buffer[Pos + 1] = (byte)((Value >> 8));
                        Buffer[Pos + 0] = (byte)(Value & 0xFF);
                        break;
            }  
        }

        #region 32-Bit

        public static Int32 GetDIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                        // Shift-and-add builds the value from the most significant byte down. In
                        // C#'s default unchecked context, the last shift wraps a first byte of
                        // 0x80 or more into a negative int, which yields the two's-complement
                        // result: FF FF FF FE gives -2.
                        Int32 Result = Buffer[Pos];
                        Result = Result << 8;
                        Result = Result + Buffer[Pos + 1];
                        Result = Result << 8;
                        Result = Result + Buffer[Pos + 2];
                        Result = Result << 8;
                        Result = Result + Buffer[Pos + 3];

                        return Result;
                case ByteOrder.DCAB:
                        // The same build starting from the byte at Pos + 3, so the byte at Pos
                        // ends up least significant.
                        Int32 Result2 = Buffer[Pos + 3];
                        Result2 = Result2 << 8;
                        Result2 = Result2 + Buffer[Pos + 2];
                        Result2 = Result2 << 8;
                        Result2 = Result2 + Buffer[Pos + 1];
                        Result2 = Result2 << 8;
                        Result2 = Result2 + Buffer[Pos + 0];
                        return Result2;
                default:
                    return 0;
            }
        }

        public static void SetDIntAt(byte[] Buffer, int Pos, Int32 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    // ABCD stores 0x01020304 as 01 02 03 04, while the DCAB branch below stores it
                    // as 04 03 02 01.
                    Buffer[Pos + 3] = (byte)(Value & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 0] = (byte)((Value >> 24) & 0xFF);
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 0] = (byte)(Value & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 24) & 0xFF);
                    break;
            }
        }

        #endregion

        #region 64-Bit

        public static Int64 GetLIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {

            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    // The 64-bit counterpart of the ABCD build in GetDIntAt, with the same wrap
                    // into negative values when the first byte has its top bit set.
                    Int64 Result = Buffer[Pos];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 1];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 2];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 3];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 4];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 5];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 6];
                    Result = Result << 8;
                    Result = Result + Buffer[Pos + 7];
                    return Result;
                case ByteOrder.DCAB:
                    Int64 Result2 = Buffer[Pos + 7];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 6];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 5];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 4];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 3];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 2];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 1];
                    Result2 = Result2 << 8;
                    Result2 = Result2 + Buffer[Pos + 0];
                    return Result2;
                default:
                    return 0;
            }

        }

        public static void SetLIntAt(byte[] Buffer, int Pos, Int64 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    // Uses the same layout rule as SetDIntAt over eight bytes, with bits 56 to 63
                    // at Pos under ABCD.
                    Buffer[Pos + 7] = (byte)(Value & 0xFF);
                    Buffer[Pos + 6] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 5] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 4] = (byte)((Value >> 24) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 32) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 40) & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 48) & 0xFF);
                    Buffer[Pos + 0] = (byte)((Value >> 56) & 0xFF);
                    break;
                case ByteOrder.DCAB:
                    // The byte cast alone keeps the low eight bits, which has the same effect as
                    // the masked shifts that follow.
                    Buffer[Pos + 0] = (byte)(Value);
                    Buffer[Pos + 1] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 24) & 0xFF);
                    Buffer[Pos + 4] = (byte)((Value >> 32) & 0xFF);
                    Buffer[Pos + 5] = (byte)((Value >> 40) & 0xFF);
                    Buffer[Pos + 6] = (byte)((Value >> 48) & 0xFF);
                    Buffer[Pos + 7] = (byte)((Value >> 56) & 0xFF);
                    break;
            }


        }

        #endregion

        #region Unsigned Types
        public static byte GetUSIntAt(byte[] Buffer, int Pos)
        {
            return Buffer[Pos];
        }

        public static void SetUSIntAt(byte[] Buffer, int Pos, byte Value)
        {
            Buffer[Pos] = Value;
        }

        /// <summary>
        /// These bytes are combined with OR rather than addition; because the shifted bytes never
        /// overlap, the result is the same, so FF FE under DCAB gives 65279.
        /// </summary>
        public static UInt16 GetUIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                        return (UInt16)((Buffer[Pos + 0] << 8) | Buffer[Pos + 1]);
                case ByteOrder.DCAB:
                        return (UInt16)((Buffer[Pos + 1] << 8) | Buffer[Pos + 0]);
                default:
                    return 0;
            }

        }

        public static void SetUIntAt(byte[] Buffer, int Pos, UInt16 Value,ByteOrder byteOrder=ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    Buffer[Pos + 0] = (byte)((Value >> 8));
                    Buffer[Pos + 1] = (byte)(Value & 0xFF);
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 1] = (byte)((Value >> 8));
                    Buffer[Pos + 0] = (byte)(Value & 0xFF);
                    break;
            }            
        }

        public static UInt32 GetUDIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    // UInt32 shifts cannot turn negative, so all four bytes fill the result
                    // directly; FF FF FF FE under ABCD gives 4294967294.
                    UInt32 Result = Buffer[Pos];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 1];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 2];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 3];

                    return Result;
                case ByteOrder.DCAB:
                    UInt32 Result2 = Buffer[Pos + 3];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 2];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 1];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 0];
                    return Result2;
                default:
                    return 0;
            }
        }

        public static void SetUDIntAt(byte[] Buffer, int Pos, UInt32 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {

            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    Buffer[Pos + 3] = (byte)(Value & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 0] = (byte)((Value >> 24) & 0xFF);
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 0] = (byte)(Value & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 24) & 0xFF);
                    break;
            }
        }

        public static UInt64 GetULIntAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {

            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    // The same build as GetUDIntAt over eight bytes, with the first byte as bits
                    // 56 to 63.
                    UInt64 Result = Buffer[Pos];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 1];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 2];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 3];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 4];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 5];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 6];
                    Result = Result << 8;
                    Result = Result | Buffer[Pos + 7];
                    return Result;
                case ByteOrder.DCAB:
                    UInt64 Result2 = Buffer[Pos + 7];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 6];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 5];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 4];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 3];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 2];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 1];
                    Result2 = Result2 << 8;
                    Result2 = Result2 | Buffer[Pos + 0];
                    return Result2;
                default:
                    return 0;
            }

        }

        public static void SetULIntAt(byte[] Buffer, int Pos, UInt64 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    Buffer[Pos + 7] = (byte)(Value & 0xFF);
                    Buffer[Pos + 6] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 5] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 4] = (byte)((Value >> 24) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 32) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 40) & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 48) & 0xFF);
                    Buffer[Pos + 0] = (byte)((Value >> 56) & 0xFF);
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 0] = (byte)(Value & 0xFF);
                    Buffer[Pos + 1] = (byte)((Value >> 8) & 0xFF);
                    Buffer[Pos + 2] = (byte)((Value >> 16) & 0xFF);
                    Buffer[Pos + 3] = (byte)((Value >> 24) & 0xFF);
                    Buffer[Pos + 4] = (byte)((Value >> 32) & 0xFF);
                    Buffer[Pos + 5] = (byte)((Value >> 40) & 0xFF);
                    Buffer[Pos + 6] = (byte)((Value >> 48) & 0xFF);
                    Buffer[Pos + 7] = (byte)((Value >> 56) & 0xFF);
                    break;
            }

        }

        #endregion

        #region Common Types

        public static byte GetByteAt(byte[] Buffer, int Pos)
        {
            return Buffer[Pos];
        }

        public static void SetByteAt(byte[] Buffer, int Pos, byte Value)
        {
            Buffer[Pos] = Value;
        }

        /// <summary>
        /// The Word, DWord and LWord methods add no logic of their own; each passes straight
        /// through to the unsigned method of the same width.
        /// </summary>
        public static UInt16 GetWordAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            return GetUIntAt(Buffer, Pos, byteOrder);
        }

        public static void SetWordAt(byte[] Buffer, int Pos, UInt16 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            SetUIntAt(Buffer, Pos, Value, byteOrder);
        }

        public static UInt32 GetDWordAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            return GetUDIntAt(Buffer, Pos, byteOrder);
        }

        public static void SetDWordAt(byte[] Buffer, int Pos, UInt32 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            SetUDIntAt(Buffer, Pos, Value, byteOrder);
        }

        public static UInt64 GetLWordAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            return GetULIntAt(Buffer, Pos, byteOrder);
        }

        public static void SetLWordAt(byte[] Buffer, int Pos, UInt64 Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            SetULIntAt(Buffer, Pos, Value, byteOrder);
        }

        #endregion

        #region Floating Point Types

        public static float GetRealAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {            
            // Reads the 32 bits in the requested order, then reinterprets them. GetBytes and
            // ToSingle both use the host byte order, so the bit pattern carries over unchanged:
            // ABCD bytes 3F 80 00 00 give 0x3F800000, which is 1.0f.
            UInt32 a = GetUDIntAt(Buffer, Pos, byteOrder);
            byte[] b = BitConverter.GetBytes(a);
            return BitConverter.ToSingle(b, 0);
        }

        public static void SetRealAt(byte[] Buffer, int Pos, float Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            // GetBytes returns bytes in host order. On a little-endian host a[0] is the least
            // significant, so ABCD writes 1.0f as 3F 80 00 00 and DCAB as 00 00 80 3F, and
            // GetRealAt reads both back as 1.0f.
            byte[] a = BitConverter.GetBytes(Value);
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    Buffer[Pos + 0] = a[3];
                    Buffer[Pos + 1] = a[2];
                    Buffer[Pos + 2] = a[1];
                    Buffer[Pos + 3] = a[0];
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 3] = a[3];
                    Buffer[Pos + 2] = a[2];
                    Buffer[Pos + 1] = a[1];
                    Buffer[Pos + 0] = a[0];
                    break;
            }    
        }

        public static double GetLRealAt(byte[] Buffer, int Pos, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            
            // Uses the same reinterpretation as GetRealAt over 64 bits, so ABCD bytes 3F F0 00 00
            // 00 00 00 00 give 1.0.
            UInt64 a = GetULIntAt(Buffer, Pos, byteOrder);
            byte[] b = BitConverter.GetBytes(a);
            return BitConverter.ToDouble(b, 0);
        }

        public static void SetLRealAt(byte[] Buffer, int Pos, double Value, ByteOrder byteOrder = ByteOrder.DCAB)
        {
            // Byte placement follows SetRealAt over eight bytes, with a[0] the least significant
            // byte on a little-endian host.
            byte[] a = BitConverter.GetBytes(Value);
            switch (byteOrder)
            {
                case ByteOrder.ABCD:
                    Buffer[Pos + 0] = a[7];
                    Buffer[Pos + 1] = a[6];
                    Buffer[Pos + 2] = a[5];
                    Buffer[Pos + 3] = a[4];
                    Buffer[Pos + 4] = a[3];
                    Buffer[Pos + 5] = a[2];
                    Buffer[Pos + 6] = a[1];
                    Buffer[Pos + 7] = a[0];
                    break;
                case ByteOrder.DCAB:
                    Buffer[Pos + 7] = a[7];
                    Buffer[Pos + 6] = a[6];
                    Buffer[Pos + 5] = a[5];
                    Buffer[Pos + 4] = a[4];
                    Buffer[Pos + 3] = a[3];
                    Buffer[Pos + 2] = a[2];
                    Buffer[Pos + 1] = a[1];
                    Buffer[Pos + 0] = a[0];
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Decodes eight BCD bytes: a two-digit year, month, day, hour, minute and second, then two
        /// bytes that carry milliseconds. Any combination DateTime rejects, such as month 13 or day
        /// 0, returns new DateTime(0) instead of throwing.
        /// </summary>
        public static DateTime GetDateTimeAt(byte[] Buffer, int Pos)
        {
            var Year = BCDtoByte(Buffer[Pos + 0]);
            // Two-digit years below 90 are taken as 2000s and the rest as 1900s, so 0x89 gives
            // 2089 and 0x90 gives 1990.
            if (Year < 90)
                Year = Year + 2000;
            else
                Year = Year + 1900;
            var Month = BCDtoByte(Buffer[Pos + 1]);
            var Day = BCDtoByte(Buffer[Pos + 2]);
            var Hour = BCDtoByte(Buffer[Pos + 3]);
            var Min = BCDtoByte(Buffer[Pos + 4]);
            var Sec = BCDtoByte(Buffer[Pos + 5]);
            // The first millisecond byte holds the hundreds and tens, and the high digit of the
            // second byte holds the units; the division drops its low digit. Bytes 0x12 and 0x34
            // give 12 * 10 + 34 / 10 = 123.
            var MilliSec = BCDtoByte(Buffer[Pos + 6]) * 10 + BCDtoByte(Buffer[Pos + 7]) / 10;
            try
            {
                return new DateTime(Year, Month, Day, Hour, Min, Sec, MilliSec);
            }
            catch (ArgumentOutOfRangeException)
            {
                return new DateTime(0);
            }
        }
        public static void SetDateTimeAt(byte[] Buffer, int Pos, DateTime Value)
        {
            var Year = Value.Year;
            var Month = Value.Month;
            var Day = Value.Day;
            var Hour = Value.Hour;
            var Min = Value.Minute;
            var Sec = Value.Second;
            // Weekday runs from 1 for Sunday to 7 for Saturday and is packed into the low digit of
            // the last byte.
            var Weekday = (int)Value.DayOfWeek + 1;
            // Splits the milliseconds into the first two digits and the last one, so 123 gives 12
            // and 3.
            var MilliSec1 = Value.Millisecond / 10;
            var MilliSec2 = Value.Millisecond % 10;
            // Keeps only two year digits; with GetDateTimeAt's cut-off at 90, only years 1990 to
            // 2089 read back unchanged.
            if (Year > 1999) Year = Year - 2000;
            else Year = Year - 1900;
            Buffer[Pos + 0] = ByteToBCD(Year);
            Buffer[Pos + 1] = ByteToBCD(Month);
            Buffer[Pos + 2] = ByteToBCD(Day);
            Buffer[Pos + 3] = ByteToBCD(Hour);
            Buffer[Pos + 4] = ByteToBCD(Min);
            Buffer[Pos + 5] = ByteToBCD(Sec);
            Buffer[Pos + 6] = ByteToBCD(MilliSec1);
            // The millisecond units go in the high digit and the weekday in the low one. 123 ms on
            // a Wednesday gives 3 * 10 + 4 = 34, stored as 0x34, which GetDateTimeAt reads as 34 /
            // 10 = 3.
            Buffer[Pos + 7] = ByteToBCD((MilliSec2 * 10) + Weekday);
        }

    }
}
