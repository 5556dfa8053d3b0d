using System.Xml;

namespace LanneLix.Fiscal
{
    public static class XmlDokumenti
    {
        // JIR iz odgovora CIS-a, "" kad ga nema
        public static string DohvatiJir(XmlDocument odgovor)
        {
            // Only the first Jir element in the fiscal namespace is read.
            XmlNodeList jir = odgovor.GetElementsByTagName("Jir", Schema.Fiskal.Ns);
            return jir.Count > 0 ? jir[0].InnerText : "";
        }
    }
}
