using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.CyraVel.Forms
{
	public partial class CyraVelForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Control add order matters: dockPanel1 goes first so it fills the space left by the menu,
        /// status strip and tool panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyraVelForm));
            this.mainMenu1 = new System.Windows.Forms.MenuStrip();
            this.menuItem_File = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_File_New = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_OpenRecent = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_File_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_File_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_File_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_AddData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_FromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_FromTree = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddLayersFromProject = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem13 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_add_featureclass = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_add_CSV = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_FromDB = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_AddFromFileDatabase = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddDataFromDirectoryDatabase = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_FromDatabaseConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddData_FromSQLQuery = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem14 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_add_raster = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_AddRasterFromFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Add_RasterCatalog = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem16 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAddLasPointCloud = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddAsciiPointCloud = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAddCyraVelMobileData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem18 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_AddData_WMS = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Open_WMS_Custom = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Open_WMS_CustomWMTS = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem17 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Open_WFS = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_OsmData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_GeonamesData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_printseparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_Print = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Print_newLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Print_openLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.openEmbeddedLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_exitseparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_File_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Window = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Window_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Window_3DViewer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_Window_LinkExtent = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Window_LinkCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Window_Link3DViewer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_Window_ShowMultiCursor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemLoadProjectWindowLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSaveLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemLoadSavedLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRemoveSavedLayout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Tools = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_GPS = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_GPS_Connect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_GPS_Disconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_GPS_Settings = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_center_once = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_GPS_center = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem15 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_GPS_CreateGpx = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_CleanGPSTrack = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_RemoveLogs = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_GPS_SkyPlot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Extras = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Settings = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Extensions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_language = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_english = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_german = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_French = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Mongolian = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Russian = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.openUserFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roamingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem_CacheUsage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_help = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_ShowHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripPanel_Top = new System.Windows.Forms.ToolStripPanel();
            this.toolStripPanel_Bottom = new System.Windows.Forms.ToolStripPanel();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPanel_Left = new System.Windows.Forms.ToolStripPanel();
            this.toolStripPanel_Right = new System.Windows.Forms.ToolStripPanel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelXY = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelSpatRef = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelZ = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelAdditionalInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelRenderTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.vS2015LightTheme1 = new WeifenLuo.WinFormsUI.Docking.VS2015LightTheme();
            this.fromURLConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.BackColor = System.Drawing.SystemColors.Window;
            this.mainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_File,
            this.menuItem_Window,
            this.menuItem_Tools,
            this.menuItem_GPS,
            this.menuItem_Extras,
            this.menuItem_help});
            resources.ApplyResources(this.mainMenu1, "mainMenu1");
            this.mainMenu1.Name = "mainMenu1";
            // 
            // menuItem_File
            // 
            this.menuItem_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_File_New,
            this.menuItem7,
            this.menuItem_OpenRecent,
            this.menuItem_File_Open,
            this.menuItem2,
            this.menuItem_File_Save,
            this.menuItem_File_SaveAs,
            this.menuItem5,
            this.menuItem_AddData,
            this.menuItem_printseparator,
            this.menuItem_Print,
            this.menuItem_exitseparator,
            this.menuItem_File_Exit});
            this.menuItem_File.MergeIndex = 0;
            this.menuItem_File.Name = "menuItem_File";
            resources.ApplyResources(this.menuItem_File, "menuItem_File");
            // 
            // menuItem_File_New
            // 
            this.menuItem_File_New.MergeIndex = 0;
            this.menuItem_File_New.Name = "menuItem_File_New";
            resources.ApplyResources(this.menuItem_File_New, "menuItem_File_New");
            // 
            // menuItem7
            // 
            this.menuItem7.MergeIndex = 1;
            this.menuItem7.Name = "menuItem7";
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // menuItem_OpenRecent
            // 
            this.menuItem_OpenRecent.MergeIndex = 2;
            this.menuItem_OpenRecent.Name = "menuItem_OpenRecent";
            resources.ApplyResources(this.menuItem_OpenRecent, "menuItem_OpenRecent");
            // 
            // menuItem_File_Open
            // 
            this.menuItem_File_Open.MergeIndex = 3;
            this.menuItem_File_Open.Name = "menuItem_File_Open";
            resources.ApplyResources(this.menuItem_File_Open, "menuItem_File_Open");
            this.menuItem_File_Open.Click += new System.EventHandler(this.menuItem_File_Open_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MergeIndex = 4;
            this.menuItem2.Name = "menuItem2";
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // menuItem_File_Save
            // 
            this.menuItem_File_Save.MergeIndex = 5;
            this.menuItem_File_Save.Name = "menuItem_File_Save";
            resources.ApplyResources(this.menuItem_File_Save, "menuItem_File_Save");
            // 
            // menuItem_File_SaveAs
            // 
            this.menuItem_File_SaveAs.MergeIndex = 6;
            this.menuItem_File_SaveAs.Name = "menuItem_File_SaveAs";
            resources.ApplyResources(this.menuItem_File_SaveAs, "menuItem_File_SaveAs");
            // 
            // menuItem5
            // 
            this.menuItem5.MergeIndex = 7;
            this.menuItem5.Name = "menuItem5";
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // menuItem_AddData
            // 
            this.menuItem_AddData.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_AddData_FromFile,
            this.menuItem_AddData_FromTree,
            this.menuItem_AddLayersFromProject,
            this.fromURLConnectionToolStripMenuItem,
            this.menuItem13,
            this.menuItem_add_featureclass,
            this.menuItem_add_CSV,
            this.menuItem_AddData_FromDB,
            this.menuItem_AddData_FromSQLQuery,
            this.menuItem14,
            this.menuItem_add_raster,
            this.menuItem_AddRasterFromFolder,
            this.menuItem_Add_RasterCatalog,
            this.menuItem16,
            this.menuItemAddLasPointCloud,
            this.menuItemAddAsciiPointCloud,
            this.menuItem6,
            this.menuItemAddCyraVelMobileData,
            this.menuItem18,
            this.menuItem_AddData_WMS,
            this.menuItem17,
            this.menuItem_OsmData,
            this.menuItem_GeonamesData});
            this.menuItem_AddData.MergeIndex = 8;
            this.menuItem_AddData.Name = "menuItem_AddData";
            resources.ApplyResources(this.menuItem_AddData, "menuItem_AddData");
            // 
            // menuItem_AddData_FromFile
            // 
            this.menuItem_AddData_FromFile.MergeIndex = 0;
            this.menuItem_AddData_FromFile.Name = "menuItem_AddData_FromFile";
            resources.ApplyResources(this.menuItem_AddData_FromFile, "menuItem_AddData_FromFile");
            // 
            // menuItem_AddData_FromTree
            // 
            this.menuItem_AddData_FromTree.Name = "menuItem_AddData_FromTree";
            resources.ApplyResources(this.menuItem_AddData_FromTree, "menuItem_AddData_FromTree");
            this.menuItem_AddData_FromTree.Click += new System.EventHandler(this.menuItem_AddData_FromTree_Click);
            // 
            // menuItem_AddLayersFromProject
            // 
            this.menuItem_AddLayersFromProject.MergeIndex = 1;
            this.menuItem_AddLayersFromProject.Name = "menuItem_AddLayersFromProject";
            resources.ApplyResources(this.menuItem_AddLayersFromProject, "menuItem_AddLayersFromProject");
            this.menuItem_AddLayersFromProject.Click += new System.EventHandler(this.menuItem_AddLayersFromProject_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.MergeIndex = 2;
            this.menuItem13.Name = "menuItem13";
            resources.ApplyResources(this.menuItem13, "menuItem13");
            // 
            // menuItem_add_featureclass
            // 
            this.menuItem_add_featureclass.MergeIndex = 3;
            this.menuItem_add_featureclass.Name = "menuItem_add_featureclass";
            resources.ApplyResources(this.menuItem_add_featureclass, "menuItem_add_featureclass");
            this.menuItem_add_featureclass.Click += new System.EventHandler(this.menuItem_add_featureclass_Click);
            // 
            // menuItem_add_CSV
            // 
            this.menuItem_add_CSV.MergeIndex = 4;
            this.menuItem_add_CSV.Name = "menuItem_add_CSV";
            resources.ApplyResources(this.menuItem_add_CSV, "menuItem_add_CSV");
            this.menuItem_add_CSV.Click += new System.EventHandler(this.menuItem_add_CSV_Click);
            // 
            // menuItem_AddData_FromDB
            // 
            this.menuItem_AddData_FromDB.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_AddData_AddFromFileDatabase,
            this.menuItem_AddDataFromDirectoryDatabase,
            this.menuItem_AddData_FromDatabaseConnection});
            this.menuItem_AddData_FromDB.MergeIndex = 5;
            this.menuItem_AddData_FromDB.Name = "menuItem_AddData_FromDB";
            resources.ApplyResources(this.menuItem_AddData_FromDB, "menuItem_AddData_FromDB");
            // 
            // menuItem_AddData_AddFromFileDatabase
            // 
            this.menuItem_AddData_AddFromFileDatabase.MergeIndex = 0;
            this.menuItem_AddData_AddFromFileDatabase.Name = "menuItem_AddData_AddFromFileDatabase";
            resources.ApplyResources(this.menuItem_AddData_AddFromFileDatabase, "menuItem_AddData_AddFromFileDatabase");
            this.menuItem_AddData_AddFromFileDatabase.Click += new System.EventHandler(this.menuItem_AddData_AddFromFileDatabase_Click);
            // 
            // menuItem_AddDataFromDirectoryDatabase
            // 
            this.menuItem_AddDataFromDirectoryDatabase.MergeIndex = 1;
            this.menuItem_AddDataFromDirectoryDatabase.Name = "menuItem_AddDataFromDirectoryDatabase";
            resources.ApplyResources(this.menuItem_AddDataFromDirectoryDatabase, "menuItem_AddDataFromDirectoryDatabase");
            this.menuItem_AddDataFromDirectoryDatabase.Click += new System.EventHandler(this.menuItem_AddDataFromDirectoryDatabase_Click);
            // 
            // menuItem_AddData_FromDatabaseConnection
            // 
            this.menuItem_AddData_FromDatabaseConnection.MergeIndex = 2;
            this.menuItem_AddData_FromDatabaseConnection.Name = "menuItem_AddData_FromDatabaseConnection";
            resources.ApplyResources(this.menuItem_AddData_FromDatabaseConnection, "menuItem_AddData_FromDatabaseConnection");
            this.menuItem_AddData_FromDatabaseConnection.Click += new System.EventHandler(this.menuItem_AddData_FromDatabaseConnection_Click);
            // 
            // menuItem_AddData_FromSQLQuery
            // 
            this.menuItem_AddData_FromSQLQuery.MergeIndex = 6;
            this.menuItem_AddData_FromSQLQuery.Name = "menuItem_AddData_FromSQLQuery";
            resources.ApplyResources(this.menuItem_AddData_FromSQLQuery, "menuItem_AddData_FromSQLQuery");
            this.menuItem_AddData_FromSQLQuery.Click += new System.EventHandler(this.menuItem_AddData_FromSQLQuery_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.MergeIndex = 7;
            this.menuItem14.Name = "menuItem14";
            resources.ApplyResources(this.menuItem14, "menuItem14");
            // 
            // menuItem_add_raster
            // 
            this.menuItem_add_raster.MergeIndex = 8;
            this.menuItem_add_raster.Name = "menuItem_add_raster";
            resources.ApplyResources(this.menuItem_add_raster, "menuItem_add_raster");
            // 
            // menuItem_AddRasterFromFolder
            // 
            this.menuItem_AddRasterFromFolder.MergeIndex = 9;
            this.menuItem_AddRasterFromFolder.Name = "menuItem_AddRasterFromFolder";
            resources.ApplyResources(this.menuItem_AddRasterFromFolder, "menuItem_AddRasterFromFolder");
            this.menuItem_AddRasterFromFolder.Click += new System.EventHandler(this.menuItem_AddRasterFromFolder_Click);
            // 
            // menuItem_Add_RasterCatalog
            // 
            this.menuItem_Add_RasterCatalog.MergeIndex = 10;
            this.menuItem_Add_RasterCatalog.Name = "menuItem_Add_RasterCatalog";
            resources.ApplyResources(this.menuItem_Add_RasterCatalog, "menuItem_Add_RasterCatalog");
            this.menuItem_Add_RasterCatalog.Click += new System.EventHandler(this.menuItem_Add_RasterCatalog_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.MergeIndex = 11;
            this.menuItem16.Name = "menuItem16";
            resources.ApplyResources(this.menuItem16, "menuItem16");
            // 
            // menuItemAddLasPointCloud
            // 
            this.menuItemAddLasPointCloud.MergeIndex = 12;
            this.menuItemAddLasPointCloud.Name = "menuItemAddLasPointCloud";
            resources.ApplyResources(this.menuItemAddLasPointCloud, "menuItemAddLasPointCloud");
            this.menuItemAddLasPointCloud.Click += new System.EventHandler(this.menuItemAddLasPointCloud_Click);
            // 
            // menuItemAddAsciiPointCloud
            // 
            this.menuItemAddAsciiPointCloud.MergeIndex = 13;
            this.menuItemAddAsciiPointCloud.Name = "menuItemAddAsciiPointCloud";
            resources.ApplyResources(this.menuItemAddAsciiPointCloud, "menuItemAddAsciiPointCloud");
            this.menuItemAddAsciiPointCloud.Click += new System.EventHandler(this.menuItemAddAsciiPointCloud_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.MergeIndex = 14;
            this.menuItem6.Name = "menuItem6";
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // menuItemAddCyraVelMobileData
            // 
            this.menuItemAddCyraVelMobileData.MergeIndex = 15;
            this.menuItemAddCyraVelMobileData.Name = "menuItemAddCyraVelMobileData";
            resources.ApplyResources(this.menuItemAddCyraVelMobileData, "menuItemAddCyraVelMobileData");
            this.menuItemAddCyraVelMobileData.Click += new System.EventHandler(this.menuItemAddCyraVelMobileData_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.MergeIndex = 16;
            this.menuItem18.Name = "menuItem18";
            resources.ApplyResources(this.menuItem18, "menuItem18");
            // 
            // menuItem_AddData_WMS
            // 
            this.menuItem_AddData_WMS.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Open_WMS_Custom,
            this.menuItem_Open_WMS_CustomWMTS});
            this.menuItem_AddData_WMS.MergeIndex = 17;
            this.menuItem_AddData_WMS.Name = "menuItem_AddData_WMS";
            resources.ApplyResources(this.menuItem_AddData_WMS, "menuItem_AddData_WMS");
            // 
            // menuItem_Open_WMS_Custom
            // 
            this.menuItem_Open_WMS_Custom.MergeIndex = 0;
            this.menuItem_Open_WMS_Custom.Name = "menuItem_Open_WMS_Custom";
            resources.ApplyResources(this.menuItem_Open_WMS_Custom, "menuItem_Open_WMS_Custom");
            this.menuItem_Open_WMS_Custom.Click += new System.EventHandler(this.menuItem_Open_WMS_Custom_Click);
            // 
            // menuItem_Open_WMS_CustomWMTS
            // 
            this.menuItem_Open_WMS_CustomWMTS.MergeIndex = 1;
            this.menuItem_Open_WMS_CustomWMTS.Name = "menuItem_Open_WMS_CustomWMTS";
            resources.ApplyResources(this.menuItem_Open_WMS_CustomWMTS, "menuItem_Open_WMS_CustomWMTS");
            this.menuItem_Open_WMS_CustomWMTS.Click += new System.EventHandler(this.menuItem_Open_WMS_CustomWMTS_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Open_WFS});
            this.menuItem17.MergeIndex = 18;
            this.menuItem17.Name = "menuItem17";
            resources.ApplyResources(this.menuItem17, "menuItem17");
            // 
            // menuItem_Open_WFS
            // 
            this.menuItem_Open_WFS.MergeIndex = 0;
            this.menuItem_Open_WFS.Name = "menuItem_Open_WFS";
            resources.ApplyResources(this.menuItem_Open_WFS, "menuItem_Open_WFS");
            this.menuItem_Open_WFS.Click += new System.EventHandler(this.menuItem_Open_WFS_Click);
            // 
            // menuItem_OsmData
            // 
            this.menuItem_OsmData.MergeIndex = 19;
            this.menuItem_OsmData.Name = "menuItem_OsmData";
            resources.ApplyResources(this.menuItem_OsmData, "menuItem_OsmData");
            this.menuItem_OsmData.Click += new System.EventHandler(this.menuItem_OsmData_Click);
            // 
            // menuItem_GeonamesData
            // 
            this.menuItem_GeonamesData.MergeIndex = 20;
            this.menuItem_GeonamesData.Name = "menuItem_GeonamesData";
            resources.ApplyResources(this.menuItem_GeonamesData, "menuItem_GeonamesData");
            this.menuItem_GeonamesData.Click += new System.EventHandler(this.menuItem_GeonamesData_Click);
            // 
            // menuItem_printseparator
            // 
            this.menuItem_printseparator.MergeIndex = 9;
            this.menuItem_printseparator.Name = "menuItem_printseparator";
            resources.ApplyResources(this.menuItem_printseparator, "menuItem_printseparator");
            // 
            // menuItem_Print
            // 
            this.menuItem_Print.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Print_newLayout,
            this.menuItem_Print_openLayout,
            this.openEmbeddedLayoutToolStripMenuItem});
            this.menuItem_Print.MergeIndex = 10;
            this.menuItem_Print.Name = "menuItem_Print";
            resources.ApplyResources(this.menuItem_Print, "menuItem_Print");
            // 
            // menuItem_Print_newLayout
            // 
            this.menuItem_Print_newLayout.MergeIndex = 0;
            this.menuItem_Print_newLayout.Name = "menuItem_Print_newLayout";
            resources.ApplyResources(this.menuItem_Print_newLayout, "menuItem_Print_newLayout");
            this.menuItem_Print_newLayout.Click += new System.EventHandler(this.menuItem_Print_newLayout_Click);
            // 
            // menuItem_Print_openLayout
            // 
            this.menuItem_Print_openLayout.MergeIndex = 1;
            this.menuItem_Print_openLayout.Name = "menuItem_Print_openLayout";
            resources.ApplyResources(this.menuItem_Print_openLayout, "menuItem_Print_openLayout");
            this.menuItem_Print_openLayout.Click += new System.EventHandler(this.menuItem_Print_openLayout_Click);
            // 
            // openEmbeddedLayoutToolStripMenuItem
            // 
            this.openEmbeddedLayoutToolStripMenuItem.Name = "openEmbeddedLayoutToolStripMenuItem";
            resources.ApplyResources(this.openEmbeddedLayoutToolStripMenuItem, "openEmbeddedLayoutToolStripMenuItem");
            this.openEmbeddedLayoutToolStripMenuItem.Click += new System.EventHandler(this.openEmbeddedLayoutToolStripMenuItem_Click);
            // 
            // menuItem_exitseparator
            // 
            this.menuItem_exitseparator.MergeIndex = 11;
            this.menuItem_exitseparator.Name = "menuItem_exitseparator";
            resources.ApplyResources(this.menuItem_exitseparator, "menuItem_exitseparator");
            // 
            // menuItem_File_Exit
            // 
            this.menuItem_File_Exit.MergeIndex = 12;
            this.menuItem_File_Exit.Name = "menuItem_File_Exit";
            resources.ApplyResources(this.menuItem_File_Exit, "menuItem_File_Exit");
            this.menuItem_File_Exit.Click += new System.EventHandler(this.menuItem_File_Exit_Click);
            // 
            // menuItem_Window
            // 
            this.menuItem_Window.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Window_Add,
            this.menuItem_Window_3DViewer,
            this.menuItem4,
            this.menuItem_Window_LinkExtent,
            this.menuItem_Window_LinkCenter,
            this.menuItem_Window_Link3DViewer,
            this.menuItem11,
            this.menuItem_Window_ShowMultiCursor,
            this.toolStripSeparator1,
            this.toolStripMenuItemLoadProjectWindowLayout,
            this.toolStripMenuItemSaveLayout,
            this.toolStripMenuItemLoadSavedLayout,
            this.toolStripMenuItemRemoveSavedLayout});
            this.menuItem_Window.MergeIndex = 1;
            this.menuItem_Window.Name = "menuItem_Window";
            resources.ApplyResources(this.menuItem_Window, "menuItem_Window");
            this.menuItem_Window.DropDownOpening += new System.EventHandler(this.menuItem_Window_DropDownOpening);
            // 
            // menuItem_Window_Add
            // 
            this.menuItem_Window_Add.MergeIndex = 0;
            this.menuItem_Window_Add.Name = "menuItem_Window_Add";
            resources.ApplyResources(this.menuItem_Window_Add, "menuItem_Window_Add");
            this.menuItem_Window_Add.Click += new System.EventHandler(this.menuItem_Window_Add_Click);
            // 
            // menuItem_Window_3DViewer
            // 
            this.menuItem_Window_3DViewer.MergeIndex = 1;
            this.menuItem_Window_3DViewer.Name = "menuItem_Window_3DViewer";
            resources.ApplyResources(this.menuItem_Window_3DViewer, "menuItem_Window_3DViewer");
            // 
            // menuItem4
            // 
            this.menuItem4.MergeIndex = 2;
            this.menuItem4.Name = "menuItem4";
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // menuItem_Window_LinkExtent
            // 
            this.menuItem_Window_LinkExtent.MergeIndex = 7;
            this.menuItem_Window_LinkExtent.Name = "menuItem_Window_LinkExtent";
            resources.ApplyResources(this.menuItem_Window_LinkExtent, "menuItem_Window_LinkExtent");
            this.menuItem_Window_LinkExtent.Click += new System.EventHandler(this.menuItem_Window_LinkExtent_Click);
            // 
            // menuItem_Window_LinkCenter
            // 
            this.menuItem_Window_LinkCenter.MergeIndex = 8;
            this.menuItem_Window_LinkCenter.Name = "menuItem_Window_LinkCenter";
            resources.ApplyResources(this.menuItem_Window_LinkCenter, "menuItem_Window_LinkCenter");
            this.menuItem_Window_LinkCenter.Click += new System.EventHandler(this.menuItem_Window_LinkCenter_Click);
            // 
            // menuItem_Window_Link3DViewer
            // 
            this.menuItem_Window_Link3DViewer.MergeIndex = 9;
            this.menuItem_Window_Link3DViewer.Name = "menuItem_Window_Link3DViewer";
            resources.ApplyResources(this.menuItem_Window_Link3DViewer, "menuItem_Window_Link3DViewer");
            this.menuItem_Window_Link3DViewer.Click += new System.EventHandler(this.menuItem_Window_Link3DViewer_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.MergeIndex = 10;
            this.menuItem11.Name = "menuItem11";
            resources.ApplyResources(this.menuItem11, "menuItem11");
            // 
            // menuItem_Window_ShowMultiCursor
            // 
            this.menuItem_Window_ShowMultiCursor.MergeIndex = 11;
            this.menuItem_Window_ShowMultiCursor.Name = "menuItem_Window_ShowMultiCursor";
            resources.ApplyResources(this.menuItem_Window_ShowMultiCursor, "menuItem_Window_ShowMultiCursor");
            this.menuItem_Window_ShowMultiCursor.Click += new System.EventHandler(this.menuItem_Window_ShowMultiCursor_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripMenuItemLoadProjectWindowLayout
            // 
            this.toolStripMenuItemLoadProjectWindowLayout.Name = "toolStripMenuItemLoadProjectWindowLayout";
            resources.ApplyResources(this.toolStripMenuItemLoadProjectWindowLayout, "toolStripMenuItemLoadProjectWindowLayout");
            this.toolStripMenuItemLoadProjectWindowLayout.Click += new System.EventHandler(this.toolStripMenuItemLoadProjectWindowLayout_Click);
            // 
            // toolStripMenuItemSaveLayout
            // 
            this.toolStripMenuItemSaveLayout.Name = "toolStripMenuItemSaveLayout";
            resources.ApplyResources(this.toolStripMenuItemSaveLayout, "toolStripMenuItemSaveLayout");
            this.toolStripMenuItemSaveLayout.Click += new System.EventHandler(this.toolStripMenuItemSaveLayout_Click);
            // 
            // toolStripMenuItemLoadSavedLayout
            // 
            this.toolStripMenuItemLoadSavedLayout.Name = "toolStripMenuItemLoadSavedLayout";
            resources.ApplyResources(this.toolStripMenuItemLoadSavedLayout, "toolStripMenuItemLoadSavedLayout");
            // 
            // toolStripMenuItemRemoveSavedLayout
            // 
            this.toolStripMenuItemRemoveSavedLayout.Name = "toolStripMenuItemRemoveSavedLayout";
            resources.ApplyResources(this.toolStripMenuItemRemoveSavedLayout, "toolStripMenuItemRemoveSavedLayout");
            this.toolStripMenuItemRemoveSavedLayout.Click += new System.EventHandler(this.toolStripMenuItemRemoveSavedLayout_Click);
            // 
            // menuItem_Tools
            // 
            this.menuItem_Tools.MergeIndex = 2;
            this.menuItem_Tools.Name = "menuItem_Tools";
            resources.ApplyResources(this.menuItem_Tools, "menuItem_Tools");
            // 
            // menuItem_GPS
            // 
            this.menuItem_GPS.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_GPS_Connect,
            this.menuItem_GPS_Disconnect,
            this.menuItem3,
            this.menuItem_GPS_Settings,
            this.menuItem9,
            this.menuItem_center_once,
            this.menuItem_GPS_center,
            this.menuItem15,
            this.menuItem_GPS_CreateGpx,
            this.menuItem_CleanGPSTrack,
            this.menuItem8,
            this.menuItem_RemoveLogs,
            this.menuItem1,
            this.menuItem_GPS_SkyPlot});
            this.menuItem_GPS.MergeIndex = 3;
            this.menuItem_GPS.Name = "menuItem_GPS";
            resources.ApplyResources(this.menuItem_GPS, "menuItem_GPS");
            // 
            // menuItem_GPS_Connect
            // 
            this.menuItem_GPS_Connect.MergeIndex = 0;
            this.menuItem_GPS_Connect.Name = "menuItem_GPS_Connect";
            resources.ApplyResources(this.menuItem_GPS_Connect, "menuItem_GPS_Connect");
            this.menuItem_GPS_Connect.Click += new System.EventHandler(this.menuItem_GPS_Connect_Click);
            // 
            // menuItem_GPS_Disconnect
            // 
            resources.ApplyResources(this.menuItem_GPS_Disconnect, "menuItem_GPS_Disconnect");
            this.menuItem_GPS_Disconnect.MergeIndex = 1;
            this.menuItem_GPS_Disconnect.Name = "menuItem_GPS_Disconnect";
            this.menuItem_GPS_Disconnect.Click += new System.EventHandler(this.menuItem_GPS_Disconnect_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MergeIndex = 2;
            this.menuItem3.Name = "menuItem3";
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuItem_GPS_Settings
            // 
            this.menuItem_GPS_Settings.MergeIndex = 3;
            this.menuItem_GPS_Settings.Name = "menuItem_GPS_Settings";
            resources.ApplyResources(this.menuItem_GPS_Settings, "menuItem_GPS_Settings");
            this.menuItem_GPS_Settings.Click += new System.EventHandler(this.menuItem_GPS_Settings_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.MergeIndex = 4;
            this.menuItem9.Name = "menuItem9";
            resources.ApplyResources(this.menuItem9, "menuItem9");
            // 
            // menuItem_center_once
            // 
            this.menuItem_center_once.MergeIndex = 5;
            this.menuItem_center_once.Name = "menuItem_center_once";
            resources.ApplyResources(this.menuItem_center_once, "menuItem_center_once");
            this.menuItem_center_once.Click += new System.EventHandler(this.menuItem_center_once_Click);
            // 
            // menuItem_GPS_center
            // 
            this.menuItem_GPS_center.MergeIndex = 6;
            this.menuItem_GPS_center.Name = "menuItem_GPS_center";
            resources.ApplyResources(this.menuItem_GPS_center, "menuItem_GPS_center");
            this.menuItem_GPS_center.Click += new System.EventHandler(this.menuItem_GPS_center_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.MergeIndex = 8;
            this.menuItem15.Name = "menuItem15";
            resources.ApplyResources(this.menuItem15, "menuItem15");
            // 
            // menuItem_GPS_CreateGpx
            // 
            this.menuItem_GPS_CreateGpx.MergeIndex = 9;
            this.menuItem_GPS_CreateGpx.Name = "menuItem_GPS_CreateGpx";
            resources.ApplyResources(this.menuItem_GPS_CreateGpx, "menuItem_GPS_CreateGpx");
            this.menuItem_GPS_CreateGpx.Click += new System.EventHandler(this.menuItem_GPS_CreateGpx_Click);
            // 
            // menuItem_CleanGPSTrack
            // 
            this.menuItem_CleanGPSTrack.MergeIndex = 10;
            this.menuItem_CleanGPSTrack.Name = "menuItem_CleanGPSTrack";
            resources.ApplyResources(this.menuItem_CleanGPSTrack, "menuItem_CleanGPSTrack");
            this.menuItem_CleanGPSTrack.Click += new System.EventHandler(this.menuItem_CleanGPSTrack_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.MergeIndex = 11;
            this.menuItem8.Name = "menuItem8";
            resources.ApplyResources(this.menuItem8, "menuItem8");
            // 
            // menuItem_RemoveLogs
            // 
            this.menuItem_RemoveLogs.MergeIndex = 12;
            this.menuItem_RemoveLogs.Name = "menuItem_RemoveLogs";
            resources.ApplyResources(this.menuItem_RemoveLogs, "menuItem_RemoveLogs");
            this.menuItem_RemoveLogs.Click += new System.EventHandler(this.menuItem_RemoveLogs_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.MergeIndex = 13;
            this.menuItem1.Name = "menuItem1";
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // menuItem_GPS_SkyPlot
            // 
            this.menuItem_GPS_SkyPlot.MergeIndex = 14;
            this.menuItem_GPS_SkyPlot.Name = "menuItem_GPS_SkyPlot";
            resources.ApplyResources(this.menuItem_GPS_SkyPlot, "menuItem_GPS_SkyPlot");
            this.menuItem_GPS_SkyPlot.Click += new System.EventHandler(this.menuItem_GPS_SkyPlot_Click);
            // 
            // menuItem_Extras
            // 
            this.menuItem_Extras.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_Settings,
            this.menuItem_Extensions,
            this.menuItem_language,
            this.menuItem10,
            this.openUserFolderToolStripMenuItem,
            this.toolStripSeparator2,
            this.menuItem_CacheUsage});
            this.menuItem_Extras.MergeIndex = 4;
            this.menuItem_Extras.Name = "menuItem_Extras";
            resources.ApplyResources(this.menuItem_Extras, "menuItem_Extras");
            // 
            // menuItem_Settings
            // 
            this.menuItem_Settings.MergeIndex = 0;
            this.menuItem_Settings.Name = "menuItem_Settings";
            resources.ApplyResources(this.menuItem_Settings, "menuItem_Settings");
            this.menuItem_Settings.Click += new System.EventHandler(this.menuItem_Settings_Click);
            // 
            // menuItem_Extensions
            // 
            this.menuItem_Extensions.MergeIndex = 1;
            this.menuItem_Extensions.Name = "menuItem_Extensions";
            resources.ApplyResources(this.menuItem_Extensions, "menuItem_Extensions");
            this.menuItem_Extensions.Click += new System.EventHandler(this.menuItem_Extensions_Click);
            // 
            // menuItem_language
            // 
            this.menuItem_language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_english,
            this.menuItem_german,
            this.menuItem_French,
            this.menuItem_Mongolian,
            this.menuItem_Russian});
            this.menuItem_language.MergeIndex = 2;
            this.menuItem_language.Name = "menuItem_language";
            resources.ApplyResources(this.menuItem_language, "menuItem_language");
            // 
            // menuItem_english
            // 
            this.menuItem_english.Checked = true;
            this.menuItem_english.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuItem_english.MergeIndex = 0;
            this.menuItem_english.Name = "menuItem_english";
            resources.ApplyResources(this.menuItem_english, "menuItem_english");
            this.menuItem_english.Click += new System.EventHandler(this.menuItem_english_Click);
            // 
            // menuItem_german
            // 
            this.menuItem_german.MergeIndex = 1;
            this.menuItem_german.Name = "menuItem_german";
            resources.ApplyResources(this.menuItem_german, "menuItem_german");
            this.menuItem_german.Click += new System.EventHandler(this.menuItem_german_Click);
            // 
            // menuItem_French
            // 
            this.menuItem_French.MergeIndex = 2;
            this.menuItem_French.Name = "menuItem_French";
            resources.ApplyResources(this.menuItem_French, "menuItem_French");
            this.menuItem_French.Click += new System.EventHandler(this.menuItem_French_Click);
            // 
            // menuItem_Mongolian
            // 
            this.menuItem_Mongolian.MergeIndex = 3;
            this.menuItem_Mongolian.Name = "menuItem_Mongolian";
            resources.ApplyResources(this.menuItem_Mongolian, "menuItem_Mongolian");
            this.menuItem_Mongolian.Click += new System.EventHandler(this.menuItem_Mongolian_Click);
            // 
            // menuItem_Russian
            // 
            this.menuItem_Russian.MergeIndex = 4;
            this.menuItem_Russian.Name = "menuItem_Russian";
            resources.ApplyResources(this.menuItem_Russian, "menuItem_Russian");
            this.menuItem_Russian.Click += new System.EventHandler(this.menuItem_Russian_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.MergeIndex = 3;
            this.menuItem10.Name = "menuItem10";
            resources.ApplyResources(this.menuItem10, "menuItem10");
            // 
            // openUserFolderToolStripMenuItem
            // 
            this.openUserFolderToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logsToolStripMenuItem,
            this.localToolStripMenuItem,
            this.roamingToolStripMenuItem});
            this.openUserFolderToolStripMenuItem.Name = "openUserFolderToolStripMenuItem";
            resources.ApplyResources(this.openUserFolderToolStripMenuItem, "openUserFolderToolStripMenuItem");
            // 
            // logsToolStripMenuItem
            // 
            this.logsToolStripMenuItem.Name = "logsToolStripMenuItem";
            resources.ApplyResources(this.logsToolStripMenuItem, "logsToolStripMenuItem");
            this.logsToolStripMenuItem.Click += new System.EventHandler(this.logsToolStripMenuItem_Click);
            // 
            // localToolStripMenuItem
            // 
            this.localToolStripMenuItem.Name = "localToolStripMenuItem";
            resources.ApplyResources(this.localToolStripMenuItem, "localToolStripMenuItem");
            this.localToolStripMenuItem.Click += new System.EventHandler(this.localToolStripMenuItem_Click);
            // 
            // roamingToolStripMenuItem
            // 
            this.roamingToolStripMenuItem.Name = "roamingToolStripMenuItem";
            resources.ApplyResources(this.roamingToolStripMenuItem, "roamingToolStripMenuItem");
            this.roamingToolStripMenuItem.Click += new System.EventHandler(this.roamingToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // menuItem_CacheUsage
            // 
            this.menuItem_CacheUsage.MergeIndex = 4;
            this.menuItem_CacheUsage.Name = "menuItem_CacheUsage";
            resources.ApplyResources(this.menuItem_CacheUsage, "menuItem_CacheUsage");
            this.menuItem_CacheUsage.Click += new System.EventHandler(this.menuItem_CacheUsage_Click);
            // 
            // menuItem_help
            // 
            this.menuItem_help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_About,
            this.menuItem_ShowHelp});
            this.menuItem_help.MergeIndex = 5;
            this.menuItem_help.Name = "menuItem_help";
            resources.ApplyResources(this.menuItem_help, "menuItem_help");
            // 
            // menuItem_About
            // 
            this.menuItem_About.MergeIndex = 0;
            this.menuItem_About.Name = "menuItem_About";
            resources.ApplyResources(this.menuItem_About, "menuItem_About");
            this.menuItem_About.Click += new System.EventHandler(this.menuItem_About_Click);
            // 
            // menuItem_ShowHelp
            // 
            this.menuItem_ShowHelp.MergeIndex = 1;
            this.menuItem_ShowHelp.Name = "menuItem_ShowHelp";
            resources.ApplyResources(this.menuItem_ShowHelp, "menuItem_ShowHelp");
            this.menuItem_ShowHelp.Click += new System.EventHandler(this.menuItem_ShowHelp_Click);
            // 
            // toolStripPanel_Top
            // 
            resources.ApplyResources(this.toolStripPanel_Top, "toolStripPanel_Top");
            this.toolStripPanel_Top.Name = "toolStripPanel_Top";
            this.toolStripPanel_Top.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.toolStripPanel_Top.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel_Top.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.toolStripPanel_Top.Tag = "Top Panel";
            // 
            // toolStripPanel_Bottom
            // 
            resources.ApplyResources(this.toolStripPanel_Bottom, "toolStripPanel_Bottom");
            this.toolStripPanel_Bottom.Name = "toolStripPanel_Bottom";
            this.toolStripPanel_Bottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.toolStripPanel_Bottom.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel_Bottom.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.toolStripPanel_Bottom.Tag = "Bottom Panel";
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
            // 
            // toolStripPanel_Left
            // 
            resources.ApplyResources(this.toolStripPanel_Left, "toolStripPanel_Left");
            this.toolStripPanel_Left.Name = "toolStripPanel_Left";
            this.toolStripPanel_Left.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.toolStripPanel_Left.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel_Left.RowMargin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripPanel_Left.Tag = "Left Panel";
            // 
            // toolStripPanel_Right
            // 
            resources.ApplyResources(this.toolStripPanel_Right, "toolStripPanel_Right");
            this.toolStripPanel_Right.Name = "toolStripPanel_Right";
            this.toolStripPanel_Right.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.toolStripPanel_Right.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel_Right.RowMargin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripPanel_Right.Tag = "Right Panel";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelXY,
            this.toolStripStatusLabelSpatRef,
            this.toolStripStatusLabelZ,
            this.toolStripStatusLabelAdditionalInfo,
            this.toolStripStatusLabelMessage,
            this.toolStripStatusLabelRenderTime});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabelXY
            // 
            resources.ApplyResources(this.toolStripStatusLabelXY, "toolStripStatusLabelXY");
            this.toolStripStatusLabelXY.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
            // 
            // toolStripStatusLabelSpatRef
            // 
            this.toolStripStatusLabelSpatRef.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelSpatRef.Name = "toolStripStatusLabelSpatRef";
            resources.ApplyResources(this.toolStripStatusLabelSpatRef, "toolStripStatusLabelSpatRef");
            this.toolStripStatusLabelSpatRef.MouseLeave += new System.EventHandler(this.toolStripStatusLabelSpatRef_MouseLeave);
            this.toolStripStatusLabelSpatRef.MouseHover += new System.EventHandler(this.toolStripStatusLabelSpatRef_MouseHover);
            // 
            // toolStripStatusLabelZ
            // 
            resources.ApplyResources(this.toolStripStatusLabelZ, "toolStripStatusLabelZ");
            this.toolStripStatusLabelZ.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelZ.Name = "toolStripStatusLabelZ";
            // 
            // toolStripStatusLabelAdditionalInfo
            // 
            this.toolStripStatusLabelAdditionalInfo.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelAdditionalInfo.Name = "toolStripStatusLabelAdditionalInfo";
            resources.ApplyResources(this.toolStripStatusLabelAdditionalInfo, "toolStripStatusLabelAdditionalInfo");
            // 
            // toolStripStatusLabelMessage
            // 
            resources.ApplyResources(this.toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
            this.toolStripStatusLabelMessage.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            this.toolStripStatusLabelMessage.Spring = true;
            this.toolStripStatusLabelMessage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolStripStatusLabelMessage_MouseUp);
            // 
            // toolStripStatusLabelRenderTime
            // 
            resources.ApplyResources(this.toolStripStatusLabelRenderTime, "toolStripStatusLabelRenderTime");
            this.toolStripStatusLabelRenderTime.Name = "toolStripStatusLabelRenderTime";
            // 
            // dockPanel1
            // 
            this.dockPanel1.DefaultFloatWindowSize = new System.Drawing.Size(800, 480);
            resources.ApplyResources(this.dockPanel1, "dockPanel1");
            this.dockPanel1.DockBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(242)))));
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.ShowAutoHideContentOnHover = false;
            this.dockPanel1.ShowDocumentIcon = true;
            this.dockPanel1.SupportDeeplyNestedContent = true;
            this.dockPanel1.Theme = this.vS2015LightTheme1;
            this.dockPanel1.ActiveContentChanged += new System.EventHandler(this.dockPanel1_ActiveContentChanged);
            // 
            // fromURLConnectionToolStripMenuItem
            // 
            this.fromURLConnectionToolStripMenuItem.Name = "fromURLConnectionToolStripMenuItem";
            resources.ApplyResources(this.fromURLConnectionToolStripMenuItem, "fromURLConnectionToolStripMenuItem");
            this.fromURLConnectionToolStripMenuItem.Click += new System.EventHandler(this.fromURLConnectionToolStripMenuItem_Click);
            // 
            // CyraVelForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.toolStripPanel_Right);
            this.Controls.Add(this.toolStripPanel_Left);
            this.Controls.Add(this.toolStripPanel_Bottom);
            this.Controls.Add(this.toolStripPanel_Top);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.mainMenu1);
            this.MainMenuStrip = this.mainMenu1;
            this.Name = "CyraVelForm";
            this.mainMenu1.ResumeLayout(false);
            this.mainMenu1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
