/*
 * Fields shared by WeChat push messages, kept as public fields named after their XML elements.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class BaseMessage
    {
        public string ToUserName;
        public string FromUserName;
        public int CreateTime;
        public string MsgType;
        public string Event;
        public string EventKey;
        public string Ticket;
    }
}
