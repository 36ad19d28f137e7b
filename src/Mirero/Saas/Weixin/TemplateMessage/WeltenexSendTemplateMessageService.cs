/*
 * Sends approval template messages through Senparc's TemplateApi. The two template ids and the
 * link host are read from configuration once, when the service is built; as a singleton, it keeps
 * those values for the application's lifetime. A missing key leaves its value null. Each send
 * first gets an access token from IWXAuthService for the chosen account, then posts the template
 * id, target openId, link and data object.
 */
using Abp.Dependency;
using Microsoft.Extensions.Configuration;
using Mirero.Saas.Weixin.Share;
using Senparc.Weixin.MP.AdvancedAPIs;
using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;
using Saas.Weixin.OAuth;
using System;
using System.Threading.Tasks;


namespace Mirero.Saas.Weixin.TemplateMessage
{
    /// <summary>
    /// 模板通知
    /// </summary>
    public class WeltenexSendTemplateMessageService : IWeltenexSendTemplateMessageService, ISingletonDependency
    {
        protected readonly IWXAuthService _iWXAuthService;
        public string AuditResulTemplateId { get; private set; }
        public string AuditNotificationTemplateId { get; private set; }
        /// <summary>
        /// 引用路径
        /// </summary>
        public string MssageLinkHost { get; private set; }

        public WeltenexSendTemplateMessageService(IWXAuthService iWXAuthService, IConfiguration appConfiguration)
        {
            // The configuration keys are spelled exactly as written here ("AuditResulTemplateId",
            // "MssageLinkHost"), so the settings file must use the same spelling.
            AuditNotificationTemplateId = appConfiguration["WeixinTemplate:AuditNotificationTemplateId"];
            AuditResulTemplateId = appConfiguration["WeixinTemplate:AuditResulTemplateId"];
            MssageLinkHost = appConfiguration["WeixinTemplate:MssageLinkHost"];
            _iWXAuthService = iWXAuthService;
        }

        /// <summary>
        /// 模板消息_审批结果通知
        /// </summary>
        /// <param name="openId">openId</param>
        /// <param name="linkUrl">连接地址</param>
        /// <param name="data"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        public virtual async Task<SendTemplateMessageResult> SendAuditResultMessage(string openId, string linkUrl, AuditResultTemplateData data, string serviceKey = null)
        {
            // A token is requested on every send; serviceKey picks the account and null uses the
            // default one.
            var accessToken = await _iWXAuthService.GetWeiXinTokenAsync(serviceKey);
            // The AuditResultTemplateData property names become the template's field keys, so they
            // have to match the placeholders of the configured template.
            return await TemplateApi.SendTemplateMessageAsync(
                        accessToken,openId,
                        AuditResulTemplateId, linkUrl, data);
        }

        /// <summary>
        /// 模板消息_审批通知
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="linkUrl"></param>
        /// <param name="data"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        public virtual async Task<SendTemplateMessageResult> SendAuditNotificationMessage(string openId, string linkUrl, AuditNotificationTemplateData data, string serviceKey = null)
        {
            var accessToken = await _iWXAuthService.GetWeiXinTokenAsync(serviceKey);
            return await TemplateApi.SendTemplateMessageAsync(
                        accessToken, openId,
                        AuditNotificationTemplateId, linkUrl, data);
        }
    }
}
