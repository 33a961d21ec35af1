/*
 * Runs the tool's main window. The install tab turns a chosen .dll, .cab or .wsp file into tab
 * pages of web part settings, and the install button packages a .dll and then deploys the result.
 * The uninstall tab lists installed parts and removes the checked ones, and the about tab holds an
 * animated picture. Main starts the form only if the server's command-line tool exists. Load must
 * run first, because it sets cabPath and logFileName, which the open, resource, install and
 * uninstall handlers rely on. buttonOpen_Click sets fileType and fullAsmName, which
 * buttonInstall_Click later reads.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.Policy;
using System.Reflection;
using System.Xml;

namespace WPManager
{
	/// <summary>
	/// 主界面
	/// </summary>
	public class WPManageForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		/// <summary>
		/// Set in Load to a WebParts folder beside the executable. The resource and install
		/// handlers make it the process's current directory, so the relative file names used during
		/// packaging resolve inside it.
		/// </summary>
		private string cabPath;//程序当前目录
		/// <summary>
		/// Set in Load to manage.log beside the executable; both install and uninstall pass their
		/// collected text to LogWriter.Log with it.
		/// </summary>
		private string logFileName;//日志文件名
		/// <summary>
		/// Read from the FullName attribute of the assembly info XML when a .dll is opened. It is
		/// handed to each DWPControl and to manifest generation, and a value ending in
		/// PublicKeyToken=null turns off the GAC option.
		/// </summary>
		private string fullAsmName;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TabPage tabPageInstall;
		private System.Windows.Forms.TabControl tabControlDWP;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxOutputIns;
		private System.Windows.Forms.Button buttonInstall;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox textBoxSite;
		private System.Windows.Forms.RadioButton radioButtonAllSite;
		private System.Windows.Forms.RadioButton radioButtonOneSite;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButtonGAC;
		private System.Windows.Forms.RadioButton radioButtonBin;
		private System.Windows.Forms.Button buttonAddRsc;
		private System.Windows.Forms.ListBox listBoxResource;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.TextBox textBoxAssembly;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button buttonDelRsc;
		private System.Windows.Forms.TabPage tabPageDelete;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxOutputDel;
		private System.Windows.Forms.CheckedListBox checkedListBoxWP;
		private System.Windows.Forms.Button buttonSelAll;
		private System.Windows.Forms.Button buttonUnSelAll;
		private System.Windows.Forms.Button buttonRefresh;
		private System.Windows.Forms.Button buttonDel;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageAbout;
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		private System.Windows.Forms.Label labelCopyRight;
		private System.Windows.Forms.LinkLabel linkLabelUrl;
		private System.Windows.Forms.PictureBox pictureBoxEgg;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Chosen by buttonOpen_Click from the file extension; buttonInstall_Click uses it to
		/// decide between building a cab, deploying a cab as is, or adding and deploying a
		/// solution.
		/// </summary>
		private FileType fileType;

		public WPManageForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 释放资源
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 窗体设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WPManageForm));
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tabPageInstall = new System.Windows.Forms.TabPage();
			this.tabControlDWP = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxOutputIns = new System.Windows.Forms.TextBox();
			this.buttonInstall = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxSite = new System.Windows.Forms.TextBox();
			this.radioButtonAllSite = new System.Windows.Forms.RadioButton();
			this.radioButtonOneSite = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonGAC = new System.Windows.Forms.RadioButton();
			this.radioButtonBin = new System.Windows.Forms.RadioButton();
			this.buttonAddRsc = new System.Windows.Forms.Button();
			this.listBoxResource = new System.Windows.Forms.ListBox();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.textBoxAssembly = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.buttonDelRsc = new System.Windows.Forms.Button();
			this.tabPageDelete = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxOutputDel = new System.Windows.Forms.TextBox();
			this.checkedListBoxWP = new System.Windows.Forms.CheckedListBox();
			this.buttonSelAll = new System.Windows.Forms.Button();
			this.buttonUnSelAll = new System.Windows.Forms.Button();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.buttonDel = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageAbout = new System.Windows.Forms.TabPage();
			this.pictureBoxEgg = new System.Windows.Forms.PictureBox();
			this.linkLabelUrl = new System.Windows.Forms.LinkLabel();
			this.labelCopyRight = new System.Windows.Forms.Label();
			this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.tabPageInstall.SuspendLayout();
			this.tabControlDWP.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabPageDelete.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageAbout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxEgg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// tabPageInstall
			// 
			this.tabPageInstall.Controls.Add(this.tabControlDWP);
			this.tabPageInstall.Controls.Add(this.textBoxOutputIns);
			this.tabPageInstall.Controls.Add(this.buttonInstall);
			this.tabPageInstall.Controls.Add(this.groupBox2);
			this.tabPageInstall.Controls.Add(this.groupBox1);
			this.tabPageInstall.Controls.Add(this.buttonAddRsc);
			this.tabPageInstall.Controls.Add(this.listBoxResource);
			this.tabPageInstall.Controls.Add(this.buttonOpen);
			this.tabPageInstall.Controls.Add(this.textBoxAssembly);
			this.tabPageInstall.Controls.Add(this.label6);
			this.tabPageInstall.Controls.Add(this.buttonDelRsc);
			this.tabPageInstall.Location = new System.Drawing.Point(4, 21);
			this.tabPageInstall.Name = "tabPageInstall";
			this.tabPageInstall.Size = new System.Drawing.Size(424, 455);
			this.tabPageInstall.TabIndex = 0;
			this.tabPageInstall.Text = "Install";
			this.tabPageInstall.UseVisualStyleBackColor = true;
			// 
			// tabControlDWP
			// 
			this.tabControlDWP.Controls.Add(this.tabPage1);
			this.tabControlDWP.ItemSize = new System.Drawing.Size(54, 17);
			this.tabControlDWP.Location = new System.Drawing.Point(8, 48);
			this.tabControlDWP.Name = "tabControlDWP";
			this.tabControlDWP.SelectedIndex = 0;
			this.tabControlDWP.Size = new System.Drawing.Size(400, 96);
			this.tabControlDWP.TabIndex = 10;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Location = new System.Drawing.Point(4, 21);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(392, 71);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Cab File";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(124, 32);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(131, 12);
			this.label4.TabIndex = 0;
			this.label4.Text = "Cab File Installation";
			// 
			// textBoxOutputIns
			// 
			this.textBoxOutputIns.Location = new System.Drawing.Point(16, 376);
			this.textBoxOutputIns.Multiline = true;
			this.textBoxOutputIns.Name = "textBoxOutputIns";
			this.textBoxOutputIns.ReadOnly = true;
			this.textBoxOutputIns.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxOutputIns.Size = new System.Drawing.Size(392, 72);
			this.textBoxOutputIns.TabIndex = 9;
			this.textBoxOutputIns.Text = "Output Information";
			// 
			// buttonInstall
			// 
			this.buttonInstall.Enabled = false;
			this.buttonInstall.Location = new System.Drawing.Point(240, 344);
			this.buttonInstall.Name = "buttonInstall";
			this.buttonInstall.Size = new System.Drawing.Size(88, 23);
			this.buttonInstall.TabIndex = 8;
			this.buttonInstall.Text = "Install";
			this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.textBoxSite);
			this.groupBox2.Controls.Add(this.radioButtonAllSite);
			this.groupBox2.Controls.Add(this.radioButtonOneSite);
			this.groupBox2.Location = new System.Drawing.Point(168, 232);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(240, 104);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Deployment Mode";
			// 
			// textBoxSite
			// 
			this.textBoxSite.Enabled = false;
			this.textBoxSite.Location = new System.Drawing.Point(32, 72);
			this.textBoxSite.Name = "textBoxSite";
			this.textBoxSite.Size = new System.Drawing.Size(200, 21);
			this.textBoxSite.TabIndex = 1;
			this.textBoxSite.Text = "http://";
			// 
			// radioButtonAllSite
			// 
			this.radioButtonAllSite.AutoSize = true;
			this.radioButtonAllSite.Checked = true;
			this.radioButtonAllSite.Location = new System.Drawing.Point(16, 16);
			this.radioButtonAllSite.Name = "radioButtonAllSite";
			this.radioButtonAllSite.Size = new System.Drawing.Size(143, 16);
			this.radioButtonAllSite.TabIndex = 0;
			this.radioButtonAllSite.TabStop = true;
			this.radioButtonAllSite.Text = "All Web Applications";
			// 
			// radioButtonOneSite
			// 
			this.radioButtonOneSite.AutoSize = true;
			this.radioButtonOneSite.Location = new System.Drawing.Point(16, 40);
			this.radioButtonOneSite.Name = "radioButtonOneSite";
			this.radioButtonOneSite.Size = new System.Drawing.Size(149, 16);
			this.radioButtonOneSite.TabIndex = 0;
			this.radioButtonOneSite.Text = "Web Application Below";
			this.radioButtonOneSite.CheckedChanged += new System.EventHandler(this.radioButtonOneSite_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonGAC);
			this.groupBox1.Controls.Add(this.radioButtonBin);
			this.groupBox1.Location = new System.Drawing.Point(168, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 72);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Installation Mode";
			// 
			// radioButtonGAC
			// 
			this.radioButtonGAC.Location = new System.Drawing.Point(16, 40);
			this.radioButtonGAC.Name = "radioButtonGAC";
			this.radioButtonGAC.Size = new System.Drawing.Size(160, 24);
			this.radioButtonGAC.TabIndex = 0;
			this.radioButtonGAC.Text = "Global Assembly Cache";
			// 
			// radioButtonBin
			// 
			this.radioButtonBin.Checked = true;
			this.radioButtonBin.Location = new System.Drawing.Point(16, 16);
			this.radioButtonBin.Name = "radioButtonBin";
			this.radioButtonBin.Size = new System.Drawing.Size(160, 24);
			this.radioButtonBin.TabIndex = 0;
			this.radioButtonBin.TabStop = true;
			this.radioButtonBin.Text = "Bin Folder";
			// 
			// buttonAddRsc
			// 
			this.buttonAddRsc.Enabled = false;
			this.buttonAddRsc.Location = new System.Drawing.Point(24, 344);
			this.buttonAddRsc.Name = "buttonAddRsc";
			this.buttonAddRsc.Size = new System.Drawing.Size(56, 23);
			this.buttonAddRsc.TabIndex = 5;
			this.buttonAddRsc.Text = "Add";
			this.buttonAddRsc.Click += new System.EventHandler(this.buttonAddRsc_Click);
			// 
			// listBoxResource
			// 
			this.listBoxResource.ItemHeight = 12;
			this.listBoxResource.Location = new System.Drawing.Point(16, 176);
			this.listBoxResource.Name = "listBoxResource";
			this.listBoxResource.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxResource.Size = new System.Drawing.Size(144, 160);
			this.listBoxResource.TabIndex = 4;
			// 
			// buttonOpen
			// 
			this.buttonOpen.Location = new System.Drawing.Point(336, 16);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(75, 23);
			this.buttonOpen.TabIndex = 1;
			this.buttonOpen.Text = "Browse...";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// textBoxAssembly
			// 
			this.textBoxAssembly.Location = new System.Drawing.Point(8, 16);
			this.textBoxAssembly.Name = "textBoxAssembly";
			this.textBoxAssembly.ReadOnly = true;
			this.textBoxAssembly.Size = new System.Drawing.Size(328, 21);
			this.textBoxAssembly.TabIndex = 0;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(16, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(95, 12);
			this.label6.TabIndex = 2;
			this.label6.Text = "Resource Files:";
			// 
			// buttonDelRsc
			// 
			this.buttonDelRsc.Enabled = false;
			this.buttonDelRsc.Location = new System.Drawing.Point(80, 344);
			this.buttonDelRsc.Name = "buttonDelRsc";
			this.buttonDelRsc.Size = new System.Drawing.Size(56, 23);
			this.buttonDelRsc.TabIndex = 5;
			this.buttonDelRsc.Text = "Remove";
			this.buttonDelRsc.Click += new System.EventHandler(this.buttonDelRsc_Click);
			// 
			// tabPageDelete
			// 
			this.tabPageDelete.Controls.Add(this.label7);
			this.tabPageDelete.Controls.Add(this.textBoxOutputDel);
			this.tabPageDelete.Controls.Add(this.checkedListBoxWP);
			this.tabPageDelete.Controls.Add(this.buttonSelAll);
			this.tabPageDelete.Controls.Add(this.buttonUnSelAll);
			this.tabPageDelete.Controls.Add(this.buttonRefresh);
			this.tabPageDelete.Controls.Add(this.buttonDel);
			this.tabPageDelete.Location = new System.Drawing.Point(4, 21);
			this.tabPageDelete.Name = "tabPageDelete";
			this.tabPageDelete.Size = new System.Drawing.Size(424, 455);
			this.tabPageDelete.TabIndex = 1;
			this.tabPageDelete.Text = "Uninstall";
			this.tabPageDelete.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(8, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(125, 12);
			this.label7.TabIndex = 11;
			this.label7.Text = "Installed Web Parts:";
			// 
			// textBoxOutputDel
			// 
			this.textBoxOutputDel.Location = new System.Drawing.Point(16, 344);
			this.textBoxOutputDel.Multiline = true;
			this.textBoxOutputDel.Name = "textBoxOutputDel";
			this.textBoxOutputDel.ReadOnly = true;
			this.textBoxOutputDel.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxOutputDel.Size = new System.Drawing.Size(392, 72);
			this.textBoxOutputDel.TabIndex = 10;
			this.textBoxOutputDel.Text = "Output Information";
			// 
			// checkedListBoxWP
			// 
			this.checkedListBoxWP.CheckOnClick = true;
			this.checkedListBoxWP.Location = new System.Drawing.Point(8, 32);
			this.checkedListBoxWP.Name = "checkedListBoxWP";
			this.checkedListBoxWP.Size = new System.Drawing.Size(408, 244);
			this.checkedListBoxWP.TabIndex = 1;
			// 
			// buttonSelAll
			// 
			this.buttonSelAll.Location = new System.Drawing.Point(145, 296);
			this.buttonSelAll.Name = "buttonSelAll";
			this.buttonSelAll.Size = new System.Drawing.Size(56, 23);
			this.buttonSelAll.TabIndex = 2;
			this.buttonSelAll.Text = "Sel All";
			this.buttonSelAll.Click += new System.EventHandler(this.buttonSelAll_Click);
			// 
			// buttonUnSelAll
			// 
			this.buttonUnSelAll.Location = new System.Drawing.Point(201, 296);
			this.buttonUnSelAll.Name = "buttonUnSelAll";
			this.buttonUnSelAll.Size = new System.Drawing.Size(69, 23);
			this.buttonUnSelAll.TabIndex = 3;
			this.buttonUnSelAll.Text = "Sel None";
			this.buttonUnSelAll.Click += new System.EventHandler(this.buttonUnSelAll_Click);
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.Location = new System.Drawing.Point(48, 296);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(64, 23);
			this.buttonRefresh.TabIndex = 0;
			this.buttonRefresh.Text = "Refresh";
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// buttonDel
			// 
			this.buttonDel.Location = new System.Drawing.Point(296, 296);
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.Size = new System.Drawing.Size(75, 23);
			this.buttonDel.TabIndex = 4;
			this.buttonDel.Text = "Uninstall";
			this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageInstall);
			this.tabControl.Controls.Add(this.tabPageDelete);
			this.tabControl.Controls.Add(this.tabPageAbout);
			this.tabControl.ItemSize = new System.Drawing.Size(48, 17);
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(432, 480);
			this.tabControl.TabIndex = 6;
			// 
			// tabPageAbout
			// 
			this.tabPageAbout.Controls.Add(this.pictureBoxEgg);
			this.tabPageAbout.Controls.Add(this.linkLabelUrl);
			this.tabPageAbout.Controls.Add(this.labelCopyRight);
			this.tabPageAbout.Controls.Add(this.pictureBoxLogo);
			this.tabPageAbout.Location = new System.Drawing.Point(4, 21);
			this.tabPageAbout.Name = "tabPageAbout";
			this.tabPageAbout.Size = new System.Drawing.Size(424, 455);
			this.tabPageAbout.TabIndex = 2;
			this.tabPageAbout.Text = "About";
			this.tabPageAbout.UseVisualStyleBackColor = true;
			// 
			// pictureBoxEgg
			// 
			this.pictureBoxEgg.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxEgg.Image")));
			this.pictureBoxEgg.Location = new System.Drawing.Point(310, 336);
			this.pictureBoxEgg.Name = "pictureBoxEgg";
			this.pictureBoxEgg.Size = new System.Drawing.Size(110, 110);
			this.pictureBoxEgg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxEgg.TabIndex = 3;
			this.pictureBoxEgg.TabStop = false;
			this.pictureBoxEgg.Visible = false;
			this.pictureBoxEgg.Click += new System.EventHandler(this.pictureBoxEgg_Click);
			// 
			// linkLabelUrl
			// 
			this.linkLabelUrl.AutoSize = true;
			this.linkLabelUrl.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.linkLabelUrl.Location = new System.Drawing.Point(151, 248);
			this.linkLabelUrl.Name = "linkLabelUrl";
			this.linkLabelUrl.Size = new System.Drawing.Size(127, 14);
			this.linkLabelUrl.TabIndex = 2;
			this.linkLabelUrl.TabStop = true;
			this.linkLabelUrl.Text = "www.ZenvoRix.example";
			this.linkLabelUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelUrl_LinkClicked);
			// 
			// labelCopyRight
			// 
			this.labelCopyRight.Font = new System.Drawing.Font("Verdana", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelCopyRight.Location = new System.Drawing.Point(130, 160);
			this.labelCopyRight.Name = "labelCopyRight";
			this.labelCopyRight.Size = new System.Drawing.Size(164, 64);
			this.labelCopyRight.TabIndex = 1;
			this.labelCopyRight.Text = "label1";
			this.labelCopyRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxLogo
			// 
			this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
			this.pictureBoxLogo.Location = new System.Drawing.Point(100, 72);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(225, 57);
			this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			this.pictureBoxLogo.DoubleClick += new System.EventHandler(this.pictureBoxLogo_DoubleClick);
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// WPManageForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(432, 475);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "WPManageForm";
			this.Text = "Web Part Manager 2007 - ZenvoRix";
			this.Load += new System.EventHandler(this.WPManageForm_Load);
			this.tabPageInstall.ResumeLayout(false);
			this.tabPageInstall.PerformLayout();
			this.tabControlDWP.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.tabPageDelete.ResumeLayout(false);
			this.tabPageDelete.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPageAbout.ResumeLayout(false);
			this.tabPageAbout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxEgg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
            // Builds the expected path of the admin command-line tool from the Program Files
            // environment variable; if no file is there, a message is shown and the form never
            // opens.
            string stsadmPath = System.Environment.GetEnvironmentVariable("programfiles") + "\\Common Files\\Microsoft Shared\\web server extensions\\12\\BIN\\stsadm.exe";
			System.IO.FileInfo file=new System.IO.FileInfo(stsadmPath);
			if(!file.Exists)
			{
				MessageBox.Show("Cannot Find WSSv3 or MOSS Environment.");
				return;
			}
			Application.Run(new WPManageForm());
		}

		/// <summary>
		/// 刷新Web Part列表
		/// </summary>
		private void RefreshWPList()
		{
			// The listing runs on a separate thread so the caller does not wait for the command to
			// finish; Sleep(0) only gives up the rest of the current time slice.
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(GetWPLists));
			thread.Start();
			System.Threading.Thread.Sleep(0);
		}

		/// <summary>
		/// 获取Web Part列表
		/// </summary>
		private void GetWPLists()
		{
			string wplist,err;
			Stsadm.ListWebParts(out wplist,out err);
			// Each newline-separated line of the listing becomes one checkable entry; a listing
			// that ends with a newline also yields an empty last entry.
			string[] items=wplist.Split('\n');
			// The list belongs to the window's thread, so the entries are filled in there; a window
			// already closed gets none.
			if(!this.IsHandleCreated)
			{
				return;
			}
			this.BeginInvoke(new MethodInvoker(delegate
			{
				// Clearing first means repeated refreshes replace the list instead of stacking copies
				// of the same entries.
				checkedListBoxWP.Items.Clear();
				for(int i=0;i<items.Length;i++)
				{
					checkedListBoxWP.Items.Add(items[i]);
				}
			}));
		}

		private void buttonRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshWPList();
		}

		/// <summary>
		/// 全选
		/// </summary>
		private void buttonSelAll_Click(object sender, System.EventArgs e)
		{
			// Checks are set by index, which updates CheckedItems, the collection buttonDel_Click
			// reads.
			for(int i=0;i<checkedListBoxWP.Items.Count;i++)
			{
				checkedListBoxWP.SetItemChecked(i,true);
			}
		}

		/// <summary>
		/// 全不选
		/// </summary>
		private void buttonUnSelAll_Click(object sender, System.EventArgs e)
		{
			for(int i=0;i<checkedListBoxWP.Items.Count;i++)
			{
				checkedListBoxWP.SetItemChecked(i,false);
			}
		}

		/// <summary>
		/// 删除Web Part
		/// </summary>
		private void buttonDel_Click(object sender, System.EventArgs e)
		{
			//判断是否选择了Web Part
			if(checkedListBoxWP.CheckedItems.Count==0)
			{
				MessageBox.Show("Please select the web parts to uninstall.");
				return;
			}

			textBoxOutputDel.Text="";
			string log="";
			bool bFailed=false;
			foreach(object item in checkedListBoxWP.CheckedItems)
			{
				string strItem=item.ToString();
				int commaIndex=strItem.IndexOf(",");
				string wpInfo=commaIndex>=0?strItem.Substring(0,commaIndex):strItem;
				string msg="Uninstalling "+wpInfo+"......";
				log+=msg;
				textBoxOutputDel.Text+=msg;
				Utility.GotoEnd(this.textBoxOutputDel);
				
				string output,err;
				int ret=Stsadm.DeleteWebPart(strItem,out output,out err);
				// A nonzero return code sets bFailed and puts the error text into the log instead
				// of the output. The loop still goes on with the remaining checked entries.
				if(ret!=0)
				{
					bFailed=true;
					log+=err;
				}
				else
				{
					log+=output;
				}
				this.textBoxOutputDel.Text+=output+"\r\n";
				Utility.GotoEnd(this.textBoxOutputDel);
				
			}
			// bFailed is checked only after the loop, so the incomplete-uninstall notice appears
			// once however many entries returned nonzero.
			if(bFailed)
			{
				string failureMsg="\r\nUninstallation was not successful completely.";
				log+=failureMsg;
				textBoxOutputDel.Text+=failureMsg;
				Utility.GotoEnd(this.textBoxOutputDel);
			}
			// The list is refreshed and the collected text logged whether or not every uninstall
			// returned 0.
			RefreshWPList();
			LogWriter.Log(logFileName,log);
		}

		private void radioButtonOneSite_CheckedChanged(object sender, System.EventArgs e)
		{
			// The URL box is editable only while the single-web-application option is chosen.
			this.textBoxSite.Enabled=this.radioButtonOneSite.Checked;
		}

		/// <summary>
		/// 添加资源文件
		/// </summary>
		private void buttonAddRsc_Click(object sender, System.EventArgs e)
		{
			this.openFileDialog1.Multiselect=true;
			this.openFileDialog1.Filter="All Files(*.*)|*.*";
			if(this.openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				string[] files=this.openFileDialog1.FileNames;
				// Each Resource keeps the full source path and the bare file name; at install time
				// each source is copied to that bare name inside the working folder.
				Directory.SetCurrentDirectory(this.cabPath);
				for(int i=0;i<files.Length;i++)
				{	
					string name=Path.GetFileName(files[i]);
					this.listBoxResource.Items.Add(new Resource(files[i],name));
				}
			}
		}

		/// <summary>
		/// 删除资源文件
		/// </summary>
		private void buttonDelRsc_Click(object sender, System.EventArgs e)
		{
			int count=this.listBoxResource.Items.Count;
			Directory.SetCurrentDirectory(this.cabPath);
			// Walking backwards keeps the indexes still to be visited valid after RemoveAt. For
			// example, with four items where 1 and 2 are selected, removing 2 first leaves item 1
			// at index 1.
			for(int i=count-1;i>-1;i--)
			{
				if(this.listBoxResource.SelectedItems.Contains(this.listBoxResource.Items[i]))
				{
					this.listBoxResource.Items.RemoveAt(i);
				}
			}
		}

		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			this.openFileDialog1.Multiselect=false;
            this.openFileDialog1.Filter = "Assembly File(*.dll)|*.dll|Cab File(*.cab)|*.cab|Solution File(*.wsp)|*.wsp";
			
			if(this.openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				this.textBoxAssembly.Text=this.openFileDialog1.FileName;
				// Opening a file resets the resource list, the per-part tab pages and the output
				// box, so nothing from the previous file carries into the next install.
				this.listBoxResource.Items.Clear();
				this.tabControlDWP.TabPages.Clear();
                this.textBoxOutputIns.Text = "Output Information";

				if(this.openFileDialog1.FileName.ToLower().EndsWith(".dll"))
				{
					this.fileType=FileType.Assembly;
					string asmInfo;
					AppDomain ad=null;
					AssemblyLoader al;
					try
					{
						// The assembly is inspected through a loader created in a separate
						// AppDomain, which is unloaded afterwards. Any exception is reported as an
						// invalid assembly and disables the resource and install buttons.
						ad=AppDomain.CreateDomain("GetAsmInfo");
						al = Loader.GetLoader(ad);
						asmInfo=al.GetAssemblyInfo(this.openFileDialog1.FileName);
						al=null;
						AppDomain.Unload(ad);
					}
					catch
					{
						if(ad!=null)
						{
							AppDomain.Unload(ad);
						}
						MessageBox.Show("Invalid Assembly File.");
						buttonAddRsc.Enabled=false;
						buttonDelRsc.Enabled=false;
						buttonInstall.Enabled=false;
						return;
					}
					// The first element of the info XML carries FullName, and each of its child
					// nodes becomes one DWPControl tab page; no children means no web parts, and
					// the buttons are disabled.
					XmlDocument doc=new XmlDocument();
					doc.LoadXml(asmInfo);
					this.fullAsmName=doc.FirstChild.Attributes["FullName"].Value;
					foreach(XmlNode wp in doc.FirstChild.ChildNodes)
					{
						DWPControl page=new DWPControl(this.fullAsmName,wp);
						this.tabControlDWP.TabPages.Add(page);
					}
					if(this.tabControlDWP.TabPages.Count==0)
					{
						MessageBox.Show("There's no Web Part in the Assembly File.");
						buttonAddRsc.Enabled=false;
						buttonDelRsc.Enabled=false;
						buttonInstall.Enabled=false;
						return;
					}
					else
					{
						// An unsigned assembly's full name ends with PublicKeyToken=null, so only
						// the bin folder option is offered for it.
						if(this.fullAsmName.EndsWith("PublicKeyToken=null"))
						{
							this.radioButtonGAC.Enabled=false;
							this.radioButtonBin.Checked=true;
						}
						else
						{
							this.radioButtonGAC.Enabled=true;
						}
						buttonAddRsc.Enabled=true;
						buttonDelRsc.Enabled=true;
						buttonInstall.Enabled=true;
						this.radioButtonBin.Enabled=true;
					}

				}
				else if(this.openFileDialog1.FileName.ToLower().EndsWith(".cab"))
				{
					this.fileType=FileType.Cab;
					this.tabControlDWP.TabPages.Clear();
					// ExtractFromCab fills tabControlDWP itself. Resource editing is turned off
					// because the cab is deployed exactly as it was opened.
					if(ExtractFile.ExtractFromCab(this.openFileDialog1.FileName,this.cabPath,this.tabControlDWP))
					{
						if(this.tabControlDWP.TabPages.Count>0)
						{
							this.buttonInstall.Enabled=true;
							this.buttonAddRsc.Enabled=false;
							this.buttonDelRsc.Enabled=false;
							this.radioButtonGAC.Enabled=true;
							this.radioButtonBin.Enabled=true;
						}
						else
						{
							MessageBox.Show("There's no Web Part in the Cab File.");
						}
					}

				}
				else
				{
					// Any other extension is treated as a solution. Both location options are
					// disabled because the solution path never uses the GAC or bin choice.
					this.fileType=FileType.Solution;
					this.tabControlDWP.TabPages.Clear();
					if(ExtractFile.ExtractFromSolution(this.openFileDialog1.FileName,this.cabPath,this.tabControlDWP))
					{
						if(this.tabControlDWP.TabPages.Count>0)
						{
							this.buttonInstall.Enabled=true;
							this.buttonAddRsc.Enabled=false;
							this.buttonDelRsc.Enabled=false;
							this.radioButtonGAC.Enabled=false;
							this.radioButtonBin.Enabled=false;
						}
						else
						{
							MessageBox.Show("There's no Web Part File in the Solution File.");
						}
					}
				}
			}
		}

		private void WPManageForm_Load(object sender, System.EventArgs e)
		{
			this.toolTip1=new System.Windows.Forms.ToolTip();
			this.toolTip1.SetToolTip(this.buttonAddRsc, "Add resource file for the Web Part");
			this.toolTip1.SetToolTip(this.buttonDel, "Uninstall selected Web Parts");
			this.toolTip1.SetToolTip(this.buttonDelRsc, "Remove selected resource files");
			this.toolTip1.SetToolTip(this.buttonInstall, "Install Web Part");
			this.toolTip1.SetToolTip(this.buttonOpen, "Open Web Part File");
			this.toolTip1.SetToolTip(this.buttonRefresh, "Refresh the List");
			this.toolTip1.SetToolTip(this.radioButtonAllSite, "Install to all web applications");
			this.toolTip1.SetToolTip(this.radioButtonBin, "Install to bin folder of the web application");
			this.toolTip1.SetToolTip(this.radioButtonGAC, "Install to Global Assembly Cache(GAC)");
			this.toolTip1.SetToolTip(this.radioButtonOneSite, "Install to one web application");

			// The uninstall list fills in the background while the rest of Load sets the working
			// folder and the log path.
			RefreshWPList();
			// The folder is created when missing, because later handlers set it as the current
			// directory.
			this.cabPath=Path.GetDirectoryName(Application.ExecutablePath)+"\\WebParts";
			if(!Directory.Exists(this.cabPath))
			{
				Directory.CreateDirectory(this.cabPath);
			}
			this.logFileName=Path.GetDirectoryName(Application.ExecutablePath)+"\\manage.log";
			this.tabControlDWP.TabPages.Clear();
			this.labelCopyRight.Text="WPManager 2007\r\nVersion 3.0\r\nCopyright©2007 by\r\nZenvoRix";	
			Utility.Egg(this);

		}

		private void buttonInstall_Click(object sender, System.EventArgs e)
		{
			if(this.tabControlDWP.TabPages.Count==0)
			{
				MessageBox.Show("Please open a file contains Web Parts");
				return;
			}
			this.textBoxOutputIns.Text="Installation Start......";
			Utility.GotoEnd(this.textBoxOutputIns);
			try
			{
				string cab="";
				string path="";
				ArrayList nsArrayList=new ArrayList();
				if(fileType==FileType.Assembly)
				{
					// For a .dll, a folder named after the assembly is made under cabPath, e.g.
					// WebParts\MyParts for MyParts.dll. One web part file is written per tab, and
					// the assembly and resources are copied in. Then the manifest and the cab are
					// generated, and the cab is copied up into cabPath.
					path=System.IO.Path.GetFileNameWithoutExtension(this.textBoxAssembly.Text);
					System.IO.Directory.SetCurrentDirectory(this.cabPath);
					System.IO.Directory.CreateDirectory(path);
					System.IO.Directory.SetCurrentDirectory(path);
					this.textBoxOutputIns.Text+="\r\nGenerate Web Part File......";
					Utility.GotoEnd(this.textBoxOutputIns);
					foreach(DWPControl control in this.tabControlDWP.TabPages)
					{
						if(control.WPStyle==WebPartStyle.SharePoint)
						{
							GenerateFile.GenerateDwp(control);
						}
						else
						{
							GenerateFile.GenerateWebpart(control);
						}
						// Namespaces are collected without duplicates for the manifest, so two
						// parts in one namespace add it only once.
						if(!nsArrayList.Contains(control.NameSpace))
						{
							nsArrayList.Add(control.NameSpace);
						}
					}
					System.IO.File.Copy(this.textBoxAssembly.Text,path+".dll",true);
					int count=this.listBoxResource.Items.Count;
					for(int i=0;i<count;i++)
					{
						Resource aRes=(Resource)this.listBoxResource.Items[i];
						System.IO.File.Copy(aRes.filename,aRes.name,true);
					}
					this.textBoxOutputIns.Text+="\r\nGenerate Manifest.xml......";
					Utility.GotoEnd(this.textBoxOutputIns);
					GenerateFile.GenerateManifest(this.fullAsmName,path,nsArrayList,this.listBoxResource,this.tabControlDWP.TabPages);
					this.textBoxOutputIns.Text+="\r\nMaking Cab......";
					Utility.GotoEnd(this.textBoxOutputIns);
					cab=path+".cab";
					GenerateFile.GenerateCab(path,this.tabControlDWP.TabPages,this.listBoxResource);
					System.IO.File.Copy(cab,this.cabPath+"\\"+cab,true);
					// The current directory is moved back to cabPath so the working folder is not
					// the current directory while it is deleted recursively.
					System.IO.Directory.SetCurrentDirectory(this.cabPath);
					System.IO.Directory.Delete(path,true);
				}
				else
				{
					// A cab or solution is deployed straight from the path the user opened.
					cab=this.textBoxAssembly.Text;
				}
				string msg="\r\nDeploy "+Path.GetFileName(cab)+" to ";
                if (fileType != FileType.Solution)
                {
                    if (this.radioButtonGAC.Checked)
                        msg += "GAC, ";
                    else
                        msg += "Bin, ";
                }
                if (this.radioButtonAllSite.Checked)
                    msg += "All Web Applications...";
                else
                    msg += this.textBoxSite.Text + "...";
                this.textBoxOutputIns.Text += msg;
                Utility.GotoEnd(textBoxOutputIns);

                int ret;
                string err;
                bool bSkipped = false;
                // Cab and assembly both go through AddWebPartByCab. A solution is first added and
                // is deployed only if adding returned 0, and bSkipped records that adding failed so
                // that no rollback is tried.
                if (fileType == FileType.Cab || fileType == FileType.Assembly)
                    ret = Stsadm.AddWebPartByCab(cab, this.radioButtonGAC.Checked, this.radioButtonOneSite.Checked, this.textBoxSite.Text, out msg, out err);
                else
                {
                    this.textBoxOutputIns.Text += "\r\nInstall Solution...";
                    Utility.GotoEnd(this.textBoxOutputIns);
                    ret = Stsadm.AddSolution(cab, out msg, out err);

                    if (ret == 0)
                    {
                        this.textBoxOutputIns.Text += msg;
                        this.textBoxOutputIns.Text += "\r\nDeploy Solution...";
                        Utility.GotoEnd(this.textBoxOutputIns);
                        ret = Stsadm.DeploySolution(Path.GetFileName(cab), this.radioButtonAllSite.Checked, this.textBoxSite.Text, out msg, out err);
                    }
                    else
                    {
                        bSkipped = true;
                    }
                }

                if (ret == 0)
                {
                    this.textBoxOutputIns.Text += msg;
                    Utility.GotoEnd(textBoxOutputIns);
                }
                else
                {
                    this.textBoxOutputIns.Text += "\r\n" + err;
                    Utility.GotoEnd(textBoxOutputIns);

                    // Rollback deletes the solution only when it was added but its deployment
                    // returned nonzero.
                    if (!bSkipped && fileType == FileType.Solution)
                    {
                        this.textBoxOutputIns.Text += "\r\nRoll back operation...";
                        Utility.GotoEnd(this.textBoxOutputIns);
                        string s1, s2;
                        Stsadm.DeleteSolution(Path.GetFileName(cab), out s1, out s2);
                    }
                }

                if (ret == 0)
                {
                    // An IIS reset follows only a successful solution deploy or a GAC install; bin
                    // installs skip it.
                    if (fileType == FileType.Solution || this.radioButtonGAC.Checked)
                    {
                        this.textBoxOutputIns.Text += "\r\nReset IIS...";
                        Utility.GotoEnd(this.textBoxOutputIns);
                        Utility.IISReset();
                    }
                }

                if (ret == 0)
                    this.textBoxOutputIns.Text += "\r\nWeb Part Installation Succeed.";
                else
                    this.textBoxOutputIns.Text += "\r\nInstallation Failed.";
                Utility.GotoEnd(this.textBoxOutputIns);
                RefreshWPList();
                // Only this path writes the log; an exception shows its message in the output box,
                // and nothing is logged for that run.
                LogWriter.Log(this.logFileName, this.textBoxOutputIns.Text);
			}
			catch(Exception ex)
			{
				this.textBoxOutputIns.Text+="\r\n";
				this.textBoxOutputIns.Text+=ex.Message;
				this.textBoxOutputIns.Text+="\r\nInstallation was interrupted.";
				Utility.GotoEnd(this.textBoxOutputIns);
			}
		}

		private void linkLabelUrl_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The link target is assigned on each click and then started as a process, which opens
			// it with the shell's default handler.
			this.linkLabelUrl.Links[0].LinkData="http://www.ZenvoRix.example";
			System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
		}

		private void pictureBoxLogo_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking the logo toggles the hidden picture and stops its animation if it is
			// running.
			this.pictureBoxEgg.Visible=!this.pictureBoxEgg.Visible;
			if(this.timer1.Enabled)
			{
				this.timer1.Stop();
			}
		}

		/// <summary>
		/// Direction of the picture's movement; timer1_Tick flips it when the picture reaches
		/// either edge.
		/// </summary>
		private bool bGoLeft=true;
		private void pictureBoxEgg_Click(object sender, System.EventArgs e)
		{
			if(this.timer1.Enabled)
			{
				this.timer1.Stop();
			}
			else
			{
				this.timer1.Start();
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Each 200 ms tick moves the picture 20 pixels and turns its image a quarter turn. For
			// example, going left from Left 310, it reaches 10 after 15 ticks and then moves right
			// until Left is back at 310.
			Image img=this.pictureBoxEgg.Image;
			if(this.bGoLeft)
			{
				this.pictureBoxEgg.Left-=20;
				img.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			else
			{
				this.pictureBoxEgg.Left+=20;
				img.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			// RotateFlip changes the image in place, so assigning the image back makes the box
			// show the rotated bitmap.
			this.pictureBoxEgg.Image=img;
			
			if(this.pictureBoxEgg.Left<=10)
			{
				this.bGoLeft=false;
			}
			else if(this.pictureBoxEgg.Left>=310)
			{
				this.bGoLeft=true;
			}
		}
	}
}
