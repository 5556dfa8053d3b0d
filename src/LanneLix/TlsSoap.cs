/*
 * Wraps fiscal requests in a SOAP envelope and posts them to RegistryConfig.Targetlink. Invoice
 * and business-premises requests get a fresh header, are serialized with the tns prefix, signed
 * with the certificate found by its subject, and sent; the echo request goes out unsigned.
 * Transport failures come back as a locally built Greske document with code D980. For signed
 * requests the answer's signature is checked before it is returned. A null result means the
 * certificate was not found, signing failed, the answer was not XML, or its signature did not
 * verify.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LanneLix.Fiscal;
using LanneLix.Schema;

namespace LanneLix
{
    // SOAP razmjena s CIS-om (RegistryConfig.Targetlink)
    public class TlsSoap
    {
        public XmlDocument PosaljiRacun(RacunType racun, string certificateSubject)
        {
            RacunZahtjev zahtjev = new RacunZahtjev { Id = "signXmlId", Zaglavlje = NovoZaglavlje(), Racun = racun };
            return PosaljiPotpisano(zahtjev, certificateSubject);
        }

        public XmlDocument PosaljiPoslovniProstor(PoslovniProstorType pp, string certificateSubject)
        {
            PoslovniProstorZahtjev zahtjev = new PoslovniProstorZahtjev { Id = "signXmlId", Zaglavlje = NovoZaglavlje(), PoslovniProstor = pp };
            return PosaljiPotpisano(zahtjev, certificateSubject);
        }

        public XmlDocument PosaljiEcho(string poruka)
        {
            // The echo text is escaped, so a message holding < or & still leaves the envelope
            // well-formed.
            return Posalji("<tns:EchoRequest xmlns:tns=\"" + Fiskal.Ns + "\">" + SecurityElement.Escape(poruka) + "</tns:EchoRequest>", false);
        }

        private static ZaglavljeType NovoZaglavlje()
        {
            // Each call makes a new GUID message id and takes the current time, so a resent
            // request never repeats an earlier header.
            return new ZaglavljeType { IdPoruke = Guid.NewGuid().ToString(), DatumVrijeme = MiscHelpers.DohvatiFormatiranoTrenutnoDatumVrijeme() };
        }

        private XmlDocument PosaljiPotpisano(object zahtjev, string certificateSubject)
        {
            // When no certificate matches the subject, the method returns null before anything is
            // serialized or sent.
            X509Certificate2 cert = potpis.DohvatiCertifikat(certificateSubject);
            if (cert == null)
            {
                return null;
            }
            // The tns prefix is bound to Fiskal.Ns, which is the same prefix the echo request and
            // the D980 document use.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("tns", Fiskal.Ns);
            StringWriter sw = new StringWriter();
            new XmlSerializer(zahtjev.GetType()).Serialize(sw, zahtjev, ns);
            XmlDocument doc = new XmlDocument();
            // The signer works on an XmlDocument. Taking DocumentElement.OuterXml afterwards
            // leaves out the XML declaration the serializer wrote, which could not sit inside the
            // SOAP Body.
            doc.LoadXml(sw.ToString());
            if (potpis.PotpisiXmlDokument(doc, cert) == null)
            {
                return null;
            }
            return Posalji(doc.DocumentElement.OuterXml, true);
        }

        private XmlDocument Posalji(string zahtjev, bool bPotpisan)
        {
            // The request is pasted in as raw text, so it must already be well-formed XML.
            string soap = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" + zahtjev + "</soapenv:Body></soapenv:Envelope>";
            // When bSnimanje is set, the whole outgoing envelope is written to the trace log under
            // D700.
            if (AppState.bSnimanje)
            {
                MiscHelpers.TrcLog("D700", soap);
            }
            // This setting is process-wide and lasts for all later requests. Only "TLSv12" and
            // "TLSv11" change it; any other value, such as the tests' "HTTP", leaves the current
            // protocol in place.
            if (RegistryConfig.sTlsSsl == "TLSv12")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            else if (RegistryConfig.sTlsSsl == "TLSv11")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
            }
            string odgovor;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(RegistryConfig.Targetlink);
                req.Method = "POST";
                req.ContentType = "text/xml; charset=utf-8";
                // With disableTimeOut "1" the request keeps the HttpWebRequest defaults. Otherwise
                // iTimeOut, in milliseconds, limits both the response wait and the stream reads;
                // the tests use 20000.
                if (RegistryConfig.disableTimeOut != "1")
                {
                    req.Timeout = RegistryConfig.iTimeOut;
                    req.ReadWriteTimeout = RegistryConfig.iTimeOut;
                }
                byte[] body = Encoding.UTF8.GetBytes(soap);
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
                odgovor = Procitaj(req.GetResponse());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // An HTTP error status that still carries a body, such as a SOAP fault, is read
                // like a normal answer.
                odgovor = Procitaj(ex.Response);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a refused connection, a timeout or a WebException
                // without a response, becomes a Greske document with code D980 and the exception
                // message. The caller gets an error answer here, not null.
                XmlDocument greska = new XmlDocument();
                greska.LoadXml("<tns:Greske xmlns:tns=\"" + Fiskal.Ns + "\"><tns:Greska><tns:SifraGreske>D980</tns:SifraGreske><tns:PorukaGreske>"
                    + SecurityElement.Escape(ex.Message) + "</tns:PorukaGreske></tns:Greska></tns:Greske>");
                return greska;
            }
            try
            {
                // Whitespace is kept because the signature digests cover the answer exactly as it
                // was received.
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(odgovor);
                // Unsigned echo answers skip the signature check.
                return bPotpisan && !PotpisIspravan(doc) ? null : doc;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private static string Procitaj(WebResponse response)
        {
            // The body is always read as UTF-8, whatever charset the response declares.
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        // odgovor mora biti potpisan certifikatom CIS-a (RegistryConfig.sAplCerPath)
        private static bool PotpisIspravan(XmlDocument odgovor)
        {
            // The check runs only when sCisRespon is "1" and the certificate file exists;
            // otherwise every answer is accepted.
            if (RegistryConfig.sCisRespon != "1" || !File.Exists(RegistryConfig.sAplCerPath))
            {
                return true;
            }
            XmlNodeList potpisi = odgovor.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // Once checking is on, an answer without a Signature element is rejected. Only the
            // first Signature element is verified.
            if (potpisi.Count == 0)
            {
                return false;
            }
            SignedXml signedXml = new SignedXml(odgovor);
            signedXml.LoadXml((XmlElement)potpisi[0]);
            // Passing true checks the signature value alone, with no chain or trust check, so a
            // self-signed service certificate verifies. A different certificate gives false.
            return signedXml.CheckSignature(new X509Certificate2(RegistryConfig.sAplCerPath), true);
        }
    }
}
