using System;
using System.Collections.Generic;
using RenroLin.Currency;
using io;

namespace RenroLin.Protocol.ProtocolAnalysis.Statute
{
    /// <summary>
    /// 协议规约
    /// 1:起始码=0X72
    /// 2-3:中心站地址（AAA）。该地址由水利部统一设置，现阶段设置为“001”
    /// 4-8:遥测站地址（BBBBB）
    /// 9-14:密码（CCCCCC）
    /// 15-16:功能码（DD）
    /// 17-18:数据区长度（LL）
    /// 19-21:数据流水号（EEE）
    /// 22-79:数据区（异变长度）
    /// 80-81:遥测站到中心站为CS，中心站到遥测站为CRC 检验
    /// 82:结束码=0X03  
    /// </summary>
    public class Statute
    {
        /// <summary>
        /// 中心站编码ID
        /// </summary>
        public int CentralID { get; set; }
        /// <summary>
        /// 设备信息码
        /// </summary>
        public string Stcd { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 功能码
        /// </summary>
        public byte CodeId { get; set; }
        /// <summary>
        /// 起始码
        /// </summary>
        public byte StartCode { get; set; }
        /// <summary>
        /// 结束码
        /// </summary>
        public byte EndCode { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Buffer { get; set; } = new byte[0];
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Data { get; set; } = new byte[0];
        /// <summary>
        /// 数据流
        /// </summary>
        public ByteBuffer ByteSteam { get; set; } = null;
        /// <summary>
        /// 数据编号
        /// </summary>
        public int DataNo { get; set; } = 0;
    }


    /// <summary>
    /// 状态数据
    /// </summary>
    public class StateData
    {
        /// <summary>
        /// 第几条
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// 解压后数据时间
        /// </summary>
        public string Time { get; set; } = string.Empty;
        /// <summary>
        /// 遥测站类型
        /// </summary>
        public byte RtuTypeA { get; set; }
        /// <summary>
        /// 遥测站编码
        /// </summary>
        public string Stcd { get; set; } = string.Empty;
        /// <summary>
        /// 遥测站类型-字符
        /// </summary>
        public string RtuTypeB { get; set; } = string.Empty;
        /// <summary>
        /// 数据任务时间
        /// </summary>
        public string DTime { get; set; } = string.Empty;
        /// <summary>
        /// 工作状态
        /// </summary>
        public string State { get; set; } = string.Empty;
        /// <summary>
        /// 步长
        /// </summary>
        public string StepCode { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the string properties above, which start as empty text, this list is created by
        /// the constructor, so a new instance never has a null dataL; the public setter can still
        /// replace it with null.
        /// </summary>
        public List<StateDataL> dataL { get; set; }
        public StateData()
        {
            dataL = new List<StateDataL>();
        }
    }

    /// <summary>
    /// 状态数据值
    /// </summary>
    public class StateDataL
    {
        /// <summary>
        /// 类型名称
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 数值
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; } = string.Empty;

        public byte len { get; set; }
    }
}
