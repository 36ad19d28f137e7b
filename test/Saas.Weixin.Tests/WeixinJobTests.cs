using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Abp.Configuration.Startup;
using Abp.Notifications;
using Microsoft.AspNetCore.Mvc.Testing;
using Mirero.Saas.Weixin.Event;
using Mirero.Saas.Weixin.QrCode;
using Mirero.Saas.Weixin.Share;
using Mirero.Saas.Weixin.TemplateMessage;
using Newtonsoft.Json.Linq;
using Saas.Notifications;
using Saas.Web.Host;
using Saas.Weixin.Mp;
using Saas.Weixin.OAuth;
using Senparc.Weixin.MP;
using Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage;
using StackExchange.Redis;
using Xunit;

namespace Saas.Weixin.Tests
{
    public class WeixinJobTests : IClassFixture<WeixinFixture>
    {
        private const string DefaultAppId = "wx0000000000000001";
        private readonly WeixinFixture _fixture;
        private readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public WeixinJobTests(WeixinFixture fixture)
        {
            _fixture = fixture;
            _fixture.TakeSent();
        }

        private IWXAuthService AuthService => _fixture.Resolve<IWXAuthService>();

        private async Task<JObject> StandInGet(string pathAndQuery)
        {
            return JObject.Parse(await _http.GetStringAsync(_fixture.StandInUrl + pathAndQuery));
        }

        [Fact]
        public async Task Module_start_binds_settings_registers_the_default_account_and_caches_its_token_in_redis()
        {
            var options = _fixture.Resolve<WechatMpOptions>();
            Assert.Equal(DefaultAppId, options.DefaultAppId);
            Assert.Equal("secret-of-the-default-account", options.DefaultAppSecret);
            Assert.True(options.IsDebug);

            var token = await _fixture.Resolve<IWxTokenContainer>().GetAccessTokenAsync();
            // Reads the key the token container uses directly from Redis; the assertion holds only
            // if the module moved the container cache onto Redis, since the in-memory cache is
            // invisible here.
            var redis = ConnectionMultiplexer.Connect(_fixture.Configuration["SenparcSetting:Cache_Redis_Configuration"]);
            Assert.Equal(token, (string)redis.GetDatabase().StringGet("AccessToken:" + DefaultAppId));
        }

        [Fact]
        public async Task Token_of_the_default_and_of_a_named_account_are_accepted_and_an_unknown_key_is_refused()
        {
            // The two accounts have different appids, and each token embeds its appid, so their
            // tokens differ.
            var tokens = new[] { await AuthService.GetWeiXinTokenAsync(), await AuthService.GetWeiXinTokenAsync("Shop") };
            Assert.NotEqual(tokens[0], tokens[1]);
            foreach (var token in tokens)
            {
                Assert.Equal(0, (int)(await StandInGet($"/cgi-bin/ticket/getticket?access_token={token}&type=jsapi"))["errcode"]);
            }
            var ex = await Assert.ThrowsAsync<Exception>(() => AuthService.GetWeiXinTokenAsync("Nope"));
            Assert.Equal("[Nope]微信服务不存在!", ex.Message);
        }

        [Fact]
        public async Task Authorize_returns_the_signed_in_user_for_a_code_and_refuses_it_the_second_time()
        {
            var redirect = await _http.GetAsync($"{_fixture.StandInUrl}/connect/oauth2/authorize?appid={DefaultAppId}&redirect_uri=http://127.0.0.1/cb&response_type=code&scope=snsapi_userinfo&state=s");
            // The redirect_uri has no '?', so Location reads ?code=<code>&state=s; the first
            // '&'-separated piece minus "?code=" is the code, which holds only hex, dots and ids.
            var code = redirect.Headers.Location.Query.Split('&')[0].Substring("?code=".Length);

            var user = await AuthService.Authorize(code);
            Assert.Equal("o-zhangsan", user.openid);
            Assert.Equal("张三", user.nickname);

            var ex = await Assert.ThrowsAsync<Exception>(() => AuthService.Authorize(code));
            Assert.StartsWith("授权失败![40163]", ex.Message);
        }

