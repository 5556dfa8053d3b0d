/*
 * Maps the fiscalisation request messages to classes and enums for XmlSerializer. RacunZahtjev and
 * PoslovniProstorZahtjev are the two root elements, and each holds a Zaglavlje header, one body
 * and an Id attribute. Element names come from member names, so renaming a field or property
 * changes the XML. Amounts, rates and dates are plain strings, so they must already be formatted
 * when these objects are filled. Null reference members are left out, and some optional values use
 * the Specified pattern.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// the fiscalisation service's message types (namespace f73), serialised by TlsSoap
namespace LanneLix.Schema
{
    public static class Fiskal
    {
        public const string Ns = "http://www.apis-it.hr/fin/2012/types/f73";
    }

    /// <summary>
    /// Enum members are written by their names, so OznSlijed appears as N or P, and renaming a
    /// member changes the value that is sent.
    /// </summary>
    [XmlType(Namespace = Fiskal.Ns)]
    public enum OznakaSlijednostiType { N, P }

    [XmlType(Namespace = Fiskal.Ns)]
    public enum NacinPlacanjaType { G, K, C, T, O }

    [XmlType(Namespace = Fiskal.Ns)]
    public enum OznakaZatvaranjaType { Z }

    [XmlType(Namespace = Fiskal.Ns)]
    public class ZaglavljeType
    {
        public string IdPoruke;
        public string DatumVrijeme;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class BrojRacunaType
    {
        public string BrOznRac;
        public string OznPosPr;
        public string OznNapUr;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class PorezType
    {
        public string Stopa;
        public string Osnovica;
        public string Iznos;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class PorezOstaloType
    {
        public string Naziv;
        public string Stopa;
        public string Osnovica;
        public string Iznos;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class NaknadaType
    {
        public string NazivN;
        public string IznosN;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class PdvType
    {
        /// <summary>
        /// XmlElement on the list writes each item as a Porez child directly under Pdv, with no
        /// wrapper element, so two rates give one Pdv holding two Porez elements. An empty list
        /// writes a bare Pdv, and a null Pdv in RacunType drops the element.
        /// </summary>
        [XmlElement("Porez")]
        public List<PorezType> Porez = new List<PorezType>();
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class PorezNaPotrosnjuType
    {
        [XmlElement("Porez")]
        public List<PorezType> Porez = new List<PorezType>();
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class OstaliPoreziType
    {
        [XmlElement("Porez")]
        public List<PorezOstaloType> Porez = new List<PorezOstaloType>();
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class NaknadeType
    {
        [XmlElement("Naknada")]
        public List<NaknadaType> Naknada = new List<NaknadaType>();
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class RacunType
    {
        public string Oib;
        /// <summary>
        /// Value-type members like this bool, NakDost and the enums have no Specified partner, so
        /// they are always written, a bool as true or false.
        /// </summary>
        public bool USustPdv;
        public string DatVrijeme;
        public OznakaSlijednostiType OznSlijed;
        public BrojRacunaType BrRac;
        public PdvType Pdv;
        public PorezNaPotrosnjuType Pnp;
        public OstaliPoreziType OstaliPor;
        public string IznosOslobPdv;
        /// <summary>
        /// XmlIgnore keeps this flag out of the XML. XmlSerializer writes IznosOslobPdv only while
        /// the flag is true and sets it when reading finds the element, so filling the string alone
        /// is not enough. IznosMarza and IznosNePodlOpor follow the same rule.
        /// </summary>
        [XmlIgnore] public bool IznosOslobPdvSpecified;
        public string IznosMarza;
        [XmlIgnore] public bool IznosMarzaSpecified;
        public string IznosNePodlOpor;
        [XmlIgnore] public bool IznosNePodlOporSpecified;
        public NaknadeType Naknade;
        public string IznosUkupno;
        public NacinPlacanjaType NacinPlac;
        public string OibOper;
        public string ZastKod;
        public bool NakDost;
        public string ParagonBrRac;
        public string SpecNamj;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class AdresaType
    {
        public string Ulica;
        public string KucniBroj;
        public string KucniBrojDodatak;
        public string BrojPoste;
        public string Naselje;
        public string Opcina;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class AdresniPodatakType
    {
        /// <summary>
        /// The element name follows Item's runtime type: an AdresaType is written as Adresa and a
        /// string as OstaliTipoviPP. Reading sets Item to whichever element appeared, and any other
        /// type makes XmlSerializer fail.
        /// </summary>
        [XmlElement("Adresa", typeof(AdresaType))]
        [XmlElement("OstaliTipoviPP", typeof(string))]
        public object Item;
    }

    [XmlType(Namespace = Fiskal.Ns)]
    public class PoslovniProstorType
    {
        private OznakaZatvaranjaType? oznakaZatvaranja;

        public string Oib { get; set; }
        public string OznPoslProstora { get; set; }
        public AdresniPodatakType AdresniPodatak { get; set; }
        public string RadnoVrijeme { get; set; }
        public string DatumPocetkaPrimjene { get; set; }
        public OznakaZatvaranjaType OznakaZatvaranja
        {
            get { return oznakaZatvaranja ?? OznakaZatvaranjaType.Z; }
            set { oznakaZatvaranja = value; }
        }
        [XmlIgnore]
        public bool OznakaZatvaranjaSpecified
        {
            // Reports only whether OznakaZatvaranja was ever assigned, and the empty setter
            // ignores XmlSerializer's writes. So the element is written only after a value is set,
            // and once set, this object has no way to unset it.
            get { return oznakaZatvaranja.HasValue; }
            set { }
        }
        public string SpecNamj { get; set; }
    }

    [XmlRoot(Namespace = Fiskal.Ns)]
    public class RacunZahtjev
    {
        public ZaglavljeType Zaglavlje;
        public RacunType Racun;
        [XmlAttribute]
        public string Id;
    }

    [XmlRoot(Namespace = Fiskal.Ns)]
    public class PoslovniProstorZahtjev
    {
        public ZaglavljeType Zaglavlje;
        public PoslovniProstorType PoslovniProstor;
        [XmlAttribute]
        public string Id;
    }
}
