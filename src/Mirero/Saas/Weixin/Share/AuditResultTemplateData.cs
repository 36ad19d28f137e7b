using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;


namespace Mirero.Saas.Weixin.Share
{
    /// <summary>
    ///审批结果通知 模板
    /// 
    ///{{character_string2.DATA}}
    ///审批单编号：{{thing6.DATA}}
    ///审批单抬头：{{thing5.DATA}}
    ///审批人：{{const3.DATA}}
    ///审批结果：{{first.DATA}}
    ///{{remark.DATA}}
    /// </summary> 
    public class AuditResultTemplateData
    {
        /// <summary>
        /// 审批单编号
        /// </summary>
        public virtual TemplateDataItem character_string2 { get; set; }

        /// <summary>
        /// 审批单抬头
        /// </summary>
        public virtual TemplateDataItem thing6 { get; set; }

        /// <summary>
        /// 审批人
        /// </summary>
        public virtual TemplateDataItem thing5 { get; set; }

        /// <summary>
        /// 审批结果
        /// </summary> 
        public virtual TemplateDataItem const3 { get; set; }
    }
}
