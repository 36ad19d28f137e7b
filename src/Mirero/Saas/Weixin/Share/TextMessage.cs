/*
 * Incoming text message: the BaseMessage fields plus Content, which WXAuthService.WxCallBack
 * echoes back.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class TextMessage :  BaseMessage
    {
        public string Content;
    }
}
