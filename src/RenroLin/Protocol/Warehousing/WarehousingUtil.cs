/*
 * Hydraulic helpers for flow computation. One interpolates discharge from a stage–discharge table;
 * the others compute wetted cross-section areas from a surveyed profile of distance L and bed
 * elevation H. CtlS splits the profile halfway between neighbouring verticals and calls Cata_S on
 * each piece, writing each result into that vertical's MJ.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Protocol.ProtocolAnalysis;
using RenroLin.Protocol.Tcp;

namespace RenroLin.Protocol.Warehousing
{
    public class WarehousingUtil
    {
        /// <summary>
        /// 流量水位转换
        /// </summary>
        /// <param name="OnlyId">流量计唯一编号</param>
        /// <param name="WaterValue">水位值</param>

        public static double Water_Flow_Relation(string OnlyId,double WaterValue)
        {
            // Interpolates linearly between the nearest table points below and above the level,
            // and returns 0 when there is no table or no point on one side. Example: (1.0, 10) and
            // (2.0, 30) at level 1.5 give (0.5×10 + 0.5×30)/1.0 = 20.
            double Q = 0;

            double Z1 =0;
            double Z2 = 0;
            double Q1=0; double Q2 = 0;

            var zqrlsyns = SystemConfig.Instance.GetZqrlsyn(OnlyId);

            if (zqrlsyns == null)
                return 0;

            var z1= zqrlsyns.Where(w => w.Z <= WaterValue).OrderByDescending(o => o.Z).FirstOrDefault();
            if (z1 == null)
                return Q;

            Z1 = z1.Z;
            Q1 = z1.Q;

            var z2 = zqrlsyns.Where(w => w.Z > WaterValue).OrderBy(o => o.Z).FirstOrDefault();
            if (z2 == null)
                return Q;

            Z2 = z2.Z;
            Q2 = z2.Q;

            if (Z1 == 0 && Z2 == 0)
                return 0;

            Q = Math.Round((((Z2-WaterValue)*Q1 + (WaterValue-Z1)*Q2) / (Z2 - Z1)),2);

            return Q;
        }

        public static void CtlS(List<YF_LSY_INFO> LsyInfo, List<YF_LSY_DM> LsyDm, double vH)
        {
            // A single vertical takes the area of the whole profile.
            if (LsyInfo.Count == 1)
            {
                LsyInfo[0].MJ = Cata_S(LsyDm, vH);
            }
            else if (LsyInfo.Count > 1)
            {
                List<YF_LSY_DM> tmpLsyDm = LsyDm.ToList();
                for (var i = 0; i < LsyInfo.Count; i++)
                {
                    if (i < LsyInfo.Count - 1)
                    {
                        // Example: verticals at L = 10 and 30 split at midL = 20. pointPre is the
                        // last point at or before 20 and pointPos the first point after it, so the
                        // profile must be ordered by L and must have points on both sides of midL.
                        double midL = LsyInfo[i].L + ((LsyInfo[i + 1].L - LsyInfo[i].L) / 2);


                        List<YF_LSY_DM> subLsyDm_pre = tmpLsyDm.Where(o => o.L <= midL).ToList();

                        var pointPre = subLsyDm_pre.LastOrDefault();

                        List<YF_LSY_DM> subLsyDm_pos = tmpLsyDm.Where(o => o.L > midL).ToList();

                        var pointPos = subLsyDm_pos.FirstOrDefault();

                        //计算中间插值
                        var midH = Math.Round(((pointPre.H * (pointPos.L - midL) + pointPos.H * (midL - pointPre.L)) / (pointPos.L - pointPre.L)), 3);

                        // The interpolated bed point closes the left piece and opens the remaining
                        // profile, so adjacent pieces share a boundary and their areas add up to
                        // the whole section.
                        YF_LSY_DM yF_LSY = new YF_LSY_DM { H = midH, L = midL };
                        subLsyDm_pre.Add(yF_LSY);
                        
                        LsyInfo[i].MJ = Cata_S(subLsyDm_pre, vH);

                        subLsyDm_pos.Insert(0,yF_LSY);

                        tmpLsyDm = subLsyDm_pos;
                    }
                    else
                    {
                        // The last vertical takes whatever profile remains to the right of the
                        // final split.
                        LsyInfo[i].MJ = Cata_S(tmpLsyDm, vH);
                    }
                }
            }

        }


        /// <summary>
        /// Sums the wetted area below level vH segment by segment with the trapezoid rule, and
        /// needs at least two points. A segment whose bed is at or above vH at both ends adds
        /// nothing, and a segment crossing vH is clipped where its bed reaches vH.
        /// </summary>
        private static double Cata_S(List<YF_LSY_DM> LsyDm, double vH)
        {
            bool Status = false;
            int tag = 1;
            double h_min, l_min, h_max, l_max;
            YF_LSY_DM[] yF_LSY_sDMs = new YF_LSY_DM[] { new YF_LSY_DM(), new YF_LSY_DM(), };
            double S = 0;
            do
            {
                h_min = LsyDm[tag - 1].H;
                l_min = LsyDm[tag - 1].L;
                h_max = LsyDm[tag].H;
                l_max = LsyDm[tag].L;
                if (vH > h_max)
                {

                    yF_LSY_sDMs[1].H = h_max;
                    yF_LSY_sDMs[1].L = l_max;
                    if (vH >= h_min)
                    {
                        yF_LSY_sDMs[0].H = h_min;
                        yF_LSY_sDMs[0].L = l_min;
                    }
                    else if (vH < h_min)
                    {
                        // Example: the segment from (L 0, H 5) to (L 2, H 1) at vH = 3 is clipped
                        // to start at L = 1, adding (2−1)×(0+2)/2 = 1.
                        yF_LSY_sDMs[0].H = vH;
                        yF_LSY_sDMs[0].L = Math.Round(((l_min * (h_max - vH) + l_max * (vH - h_min)) / (h_max - h_min)), 5);
                    }
                    Status = true;
                }
                else if (vH == h_max)
                {
                    yF_LSY_sDMs[1].H = h_max;
                    yF_LSY_sDMs[1].L = l_max;
                    if (vH >= h_min)
                    {
                        yF_LSY_sDMs[0].H = h_min;
                        yF_LSY_sDMs[0].L = l_min;
                        Status = true;
                    }
                    else
                    {
                        Status = false;
                    }
                }
                else if (vH < h_max)
                {
                    if (vH > h_min)
                    {
                        yF_LSY_sDMs[0].H = h_min;
                        yF_LSY_sDMs[0].L = l_min;
                        yF_LSY_sDMs[1].H = vH;
                        yF_LSY_sDMs[1].L = Math.Round(((l_min * (h_max - vH) + l_max * (vH - h_min)) / (h_max - h_min)), 5);
                        Status = true;
                    }
                    else
                    {
                        Status = false;
                    }

                }
                if (Status)
                {
                    S += (((yF_LSY_sDMs[1].L - yF_LSY_sDMs[0].L) * (((vH - yF_LSY_sDMs[0].H) + (vH - yF_LSY_sDMs[1].H))) / 2));
                    // The sum is rounded to three decimals after every segment, not only at the
                    // end.
                    S = Math.Round(S, 3);
                    Status = false;

                }
                tag++;
            } while (tag <= LsyDm.Count - 1);
            return S;
        }

    }
}
