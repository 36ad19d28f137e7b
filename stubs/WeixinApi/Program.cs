// Stand-in for WeChat's official-account API server, which cannot be reached from here (see README). On a
// loopback URL it answers the calls that this project makes, the way WeChat's published API documents them,
// with its own accounts and users from weixinapi.json, and prints each message that it is asked to send.
// Tokens, tickets and codes carry their own expiry and signature, so they stay valid across restarts.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace WeixinApi
{
    public static class WeixinApiServer
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        public static WebApplication Create(string[] args, TextWriter output = null)
        {
            output ??= Console.Out;
            var builder = WebApplication.CreateBuilder(args);
            builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "weixinapi.json")).AddCommandLine(args);
            var app = builder.Build();
            var settings = app.Configuration;
            var signingKey = Encoding.UTF8.GetBytes(settings["SigningKey"]);
            var templateIds = settings.GetSection("TemplateIds").Get<string[]>();
            var usedCodes = new ConcurrentDictionary<string, bool>();

            long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string Sign(string body) => Convert.ToHexStringLower(HMACSHA256.HashData(signingKey, Encoding.UTF8.GetBytes(body)));
            // kind.appid[.openid].expiry.signature
            string Issue(int seconds, params string[] parts)
            {
                var body = string.Join('.', parts) + "." + (Now() + seconds);
                return body + "." + Sign(body);
            }
            string[] Check(string token, string kind)
            {
                var dot = token?.LastIndexOf('.') ?? -1;
                if (dot < 0 || token[(dot + 1)..] != Sign(token[..dot]))
                {
                    return null;
                }
                var parts = token[..dot].Split('.');
                return parts[0] == kind && long.Parse(parts[^1]) > Now() ? parts : null;
            }
            IResult Error(int errcode, string errmsg) => Results.Json(new { errcode, errmsg });
            IResult AppError(string appid, string secret) => settings[$"Apps:{appid}"] == null ? Error(40013, "invalid appid")
                : settings[$"Apps:{appid}"] != secret ? Error(40125, "invalid appsecret") : null;
            IConfigurationSection User(string openid) => openid != null && settings.GetSection($"Users:{openid}").Exists() ? settings.GetSection($"Users:{openid}") : null;
            IResult InvalidToken() => Error(40001, "invalid credential, access_token is invalid or not latest");

            app.MapGet("/cgi-bin/token", (string appid, string secret) =>
                AppError(appid, secret) ?? Results.Json(new { access_token = Issue(7200, "token", appid), expires_in = 7200 }));

            // The type query parameter is never read, so any type gets the same kind of ticket,
            // unlike WeChat, which issues different tickets for jsapi and wx_card.
            app.MapGet("/cgi-bin/ticket/getticket", (string access_token) =>
                Check(access_token, "token") is { } token
                    ? Results.Json(new { errcode = 0, errmsg = "ok", ticket = Issue(7200, "ticket", token[1]), expires_in = 7200 })
                    : InvalidToken());

            // The WeChat client, in which the user named by SignedIn has signed in, agrees and goes back with a code.
            app.MapGet("/connect/oauth2/authorize", (string appid, string redirect_uri, string state) =>
            {
                if (settings[$"Apps:{appid}"] == null)
                {
                    return Error(40013, "invalid appid");
                }
                // WeChat checks redirect_uri against the account's authorized domain and shows a
                // consent page; here any redirect_uri and scope are accepted and the redirect
                // happens at once.
                var code = Issue(300, "code", appid, settings["SignedIn"]);
                return Results.Redirect($"{redirect_uri}{(redirect_uri.Contains('?') ? '&' : '?')}code={code}&state={state}");
            });

            app.MapGet("/sns/oauth2/access_token", (string appid, string secret, string code) =>
            {
                var issued = Check(code, "code");
                return AppError(appid, secret)
                    ?? (issued == null || issued[1] != appid ? Error(40029, "invalid code")
                    : !usedCodes.TryAdd(code, true) ? Error(40163, "code been used")
                    : Results.Json(new { access_token = Issue(7200, "sns", appid, issued[2]), expires_in = 7200, openid = issued[2], scope = "snsapi_userinfo" }));
            });

            app.MapGet("/sns/userinfo", (string access_token, string openid) =>
            {
                var token = Check(access_token, "sns");
                var user = User(openid);
                return token == null ? InvalidToken()
                    : token[2] != openid || user == null ? Error(40003, "invalid openid")
                    : Results.Json(new { openid, nickname = user["nickname"], sex = int.Parse(user["sex"]), province = user["province"], city = user["city"], country = user["country"], headimgurl = user["headimgurl"], privilege = new string[0] });
            });

            app.MapGet("/cgi-bin/user/info", (string access_token, string openid) =>
            {
                var user = User(openid);
                return Check(access_token, "token") == null ? InvalidToken()
                    : user == null ? Error(40003, "invalid openid")
                    : Results.Json(new { subscribe = int.Parse(user["subscribe"]), openid, nickname = user["nickname"], sex = int.Parse(user["sex"]), language = "zh_CN", city = user["city"], province = user["province"], country = user["country"], headimgurl = user["headimgurl"], subscribe_time = Now() });
            });

            app.MapPost("/cgi-bin/qrcode/create", (string access_token, JsonElement body) =>
            {
                var action = body.GetProperty("action_name").GetString();
                var temporary = action == "QR_SCENE" || action == "QR_STR_SCENE";
                if (Check(access_token, "token") == null)
                {
                    return InvalidToken();
                }
                if (!temporary && action != "QR_LIMIT_SCENE" && action != "QR_LIMIT_STR_SCENE")
                {
                    return Error(40052, "invalid action name");
                }
                var ticket = Guid.NewGuid().ToString("N");
                var expire = body.TryGetProperty("expire_seconds", out var seconds) ? seconds.GetInt32() : 30;
                return Results.Json(new { ticket, expire_seconds = temporary ? expire : 0, url = "http://weixin.qq.com/q/" + ticket });
            });

            IResult Send(string kind, string access_token, JsonElement body)
            {
                if (Check(access_token, "token") == null)
                {
                    return InvalidToken();
                }
                // WeChat refuses a custom message once 48 hours have passed since the user last
                // interacted; no such window is checked here.
                if (User(body.GetProperty("touser").GetString()) == null)
                {
                    return Error(40003, "invalid openid");
                }
                if (kind == "template" && !templateIds.Contains(body.GetProperty("template_id").GetString()))
                {
                    return Error(40037, "invalid template_id");
                }
                lock (output)
                {
                    output.WriteLine($"{kind} message: {body.GetRawText()}");
                    output.Flush();
                }
                // WeChat gives each message its own msgid; here it is the current second, so two
                // template messages sent in one second share one.
                return kind == "template" ? Results.Json(new { errcode = 0, errmsg = "ok", msgid = Now() }) : Error(0, "ok");
            }
            app.MapPost("/cgi-bin/message/custom/send", (string access_token, JsonElement body) => Send("custom", access_token, body));
            app.MapPost("/cgi-bin/message/template/send", (string access_token, JsonElement body) => Send("template", access_token, body));
            return app;
        }
    }
}
