using Prism.Events;
using RenroLin.Entity.RtuState;

namespace RenroLin.Event.IndexMessage.RtuState
{
    /// <summary>
    /// 土壤测站状态刷新事件
    /// </summary>
    public class SoilEvent : PubSubEvent<List<SoilRtuData>>
    {
    }
}
