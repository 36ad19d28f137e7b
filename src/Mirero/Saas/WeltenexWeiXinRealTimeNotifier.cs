/*
 * ABP real-time notifier that turns bill notifications into WeChat template messages. For each
 * user notification, it resolves the user's openId through UserProviderKey and skips users with
 * none. It builds the link by filling placeholders in the bill's LinkUrl. It then sends an
 * approval-notification or approval-result template through IWeltenexSendTemplateMessageService,
 * depending on NotificationType. Each notification is handled in its own try block, so one failure
 * is logged and the rest still go out.
 */
using Abp;
using Abp.Application.Services.Dto;
using Abp.Dependency;
using Abp.Notifications;
using Castle.Core.Logging;
using Saas.Notifications;
using Saas.Weixin.Mp;
using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mirero.Saas.Weixin.Share;
using Mirero.Saas.Weixin.TemplateMessage;

namespace Mirero.Saas
{
    /// <summary>
    /// 模板通知
    /// </summary>
    public class WeltenexWeiXinRealTimeNotifier : IRealTimeNotifier, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// 微信获取OpenId方式
        /// </summary>
        public IUserProviderKeyService UserProviderKey { get; set; }

        protected readonly IWeltenexSendTemplateMessageService _weltenexSendTemplateMessageService;
        public WeltenexWeiXinRealTimeNotifier(IWeltenexSendTemplateMessageService weltenexSendTemplateMessageService)
        {
            _weltenexSendTemplateMessageService = weltenexSendTemplateMessageService;
            // Both defaults stay in place unless something assigns the public properties; with the
            // null key service, every user lacks an openId and nothing is sent.
            Logger = NullLogger.Instance;
            UserProviderKey = Mirero.Saas.Weixin.Mp.NullUserProviderKeyService.Instance;
        }

        /// <summary>
        /// 不在确认后发送给特定的通知
        /// </summary>
        public bool UseOnlyIfRequestedAsTarget
        {
            get
            {
                // Returning false makes ABP hand this notifier every published notification, not
                // only those that name it as a target.
                return false;
            }
        }

        public async Task SendNotificationsAsync(UserNotification[] userNotifications)
        {
            foreach (var userNotification in userNotifications)
            {
                try
                {
                    // No loginProvider is passed, so the lookup uses the key service's default
                    // provider.
                    var openId = await UserProviderKey.GetProviderUserKeyAsync(userNotification.TenantId, userNotification.UserId);
                    // A null or empty openId means the user has no WeChat binding; that
                    // notification is skipped without logging.
                    if (string.IsNullOrEmpty(openId))
                    {
                        continue;
                    }
                    // Only BillNotificationData payloads are handled; other data types pass
                    // through silently.
                    if (userNotification.Notification.Data is BillNotificationData billData)
                    {
                        // Four placeholders are filled. For example,
                        // "{{MssageLinkHost}}/bill/{{NoticeId}}?t={{TenantId}}" with host "H" and
                        // tenant 2 becomes "H/bill/<notification id>?t=2". A null TenantId formats
                        // as an empty string. A null host or LinkUrl throws and is logged.
                        var linkUrl = billData.LinkUrl.WeltenexReplace(new Dictionary<string, string>{
                                   {"MssageLinkHost",_weltenexSendTemplateMessageService.MssageLinkHost},
                                   {"NoticeId",userNotification.Id.ToString()},
                                   {"TenantId",userNotification.TenantId.ToString()},
                                   {"UserId",userNotification.UserId.ToString()}
                                });
                        // The type string is matched case-sensitively. "Saved" and "Created"
                        // produce the same notification message; "Audited" and "UnAudited" differ
                        // only in the fixed result text.
                        switch (billData.NotificationType)
                        {
                            case "Saved":
                                await _weltenexSendTemplateMessageService.SendAuditNotificationMessage(
                                openId,
                                linkUrl,
                                new AuditNotificationTemplateData()
                                {
                                    character_string2 = new TemplateDataItem(billData.BillNo, "#173177"),
                                    thing3 = new TemplateDataItem(billData.BillName, "#173177"),
                                    thing5 = new TemplateDataItem(billData.CreateUserName, "#173177"),
                                });
                                break;

                            case "Created":
                                await _weltenexSendTemplateMessageService.SendAuditNotificationMessage(
                                openId,
                                linkUrl,
                                new AuditNotificationTemplateData()
                                {
                                    character_string2 = new TemplateDataItem(billData.BillNo, "#173177"),
                                    thing3 = new TemplateDataItem(billData.BillName, "#173177"),
                                    thing5 = new TemplateDataItem(billData.CreateUserName, "#173177"),
                                });
                                break;

                            // The result text is fixed per case. The approver's name goes into
                            // thing5 and the bill name into thing6.
                            case "Audited":
                                await _weltenexSendTemplateMessageService.SendAuditResultMessage(
                                openId,
                                linkUrl,
                                new AuditResultTemplateData()
                                {
                                    character_string2 = new TemplateDataItem(billData.BillNo, "#173177"),
                                    thing6 = new TemplateDataItem(billData.BillName, "#173177"),
                                    thing5 = new TemplateDataItem(billData.ApproverUserName, "#173177"),
                                    const3 = new TemplateDataItem("审核通过", "#173177")
                                });
                                break;

                            case "UnAudited":
                                await _weltenexSendTemplateMessageService.SendAuditResultMessage(
                                openId,
                                linkUrl,
                                new AuditResultTemplateData()
                                {
                                    character_string2 = new TemplateDataItem(billData.BillNo, "#173177"),
                                    thing6 = new TemplateDataItem(billData.BillName, "#173177"),
                                    thing5 = new TemplateDataItem(billData.ApproverUserName, "#173177"),
                                    const3 = new TemplateDataItem("反审核", "#173177")
                                });
                                break;

                            // Any other notification type sends nothing.
                            default:
                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The send results are not inspected, so only thrown exceptions reach these
                    // log lines.
                    Logger.Warn("Could not send notification to user: " + userNotification.ToUserIdentifier());
                    Logger.Error(ex.ToString(), ex);
                }
            }
        }
    }
}
