namespace Mirero.Saas.Weixin.Share
{
    /// <summary>
    /// Values a page needs to configure the JS-SDK. Timestamp and NonceStr must be the same ones
    /// used to compute Signature, or the page's signature check fails.
    /// </summary>
    public class JsApiSignatureDto
    {
        /// <summary>
        /// 加密签名		signature		
        /// </summary>
        public virtual string Signature { get; set; }

        /// <summary>
        /// 生成签名随机串		nonceStr		同微信公众平台参数名，微信公众平台JsApi生成签名的随机串
        /// </summary>
        public virtual string NonceStr { get; set; }

        /// <summary>
        /// 加密签名的时间戳		timestamp		同微信公众平台参数名，微信公众平台JsApi生成签名的时间戳
        /// </summary>
        public virtual string Timestamp { get; set; }

        /// <summary>
        /// 公众号的唯一标识		appId	
        /// </summary>
        public virtual string AppId { get; set; }
    }
}