        [Fact]
        public async Task Js_api_signature_follows_wechat_rule_for_the_ticket_of_the_default_account()
        {
            const string url = "http://127.0.0.1:5080/page?id=1";
            // The #top fragment is passed on purpose; the expected text below uses the url without
            // it, as WeChat's rule drops the fragment.
            var signature = await AuthService.GetJsApiSignatureAsync(url + "#top");

            // The container caches the ticket per appid for its 7200 seconds, so this is the same
            // ticket the signature was built from.
            var ticket = await _fixture.Resolve<IWxTokenContainer>().GetJsApiTicketAsync(url);
            var text = $"jsapi_ticket={ticket}&noncestr={signature.NonceStr}&timestamp={signature.Timestamp}&url={url}";
            Assert.Equal(Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text))), signature.Signature);
            Assert.Equal(DefaultAppId, signature.AppId);
        }

        [Fact]
        public async Task Wechat_info_returns_the_subscriber_fields()
        {
            var info = await AuthService.GetWechatInfo("o-zhangsan");
            Assert.Equal(("o-zhangsan", "张三", 1, 1, "杭州", "浙江", "中国"), (info.Openid, info.Nickname, info.Sex, info.Subscribe, info.City, info.Province, info.Country));
        }

        [Fact]
        public async Task Qr_service_creates_a_ticket_for_a_named_account()
        {
            var qr = await _fixture.Resolve<IWXQrCodeService>().CreateQrCodeTicketAsync(
                new CreateWeiXinQrCodeDto { ExpireSeconds = 600, ActionName = QrCode_ActionName.QR_STR_SCENE, SceneStr = "bind-42" }, "Shop");
            Assert.Equal(600, qr.Expire_seconds);
            Assert.EndsWith(qr.Ticket, qr.Url);
        }

        [Fact]
        public async Task Create_qr_code_gives_temporary_and_permanent_tickets_and_refuses_a_bad_expiry()
        {
            var temporary = await AuthService.CreateQrCode(300, "login-7");
            var permanent = await AuthService.CreateQrCode(300, SceneType.Bind, false);
            Assert.Equal(300, temporary.expire_seconds);
            Assert.Equal(0, permanent.expire_seconds);
            Assert.False(string.IsNullOrEmpty(permanent.ticket));

            // Both limits are refused: 0 seconds, and 2592001, which is one second past 30 days
            // (30 × 86400 = 2592000).
            Assert.Equal("有效时间不合法", (await Assert.ThrowsAsync<Exception>(() => AuthService.CreateQrCode(0, "x"))).Message);
            Assert.Equal("有效时间不合法", (await Assert.ThrowsAsync<Exception>(() => AuthService.CreateQrCode(2592001, SceneType.Login))).Message);
        }

        [Fact]
        public async Task Call_back_sends_the_reply_to_the_sender_and_returns_the_api_answer()
        {
            var reply = await AuthService.WxCallBack(new TextMessage { FromUserName = "o-lisi", ToUserName = "gh_1", Content = "你好" });

            Assert.Equal("{\"errcode\":0,\"errmsg\":\"ok\"}", reply.Content);
            // Splitting at most once on ": " keeps the JSON whole even if it contained that pair
            // of characters.
            var sent = JObject.Parse(_fixture.TakeSent().Split(": ", 2)[1]);
            Assert.Equal(("o-lisi", "text", "你好"), ((string)sent["touser"], (string)sent["msgtype"], (string)sent["text"]["content"]));
        }

        [Fact]
        public async Task Template_messages_use_the_configured_template_ids()
        {
            var service = _fixture.Resolve<IWeltenexSendTemplateMessageService>();
            var item = new TemplateDataItem("B-001", "#173177");
            await service.SendAuditNotificationMessage("o-lisi", "http://127.0.0.1/1", new AuditNotificationTemplateData { character_string2 = item, thing3 = item, thing5 = item });
            await service.SendAuditResultMessage("o-lisi", "http://127.0.0.1/2", new AuditResultTemplateData { character_string2 = item, thing6 = item, thing5 = item, const3 = item }, "Shop");

            // One line per send, in call order: notification first, result second.
            var sent = _fixture.TakeSent().Trim().Split('\n').Select(line => JObject.Parse(line.Split(": ", 2)[1])).ToArray();
            Assert.Equal(new[] { "audit-notification-template", "audit-result-template" }, sent.Select(m => (string)m["template_id"]));
            Assert.Equal("B-001", (string)sent[1]["data"]["const3"]["value"]);
        }

        [Fact]
        public async Task Notifier_pushes_bills_to_users_with_an_open_id_and_replaces_the_link_marks()
        {
            UserNotification Bill(long userId, string type) => new UserNotification
            {
                Id = Guid.NewGuid(), TenantId = 3, UserId = userId,
                Notification = new TenantNotification
                {
                    Data = new BillNotificationData
                    {
                        LinkUrl = "{{MssageLinkHost}}/bill?n={{NoticeId}}&t={{TenantId}}&u={{UserId}}", NotificationType = type,
                        BillNo = "B-9", BillName = "采购单", CreateUserName = "王五", ApproverUserName = "赵六"
                    }
                }
            };
            var saved = Bill(1, "Saved");
            // User 2 has no openId in the fixture's lookup, so only the two notifications for user
            // 1 should be sent: Saved as an audit notification, Audited as an audit result.
            var notifications = new[] { saved, Bill(2, "Saved"), Bill(1, "Audited") };
            foreach (var notifier in _fixture.Resolve<IAbpStartupConfiguration>().Notifications.Notifiers)
            {
                // Each notifier registered in ABP's startup configuration is resolved from the
                // container by its type and given the whole batch.
                await ((IRealTimeNotifier)_fixture.Bootstrapper.IocManager.Resolve(notifier)).SendNotificationsAsync(notifications);
            }

            var sent = _fixture.TakeSent().Trim().Split('\n').Select(line => JObject.Parse(line.Split(": ", 2)[1])).ToArray();
            Assert.Equal(2, sent.Length);
            Assert.All(sent, m => Assert.Equal("o-zhangsan", (string)m["touser"]));
            // The marks are replaced in turn: NoticeId by the UserNotification Id, TenantId by 3
            // and UserId by 1, so saved's link ends in n=<its Id>&t=3&u=1.
            Assert.Equal($"http://127.0.0.1:5080/bill?n={saved.Id}&t=3&u=1", (string)sent[0]["url"]);
            Assert.Equal(("audit-notification-template", "B-9", "王五"), ((string)sent[0]["template_id"], (string)sent[0]["data"]["character_string2"]["value"], (string)sent[0]["data"]["thing5"]["value"]));
            // For Audited the approver goes into thing5 and the text 审核通过 into const3 of the
            // result template.
            Assert.Equal(("audit-result-template", "赵六", "审核通过"), ((string)sent[1]["template_id"], (string)sent[1]["data"]["thing5"]["value"], (string)sent[1]["data"]["const3"]["value"]));
        }

        [Fact]
        public void Wechat_event_xml_becomes_a_text_message()
        {
            var xml = XElement.Parse("<xml><ToUserName><![CDATA[gh_1]]></ToUserName><FromUserName><![CDATA[o-zhangsan]]></FromUserName>"
                + "<CreateTime>1348831860</CreateTime><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[你好]]></Content><MsgId>1234567890123456</MsgId></xml>");
            // The root element of WeChat's pushed XML must carry the name the event service looks
            // for.
            Assert.Equal(WeiXinEventBaseAppService.XmlName, xml.Name.LocalName);

            // CDATA sections read as plain text, and CreateTime and the other fields are mapped by
            // element name onto TextMessage.
            var message = xml.FromXElement<TextMessage>();
            Assert.Equal(("gh_1", "o-zhangsan", 1348831860, "text", "你好"), (message.ToUserName, message.FromUserName, message.CreateTime, message.MsgType, message.Content));
        }

        [Fact]
        public async Task Host_serves_the_module_application_services()
        {
            // WebApplicationFactory runs the host's Program found through SaasWebHostModule's
            // assembly; UseSetting applies the same ApiMpHost override the fixture uses.
            using var host = new WebApplicationFactory<SaasWebHostModule>()
                .WithWebHostBuilder(builder => builder.UseSetting("SenparcWeixinSetting:ApiMpHost", _fixture.StandInUrl));
            var answer = JObject.Parse(await host.CreateClient().GetStringAsync("/api/services/app/WXAuthService/GetWechatInfo?openId=o-lisi"));
            // ABP wraps the answer of a generated controller, so success is checked first and the
            // profile is read under result.
            Assert.True((bool)answer["success"]);
            Assert.Equal("李四", (string)answer["result"]["nickname"]);
        }
    }
}
