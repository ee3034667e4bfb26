/*
 * Decodes queued station datagrams on one background loop and hands the decoded items to DataWare
 * for storage. Any code can add work through the static AddDatagramInfo. The queue is static, so
 * every ProtocolGeneral instance shares it. ProtocolStart must be called to run the loop. The loop
 * takes the queued items as a list through ProtocolUtil.QueueToList, decodes each YanYu datagram
 * with YanYuProtocol.DoDecodeData and passes the result to DataWare.AddDataQueue.
 */
using System.Collections.Concurrent;
using RenroLin.Currency;
using RenroLin.Entity.Protocol;
using RenroLin.Protocol.ProtocolAnalysis.YanYu;
using RenroLin.Protocol.Warehousing;

namespace RenroLin.Protocol.ProtocolAnalysis
{
    /// <summary>
    /// 报文解析：解析队列中的报文并交给入库
    /// </summary>
    public class ProtocolGeneral
    {
        /// <summary>
        /// 待解析报文队列
        /// </summary>
        private static ConcurrentQueue<ProDatagramInfo> DatagramQueue = new ConcurrentQueue<ProDatagramInfo>();

        private readonly DataWare dataWare;

        private readonly Logger logger;

        public ProtocolGeneral(DataWare dataWare, Logger logger)
        {
            this.dataWare = dataWare;
            this.logger = logger;
        }

        /// <summary>
        /// 报文加入解析队列
        /// </summary>
        /// <param name="datagramInfo"></param>
        public static void AddDatagramInfo(ProDatagramInfo datagramInfo)
        {
            // ConcurrentQueue.Enqueue is thread-safe, so receiving threads can call this while the
            // decode loop is reading the queue.
            DatagramQueue.Enqueue(datagramInfo);
        }

        /// <summary>
        /// 解析线程
        /// </summary>
        public Task ProtocolStart()
        {
            logger.LogInfo(LogLevel.Verbose, "启动解析线程");
            // The loop never exits. LongRunning gives it a dedicated thread instead of holding a
            // pool thread.
            return Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        if (DatagramQueue.Count > 0)
                        {
                            ProtocolUtil.QueueToList(DatagramQueue).ForEach(datagram =>
                            {
                                try
                                {
                                    // Datagrams of any other type are not passed on to DataWare.
                                    if (datagram.DatagramType == DatagramType.YanYu)
                                    {
                                        dataWare.AddDataQueue(YanYuProtocol.DoDecodeData(datagram));
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Catching each datagram on its own keeps one failing decode
                                    // from dropping the rest of the batch.
                                    logger.Exception(e);
                                }
                            });
                        }
                        else
                        {
                            // With an empty queue the loop sleeps a second, so a datagram added
                            // then can wait about that long before it is decoded.
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception e)
                    {
                        // The outer catch keeps the endless loop alive if taking the batch itself
                        // throws.
                        logger.Exception(e);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }
    }
}
