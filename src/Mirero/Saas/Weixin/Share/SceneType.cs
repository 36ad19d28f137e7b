/*
 * Scene values that WXAuthService's numeric CreateQrCode overload sends as scene_id.
 */
namespace Mirero.Saas.Weixin.Share
{
    public enum SceneType
    {
        Bind = 1,

        Login = 2
    }
}
