/*
 * Fills "{{Name}}" placeholders in a string, such as a notification link, from a dictionary. Each
 * key becomes a regex pattern, and the matches are replaced one key at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Mirero.Saas.Weixin.Share
{
    public static class WechatMsgLinkUrlHelp
    {
        /// <summary>
        /// 开始符
        /// </summary>
        public const string MarkStart = "{{";

        /// <summary>
        /// 结束符
        /// </summary>
        public const string MarkEnd = "}}";
        /// <summary>
        /// Keys are applied in dictionary order, each to the result of the one before. For example,
        /// "{{NoticeId}}/x" with NoticeId = "42" gives "42/x", and "{{noticeid}}" matches too
        /// because of IgnoreCase. A null value makes Regex.Replace throw.
        /// </summary>
        public static string WeltenexReplace(this string str, Dictionary<string, string> keyValues)
        {
            var content = str;
            foreach (var item in keyValues)
            {
                content = Regex.Replace(content, Pattern(item.Key), item.Value, RegexOptions.IgnoreCase);
            }
            return content;
        }

        /// <summary>
        /// mark模式
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Pattern(this string key)
        {
            StringBuilder pat = new StringBuilder();
            pat.Append(MarkStart);
            // The key is trimmed, so " NoticeId " and "NoticeId" build the same pattern.
            pat.Append(key.Trim());
            pat.Append(MarkEnd);
            return pat.ToString();
        }
    }
}
