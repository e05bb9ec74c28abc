/*
 * Drives license activation from a dialog. Each click starts a worker thread for either
 * hardware-ID activation or, once the serial box is visible, serial activation. While the blocking
 * licensing call runs, the worker sends every UI change back through Invoke. An "OK" result shows
 * a message and restarts the application. A result starting with "error|" opens an OfflineLicense
 * dialog owned by this form. Any other hardware-ID result reveals the serial box, so the next
 * click takes the serial path.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using TreeksLicensingLibrary2.EasyIntegration;

namespace GarvaVex
{
  public partial class ActivateNow : Form
  {
    /// <summary>
    /// One licensing client, built from an embedded resource and a key string, is shared by both
    /// activation paths.
    /// </summary>
    private TLLInterface lp = new TLLInterface(Properties.Resources.NsfToPst, "LICENSE_KEY_PLACEHOLDER");
    private IContainer components = (IContainer) null;

    public ActivateNow() => this.InitializeComponent();

    private void Button2_Click(object sender, EventArgs e) => Process.Start("http://www.SolmeFen.example/buy-nsf-to-pst-converter.html");

    private void Button3_Click(object sender, EventArgs e)
    {
      // The visibility of TextBox1 is the only state that picks the path: hidden means hardware-ID
      // activation, visible means serial activation.
      if (this.TextBox1.Visible)
        this.AsyncActivateSerial();
      else
        this.AsyncActivateHWID();
    }

    private void AsyncActivateHWID()
    {
      Thread thread = new Thread(new ThreadStart(this.ActivateHWID));
      // TrySetApartmentState returns false instead of throwing if the STA state cannot be applied
      // before Start.
      thread.TrySetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    private void ActivateHWID()
    {
      this.Invoke((Delegate) new MethodInvoker(() =>
      {
        this.btnActivate.Enabled = false;
        this.UseWaitCursor = true;
      }));
      // This call blocks on the worker thread, which keeps the form's message loop free while it
      // waits.
      string result = this.lp.ActivateHWID();
      if (result == "OK")
      {
        this.Invoke((Delegate) new MethodInvoker(() => MessageBox.Show((IWin32Window) this, "Your license was successfully activated.Application will restart Now.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk)));
        Application.Restart();
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
      else if (result.StartsWith("error|"))
      {
        this.Invoke((Delegate) new MethodInvoker(() =>
        {
          OfflineLicense newfrm = new OfflineLicense();
          newfrm.Owner = (Form) this;
          if (newfrm.ShowDialog() == DialogResult.OK)
          {
            this.DialogResult = DialogResult.OK;
            this.Close();
          }
          this.UseWaitCursor = false;
          this.btnActivate.Enabled = true;
        }));
      }
      else
      {
        this.Invoke((Delegate) new MethodInvoker(() =>
        {
          this.UseWaitCursor = false;
          this.btnActivate.Enabled = true;
        }));
        // This runs on the worker thread, so InvokeRequired is normally true and the box is shown
        // through Invoke.
        if (!this.InvokeRequired)
          this.SetSerialTextBoxVisible();
        else
          this.Invoke((Delegate) new MethodInvoker(this.SetSerialTextBoxVisible));
      }
    }

    private void AsyncActivateSerial()
    {
      Thread thread = new Thread(new ThreadStart(this.ActivateSerial));
      thread.TrySetApartmentState(ApartmentState.STA);
      thread.Start();
      // The box is hidden right after the worker starts, so after a failed serial attempt the next
      // click goes back to the hardware-ID path.
      this.TextBox1.Visible = false;
    }

    private void ActivateSerial()
    {
      this.Invoke((Delegate) new MethodInvoker(() =>
      {
        this.btnActivate.Enabled = false;
        this.UseWaitCursor = true;
      }));
      // Only the entered serial is passed; the three other arguments are empty strings.
      string strRes = this.lp.ActivateSerial(this.TextBox1.Text, "", "", "");
      if (strRes == "OK")
      {
        this.Invoke((Delegate) new MethodInvoker(() => MessageBox.Show((IWin32Window) this, "Your license was successfully activated.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk)));
        Application.Restart();
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
      else if (strRes.StartsWith("error|"))
      {
        // The offline form is created here on the worker thread, but ShowDialog runs inside
        // Invoke, so the dialog itself runs on the UI thread.
        OfflineLicense newfrm = new OfflineLicense();
        newfrm.Owner = (Form) this;
        this.Invoke((Delegate) new MethodInvoker(() =>
        {
          if (newfrm.ShowDialog() == DialogResult.OK)
          {
            this.DialogResult = DialogResult.OK;
            this.Close();
          }
          this.UseWaitCursor = false;
          this.btnActivate.Enabled = true;
          // The entered serial is cleared whether or not offline activation succeeded.
          this.TextBox1.Text = "";
        }));
      }
      else
        this.Invoke((Delegate) new MethodInvoker(() =>
        {
          MessageBox.Show((IWin32Window) this, "We were unable to activate your license: " + strRes, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
          this.UseWaitCursor = false;
          this.btnActivate.Enabled = true;
          this.TextBox1.Text = "";
        }));
    }

    private void SetSerialTextBoxVisible()
    {
      this.TextBox1.Visible = true;
      this.TextBox1.Focus();
    }

    private void BtnActivate_Click(object sender, EventArgs e)
    {
      if (this.TextBox1.Visible)
        this.AsyncActivateSerial();
      else
        this.AsyncActivateHWID();
    }

    private void BtnCancel_Click(object sender, EventArgs e) => this.Close();

    protected override void Dispose(bool disposing)
    {
      // The designer's components container is disposed only on an explicit Dispose, not from the
      // finalizer path.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }
  }
}
