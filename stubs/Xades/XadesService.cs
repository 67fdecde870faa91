// Стенд библиотеки подписи XAdES-BES по ГОСТ (сертификат организации на токене и ГОСТ-криптопровайдер
// здесь недоступны). Подпись - ds:Signature с дайджестом SHA-256 текста подписываемого элемента и
// отпечатка сертификата; хэш файла - SHA-256 вместо ГОСТ Р 34.11. Стенд ГИС ЖКХ (stubs/gis_server.py)
// проверяет ровно это.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Xades
{
    public class XadesService
    {
        public const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>
        /// Подписать элемент с атрибутом Id=elementId: ds:Signature вставляется первым дочерним элементом
        /// </summary>
        public string Sign(string xml, string elementId, string thumbprint, string pin)
        {
            if (string.IsNullOrWhiteSpace(thumbprint))
                throw new CryptographicException("Сертификат не найден: не указан отпечаток");
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml(xml);
            XmlElement el = doc.SelectSingleNode("//*[@Id='" + elementId + "']") as XmlElement;
            if (el == null)
                throw new CryptographicException("Не найден элемент для подписи: Id=" + elementId);

            XmlElement sig = doc.CreateElement("ds", "Signature", DsNs);
            XmlElement reference = (XmlElement)sig.AppendChild(doc.CreateElement("ds", "SignedInfo", DsNs))
                .AppendChild(doc.CreateElement("ds", "Reference", DsNs));
            reference.SetAttribute("URI", "#" + elementId);
            reference.AppendChild(doc.CreateElement("ds", "DigestValue", DsNs)).InnerText = Digest(el.InnerText, thumbprint);
            sig.AppendChild(doc.CreateElement("ds", "KeyInfo", DsNs))
                .AppendChild(doc.CreateElement("ds", "KeyName", DsNs)).InnerText = thumbprint;
            el.PrependChild(sig);
            return doc.OuterXml;
        }

        static string Digest(string text, string thumbprint)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text + thumbprint)));
        }

        /// <summary>
        /// Хэш содержимого файла, hex
        /// </summary>
        public string GetHash(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLower();
        }
    }
}
