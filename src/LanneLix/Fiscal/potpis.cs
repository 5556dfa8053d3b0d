/*
 * Finds an X.509 certificate and signs an XmlDocument with it. The certificate comes either from a
 * Windows certificate store, matched by subject prefix, or from a password-protected certificate
 * file. Signing adds an enveloped XML-DSig signature to the document. Every lookup returns null
 * when nothing is found, and signing returns null after logging if it fails. The caller gets a
 * certificate first, then passes it with a document that contains an element whose Id is
 * signXmlId.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace LanneLix.Fiscal
{
    public class potpis
    {
        // DohvatiCertifikat iz USB stick-a
        public static X509Certificate2 DohvatiCertifikat(string certificateSubject)
        {
            // An empty subject returns null without opening a store, while a null subject throws
            // on Length.
            if (certificateSubject.Length == 0) return null;

            // With no store given, the search uses the current user's personal store.
            return DohvatiCertifikat(certificateSubject, StoreLocation.CurrentUser, StoreName.My);
        }
        // DohvatiCertifikat iz registry
        public static X509Certificate2 DohvatiCertifikat(string certificateSubject, StoreLocation storeLocation, StoreName storeName)
        {
            if (certificateSubject.Length == 0) return null;

            X509Certificate2 pronadjenCertifikat = null;
            X509Store store = new X509Store(storeName, storeLocation);

            // samo odobreni certifikati će se omogućiti otvaranje - provjera
            store.Open(OpenFlags.OpenExistingOnly);

            foreach (X509Certificate2 certifikat in store.Certificates)
            {
                // ako je CN= i HR<oib> nadjen vraca se 
                if (certifikat.Subject.StartsWith(string.Format("CN={0}", certificateSubject)) && certifikat.Subject.Trim().LastIndexOf("HR" + RegistryConfig.oib) > 0)
                {
                    pronadjenCertifikat = certifikat;
                    // The first match in store order wins, and any later certificates with the
                    // same subject are ignored.
                    break;
                }
            }
            store.Close();

            return pronadjenCertifikat;
        }

        public static X509Certificate2 DohvatiCertifikat(string certifikatDatoteka, string zaporka)
        {
            if (certifikatDatoteka.Length == 0) return null;

            X509Certificate2 certifikat = null;

            // A missing file returns null without logging. A file that fails to load, for example
            // because of a wrong password, is logged and also gives null.
            if (new FileInfo(certifikatDatoteka).Exists)
            {
                try
                {
                    certifikat = new X509Certificate2(certifikatDatoteka, zaporka);
                }
                catch (Exception ex)
                {
                    AppUtilities.TrcLogError("D960", "Greška kod dohvata certifikata:{0} " + ex.Message);
                }
            }
            return certifikat;
        }

        public static X509Certificate2 DohvatiRootCertifikat(string certificateSubject, StoreLocation storeLocation, StoreName storeName)
        {
            X509Certificate2 pronadjenCertifikat = null;

            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.OpenExistingOnly);

            foreach (X509Certificate2 cert in store.Certificates)
            {
                // This lookup matches only on an "OU=" prefix, with no oib check and no
                // empty-subject guard. An empty subject therefore matches the first certificate
                // whose subject starts with "OU=".
                if (cert.Subject.StartsWith(string.Format("OU={0}", certificateSubject)))
                {
                    pronadjenCertifikat = cert;
                    break;
                }
            }
            store.Close();

            return pronadjenCertifikat;
        }

        // potpisivanje dokumenta 
        public static XmlDocument PotpisiXmlDokument(XmlDocument dokument, X509Certificate2 certifikat)
        {
            try
            {
                // get signing key
                var provider = (System.Security.Cryptography.RSACryptoServiceProvider)certifikat.PrivateKey;
                // SignedInfo is canonicalized with exclusive C14N, the same method used on the
                // reference below.
                SignedXml signedXml = new SignedXml(dokument)
                {
                    SigningKey = provider,
                    SignedInfo =
                    {
                        CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl
                    }
                };

                var keyInfo = new KeyInfo();
                var keyInfoData = new KeyInfoX509Data();

                keyInfoData.AddCertificate(certifikat);
                // KeyInfo holds both the full certificate and its issuer and serial number, so a
                // verifier can identify the signing certificate either way.
                keyInfoData.AddIssuerSerial(certifikat.Issuer, certifikat.GetSerialNumberString());
                keyInfo.AddClause(keyInfoData);

                signedXml.KeyInfo = keyInfo;

                // odnosi se na ciljani element (signXmlId)
                var reference = new Reference("");

                // The enveloped transform leaves the Signature element out of the digest. This is
                // needed because the signature is added inside the document it signs.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform(false));
                // Explicit using the exclusive canonical transformation URL
                reference.AddTransform(new XmlDsigExcC14NTransform(false));
                // This Uri replaces the empty one given to the constructor. ComputeSignature fails
                // if no element with this Id exists.
                reference.Uri = "#signXmlId";

                // Add the reference to the SignedXml object.
                signedXml.AddReference(reference);

                // Calculates the signature.
                signedXml.ComputeSignature();

                XmlElement xmlSignature = signedXml.GetXml();

                // The signature becomes the last child of the root element, and the passed
                // document itself is changed in place.
                dokument.DocumentElement.AppendChild(xmlSignature);
            }
            catch (Exception ex)
            {
                AppUtilities.TrcLogError("D960", "Greška kod potpisivanja XML dokumenta:{0} " + ex.Message);
                // Any signing failure gives the caller null instead of a partly signed document.
                return null;
            }

            return dokument;
        }
    }
}
