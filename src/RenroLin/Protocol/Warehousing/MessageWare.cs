/*
 * Buffers received messages and handles them in batches on one background loop. AddRecData only
 * enqueues and may be called from other threads. RecStart's loop takes the queued records as a
 * list, writes each one to the receive log and publishes the filtered ones as log-message events.
 * It waits for both steps to finish before taking the next batch.
 */
using Prism.Events;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.Rec;
using RenroLin.Event.IndexMessage;
using RenroLin.Event.Msg;
using RenroLin.Protocol.ProtocolAnalysis;


namespace RenroLin.Protocol.Warehousing
{
    public class MessageWare
    {

        private IEventAggregator EventAggregator { get; }

        private readonly Logger logger;
        /// <summary>
        /// A concurrent queue lets producers enqueue from other threads while the loop reads from
        /// it.
        /// </summary>
        private ConcurrentQueue<RecData> RecDataQueue = new ConcurrentQueue<RecData>();

        public MessageWare(IEventAggregator eventAggregator, Logger logger)
        {
            EventAggregator = eventAggregator;
            this.logger = logger;
        }

        public void AddRecData(RecData recData)
        {
            RecDataQueue.Enqueue(recData);
        }

        public Task RecStart()
        {
            logger.LogInfo(LogLevel.Verbose, "启动报文线程");
            return Task.Factory.StartNew(() => {
                while (true)
                {
                    try
                    {
                        // When the queue is empty, the loop polls once per second.
                        if (RecDataQueue.Count > 0)
                        {
                            List<RecData> recDatas = ProtocolUtil.QueueToList(RecDataQueue);

                            // WaitAll keeps batches strictly one after another, so no new batch is
                            // taken until both logging and publishing have finished.
                            Task.WaitAll(SendIndexMessage(recDatas), StorageData(recDatas));
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }


        /// <summary>
        /// 记录报文日志
        /// </summary>
        private async Task StorageData(List<RecData> recDatas)
        {
            await Task.Run(() =>
            {
                recDatas.ForEach(recData =>
                {
                    LoggerTxt.RECLog(recData.ToMessString());
                });

            });
        }


        /// <summary>
        /// Only records returned by ProtocolUtil.ListFilter are published, while StorageData still
        /// writes every record of the batch to the text log.
        /// </summary>
        private async Task SendIndexMessage(List<RecData> recDatas)
        {
            await Task.Run(() =>
            {
                ProtocolUtil.ListFilter(recDatas).ForEach(recData =>
                {
                    var messages = recData.ToMessString();
                    EventAggregator.GetEvent<LogMessEvent>().Publish(messages);
                });


            });

        }


    }
}
