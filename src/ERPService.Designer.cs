namespace zenbeno
{
    partial class ERPService
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.tabArticles = new System.Windows.Forms.TabPage();
            this.tabDocuments = new System.Windows.Forms.TabPage();
            this.dgvLog = new System.Windows.Forms.DataGridView();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvArticles = new System.Windows.Forms.DataGridView();
            this.pnlArticles = new System.Windows.Forms.FlowLayoutPanel();
            this.btnIntegrateArticle = new System.Windows.Forms.Button();
            this.btnDiscardArticle = new System.Windows.Forms.Button();
            this.dgvLines = new System.Windows.Forms.DataGridView();
            this.dgvDocuments = new System.Windows.Forms.DataGridView();
            this.pnlDocuments = new System.Windows.Forms.FlowLayoutPanel();
            this.btnIntegrateDocument = new System.Windows.Forms.Button();
            this.btnDiscardDocument = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvArticles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDocuments)).BeginInit();
            this.SuspendLayout();
            //
            // timer
            //
            this.timer.Interval = 60000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            //
            // tabControl
            //
            this.tabControl.Controls.Add(this.tabLog);
            this.tabControl.Controls.Add(this.tabArticles);
            this.tabControl.Controls.Add(this.tabDocuments);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            //
            // tabLog
            //
            this.tabLog.Controls.Add(this.dgvLog);
            this.tabLog.Name = "tabLog";
            this.tabLog.Text = "Log";
            //
            // tabArticles
            //
            this.tabArticles.Controls.Add(this.dgvArticles);
            this.tabArticles.Controls.Add(this.pnlArticles);
            this.tabArticles.Name = "tabArticles";
            this.tabArticles.Text = "Articles to integrate manually";
            //
            // tabDocuments
            //
            this.tabDocuments.Controls.Add(this.dgvLines);
            this.tabDocuments.Controls.Add(this.dgvDocuments);
            this.tabDocuments.Controls.Add(this.pnlDocuments);
            this.tabDocuments.Name = "tabDocuments";
            this.tabDocuments.Text = "Documents to integrate manually";
            //
            // dgvLog
            //
            this.dgvLog.AllowUserToAddRows = false;
            this.dgvLog.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDate,
            this.colType,
            this.colMessage});
            this.dgvLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvLog.Name = "dgvLog";
            this.dgvLog.ReadOnly = true;
            //
            // colDate
            //
            this.colDate.HeaderText = "Date";
            this.colDate.Name = "colDate";
            this.colDate.Width = 140;
            //
            // colType
            //
            this.colType.HeaderText = "Type";
            this.colType.Name = "colType";
            this.colType.Width = 90;
            //
            // colMessage
            //
            this.colMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colMessage.HeaderText = "Message";
            this.colMessage.Name = "colMessage";
            //
            // dgvArticles
            //
            this.dgvArticles.AllowUserToAddRows = false;
            this.dgvArticles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvArticles.MultiSelect = false;
            this.dgvArticles.Name = "dgvArticles";
            this.dgvArticles.ReadOnly = true;
            this.dgvArticles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            //
            // pnlArticles
            //
            this.pnlArticles.AutoSize = true;
            this.pnlArticles.Controls.Add(this.btnIntegrateArticle);
            this.pnlArticles.Controls.Add(this.btnDiscardArticle);
            this.pnlArticles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlArticles.Name = "pnlArticles";
            //
            // btnIntegrateArticle
            //
            this.btnIntegrateArticle.AutoSize = true;
            this.btnIntegrateArticle.Name = "btnIntegrateArticle";
            this.btnIntegrateArticle.Text = "Integrate";
            this.btnIntegrateArticle.Click += new System.EventHandler(this.btnIntegrateArticle_Click);
            //
            // btnDiscardArticle
            //
            this.btnDiscardArticle.AutoSize = true;
            this.btnDiscardArticle.Name = "btnDiscardArticle";
            this.btnDiscardArticle.Text = "Discard";
            this.btnDiscardArticle.Click += new System.EventHandler(this.btnDiscardArticle_Click);
            //
            // dgvLines
            //
            this.dgvLines.AllowUserToAddRows = false;
            this.dgvLines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvLines.Name = "dgvLines";
            this.dgvLines.ReadOnly = true;
            //
            // dgvDocuments
            //
            this.dgvDocuments.AllowUserToAddRows = false;
            this.dgvDocuments.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvDocuments.Height = 220;
            this.dgvDocuments.MultiSelect = false;
            this.dgvDocuments.Name = "dgvDocuments";
            this.dgvDocuments.ReadOnly = true;
            this.dgvDocuments.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDocuments.SelectionChanged += new System.EventHandler(this.dgvDocuments_SelectionChanged);
            //
            // pnlDocuments
            //
            this.pnlDocuments.AutoSize = true;
            this.pnlDocuments.Controls.Add(this.btnIntegrateDocument);
            this.pnlDocuments.Controls.Add(this.btnDiscardDocument);
            this.pnlDocuments.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDocuments.Name = "pnlDocuments";
            //
            // btnIntegrateDocument
            //
            this.btnIntegrateDocument.AutoSize = true;
            this.btnIntegrateDocument.Name = "btnIntegrateDocument";
            this.btnIntegrateDocument.Text = "Integrate";
            this.btnIntegrateDocument.Click += new System.EventHandler(this.btnIntegrateDocument_Click);
            //
            // btnDiscardDocument
            //
            this.btnDiscardDocument.AutoSize = true;
            this.btnDiscardDocument.Name = "btnDiscardDocument";
            this.btnDiscardDocument.Text = "Discard";
            this.btnDiscardDocument.Click += new System.EventHandler(this.btnDiscardDocument_Click);
            //
            // ERPService
            //
            this.ClientSize = new System.Drawing.Size(900, 560);
            this.Controls.Add(this.tabControl);
            this.Name = "ERPService";
            this.Text = "ERP integration";
            this.Shown += new System.EventHandler(this.ERPService_Shown);
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvArticles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDocuments)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.TabPage tabArticles;
        private System.Windows.Forms.TabPage tabDocuments;
        internal System.Windows.Forms.DataGridView dgvLog;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMessage;
        internal System.Windows.Forms.DataGridView dgvArticles;
        private System.Windows.Forms.FlowLayoutPanel pnlArticles;
        private System.Windows.Forms.Button btnIntegrateArticle;
        private System.Windows.Forms.Button btnDiscardArticle;
        internal System.Windows.Forms.DataGridView dgvLines;
        internal System.Windows.Forms.DataGridView dgvDocuments;
        private System.Windows.Forms.FlowLayoutPanel pnlDocuments;
        private System.Windows.Forms.Button btnIntegrateDocument;
        private System.Windows.Forms.Button btnDiscardDocument;
    }
}
