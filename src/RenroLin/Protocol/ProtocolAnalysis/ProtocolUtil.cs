/*
 * Static helpers for received protocol data: one formats the start of a byte buffer as uppercase
 * hex, one drains a concurrent queue into a list, and one cuts a list down to its newest entries.
 */
using System.Collections.Concurrent;

namespace RenroLin.Protocol.ProtocolAnalysis
{
    public class ProtocolUtil
    {
        /// <summary>
        /// 16进制数组转换成字符串
        /// </summary>
        /// <param name="bs">缓冲数组</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static string Hex16ToStr(byte[] bs, int length)
        {
            // If the buffer is shorter than the requested length, the result is an empty string
            // and no exception is thrown.
            if (bs.Length < length)
            {
                return string.Empty;
            }
            string result = string.Empty;
            for (int i = 0; i < length; i++)
            {
                // Each byte becomes two hex digits; for example 0x0A gives "a", padded to "0a",
                // and becomes "0A" after the final ToUpper.
                result += Convert.ToString(bs[i], 16).PadLeft(2, '0');
            }
            return result.ToUpper();
        }

        /// <summary>
        /// 队列转List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="DataQueue"></param>
        /// <returns></returns>
        public static List<T> QueueToList<T>(ConcurrentQueue<T> DataQueue)
        {
            // The count is read once, so only items present at the start are dequeued; items added
            // while the loop runs stay in the queue.
            var count = DataQueue.Count;
            var result = new List<T>();
            for (int i = 0; i < count; i++)
            {
                DataQueue.TryDequeue(out T data);
                if (data != null)
                {
                    result.Add(data);
                }
            }

            return result;
        }

        /// <summary>
        /// 超过10条时只保留最新的15条待查询数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="DataList"></param>
        /// <returns></returns>
        public static List<T> ListFilter<T>(List<T> DataList)
        {
            if (DataList.Count > 10)
            {
                // For example, 20 items give the last 15. With 11 to 14 items, Count - 15 is
                // negative, Skip removes nothing, and the whole list is returned.
                return DataList.Skip(DataList.Count - 15).ToList();
            }
            return DataList;
        }
    }
}
