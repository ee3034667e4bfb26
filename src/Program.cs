/*
 * Builds each module once, sharing one Logger and one EventAggregator, and passes objects along
 * through constructors: the station-state index goes to DataWare and FlowMeter, DataWare goes to
 * ProtocolGeneral, and the TCP server gets the YanYu protocol, the index and MessageWare. Console
 * printers subscribe to the log and station-row events, then the modules start, and the main
 * thread waits for Ctrl+C before it saves station state.
 */
using Prism.Events;
using RenroLin.Currency;
using RenroLin.Event.IndexMessage.RtuState;
using RenroLin.Event.Msg;
using RenroLin.Protocol.ProtocolAnalysis;
using RenroLin.Protocol.ProtocolAnalysis.YanYu;
using RenroLin.Protocol.RtuState;
using RenroLin.Protocol.Tcp;
using RenroLin.Protocol.Warehousing;

namespace RenroLin
{
    /// <summary>
    /// 控制台启动：创建各模块，启动线程和Tcp服务端，Ctrl+C 保存测站状态后退出
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var logger = new Logger();
            var eventAggregator = new EventAggregator();
            var indexRtuState = new IndexRtuState(eventAggregator, logger);
            var dataWare = new DataWare(indexRtuState, logger);
            var messageWare = new MessageWare(eventAggregator, logger);
            var flowMeter = new FlowMeter(indexRtuState, logger);
            var protocolGeneral = new ProtocolGeneral(dataWare, logger);
            var tcpServer = new TcpServer(new YanYuProtocol(logger), indexRtuState, messageWare, logger);

            // A payload published while an event has no subscriber reaches no one, so these
            // handlers are attached before any Start call.
            eventAggregator.GetEvent<LogMessEvent>().Subscribe(message => Console.WriteLine(message));
            // Each payload is a list of station rows, printed as one console line per row; the
            // handler runs on the publishing thread.
            eventAggregator.GetEvent<RainWaterEvent>().Subscribe(rows => rows.ForEach(o => Console.WriteLine(
                $"雨量水位 {o.RtuNm} 端口:{o.RtuPort} 雨量:{o.RainValue}({o.RainTime}) 水位:{o.WaterValue}({o.WaterTime}) 电压:{o.VoitageValue}({o.VotageTime}) 登录:{o.SignIp}({o.SignTime}) {o.Background}")));
            eventAggregator.GetEvent<SoilEvent>().Subscribe(rows => rows.ForEach(o => Console.WriteLine(
                $"土壤 {o.RtuNm} 端口:{o.RtuPort} 10cm:{o.SoilValue10} 20cm:{o.SoilValue20} 40cm:{o.SoilValue40} 电压:{o.SoilVoitage}({o.SoilTime}) 登录:{o.SignIp}({o.SignTime})")));
            eventAggregator.GetEvent<SpeedEvent>().Subscribe(rows => rows.ForEach(o => Console.WriteLine(
                $"测速 {o.RtuNm} 端口:{o.RtuPort} {o.SpeedType} 流速:{o.Speed1}/{o.Speed2}/{o.Speed3}/{o.Speed4}/{o.Speed5} 水位:{o.CurrentWater} 流量:{o.FinalFlow}({o.SpeedTime}) 登录:{o.SignIp}({o.SignTime})")));

            dataWare.DataWareStart();
            messageWare.RecStart();
            protocolGeneral.ProtocolStart();
            flowMeter.FlowStart();
            indexRtuState.RtuStateStart();
            // The TCP server starts last, after the modules handed to it are already running.
            tcpServer.TcpStart();

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling keeps the runtime from ending the process, so Main carries on past
                // stop.Wait() and saves state; only Ctrl+C leads to that save.
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            indexRtuState.SaveAllState();
            logger.LogInfo(LogLevel.Information, "通讯中心已停止");
        }
    }
}
