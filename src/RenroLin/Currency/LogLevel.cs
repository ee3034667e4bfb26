namespace RenroLin.Currency
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 详细
        /// </summary>
        Verbose,

        /// <summary>
        /// 信息
        /// </summary>
        Information,

        /// <summary>
        /// 错误
        /// </summary>
        Error
    }
}
