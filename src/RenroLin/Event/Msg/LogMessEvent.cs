using Prism.Events;

namespace RenroLin.Event.Msg
{
    /// <summary>
    /// 报文消息事件
    /// </summary>
    public class LogMessEvent : PubSubEvent<string>
    {
    }
}
