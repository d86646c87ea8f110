/*
 * Main window of a Windows Forms editor for action profiles kept in a database. Each profile is a
 * row in the action table and owns rows in the action-fields table, and each of those rows names a
 * directory table and one of its columns. Main loads the XML settings file and runs the form.
 * OnOpenProfile collects connection settings, opens the single shared mpDatabase, can import a
 * profile, binds the directory list and fills the profile list. Picking a profile or a directory
 * runs UpdateProfile and UpdateFields, which rebuild the two field grids. Write handlers mark
 * deletions with the delete flag, stamp rows with the next update number for their table, and call
 * UpdateGUI to recompute which controls are enabled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.IO;

using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.DBManager.SyncProfile;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.Globals.Forms;
using QuaneRen.MP2003.Mask;
using QuaneRen.Globals;
using QuaneRen.Globals.DataGridStyles;
using QuaneRen.Globals.Forms;

namespace QuaneRen.MP2003.ProfileMaker
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemCreateSQL;
		private System.Windows.Forms.Panel panelProfiles;
		private System.Windows.Forms.Panel panelFields;
		private System.Windows.Forms.Button btnDelAll;
		private System.Windows.Forms.Button btnDel;
		private System.Windows.Forms.ListView ctlProfile;
		private System.Windows.Forms.Label labelProfiles;
		private System.Windows.Forms.DataGrid ctlTableFields;
		private System.Windows.Forms.DataGrid ctlProfileFields;
		private System.Windows.Forms.Button btnAddField;
		private System.Windows.Forms.Button btnRemoveField;
		private System.Windows.Forms.ImageList imageListMain;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.ToolBar toolBarMain;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton btnAbout;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.ImageList imageListButtons;
		private System.Windows.Forms.DataGrid ctlTableList;
		private System.Windows.Forms.DataGridTableStyle dataGridStyleDirs;
		private System.Windows.Forms.DataGridTableStyle dataGridStyleTableFields;
		private System.Windows.Forms.DataGridTableStyle dataGridStyleProfFields;
		private System.Windows.Forms.MenuItem menuItemCreateCfgFile;
		private System.Windows.Forms.MenuItem menuItemProfileOpen;
		private System.Windows.Forms.ToolBarButton btnOpenProf;
		private System.Windows.Forms.ToolBarButton btnCreateSQL;
		private System.Windows.Forms.SaveFileDialog scriptFileDialog;
		private System.Windows.Forms.ToolBarButton btnCreateProfFile;
		private System.Windows.Forms.ContextMenu profileMenu;
		private System.Windows.Forms.MenuItem menuItemProfAdd;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemProfEdit;
		private System.Windows.Forms.MenuItem menuItemProfDel;
		private System.Windows.Forms.MenuItem menuItemProfDelAll;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The one database connection used by every handler. OnOpenProfile opens it and
		/// CloseProfile closes it. GetNextActionID and the other query helpers cast it to
		/// IMPDbCommandExecuter, so the mediator must implement that interface.
		/// </summary>
		private IMPDataBase mpDatabase = new MPBaseMediator();

		#region Инициализация, создание дефолтных настроек

		/// <summary>
		/// Builds the grid column styles and list columns behind a splash screen, then ensures
		/// connection settings exist. It ends with UpdateGUI, which disables most controls because
		/// no database is open yet.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The splash is shown and its status text painted before the slower style setup.
			// DoEvents lets the splash repaint while the constructor still holds the UI thread.
			SplashForm splash = new SplashForm();
			splash.Execute();
			splash.StatusText = CultureStrings.GetString(MessageID.Message_2);
			Application.DoEvents();

			InitDirsGridStyle();
			InitFieldsGridStyle();
			InitProfFieldsGridStyle();
			InitView();

      // Keeps the splash visible for 1.5 seconds even when setup finishes sooner.
      System.Threading.Thread.Sleep(1500);
      splash.Close();
			
			// When no settings file exists, defaults are placed in Settings so the connection
			// dialog in OnOpenProfile has starting values.
			if (!FileSettings.IsSettingsExist())
			{
				CreateDefaultSettings();
			}

			UpdateGUI();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemProfileOpen = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemCreateSQL = new System.Windows.Forms.MenuItem();
			this.menuItemCreateCfgFile = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.toolBarMain = new System.Windows.Forms.ToolBar();
			this.btnOpenProf = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.btnCreateSQL = new System.Windows.Forms.ToolBarButton();
			this.btnCreateProfFile = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.btnAbout = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.panelProfiles = new System.Windows.Forms.Panel();
			this.labelProfiles = new System.Windows.Forms.Label();
			this.ctlProfile = new System.Windows.Forms.ListView();
			this.profileMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemProfAdd = new System.Windows.Forms.MenuItem();
			this.menuItemProfEdit = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemProfDel = new System.Windows.Forms.MenuItem();
			this.menuItemProfDelAll = new System.Windows.Forms.MenuItem();
			this.btnDelAll = new System.Windows.Forms.Button();
			this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
			this.btnDel = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.panelFields = new System.Windows.Forms.Panel();
			this.btnRemoveField = new System.Windows.Forms.Button();
			this.imageListMain = new System.Windows.Forms.ImageList(this.components);
			this.btnAddField = new System.Windows.Forms.Button();
			this.ctlProfileFields = new System.Windows.Forms.DataGrid();
			this.dataGridStyleProfFields = new System.Windows.Forms.DataGridTableStyle();
			this.ctlTableFields = new System.Windows.Forms.DataGrid();
			this.dataGridStyleTableFields = new System.Windows.Forms.DataGridTableStyle();
			this.ctlTableList = new System.Windows.Forms.DataGrid();
			this.dataGridStyleDirs = new System.Windows.Forms.DataGridTableStyle();
			this.scriptFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.panelProfiles.SuspendLayout();
			this.panelFields.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ctlProfileFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlTableFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlTableList)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemFile,
																					 this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemProfileOpen,
																					  this.menuItem8,
																					  this.menuItemCreateSQL,
																					  this.menuItemCreateCfgFile,
																					  this.menuItem9,
																					  this.menuItemExit});
			this.menuItemFile.Text = "Файл";
			// 
			// menuItemProfileOpen
			// 
			this.menuItemProfileOpen.Index = 0;
			this.menuItemProfileOpen.Text = "Открыть конфигурацию...";
			this.menuItemProfileOpen.Click += new System.EventHandler(this.menuItemOpenProfile_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 1;
			this.menuItem8.Text = "-";
			// 
			// menuItemCreateSQL
			// 
			this.menuItemCreateSQL.Enabled = false;
			this.menuItemCreateSQL.Index = 2;
			this.menuItemCreateSQL.Text = "Создать SQL-скрипт...";
			this.menuItemCreateSQL.Click += new System.EventHandler(this.menuItemCreateSQL_Click);
			// 
			// menuItemCreateCfgFile
			// 
			this.menuItemCreateCfgFile.Enabled = false;
			this.menuItemCreateCfgFile.Index = 3;
			this.menuItemCreateCfgFile.Text = "Создать файл конфигурации...";
			this.menuItemCreateCfgFile.Click += new System.EventHandler(this.menuItemCreateCfgFile_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 4;
			this.menuItem9.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 5;
			this.menuItemExit.Text = "Выход";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 1;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemAbout});
			this.menuItemHelp.Text = "Справка";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "О программе...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// toolBarMain
			// 
			this.toolBarMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						  this.btnOpenProf,
																						  this.toolBarButton2,
																						  this.btnCreateSQL,
																						  this.btnCreateProfFile,
																						  this.toolBarButton1,
																						  this.btnAbout});
			this.toolBarMain.ButtonSize = new System.Drawing.Size(32, 32);
			this.toolBarMain.DropDownArrows = true;
			this.toolBarMain.ImageList = this.imageListToolbar;
			this.toolBarMain.Location = new System.Drawing.Point(0, 0);
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.ShowToolTips = true;
			this.toolBarMain.Size = new System.Drawing.Size(760, 44);
			this.toolBarMain.TabIndex = 0;
			this.toolBarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// btnOpenProf
			// 
			this.btnOpenProf.ImageIndex = 0;
			this.btnOpenProf.Tag = "btnOpenProf";
			this.btnOpenProf.ToolTipText = "Открыть конфигурацию";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnCreateSQL
			// 
			this.btnCreateSQL.Enabled = false;
			this.btnCreateSQL.ImageIndex = 2;
			this.btnCreateSQL.Tag = "btnCreateSQL";
			this.btnCreateSQL.ToolTipText = "Создать SQL-скрипт";
			// 
			// btnCreateProfFile
			// 
			this.btnCreateProfFile.Enabled = false;
			this.btnCreateProfFile.ImageIndex = 4;
			this.btnCreateProfFile.Tag = "btnCreateProfFile";
			this.btnCreateProfFile.ToolTipText = "Создать файл конфигурации";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnAbout
			// 
			this.btnAbout.ImageIndex = 3;
			this.btnAbout.Tag = "btnAbout";
			this.btnAbout.ToolTipText = "О программе";
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListToolbar.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelProfiles
			// 
			this.panelProfiles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelProfiles.Controls.Add(this.labelProfiles);
			this.panelProfiles.Controls.Add(this.ctlProfile);
			this.panelProfiles.Controls.Add(this.btnDelAll);
			this.panelProfiles.Controls.Add(this.btnDel);
			this.panelProfiles.Controls.Add(this.btnEdit);
			this.panelProfiles.Controls.Add(this.btnAdd);
			this.panelProfiles.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelProfiles.Location = new System.Drawing.Point(0, 44);
			this.panelProfiles.Name = "panelProfiles";
			this.panelProfiles.Size = new System.Drawing.Size(256, 439);
			this.panelProfiles.TabIndex = 1;
			// 
			// labelProfiles
			// 
			this.labelProfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelProfiles.Location = new System.Drawing.Point(1, 100);
			this.labelProfiles.Name = "labelProfiles";
			this.labelProfiles.Size = new System.Drawing.Size(231, 16);
			this.labelProfiles.TabIndex = 10;
			this.labelProfiles.Text = "Список профилей Менеджера Т.П.";
			// 
			// ctlProfile
			// 
			this.ctlProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ctlProfile.CheckBoxes = true;
			this.ctlProfile.ContextMenu = this.profileMenu;
			this.ctlProfile.FullRowSelect = true;
			this.ctlProfile.GridLines = true;
			this.ctlProfile.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.ctlProfile.HideSelection = false;
			this.ctlProfile.LabelWrap = false;
			this.ctlProfile.Location = new System.Drawing.Point(0, 120);
			this.ctlProfile.MultiSelect = false;
			this.ctlProfile.Name = "ctlProfile";
			this.ctlProfile.Size = new System.Drawing.Size(256, 320);
			this.ctlProfile.TabIndex = 9;
			this.ctlProfile.View = System.Windows.Forms.View.Details;
			this.ctlProfile.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ctlProfile_MouseUp);
			this.ctlProfile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctlProfile_KeyUp);
			this.ctlProfile.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ctlProfile_ItemCheck);
			// 
			// profileMenu
			// 
			this.profileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemProfAdd,
																						this.menuItemProfEdit,
																						this.menuItem4,
																						this.menuItemProfDel,
																						this.menuItemProfDelAll});
			// 
			// menuItemProfAdd
			// 
			this.menuItemProfAdd.Index = 0;
			this.menuItemProfAdd.Text = "Добавить...";
			this.menuItemProfAdd.Click += new System.EventHandler(this.menuItemProfAdd_Click);
			// 
			// menuItemProfEdit
			// 
			this.menuItemProfEdit.Enabled = false;
			this.menuItemProfEdit.Index = 1;
			this.menuItemProfEdit.Text = "Изменить...";
			this.menuItemProfEdit.Click += new System.EventHandler(this.menuItemProfEdit_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuItemProfDel
			// 
			this.menuItemProfDel.Enabled = false;
			this.menuItemProfDel.Index = 3;
			this.menuItemProfDel.Text = "Удалить...";
			this.menuItemProfDel.Click += new System.EventHandler(this.menuItemProfDel_Click);
			// 
			// menuItemProfDelAll
			// 
			this.menuItemProfDelAll.Enabled = false;
			this.menuItemProfDelAll.Index = 4;
			this.menuItemProfDelAll.Text = "Удалить все...";
			this.menuItemProfDelAll.Click += new System.EventHandler(this.menuItemProfDelAll_Click);
			// 
			// btnDelAll
			// 
			this.btnDelAll.Enabled = false;
			this.btnDelAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDelAll.ImageIndex = 3;
			this.btnDelAll.ImageList = this.imageListButtons;
			this.btnDelAll.Location = new System.Drawing.Point(128, 48);
			this.btnDelAll.Name = "btnDelAll";
			this.btnDelAll.Size = new System.Drawing.Size(120, 40);
			this.btnDelAll.TabIndex = 8;
			this.btnDelAll.Text = "Удалить все";
			this.btnDelAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnDelAll.Click += new System.EventHandler(this.btnDelAll_Click);
			// 
			// imageListButtons
			// 
			this.imageListButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListButtons.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
			this.imageListButtons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnDel
			// 
			this.btnDel.Enabled = false;
			this.btnDel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDel.ImageIndex = 2;
			this.btnDel.ImageList = this.imageListButtons;
			this.btnDel.Location = new System.Drawing.Point(128, 8);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(120, 40);
			this.btnDel.TabIndex = 7;
			this.btnDel.Text = "Удалить...";
			this.btnDel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Enabled = false;
			this.btnEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnEdit.ImageIndex = 1;
			this.btnEdit.ImageList = this.imageListButtons;
			this.btnEdit.Location = new System.Drawing.Point(3, 48);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(117, 40);
			this.btnEdit.TabIndex = 6;
			this.btnEdit.Text = "Изменить...";
			this.btnEdit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Enabled = false;
			this.btnAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAdd.ImageIndex = 0;
			this.btnAdd.ImageList = this.imageListButtons;
			this.btnAdd.Location = new System.Drawing.Point(3, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(117, 40);
			this.btnAdd.TabIndex = 5;
			this.btnAdd.Text = "Добавить...";
			this.btnAdd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// panelFields
			// 
			this.panelFields.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelFields.Controls.Add(this.btnRemoveField);
			this.panelFields.Controls.Add(this.btnAddField);
			this.panelFields.Controls.Add(this.ctlProfileFields);
			this.panelFields.Controls.Add(this.ctlTableFields);
			this.panelFields.Controls.Add(this.ctlTableList);
			this.panelFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelFields.Location = new System.Drawing.Point(256, 44);
			this.panelFields.Name = "panelFields";
			this.panelFields.Size = new System.Drawing.Size(504, 439);
			this.panelFields.TabIndex = 2;
			// 
			// btnRemoveField
			// 
			this.btnRemoveField.Enabled = false;
			this.btnRemoveField.ImageIndex = 0;
			this.btnRemoveField.ImageList = this.imageListMain;
			this.btnRemoveField.Location = new System.Drawing.Point(352, 208);
			this.btnRemoveField.Name = "btnRemoveField";
			this.btnRemoveField.Size = new System.Drawing.Size(48, 56);
			this.btnRemoveField.TabIndex = 4;
			this.btnRemoveField.Click += new System.EventHandler(this.btnRemoveField_Click);
			// 
			// imageListMain
			// 
			this.imageListMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListMain.ImageSize = new System.Drawing.Size(48, 48);
			this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
			this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnAddField
			// 
			this.btnAddField.Enabled = false;
			this.btnAddField.ImageIndex = 1;
			this.btnAddField.ImageList = this.imageListMain;
			this.btnAddField.Location = new System.Drawing.Point(288, 208);
			this.btnAddField.Name = "btnAddField";
			this.btnAddField.Size = new System.Drawing.Size(48, 56);
			this.btnAddField.TabIndex = 3;
			this.btnAddField.Click += new System.EventHandler(this.btnAddField_Click);
			// 
			// ctlProfileFields
			// 
			this.ctlProfileFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ctlProfileFields.CaptionText = "Поля профиля";
			this.ctlProfileFields.ColumnHeadersVisible = false;
			this.ctlProfileFields.DataMember = "";
			this.ctlProfileFields.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.ctlProfileFields.Location = new System.Drawing.Point(192, 278);
			this.ctlProfileFields.Name = "ctlProfileFields";
			this.ctlProfileFields.Size = new System.Drawing.Size(308, 198);
			this.ctlProfileFields.TabIndex = 2;
			this.ctlProfileFields.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																										  this.dataGridStyleProfFields});
			this.ctlProfileFields.SizeChanged += new System.EventHandler(this.ctlProfileFields_SizeChanged);
			this.ctlProfileFields.DoubleClick += new System.EventHandler(this.ctlProfileFields_DoubleClick);
			// 
			// dataGridStyleProfFields
			// 
			this.dataGridStyleProfFields.AllowSorting = false;
			this.dataGridStyleProfFields.ColumnHeadersVisible = false;
			this.dataGridStyleProfFields.DataGrid = this.ctlProfileFields;
			this.dataGridStyleProfFields.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridStyleProfFields.MappingName = "SAMGRACTIONFIELDS";
			this.dataGridStyleProfFields.PreferredRowHeight = 20;
			this.dataGridStyleProfFields.ReadOnly = true;
			this.dataGridStyleProfFields.RowHeadersVisible = false;
			this.dataGridStyleProfFields.SelectionForeColor = System.Drawing.Color.Black;
			// 
			// ctlTableFields
			// 
			this.ctlTableFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ctlTableFields.CaptionText = "Поля таблицы";
			this.ctlTableFields.ColumnHeadersVisible = false;
			this.ctlTableFields.DataMember = "";
			this.ctlTableFields.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.ctlTableFields.Location = new System.Drawing.Point(192, 0);
			this.ctlTableFields.Name = "ctlTableFields";
			this.ctlTableFields.Size = new System.Drawing.Size(308, 200);
			this.ctlTableFields.TabIndex = 1;
			this.ctlTableFields.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									   this.dataGridStyleTableFields});
			this.ctlTableFields.SizeChanged += new System.EventHandler(this.ctlTableFields_SizeChanged);
			this.ctlTableFields.DoubleClick += new System.EventHandler(this.ctlTableFields_DoubleClick);
			// 
			// dataGridStyleTableFields
			// 
			this.dataGridStyleTableFields.AllowSorting = false;
			this.dataGridStyleTableFields.ColumnHeadersVisible = false;
			this.dataGridStyleTableFields.DataGrid = this.ctlTableFields;
			this.dataGridStyleTableFields.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridStyleTableFields.MappingName = "DBFIELDS";
			this.dataGridStyleTableFields.PreferredRowHeight = 20;
			this.dataGridStyleTableFields.ReadOnly = true;
			this.dataGridStyleTableFields.RowHeadersVisible = false;
			this.dataGridStyleTableFields.SelectionForeColor = System.Drawing.Color.Black;
			// 
			// ctlTableList
			// 
			this.ctlTableList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.ctlTableList.CaptionText = "Таблицы БД";
			this.ctlTableList.ColumnHeadersVisible = false;
			this.ctlTableList.DataMember = "";
			this.ctlTableList.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.ctlTableList.Location = new System.Drawing.Point(0, 0);
			this.ctlTableList.Name = "ctlTableList";
			this.ctlTableList.Size = new System.Drawing.Size(192, 435);
			this.ctlTableList.TabIndex = 0;
			this.ctlTableList.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									  this.dataGridStyleDirs});
			this.ctlTableList.DoubleClick += new System.EventHandler(this.ctlTableList_DoubleClick);
			this.ctlTableList.CurrentCellChanged += new System.EventHandler(this.ctlTableList_CurrentCellChanged);
			// 
			// dataGridStyleDirs
			// 
			this.dataGridStyleDirs.AllowSorting = false;
			this.dataGridStyleDirs.ColumnHeadersVisible = false;
			this.dataGridStyleDirs.DataGrid = this.ctlTableList;
			this.dataGridStyleDirs.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridStyleDirs.MappingName = "DATAPUMPDIRS";
			this.dataGridStyleDirs.PreferredRowHeight = 20;
			this.dataGridStyleDirs.ReadOnly = true;
			this.dataGridStyleDirs.RowHeadersVisible = false;
			this.dataGridStyleDirs.SelectionForeColor = System.Drawing.Color.Black;
			// 
			// scriptFileDialog
			// 
			this.scriptFileDialog.Filter = "Файл скрипта (*.sql)|*.sql";
			this.scriptFileDialog.Title = "Укажите путь к файлу";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(760, 483);
			this.Controls.Add(this.panelFields);
			this.Controls.Add(this.panelProfiles);
			this.Controls.Add(this.toolBarMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.MinimumSize = new System.Drawing.Size(768, 510);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Редактор профилей";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.panelProfiles.ResumeLayout(false);
			this.panelFields.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ctlProfileFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlTableFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlTableList)).EndInit();
			this.ResumeLayout(false);

  }
		#endregion



		/// <summary>
		/// The main entry point for the application.
		/// </summary>

		[STAThread]
		static void Main()
		{
			// Builds the settings path in the startup folder and adds a separator only when one is
			// missing. For example, a folder ending in "App" becomes "App" plus separator plus
			// "ProfileMaker.xml", and a folder already ending in a separator is not doubled.
			string fileName = Application.StartupPath;
			if (!fileName.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				fileName += Path.DirectorySeparatorChar;
			}
			fileName += "ProfileMaker.xml";
			try
			{
				// If the settings cannot be initialised, the error is shown and the application
				// exits before any form is created.
				FileSettings.Init(fileName);
			}
			catch (Exception e) 
			{
				MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_8), e);
				return;
			}

			Application.Run(new MainForm());
		}
		#endregion

		#region Инициализация View

		
		/// <summary>
		/// Инициализация заголовка на форме после сброса фильтра
		/// </summary>
		private void InitView()
		{
			// Width -2 makes each ListView column size to its header text. AddProfItem fills the
			// first column with the item's own text and checkbox, and the second column with the
			// profile name.
			ctlProfile.Columns.Add(CultureStrings.GetString(MessageID.Message_20), -2, HorizontalAlignment.Left);
			ctlProfile.Columns.Add(CultureStrings.GetString(MessageID.Message_21),-2,HorizontalAlignment.Left);
		}

    /// <summary>
    /// Each of the three Init*GridStyle methods gives its grid exactly one text column, bound to
    /// the name column of the grid's table. The resize helpers then set that column's width.
    /// </summary>
    private void InitDirsGridStyle()
    {
      dataGridStyleDirs.GridColumnStyles.Clear();

      ColoredTextBoxColumn columnStyle = new ColoredTextBoxColumn();
      columnStyle.Format = "";
      columnStyle.FormatInfo = null;
      columnStyle.MappingName = SyncConst.DataPumpDirs.DirName;
      columnStyle.Width = 80;
      columnStyle.ShowSelect = true;
      dataGridStyleDirs.GridColumnStyles.AddRange(new DataGridColumnStyle[] {columnStyle});
      DirsListGridResize();
    }

    private void InitFieldsGridStyle()
    {
      dataGridStyleTableFields.GridColumnStyles.Clear();

      ColoredTextBoxColumn columnStyle = new ColoredTextBoxColumn();
      columnStyle.Format = "";
      columnStyle.FormatInfo = null;
      columnStyle.MappingName = SyncConst.SAMgrActionFields.FieldName;
      columnStyle.Width = 80;
      columnStyle.ShowSelect = true;
      dataGridStyleTableFields.GridColumnStyles.AddRange(new DataGridColumnStyle[] {columnStyle});
      FieldsListGridResize();
    }

    private void InitProfFieldsGridStyle()
    {
      dataGridStyleProfFields.GridColumnStyles.Clear();

      ColoredTextBoxColumn columnStyle = new ColoredTextBoxColumn();
      columnStyle.Format = "";
      columnStyle.FormatInfo = null;
      columnStyle.MappingName = SyncConst.SAMgrActionFields.FieldName;
      columnStyle.Width = 80;
      columnStyle.ShowSelect = true;
      dataGridStyleProfFields.GridColumnStyles.AddRange(new DataGridColumnStyle[] {columnStyle});
      ProfFieldsListGridResize();
    }

    /// <summary>
    /// Fits the single column to the grid, leaving 5 pixels of margin; a 192-pixel grid gets a
    /// 187-pixel column. The indexer assumes the style and column added by InitDirsGridStyle are
    /// present.
    /// </summary>
    private void DirsListGridResize()
    {
      ctlTableList.TableStyles[0].GridColumnStyles[0].Width = ctlTableList.Width - 5;
    }

    private void FieldsListGridResize()
    {
      ctlTableFields.TableStyles[0].GridColumnStyles[0].Width = ctlTableFields.Width - 5;
    }

    private void ProfFieldsListGridResize()
    {
      ctlProfileFields.TableStyles[0].GridColumnStyles[0].Width = ctlProfileFields.Width - 5;
    }



		#endregion

		#region Эвенты с пунктов меню

		private void menuItemOpenProfile_Click(object sender, System.EventArgs e)
		{
      OnOpenProfile();
		}

		private void menuItemCreateSQL_Click(object sender, System.EventArgs e)
		{
      OnCreateSQLScript();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			OnAbout();
		}


		#endregion

		#region Инициализация параметров доступа к БД

		/// <summary>
		/// Writes built-in connection defaults into Settings. The settings file is not written
		/// here.
		/// </summary>
		private void CreateDefaultSettings()
		{
			Settings.BaseType = DBType.dbMSql;
			Settings.SrvLocation = "127.0.0.1";
			Settings.BaseName = "DataServer";
			Settings.Login = "sa";
			Settings.Psw = "";
		}

    #endregion

    #region Эвенты с кнопок
    
    private void btnAddField_Click(object sender, System.EventArgs e)
    {
      OnAddFieldToProfile();
    }

    private void btnRemoveField_Click(object sender, System.EventArgs e)
    {
      OnRemoveFieldFromProfile();
    }

		/// <summary>
		/// Splits panelFields into two equal grids with an 80-pixel gap for the buttons. With a
		/// panel height of 439, ctlTableFields gets (439-80)/2 = 179, ctlProfileFields starts at
		/// (439+80)/2 = 259 and is also 179 high. The add button is centred vertically at
		/// (439-56)/2 = 191. The two buttons sit on either side of the grid's centre: with Left 192
		/// and Width 308 the centre is 346, giving 298 and 370.
		/// </summary>
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
      ctlTableFields.Height = (panelFields.Height - 80)/2;
      ctlProfileFields.Top = (panelFields.Height + 80)/2;
      ctlProfileFields.Height = ctlTableFields.Height;
      btnAddField.Top = (panelFields.Height - btnAddField.Height)/2;
      btnAddField.Left = ctlProfileFields.Left + ctlProfileFields.Width/2 - btnAddField.Width;
      btnRemoveField.Top = panelFields.Height/2 - btnAddField.Height/2;
      btnRemoveField.Left = ctlProfileFields.Left + ctlProfileFields.Width/2 + btnRemoveField.Width/2;
		}

		/// <summary>
		/// Chooses the action by comparing the clicked button's Tag with the Tags set in
		/// InitializeComponent. Separator buttons have no Tag and match nothing.
		/// </summary>
		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Tag == btnOpenProf.Tag)
			{
				OnOpenProfile();
			}
			if (e.Button.Tag == btnCreateSQL.Tag)
			{
				OnCreateSQLScript();
			}
      if (e.Button.Tag == btnCreateProfFile.Tag)
      {
        OnCreateConfigFile();
      }
			if (e.Button.Tag == btnAbout.Tag)
			{
				OnAbout();
			}
		}

    /// <summary>
    /// Passes the stored connection settings into ProfileForm and copies them back only on OK. The
    /// settings are kept even if the later open fails.
    /// </summary>
    private void OnOpenProfile()
    {
      try
      {
        ProfileForm instance = new ProfileForm();
        instance.BaseType = Settings.BaseType;
        instance.SrvLocation = Settings.SrvLocation;
        instance.BaseName = Settings.BaseName;
        instance.Login = Settings.Login;
        instance.Password = Settings.Psw;

        if (instance.Execute() != DialogResult.OK)
        {
          return;
        }

        Settings.BaseType = instance.BaseType;
        Settings.SrvLocation = instance.SrvLocation;
        Settings.BaseName = instance.BaseName;
        Settings.Login = instance.Login;
        Settings.Psw = instance.Password;

        // The previous connection and all bindings are dropped before reopening, so no grid keeps
        // rows from the old database.
        CloseProfile();

        try
        {
          mpDatabase.Open(null, false);
        }
        catch (Exception e)
        {
          MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_13), e);
          return;
        }

        // An import runs only for the chosen import type. If it fails, the method returns before
        // the lists are filled, leaving the database open but the directory grid unbound.
        if (instance.SelectedImportType == ProfImportType.tpMask &&
          !LoadMaskProfile(instance.ImportPath, instance.ReplaceCurrent))
        {
          return;
        }
        if (instance.SelectedImportType == ProfImportType.tpCfgFile &&
          !LoadCfgFileProfile(instance.ImportPath))
        {
          return;
        }
        //{+Fill directories list
        string filter = string.Format("{0}=1 and {1}=1", SyncConst.DataPumpDirs.PumpDir, SyncConst.DataPumpDirs.SourceType);
        // The directory grid shows the directories whose pump and source-type flags are both 1,
        // sorted by name. LoadMaskProfile uses the same filter to decide which directories to
        // scan.
        ctlTableList.DataSource = mpDatabase.GetDir(SyncConst.DataPumpDirs.TableName, filter, SyncConst.DataPumpDirs.DirName,
          "", false);
				

        // The DataView behind the grid is locked against adding and deleting rows, so the user
        // cannot change the list through the grid.
        CurrencyManager dirList = (CurrencyManager)BindingContext[ctlTableList.DataSource, ctlTableList.DataMember];
        DataView viewDir = (DataView)dirList.List;
				viewDir.AllowDelete = false;
				viewDir.AllowNew = false;
				

			FillProfList();

        //}+Fill directories list
      }
      catch (Exception e)
      {
        Log.Write(e);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_32), e);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Builds one new active profile from a mask file. Its name is a message prefix plus the
    /// current time. It gets one field row for each qualifying front field of each pump directory.
    /// Returns false with nothing written if the file is missing, and false after a rollback and an
    /// error message if any step throws.
    /// </summary>
    private  bool LoadMaskProfile(string path, bool replace)
    {
      try
      {
        if (!File.Exists(path))
        {
          return false;
        }

        MaskParser parser = new MaskParser();
        parser.Open(path);
        // New rows get the next action ID, and each table gets its next update number. These
        // values are read before the transaction starts.
        int actionID = GetNextActionID();
        int actionNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        int actionFieldNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);
        DataTable actionTable = mpDatabase.GetDirSchema(SyncConst.SAMgrAction.TableName);
        DataTable actionFieldTable = mpDatabase.GetDirSchema(SyncConst.SAMgrActionFields.TableName);

          // The new action row is only staged in a schema-shaped DataTable here. UpdateDir writes
          // it later inside the transaction.
          DataRow row = actionTable.NewRow();
          row[SyncConst.SAMgrAction.ActionID] = actionID;
          row[SyncConst.SAMgrAction.ActionName] = CultureStrings.GetString(MessageID.Message_29) +
            DateTimeHelper.ToLogDate(DateTime.Now);
          row[SyncConst.DelFlagField] = 0;
          row[SyncConst.SAMgrAction.IsActive] = 1;
          row[SyncConst.UpdateNumField] = actionNum;
          actionTable.Rows.Add(row);

        string filter = string.Format("{0}=1 and {1}=1", SyncConst.DataPumpDirs.PumpDir, SyncConst.DataPumpDirs.SourceType);
        DataTable dirs = mpDatabase.GetDir(SyncConst.DataPumpDirs.TableName, filter, SyncConst.DataPumpDirs.DirName,
          "", false);
        foreach (DataRow dirRow in dirs.Rows)
        {
          string dirName = (string)dirRow[SyncConst.DataPumpDirs.DirName];
          bool isContainFixedValues = parser.IsContainFixedValues(dirName);
          ArrayList fields = parser.GetFrontDirFields(dirName);
          foreach (string fieldName in fields)
          {
            // The update-number column is never added as a profile field. Other fields are added
            // when the directory has fixed values in the mask, or when that field uses the
            // default.
            if (string.Compare(fieldName, SyncConst.UpdateNumField, true) != 0 && (isContainFixedValues ||
              parser.IsUseDefaultField(dirName, fieldName)))
            {
              row = actionFieldTable.NewRow();
              row[SyncConst.SAMgrActionFields.ActionID] = actionID;
              row[SyncConst.SAMgrActionFields.DirName] = dirName;
              row[SyncConst.SAMgrActionFields.FieldName] = fieldName;
              row[SyncConst.DelFlagField] = 0;
              row[SyncConst.UpdateNumField] = actionFieldNum;
              actionFieldTable.Rows.Add(row);
            }
          }
        }

        // If replace is set, the old profiles are soft-deleted, the new rows are written and both
        // update numbers are recorded, all in one transaction. DeleteAllProfiles joins this
        // transaction instead of opening its own. Because it reads the same maxima, the deleted
        // and new rows share update numbers unless another writer changed them in between.
        mpDatabase.BeginTransaction();
        if (replace)
        {
          DeleteAllProfiles();
        }
        mpDatabase.UpdateDir(actionTable);
        mpDatabase.UpdateDir(actionFieldTable);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionNum);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrActionFields.TableName, actionFieldNum);
        mpDatabase.EndTransaction(true);
        return true;
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_33), e);
        return false;
      }
    }

    /// <summary>
    /// Loads the action and action-field tables from a config file with ActionProfile.Load. Then it
    /// stamps every row with its table's next update number and replaces all existing profiles in
    /// one transaction. A missing file returns false with nothing changed.
    /// </summary>
    private bool LoadCfgFileProfile(string path)
    {
      try
      {
        if (!File.Exists(path))
        {
          return false;
        }
        DataTable actionTable = new DataTable();
        DataTable actionFieldTable = new DataTable();
        Hashtable hash = new Hashtable();
        ActionProfile.Load(path, ref hash, ref actionTable, ref actionFieldTable);
        int actionNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        int actionFieldNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);

        string filter = string.Format("{0}={1}", 
            SyncConst.DataPumpDirs.PumpDir, 
            SyncConst.DataPumpDirs.SourceType );

          // Every loaded row gets the same update number for its table, whatever value it had in
          // the file.
          foreach (DataRow row in actionTable.Rows)
          {
            row[SyncConst.UpdateNumField] = actionNum;
          }

        foreach (DataRow row in actionFieldTable.Rows)
        {
          row[SyncConst.UpdateNumField] = actionFieldNum;
        }

        mpDatabase.BeginTransaction();
        // Unlike LoadMaskProfile, this path always soft-deletes the current profiles first.
        // DeleteAllProfiles also records both update numbers in DataSyncDirs inside this
        // transaction.
        DeleteAllProfiles();
        mpDatabase.UpdateDir(actionTable);
        mpDatabase.UpdateDir(actionFieldTable);
        mpDatabase.EndTransaction(true);
        return true;
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_33), e);
        return false;
      }
    }

    /// <summary>
    /// Writes one insert statement for each non-deleted action row, then a blank line, then one for
    /// each non-deleted action-field row. Each statement sets the delete flag to 0 and the update
    /// number to 2, whatever the row holds in the database.
    /// </summary>
    private void OnCreateSQLScript()
    {
      scriptFileDialog.Filter = CultureStrings.GetString(MessageID.Message_30);
      if (scriptFileDialog.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      StreamWriter writer = null;
      try
      {
        const string format = "insert into {0}({1},{2},{3},{4},{5}) values({6},'{7}',{8},{9},{10});{11}";
        const string fieldFormat = "insert into {0}({1},{2},{3},{4},{5}) values({6},'{7}','{8}',{9},{10});{11}";
        string filter = string.Format("{0}=0", SyncConst.DelFlagField);
        int updateNum = 2;

        // FileMode.Create overwrites an existing file. The text is written in Windows code page
        // 1251, which matches the Cyrillic text used throughout the form.
        writer = new StreamWriter(File.Open(scriptFileDialog.FileName,
          FileMode.Create, FileAccess.ReadWrite, FileShare.None), Encoding.GetEncoding(1251));

        DataTable tab = mpDatabase.GetDir(SyncConst.SAMgrAction.TableName, filter, "", "", false);
        foreach (DataRow row in tab.Rows)
        {
          // Apostrophes in action names are doubled. For an action with ID 3, the name A'B and
          // IsActive 1, the values part becomes (3,'A''B',1,0,2).
          string line = string.Format(format, SyncConst.SAMgrAction.TableName, SyncConst.SAMgrAction.ActionID,
            SyncConst.SAMgrAction.ActionName, SyncConst.SAMgrAction.IsActive, SyncConst.DelFlagField, SyncConst.UpdateNumField,
            Convert.ToString(row[SyncConst.SAMgrAction.ActionID]), Convert.ToString(row[SyncConst.SAMgrAction.ActionName]).Replace("'", "''"),
            Convert.ToString(row[SyncConst.SAMgrAction.IsActive]), 0, updateNum, Environment.NewLine);
          writer.Write(line);
        }
        writer.Write(Environment.NewLine);
        tab = mpDatabase.GetDir(SyncConst.SAMgrActionFields.TableName, filter, "", "", false);
        foreach(DataRow row in tab.Rows)
        {
          string line = string.Format(fieldFormat, SyncConst.SAMgrActionFields.TableName,
            SyncConst.SAMgrActionFields.ActionID, SyncConst.SAMgrActionFields.DirName,
            SyncConst.SAMgrActionFields.FieldName, SyncConst.DelFlagField, SyncConst.UpdateNumField,
            Convert.ToString(row[SyncConst.SAMgrActionFields.ActionID]), Convert.ToString(row[SyncConst.SAMgrActionFields.DirName]),
            Convert.ToString(row[SyncConst.SAMgrActionFields.FieldName]), 0, updateNum, Environment.NewLine);
          writer.Write(line);
        }

        writer.Flush();

        MPMessage.ShowInfo(CultureStrings.GetString(MessageID.Message_38));
      }
      catch (Exception e)
      {
        Log.Write(e);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_31), e);
      }
      finally
      {
        if (writer != null)
        {
          writer.Close();
        }
      }
    }

    /// <summary>
    /// Saves the non-deleted action and action-field rows to the chosen file with
    /// ActionProfile.Save. The same file can later be imported through LoadCfgFileProfile. The
    /// script dialog is reused, with its filter switched for this file type.
    /// </summary>
    private void OnCreateConfigFile()
    {
      scriptFileDialog.Filter = CultureStrings.GetString(MessageID.Message_39);
      if (scriptFileDialog.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      try
      {
        string filter = string.Format("{0}=0", SyncConst.DelFlagField);
        DataTable actionTable = mpDatabase.GetDir(SyncConst.SAMgrAction.TableName, filter, "","", false);
        DataTable actionFieldTable = mpDatabase.GetDir(SyncConst.SAMgrActionFields.TableName, filter, "", "", false);

        Hashtable hash = new Hashtable();
        hash[SyncConst.SAMgrActionProf.ProfDescrKey] = "";

        ActionProfile.Save(scriptFileDialog.FileName, hash, actionTable, actionFieldTable);
        MPMessage.ShowInfo(CultureStrings.GetString(MessageID.Message_40));

      }
      catch (Exception e)
      {
        Log.Write(e);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_41), e);
      }
    }

    private void OnAbout()
    {
			try{QuaneRen.MP2003.Globals.Forms.AboutForm instance = new QuaneRen.MP2003.Globals.Forms.AboutForm();instance.Execute();}
			catch (Exception e){MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_1), e);}
    }

    /// <summary>
    /// Closes the connection, unbinds the three grids and empties the profile list, then recomputes
    /// control states. After this, UpdateGUI sees a closed database and an empty list.
    /// </summary>
    private void CloseProfile()
    {
      mpDatabase.Close();
      ctlTableList.DataSource = null;
      ctlTableFields.DataSource = null;
      ctlProfileFields.DataSource = null;
      ctlProfile.Items.Clear();
      UpdateGUI();
    }
    
    #endregion

    #region Доступность пунктов меню

    /// <summary>
    /// Enabling rules: the field buttons need their grid bound to a non-empty table and a selected
    /// profile. Add needs an open database. Edit and Delete need a selected profile. Delete-all,
    /// both exports and the three grids only need at least one profile in the list.
    /// </summary>
    private void UpdateGUI()
    {
      int actionID = CurActionID;
      btnAddField.Enabled = ctlTableFields.DataSource != null && 
        ((DataTable)ctlTableFields.DataSource).Rows.Count > 0 && actionID >= 0;
      btnRemoveField.Enabled = ctlProfileFields.DataSource != null && 
        ((DataTable)ctlProfileFields.DataSource).Rows.Count > 0 && actionID >= 0;

      btnAdd.Enabled = mpDatabase.IsOpened();
      btnEdit.Enabled = ctlProfile.Items.Count != 0 && actionID >= 0;
      btnDel.Enabled = ctlProfile.Items.Count != 0 && actionID >= 0;
      btnDelAll.Enabled = ctlProfile.Items.Count != 0;

      menuItemProfAdd.Enabled = mpDatabase.IsOpened();
      menuItemProfEdit.Enabled = ctlProfile.Items.Count != 0 && actionID >= 0;
      menuItemProfDel.Enabled = ctlProfile.Items.Count != 0 && actionID >= 0;
      menuItemProfDelAll.Enabled = ctlProfile.Items.Count != 0;
      menuItemCreateCfgFile.Enabled = ctlProfile.Items.Count != 0;
      menuItemCreateSQL.Enabled = ctlProfile.Items.Count != 0;
      btnCreateProfFile.Enabled = ctlProfile.Items.Count != 0;
      btnCreateSQL.Enabled = ctlProfile.Items.Count != 0;

      ctlTableList.Enabled = ctlProfile.Items.Count != 0;
      ctlTableFields.Enabled = ctlProfile.Items.Count != 0;
      ctlProfileFields.Enabled = ctlProfile.Items.Count != 0;

    }

    #endregion

    #region Profile List

    /// <summary>
    /// Обновляет список профилей
    /// </summary>
    private void FillProfList()
    {
      // The ItemCheck handler is detached while the list is rebuilt, so setting check states while
      // loading is never written back to the database.
      ctlProfile.ItemCheck -= new ItemCheckEventHandler(ctlProfile_ItemCheck);
      try
      {
        ctlProfile.Items.Clear();

        string filter = string.Format("{0}=0", SyncConst.DelFlagField);
        DataTable action = mpDatabase.GetDir(SyncConst.SAMgrAction.TableName, filter, SyncConst.SAMgrAction.ActionID,
          "", false);
        foreach (DataRow row in action.Rows)
        {
          AddProfItem(row);
        }
        // The first profile, in ActionID order, is selected so that its fields show at once.
        if (ctlProfile.Items.Count > 0)
        {
          ctlProfile.Items[0].Selected = true;
          ctlProfile.Items[0].Focused = true;
          UpdateProfile();
        }
      }
      finally
      {
        UpdateGUI();
        ctlProfile.ItemCheck += new ItemCheckEventHandler(ctlProfile_ItemCheck);
      }
    }
    #endregion

    private void menuItemCreateCfgFile_Click(object sender, System.EventArgs e)
    {
      OnCreateConfigFile();
    }


    #region Доп фунции для работы с кнопками
    /// <summary>
    /// The item keeps the ActionID in Tag for CurActionID, and puts the name in SubItems[1], where
    /// the edit and delete handlers read it. It is checked when IsActive is greater than 0.
    /// </summary>
    private void AddProfItem(DataRow row)
    {
      ListViewItem item = new ListViewItem();
	int isActive = Convert.ToInt32(row[SyncConst.SAMgrAction.IsActive]);
	if(isActive > 0) 
	  item.Checked = true;
	item.SubItems.Add(Convert.ToString(row[SyncConst.SAMgrAction.ActionName]));
	item.Tag = row[SyncConst.SAMgrAction.ActionID];
      ctlProfile.Items.Add(item);
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
      OnProfAdd();
    }

    private void btnEdit_Click(object sender, System.EventArgs e)
    {
      OnProfEdit();
    }

    private void btnDel_Click(object sender, System.EventArgs e)
    {
      OnProfDel();
    }

    /// <summary>
    /// Удаление всех профилей
    /// </summary>
    private void DeleteAllProfiles()
    {
      // doEndTran records whether this call opened the transaction. Only then does it commit or
      // roll back, so a caller such as LoadMaskProfile keeps control of its own transaction.
      bool doEndTran = false;
      try
      {
        int actionNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        int actionFieldNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);

        // Both tables are soft-deleted by setting the delete flag to 1 and a new update number,
        // and the numbers are recorded in DataSyncDirs. No rows are physically removed.
        if (!mpDatabase.InTransaction())
        {
          mpDatabase.BeginTransaction();
          doEndTran = true;
        }
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionNum);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrActionFields.TableName, actionFieldNum);
        Hashtable hash = new Hashtable();
        hash[SyncConst.UpdateNumField] = actionNum.ToString();
        hash[SyncConst.DelFlagField] = "1";
        mpDatabase.ModifyDir(SyncConst.SAMgrAction.TableName, hash, "");

        hash[SyncConst.UpdateNumField] = actionFieldNum.ToString();
        mpDatabase.ModifyDir(SyncConst.SAMgrActionFields.TableName, hash, "");
        if (doEndTran)
        {
          mpDatabase.EndTransaction(true);
        }
      }
      catch (Exception)
      {
        if (doEndTran)
        {
          mpDatabase.EndTransaction(false);
        }
        // The exception is always rethrown after any rollback, so the caller decides how to report
        // it.
        throw;
      }
    }

    private void btnDelAll_Click(object sender, System.EventArgs e)
    {
      OnProfDelAll();
    }

    /// <summary>
    /// Records updateNum as the current update number for the named table in DataSyncDirs. Every
    /// write handler calls this inside its transaction, with the same number it stamped on the
    /// rows.
    /// </summary>
    private void SetUpdateNumForDataSyncDirs(string dirName, int updateNum)
    {
      string filter = string.Format("{0}='{1}'", SyncConst.DataSyncDirs.DirName, dirName);
      Hashtable hash = new Hashtable();
      hash[SyncConst.DataSyncDirs.UpdateNum] = updateNum.ToString();
      mpDatabase.ModifyDir(SyncConst.DataSyncDirs.TableName, hash, filter);
    }

    /// <summary>
    /// Next action ID is the current maximum plus 1, or 1 when the table is empty and MAX returns
    /// DBNull. A maximum of 7 gives 8.
    /// </summary>
    private int GetNextActionID()
    {
      const string sql = "select max({1}) from {0}";
      string s = string.Format(sql, SyncConst.SAMgrAction.TableName, SyncConst.SAMgrAction.ActionID);

      IMPDbCommandExecuter exec = (IMPDbCommandExecuter)mpDatabase;
      object num = exec.GetScalar(s);
      int result = 1;
      if (!(num is DBNull))
      {
        result += Convert.ToInt32(num);
      }
      return result;
    }

    /// <summary>
    /// Next update number is the maximum recorded in DataSyncDirs for this table plus 1. When no
    /// entry exists and MAX returns DBNull, the result is 2. A recorded 5 gives 6.
    /// </summary>
    private int GetNextUpdateNum(string dirName)
    {
      const string sql = "select max({1}) from {0} where {2}='{3}'";
      string s = string.Format(sql, SyncConst.DataSyncDirs.TableName, SyncConst.DataSyncDirs.UpdateNum,
        SyncConst.DataSyncDirs.DirName, dirName);

      IMPDbCommandExecuter exec = (IMPDbCommandExecuter)mpDatabase;
      object num = exec.GetScalar(s);
      int result = 2;
      if (!(num is DBNull))
      {
        result = Convert.ToInt32(num) + 1;
      }
      return result;
    }

    /// <summary>
    /// Экранирует апострофы в строковом литерале SQL
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
      // Doubles each apostrophe so a profile name can be placed inside single quotes; it's becomes
      // it''s. Null is returned unchanged.
      return value == null ? value : value.Replace("'", "''");
    }


    #endregion

    #region ctl events

    private void ctlTableList_CurrentCellChanged(object sender, EventArgs e)
    {
      try
      {
        // Both field grids are cleared first, so an early return never leaves fields shown for a
        // table or profile that is no longer current. The focus leaves them first: a grid that
        // loses the focus once unbound fails.
        ctlTableList.Focus();
        ctlTableFields.DataSource = null;
				ctlProfileFields.DataSource = null;
        btnAddField.Enabled = false;
        btnRemoveField.Enabled = false;

        // A negative row or column means the grid has no current cell, so the field grids stay
        // empty.
        if (ctlTableList.CurrentCell.ColumnNumber < 0 ||
          ctlTableList.CurrentCell.RowNumber < 0)
        {
          return;
        }
        CurrencyManager dirManager = (CurrencyManager)BindingContext[ctlTableList.DataSource, ctlTableList.DataMember];
        DataView view = (DataView)dirManager.List;

        if (view == null)
        {
          return;
        }
        // A row index past the end of the view is ignored. This can happen while the grid is being
        // rebound.
        if (ctlTableList.CurrentCell.RowNumber > view.Count - 1)
        {
          return;
        }
        DataRowView drv = view[ctlTableList.CurrentCell.RowNumber];
        if (drv == null)
        {
          return;
        }
        string table = drv[SyncConst.DataSyncDirs.DirName] as string;
        if (table == null)
        {
          return;
        }

        UpdateFields(table);
      }
      catch (Exception ex)
      {
        Log.Write(ex, MPLogInfoHolder.GetLogInfo(LogEventCodes.DataServer.MP_HINT_ERROR));
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_28), ex);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Rebuilds both field grids for dirName and the selected profile. The profile grid gets that
    /// profile's non-deleted field rows. The table grid gets the schema columns not already in the
    /// profile, compared without regard to case. With no profile selected, the ID -1 is used in the
    /// filter.
    /// </summary>
    private void UpdateFields( string dirName)
    {
      try
      {
        DataTable dbFieldTable = mpDatabase.GetDirSchema(dirName);
        // The update-number column is removed from the schema copy, so it is never offered as a
        // field. This matches the exclusion in LoadMaskProfile.
        dbFieldTable.Columns.Remove(SyncConst.UpdateNumField);
        
        int actionID = CurActionID;
        // Only field rows that belong to this directory and action and are not marked deleted are
        // shown.
        const string profListSql = "{0}='{1}' and {2}={3} and {4}=0";
        string filter = string.Format(profListSql, SyncConst.SAMgrActionFields.DirName, dirName,
          SyncConst.SAMgrActionFields.ActionID, actionID, SyncConst.DelFlagField);

        DataTable tableFields = CreateDirFieldTable();
        DataTable profileFields = mpDatabase.GetDir(SyncConst.SAMgrActionFields.TableName, 
          filter, "", "", false);
        // Each schema column is checked against every profile field. A column with columns A,B,C
        // and profile fields b gives A and C in the table grid.
        foreach (DataColumn col in dbFieldTable.Columns)
        {
          bool isAdded = false;
          foreach (DataRow row in profileFields.Rows)
          {
            string fieldName = (string) row[SyncConst.SAMgrActionFields.FieldName];
            if (string.Compare(col.ColumnName, fieldName, true) == 0)
            {
              isAdded = true;
              break;
            }
          }
          if (!isAdded)
          {
            DataRow row = tableFields.NewRow();
            row[SyncConst.SAMgrActionFields.FieldName] = col.ColumnName;
            tableFields.Rows.Add(row);
          }
        }
        ctlTableFields.DataSource = tableFields;
        ctlProfileFields.DataSource = profileFields;
        // Both buttons also need a selected profile, so with ID -1 neither is enabled.
        btnAddField.Enabled = tableFields.Rows.Count > 0 && actionID >= 0;
        btnRemoveField.Enabled = profileFields.Rows.Count > 0 && actionID >= 0;

        {
          // Both new views are locked against adding and deleting rows through the grids. Changes
          // go only through the add and remove handlers.
          CurrencyManager fieldList = (CurrencyManager)BindingContext[ctlTableFields.DataSource, ctlTableFields.DataMember];
          DataView viewFields = (DataView)fieldList.List;
					viewFields.AllowDelete = false;
					viewFields.AllowNew = false;
					
          fieldList = (CurrencyManager)BindingContext[ctlProfileFields.DataSource, ctlProfileFields.DataMember];
          viewFields = (DataView)fieldList.List;
					viewFields.AllowDelete = false;
					viewFields.AllowNew = false;
        }
      }
      finally
      {
        UpdateGUI();
      }
    }


    /// <summary>
    /// Returns the selected profile's ActionID from its Tag, or -1 when nothing is selected.
    /// Callers use a negative value to mean "no profile".
    /// </summary>
    private int CurActionID
    {
      get
      {
        ListView.SelectedListViewItemCollection collection = ctlProfile.SelectedItems;
        if (collection.Count == 0)
        {
          return -1;
        }
        ListViewItem item = collection[0];
        return Convert.ToInt32(item.Tag);
      }
    }


    /// <summary>
    /// Формирование новой таблицы для отображения полей
    /// </summary>
    /// <returns>Новую таблицу</returns>
    private DataTable CreateDirFieldTable()
    {
      // The FieldName column is the primary key, so a field name can appear only once in the table
      // grid. The table is named DBFIELDS to match the grid's table style.
      DataTable table = new DataTable("DBFIELDS");
      DataColumn column = new DataColumn(SyncConst.SAMgrActionFields.FieldName, typeof (string));
      table.Columns.Add(column);

      table.PrimaryKey = new DataColumn[] { column, };
      return table;
    }


    #endregion

    private void ctlTableFields_SizeChanged(object sender, System.EventArgs e)
    {
      FieldsListGridResize();
    }

    private void ctlProfileFields_SizeChanged(object sender, System.EventArgs e)
    {
      ProfFieldsListGridResize();
    }

		private void ctlProfile_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnProfSelected();
		}

    /// <summary>
    /// Runs after a mouse or key release in the list. If the list is non-empty but nothing is
    /// selected, the first item is reselected, so clicking empty space still leaves a profile
    /// shown.
    /// </summary>
    private void OnProfSelected()
    {
      if (ctlProfile.Items.Count == 0)
      {
        return;
      }

      try
      {
        ListView.SelectedIndexCollection collection = ctlProfile.SelectedIndices;
        if (collection.Count == 0)
        {
          ctlProfile.Items[0].Selected = true;
          ctlProfile.Items[0].Focused = true;
        }
        UpdateProfile();
      }
      finally
      {
        UpdateGUI();
      }
    }

    private void ctlProfile_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
			OnProfSelected();
		}

    #region Обработчики с менюшки

    /// <summary>
    /// Adds a profile after ProfileItemForm returns OK. ItemCheck is detached so adding the checked
    /// item is not treated as a user toggle.
    /// </summary>
    private void OnProfAdd()
    {
      ctlProfile.ItemCheck -= new ItemCheckEventHandler(ctlProfile_ItemCheck);
      try
      {
        ProfileItemForm instance = new ProfileItemForm();
        if (instance.Execute(true) != DialogResult.OK)
        {
          return;
        }
        IMPDbCommandExecuter executer = (IMPDbCommandExecuter)mpDatabase;
        const string check = "select count(*) from {0} where {1}='{2}' and {3}=0";
        string s = string.Format(check, SyncConst.SAMgrAction.TableName, SyncConst.SAMgrAction.ActionName, EscapeSqlLiteral(instance.ProfName), 
          SyncConst.DelFlagField);
        object count = executer.GetScalar(s);
        // The name must be unique among non-deleted profiles. A match stops the add with an error
        // and nothing is written.
        if (!(count is DBNull) && Convert.ToInt32(count) != 0)
        {
          MPMessage.ShowError(string.Format(CultureStrings.GetString(MessageID.Message_22), instance.ProfName));
          return;
        }

        // The ID and update number are read before the transaction. The row's checked state comes
        // from the dialog.
        int actionID = GetNextActionID();
        int actionNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);

        mpDatabase.BeginTransaction();
        DataTable actionTable = mpDatabase.GetDirSchema(SyncConst.SAMgrAction.TableName);
        DataRow row = actionTable.NewRow();
        row[SyncConst.SAMgrAction.ActionID] = actionID;
        row[SyncConst.SAMgrAction.ActionName] = instance.ProfName;
		row[SyncConst.SAMgrAction.IsActive] = instance.IsProfActive ? 1 : 0;
        row[SyncConst.UpdateNumField] = actionNum;
        row[SyncConst.DelFlagField] = 0;
        actionTable.Rows.Add(row);

        mpDatabase.UpdateDir(actionTable);

        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionNum);
        mpDatabase.EndTransaction(true);
        AddProfItem(row);

        // AddProfItem appends at the end, so the last item is the new profile. It is selected so
        // its fields load.
        ctlProfile.Items[ctlProfile.Items.Count - 1].Selected = true;
        UpdateProfile();
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_23), e);
      }
      finally
      {
        ctlProfile.ItemCheck += new ItemCheckEventHandler(ctlProfile_ItemCheck);
        UpdateGUI();
      }
    }

    /// <summary>
    /// Edits the name and active flag of the selected profile. ItemCheck is detached so setting
    /// item.Checked afterwards does not trigger a second database write.
    /// </summary>
    private void OnProfEdit()
    {
      ctlProfile.ItemCheck -= new ItemCheckEventHandler(ctlProfile_ItemCheck);
      try
      {
        ListView.SelectedListViewItemCollection collection = ctlProfile.SelectedItems;
        if (collection.Count == 0)
        {
          return;
        }
        ListViewItem item = collection[0];
        int id = Convert.ToInt32(item.Tag);
        ProfileItemForm instance = new ProfileItemForm();
		instance.IsProfActive = item.Checked;
        instance.ProfName = item.SubItems[1].Text;
        if (instance.Execute(true) != DialogResult.OK)
        {
          return;
        }
        string sql = string.Format("{0}='{1}' and {2}=0", 
          SyncConst.SAMgrAction.ActionName, EscapeSqlLiteral(instance.ProfName), SyncConst.DelFlagField);
        DataTable table = mpDatabase.GetDir(SyncConst.SAMgrAction.TableName, sql, "", "", false);
				
        // A name is a conflict only when another profile's ID holds it, so saving without renaming
        // is allowed.
        if (table.Rows.Count > 0)
        {
          int actionID = Convert.ToInt32(table.Rows[0][SyncConst.SAMgrAction.ActionID]);
          if (actionID != id)
          {
            MPMessage.ShowError(string.Format(CultureStrings.GetString(MessageID.Message_22), instance.ProfName));
            return;
          }
        }
        int actionUpdateNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        sql = string.Format("{0}={1}", SyncConst.SAMgrAction.ActionID, id);
        // The row is looked up again by ID alone. It is saved with the delete flag reset to 0 and
        // a new update number.
        table = mpDatabase.GetDir(SyncConst.SAMgrAction.TableName, sql, "", "", false);
        if (table.Rows.Count == 0)
        {
          MPMessage.ShowError(string.Format(CultureStrings.GetString(MessageID.Message_25), id));
          return;
        }
        table.Rows[0][SyncConst.SAMgrAction.ActionName] = instance.ProfName;
        table.Rows[0][SyncConst.SAMgrAction.IsActive] = instance.IsProfActive ? 1 : 0;
        table.Rows[0][SyncConst.UpdateNumField] = actionUpdateNum;
        table.Rows[0][SyncConst.DelFlagField] = 0;
        mpDatabase.BeginTransaction();

        mpDatabase.UpdateDir(table);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionUpdateNum);
        mpDatabase.EndTransaction(true);
        // The list item is changed only after the commit succeeds, so the list still matches the
        // database on failure.
        item.Checked = instance.IsProfActive;
        item.SubItems[1].Text = instance.ProfName;
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_34), e);
      }
      finally
      {
        ctlProfile.ItemCheck += new ItemCheckEventHandler(ctlProfile_ItemCheck);
        UpdateGUI();
      }
    }

    /// <summary>
    /// After a Yes answer, soft-deletes the selected profile and all its field rows in one
    /// transaction. Each table gets its own new update number, recorded in DataSyncDirs.
    /// </summary>
    private void OnProfDel()
    {
      try
      {
        ListView.SelectedListViewItemCollection collection = ctlProfile.SelectedItems;
        if (collection.Count == 0)
        {
          return;
        }
        ListViewItem item = collection[0];
        int id = Convert.ToInt32(item.Tag);
        string quest = string.Format(CultureStrings.GetString(MessageID.Message_26), item.SubItems[1].Text);
        if (MPMessage.YesNoQuestion(quest) != DialogResult.Yes)
        {
          return;
        }
        int actionUpdateNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        int fieldUpdateNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);
        
        mpDatabase.BeginTransaction();
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionUpdateNum);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrActionFields.TableName, fieldUpdateNum);

        string filter = string.Format("{0}={1}", SyncConst.SAMgrAction.ActionID, id);
        Hashtable hash = new Hashtable();
        hash[SyncConst.UpdateNumField] = actionUpdateNum.ToString();
        hash[SyncConst.DelFlagField] = "1";
        mpDatabase.ModifyDir(SyncConst.SAMgrAction.TableName, hash, filter);

        filter = string.Format("{0}={1}", SyncConst.SAMgrActionFields.ActionID, id);
        hash[SyncConst.UpdateNumField] = fieldUpdateNum.ToString();
        mpDatabase.ModifyDir(SyncConst.SAMgrActionFields.TableName, hash, filter);
        mpDatabase.EndTransaction(true);

        // After removal the first remaining item is selected. UpdateProfile then loads its fields,
        // or clears the field grid when the list is empty.
        ctlProfile.Items.Remove(item);
        if (ctlProfile.Items.Count > 0)
        {
          ctlProfile.Items[0].Selected = true;
        }
        UpdateProfile();
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_35), e);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Deletes every profile through DeleteAllProfiles after a confirmation, then empties the list.
    /// </summary>
    private void OnProfDelAll()
    {
      try
      {
        // A selected item is required even though every profile is deleted, so the command does
        // nothing without a selection.
        ListView.SelectedListViewItemCollection collection = ctlProfile.SelectedItems;
        if (collection.Count == 0)
        {
          return;
        }
        string quest = CultureStrings.GetString(MessageID.Message_27);
        if (MPMessage.YesNoQuestion(quest) != DialogResult.Yes)
        {
          return;
        }
        DeleteAllProfiles();
        ctlProfile.Items.Clear();
        UpdateProfile();
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_35), e);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Shows the selected profile's fields for the first directory. It clears the profile grid,
    /// moves the directory grid to row 0 and calls UpdateFields. It returns early with no profile,
    /// no directories or no current row.
    /// </summary>
    private void UpdateProfile()
    {
      // The focus leaves the profile fields before they are unbound (see ctlTableList_CurrentCellChanged).
      ctlProfile.Focus();
      ctlProfileFields.DataSource = null;
      int actionID = CurActionID;
      if (actionID < 0)
      {
        return;
      }
      if (ctlTableList.DataSource == null || ((DataTable) ctlTableList.DataSource).Rows.Count == 0)
      {
        return;
      }
			
      // The directory grid is moved back to row 0 on each profile change, so the first directory's
      // fields are always shown first.
      ctlTableList.CurrentRowIndex = 0;
      ctlTableList.Select(ctlTableList.CurrentRowIndex);
			
      CurrencyManager cm = (CurrencyManager)BindingContext[ctlTableList.DataSource, ctlTableList.DataMember];
      if (cm.Position < 0)
      {
        return;
      }
      DataView view = (DataView)cm.List;
      DataRowView row = view[cm.Position];
      if (row == null)
      {
        return;
      }
      string dirName = row[SyncConst.DataSyncDirs.DirName] as string;
      if (dirName == null)
      { 
        return;
      }

      UpdateFields(dirName);
    }

    #endregion

    /// <summary>
    /// ItemCheck fires before the check state changes, so item.Checked still holds the old value.
    /// The stored IsActive is its opposite: a checked item is saved as 0.
    /// </summary>
    private void ctlProfile_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      try
      {
        ListViewItem item = ctlProfile.Items[e.Index];
        int id = Convert.ToInt32(item.Tag);
        int actionUpdateNum = GetNextUpdateNum(SyncConst.SAMgrAction.TableName);
        string filter = string.Format("{0}={1}", SyncConst.SAMgrAction.ActionID, id);
        Hashtable hash = new Hashtable();
        hash[SyncConst.UpdateNumField] = actionUpdateNum.ToString();
        hash[SyncConst.SAMgrAction.IsActive] = item.Checked ? "0" : "1";

        mpDatabase.BeginTransaction();
        mpDatabase.ModifyDir(SyncConst.SAMgrAction.TableName, hash, filter);

        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrAction.TableName, actionUpdateNum);
        mpDatabase.EndTransaction(true);

        item.Selected = true;
        item.Focused = true;
        UpdateProfile();
      }
      catch (Exception ex)
      {
        Log.Write(ex);
        mpDatabase.EndTransaction(false);
        // On failure, setting NewValue back to CurrentValue cancels the change. The checkbox then
        // still matches the database after the rollback.
        e.NewValue = e.CurrentValue;
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_34), ex);
      }
    }

    private void ctlTableList_DoubleClick(object sender, System.EventArgs e)
    {
      OnAddFieldToProfile();
    }

    /// <summary>
    /// Adds the selected table field to the selected profile for the current directory as a new
    /// field row. The new update number is recorded in DataSyncDirs. Afterwards it rebuilds the
    /// grids and keeps the cursor near its old row.
    /// </summary>
    private void OnAddFieldToProfile()
    {
      try
      {
        int actionID = CurActionID;
        if (actionID < 0)
        {
          return;
        }

        CurrencyManager dirManager = (CurrencyManager) BindingContext[ctlTableList.DataSource, ctlTableList.DataMember];
        if (dirManager.Position < 0)
        {
          return;
        }
        DataView view = (DataView)dirManager.List;
        DataRowView dirRow = view[dirManager.Position];
        if (dirRow == null)
        {
          return;
        }
        string dirName = (string)dirRow[SyncConst.DataSyncDirs.DirName];

        CurrencyManager fieldManager = (CurrencyManager) BindingContext[ctlTableFields.DataSource, ctlTableFields.DataMember];
        if (fieldManager.Position < 0)
        {
          return;
        }
        view = (DataView)fieldManager.List;
        DataRowView fieldRow = view[fieldManager.Position];
        if (fieldRow == null)
        {
          return;
        }
        string fieldName = (string)fieldRow[SyncConst.SAMgrActionFields.FieldName];

        int fieldNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);

        DataTable actionFieldTable = mpDatabase.GetDirSchema(SyncConst.SAMgrActionFields.TableName);
        DataRow row = actionFieldTable.NewRow();
        row[SyncConst.UpdateNumField] = fieldNum;
        row[SyncConst.DelFlagField] = 0;
        row[SyncConst.SAMgrActionFields.FieldName] = fieldName;
        row[SyncConst.SAMgrActionFields.DirName] = dirName;
        row[SyncConst.SAMgrActionFields.ActionID] = actionID;
        actionFieldTable.Rows.Add(row);

        mpDatabase.BeginTransaction();
        mpDatabase.UpdateDir(actionFieldTable);

        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrActionFields.TableName, fieldNum);

        mpDatabase.EndTransaction(true);
        // The old row index is kept, but it wraps to 0 if the shorter list no longer has it. With
        // five fields and the last at position 4 added, four remain, 4 is greater than 3, and the
        // cursor goes to 0.
        int pos = fieldManager.Position;
        UpdateFields(dirName);
        int dbCount = ((DataTable) ctlTableFields.DataSource).Rows.Count;
        if (pos > dbCount - 1)
        {
          pos = 0;
        }
        if (dbCount > 0)
        {
          ctlTableFields.CurrentRowIndex = pos;
          fieldManager.Refresh();
        }
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_36), e);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Soft-deletes the one field row that matches the current profile, directory and selected
    /// field name. It then rebuilds the grids and restores the cursor in the same way as
    /// OnAddFieldToProfile.
    /// </summary>
    private void OnRemoveFieldFromProfile()
    {
      try
      {
        int actionID = CurActionID;
        if (actionID < 0)
        {
          return;
        }

        CurrencyManager dirManager = (CurrencyManager) BindingContext[ctlTableList.DataSource, ctlTableList.DataMember];
        if (dirManager.Position < 0)
        {
          return;
        }
        DataView view = (DataView)dirManager.List;
        DataRowView dirRow = view[dirManager.Position];
        if (dirRow == null)
        {
          return;
        }
        string dirName = (string)dirRow[SyncConst.DataSyncDirs.DirName];

        CurrencyManager fieldManager = (CurrencyManager) BindingContext[ctlProfileFields.DataSource, ctlProfileFields.DataMember];
        if (fieldManager.Position < 0)
        {
          return;
        }
        view = (DataView)fieldManager.List;
        DataRowView fieldRow = view[fieldManager.Position];
        if (fieldRow == null)
        {
          return;
        }
        string fieldName = (string)fieldRow[SyncConst.SAMgrActionFields.FieldName];

        int fieldNum = GetNextUpdateNum(SyncConst.SAMgrActionFields.TableName);
        // The filter matches by action ID, directory and field name together, so the same field
        // used by other profiles or directories is left alone.
        string filter = string.Format("{0}={1} and {2}='{3}' and {4}='{5}'", SyncConst.SAMgrActionFields.ActionID, actionID,
          SyncConst.SAMgrActionFields.DirName, dirName, SyncConst.SAMgrActionFields.FieldName, fieldName);
        Hashtable hash = new Hashtable();
        hash[SyncConst.UpdateNumField] = fieldNum.ToString();
        hash[SyncConst.DelFlagField] = "1";
        mpDatabase.BeginTransaction();
        mpDatabase.ModifyDir(SyncConst.SAMgrActionFields.TableName, hash, filter);
        SetUpdateNumForDataSyncDirs(SyncConst.SAMgrActionFields.TableName, fieldNum);
        mpDatabase.EndTransaction(true);

        int pos = fieldManager.Position;
        UpdateFields(dirName);
        int profCount = ((DataTable) ctlProfileFields.DataSource).Rows.Count;
        if (pos > profCount - 1)
        {
          pos = 0;
        }
        if (profCount > 0)
        {
          ctlProfileFields.CurrentRowIndex = pos;
          fieldManager.Refresh();
        }
      }
      catch (Exception e)
      {
        Log.Write(e);
        mpDatabase.EndTransaction(false);
        MPMessage.ShowErrorEx(CultureStrings.GetString(MessageID.Message_37), e);
      }
      finally
      {
        UpdateGUI();
      }
    }

    /// <summary>
    /// Double-clicking a profile field removes it, and double-clicking a table field adds it; the
    /// buttons do the same.
    /// </summary>
    private void ctlProfileFields_DoubleClick(object sender, System.EventArgs e)
    {
      OnRemoveFieldFromProfile();
    }

    private void ctlTableFields_DoubleClick(object sender, System.EventArgs e)
    {
      OnAddFieldToProfile();
    }



		private void menuItemProfAdd_Click(object sender, System.EventArgs e)
		{
			OnProfAdd();
		}

		private void menuItemProfEdit_Click(object sender, System.EventArgs e)
		{
			OnProfEdit();
		}

		private void menuItemProfDel_Click(object sender, System.EventArgs e)
		{
			OnProfDel();
		}

		private void menuItemProfDelAll_Click(object sender, System.EventArgs e)
		{
			OnProfDelAll();
		}



  }
}
