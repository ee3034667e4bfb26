/*
 * Handles the receiving side of the YanYu protocol: HandData takes a frame as text and returns the
 * reply to send, or an empty string for no reply, and DoDecodeData turns a recorded hex frame into
 * EnterDataInfo records. Frames starting with "$" only identify the station and get a fixed reply.
 * Frames starting with "F2F2" are hex text whose station comes from the header or from a "#"
 * suffix decoded by StcdDecrypt. Accepted hex frames go to ResponseData, which records them with
 * ProtocolGeneral.AddDatagramInfo and builds the answer with YanYuCommand.GPRSMSG. The logger is a
 * static field set by the constructor, so the static decoders log through the logger assigned most
 * recently.
 */
using System.Collections.Concurrent;
using RenroLin.Currency;
using RenroLin.Entity.Protocol;
using RenroLin.Entity.SqlSugar.RtuInfo;

namespace RenroLin.Protocol.ProtocolAnalysis.YanYu
{
    /// <summary>
    /// 延裕协议部分
    /// </summary>
    public class YanYuProtocol
    {
        /// <summary>
        /// 日志类
        /// </summary>
        static Logger logger;

        /// <summary>
        /// 校验集
        /// </summary>
        private ConcurrentDictionary<string, string> VerificationDic = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 延裕协议部分
        /// </summary>
        /// <param name="logger"></param>
        public YanYuProtocol(Logger logger)
        {
            // Assigns the shared static logger; every instance and the static decoding methods use
            // whichever logger was set last.
            YanYuProtocol.logger = logger;
        }

