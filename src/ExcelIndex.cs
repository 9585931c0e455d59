/// <summary>
/// Maps spreadsheet column letters to zero-based integer indices that start at column B: B is 0, C
/// is 1 and Z is 24, through CZ at 102. Each value is the column's 1-based spreadsheet number minus
/// 2, so the constants can index cells by their column letter.
/// </summary>
public class ExcelIndex
{
    /// <summary>
    /// Column B is spreadsheet column 2, and 2 - 2 gives 0; every constant below follows this same
    /// offset.
    /// </summary>
    public const int __B = 0;
    public const int __C = 1;
    public const int __D = 2;
    public const int __E = 3;
    public const int __F = 4;
    public const int __G = 5;
    public const int __H = 6;
    public const int __I = 7;
    public const int __J = 8;
    public const int __K = 9;
    public const int __L = 10;
    public const int __M = 11;
    public const int __N = 12;
    public const int __O = 13;
    public const int __P = 14;
    public const int __Q = 15;
    public const int __R = 16;
    public const int __S = 17;
    public const int __T = 18;
    public const int __U = 19;
    public const int __V = 20;
    public const int __W = 21;
    public const int __X = 22;
    public const int __Y = 23;
    public const int __Z = 24;
    /// <summary>
    /// Two-letter columns continue after Z: AA is column 26 + 1 = 27, which gives 25.
    /// </summary>
    public const int _AA = 25;
    public const int _AB = 26;
    public const int _AC = 27;
    public const int _AD = 28;
    public const int _AE = 29;
    public const int _AF = 30;
    public const int _AG = 31;
    public const int _AH = 32;
    public const int _AI = 33;
    public const int _AJ = 34;
    public const int _AK = 35;
    public const int _AL = 36;
    public const int _AM = 37;
    public const int _AN = 38;
    public const int _AO = 39;
    public const int _AP = 40;
    public const int _AQ = 41;
    public const int _AR = 42;
    public const int _AS = 43;
    public const int _AT = 44;
    public const int _AU = 45;
    public const int _AV = 46;
    public const int _AW = 47;
    public const int _AX = 48;
    public const int _AY = 49;
    public const int _AZ = 50;
    /// <summary>
    /// BA is column 2 * 26 + 1 = 53, which gives 51; each new first letter adds 26 to the values.
    /// </summary>
    public const int _BA = 51;
    public const int _BB = 52;
    public const int _BC = 53;
    public const int _BD = 54;
    public const int _BE = 55;
    public const int _BF = 56;
    public const int _BG = 57;
    public const int _BH = 58;
    public const int _BI = 59;
    public const int _BJ = 60;
    public const int _BK = 61;
    public const int _BL = 62;
    public const int _BM = 63;
    public const int _BN = 64;
    public const int _BO = 65;
    public const int _BP = 66;
    public const int _BQ = 67;
    public const int _BR = 68;
    public const int _BS = 69;
    public const int _BT = 70;
    public const int _BU = 71;
    public const int _BV = 72;
    public const int _BW = 73;
    public const int _BX = 74;
    public const int _BY = 75;
    public const int _BZ = 76;
    /// <summary>
    /// CA is column 3 * 26 + 1 = 79, which gives 77.
    /// </summary>
    public const int _CA = 77;
    public const int _CB = 78;
    public const int _CC = 79;
    public const int _CD = 80;
    public const int _CE = 81;
    public const int _CF = 82;
    public const int _CG = 83;
    public const int _CH = 84;
    public const int _CI = 85;
    public const int _CJ = 86;
    public const int _CK = 87;
    public const int _CL = 88;
    public const int _CM = 89;
    public const int _CN = 90;
    public const int _CO = 91;
    public const int _CP = 92;
    public const int _CQ = 93;
    public const int _CR = 94;
    public const int _CS = 95;
    public const int _CT = 96;
    public const int _CU = 97;
    public const int _CV = 98;
    public const int _CW = 99;
    public const int _CX = 100;
    public const int _CY = 101;
    /// <summary>
    /// CZ is column 3 * 26 + 26 = 104, which gives 102; a further column would take 103 under the
    /// same rule.
    /// </summary>
    public const int _CZ = 102;
}
