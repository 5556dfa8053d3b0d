using System.Xml;

namespace LanneLix.Fiscal
{
    public static class XmlDokumenti
    {
        // JIR iz odgovora CIS-a, "" kad ga nema
        public static string DohvatiJir(XmlDocument odgovor)
        {
            XmlNodeList jir = odgovor.GetElementsByTagName("Jir", "http://www.apis-it.hr/fin/2012/types/f73");
            return jir.Count > 0 ? jir[0].InnerText : "";
        }
    }
}
