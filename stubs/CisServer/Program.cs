// Stand-in for CIS, the Croatian tax authority's fiscalisation service (FiskalizacijaService),
// which cannot be had here: a small SOAP service over plain HTTP on this machine.
// It reads each request for real: EchoRequest answers its text; RacunZahtjev and
// PoslovniProstorZahtjev get their IdPoruke back (and a new JIR for an invoice), or
// tns:Greske where the signature does not verify, the OIB is not the certificate's, or a
// required field is missing. Answers are signed with the service's own certificate.
// Usage: mono CisServer.exe PREFIX SERVICE.pfx PASSWORD   (PREFIX e.g. http://localhost:3600/)
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Cis
{
    public class CisServer : IDisposable
    {
        const string Tns = "http://www.apis-it.hr/fin/2012/types/f73";
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        static readonly string[] RacunFields = { "Oib", "USustPdv", "DatVrijeme", "OznSlijed", "BrRac/tns:BrOznRac", "BrRac/tns:OznPosPr", "BrRac/tns:OznNapUr", "IznosUkupno", "NacinPlac", "OibOper", "ZastKod", "NakDost" };
        static readonly string[] ProstorFields = { "Oib", "OznPoslProstora", "AdresniPodatak", "RadnoVrijeme", "DatumPocetkaPrimjene", "SpecNamj" };

        private readonly HttpListener listener = new HttpListener();
        private readonly X509Certificate2 serviceCert;

        public CisServer(string prefix, X509Certificate2 serviceCert)
        {
            this.serviceCert = serviceCert;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:3600/";
            using (new CisServer(prefix, new X509Certificate2(args[1], args[2], X509KeyStorageFlags.Exportable)))
            {
                Console.WriteLine("CIS stand-in on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer;
                try
                {
                    using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        answer = Answer(sr.ReadToEnd());
                    }
                    ctx.Response.StatusCode = 200;
                }
                catch (Exception ex)
                {
                    answer = "<soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>"
                        + System.Security.SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
                    ctx.Response.StatusCode = 500;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public string Answer(string soap)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(soap);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("tns", Tns);
            ns.AddNamespace("soap", Soap);
            XmlElement request = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            if (request == null || request.NamespaceURI != Tns)
            {
                throw new InvalidDataException("no fiscalisation request in the SOAP body");
            }
            if (request.LocalName == "EchoRequest")
            {
                return Envelope("<tns:EchoResponse xmlns:tns=\"" + Tns + "\">" + System.Security.SecurityElement.Escape(request.InnerText) + "</tns:EchoResponse>");
            }
            bool racun = request.LocalName == "RacunZahtjev";
            if (!racun && request.LocalName != "PoslovniProstorZahtjev")
            {
                throw new InvalidDataException("unknown request " + request.LocalName);
            }
            string idPoruke = Text(request, "tns:Zaglavlje/tns:IdPoruke", ns);
            string error = Check(doc, request, racun ? "tns:Racun" : "tns:PoslovniProstor", racun ? RacunFields : ProstorFields, ns);

            string name = racun ? "RacunOdgovor" : "PoslovniProstorOdgovor";
            StringBuilder sb = new StringBuilder();
            sb.Append("<tns:" + name + " xmlns:tns=\"" + Tns + "\" Id=\"G" + Guid.NewGuid().ToString("N") + "\">");
            sb.Append("<tns:Zaglavlje><tns:IdPoruke>" + idPoruke + "</tns:IdPoruke><tns:DatumVrijeme>" + DateTime.Now.ToString("dd.MM.yyyyTHH:mm:ss") + "</tns:DatumVrijeme></tns:Zaglavlje>");
            if (error != null)
            {
                sb.Append("<tns:Greske><tns:Greska><tns:SifraGreske>" + error.Substring(0, 4) + "</tns:SifraGreske><tns:PorukaGreske>"
                    + System.Security.SecurityElement.Escape(error.Substring(5)) + "</tns:PorukaGreske></tns:Greska></tns:Greske>");
            }
            else if (racun)
            {
                sb.Append("<tns:Jir>" + Guid.NewGuid() + "</tns:Jir>");
            }
            sb.Append("</tns:" + name + ">");
            Console.WriteLine(request.LocalName + " " + idPoruke + " -> " + (error ?? "ok"));
            return Envelope(Sign(sb.ToString()));
        }

        // null when the request is right, else "CODE message"
        private static string Check(XmlDocument doc, XmlElement request, string part, string[] fields, XmlNamespaceManager ns)
        {
            XmlElement sig = (XmlElement)request.SelectSingleNode("*[local-name()='Signature']");
            if (sig == null)
            {
                return "s004 Neispravan digitalni potpis: potpis nije nađen";
            }
            SignedXml signed = new SignedXml(doc);
            signed.LoadXml(sig);
            X509Certificate2 cert = null;
            foreach (KeyInfoClause clause in signed.KeyInfo)
            {
                KeyInfoX509Data x509 = clause as KeyInfoX509Data;
                if (x509 != null && x509.Certificates != null && x509.Certificates.Count > 0)
                {
                    cert = (X509Certificate2)x509.Certificates[0];
                }
            }
            if (cert == null || signed.SignedInfo.References.Count != 1
                || ((Reference)signed.SignedInfo.References[0]).Uri != "#" + request.GetAttribute("Id")
                || !signed.CheckSignature(cert, true))
            {
                return "s004 Neispravan digitalni potpis";
            }
            // Only checks that each listed field has non-blank text, then the certificate OIB. The
            // real fiscalisation service validates the whole message against its XML schema, so
            // content this stub accepts, such as a malformed amount or date, can still be rejected
            // there with s001.
            foreach (string field in fields)
            {
                if (Text(request, part + "/tns:" + field, ns).Trim().Length == 0)
                {
                    return "s001 Poruka nije u skladu s XML shemom: nedostaje " + field.Replace("tns:", "");
                }
            }
            Match oib = Regex.Match(cert.Subject, @"HR(\d{11})");
            if (!oib.Success || oib.Groups[1].Value != Text(request, part + "/tns:Oib", ns))
            {
                return "s005 OIB iz poruke zahtjeva nije jednak OIB-u iz certifikata";
            }
            return null;
        }

        private static string Text(XmlNode node, string path, XmlNamespaceManager ns)
        {
            XmlNode n = node.SelectSingleNode(path, ns);
            return n == null ? "" : n.InnerText;
        }

        private string Sign(string answer)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(answer);
            SignedXml signed = new SignedXml(doc) { SigningKey = serviceCert.PrivateKey };
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            Reference reference = new Reference("#" + doc.DocumentElement.GetAttribute("Id"));
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(serviceCert));
            signed.KeyInfo = keyInfo;
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(signed.GetXml());
            return doc.DocumentElement.OuterXml;
        }

        private static string Envelope(string body)
        {
            return "<soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
