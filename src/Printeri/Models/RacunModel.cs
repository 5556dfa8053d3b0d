namespace Printeri.Models
{
    // jedan redak računa: Cmd "", "DBL", "DBLH" ili "QR"
    public class RacunModel
    {
        /// <summary>
        /// No validation here: a Cmd outside the listed values is not rejected by this model.
        /// </summary>
        public string Cmd { get; set; }
        public string Opis { get; set; }
    }
}
