using Prism.Events;
using RenroLin.Entity.RtuState;

namespace RenroLin.Event.IndexMessage.RtuState
{
    /// <summary>
    /// 测速测站状态刷新事件
    /// </summary>
    public class SpeedEvent : PubSubEvent<List<SpeedRtuData>>
    {
    }
}
