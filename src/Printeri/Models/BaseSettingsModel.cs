/*
 * The shape of the printer settings: port, timeout, a manual-settings flag and the PrinterModel
 * array.
 */
namespace Printeri.Models
{
    // settings.json
    public class BaseSettingsModel
    {
        public int Ip { get; set; }
        public int Port { get; set; }
        public int Timeout { get; set; }
        public bool ManualSettings { get; set; }
        public PrinterModel[] Printers { get; set; }
    }
}
