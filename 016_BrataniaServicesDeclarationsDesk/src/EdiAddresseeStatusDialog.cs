/*
 * Shows a declaration's status details in a Janus GridEX grid and lets the user re-sort, regroup
 * and hide its columns from a right-click header menu. The constructor builds the form, loads the
 * saved grid configuration and window size, shows the columns that fit the declaration type, and
 * only then binds the rows. Each record row gets a status icon while it is formatted. Right-button
 * MouseDown records the clicked header column in _colDropDown and updates the menu items, MouseUp
 * shows the menu, and the command handlers act on that column. On closing, the grid configuration
 * and window size are saved again.
 */
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using Valdera.Kernel.Collections;
using Janus.Windows.GridEX;
using Bratania.Shell.Desktop;
using Bratania.Shell.Desktop.Main;
using Bratania.Shell.Desktop.Main.Serialization;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Bratania.Services.Declarations.Desktop.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Holds the form, the declaration it displays and the desktop service it uses for styling and
	/// as the field chooser's owner.
	/// </summary>
	internal class EdiAddresseeStatusDialog : Form
	{
		private EdiVatDesktopService _desktopService;
		private EdiDeclaration _declaration;
		private IEdiDeclarationManager _declarationManager;
		
		public EdiAddresseeStatusDialog(EdiVatDesktopService desktopService, IEdiDeclarationManager declarationManager, EdiDeclaration declaration)
		{
			_desktopService = desktopService;
			_declaration = declaration;
			_declarationManager = declarationManager;
			// Built from a resource before InitializeComponent; _loadConfiguration later gives the
			// grid a clone of it as its DesignTimeLayout, replacing the layout set in
			// InitializeComponent.
			_gridLayout = new GridEXLayout()
			{
				LayoutString = Resources.gridLayout_status
			};

			InitializeComponent();

			// Restores the size kept in application settings; EdiAddresseeStatusDialog_Closing
			// writes it back, so the dialog reopens at its last size.
			Size = BrataniaApplicationSettings.AddresseeStatusSize;
			// The order matters: the controls must exist before styling and configuration.
			// SetVisibleColumnsByType runs after the saved configuration is applied, so its column
			// visibility wins over what was saved. Binding comes last, once the layout is final.
			_init();
			_loadConfiguration();
			EdiDeclarationPage.SetVisibleColumnsByType(_gridEXStatusDetail.RootTable, _declaration.Type, null, true);
			_fillGrid();
		}
		
		/// <summary>
		/// Gives the close button, panel manager and grid the main form's VisualStyleManager so the
		/// dialog matches the application, then sets selection, sizing, filtering and highlight
		/// options on the grid.
		/// </summary>
		private void _init()
		{
			var mainForm = _desktopService.DesktopManager.MainForm;
			_buttonClose.VisualStyleManager = mainForm.VisualStyleManager;
			uiPanelManager1.VisualStyleManager = mainForm.VisualStyleManager;
			GridEX grid = _gridEXStatusDetail;
			grid.VisualStyleManager = mainForm.VisualStyleManager;
			grid.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
			grid.ColumnAutoResize = false;
			// With auto-resize off, columns take the width of their cells and header instead of
			// being stretched to fill the grid.
			grid.ColumnAutoSizeMode = Janus.Windows.GridEX.ColumnAutoSizeMode.AllCellsAndHeader;
			grid.DefaultBackColorAlphaMode = Janus.Windows.GridEX.AlphaMode.Matte;
			grid.DynamicFiltering = true;
			grid.FocusCellDisplayMode = Janus.Windows.GridEX.FocusCellDisplayMode.Solid;
			grid.ThemedAreas = Janus.Windows.GridEX.ThemedArea.All;
			grid.EmptyRows = true;
			grid.SelectedFormatStyle.Alpha = 200;
			grid.SelectedFormatStyle.BackColorAlphaMode = Janus.Windows.GridEX.AlphaMode.MatteAndShader;
		}
		
		private void _fillGrid()
		{
			// The grid is bound to the list that MakeWriteable returns rather than to
			// StatusDetails itself; the empty data member binds the list directly.
			UbiList<EdiStatusDetail> list = _declaration.StatusDetails.MakeWriteable();
			_gridEXStatusDetail.SetDataBinding(list, string.Empty);
		}

		/// <summary>
		/// components owns the image lists and the panel and command managers created with it, so
		/// disposing it releases them with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree: uiPanel0 fills the form and holds panel1 with the grid and
		/// panel2 with the close button docked at the bottom. The command manager attached to the
		/// grid supplies the header context menu. Its items reuse the Keys of the base commands,
		/// which gives them their text and images, and each item's Click and the grid's events are
		/// wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EdiAddresseeStatusDialog));
			Janus.Windows.GridEX.GridEXLayout _gridEXStatusDetail_DesignTimeLayout = new Janus.Windows.GridEX.GridEXLayout();
			this._iconsGrid = new System.Windows.Forms.ImageList(this.components);
			this._iconsColumnHeader = new System.Windows.Forms.ImageList(this.components);
			this.uiPanelManager1 = new Janus.Windows.UI.Dock.UIPanelManager(this.components);
			this.uiPanel0 = new Janus.Windows.UI.Dock.UIPanel();
			this.uiPanel0Container = new Janus.Windows.UI.Dock.UIPanelInnerContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this._gridEXStatusDetail = new Janus.Windows.GridEX.GridEX();
			this.LeftRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
			this.popupMenusManager = new Janus.Windows.UI.CommandBars.UICommandManager(this.components);
			this.BottomRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
			this.CmdAscSort = new Janus.Windows.UI.CommandBars.UICommand("CmdAscSort");
			this.CmdDescSort = new Janus.Windows.UI.CommandBars.UICommand("CmdDescSort");
			this.CmdGroup = new Janus.Windows.UI.CommandBars.UICommand("CmdGroup");
			this.CmdBoxGroup = new Janus.Windows.UI.CommandBars.UICommand("CmdBoxGroup");
			this.CmdDeleteColumn = new Janus.Windows.UI.CommandBars.UICommand("CmdDeleteColumn");
			this.CmdSelectFields = new Janus.Windows.UI.CommandBars.UICommand("CmdSelectFields");
			this.popupMenuColumnHeader = new Janus.Windows.UI.CommandBars.UIContextMenu();
			this.CmdAscSort1 = new Janus.Windows.UI.CommandBars.UICommand("CmdAscSort");
			this.CmdDescSort1 = new Janus.Windows.UI.CommandBars.UICommand("CmdDescSort");
			this.Separator1 = new Janus.Windows.UI.CommandBars.UICommand("Separator");
			this.CmdGroup1 = new Janus.Windows.UI.CommandBars.UICommand("CmdGroup");
			this.CmdBoxGroup1 = new Janus.Windows.UI.CommandBars.UICommand("CmdBoxGroup");
			this.Separator2 = new Janus.Windows.UI.CommandBars.UICommand("Separator");
			this.CmdDeleteColumn1 = new Janus.Windows.UI.CommandBars.UICommand("CmdDeleteColumn");
			this.CmdSelectFields1 = new Janus.Windows.UI.CommandBars.UICommand("CmdSelectFields");
			this.RightRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
			this.TopRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
			this._iconsGridSmall = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this._buttonClose = new Janus.Windows.EditControls.UIButton();
			((System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.uiPanel0)).BeginInit();
			this.uiPanel0.SuspendLayout();
			this.uiPanel0Container.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._gridEXStatusDetail)).BeginInit();
			this._gridEXStatusDetail.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenusManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuColumnHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _iconsGrid
			// 
			this._iconsGrid.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this._iconsGrid.ImageSize = new System.Drawing.Size(16, 16);
			this._iconsGrid.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _iconsColumnHeader
			// 
			this._iconsColumnHeader.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_iconsColumnHeader.ImageStream")));
			this._iconsColumnHeader.TransparentColor = System.Drawing.Color.Transparent;
			this._iconsColumnHeader.Images.SetKeyName(0, "");
			this._iconsColumnHeader.Images.SetKeyName(1, "");
			this._iconsColumnHeader.Images.SetKeyName(2, "");
			this._iconsColumnHeader.Images.SetKeyName(3, "");
			this._iconsColumnHeader.Images.SetKeyName(4, "");
			// 
			// uiPanelManager1
			// 
			this.uiPanelManager1.ContainerControl = this;
			this.uiPanel0.Id = new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace");
			this.uiPanelManager1.Panels.Add(this.uiPanel0);
			// 
			// Design time panel info
			// 
			this.uiPanelManager1.BeginPanelInfo();
			this.uiPanelManager1.AddDockPanelInfo(new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace"), Janus.Windows.UI.Dock.PanelDockStyle.Fill, new System.Drawing.Size(617, 261), true);
			this.uiPanelManager1.AddFloatingPanelInfo(new System.Guid("11583ae3-2614-4e2c-a0b3-ec6f69d3dace"), new System.Drawing.Point(-1, -1), new System.Drawing.Size(-1, -1), false);
			this.uiPanelManager1.EndPanelInfo();
			// 
			// uiPanel0
			// 
			this.uiPanel0.BorderPanel = Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.CaptionVisible = Janus.Windows.UI.InheritableBoolean.False;
			this.uiPanel0.InnerContainer = this.uiPanel0Container;
			this.uiPanel0.Location = new System.Drawing.Point(3, 3);
			this.uiPanel0.Name = "uiPanel0";
			this.uiPanel0.Size = new System.Drawing.Size(617, 261);
			this.uiPanel0.TabIndex = 4;
			this.uiPanel0.Text = "Panel 0";
			// 
			// uiPanel0Container
			// 
			this.uiPanel0Container.Controls.Add(this.panel1);
			this.uiPanel0Container.Controls.Add(this.panel2);
			this.uiPanel0Container.Location = new System.Drawing.Point(0, 0);
			this.uiPanel0Container.Name = "uiPanel0Container";
			this.uiPanel0Container.Size = new System.Drawing.Size(617, 261);
			this.uiPanel0Container.TabIndex = 0;
			this.uiPanel0Container.Text = "²";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Controls.Add(this._gridEXStatusDetail);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(617, 227);
			this.panel1.TabIndex = 5;
			// 
			// _gridEXStatusDetail
			// 
			this._gridEXStatusDetail.AllowDrop = true;
			this._gridEXStatusDetail.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
			this._gridEXStatusDetail.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><GroupByBoxInfo>Faite" +
    "s glisser ici l\'en-tête d\'une colonne pour regrouper par cette colonne.</GroupBy" +
    "BoxInfo></LocalizableData>";
			this._gridEXStatusDetail.Controls.Add(this.LeftRebar1);
			this._gridEXStatusDetail.Controls.Add(this.RightRebar1);
			this._gridEXStatusDetail.Controls.Add(this.TopRebar1);
			this._gridEXStatusDetail.Controls.Add(this.BottomRebar1);
			_gridEXStatusDetail_DesignTimeLayout.LayoutString = resources.GetString("_gridEXStatusDetail_DesignTimeLayout.LayoutString");
			this._gridEXStatusDetail.DesignTimeLayout = _gridEXStatusDetail_DesignTimeLayout;
			this._gridEXStatusDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this._gridEXStatusDetail.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this._gridEXStatusDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._gridEXStatusDetail.GroupByBoxVisible = false;
			this._gridEXStatusDetail.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXStatusDetail.ImageList = this._iconsGridSmall;
			this._gridEXStatusDetail.Location = new System.Drawing.Point(0, 0);
			this._gridEXStatusDetail.Name = "_gridEXStatusDetail";
			this._gridEXStatusDetail.Size = new System.Drawing.Size(617, 227);
			this._gridEXStatusDetail.TabIndex = 0;
			this._gridEXStatusDetail.GroupsChanging += new Janus.Windows.GridEX.GroupsChangingEventHandler(this._gridGroupsChanging);
			this._gridEXStatusDetail.FormattingRow += new Janus.Windows.GridEX.RowLoadEventHandler(this._gridEXStatusDetail_FormattingRow);
			this._gridEXStatusDetail.MouseDown += new System.Windows.Forms.MouseEventHandler(this._gridEXStatusDetail_MouseDown);
			this._gridEXStatusDetail.MouseUp += new System.Windows.Forms.MouseEventHandler(this._gridEXStatusDetail_MouseUp);
			// 
			// LeftRebar1
			// 
			this.LeftRebar1.CommandManager = this.popupMenusManager;
			this.LeftRebar1.Dock = System.Windows.Forms.DockStyle.Left;
			this.LeftRebar1.Location = new System.Drawing.Point(0, 0);
			this.LeftRebar1.Name = "LeftRebar1";
			this.LeftRebar1.Size = new System.Drawing.Size(0, 227);
			// 
			// popupMenusManager
			// 
			this.popupMenusManager.BottomRebar = this.BottomRebar1;
			this.popupMenusManager.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CmdAscSort,
            this.CmdDescSort,
            this.CmdGroup,
            this.CmdBoxGroup,
            this.CmdDeleteColumn,
            this.CmdSelectFields});
			this.popupMenusManager.ContainerControl = this._gridEXStatusDetail;
			this.popupMenusManager.ContextMenus.AddRange(new Janus.Windows.UI.CommandBars.UIContextMenu[] {
            this.popupMenuColumnHeader});
			this.popupMenusManager.EditContextMenu.Key = "";
			this.popupMenusManager.Id = new System.Guid("55442e11-0300-4f9b-853a-fc1a4e27d4af");
			this.popupMenusManager.ImageList = this._iconsColumnHeader;
			this.popupMenusManager.LeftRebar = this.LeftRebar1;
			this.popupMenusManager.RightRebar = this.RightRebar1;
			this.popupMenusManager.TopRebar = this.TopRebar1;
			// 
			// BottomRebar1
			// 
			this.BottomRebar1.CommandManager = this.popupMenusManager;
			this.BottomRebar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomRebar1.Location = new System.Drawing.Point(0, 227);
			this.BottomRebar1.Name = "BottomRebar1";
			this.BottomRebar1.Size = new System.Drawing.Size(617, 0);
			// 
			// CmdAscSort
			// 
			this.CmdAscSort.ImageIndex = 0;
			this.CmdAscSort.Key = "CmdAscSort";
			this.CmdAscSort.Name = "CmdAscSort";
			this.CmdAscSort.Text = "Tri croissant";
			// 
			// CmdDescSort
			// 
			this.CmdDescSort.ImageIndex = 1;
			this.CmdDescSort.Key = "CmdDescSort";
			this.CmdDescSort.Name = "CmdDescSort";
			this.CmdDescSort.Text = "Tri décroissant";
			// 
			// CmdGroup
			// 
			this.CmdGroup.ImageIndex = 2;
			this.CmdGroup.Key = "CmdGroup";
			this.CmdGroup.Name = "CmdGroup";
			this.CmdGroup.Text = "Regrouper par ce champ";
			// 
			// CmdBoxGroup
			// 
			this.CmdBoxGroup.ImageIndex = 3;
			this.CmdBoxGroup.Key = "CmdBoxGroup";
			this.CmdBoxGroup.Name = "CmdBoxGroup";
			this.CmdBoxGroup.Text = "Boîte de regroupement";
			// 
			// CmdDeleteColumn
			// 
			this.CmdDeleteColumn.Key = "CmdDeleteColumn";
			this.CmdDeleteColumn.Name = "CmdDeleteColumn";
			this.CmdDeleteColumn.Text = "Supprimer la colonne";
			// 
			// CmdSelectFields
			// 
			this.CmdSelectFields.ImageIndex = 4;
			this.CmdSelectFields.Key = "CmdSelectFields";
			this.CmdSelectFields.Name = "CmdSelectFields";
			this.CmdSelectFields.Text = "Sélecteur de champs";
			// 
			// popupMenuColumnHeader
			// 
			this.popupMenuColumnHeader.CommandManager = this.popupMenusManager;
			this.popupMenuColumnHeader.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CmdAscSort1,
            this.CmdDescSort1,
            this.Separator1,
            this.CmdGroup1,
            this.CmdBoxGroup1,
            this.Separator2,
            this.CmdDeleteColumn1,
            this.CmdSelectFields1});
			this.popupMenuColumnHeader.ImageList = this._iconsColumnHeader;
			this.popupMenuColumnHeader.Key = "popupMenuColumnHeader";
			// 
			// CmdAscSort1
			// 
			this.CmdAscSort1.Key = "CmdAscSort";
			this.CmdAscSort1.Name = "CmdAscSort1";
			this.CmdAscSort1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdAscSort1_Click);
			// 
			// CmdDescSort1
			// 
			this.CmdDescSort1.Key = "CmdDescSort";
			this.CmdDescSort1.Name = "CmdDescSort1";
			this.CmdDescSort1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdDescSort1_Click);
			// 
			// Separator1
			// 
			this.Separator1.CommandType = Janus.Windows.UI.CommandBars.CommandType.Separator;
			this.Separator1.Key = "Separator";
			this.Separator1.Name = "Separator1";
			// 
			// CmdGroup1
			// 
			this.CmdGroup1.Key = "CmdGroup";
			this.CmdGroup1.Name = "CmdGroup1";
			this.CmdGroup1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdGroup1_Click);
			// 
			// CmdBoxGroup1
			// 
			this.CmdBoxGroup1.Key = "CmdBoxGroup";
			this.CmdBoxGroup1.Name = "CmdBoxGroup1";
			this.CmdBoxGroup1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdBoxGroup1_Click);
			// 
			// Separator2
			// 
			this.Separator2.CommandType = Janus.Windows.UI.CommandBars.CommandType.Separator;
			this.Separator2.Key = "Separator";
			this.Separator2.Name = "Separator2";
			// 
			// CmdDeleteColumn1
			// 
			this.CmdDeleteColumn1.Key = "CmdDeleteColumn";
			this.CmdDeleteColumn1.Name = "CmdDeleteColumn1";
			this.CmdDeleteColumn1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdDeleteColumn1_Click);
			// 
			// CmdSelectFields1
			// 
			this.CmdSelectFields1.Key = "CmdSelectFields";
			this.CmdSelectFields1.Name = "CmdSelectFields1";
			this.CmdSelectFields1.Click += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.CmdSelectFields1_Click);
			// 
			// RightRebar1
			// 
			this.RightRebar1.CommandManager = this.popupMenusManager;
			this.RightRebar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.RightRebar1.Location = new System.Drawing.Point(617, 0);
			this.RightRebar1.Name = "RightRebar1";
			this.RightRebar1.Size = new System.Drawing.Size(0, 227);
			// 
			// TopRebar1
			// 
			this.TopRebar1.CommandManager = this.popupMenusManager;
			this.TopRebar1.Dock = System.Windows.Forms.DockStyle.Top;
			this.TopRebar1.Location = new System.Drawing.Point(0, 0);
			this.TopRebar1.Name = "TopRebar1";
			this.TopRebar1.Size = new System.Drawing.Size(617, 0);
			// 
			// _iconsGridSmall
			// 
			this._iconsGridSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_iconsGridSmall.ImageStream")));
			this._iconsGridSmall.TransparentColor = System.Drawing.Color.Transparent;
			this._iconsGridSmall.Images.SetKeyName(0, "");
			this._iconsGridSmall.Images.SetKeyName(1, "flux_envoye.png");
			this._iconsGridSmall.Images.SetKeyName(2, "Stat_BlueOrange.png");
			this._iconsGridSmall.Images.SetKeyName(3, "flux_en_traitement.png");
			this._iconsGridSmall.Images.SetKeyName(4, "flux_accepte.png");
			this._iconsGridSmall.Images.SetKeyName(5, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(6, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(7, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(8, "flux_refuse.png");
			this._iconsGridSmall.Images.SetKeyName(9, "flux_accepte.png");
			this._iconsGridSmall.Images.SetKeyName(10, "Stat_BlueOrange.png");
			this._iconsGridSmall.Images.SetKeyName(11, "encoursavecacceptation.png");
			this._iconsGridSmall.Images.SetKeyName(12, "clotureapresremise_grille.png");
			this._iconsGridSmall.Images.SetKeyName(13, "partiellementrejetee_grille.png");
			this._iconsGridSmall.Images.SetKeyName(14, "encoursavecrejet_grille.png");
			this._iconsGridSmall.Images.SetKeyName(15, "RejectOrAnomaly");
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.Controls.Add(this._buttonClose);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 227);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(617, 34);
			this.panel2.TabIndex = 4;
			// 
			// _buttonClose
			// 
			this._buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonClose.Appearance = Janus.Windows.UI.Appearance.FlatBorder;
			this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonClose.HighlightActiveButton = false;
			this._buttonClose.Location = new System.Drawing.Point(528, 6);
			this._buttonClose.Name = "_buttonClose";
			this._buttonClose.Size = new System.Drawing.Size(80, 23);
			this._buttonClose.TabIndex = 2;
			this._buttonClose.Text = "Fermer";
			this._buttonClose.Click += new System.EventHandler(this._buttonClose_Click);
			// 
			// EdiAddresseeStatusDialog
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._buttonClose;
			this.ClientSize = new System.Drawing.Size(623, 267);
			this.Controls.Add(this.uiPanel0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EdiAddresseeStatusDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Détail de l\'envoi";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EdiAddresseeStatusDialog_Closing);
			((System.ComponentModel.ISupportInitialize)(this.uiPanelManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.uiPanel0)).EndInit();
			this.uiPanel0.ResumeLayout(false);
			this.uiPanel0Container.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._gridEXStatusDetail)).EndInit();
			this._gridEXStatusDetail.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenusManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuColumnHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		#region Fields
		
		private System.Windows.Forms.ImageList _iconsGrid;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ImageList _iconsColumnHeader;
		private Janus.Windows.UI.Dock.UIPanel uiPanel0;
		private Janus.Windows.UI.Dock.UIPanelInnerContainer uiPanel0Container;
		private Janus.Windows.EditControls.UIButton _buttonClose;
		private Janus.Windows.UI.Dock.UIPanelManager uiPanelManager1;
		private System.Windows.Forms.Panel panel1;
		private Janus.Windows.GridEX.GridEX _gridEXStatusDetail;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Column under the last right-click on a header, set in _gridEXStatusDetail_MouseDown;
		/// null when no column was hit, and every command handler does nothing in that case.
		/// </summary>
		private GridEXColumn _colDropDown;
		/// <summary>
		/// Saved configuration named "AddresseeStatus"; null after loading if none was found, and
		/// then created when the dialog closes.
		/// </summary>
		private BrataniaGridConfig _gridConfig;
		private System.Windows.Forms.ImageList _iconsGridSmall;
		private Janus.Windows.UI.CommandBars.UICommandManager popupMenusManager;
		private Janus.Windows.UI.CommandBars.UIRebar BottomRebar1;
		private Janus.Windows.UI.CommandBars.UIRebar LeftRebar1;
		private Janus.Windows.UI.CommandBars.UIRebar RightRebar1;
		private Janus.Windows.UI.CommandBars.UIRebar TopRebar1;
		private Janus.Windows.UI.CommandBars.UICommand CmdAscSort;
		private Janus.Windows.UI.CommandBars.UICommand CmdDescSort;
		private Janus.Windows.UI.CommandBars.UICommand CmdGroup;
		private Janus.Windows.UI.CommandBars.UICommand CmdBoxGroup;
		private Janus.Windows.UI.CommandBars.UICommand CmdDeleteColumn;
		private Janus.Windows.UI.CommandBars.UICommand CmdSelectFields;
		private Janus.Windows.UI.CommandBars.UIContextMenu popupMenuColumnHeader;
		private Janus.Windows.UI.CommandBars.UICommand CmdAscSort1;
		private Janus.Windows.UI.CommandBars.UICommand CmdDescSort1;
		private Janus.Windows.UI.CommandBars.UICommand Separator1;
		private Janus.Windows.UI.CommandBars.UICommand CmdGroup1;
		private Janus.Windows.UI.CommandBars.UICommand CmdBoxGroup1;
		private Janus.Windows.UI.CommandBars.UICommand Separator2;
		private Janus.Windows.UI.CommandBars.UICommand CmdDeleteColumn1;
		private Janus.Windows.UI.CommandBars.UICommand CmdSelectFields1;
		private GridEXLayout _gridLayout;
		#endregion
		
		#region Listeners
		
		/// <summary>
		/// Picks the status icon by its index in _iconsGridSmall, which is the grid's ImageList;
		/// for example, 4 is flux_accepte and 5 is flux_refuse. The checks run in order and the
		/// first match wins. ReceivedBySBM and SageSendError are tested before the detail flags, and
		/// IsEdiPortalStatus is tested before IsErrorStatus. A status that matches nothing keeps
		/// icon 0. A row with a null Status cell returns early and its icon is left unset.
		/// </summary>
		private void _gridEXStatusDetail_FormattingRow(object sender, Janus.Windows.GridEX.RowLoadEventArgs e)
		{
			// Only record rows get an icon; group header and other row types are left as they are.
			if (e.Row.RowType == RowType.Record)
			{
				GridEXCell cell = e.Row.Cells["Status"];

				EdiStatusDetail detail = e.Row.DataRow as EdiStatusDetail;
				if(null == cell.Value)
				{
					return;
				}
				bool isFinalStatus = (bool)e.Row.Cells["IsFinalStatus"].Value;
				DeclarationBizlogStatusEnum status = (DeclarationBizlogStatusEnum)cell.Value;
				// Example: a row whose status is PartlyRejected, with neither IsEdiPortalStatus
				// nor IsErrorStatus set, falls through to the PartlyRejected branch and gets icon
				// 13.
				int icone = 0;
				if (status == DeclarationBizlogStatusEnum.ReceivedBySBM)
				{
					icone = 1;
				}
				else if(status == DeclarationBizlogStatusEnum.SageSendError)
				{
					icone = 5; //envoi refusé
				}
				else if (detail.IsEdiPortalStatus)
				{
					if (isFinalStatus)
						icone = 4;
					else
						icone = 3;
				}
				else if (detail.IsErrorStatus)
				{
					icone = 5;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.PartlyRejected)
				{
					icone = 13;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.RejectedBySage)
				{
					icone = 5;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.PostedThenClosed)
				{
					icone = 12;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.InProgressWithErrors)
				{
					icone = 14;
				}
				else if(detail.Status == DeclarationBizlogStatusEnum.InProgressWithAcceptance || detail.Status == DeclarationBizlogStatusEnum.PartnerConformant)
				{
					icone = 11;
				}
				else if (detail.Status == DeclarationBizlogStatusEnum.RejectOrAnomaly)
				{
					icone = 15;
				}
				else if (detail.IsFinalStatus)
					icone = 4;
				e.Row.Cells["Icon"].ImageIndex = icone;
			}
		}
		
		/// <summary>
		/// Only group additions are checked. An addition is cancelled when the table has fewer than
		/// two removable visible columns, or when the column is already grouped, so no column is
		/// ever grouped twice.
		/// </summary>
		private void _gridGroupsChanging(object sender, Janus.Windows.GridEX.GroupsChangingEventArgs e)
		{
			if (e.Action == Janus.Windows.GridEX.GroupChangeAction.AddGroup)
			{
				GridEXGroup group = e.Group;
				GridEXTable table = group.Column.Table;
				if (!_checkVisibleColumns(table))
				{
					e.Cancel = true;
					return;
				}
				foreach (GridEXGroup existingGroup in table.Groups)
				{
					if (existingGroup.Column.Key.Equals(group.Column.Key))
					{
						e.Cancel = true;
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Prepares the menu before MouseUp shows it. Group text follows the column's grouped
		/// state, and the sort checks mirror its current sort order.
		/// </summary>
		private void _gridEXStatusDetail_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				GridEX gridEX = (GridEX)sender;
				if (gridEX.HitTest(e.X, e.Y) == GridArea.ColumnHeader)
				{
					_colDropDown = gridEX.ColumnFromPoint(e.X, e.Y);
					if (_colDropDown == null)
					{
						return;
					}
					if (_colDropDown.IsGrouped)
					{
						CmdGroup1.Text = BrataniaShellDesktopBaseStrings.NotGroupByThisFieldText;
					}
					else
					{
						CmdGroup1.Text = BrataniaShellDesktopBaseStrings.GroupByThisFieldText;
					}
					// A column that cannot be sorted also has grouping and deletion disabled. The
					// group-box and field-chooser items stay enabled, and the sort check marks
					// keep their previous values.
					if (_colDropDown.AllowSort)
					{
						CmdAscSort1.Enabled = Janus.Windows.UI.InheritableBoolean.True;
						CmdDescSort1.Enabled = Janus.Windows.UI.InheritableBoolean.True;
						CmdGroup1.Enabled = Janus.Windows.UI.InheritableBoolean.True;
						CmdDeleteColumn1.Enabled = Janus.Windows.UI.InheritableBoolean.True;
						CmdAscSort1.Checked = _colDropDown.SortOrder == Janus.Windows.GridEX.SortOrder.Ascending ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
						CmdDescSort1.Checked = _colDropDown.SortOrder == Janus.Windows.GridEX.SortOrder.Descending ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
					}
					else
					{
						CmdAscSort1.Enabled = Janus.Windows.UI.InheritableBoolean.False;
						CmdDescSort1.Enabled = Janus.Windows.UI.InheritableBoolean.False;
						CmdGroup1.Enabled = Janus.Windows.UI.InheritableBoolean.False;
						CmdDeleteColumn1.Enabled = Janus.Windows.UI.InheritableBoolean.False;
					}
					CmdBoxGroup1.Checked = gridEX.GroupByBoxVisible ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
				}
			}
		}
		
		/// <summary>
		/// The menu is shown on release, after MouseDown has already set _colDropDown and the item
		/// states for the same header.
		/// </summary>
		private void _gridEXStatusDetail_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				if (((GridEX)sender).HitTest(e.X, e.Y) == GridArea.ColumnHeader)
				{
					popupMenuColumnHeader.Show();
				}
			}
		}
		
		/// <summary>
		/// Close raises Closing, so the grid layout and size are saved on this path as well.
		/// </summary>
		private void _buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		#endregion
		
		#region Internal methods
		
		/// <summary>
		/// Counts columns with a non-empty caption, a key other than "SBMId", AllowRemove not False
		/// and Visible true. Example: three such columns give count 3 and true; one gives false.
		/// </summary>
		private static bool _checkVisibleColumns(GridEXTable table)
		{
			int count = 0;
			foreach (GridEXColumn column in table.Columns)
			{
				string key = column.Key;
				if (column.Caption.Length > 0 && !key.Equals("SBMId") && column.AllowRemove != Janus.Windows.GridEX.InheritableBoolean.False && column.Visible)
				{
					++count;
				}
			}
			return count > 1;
		}
		
		/// <summary>
		/// Saves the grid context before the size; the constructor restores both.
		/// </summary>
		private void EdiAddresseeStatusDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this._saveGridContext();
			BrataniaApplicationSettings.AddresseeStatusSize = Size;
		}

		private void _saveGridContext()
		{
			// The root table key includes the declaration type, so every type shares the
			// "AddresseeStatus" configuration while keeping its own table settings.
			this._gridEXStatusDetail.RootTable.Key = "StatusDetails" + _declaration.Type.ToString();
			if (null == this._gridConfig)
			{
				this._gridConfig = new BrataniaGridConfig()
				{
					Name = "AddresseeStatus"
				};
			}
			BrataniaSerializationTools.UpdateGridConfig(this._gridEXStatusDetail, this._gridConfig, true);
			// The name is set again after UpdateGridConfig so the configuration is saved under
			// "AddresseeStatus" whatever the update left in it.
			this._gridConfig.Name = "AddresseeStatus";
			BrataniaSerializationTools.SaveGridConfig(this._gridConfig);
		}
		
		private void _loadConfiguration()
		{
			this._gridEXStatusDetail.DesignTimeLayout = this._gridLayout.CloneLayout(true);
			this._gridConfig = BrataniaSerializationTools.LoadGridConfig("AddresseeStatus");
			// The key is set before the saved configuration is applied, so it names the table for
			// this declaration type, matching the key _saveGridContext writes.
			this._gridEXStatusDetail.RootTable.Key = "StatusDetails" + _declaration.Type.ToString();
			if (null != this._gridConfig)
			{
				BrataniaSerializationTools.LoadGridConfig(this._gridEXStatusDetail, this._gridConfig, true);
				BrataniaGridTableConfig tableConfig = this._gridConfig.Tables[this._gridEXStatusDetail.RootTable.Key];
			}
			// If no row is current after loading, the grid moves to the first row.
			if (this._gridEXStatusDetail.Row < 0)
			{
				this._gridEXStatusDetail.MoveFirst();
			}
			// These settings come after the saved configuration, so they always override any
			// stored values for the same options.
			this._gridEXStatusDetail.Hierarchical = false;
			this._gridEXStatusDetail.EmptyRows = true;
			this._gridEXStatusDetail.ColumnAutoResize = false;
			this._gridEXStatusDetail.GridLines = GridLines.Both;
			this._gridEXStatusDetail.GridLineStyle = Janus.Windows.GridEX.GridLineStyle.Dotted;
			this._gridEXStatusDetail.AllowRemoveColumns = Janus.Windows.GridEX.InheritableBoolean.True;
			this._gridEXStatusDetail.HideSelection = HideSelection.Highlight;
			this._gridEXStatusDetail.FilterRowButtonStyle = FilterRowButtonStyle.ConditionOperatorDropDown;
			this._gridEXStatusDetail.FilterRowUpdateMode = FilterRowUpdateMode.WhenValueChanges;
			// Only Automatic filtering is changed to Advanced; any other saved mode is kept.
			if (this._gridEXStatusDetail.FilterMode == FilterMode.Automatic)
			{
				this._gridEXStatusDetail.FilterMode = FilterMode.Advanced;
			}
		}
		
		/// <summary>
		/// Flips the menu check, then applies it to the column. When checked, an existing sort key
		/// or group gets Ascending order, otherwise a new ascending key is added. When unchecked,
		/// the key is removed only if it is still ascending. Example: a column sorted descending,
		/// with the item unchecked, becomes checked and its key turns Ascending.
		/// </summary>
		private void CmdAscSort1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_colDropDown != null)
			{
				CmdAscSort1.Checked = CmdAscSort1.Checked == Janus.Windows.UI.InheritableBoolean.False ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
				if (CmdAscSort1.Checked == Janus.Windows.UI.InheritableBoolean.True)
				{
					if (_colDropDown.IsSorted)
					{
						_colDropDown.SortKey.SortOrder = Janus.Windows.GridEX.SortOrder.Ascending;
					}
					else if (_colDropDown.IsGrouped)
					{
						_colDropDown.Group.SortOrder = Janus.Windows.GridEX.SortOrder.Ascending;
					}
					else
					{
						_colDropDown.Table.SortKeys.Add(new GridEXSortKey(_colDropDown, Janus.Windows.GridEX.SortOrder.Ascending));
					}
				}
				else if (_colDropDown.IsSorted && _colDropDown.SortKey.SortOrder == Janus.Windows.GridEX.SortOrder.Ascending)
				{
					_colDropDown.Table.SortKeys.Remove(_colDropDown.SortKey);
				}
			}
		}
		
		/// <summary>
		/// The check mark and the group-by box are flipped separately; MouseDown realigns the check
		/// with GroupByBoxVisible before each menu showing.
		/// </summary>
		private void CmdBoxGroup1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_gridEXStatusDetail != null)
			{
				CmdBoxGroup1.Checked = CmdBoxGroup1.Checked == Janus.Windows.UI.InheritableBoolean.False ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
				if (_gridEXStatusDetail.GroupByBoxVisible)
				{
					_gridEXStatusDetail.GroupByBoxVisible = false;
				}
				else
				{
					_gridEXStatusDetail.GroupByBoxVisible = true;
				}
			}
		}
		
		/// <summary>
		/// The column is only hidden, not removed, so the field chooser can show it again; a column
		/// with AllowRemove False is left untouched.
		/// </summary>
		private void CmdDeleteColumn1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_colDropDown != null)
			{
				if (_colDropDown.AllowRemove != Janus.Windows.GridEX.InheritableBoolean.False)
				{
					_colDropDown.Visible = false;
				}
			}
		}
		
		/// <summary>
		/// Mirrors the ascending handler: a new or existing key or group gets Descending order, and
		/// unchecking removes the key only while it is still descending.
		/// </summary>
		private void CmdDescSort1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_colDropDown != null)
			{
				CmdDescSort1.Checked = CmdDescSort1.Checked == Janus.Windows.UI.InheritableBoolean.False ? Janus.Windows.UI.InheritableBoolean.True : Janus.Windows.UI.InheritableBoolean.False;
				if (CmdDescSort1.Checked == Janus.Windows.UI.InheritableBoolean.True)
				{
					if (_colDropDown.IsSorted)
					{
						_colDropDown.SortKey.SortOrder = Janus.Windows.GridEX.SortOrder.Descending;
					}
					else if (_colDropDown.IsGrouped)
					{
						_colDropDown.Group.SortOrder = Janus.Windows.GridEX.SortOrder.Descending;
					}
					else
					{
						_colDropDown.Table.SortKeys.Add(new GridEXSortKey(_colDropDown, Janus.Windows.GridEX.SortOrder.Descending));
					}
				}
				else if (_colDropDown.IsSorted && _colDropDown.SortKey.SortOrder == Janus.Windows.GridEX.SortOrder.Descending)
				{
					_colDropDown.Table.SortKeys.Remove(_colDropDown.SortKey);
				}
			}
		}
		
		/// <summary>
		/// Toggles grouping on the clicked column, removing its existing group when it is already
		/// grouped.
		/// </summary>
		private void CmdGroup1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_colDropDown != null)
			{
				if (!_colDropDown.IsGrouped)
				{
					_colDropDown.Table.Groups.Add(new GridEXGroup(_colDropDown));
				}
				else
				{
					_colDropDown.Table.Groups.Remove(_colDropDown.Group);
				}
			}
		}
		
		/// <summary>
		/// Opens the field chooser for the grid's current table, owned by the main form, which lets
		/// hidden columns be shown again.
		/// </summary>
		private void CmdSelectFields1_Click(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
		{
			if (_gridEXStatusDetail != null)
			{
				_gridEXStatusDetail.ShowFieldChooser(_desktopService.DesktopManager.MainForm, BrataniaShellDesktopBaseStrings.FieldChooserTitle, _gridEXStatusDetail.CurrentTable, true);
			}
		}
		
		#endregion
	}
}
