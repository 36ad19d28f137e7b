/*
 * Error code and message returned by the customer-service send call in WXAuthService.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class MessageResult
    {
       public  int errcode { get; set; }
        public  string errmsg { get; set; }
    }
}