        /// <summary>
        /// 延裕协议处理
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="ReceiveString"></param>
        /// <returns></returns>
        public string HandData(int Port, string ReceiveString, out string OnlyId)
        {
            // OnlyId stays empty for frames that start with neither "$" nor "F2F2".
            OnlyId = "";
            string Stcd;
            if (ReceiveString.StartsWith("$"))
            {
                // A four-character "$" frame carries only a three-digit number. "$012" gives Stcd
                // "12" because Convert.ToInt16 drops leading zeros.
                if (ReceiveString.Length == 4)//辅助查询时不带STCD
                {
                    Stcd = Convert.ToInt16(ReceiveString.Substring(1, 3)).ToString();
                }
                else
                {
                    // StcdDecrypt returns null when there is no "#" or the coded part is not 8
                    // bytes long. tStr is not used in this branch.
                    var s = StcdDecrypt(ReceiveString, out string tStr);
                    if (s != null)
                    {
                        Stcd = s;// B浮标自报时 $% $1" $02H $2O$2"
                    }
                    else
                    {
                        // Otherwise two three-digit decimal numbers form a 16-bit station number:
                        // "$001002..." gives 1 * 256 + 2 = 258.
                        Stcd = (Convert.ToInt16(ReceiveString.Substring(1, 3)) * 0x100 + Convert.ToInt16(ReceiveString.Substring(4, 3))).ToString();//雨水情通测网自报格式
                    }
                }
                OnlyId = SystemUtil.GetOnly(Stcd, Port);
                // Every "$" frame gets the same reply string, "T030".
                return "T" + string.Format("{0:D3}", 30);
            }
            if (ReceiveString.StartsWith("F2F2"))
            {
                // Hex characters 12-13 are byte 6 and 16-17 are byte 8. SystemUtil.ChangeToStid
                // combines them into the station code used when no "#" suffix decodes.
                int stid = Convert.ToInt32(ReceiveString.Substring(12, 2), 16);
                int kdAdd = Convert.ToInt32(ReceiveString.Substring(16, 2), 16);
                kdAdd = SystemUtil.ChangeToStid(stid, kdAdd);
                // tStr is the frame without its "#" suffix when decoding succeeds, and the whole
                // string otherwise. It is what gets verified, compared and recorded.
                var tSdata = StcdDecrypt(ReceiveString, out string tStr);
                Stcd = tSdata == null ? kdAdd.ToString() : tSdata;
                OnlyId = SystemUtil.GetOnly(Stcd, Port);
                //查询或设置参数
                if (Convert.ToInt32(tStr.Substring(14, 2), 16) == 0x07)
                {
                    // Function code 0x07 (hex characters 14-15, byte 7) is still recorded through
                    // ResponseData, but the device gets no reply.
                    ResponseData(tStr, OnlyId, Port);
                    return string.Empty;//不响应设备
                }
                else
                {
                    // Frames that fail DataVerify are dropped with no reply and are not recorded.
                    if (DataVerify(tStr))
                    {
                        // With verification on, a frame is answered only when the same content
                        // arrives twice in a row; the comparison starts at character 8, so the
                        // serial number is ignored. The first copy is stored and not answered. A
                        // matching second copy clears the slot and is answered. A differing copy
                        // is logged, clears the slot and is not answered, so the next frame starts
                        // a new pair.
                        if (SystemConfig.Instance.IsVerification)
                        {
                            string StrValue = "";
                            if (!VerificationDic.ContainsKey(OnlyId))
                            {
                                VerificationDic.TryAdd(OnlyId, tStr.Substring(8));
                                return string.Empty;//不响应设备
                            }
                            VerificationDic.TryGetValue(OnlyId, out StrValue);
                            // An empty stored value means the previous pair was completed or
                            // rejected, so this frame becomes the new first copy.
                            if (string.IsNullOrEmpty(StrValue))
                            {
                                VerificationDic[OnlyId] = tStr.Substring(8);
                                return string.Empty;//不响应设备
                            }
                            else if (StrValue != tStr.Substring(8))
                            {
                                logger.LogInfo(LogLevel.Information, $"{StrValue.Substring(4)}${tStr.Substring(4)}验证错误");
                                // TryUpdate writes "" only if the entry still holds StrValue.
                                VerificationDic.TryUpdate(OnlyId, "", StrValue);
                                return string.Empty;//不响应设备
                            }
                            VerificationDic.TryUpdate(OnlyId, "", StrValue);
                        }
                        // Reached by every valid frame when verification is off, and only by the
                        // matching second copy when it is on.
                        return ResponseData(tStr, OnlyId, Port);//响应远传机或人工置数据
                    }
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// 报文校验
        /// </summary>
        /// <param name="receiveString"></param>
        /// <returns></returns>
        private bool DataVerify(string receiveString)
        {
            // Hex characters 8-11 (bytes 4-5) hold the length in two-byte words after the first
            // six bytes, so a complete frame has at least 4 * count characters after position 12.
            // For example, count 0x0015 = 21 needs 84, giving a 96-character, 48-byte frame.
            int byteSum = Convert.ToInt32(receiveString.Substring(8, 4), 16);
            if (receiveString.Substring(12).Length / 4 < byteSum)
            {
                return false;
            }
            var sData = System.Text.Encoding.ASCII.GetBytes(receiveString);
            // From character 16 on, only uppercase hex digits and the "*" and "#" markers pass.
            // Lowercase letters fail, and non-ASCII characters become "?" in the ASCII encoding
            // and fail too.
            for (int i = 16; i < sData.Length; i++)
            {
                if (sData[i] != '*' && sData[i] != '#')
                {
                    if (sData[i] < '0' || (sData[i] > '9' && sData[i] < 'A') || sData[i] > 'F')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 浮标自报站码解密
        /// 江苏延裕特殊的加密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="RetData">返回真实的报文内容</param>
        /// <returns></returns>
        private string? StcdDecrypt(string data, out string RetData)
        {
            // RetData stays the whole input unless decoding succeeds.
            RetData = data;
            int pos = data.IndexOf("#");
            try
            {
                if (pos > -1)
                {
                    var _data = data.Substring(pos);
                    // The coded text lies between the first "#" and the last "*". With no "*"
                    // after the "#", Substring throws and the catch logs the error and returns
                    // null.
                    _data = _data.Substring(1, _data.LastIndexOf("*") - 1);
                    var data2 = System.Text.Encoding.UTF8.GetBytes(_data);
                    // Exactly eight UTF-8 bytes are required, so a multi-byte character also leads
                    // to null.
                    if (data2.Length != 8)
                    {
                        return null;
                    }
                    byte[] data1 = new byte[8];
                    // The first byte is kept as is. Bytes 1 and 2 become digits by subtracting
                    // 0x28 and "A" respectively and adding "0".
                    data1[0] = data2[0];
                    data1[1] = (byte)(data2[1] - 0x28 + 0x30);
                    data1[2] = (byte)(data2[2] - 0x41 + 0x30);
                    byte cValue;
                    // Bytes 3 and 4 are letters counted from "A" that stand for nibbles, low
                    // nibble first. The value is subtracted from 256 and written as two base-16
                    // digits: "A","P" gives 0 + 15 * 16 = 240, 256 - 240 = 16, output "1","0".
                    // Digits of 10-15 come out as the characters after "9".
                    cValue = (byte)((data2[4] - 0x41) * 16 + (data2[3] - 0x41));
                    cValue = (byte)(0x100 - cValue);
                    data1[3] = (byte)((cValue / 16) + 0x30);
                    data1[4] = (byte)((cValue % 16) + 0x30);
                    // Byte 5 is shifted from "a" to a digit.
                    data1[5] = (byte)(data2[5] - 0x61 + 0x30);
                    // Bytes 6 and 7 are letters counted from "a", in the same low-first nibble
                    // order. The value is subtracted from 100 and written as two decimal digits:
                    // "j","c" gives 9 + 2 * 16 = 41, 100 - 41 = 59, output "59".
                    cValue = (byte)((data2[7] - 0x61) * 16 + (data2[6] - 0x61));
                    cValue = (byte)(0x64 - cValue);
                    data1[6] = (byte)((cValue / 10) + 0x30);
                    data1[7] = (byte)((cValue % 10) + 0x30);
                    // The frame proper is everything before "#", and the station code is the eight
                    // decoded characters.
                    RetData = data.Substring(0, pos);
                    return System.Text.Encoding.UTF8.GetString(data1);
                }
                return null;
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// 数据响应
        /// </summary>
        /// <param name="ReceiveString"></param>
        /// <param name="OnlyId"></param>
        /// <param name="Port"></param>
        /// <returns></returns>
        private string ResponseData(string ReceiveString, string OnlyId, int Port)
        {
            // Every frame passed in is recorded as a YanYu datagram before any reply decision,
            // including function code 0x07.
            ProtocolGeneral.AddDatagramInfo(new ProDatagramInfo()
            {
                OnlyId = OnlyId,
                Port = Port,
                DataStr = ReceiveString,
                DatagramType = DatagramType.YanYu
            });
            string reStr = string.Empty;
            // The function code is byte 7 (hex characters 14-15).
            int vCode = Convert.ToInt32(ReceiveString.Substring(14, 2), 16);//命令码F112
            if (vCode == 0x07)
                return string.Empty;
            // The serial number from bytes 2-3 is copied by GPRSMSG into the same position of the
            // reply.
            int vNo = Convert.ToInt32(ReceiveString.Substring(4, 4), 16);
            // Codes 0x01, 0x03, 0x05 and 0x06 are answered for the sending station with 101, 104,
            // 105 and 106. Any code not listed gets an empty reply.
            switch (vCode)
            {
                case 0x01:
                    reStr = YanYuCommand.GPRSMSG(OnlyId, 101, vNo);
                    break;
                case 0x02:
                    string[] stidAndPort = SystemUtil.GetStidAndPort(OnlyId);
                    // For 0x02 the reply uses code 102 and targets the station number in bytes 8-9
                    // (hex characters 16-19), on the sender's port taken from OnlyId.
                    reStr = YanYuCommand.GPRSMSG(SystemUtil.GetOnly(Convert.ToInt32(ReceiveString.Substring(16, 4), 16).ToString(), int.Parse(stidAndPort[1])), 102, vNo);
                    break;
                case 0x03:
                    reStr = YanYuCommand.GPRSMSG(OnlyId, 104, vNo);
                    break;
                case 0x05:
                    reStr = YanYuCommand.GPRSMSG(OnlyId, 105, vNo);
                    break;
                case 0x06:
                    reStr = YanYuCommand.GPRSMSG(OnlyId, 106, vNo);
                    break;
                case 0x07:
                    {
                        break;
                    }
            }
            return reStr;
        }

        #region 解析设备上传的数据

        /// <summary>
        /// 解析设备上传的数据
        /// </summary>
        /// <param name="proDatagram"></param>
        /// <returns></returns>
        public static List<EnterDataInfo> DoDecodeData(ProDatagramInfo proDatagram)
        {
            // A null DataStr is treated as empty, which ends in an empty list below.
            string receiveMsg = string.Empty;
            if (proDatagram.DataStr != null)
            {
                receiveMsg = proDatagram.DataStr;
            }
            int xdFlag = 5;
            // head is sized to the whole frame, but only its first 8 bytes are filled. A string
            // shorter than 16 characters throws in the loop; the error is logged and decoding
            // continues with the bytes already read.
            byte[] head = new byte[receiveMsg.Length / 2];
            try
            {
                for (int i = 0; i < 8; i++)
                {
                    head[i] = Convert.ToByte("" + receiveMsg[i * 2] + receiveMsg[i * 2 + 1], 16);
                }
            }
            #region catch
            catch (Exception ex)
            {
                logger.Exception(ex);
            }
            #endregion
            int frames, recode;
            // At least 9 bytes (18 hex characters) are needed before anything is decoded.
            if (head.Length > 8)
            {
                List<EnterDataInfo> enterDatas = new List<EnterDataInfo>();
                try
                {
                    if (head[0] == 0xF2 && head[1] == 0xF2)
                    {
                        // frames is the word count at bytes 4-5, so the frame spans (frames + 3) *
                        // 2 bytes with records starting at byte 8. recode is the function code at
                        // byte 7.
                        frames = head[4] * 0x100 + head[5];
                        recode = head[7];
                        if (recode == 0x01 || recode == 0x03)
                        {
                            // Self-report (0x01) and call-up (0x03) frames hold 6-byte records:
                            // frames = 10 gives 26 bytes and records at bytes 8, 14 and 20. Each
                            // record is decoded on its own, so a failing one is logged and
                            // skipped. Records are decoded only when OnlyId is non-empty.
                            for (int j = 8; j < (frames + 3) * 2; j += 6)
                            {
                                try
                                {
                                    byte[] peData = new byte[6]; //一个站点测报包
                                    for (int n = 0; n < 6; n++)//每站点包数据
                                    {
                                        int kt = j + n;
                                        peData[n] = Convert.ToByte("" + receiveMsg[kt * 2] + receiveMsg[kt * 2 + 1], 16);
                                    }
                                    EnterDataInfo enterData = null;
                                    if (!string.IsNullOrEmpty(proDatagram.OnlyId))
                                    {
                                        enterData = GetData(proDatagram.OnlyId, peData, xdFlag, recode, proDatagram.Port);
                                    }
                                    if (enterData != null)
                                    {
                                        enterDatas.Add(enterData);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logger.Exception(ex);
                                    logger.LogInfo(LogLevel.Error, "解析数据 " + string.Concat(receiveMsg.Skip(j * 2).Take(12)) + " 错误：" + ex.Message, "异常");
                                }
                            }
                        }
                        else if (recode == 0x02)
                        {
                            try
                            {
                                // Code 0x02 carries one text message. All bytes after the 8-byte
                                // header are copied, and GetTelegraph skips the first two, which
                                // hold the station number read below.
                                byte[] reData = new byte[((frames + 3) * 2 - 8)]; //减去头部8个
                                for (int n = 8; n < (frames + 3) * 2; n++)//每站点包数据
                                {
                                    reData[n - 8] = Convert.ToByte("" + receiveMsg[n * 2] + receiveMsg[n * 2 + 1], 16);
                                }
                                EnterDataInfo enterData = null;
                                // The station number comes from bytes 8-9 and is turned into the
                                // OnlyId form using the port of the datagram's own OnlyId. With a
                                // null OnlyId, the bare number is used.
                                string StationNo = Convert.ToInt32(receiveMsg.Substring(16, 4), 16).ToString();
                                if (proDatagram.OnlyId != null)
                                {
                                    string[] stidAndPort = SystemUtil.GetStidAndPort(proDatagram.OnlyId);
                                    StationNo = SystemUtil.GetOnly(StationNo, int.Parse(stidAndPort[1]));
                                }
                                enterData = GetTelegraph(StationNo, reData, xdFlag);
                                if (enterData != null)
                                {
                                    enterDatas.Add(enterData);
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Exception(ex);
                                logger.LogInfo(LogLevel.Error, "解析数据 " + receiveMsg + " 错误：" + ex.Message, "异常");
                            }
                        }
                        else if (recode == 0x06 || recode == 0x07)
                        {
                            // Codes 0x06 and 0x07 hold 7-byte stored-data records: frames = 8
                            // gives 22 bytes and records at bytes 8 and 15.
                            for (int j = 8; j < (frames + 3) * 2 - 1; j += 7)
                            {
                                try
                                {
                                    byte[] peData = new byte[7]; //一个站点测报包
                                    for (int n = 0; n < 7; n++)
                                    {
                                        int kt = j + n;
                                        peData[n] = Convert.ToByte("" + receiveMsg[kt * 2] + receiveMsg[kt * 2 + 1], 16);
                                    }
                                    EnterDataInfo enterData = null;
                                    if (proDatagram.OnlyId != null)
                                    {
                                        enterData = GetRamData(proDatagram.OnlyId, peData, xdFlag);
                                    }
                                    if (enterData != null)
                                    {
                                        enterDatas.Add(enterData);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logger.Exception(ex);
                                    logger.LogInfo(LogLevel.Error, "解析数据 " + receiveMsg + " 错误：" + ex.Message, "异常");
                                }
                            }
                        }
                        // The trailing Empty-typed entry is added only when at least one record
                        // was decoded.
                        if (enterDatas.Count > 0)
                        {
                            //加入一个数据用于更新没数据的站点（定时器）
                            enterDatas.Add(new EnterDataInfo() { DataType = EnterDataType.Empty });
                        }
                        return enterDatas;
                    }
                }
                catch (Exception ex)
                {
                    logger.Exception(ex);
                    logger.LogInfo(LogLevel.Error, "解析数据包 " + receiveMsg + " 错误：" + ex.Message, "异常");
                }
            }
            // Frames that do not start with F2 F2, are too short, or fail outside the per-record
            // handlers give an empty list.
            return new List<EnterDataInfo>();
        }

        /// <summary>
        /// 测报数据解析
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="buffer"></param>
        /// <param name="xdFlag"></param>
        /// <param name="recode"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private static EnterDataInfo? GetData(string OnlyId, byte[] buffer, int xdFlag, int recode, int port)
        {
            try
            {
                EnterDataInfo enterDataInfo = new EnterDataInfo();
                // A station missing from SystemConfig still yields a record, with a placeholder
                // RtuInfo that carries only a name and the given port.
                var rtu_Info = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (rtu_Info != null)
                {
                    enterDataInfo.RtuInfo = rtu_Info;
                }
                else
                {
                    enterDataInfo.RtuInfo = new Rtu_Info { RTUNM = "[未知站点]", PORT = port };
                }

                // Byte 0 is not read. Byte 1 is the data type, and bytes 2-5 pack the time and the
                // value.
                byte type = buffer[1];
                // Month is the high nibble of byte 2; day is the low nibble of byte 2 plus the top
                // bit of byte 3; hour is bits 2-6 of byte 3; minute is the low two bits of byte 3
                // plus the high nibble of byte 4; the rest is a 12-bit value (0-4095). For
                // example, 0x3F 0x29 0x41 0x23 gives month 3, day 30, hour 10, minute 20, value
                // 291.
                int month = buffer[2] >> 4;
                int day = ((buffer[2] & 0x0F) << 1) + (buffer[3] >> 7);
                int hour = (buffer[3] & 0x7F) >> 2;
                int min = ((buffer[3] & 0x03) << 4) + (buffer[4] >> 4);
                enterDataInfo.Data = ((buffer[4] & 0x0F) << 8) + buffer[5];
                // No year is sent, so a month later than the current one is taken as last year. An
                // impossible date makes the DateTime constructor throw, and the catch returns
                // null.
                int year = month > DateTime.Now.Month ? (DateTime.Now.Year - 1) : DateTime.Now.Year;
                enterDataInfo.DataTime = new DateTime(year, month, day, hour, min, 0);
                xdFlag = xdFlag % 100;
                enterDataInfo.TxfsStr = SetTxfs(xdFlag);
                // SetFea sets the weather or trend label from the type before the value is scaled.
                SetFea(type, enterDataInfo);
                enterDataInfo.DataArrivalTime = DateTime.Now;
                enterDataInfo.RealData = enterDataInfo.Data;
                // TypeName starts with the self-report label for 0x01 and the call-up label for
                // any other code, and the type branches append to it.
                enterDataInfo.TypeName = recode == 0x01 ? "自报" : "召测";
                if (type == 0x0C || type == 0xB4 || type == 0xB5 || type == 0xFE)
                {
                    enterDataInfo.DataType = EnterDataType.RainFall;
                    enterDataInfo.TypeName += type == 0xFE ? "测试雨量" : "雨量";
                    if (enterDataInfo.RtuInfo.OnlyId != null)
                    {
                        // Rain counts are scaled by the station's DWYL and rounded to one decimal,
                        // but only when the station record has an OnlyId.
                        enterDataInfo.Data = Math.Round(enterDataInfo.Data * enterDataInfo.RtuInfo.DWYL, 1);
                    }
                }
                else if (type == 0x0F || type == 0xB6 || type == 0xB7 || type == 0x10 ||
                    type == 0xB8 || type == 0xB9 || type == 0xFD || type == 0xFC)
                {
                    /*0x10（强度雨量站水位）0xB8上涨  0xB9下落*/
                    enterDataInfo.DataType = EnterDataType.WaterLevel;
                    // Test water-level types add BASEHEIGHT to the raw value without dividing by
                    // 100.
                    if (type == 0xFD || type == 0xFC)
                    {
                        enterDataInfo.TypeName += "测试水位";
                        if (enterDataInfo.RtuInfo.OnlyId != null)
                        {
                            enterDataInfo.Data = Math.Round(enterDataInfo.Data + enterDataInfo.RtuInfo.BASEHEIGHT, 2);
                        }
                    }
                    else
                    {
                        enterDataInfo.TypeName += "水位";
                        // Raw values 4092-4095 and 2730 are kept unscaled.
                        if (enterDataInfo.Data == 4095d || enterDataInfo.Data == 4094d || enterDataInfo.Data == 4093d || enterDataInfo.Data == 4092d || enterDataInfo.Data == 2730d)
                        {
                            //水位0数据4094无效 2730测试数据
                        }
                        else
                        {
                            // Other values are divided by 100, so 291 becomes 2.91. With an
                            // OnlyId, RealData keeps 2.91 and Data adds BASEHEIGHT rounded to two
                            // decimals; without one, RealData keeps the raw 291.
                            enterDataInfo.Data = enterDataInfo.Data / 100;
                            if (enterDataInfo.RtuInfo.OnlyId != null)
                            {
                                enterDataInfo.RealData = enterDataInfo.Data;
                                enterDataInfo.Data = Math.Round(enterDataInfo.Data + enterDataInfo.RtuInfo.BASEHEIGHT, 2);
                            }
                        }
                    }
                }
                else if (type == 0x05 || type == 0x0A || type == 0x14)
                {
                    // Voltage types get their DataType and scaling only for stations with an
                    // OnlyId. Values under 200 are divided by 10 and others by 100, so 125 and
                    // 1250 both give 12.5.
                    if (enterDataInfo.RtuInfo.OnlyId != null)
                    {
                        enterDataInfo.DataType = EnterDataType.Voltage;
                        enterDataInfo.TypeName += "电压";
                        enterDataInfo.Data = enterDataInfo.Data < 200 ? enterDataInfo.Data / 10 : enterDataInfo.Data / 100;
                    }
                }
                else if (type >= 0x29 && type <= 0x31)//0x29 0x2A 0x2B 41 42 43 
                {
                    // Types 0x29-0x31 become channel 1-9 (type - 40), which is appended to
                    // TypeName and stored in LSYNO. The value is divided by 100.
                    enterDataInfo.DataType = EnterDataType.Speed;
                    type -= 40;
                    enterDataInfo.TypeName = enterDataInfo.TypeName + "流速" + type;
                    enterDataInfo.Data = enterDataInfo.Data / 100;
                    enterDataInfo.LSYNO = type.ToString();
                }
                else if (type >= 0x33 && type <= 0x3B)//0x33 0x34 0x35 51 52 53
                {
                    // Types 0x33-0x3B become channel 1-9 (type - 50) with a "V" suffix, and LSYNO
                    // is not set.
                    enterDataInfo.DataType = EnterDataType.SpeedVoltage;
                    type -= 50;
                    enterDataInfo.TypeName = enterDataInfo.TypeName + "流速" + type + "V";
                    enterDataInfo.Data = enterDataInfo.Data / 100;
                }
                // Types outside these groups come back with the raw value and no DataType set
                // here.
                return enterDataInfo;
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
                return null;
            }
        }


        /// <summary>
        /// 固态数据响应
        /// </summary>
        /// <param name="OnlyId">站码+Port</param>
        /// <param name="buffer"></param>
        /// <param name="xdFlag"></param>
        /// <returns></returns>
        private static EnterDataInfo? GetRamData(string OnlyId, byte[] buffer, int xdFlag)
        {
            try
            {
                EnterDataInfo enterDataInfo = new EnterDataInfo();
                var rtu_Info = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (rtu_Info != null)
                {
                    enterDataInfo.RtuInfo = rtu_Info;
                }
                else
                {
                    enterDataInfo.RtuInfo = new Rtu_Info { RTUNM = "[未知站点]" };
                }
                // Stored records are 7 bytes. Byte 1 is the type; byte 2 holds year and month
                // nibbles; byte 3 holds the day in its top 5 bits and the top 3 hour bits; byte 4
                // holds the low 2 hour bits and a 6-bit minute; bytes 5-6 hold a 12-bit value.
                byte type = buffer[1];
                int nowyear = Convert.ToInt32(DateTime.Now.ToString("yy"));
                int year = buffer[2] / 16;
                // Only the year modulo 16 is sent, so it is placed in the current 16-year block of
                // the two-digit year and moved back 16 if that lands in the future. With yy = 40,
                // nibble 7 gives 39, and nibble 9 gives 41, which becomes 25.
                int ytyear = nowyear / 16 * 16 + year;
                if (ytyear > nowyear)
                {
                    ytyear -= 16;
                }
                ytyear += 2000;
                int month = buffer[2] % 16;
                int day = (buffer[3] & 0xF8) / 8;
                int hour = (buffer[3] & 0x07) * 4 + (buffer[4] & 0xC0) / 64;
                int min = (buffer[4] & 0x3F);
                enterDataInfo.Data = ((buffer[5] & 0xf) * 256) + buffer[6];
                // An invalid date throws, and the catch returns null.
                enterDataInfo.DataTime = new DateTime(ytyear, month, day, hour, min, 0);
                xdFlag = xdFlag % 100;
                enterDataInfo.TxfsStr = SetTxfs(xdFlag);
                SetFea(type, enterDataInfo);
                enterDataInfo.DataArrivalTime = DateTime.Now;
                enterDataInfo.RealData = enterDataInfo.Data;
                if (type == 6)
                {
                    // Type 6 is stored rain, scaled by DWYL when the station has an OnlyId.
                    enterDataInfo.DataType = EnterDataType.RamRainFall;
                    enterDataInfo.TypeName = "固态雨量";
                    if (enterDataInfo.RtuInfo.OnlyId != null)
                    {
                        enterDataInfo.Data = Math.Round(enterDataInfo.Data * enterDataInfo.RtuInfo.DWYL, 1);
                    }
                }
                else if (type == 7 || type == 8)
                {
                    enterDataInfo.DataType = EnterDataType.RamWaterLevel;
                    // Types 7 and 8 are stored water levels. 4095 is kept raw; other values are
                    // divided by 100 and BASEHEIGHT is added with no OnlyId check.
                    if (enterDataInfo.Data != 4095)
                    {
                        enterDataInfo.Data = enterDataInfo.Data / 100;
                        enterDataInfo.RealData = enterDataInfo.Data;
                        enterDataInfo.Data = Math.Round(enterDataInfo.Data + enterDataInfo.RtuInfo.BASEHEIGHT, 2);
                    }
                }
                return enterDataInfo;
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// 电报数据解析
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="buffer"></param>
        /// <param name="xdFlag"></param>
        /// <returns></returns>
        private static EnterDataInfo? GetTelegraph(string OnlyId, byte[] buffer, int xdFlag)
        {
            try
            {
                EnterDataInfo enterDataInfo = new EnterDataInfo();
                enterDataInfo.DataType = EnterDataType.Telegraph;
                var rtu_Info = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (rtu_Info != null)
                {
                    enterDataInfo.RtuInfo = rtu_Info;
                }
                else
                {
                    enterDataInfo.RtuInfo = new Rtu_Info { RTUNM = "[未知站点]" };
                }
                xdFlag = xdFlag % 100;
                enterDataInfo.TypeName = "电报";
                enterDataInfo.TxfsStr = SetTxfs(xdFlag);
                // No timestamp is read from the message, so DataTime and DataArrivalTime are both
                // the current time.
                enterDataInfo.DataTime = DateTime.Now;
                enterDataInfo.DataArrivalTime = DateTime.Now;
                string reStr = "";
                // Bytes from index 2 on become one character each, skipping the two station-number
                // bytes, and the text is stored in SetFeaStr.
                for (int i = 2; i < buffer.Length; i++)
                {
                    reStr += ((char)buffer[i]).ToString();
                }
                enterDataInfo.SetFeaStr = reStr;
                return enterDataInfo;
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// 通讯方式解析
        /// </summary>
        /// <param name="xdFlag"></param>
        /// <returns></returns>
        private static string SetTxfs(int xdFlag)
        {
            //通信方式
            string peStr = string.Empty;
            // Codes not listed give an empty string. DoDecodeData always passes 5, so every
            // decoded record reads "GPRS".
            switch (xdFlag)
            {
                case 0x01:
                    peStr = "RADIO";
                    break;
                case 0x02:
                    peStr = "PSTN";
                    break;
                case 0x03:
                    peStr = "GSM";
                    break;
                case 0x04:
                    peStr = "RS485/232";
                    break;
                case 0x05:
                    peStr = "GPRS";
                    break;
                case 0x06:
                    peStr = "VSAT";
                    break;
                case 0x07:
                    peStr = "IMARSAT";
                    break;
                case 0x08:
                    peStr = "北斗卫星";
                    break;
                case 0x09:
                    peStr = "全线通";
                    break;
                case 0x0A:
                    peStr = "TCP/IP";
                    break;
                case 0x0B:
                    peStr = "短波";
                    break;
            }
            return peStr;
        }

        /// <summary>
        /// 天气情况
        /// </summary>
        /// <param name="type"></param>
        /// <param name="enterDataInfo"></param>
        private static void SetFea(int type, EnterDataInfo enterDataInfo)
        {
            string peStr = string.Empty;
            int veInt = 0;
            // Types 0xFC-0xFE give the test label with number 0. Types 0x05, 0x0A and any type not
            // listed give an empty label with 0.
            switch (type)
            {
                case 0x0C:
                    peStr = "晴";
                    veInt = 9;
                    break;
                case 0xB4:
                    peStr = "雨";
                    veInt = 7;
                    break;
                case 0xB5:
                    peStr = "阴";
                    veInt = 8;
                    break;
                case 0x0F:
                case 0x10:
                    peStr = "平";
                    veInt = 6;
                    break;
                case 0xB6:
                case 0xB8:
                    peStr = "涨";
                    veInt = 5;
                    break;
                case 0xB7:
                case 0xB9:
                    peStr = "落";
                    veInt = 4;
                    break;
                case 0xFC://水位历史数据
                case 0xFD://测试数据命令
                case 0xFE://测试数据命令
                    peStr = "测试";
                    veInt = 0;
                    break;
                case 0x05:
                case 0x0A:
                    peStr = "";
                    break;
                default:
                    peStr = "";
                    break;
            }
            enterDataInfo.SetFeaStr = peStr;
            enterDataInfo.SetFeaInt = veInt;
        }
        #endregion
    }
}
