/*
 * Input for WXQrCodeService: lifetime, numeric or string scene, and the Senparc action name, all
 * passed through unchanged.
 */
using Senparc.Weixin.MP;

namespace Mirero.Saas.Weixin.Share
{
    public class CreateWeiXinQrCodeDto
    {
        public virtual int ExpireSeconds { get; set; }

        public virtual int SceneId { get; set; }

        public virtual QrCode_ActionName ActionName { get; set; }

        public virtual string SceneStr { get; set; }
    }
}
