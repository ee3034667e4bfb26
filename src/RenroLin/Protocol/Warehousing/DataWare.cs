/*
 * Stores decoded station readings in the database and copies the latest values into the shared
 * IndexRtuState. Producers call AddDataQueue, and the loop started by DataWareStart takes batches
 * from the queue and passes each one to DataHandAsync. DataHandAsync groups a batch by reading
 * type and runs one storage task per type at the same time. The rainfall handlers turn cumulative
 * counter readings into per-interval increments and grade them "C" or "E" by the time elapsed; the
 * water-level handlers mark certain raw readings "E" and can derive flow. Once every task of a
 * batch has finished, the matching IndexRtuState save methods run.
 */
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RenroLin.Currency;
using RenroLin.Entity.Protocol;
using RenroLin.Entity.RtuState;
using RenroLin.Entity.SqlSugar.WareData;
using RenroLin.Protocol.ProtocolAnalysis;
using RenroLin.Protocol.RtuState;

namespace RenroLin.Protocol.Warehousing
{
    /// <summary>
    /// Owns the intake queue and the rainfall baseline cache, so one instance should serve every
    /// producer and the single loop started by DataWareStart.
    /// </summary>
    public class DataWare
    {
        /// <summary>
        /// Thread-safe hand-off between the producers calling AddDataQueue and the background loop
        /// in DataWareStart, which reads it.
        /// </summary>
        ConcurrentQueue<EnterDataInfo> DataQueue = new ConcurrentQueue<EnterDataInfo>();
        private readonly IndexRtuState indexRtuState;
        private readonly Logger logger;

