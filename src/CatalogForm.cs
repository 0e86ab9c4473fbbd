/*
 * Shows a small form that hands each product id typed into it to the CommandCatalog it was given
 * and shows whatever message comes back. The form stays open between adds, so several ids can be
 * added in one session; the Close button carries DialogResult.Cancel and is also the form's
 * CancelButton.
 */
using System;
using System.Windows.Forms;

namespace DRATAVIO.Catalog
{
    /// <summary>
    /// Adds catalogue products to the open project by id, one after another, until it is closed.
    /// </summary>
    public class CatalogForm : Form
    {
        private CommandCatalog command;
        /// <summary>
        /// Each control's Name is the key that Controls["..."] looks it up by, as the tests do, so
        /// renaming one breaks those lookups.
        /// </summary>
        private TextBox product_id_box = new TextBox { Name = "ProductIdBox", Left = 12, Top = 12, Width = 200 };
        private Button add_button = new Button { Name = "AddButton", Text = "Add", Left = 224, Top = 10 };
        private Button close_button = new Button { Name = "CloseButton", Text = "Close", Left = 308, Top = 10, DialogResult = DialogResult.Cancel };
        private Label message_label = new Label { Name = "MessageLabel", Left = 12, Top = 44, Width = 380, Height = 60 };

        public CatalogForm(CommandCatalog command)
        {
            this.command = command;
            this.Text = "Masonry Catalog";
            this.ClientSize = new System.Drawing.Size(400, 110);
            // With Add as the AcceptButton, pressing Enter in the id box clicks Add.
            this.AcceptButton = this.add_button;
            this.CancelButton = this.close_button;
            this.add_button.Click += this.AddButton_Click;
            this.Controls.AddRange(new Control[] { this.product_id_box, this.add_button, this.close_button, this.message_label });
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            string message;
            // The id is trimmed first, so " 101 " is looked up as "101"; the message from each
            // call replaces the label's text and does not add to it.
            this.command.AddMaterialToRevit(this.product_id_box.Text.Trim(), out message);
            this.message_label.Text = message;
        }
    }
}
