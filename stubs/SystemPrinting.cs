// Stand-in for the framework's System.Printing (Mono has none): the installed printers that
// System.Drawing.Printing knows (CUPS under Mono), as print queues with a Name.
using System.Collections.Generic;
using System.Drawing.Printing;

namespace System.Printing
{
    public enum EnumeratedPrintQueueTypes
    {
        Local,
        Connections
    }

    public class PrintQueue
    {
        public string Name { get; set; }
    }

    public class LocalPrintServer
    {
        public List<PrintQueue> GetPrintQueues(EnumeratedPrintQueueTypes[] types)
        {
            List<PrintQueue> queues = new List<PrintQueue>();
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                queues.Add(new PrintQueue { Name = name });
            }
            return queues;
        }
    }
}
