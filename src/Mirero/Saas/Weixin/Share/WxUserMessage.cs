/*
 * JSON body of a customer-service text message, built in WxCallBack; the lower-case names form the
 * request keys.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class WxUserMessage
    {
        public string touser { get; set; }

        public string msgtype { get; set; }

        public WxSendMessage_Text text { get; set; }
    }

    public class WxSendMessage_Text
    {
        public string content { get; set; }
    }
}
