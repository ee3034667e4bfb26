namespace RenroLin.Currency
{
    /// <summary>
    /// 文本日志
    /// </summary>
    public class LoggerTxt
    {
        /// <summary>
        /// 线程锁
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// 报文日志：追加到程序目录下当天的 REC 文件
        /// </summary>
        /// <param name="message">报文</param>
        public static void RECLog(string message)
        {
            lock (lockObj)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, $"REC{DateTime.Now:yyyyMMdd}.txt"), message + Environment.NewLine);
            }
        }
    }
}
