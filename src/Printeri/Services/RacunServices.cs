/*
 * Thin wrapper that forwards a receipt to a new PrintRacunService.
 */
using System.Collections.Generic;
using Printeri.Printer;
using System.Windows.Forms;
using Printeri.Models;

namespace Printeri.Services
{
    class RacunServices
    {
        /// <summary>
        /// Always returns true, even when PrintRacun printed nothing.
        /// </summary>
        public bool OnPrint(string sifra_blagajne, string sFiskalRac,
            string operater, List<RacunModel> lRows)
        {
            PrintRacunService oMozaik = new PrintRacunService();
            oMozaik.PrintRacun(sifra_blagajne, sFiskalRac, operater, lRows);

            return true;
        }
    }
}
