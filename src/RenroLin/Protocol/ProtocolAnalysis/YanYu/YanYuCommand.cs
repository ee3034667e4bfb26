/*
 * Builds YanYu reply frames as hex text from the station record found by OnlyId, returning an
 * empty string when the record is missing or any step throws. Both methods fill a byte array that
 * starts with 0xF2 0xF2, the two-byte serial number vNo, the length word 0x0015 and the function
 * code, followed by the current clock and the station's configured values. GPRSMSG is the answer
 * YanYuProtocol.ResponseData sends back. GetRamData also carries the station number, a one-bit
 * data-kind code and packed begin and end times.
 */
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuInfo;

namespace RenroLin.Protocol.ProtocolAnalysis.YanYu
{
    /// <summary>
    /// 延裕协议部分
    /// </summary>
    public class YanYuCommand
    {
        /// <summary>
        /// 数据响应和查询
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="vCode"></param>
        /// <param name="vNo"></param>
        /// <returns></returns>
        public static string GPRSMSG(string OnlyId, byte vCode, long vNo)
        {
            try
            {
                Rtu_Info Rtu = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (Rtu == null)
                {
                    return string.Empty;
                }
                // Stations whose RTUTYPE contains "C1" get function code 102, whatever code the
                // caller passed.
                if (Rtu.RTUTYPE.IndexOf("C1") > -1)
                {
                    vCode = 102;
                }
                int kfAdd = Rtu.R_ADD;
                int wfAdd = Rtu.W_ADD;
                int iAutoTime = Rtu.AUTOTIME;
                // Only bytes 0-47 are written, so bytes 48-71 stay zero.
                var bytes = new byte[72];
                bytes[0] = 0xF2;
                bytes[1] = 0xF2;
                // Each 16-bit value is split into a high byte (value / 256) and a low byte (value
                // % 256): vNo 300 gives 0x01, 0x2C. The byte cast keeps only the low 8 bits of
                // each part.
                bytes[2] = (byte)(vNo / 0x100);
                bytes[3] = (byte)(vNo % 0x100);
                bytes[4] = 0x00;
                bytes[5] = 0x15;
                bytes[6] = 0x00;
                bytes[7] = vCode;
                DateTime dtNow = DateTime.Now;
                // Every clock field is below 256, so the first byte of each pair is 0. The year
                // goes out as its last two digits.
                bytes[8] = (byte)(dtNow.Year % 100 / 0x100);
                bytes[9] = (byte)(dtNow.Year % 100 % 0x100);
                bytes[10] = (byte)(dtNow.Month / 0x100);
                bytes[11] = (byte)(dtNow.Month % 0x100);
                bytes[12] = (byte)(dtNow.Day / 0x100);
                bytes[13] = (byte)(dtNow.Day % 0x100);
                bytes[14] = (byte)(dtNow.Hour / 0x100);
                bytes[15] = (byte)(dtNow.Hour % 0x100);
                bytes[16] = (byte)(dtNow.Minute / 0x100);
                bytes[17] = (byte)(dtNow.Minute % 0x100);
                bytes[18] = (byte)(dtNow.Second / 0x100);
                bytes[19] = (byte)(dtNow.Second % 0x100);
                // AUTOTIME, W_ADD and R_ADD from the station record follow as high/low byte pairs.
                bytes[20] = (byte)(iAutoTime / 0x100);
                bytes[21] = (byte)(iAutoTime % 0x100);
                bytes[22] = (byte)(wfAdd / 0x100);
                bytes[23] = (byte)(wfAdd % 0x100);
                // Fixed values: byte 24 is 0, byte 25 is 1, and byte 28 is 0.
                bytes[24] = (byte)(0 / 0x100);
                bytes[25] = (byte)(1 % 0x100);
                bytes[26] = (byte)(kfAdd / 0x100);
                bytes[27] = (byte)(kfAdd % 0x100);
                bytes[28] = (byte)(0 / 0x100);
                // If FIAG cannot be converted to 0-255, Convert.ToByte throws and the catch makes
                // the method return an empty string.
                bytes[29] = Convert.ToByte(Rtu.FIAG);
                bytes[30] = 0xFF;
                bytes[31] = 0xFF;
                bytes[32] = 0x00;
                bytes[33] = 0x01;
                // Bytes 34 through 47, seven two-byte words, are set to 0xFF.
                for (int i = 34; i < 34 + 7 * 2; i++)
                {
                    bytes[i] = 0xFF;
                }
                return ProtocolUtil.Hex16ToStr(bytes, 48);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 数据响应和查询
        /// </summary>
        /// <param name="vCode"></param>
        /// <param name="OnlyId"></param>
        /// <param name="vNo"></param>
        /// <param name="vType"></param>
        /// <param name="bTime"></param>
        /// <param name="eTime"></param>
        /// <returns></returns>
        public static string GetRamData(byte vCode, string OnlyId, long vNo, int vType, DateTime bTime, DateTime eTime)
        {
            try
            {
                var Rtu = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (Rtu == null)
                {
                    return string.Empty;
                }
                // (21 + 3) * 2 = 48 bytes, which matches the 0x0015 word count written at byte 5.
                byte[] bytes = new byte[(21 + 3) * 2];
                int kfAdd = Rtu.R_ADD;
                int wfAdd = Rtu.W_ADD;
                int iAutoTime = Rtu.AUTOTIME;
                DateTime dtNow = DateTime.Now;
                bytes[0] = 0xF2;
                bytes[1] = 0xF2;
                bytes[2] = (byte)(vNo / 0x100);
                bytes[3] = (byte)(vNo % 0x100);
                bytes[4] = 0x00;
                bytes[5] = 0x15;
                bytes[6] = 0x00;
                bytes[7] = vCode;
                bytes[8] = (byte)(dtNow.Year % 100 / 0x100);
                bytes[9] = (byte)(dtNow.Year % 100 % 0x100);
                bytes[10] = (byte)(dtNow.Month / 0x100);
                bytes[11] = (byte)(dtNow.Month % 0x100);
                bytes[12] = (byte)(dtNow.Day / 0x100);
                bytes[13] = (byte)(dtNow.Day % 0x100);
                bytes[14] = (byte)(dtNow.Hour / 0x100);
                bytes[15] = (byte)(dtNow.Hour % 0x100);
                bytes[16] = (byte)(dtNow.Minute / 0x100);
                bytes[17] = (byte)(dtNow.Minute % 0x100);
                bytes[18] = (byte)(dtNow.Second / 0x100);
                bytes[19] = (byte)(dtNow.Second % 0x100);
                bytes[20] = (byte)(iAutoTime / 0x100);
                bytes[21] = (byte)(iAutoTime % 0x100);
                bytes[22] = (byte)(wfAdd / 0x100);
                bytes[23] = (byte)(wfAdd % 0x100);
                bytes[24] = (byte)(0 / 0x100);
                bytes[25] = (byte)(1 % 0x100);
                bytes[26] = (byte)(kfAdd / 0x100);
                bytes[27] = (byte)(kfAdd % 0x100);
                bytes[28] = (byte)(0 / 0x100);
                bytes[29] = Convert.ToByte(Rtu.FIAG);
                bytes[30] = 0xFF;
                bytes[31] = 0xFF;
                // STID must parse as an integer; otherwise the catch returns an empty string.
                bytes[32] = (byte)(Convert.ToInt32(Rtu.STID) / 0x100);
                bytes[33] = (byte)(Convert.ToInt32(Rtu.STID) % 0x100);

                bytes[34] = (byte)(0 / 0x100);
                bytes[35] = (byte)(0 % 0x100);
                int recode = 1;
                // vType picks a single-bit code: 0→1, 1→2, 2→128, 3→16, 4→32, 5→64. Any other
                // value keeps 1.
                switch (vType)
                {
                    case 0:
                        recode = 1;
                        break;
                    case 1:
                        recode = 2;
                        break;
                    case 2:
                        recode = 128;
                        break;
                    case 3:
                        recode = 16;
                        break;
                    case 4:
                        recode = 32;
                        break;
                    case 5:
                        recode = 64;
                        break;
                }
                bytes[36] = (byte)(recode / 0x100);
                bytes[37] = (byte)(recode % 0x100);
                //本地时间
                int btime = bTime.Month * 0x1000 + bTime.Day * 0x80 + bTime.Hour * 0x04 +
                    (Math.Abs(dtNow.Year - bTime.Year));
                // The time is packed into 16 bits: month from bit 12, day from bit 7, hour times 4
                // from bit 2, and the year distance from now in the lowest bits. For example,
                // month 3, day 15, hour 10 in the current year gives 12288 + 1920 + 40 + 0 =
                // 14248, sent as 0x37, 0xA8.
                bytes[38] = (byte)(btime / 0x100);
                bytes[39] = (byte)(btime % 0x100);

                //本地时间
                int etime = eTime.Month * 0x1000 + eTime.Day * 0x80 + eTime.Hour * 0x04 +
                    (Math.Abs(dtNow.Year - eTime.Year));
                // The end time uses the same packing as the begin time.
                bytes[40] = (byte)(etime / 0x100);
                bytes[41] = (byte)(etime % 0x100);
                // Bytes 42-47 are filled with 0xFF.
                for (int i = 42; i < 42 + 6; i++)
                {
                    bytes[i] = 0xFF;
                }
                return ProtocolUtil.Hex16ToStr(bytes, 48);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
