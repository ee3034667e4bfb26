namespace RenroLin.Currency
{
    /// <summary>
    /// 日志类：带时间和级别写到控制台
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="level">级别</param>
        /// <param name="message">内容</param>
        public void LogInfo(LogLevel level, string message)
        {
            Console.WriteLine($"{DateTime.Now.ToString(SystemUtil.DateTimeFormat)} [{level}] {message}");
        }

        /// <summary>
        /// 写带标题的日志
        /// </summary>
        /// <param name="level">级别</param>
        /// <param name="message">内容</param>
        /// <param name="title">标题</param>
        public void LogInfo(LogLevel level, string message, string title)
        {
            LogInfo(level, $"{title}:{message}");
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="ex">异常</param>
        public void Exception(Exception ex)
        {
            LogInfo(LogLevel.Error, ex.ToString());
        }
    }
}
