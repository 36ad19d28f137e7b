/*
 * Deserializes an XElement into a model type with XmlSerializer.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Mirero.Saas.Weixin.Share
{
    /// <summary>
    /// 微信辅助类
    /// </summary>
    public static class WeiXinHelp
    {
        /// <summary>
        /// 根据XML节点反序列化成模型对象
        /// </summary>
        /// <typeparam name="T">object</typeparam>
        /// <param name="xElement">XML节点</param>
        /// <returns>object</returns>
        public static T FromXElement<T>(this XElement xElement) where T : class
        {
            // XmlSerializer expects the root element to carry the type's name, so the element is
            // renamed first. For example, an "xml" root becomes "TextMessage". The caller's
            // XElement is changed in place.
            xElement.Name = typeof(T).Name;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(xElement.CreateReader());
        }
    }
}
