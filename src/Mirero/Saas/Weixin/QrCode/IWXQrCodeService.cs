/*
 * Application-service contract for creating WeChat QR code tickets; serviceKey picks a configured
 * official account, and null means the default account.
 */
using Abp.Application.Services;
using Senparc.Weixin.MP;
using Mirero.Saas.Weixin.Share;
using System.Threading.Tasks;

namespace Mirero.Saas.Weixin.QrCode
{
    public interface IWXQrCodeService : IApplicationService
    {
        /// <summary>
        /// 创建二维码Ticket
        /// </summary>
        /// <param name="weiXinQr"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        Task<WeiXinQrCodeDto> CreateQrCodeTicketAsync(CreateWeiXinQrCodeDto weiXinQr, string serviceKey = null);
    }
}
