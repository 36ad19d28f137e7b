using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;


namespace  Mirero.Saas.Weixin.Share
{
    /// <summary>
    ///审批通知 模板
    /// 
    ///{{character_string2.DATA}}
    ///审批单编号：{{thing3.DATA}}
    ///审批单内容：{{thing5.DATA}}
    ///{{remark.DATA}}
    /// </summary> 
    public class AuditNotificationTemplateData
    {
        /// <summary>
        /// 审批单编号
        /// </summary>
        public virtual TemplateDataItem character_string2 { get; set; }

        /// <summary>
        /// 审批单抬头
        /// </summary>
        public virtual TemplateDataItem thing3 { get; set; }

        /// <summary>
        ///审批内容
        /// </summary>
        public virtual TemplateDataItem thing5 { get; set; }
    }
}
