/*
 * Periodically recomputes discharge for current-meter records. A long-running loop hands the last
 * 24 hours to FlowDataHandle every SpeedTime minutes, and FlowDataHandle does its work on a
 * separate task. For each record it loads the station's verticals, section profile and station
 * info from SystemConfig and finds the matching water-level row. WarehousingUtil.CtlS then fills
 * each vertical's wetted area at that level, and the discharge is the sum of area × speed ×
 * coefficient. Results go back to the speed table and the water-level table, and IndexRtuState
 * receives them as the latest flow.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Entity.SqlSugar.WareData;
using RenroLin.Protocol.RtuState;

namespace RenroLin.Protocol.Warehousing
{
    public class FlowMeter
    {
        private readonly IndexRtuState indexRtuState;

        private readonly Logger logger;

        public FlowMeter(IndexRtuState indexRtuState, Logger logger)
        {
            this.indexRtuState = indexRtuState;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the loop's task, which completes only when SpeedTime is zero; exceptions are
        /// logged and the loop goes on.
        /// </summary>
        public Task FlowStart()
        {
            return Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // SpeedTime is read on every pass, so setting it to zero later stops the
                        // loop.
                        if (SystemConfig.Instance.SpeedTime == 0)
                            break;
                        var deadTime = DateTime.Now;
                        // With an interval shorter than a day, a record is recomputed on each pass
                        // while it stays inside this 24-hour window.
                        var startTime = deadTime.AddDays(-1);

                        // FlowDataHandle queues its work with Task.Run and returns at once, so the
                        // sleep starts without waiting for the computation.
                        FlowDataHandle(startTime, deadTime);
                        
                        // SpeedTime is in minutes; for example, 10 gives 600000 ms.
                        System.Threading.Thread.Sleep(SystemConfig.Instance.SpeedTime * 60000);
                    }
                    catch (Exception e)
                    {
                        logger.Exception(e);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        
        /// <summary>
        /// 计算流量
        /// </summary>
        private void FlowDataHandle(DateTime StartTime, DateTime DeadTime)
        {
            Task.Run(() =>
            {
                try
                {
                    var DataSqlSugar = SqlSugarConfig.DataSqlSugar;

                    // Both time bounds are exclusive, and rows whose OnlyId is "1" are left out.
                    var flowDatas = DataSqlSugar.Queryable<YF_DATA_LS>().Where(w => w.YMDHM > StartTime && w.YMDHM < DeadTime && w.OnlyId != "1").ToList();

                    if (flowDatas.Count > 0)
                    {
                        flowDatas.ForEach(flowData =>
                        {
                            if (flowData.OnlyId == null )
                                return;

                            List<YF_LSY_INFO> lsyInfo = SystemConfig.Instance.GetLsyInfo(flowData.OnlyId);
                            List<YF_LSY_DM> lsyDm = SystemConfig.Instance.GetLsyDm(flowData.OnlyId);
                            var rtu_Info = SystemConfig.Instance.GetRtuInfo(flowData.OnlyId);
                            // A record is skipped unless vertical info, profile points and station
                            // info all exist for its OnlyId.
                            if (lsyInfo == null || lsyDm == null || rtu_Info == null)
                                return;

                            // The level must come from the same station at the exact same
                            // timestamp, and without a positive level no area is computed.
                            var wat = DataSqlSugar.Queryable<YF_DATA_WAT>().First(w => w.STCD == rtu_Info.STCD && w.YMDHM == flowData.YMDHM);

                            if (wat == null || wat.ZR <= 0)
                                return;

                            var speeds = new List<double>();
                            // A speed above -1 counts as measured, and the kept speeds stay in LS1
                            // to LS5 order for matching by index to the verticals.
                            if (flowData.LS1 > -1)
                                speeds.Add(flowData.LS1);
                            if (flowData.LS2 > -1)
                                speeds.Add(flowData.LS2);
                            if (flowData.LS3 > -1)
                                speeds.Add(flowData.LS3);
                            if (flowData.LS4 > -1)
                                speeds.Add(flowData.LS4);
                            if (flowData.LS5 > -1)
                                speeds.Add(flowData.LS5);
                            double Q = 0;
                            double MJ = 0;
                            bool UpdateStatus = false;

                            // Overwrites MJ on each vertical with its wetted area at level ZR, so
                            // it must run before MJ is read below.
                            WarehousingUtil.CtlS(lsyInfo, lsyDm, wat.ZR);

                            if (lsyInfo.Count == 1 && speeds.Count == 1)
                            {
                                var q = lsyInfo[0].MJ * speeds[0] * lsyInfo[0].XS;
                                Q = Math.Round(q, 3);
                                MJ = lsyInfo[0].MJ;
                                UpdateStatus = true;
                            }
                            else if (speeds.Count == lsyInfo.Count)
                            {
                                // Example: areas 2.0 and 3.0, speeds 0.5 and 1.0 and coefficient
                                // 0.9 give Q = 2×0.5×0.9 + 3×1.0×0.9 = 3.6 and MJ = 5.0. If both
                                // lists are empty, this branch still runs and writes zero.
                                for (var i = 0; i < speeds.Count; i++)
                                {
                                    lsyInfo[i].LS = speeds[i];
                                }
                                double zMj = 0;
                                double zQ = 0;
                                lsyInfo.ForEach(o =>
                                {
                                    zMj += o.MJ;
                                    zQ += o.MJ * o.LS * o.XS;
                                });
                                MJ = Math.Round(zMj, 3);
                                Q = Math.Round(zQ, 3);
                                UpdateStatus = true;
                            }

                            // When the speed and vertical counts differ in any other way, nothing
                            // is written for this record.
                            if (UpdateStatus)
                            {
                                // Both updates match rows on the station code from station info
                                // and the record's timestamp, not on OnlyId.
                                DataSqlSugar.Updateable<YF_DATA_LS>()
                                    .SetColumns(it => it.Z == wat.ZR)
                                    .SetColumns(it => it.Q == Q)
                                    .SetColumns(it => it.MJ == MJ)
                                    .Where(w => w.STCD == rtu_Info.STCD && w.YMDHM == flowData.YMDHM).ExecuteCommand();

                                DataSqlSugar.Updateable<YF_DATA_WAT>()
                                    .SetColumns(it => it.Q == Q)
                                    .Where(w => w.STCD == rtu_Info.STCD && w.YMDHM == flowData.YMDHM).ExecuteCommand();

                                //更新实时表中的流量
                                indexRtuState.SetSpeedFinalFlowData(flowData.OnlyId, Q, DateTime.Now);
                            }
                        });
                    }

                }
                catch (Exception e)
                {
                    logger.Exception(e);
                }
            });
        }

    }
}
