/*
 * A tab page for one web part that shows its title, description and style. It is built in one of
 * two ways. From a Type element of the assembly XML, it is an editable page that knows the
 * assembly and type names the generated files need. From values read out of a package, it is a
 * read-only page for display. FileName joins the type name with the style's extension and is the
 * name the manifest and the cabinet list.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace WPManager
{
	public class DWPControl : TabPage
	{   
        /// <summary>
        /// fullAsmName is the assembly full name. The title and the tab text start as the short
        /// type name, and any Style other than SharePoint counts as ASP.NET.
        /// </summary>
        public DWPControl(string fullAsmName, XmlNode node)
		{
			InitializeComponent();

            this.fullasmname = fullAsmName;
            this.fullname = node.Attributes["FullName"].Value;
            this.nspace = node.Attributes["Namespace"].Value;
			this.WebPartTitle = node.Attributes["Name"].Value;
            this.Text = node.Attributes["Name"].Value;
            if (node.Attributes["Style"].Value == "SharePoint")
            {
                this.wpstyle = WebPartStyle.SharePoint;
                labelStyle.Text = "SharePoint Style";
            }
            else
            {
                this.wpstyle = WebPartStyle.AspDotNet;
                labelStyle.Text = "ASP.Net Style";
            }
		}

        /// <summary>
        /// Only the tab text, title, description and style are set; FullAsmName, FullName and
        /// NameSpace stay null.
        /// </summary>
        public DWPControl(string typename, string title, string description, WebPartStyle style)
        {
            InitializeComponent();

            this.Text = typename;
            this.WebPartTitle = title;
            this.WebPartDescription = description;
            this.wpstyle = style;
            if (style == WebPartStyle.SharePoint)
            {
                labelStyle.Text = "SharePoint Style";
            }
            else
            {
                labelStyle.Text = "ASP.Net Style";
            }

            textBoxDes.ReadOnly = true;
            textBoxTitle.ReadOnly = true;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.textBoxDes = new System.Windows.Forms.TextBox();
            this.labelStyle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(52, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "Description:";
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Location = new System.Drawing.Point(99, 14);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(141, 21);
            this.textBoxTitle.TabIndex = 1;
            // 
            // textBoxDes
            // 
            this.textBoxDes.Location = new System.Drawing.Point(99, 46);
            this.textBoxDes.Name = "textBoxDes";
            this.textBoxDes.Size = new System.Drawing.Size(277, 21);
            this.textBoxDes.TabIndex = 1;
            // 
            // labelStyle
            // 
            this.labelStyle.AutoSize = true;
            this.labelStyle.Location = new System.Drawing.Point(247, 14);
            this.labelStyle.Name = "labelStyle";
            this.labelStyle.Size = new System.Drawing.Size(35, 12);
            this.labelStyle.TabIndex = 2;
            this.labelStyle.Text = "Style";
            // 
            // DWPControl
            // 
            this.Controls.Add(this.labelStyle);
            this.Controls.Add(this.textBoxTitle);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxDes);
            this.Name = "DWPControl";
            this.Size = new System.Drawing.Size(384, 80);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxTitle;
        private System.Windows.Forms.TextBox textBoxDes;
        private System.Windows.Forms.Label labelStyle;
        private System.ComponentModel.Container components = null;

        #region Properties
        /// <summary>
        /// The title and description read and write the text boxes directly, so user edits reach
        /// the generated files.
        /// </summary>
        public string WebPartTitle
        {
            get { return textBoxTitle.Text; }
			set { textBoxTitle.Text = value; }
        }
        public string WebPartDescription
        {
            get { return textBoxDes.Text; }
			set { textBoxDes.Text = value; }
        }

        public string FullAsmName
        {
            get { return fullasmname; }
        }
        public string FullName
        {
            get { return fullname;}
        }
        public string NameSpace
        {
            get { return nspace; }
        }
        public WebPartStyle WPStyle
        {
            get { return wpstyle; }
        }
        public string FileName
        {
            get
            {
                // Example: FullName Ns.Clock gives Ns.Clock.dwp for SharePoint style and
                // Ns.Clock.webpart for ASP.NET style.
                if (wpstyle == WebPartStyle.SharePoint)
                {
                    return fullname + ".dwp";
                }
                else
                {
                    return fullname + ".webpart";
                }
            }
        }

        private string fullasmname;
        private string fullname;
        private string nspace;
        private WebPartStyle wpstyle;

        #endregion
    }

    public enum WebPartStyle
    {
        SharePoint = 0,
        AspDotNet = 1,
    }
    public enum FileType
    {
        Assembly = 0,
        Solution = 1,
        Cab = 2,
    }
}
