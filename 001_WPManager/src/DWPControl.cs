/*
 * A tab page that shows one web part's title, description and style, and holds the type and
 * assembly names needed to write its definition file. One constructor builds it from a Type node
 * of the AssemblyLoader XML, with editable text boxes. The other builds it from values read out of
 * an existing package and makes the boxes read-only.
 */
#region

using System.Drawing;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace WPManager
{
    public enum WebPartStyle
    {
        SharePoint,
        AspDotNet
    }

    public class DWPControl : TabPage
    {
        #region Controls

        private Label label1;
        private Label label2;
        private Label labelStyle;
        private TextBox textBoxDes;
        private TextBox textBoxTitle;

        #endregion

        private string fullasmname;
        private string fullname;
        private string nspace;
        private WebPartStyle wpstyle;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The node must carry FullName, Namespace, Name and Style attributes, and any Style other
        /// than SharePoint counts as ASP.NET. The short Name serves as both the tab caption and the
        /// starting title.
        /// </summary>
        public DWPControl(string fullAsmName, XmlNode node)
        {
            InitializeComponent();
            fullasmname = fullAsmName;
            fullname = node.Attributes["FullName"].Value;
            nspace = node.Attributes["Namespace"].Value;
            WebPartTitle = node.Attributes["Name"].Value;
            Text = node.Attributes["Name"].Value;
            if (node.Attributes["Style"].Value == "SharePoint")
            {
                wpstyle = WebPartStyle.SharePoint;
                labelStyle.Text = "SharePoint风格";
            }
            else
            {
                wpstyle = WebPartStyle.AspDotNet;
                labelStyle.Text = "Asp.Net风格";
            }
        }

        /// <summary>
        /// This constructor leaves FullAsmName, FullName and NameSpace null and sets the tab
        /// caption to the type name.
        /// </summary>
        public DWPControl(string typename, string title, string description, WebPartStyle style)
        {
            InitializeComponent();
            Text = typename;
            WebPartTitle = title;
            WebPartDescription = description;
            wpstyle = style;
            if (style == WebPartStyle.SharePoint)
                labelStyle.Text = "SharePoint风格";
            else
                labelStyle.Text = "Asp.Net风格";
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
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "标题:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "描述:";
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Location = new System.Drawing.Point(64, 14);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(176, 21);
            this.textBoxTitle.TabIndex = 1;
            // 
            // textBoxDes
            // 
            this.textBoxDes.Location = new System.Drawing.Point(64, 46);
            this.textBoxDes.Name = "textBoxDes";
            this.textBoxDes.Size = new System.Drawing.Size(312, 21);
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

        /// <summary>
        /// Reads and writes the text box directly, so whatever the user typed is what the
        /// generators pick up.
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
            get { return fullname; }
        }

        public string NameSpace
        {
            get { return nspace; }
        }

        public WebPartStyle WPStyle
        {
            get { return wpstyle; }
        }

        /// <summary>
        /// The extension follows the style. For FullName Ns.MyPart, a SharePoint part gives
        /// Ns.MyPart.dwp and an ASP.NET part gives Ns.MyPart.webpart, the same names the
        /// GenerateFile writers use.
        /// </summary>
        public string FileName
        {
            get
            {
                if (wpstyle == WebPartStyle.SharePoint)
                    return fullname + ".dwp";
                return fullname + ".webpart";
            }
        }
    }
}
