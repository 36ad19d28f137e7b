/*
 * Result returned to callers after a QR ticket is created; WXQrCodeService fills it from the
 * Senparc ticket reply.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class WeiXinQrCodeDto
    {
        /// <summary>
        /// 获取的二维码ticket，后续可以根据该ticket获取二维码
        /// </summary>
        public virtual string Ticket { get; set; }

        /// <summary>
        /// 二维码的有效时间，以秒为单位。最大不超过2592000（即30天），此字段如果不填，则默认有效期为30秒。
        /// </summary>
        public virtual int Expire_seconds { get; set; }

        /// <summary>
        /// 二维码图片解析后的地址，开发者可根据该地址自行生成需要的二维码图片
        /// </summary>
        public virtual string Url { get; set; }
    }
}
