namespace RenroLin.Entity.Protocol
{
    /// <summary>
    /// 解析数据类型
    /// </summary>
    public enum EnterDataType
    {
        /// <summary>
        /// 空(不入库)
        /// </summary>
        Empty,

        /// <summary>
        /// 雨量
        /// </summary>
        RainFall,

        /// <summary>
        /// 水位
        /// </summary>
        WaterLevel,

        /// <summary>
        /// 电压
        /// </summary>
        Voltage,

        /// <summary>
        /// 流速
        /// </summary>
        Speed,

        /// <summary>
        /// 流速电压
        /// </summary>
        SpeedVoltage,

        /// <summary>
        /// 墒情
        /// </summary>
        Soil,

        /// <summary>
        /// 墒情电压
        /// </summary>
        SoilVoltage,

        /// <summary>
        /// 固态雨量
        /// </summary>
        RamRainFall,

        /// <summary>
        /// 固态水位
        /// </summary>
        RamWaterLevel,

        /// <summary>
        /// 电报
        /// </summary>
        Telegraph
    }
}
