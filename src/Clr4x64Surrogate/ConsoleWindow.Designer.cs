namespace Cynorix.ClrExtension.Common.HostProcess
{
    partial class ConsoleWindow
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsoleWindow));
            this._mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.mnuTools = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuForceGarbageCollection = new System.Windows.Forms.ToolStripMenuItem();
            this._statusStrip = new System.Windows.Forms.StatusStrip();
            this._lblClrVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._managedItemsTree = new System.Windows.Forms.TreeView();
            this._txtOutput = new System.Windows.Forms.RichTextBox();
            this._refreshTreeTimer = new System.Windows.Forms.Timer(this.components);
            this._mainMenuStrip.SuspendLayout();
            this._statusStrip.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainMenuStrip
            // 
            this._mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTools});
            resources.ApplyResources(this._mainMenuStrip, "_mainMenuStrip");
            this._mainMenuStrip.Name = "_mainMenuStrip";
            // 
            // mnuTools
            // 
            this.mnuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuForceGarbageCollection});
            this.mnuTools.Name = "mnuTools";
            resources.ApplyResources(this.mnuTools, "mnuTools");
            // 
            // mnuForceGarbageCollection
            // 
            this.mnuForceGarbageCollection.Name = "mnuForceGarbageCollection";
            resources.ApplyResources(this.mnuForceGarbageCollection, "mnuForceGarbageCollection");
            this.mnuForceGarbageCollection.Click += new System.EventHandler(this.mnuForceGarbageCollection_Click);
            // 
            // _statusStrip
            // 
            this._statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._lblClrVersion});
            resources.ApplyResources(this._statusStrip, "_statusStrip");
            this._statusStrip.Name = "_statusStrip";
            // 
            // _lblClrVersion
            // 
            this._lblClrVersion.Name = "_lblClrVersion";
            resources.ApplyResources(this._lblClrVersion, "_lblClrVersion");
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._managedItemsTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._txtOutput);
            // 
            // _managedItemsTree
            // 
            resources.ApplyResources(this._managedItemsTree, "_managedItemsTree");
            this._managedItemsTree.Name = "_managedItemsTree";
            this._managedItemsTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("_managedItemsTree.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("_managedItemsTree.Nodes1")))});
            // 
            // _txtOutput
            // 
            resources.ApplyResources(this._txtOutput, "_txtOutput");
            this._txtOutput.Name = "_txtOutput";
            // 
            // _refreshTreeTimer
            // 
            this._refreshTreeTimer.Interval = 1000;
            this._refreshTreeTimer.Tick += new System.EventHandler(this._refreshTreeTimer_Tick);
            // 
            // ConsoleWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this._statusStrip);
            this.Controls.Add(this._mainMenuStrip);
            this.MainMenuStrip = this._mainMenuStrip;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConsoleWindow";
            this.ShowIcon = false;
            this._mainMenuStrip.ResumeLayout(false);
            this._mainMenuStrip.PerformLayout();
            this._statusStrip.ResumeLayout(false);
            this._statusStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip _mainMenuStrip;
        private System.Windows.Forms.StatusStrip _statusStrip;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox _txtOutput;
        private System.Windows.Forms.ToolStripStatusLabel _lblClrVersion;
        private System.Windows.Forms.TreeView _managedItemsTree;
        private System.Windows.Forms.ToolStripMenuItem mnuTools;
        private System.Windows.Forms.ToolStripMenuItem mnuForceGarbageCollection;
        private System.Windows.Forms.Timer _refreshTreeTimer;
    }
}
