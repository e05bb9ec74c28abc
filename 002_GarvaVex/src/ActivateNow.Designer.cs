using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarvaVex
{
  public partial class ActivateNow : Form
  {
    private GroupBox groupBox1;
    internal TextBox TextBox1;
    private Button btnCancel;
    private Button btnActivate;
    private Panel panel1;
    private PictureBox pictureBox1;
    private Label label1;

    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (ActivateNow));
      this.groupBox1 = new GroupBox();
      this.TextBox1 = new TextBox();
      this.btnCancel = new Button();
      this.btnActivate = new Button();
      this.panel1 = new Panel();
      this.pictureBox1 = new PictureBox();
      this.label1 = new Label();
      this.groupBox1.SuspendLayout();
      this.panel1.SuspendLayout();
      ((ISupportInitialize) this.pictureBox1).BeginInit();
      this.SuspendLayout();
      this.groupBox1.Controls.Add((Control) this.TextBox1);
      this.groupBox1.Controls.Add((Control) this.btnCancel);
      this.groupBox1.Controls.Add((Control) this.btnActivate);
      this.groupBox1.Location = new Point(144, 58);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new Size(346, 181);
      this.groupBox1.TabIndex = 100;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Enter License Key";
      this.TextBox1.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.TextBox1.Location = new Point(26, 44);
      this.TextBox1.Name = "TextBox1";
      this.TextBox1.Size = new Size(298, 24);
      this.TextBox1.TabIndex = 2;
      this.btnCancel.BackColor = Color.FromArgb(43, 45, 64);
      this.btnCancel.FlatStyle = FlatStyle.Flat;
      this.btnCancel.Font = new Font("Microsoft Sans Serif", 9.75f);
      this.btnCancel.ForeColor = Color.White;
      this.btnCancel.Location = new Point(184, 94);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new Size(72, 34);
      this.btnCancel.TabIndex = 96;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = false;
      this.btnCancel.Click += new System.EventHandler(BtnCancel_Click);
      this.btnActivate.BackColor = Color.FromArgb(43, 45, 64);
      this.btnActivate.FlatStyle = FlatStyle.Flat;
      this.btnActivate.Font = new Font("Microsoft Sans Serif", 9.75f);
      this.btnActivate.ForeColor = Color.White;
      this.btnActivate.Location = new Point(90, 94);
      this.btnActivate.Name = "btnActivate";
      this.btnActivate.Size = new Size(72, 34);
      this.btnActivate.TabIndex = 94;
      this.btnActivate.Text = "Activate";
      this.btnActivate.UseVisualStyleBackColor = false;
      this.btnActivate.Click += new System.EventHandler(BtnActivate_Click);
      this.panel1.BackColor = Color.FromArgb(43, 45, 64);
      this.panel1.Controls.Add((Control) this.pictureBox1);
      this.panel1.Location = new Point(-1, -17);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(119, 296);
      this.panel1.TabIndex = 99;
      this.pictureBox1.Image = (Image) componentResourceManager.GetObject("pictureBox1.Image");
      this.pictureBox1.Location = new Point(18, 63);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new Size(82, 155);
      this.pictureBox1.TabIndex = 68;
      this.pictureBox1.TabStop = false;
      this.label1.AutoSize = true;
      this.label1.Font = new Font("Bauhaus Md BT", 16f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label1.Location = new Point(166, 18);
      this.label1.Name = "label1";
      this.label1.Size = new Size(283, 26);
      this.label1.TabIndex = 101;
      this.label1.Text = "Solmefen NSF to PST Converter";
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.ClientSize = new Size(503, 263);
      this.Controls.Add((Control) this.groupBox1);
      this.Controls.Add((Control) this.panel1);
      this.Controls.Add((Control) this.label1);
      this.Icon = (Icon) componentResourceManager.GetObject("$this.Icon");
      this.ImeMode = ImeMode.Off;
      this.MaximizeBox = false;
      this.MaximumSize = new Size(519, 302);
      this.MinimizeBox = false;
      this.MinimumSize = new Size(519, 302);
      this.Name = nameof (ActivateNow);
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Activate Now";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.panel1.ResumeLayout(false);
      ((ISupportInitialize) this.pictureBox1).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
