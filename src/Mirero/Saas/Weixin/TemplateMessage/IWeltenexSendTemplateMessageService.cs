/*
 * Contract for sending the two approval template messages. MssageLinkHost exposes the configured
 * host that callers put into link placeholders. A null serviceKey sends through the default
 * official account.
 */
using Mirero.Saas.Weixin.Share;
using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;
using System.Threading.Tasks;

namespace Mirero.Saas.Weixin.TemplateMessage
{
    public interface IWeltenexSendTemplateMessageService
    {
        /// <summary>
        /// 引用路径
        /// </summary>
        string MssageLinkHost { get; }
        Task<SendTemplateMessageResult> SendAuditResultMessage(string openId, string linkUrl, AuditResultTemplateData data, string serviceKey = null);
        Task<SendTemplateMessageResult> SendAuditNotificationMessage(string openId, string linkUrl, AuditNotificationTemplateData data, string serviceKey = null);
    }
}
