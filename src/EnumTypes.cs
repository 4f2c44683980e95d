/*
 * Declares the enumerations the protocol code passes around: device types with byte-sized codes,
 * byte orders, license results and the MC frame kinds chosen per channel in BlockReader.
 */
namespace MitsubishiFX3UEthernet
{
    public enum PlcDeviceType
    {
        M = 0x90,
        /// <summary>
        /// Members without an explicit value take the previous value plus one, so SM is 0x91, Y is
        /// 0x9D and Max is 0xD2.
        /// </summary>
        SM,
        L,
        F,
        V,
        S = 0x98,
        X = 0x9C,
        Y,
        B = 0xA0,
        SB,
        DX,
        DY,
        D = 0xA8,
        SD,
        R = 0xAF,
        ZR = 0xB0,
        W = 0xB4,
        SW,
        TC = 0xC0,
        TS,
        TN,
        CC = 0xC3,
        CS,
        CN,
        SC = 0xC6,
        SS,
        SN,
        Z = 0xCC,
        TT,
        TM,
        CT,
        CM,
        A = 0xD1,
        Max
    }

    public enum ByteOrder
    {
        ABCD,
        DCAB
    }

    public enum LicenseCode
    {
        OK,
        NOTFOUND,
        FAIL
    }

    public enum MCFrame
    {
        //
        // 요약:
        //     1E frame format
        MC1E = 2,
        //
        // 요약:
        //     3E frame
        MC3E = 11,
        //
        // 요약:
        //     4E frame
        MC4E = 15
    }


}
