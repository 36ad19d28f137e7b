/*
 * Creates QR code tickets for callers. It gets an access token from IWXAuthService for the account
 * picked by serviceKey, passes the DTO's fields to Senparc's QrCodeApi and copies the reply into a
 * WeiXinQrCodeDto.
 */
using Abp.Dependency;
using Saas.Weixin.OAuth;
using Senparc.Weixin.MP.AdvancedAPIs;
using Mirero.Saas.Weixin.Share;
using System.Threading.Tasks;

namespace Mirero.Saas.Weixin.QrCode
{
    public class WXQrCodeService : IWXQrCodeService, ISingletonDependency
    {
        protected readonly IWXAuthService _wXAuthService;

        public WXQrCodeService(IWXAuthService wXAuthService)
        {
            _wXAuthService = wXAuthService;
        }

        /// <summary>
        /// 创建qr二维码
        /// </summary>
        /// <param name="weiXinQr"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        public virtual async Task<WeiXinQrCodeDto> CreateQrCodeTicketAsync(CreateWeiXinQrCodeDto weiXinQr, string serviceKey = null)
        {
            // The token is fetched first; an unknown serviceKey throws there, before any QR
            // request is made.
            var qrTicket = await QrCodeApi.CreateAsync(await _wXAuthService.GetWeiXinTokenAsync(serviceKey), weiXinQr.ExpireSeconds, weiXinQr.SceneId, weiXinQr.ActionName, weiXinQr.SceneStr);

            // The reply is mapped field by field, so the caller never sees the Senparc result
            // type.
            return new WeiXinQrCodeDto { Ticket = qrTicket.ticket, Expire_seconds = qrTicket.expire_seconds, Url = qrTicket.url };
        }
    }
}
