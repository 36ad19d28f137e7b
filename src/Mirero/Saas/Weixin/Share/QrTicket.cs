/*
 * Raw JSON reply of the qrcode/create call, with property names matching its JSON keys.
 */
namespace Mirero.Saas.Weixin.Share
{
    public class QrTicket
    {
        public string ticket { get; set; }
        public int expire_seconds { get; set; }
        public string url { get; set; }
    }
}
