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

    // the queues, the collection and the server hold no handles here: Dispose has nothing to release
    public class PrintQueue : IDisposable
    {
        public string Name { get; set; }

        public void Dispose()
        {
        }
    }

    public class PrintQueueCollection : List<PrintQueue>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class LocalPrintServer : IDisposable
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// types is ignored here; the framework filters the queues by it.
        /// </summary>
        public PrintQueueCollection GetPrintQueues(EnumeratedPrintQueueTypes[] types)
        {
            PrintQueueCollection queues = new PrintQueueCollection();
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                queues.Add(new PrintQueue { Name = name });
            }
            return queues;
        }
    }
}
