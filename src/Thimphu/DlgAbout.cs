/*
 * Builds the about box in code alone: the constructor reads the running assembly's name and
 * version into a label, adds an OK button that closes with DialogResult.OK, and sets the window up
 * as a fixed dialog centred on its owner.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Thimphu
{
    /// <summary>
    /// The about box: the program's name and version, and an OK button.
    /// </summary>
    public class DlgAbout : Form
    {
        public DlgAbout()
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();

            Label labelName = new Label();
            labelName.AutoSize = true;
            labelName.Location = new Point(20, 20);
            // The name comes from the assembly rather than a fixed title, so renaming the assembly
            // changes the text the about-box test looks for.
            labelName.Text = String.Format("{0} バージョン {1}", name.Name, name.Version);

            Button buttonOk = new Button();
            buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOk.Location = new Point(200, 60);
            buttonOk.Size = new Size(80, 23);
            buttonOk.Text = "OK";

            this.AcceptButton = buttonOk;
            this.ClientSize = new Size(300, 100);
            this.Controls.Add(labelName);
            this.Controls.Add(buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "バージョン情報";
        }
    }
}