        /// <summary>
        /// Rainfall baseline per station, keyed by RtuInfo.OnlyId: the time and cumulative value of
        /// the last reading AutHand handled. An entry is loaded from the database the first time a
        /// station is seen and then kept across batches, so each new reading is compared with the
        /// previous one rather than queried again.
        /// </summary>
        Dictionary<string, (DateTime lastTime, double lastZY)> DataMap = new Dictionary<string, (DateTime, double)>();
        public DataWare(IndexRtuState indexRtuState, Logger logger)
        {
            this.indexRtuState = indexRtuState;
            this.logger = logger;
        }
        /// <summary>
        /// Readings of type Empty are dropped here, so no handler ever receives them; every other
        /// reading is queued in list order.
        /// </summary>
        public void AddDataQueue(List<EnterDataInfo> enterDatas)
        {
            enterDatas.ForEach(x =>
            {
                if (x.DataType != EnterDataType.Empty)
                {
                    DataQueue.Enqueue(x);
                }
            });
        }
        public Task DataWareStart()
        {
            logger.LogInfo(LogLevel.Verbose, "启动入库线程");
            // LongRunning asks the scheduler for a dedicated thread, because this loop never
            // returns and would otherwise hold a pool thread for good.
            return Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // When the queue is empty the loop sleeps for one second instead of
                        // spinning, so new data can wait up to about a second before it is stored.
                        if (DataQueue.Count > 0)
                        {
                            List<EnterDataInfo> dataInfos = ProtocolUtil.QueueToList(DataQueue);
                            // Wait() blocks until the whole batch is stored, so batches are
                            // processed one at a time and in order. A failure in any handler
                            // surfaces here as an exception, is logged, and the loop goes on with
                            // the next batch.
                            DataHandAsync(dataInfos).Wait();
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

        private async Task<bool> DataHandAsync(List<EnterDataInfo> dataInfos)
        {
            // Readings whose RtuInfo.OnlyId is null are removed from every group, but the group
            // key stays. A type whose readings all lack an OnlyId therefore still starts its
            // handler, with an empty list.
            var DataInfo = dataInfos.GroupBy(g => g.DataType).ToDictionary(key => key.Key, value => value.Where(w => w.RtuInfo.OnlyId != null).ToList());
            if (DataInfo != null)
            {
                var tasks = new List<Task>();
                // These flags record which IndexRtuState groups were touched. They are applied
                // only after every task has finished, so each group is saved once per batch and
                // not once per handler.
                bool RWVState = false;
                bool SpeedState = false;
                bool SoilState = false;
                if (DataInfo.ContainsKey(EnterDataType.RainFall))
                {
                    tasks.Add(AutHand(DataInfo[EnterDataType.RainFall]));
                    RWVState = true;
                }
                if (DataInfo.ContainsKey(EnterDataType.WaterLevel))
                {
                    tasks.Add(WatHand(DataInfo[EnterDataType.WaterLevel]));
                    RWVState = true;
                }
                // The three voltage types share one VoltageHand call and one table, but each
                // raises the flag of its own group: plain voltage goes with rainfall and water
                // level, the others with speed and soil.
                if (DataInfo.ContainsKey(EnterDataType.Voltage) || DataInfo.ContainsKey(EnterDataType.SpeedVoltage) || DataInfo.ContainsKey(EnterDataType.SoilVoltage))
                {
                    List<EnterDataInfo> voltageDatas = new List<EnterDataInfo>();
                    if (DataInfo.ContainsKey(EnterDataType.Voltage))
                    {
                        voltageDatas.AddRange(DataInfo[EnterDataType.Voltage]);
                        RWVState = true;
                    }
                    if (DataInfo.ContainsKey(EnterDataType.SpeedVoltage))
                    {
                        voltageDatas.AddRange(DataInfo[EnterDataType.SpeedVoltage]);
                        SpeedState = true;
                    }
                    if (DataInfo.ContainsKey(EnterDataType.SoilVoltage))
                    {
                        voltageDatas.AddRange(DataInfo[EnterDataType.SoilVoltage]);
                        SoilState = true;
                    }
                    tasks.Add(VoltageHand(voltageDatas));
                }
                if (DataInfo.ContainsKey(EnterDataType.Speed))
                {
                    tasks.Add(SpeedHand(DataInfo[EnterDataType.Speed]));
                    SpeedState = true;
                }
                if (DataInfo.ContainsKey(EnterDataType.Soil))
                {
                    tasks.Add(SoilHand(DataInfo[EnterDataType.Soil]));
                    SoilState = true;
                }
                // The two Ram types set no flag because their handlers do not update
                // IndexRtuState.
                if (DataInfo.ContainsKey(EnterDataType.RamRainFall))
                {
                    tasks.Add(RamAutHand(DataInfo[EnterDataType.RamRainFall]));
                }
                if (DataInfo.ContainsKey(EnterDataType.RamWaterLevel))
                {
                    tasks.Add(RamWatHand(DataInfo[EnterDataType.RamWaterLevel]));
                }
                if (tasks.Count == 0)
                {
                    return true;
                }
                // If any task throws, WhenAll rethrows and none of the save calls below run for
                // this batch, although handlers that had already finished have written their rows.
                await Task.WhenAll(tasks);
                if (RWVState)
                {
                    indexRtuState.SaveRainWaterVData();
                }
                if (SpeedState)
                {
                    indexRtuState.SaveSpeedData();
                }
                if (SoilState)
                {
                    indexRtuState.SaveSoilData();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 雨量入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task AutHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"雨量入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Auts = new List<YF_DATA_AUT>();
                dataInfos.ForEach(dataAut =>
                {
                    try
                    {
                        // Only stations whose INFO_NO contains 'P' are treated as rainfall
                        // stations; other readings of this type are skipped without a row.
                        if (dataAut.RtuInfo.OnlyId != null && dataAut.RtuInfo.INFO_NO.Contains('P'))
                        {
                            double dataH = 0;
                            // DATA keeps the raw cumulative counter. DTRN, set further down, gets
                            // the increment since the previous reading.
                            var aut = new YF_DATA_AUT() { STCD = dataAut.RtuInfo.STCD, YMDHM = dataAut.DataTime, DOWNDATE = dataAut.DataArrivalTime, DATA = dataAut.Data, NFOINDEX = "5", WTH = $"{dataAut.SetFeaInt}" };
                            // 500 marks a reading that has no earlier value to compare with. It
                            // skips the difference step, so dataH stays 0 and the reading is
                            // graded "C" with zero rainfall.
                            int TimeSpan = 0;
                            if (!DataMap.ContainsKey(dataAut.RtuInfo.OnlyId))
                            {
                                // The baseline is the newest earlier row graded "C" for this
                                // station, taking the highest DATA when times are equal, so rows
                                // graded "E" never serve as a reference.
                                var data = DataSqlSugar.Queryable<YF_DATA_AUT>().Where(w => w.STCD == dataAut.RtuInfo.STCD && w.YMDHM <= dataAut.DataTime && w.DATATYPE == "C").OrderBy(o => new { o.YMDHM, o.DATA }, OrderByType.Desc).First();
                                if (data == null)
                                {
                                    DataMap.Add(dataAut.RtuInfo.OnlyId, (dataAut.DataTime, dataAut.Data));
                                    TimeSpan = 500;//第一次入库当数据缺失
                                }
                                else
                                {
                                    DataMap.Add(dataAut.RtuInfo.OnlyId, (data.YMDHM, data.DATA));
                                }
                            }
                            // Runs for every reading except a station's first with no history. The
                            // cache is moved to the current reading whatever grade it gets later,
                            // so the next reading is compared with this one.
                            if (TimeSpan != 500)
                            {
                                var dataHc = DataMap[dataAut.RtuInfo.OnlyId];
                                dataH = Math.Round(dataAut.Data - dataHc.lastZY, 1);
                                // Elapsed minutes are truncated to an int. For example, readings
                                // at 10:00 and 10:07:50 give 7.
                                TimeSpan = (int)(dataAut.DataTime - dataHc.lastTime).TotalMinutes;
                                DataMap[dataAut.RtuInfo.OnlyId] = (dataAut.DataTime, dataAut.Data);
                            }
                            // A drop in the counter is taken as wrap-around: 4095 times the
                            // station's DWYL is added back. For example, previous 409.0, current
                            // 1.0 and DWYL 0.1 give -408.0 + 409.5 = 1.5.
                            if (dataH < 0) //如果为负数需重新计算
                            {
                                dataH = Math.Round(dataH + 4095 * dataAut.RtuInfo.DWYL, 1);
                            }
                            // Grading: a negative interval means the reading is older than the
                            // baseline and is graded "E" with no rainfall. Increments below 20 are
                            // always accepted. Larger ones must fit a limit that grows with
                            // elapsed minutes, using integer division for TimeSpan / 10. For
                            // example, 15 minutes allows 20*1 + 30 = 50, and 25 after 5 minutes
                            // fails the first three tests but passes 40 + 5 = 45.
                            if (TimeSpan < 0)
                            {
                                aut.DATATYPE = "E";
                                dataH = 0;
                            }
                            else if (dataH < 20)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 10 && dataH <= 4 * TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 20 && dataH <= 20 * (TimeSpan / 10) + 2 * TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 30 && dataH <= 20 * (TimeSpan / 10) + TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < (60 * 4) && dataH <= 40 + TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan > (60 * 4))
                            {
                                aut.DATATYPE = "C";
                                dataH = 0;
                            }
                            else
                            {
                                aut.DATATYPE = "E";
                                dataH = 0;
                            }
                            aut.DTRN = dataH;
                            // The state index receives the raw cumulative value and its time, not
                            // the graded increment, and it gets them even for readings graded "E".
                            indexRtuState.SetRainData(dataAut.RtuInfo.OnlyId, dataAut.Data, dataAut.DataTime);
                            Auts.Add(aut);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }
                });
                // Storageable splits the rows into those that already exist in the table, which
                // are updated, and new ones, which are inserted. A resent reading therefore
                // overwrites its row instead of making a duplicate.
                var storage = DataSqlSugar.Storageable(Auts).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                logger.LogInfo(LogLevel.Verbose, $"雨量入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 固态雨量入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task RamAutHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"固态雨量入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Auts = new List<YF_RAM_AUT>();
                // Sorting by station, then time, then value puts each station's readings next to
                // each other in order. That lets the local lastZY and lastTime carry the baseline
                // from one reading to the next, with no cache that outlives the batch.
                dataInfos = dataInfos.OrderBy(o => o.RtuInfo.STCD).ThenBy(t => t.DataTime).ThenBy(t => t.Data).ToList();
                string StcdTemp = "";
                double lastZY = 0;
                DateTime lastTime = DateTime.MinValue;
                dataInfos.ForEach(dataAut =>
                {
                    try
                    {
                        if (dataAut.RtuInfo.OnlyId != null && dataAut.RtuInfo.INFO_NO.Contains('P'))
                        {
                            double dataZY = 0;
                            int TimeSpan = 0;
                            var aut = new YF_RAM_AUT() { STCD = dataAut.RtuInfo.STCD, YMDHM = dataAut.DataTime, DOWNDATE = dataAut.DataArrivalTime, DATA = dataAut.Data, NFOINDEX = "5", WTH = $"{dataAut.SetFeaInt}" };
                            // A change of station code starts a new run, and its baseline is
                            // loaded from the database. A station with no earlier "C" row gets the
                            // first-reading marker, so its first reading gets zero rainfall and
                            // becomes the baseline for the rest of the run.
                            if (StcdTemp.Trim() != dataAut.RtuInfo.STCD && dataAut.RtuInfo.STCD != null)
                            {
                                StcdTemp = dataAut.RtuInfo.STCD.Trim();
                                var data = DataSqlSugar.Queryable<YF_RAM_AUT>().Where(w => w.STCD == dataAut.RtuInfo.STCD && w.YMDHM <= dataAut.DataTime && w.DATATYPE == "C").OrderBy(o => new { o.YMDHM, o.DATA }, OrderByType.Desc).First();
                                if (data == null)
                                {
                                    TimeSpan = 500;//第一次入库当数据缺失
                                }
                                else
                                {
                                    lastZY = data.DATA;
                                    lastTime = data.YMDHM;
                                }
                            }
                            if (TimeSpan != 500)
                            {
                                dataZY = dataAut.Data - lastZY;
                                TimeSpan = (int)(dataAut.DataTime - lastTime).TotalMinutes;
                            }
                            // The baseline moves to every reading, including readings later graded
                            // "E", in the same way as the cache in AutHand.
                            lastZY = dataAut.Data;
                            lastTime = dataAut.DataTime;
                            if (dataZY < 0)
                            {
                                // Wrap-around is handled as in AutHand. Here the difference is
                                // rounded to two places first, and DTRN is then rounded to one
                                // place.
                                dataZY = Math.Round(dataZY + 4095 * dataAut.RtuInfo.DWYL, 2);
                            }
                            // The grading thresholds are the same as in AutHand, so a change to
                            // one should probably be made in both.
                            if (TimeSpan < 0)
                            {
                                aut.DATATYPE = "E";
                                dataZY = 0;
                            }
                            else if (dataZY < 20)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 10 && dataZY <= 4 * TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 20 && dataZY <= 20 * (TimeSpan / 10) + 2 * TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < 30 && dataZY <= 20 * (TimeSpan / 10) + TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan < (60 * 4) && dataZY <= 40 + TimeSpan)
                            {
                                aut.DATATYPE = "C";
                            }
                            else if (TimeSpan > (60 * 4))
                            {
                                aut.DATATYPE = "C";
                                dataZY = 0;
                            }
                            else
                            {
                                aut.DATATYPE = "E";
                                dataZY = 0;
                            }
                            // DTRN is rounded to one decimal only after grading, so the tests
                            // above use the value rounded to two places.
                            aut.DTRN = Math.Round(dataZY, 1);
                            Auts.Add(aut);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }
                });
                var storage = DataSqlSugar.Storageable(Auts).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                logger.LogInfo(LogLevel.Verbose, $"固态雨量入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 水位入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task WatHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"水位入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Wats = new List<YF_DATA_WAT>();
                bool SpeedState = false;
                dataInfos.ForEach(dataInfo =>
                {
                    // Nothing in this loop catches exceptions, so one failing reading ends the
                    // task, nothing from it is stored, and the error reaches Task.WhenAll in
                    // DataHandAsync.
                    if (dataInfo.RtuInfo.OnlyId != null)
                    {
                        // A reading is stored as water level when INFO_NO contains 'Z', 'R' or
                        // 'D', or when the station's QTYPE is the 库容关系 relation type.
                        if (dataInfo.RtuInfo.INFO_NO.Contains('Z') || dataInfo.RtuInfo.INFO_NO.Contains('R') || dataInfo.RtuInfo.INFO_NO.Contains('D') || dataInfo.RtuInfo.QTYPE == (int)SpeedType.库容关系)
                        {
                            // The converted RealData goes into DATA, while the raw Data goes into
                            // ZR and is the value tested below and sent to the state index.
                            var wat = new YF_DATA_WAT() { STCD = dataInfo.RtuInfo.STCD, YMDHM = dataInfo.DataTime, DOWNDATE = dataInfo.DataArrivalTime, DATA = dataInfo.RealData, ZR = dataInfo.Data, NFOINDEX = "5", ZRTEND = $"{dataInfo.SetFeaInt}" };
                            // Raw values from 4092 to 4095, and exactly 2730, are graded "E" and
                            // get no flow; every other value is graded "F".
                            if (dataInfo.Data >= 4092 && dataInfo.Data <= 4095 || dataInfo.Data == 2730)
                            {
                                wat.DATATYPE = "E";
                            }
                            else
                            {
                                wat.DATATYPE = "F";
                                // Flow is derived only for relation-type stations whose INFO_NO
                                // also holds Z, R or D. Those readings update the speed group of
                                // the state index as well, so SpeedState makes this task save that
                                // group itself once its rows are stored.
                                if (dataInfo.RtuInfo.QTYPE == (int)SpeedType.库容关系)
                                {
                                    if (dataInfo.RtuInfo.INFO_NO.Contains("Z") || dataInfo.RtuInfo.INFO_NO.Contains("R") || dataInfo.RtuInfo.INFO_NO.Contains("D"))
                                    {
                                        SpeedState = true;
                                        wat.Q = WarehousingUtil.Water_Flow_Relation(dataInfo.RtuInfo.OnlyId, dataInfo.Data);
                                        indexRtuState.SetSpeedFinalFlowData(dataInfo.RtuInfo.OnlyId, wat.Q, wat.YMDHM);
                                        indexRtuState.SetSpeedWaterData(dataInfo.RtuInfo.OnlyId, wat.ZR, wat.YMDHM);
                                    }
                                }
                            }
                            // The state index gets the level even for readings graded "E".
                            indexRtuState.SetWaterData(dataInfo.RtuInfo.OnlyId, wat.ZR, wat.YMDHM);
                            Wats.Add(wat);
                        }
                    }
                });
                var storage = DataSqlSugar.Storageable(Wats).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                if (SpeedState)
                {
                    indexRtuState.SaveSpeedData();
                }
                logger.LogInfo(LogLevel.Verbose, $"水位入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 固态水位入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task RamWatHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"固态水位入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Wats = new List<YF_RAM_WAT>();
                // Unlike WatHand, every reading with an OnlyId is stored whatever its INFO_NO, and
                // the state index is not updated.
                dataInfos.ForEach(dataInfo =>
                {
                    if (dataInfo.RtuInfo.OnlyId != null)
                    {
                        var wat = new YF_RAM_WAT() { STCD = dataInfo.RtuInfo.STCD, YMDHM = dataInfo.DataTime, DOWNDATE = dataInfo.DataArrivalTime, DATA = dataInfo.RealData, ZR = dataInfo.Data, NFOINDEX = "5", ZRTEND = $"{dataInfo.SetFeaInt}" };
                        if (dataInfo.Data >= 4092 && dataInfo.Data <= 4095 || dataInfo.Data == 2730)
                        {
                            wat.DATATYPE = "E";
                        }
                        else
                        {
                            wat.DATATYPE = "F";
                            if (dataInfo.RtuInfo.QTYPE == (int)SpeedType.库容关系)
                            {
                                // Flow is derived here only for Z or D stations; 'R' is not part
                                // of this test.
                                if (dataInfo.RtuInfo.INFO_NO.Contains('Z') || dataInfo.RtuInfo.INFO_NO.Contains('D'))
                                {
                                    wat.Q = WarehousingUtil.Water_Flow_Relation(dataInfo.RtuInfo.OnlyId, dataInfo.Data);
                                }
                            }
                        }
                        Wats.Add(wat);
                    }
                });
                var storage = DataSqlSugar.Storageable(Wats).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                logger.LogInfo(LogLevel.Verbose, $"固态水位入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 电压入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task VoltageHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"电压入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Vlts = new List<YF_DATA_VLT>();
                dataInfos.ForEach(dataVoltage =>
                {
                    try
                    {
                        if (dataVoltage.RtuInfo.OnlyId != null)
                        {
                            // Voltage rows are stored under the station's STCDV code rather than
                            // STCD. DATATYPE is fixed at "5" and no grading is done.
                            var vlt = new YF_DATA_VLT() { STCD = dataVoltage.RtuInfo.STCDV, YMDHM = dataVoltage.DataTime, DOWNDATE = dataVoltage.DataArrivalTime, DATA = dataVoltage.RealData, V = dataVoltage.Data, DATATYPE = "5", NFOINDEX = "5" };
                            // The reading type picks which group of the state index gets the
                            // voltage; this matches the save flags that DataHandAsync set when it
                            // merged the three lists.
                            if (dataVoltage.DataType == EnterDataType.Voltage)
                            {
                                indexRtuState.SetVotageData(dataVoltage.RtuInfo.OnlyId, vlt.V, vlt.YMDHM);
                            }
                            else if (dataVoltage.DataType == EnterDataType.SoilVoltage)
                            {
                                indexRtuState.SetSoilVotageData(dataVoltage.RtuInfo.OnlyId, vlt.V, vlt.YMDHM);
                            }
                            else if (dataVoltage.DataType == EnterDataType.SpeedVoltage)
                            {
                                indexRtuState.SetSpeedVotageData(dataVoltage.RtuInfo.OnlyId, vlt.V, vlt.YMDHM);
                            }
                            Vlts.Add(vlt);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }
                });
                var storage = DataSqlSugar.Storageable(Vlts).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                logger.LogInfo(LogLevel.Verbose, $"电压入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 流速入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task SpeedHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"流速入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                // The try block wraps the whole loop, so an exception on one reading skips every
                // reading after it in the batch, while rows already written stay.
                try
                {
                    dataInfos.ForEach(dataSpeed =>
                    {
                        if (dataSpeed.RtuInfo.OnlyId != null)
                        {
                            // Each station and time has one row holding five channel columns, LS1
                            // to LS5. The row is created with every channel set to -1 the first
                            // time any channel of that time arrives, so channels that have not
                            // reported stay at -1.
                            if (!DataSqlSugar.Queryable<YF_DATA_LS>().Any(it => it.STCD == dataSpeed.RtuInfo.STCD && it.YMDHM == dataSpeed.DataTime))
                            {
                                DataSqlSugar.Insertable(new YF_DATA_LS() { OnlyId = dataSpeed.RtuInfo.OnlyId, STCD = dataSpeed.RtuInfo.STCD, YMDHM = dataSpeed.DataTime, DOWNDATE = dataSpeed.DataArrivalTime, DATATYPE = "5", NFOINDEX = "5", LS1 = -1, LS2 = -1, LS3 = -1, LS4 = -1, LS5 = -1 }).ExecuteCommand();
                            }
                            // Only the column named by LSYNO ("1" to "5") is written; with any
                            // other LSYNO only OnlyId is set. Because each reading updates its own
                            // column, channels of the same time can arrive in separate readings or
                            // batches.
                            DataSqlSugar.Updateable<YF_DATA_LS>()
                                .SetColumns(it => it.OnlyId == dataSpeed.RtuInfo.OnlyId)
                                .SetColumnsIF(dataSpeed.LSYNO == "1", it => it.LS1 == dataSpeed.Data)
                                .SetColumnsIF(dataSpeed.LSYNO == "2", it => it.LS2 == dataSpeed.Data)
                                .SetColumnsIF(dataSpeed.LSYNO == "3", it => it.LS3 == dataSpeed.Data)
                                .SetColumnsIF(dataSpeed.LSYNO == "4", it => it.LS4 == dataSpeed.Data)
                                .SetColumnsIF(dataSpeed.LSYNO == "5", it => it.LS5 == dataSpeed.Data).Where(it => it.STCD == dataSpeed.RtuInfo.STCD && it.YMDHM == dataSpeed.DataTime).ExecuteCommand();
                            indexRtuState.SetSpeedData(dataSpeed.RtuInfo.OnlyId, dataSpeed.Data, dataSpeed.LSYNO, dataSpeed.DataTime);
                        }
                    });
                }
                catch (Exception e)
                {
                    logger.Exception(e);
                }
                logger.LogInfo(LogLevel.Verbose, $"流速入库完成:{dataInfos.Count}");
            });
        }
        /// <summary>
        /// 墒情入库
        /// </summary>
        /// <param name="dataInfos"></param>
        /// <returns></returns>
        private Task SoilHand(List<EnterDataInfo> dataInfos)
        {
            logger.LogInfo(LogLevel.Verbose, $"墒情入库数量:{dataInfos.Count}");
            return Task.Run(() =>
            {
                var DataSqlSugar = SqlSugarConfig.DataSqlSugar;
                var Soils = new List<YF_DATA_SS>();
                dataInfos.ForEach(dataSoil =>
                {
                    try
                    {
                        if (dataSoil.RtuInfo.OnlyId != null)
                        {
                            // Soil rows are stored without grading. DTBZ and TZ are copied from
                            // the reading and also sent to the state index.
                            var soil = new YF_DATA_SS() { STCD = dataSoil.RtuInfo.STCD, YMDHM = dataSoil.DataTime, DOWNDATE = dataSoil.DataArrivalTime, DATA = dataSoil.RealData, SOIL = dataSoil.Data, DTBZ = dataSoil.DTBZ, TZ = dataSoil.TZ, DATATYPE = "5", NFOINDEX = "5" };
                            Soils.Add(soil);
                            indexRtuState.SetSoilData(dataSoil.RtuInfo.OnlyId, dataSoil.Data, dataSoil.TZ, dataSoil.DTBZ, dataSoil.DataTime);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }

                });
                // Rows go through the same Storageable insert-or-update split as the other
                // handlers, so a resent soil reading updates its row.
                var storage = DataSqlSugar.Storageable(Soils).ToStorage();
                storage.AsInsertable.ExecuteCommand();
                storage.AsUpdateable.ExecuteCommand();
                logger.LogInfo(LogLevel.Verbose, $"墒情入库完成:{dataInfos.Count}");
            });
        }
    }
}
