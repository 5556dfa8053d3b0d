/*
 * Builds the tray context menu: a printer-settings item that opens PRN_CONFIG as a modal dialog, a
 * separator, and an exit item that ends the application's message loops through Application.Exit.
 */
using System;
using System.Windows.Forms;
using Printeri;

namespace LanneLix
{
    class ContextMenus
    {
        public ContextMenuStrip Create()
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            ToolStripMenuItem item = new ToolStripMenuItem("Postavke printera");
            item.Click += new EventHandler(Printers_Click);
            menu.Items.Add(item);

            menu.Items.Add(new ToolStripSeparator());

            item = new ToolStripMenuItem("Izlaz");
            item.Click += new EventHandler(Exit_Click);
            menu.Items.Add(item);

            return menu;
        }

        private void Printers_Click(object sender, EventArgs e)
        {
            // The using block disposes the form after ShowDialog returns, because closing a form
            // shown with ShowDialog hides it without disposing it.
            using (PRN_CONFIG frm = new PRN_CONFIG())
            {
                frm.ShowDialog();
            }
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
