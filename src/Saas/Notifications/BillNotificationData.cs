using Abp.Notifications;

namespace Saas.Notifications
{
    /// <summary>
    /// 单据通知数据
    /// </summary>
    public class BillNotificationData : NotificationData
    {
        /// <summary>
        /// 连接地址，可含 {{MssageLinkHost}} {{NoticeId}} {{TenantId}} {{UserId}}
        /// </summary>
        public string LinkUrl { get; set; }

        /// <summary>
        /// Saved, Created, Audited, UnAudited
        /// </summary>
        public string NotificationType { get; set; }

        public string BillNo { get; set; }

        public string BillName { get; set; }

        public string CreateUserName { get; set; }

        public string ApproverUserName { get; set; }
    }
}
