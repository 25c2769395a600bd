namespace Renrorix
{
    public partial class FormRenrorix
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem menuView;
        private System.Windows.Forms.ToolStripMenuItem menuToggleCflst;
        private System.Windows.Forms.ToolStripMenuItem menuAspectAll;
        private System.Windows.Forms.ToolStripMenuItem menuAspectDisplayConsole;
        private System.Windows.Forms.ToolStripMenuItem menuAspectDisplay;
        private System.Windows.Forms.ToolStripMenuItem menuDisplayZoom;
        private System.Windows.Forms.ToolStripMenuItem menuDisplayStretch;
        private System.Windows.Forms.ToolStripMenuItem menuZoomIn;
        private System.Windows.Forms.ToolStripMenuItem menuZoomOut;
        private System.Windows.Forms.ToolStripMenuItem menuFunctionList;
        private System.Windows.Forms.ToolStripMenuItem menuFlistAlphabetical;
        private System.Windows.Forms.ToolStripMenuItem menuFlistDividedByMenu;
        private System.Windows.Forms.ToolStripMenuItem menuFlistSortedByMenu;
        private System.Windows.Forms.ToolStripMenuItem menuFlash;
        private System.Windows.Forms.ToolStripMenuItem menuDatalogger;
        private System.Windows.Forms.ToolStripMenuItem menuDebug;
        private System.Windows.Forms.ToolStripMenuItem menuAcode;
        private System.Windows.Forms.ToolStripMenuItem menuLanguage;
        private System.Windows.Forms.ToolStripMenuItem menuEnglish;
        private System.Windows.Forms.ToolStripMenuItem menuChinese;
        private System.Windows.Forms.ToolStripMenuItem menuFrench;
        private System.Windows.Forms.ToolStripMenuItem menuItalian;
        private System.Windows.Forms.ToolStripMenuItem menuChangeUsb;
        private System.Windows.Forms.ToolStripMenuItem menuUpdate;
        private System.Windows.Forms.ToolStripMenuItem menuAbout;
        private System.Windows.Forms.MenuStrip MenuStrip1;
        private System.Windows.Forms.Panel PanelStato;
        private LibM5.usrM5 UsrM51;
        private LibCtrl.ClassLedCircle ledConnM5;
        private LibCtrl.ClassLedCircle ledBuff;
        private SPB.SmoothProgressBar pbarCmd;
        private System.Windows.Forms.Timer TimerUsb;
        internal usrRenrorix RX;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuToggleCflst = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAspectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAspectDisplayConsole = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAspectDisplay = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDisplayZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDisplayStretch = new System.Windows.Forms.ToolStripMenuItem();
            this.menuZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFunctionList = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFlistAlphabetical = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFlistDividedByMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFlistSortedByMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFlash = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDatalogger = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDebug = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAcode = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this.menuChinese = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFrench = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItalian = new System.Windows.Forms.ToolStripMenuItem();
            this.menuChangeUsb = new System.Windows.Forms.ToolStripMenuItem();
            this.menuUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
            this.PanelStato = new System.Windows.Forms.Panel();
            this.UsrM51 = new LibM5.usrM5();
            this.ledConnM5 = new LibCtrl.ClassLedCircle();
            this.ledBuff = new LibCtrl.ClassLedCircle();
            this.pbarCmd = new SPB.SmoothProgressBar();
            this.TimerUsb = new System.Windows.Forms.Timer(this.components);
            this.RX = new Renrorix.usrRenrorix();
            this.MenuStrip1.SuspendLayout();
            this.PanelStato.SuspendLayout();
            this.SuspendLayout();
            //
            //menuView
            //
            this.menuView.Name = "menuView";
            this.menuView.Text = "View";
            this.menuView.Image = global::Renrorix.My.Resources.Resources.monitor;
            this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuToggleCflst, this.menuAspectAll, this.menuAspectDisplayConsole, this.menuAspectDisplay, this.menuDisplayZoom, this.menuDisplayStretch, this.menuZoomIn, this.menuZoomOut });
            //
            //menuToggleCflst
            //
            this.menuToggleCflst.Name = "menuToggleCflst";
            this.menuToggleCflst.Text = "Config";
            this.menuToggleCflst.Click += new System.EventHandler(this.menuToggleCflst_Click);
            //
            //menuAspectAll
            //
            this.menuAspectAll.Name = "menuAspectAll";
            this.menuAspectAll.Text = "Display, console and functions";
            this.menuAspectAll.Click += new System.EventHandler(this.menuAspect_Click);
            //
            //menuAspectDisplayConsole
            //
            this.menuAspectDisplayConsole.Name = "menuAspectDisplayConsole";
            this.menuAspectDisplayConsole.Text = "Display and console";
            this.menuAspectDisplayConsole.Click += new System.EventHandler(this.menuAspect_Click);
            //
            //menuAspectDisplay
            //
            this.menuAspectDisplay.Name = "menuAspectDisplay";
            this.menuAspectDisplay.Text = "Display only";
            this.menuAspectDisplay.Click += new System.EventHandler(this.menuAspect_Click);
            //
            //menuDisplayZoom
            //
            this.menuDisplayZoom.Name = "menuDisplayZoom";
            this.menuDisplayZoom.Text = "Display zoom";
            this.menuDisplayZoom.Click += new System.EventHandler(this.menuDisplayRatio_Click);
            //
            //menuDisplayStretch
            //
            this.menuDisplayStretch.Name = "menuDisplayStretch";
            this.menuDisplayStretch.Text = "Display stretch";
            this.menuDisplayStretch.Click += new System.EventHandler(this.menuDisplayRatio_Click);
            //
            //menuZoomIn
            //
            this.menuZoomIn.Name = "menuZoomIn";
            this.menuZoomIn.Text = "Console zoom in";
            this.menuZoomIn.Image = global::Renrorix.My.Resources.Resources.zoom_in;
            this.menuZoomIn.Click += new System.EventHandler(this.menuZoom_Click);
            //
            //menuZoomOut
            //
            this.menuZoomOut.Name = "menuZoomOut";
            this.menuZoomOut.Text = "Console zoom out";
            this.menuZoomOut.Image = global::Renrorix.My.Resources.Resources.zoom_out;
            this.menuZoomOut.Click += new System.EventHandler(this.menuZoom_Click);
            //
            //menuFunctionList
            //
            this.menuFunctionList.Name = "menuFunctionList";
            this.menuFunctionList.Text = "Function list";
            this.menuFunctionList.Image = global::Renrorix.My.Resources.Resources.chart;
            this.menuFunctionList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuFlistAlphabetical, this.menuFlistDividedByMenu, this.menuFlistSortedByMenu });
            //
            //menuFlistAlphabetical
            //
            this.menuFlistAlphabetical.Name = "menuFlistAlphabetical";
            this.menuFlistAlphabetical.Text = "Alphabetical";
            this.menuFlistAlphabetical.Click += new System.EventHandler(this.menuFlist_Click);
            //
            //menuFlistDividedByMenu
            //
            this.menuFlistDividedByMenu.Name = "menuFlistDividedByMenu";
            this.menuFlistDividedByMenu.Text = "Divided by menu";
            this.menuFlistDividedByMenu.Click += new System.EventHandler(this.menuFlist_Click);
            //
            //menuFlistSortedByMenu
            //
            this.menuFlistSortedByMenu.Name = "menuFlistSortedByMenu";
            this.menuFlistSortedByMenu.Text = "Sorted by menu";
            this.menuFlistSortedByMenu.Click += new System.EventHandler(this.menuFlist_Click);
            //
            //menuFlash
            //
            this.menuFlash.Name = "menuFlash";
            this.menuFlash.Text = "Flash";
            this.menuFlash.Image = global::Renrorix.My.Resources.Resources.M5;
            this.menuFlash.Click += new System.EventHandler(this.menuFlash_Click);
            //
            //menuDatalogger
            //
            this.menuDatalogger.Name = "menuDatalogger";
            this.menuDatalogger.Text = "Datalogger and clock";
            this.menuDatalogger.Image = global::Renrorix.My.Resources.Resources.download_page;
            this.menuDatalogger.CheckOnClick = true;
            this.menuDatalogger.Checked = true;
            this.menuDatalogger.Click += new System.EventHandler(this.menuDatalogger_Click);
            //
            //menuDebug
            //
            this.menuDebug.Name = "menuDebug";
            this.menuDebug.Text = "Debug";
            this.menuDebug.Image = global::Renrorix.My.Resources.Resources.tool;
            this.menuDebug.CheckOnClick = true;
            this.menuDebug.Click += new System.EventHandler(this.menuDebug_Click);
            //
            //menuAcode
            //
            this.menuAcode.Name = "menuAcode";
            this.menuAcode.Text = "Access code";
            this.menuAcode.Image = global::Renrorix.My.Resources.Resources.@lock;
            this.menuAcode.Click += new System.EventHandler(this.menuAcode_Click);
            //
            //menuLanguage
            //
            this.menuLanguage.Name = "menuLanguage";
            this.menuLanguage.Text = "Language";
            this.menuLanguage.Image = global::Renrorix.My.Resources.Resources.globe;
            this.menuLanguage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuEnglish, this.menuChinese, this.menuFrench, this.menuItalian });
            //
            //menuEnglish
            //
            this.menuEnglish.Name = "menuEnglish";
            this.menuEnglish.Text = "English";
            this.menuEnglish.Image = global::Renrorix.My.Resources.Resources.icons8_great_britain_16;
            this.menuEnglish.Click += new System.EventHandler(this.menuLingua_Click);
            //
            //menuChinese
            //
            this.menuChinese.Name = "menuChinese";
            this.menuChinese.Text = "Chinese";
            this.menuChinese.Image = global::Renrorix.My.Resources.Resources.icons8_china_16;
            this.menuChinese.Click += new System.EventHandler(this.menuLingua_Click);
            //
            //menuFrench
            //
            this.menuFrench.Name = "menuFrench";
            this.menuFrench.Text = "French";
            this.menuFrench.Image = global::Renrorix.My.Resources.Resources.icons8_france_16;
            this.menuFrench.Click += new System.EventHandler(this.menuLingua_Click);
            //
            //menuItalian
            //
            this.menuItalian.Name = "menuItalian";
            this.menuItalian.Text = "Italian";
            this.menuItalian.Image = global::Renrorix.My.Resources.Resources.icons8_italy_16;
            this.menuItalian.Click += new System.EventHandler(this.menuLingua_Click);
            //
            //menuChangeUsb
            //
            this.menuChangeUsb.Name = "menuChangeUsb";
            this.menuChangeUsb.Text = "Change USB";
            this.menuChangeUsb.Image = global::Renrorix.My.Resources.Resources.refresh1;
            this.menuChangeUsb.Enabled = false;
            this.menuChangeUsb.Click += new System.EventHandler(this.menuChangeUsb_Click);
            //
            //menuUpdate
            //
            this.menuUpdate.Name = "menuUpdate";
            this.menuUpdate.Text = "Update";
            this.menuUpdate.Image = global::Renrorix.My.Resources.Resources.refresh;
            this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
            //
            //menuAbout
            //
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Text = "?";
            this.menuAbout.Image = global::Renrorix.My.Resources.Resources.info;
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            //
            //MenuStrip1
            //
            this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuView, this.menuFunctionList, this.menuFlash, this.menuDatalogger, this.menuDebug, this.menuAcode, this.menuLanguage, this.menuChangeUsb, this.menuUpdate, this.menuAbout });
            this.MenuStrip1.Location = new System.Drawing.Point(0, 0);
            this.MenuStrip1.Name = "MenuStrip1";
            this.MenuStrip1.Size = new System.Drawing.Size(1024, 24);
            //
            //UsrM51
            //
            this.UsrM51.Dock = System.Windows.Forms.DockStyle.Left;
            this.UsrM51.Name = "UsrM51";
            this.UsrM51.Size = new System.Drawing.Size(240, 24);
            this.UsrM51.LedStatusRas.Dock = System.Windows.Forms.DockStyle.Left;
            this.UsrM51.LedStatusRas.Width = 120;
            this.UsrM51.LedStatusRas.raggio = 6;
            //
            //ledConnM5
            //
            this.ledConnM5.Caption = "M5";
            this.ledConnM5.Dock = System.Windows.Forms.DockStyle.Left;
            this.ledConnM5.Name = "ledConnM5";
            this.ledConnM5.raggio = 6;
            this.ledConnM5.Size = new System.Drawing.Size(90, 24);
            //
            //ledBuff
            //
            this.ledBuff.Caption = "Buffer";
            this.ledBuff.Dock = System.Windows.Forms.DockStyle.Left;
            this.ledBuff.Name = "ledBuff";
            this.ledBuff.raggio = 6;
            this.ledBuff.Size = new System.Drawing.Size(90, 24);
            //
            //pbarCmd
            //
            this.pbarCmd.Dock = System.Windows.Forms.DockStyle.Right;
            this.pbarCmd.Name = "pbarCmd";
            this.pbarCmd.Size = new System.Drawing.Size(160, 24);
            //
            //PanelStato
            //
            this.PanelStato.Controls.Add(this.ledBuff);
            this.PanelStato.Controls.Add(this.ledConnM5);
            this.PanelStato.Controls.Add(this.UsrM51);
            this.PanelStato.Controls.Add(this.pbarCmd);
            this.PanelStato.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PanelStato.Name = "PanelStato";
            this.PanelStato.Size = new System.Drawing.Size(1024, 24);
            //
            //TimerUsb
            //
            this.TimerUsb.Interval = 1000;
            this.TimerUsb.Tick += new System.EventHandler(this.TimerUsb_Tick);
            //
            //RX
            //
            this.RX.AllowDrop = true;
            this.RX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RX.Name = "RX";
            //
            //FormRenrorix
            //
            this.ClientSize = new System.Drawing.Size(1200, 760);
            this.Controls.Add(this.RX);
            this.Controls.Add(this.PanelStato);
            this.Controls.Add(this.MenuStrip1);
            this.MainMenuStrip = this.MenuStrip1;
            this.Name = "FormRenrorix";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Renrorix";
            this.MenuStrip1.ResumeLayout(false);
            this.MenuStrip1.PerformLayout();
            this.PanelStato.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
