using Prism.Events;
using RenroLin.Entity.RtuState;

namespace RenroLin.Event.IndexMessage.RtuState
{
    /// <summary>
    /// 雨量水位测站状态刷新事件
    /// </summary>
    public class RainWaterEvent : PubSubEvent<List<RainWaterRtuData>>
    {
    }
}
