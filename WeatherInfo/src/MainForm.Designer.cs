using System.ComponentModel;
using System.Windows.Forms;

namespace WeatherInfo {
    partial class MainForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components ;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.currentPage = new System.Windows.Forms.TabPage();
            this.showOnMap = new System.Windows.Forms.Button();
            this.lastCheckLabel = new System.Windows.Forms.Label();
            this.thermometer = new WeatherInfo.Thermometer();
            this.weatherDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.weatherStationText = new System.Windows.Forms.TextBox();
            this.weatherDataText = new System.Windows.Forms.TextBox();
            this.icon = new System.Windows.Forms.PictureBox();
            this.updateButton = new System.Windows.Forms.Button();
            this.forecastPage = new System.Windows.Forms.TabPage();
            this.forecastGrid = new System.Windows.Forms.DataGridView();
            this.dateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tempLowDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tempHighDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descrDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.weatherIconDataGridViewImageColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.weatherForecastDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.optionsPage = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.browseLogFile = new System.Windows.Forms.Button();
            this.logFile = new System.Windows.Forms.TextBox();
            this.enableLog = new System.Windows.Forms.CheckBox();
            this.linkLabel3 = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.exit = new System.Windows.Forms.Button();
            this.about = new System.Windows.Forms.Button();
            this.setLocation = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.showDegree = new System.Windows.Forms.CheckBox();
            this.selectTransparent = new System.Windows.Forms.CheckBox();
            this.selectbackground = new System.Windows.Forms.Button();
            this.selectColor = new System.Windows.Forms.Button();
            this.selectFont = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.startMinimized = new System.Windows.Forms.CheckBox();
            this.autostart = new System.Windows.Forms.CheckBox();
            this.updateInterval = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.metricUnits = new System.Windows.Forms.RadioButton();
            this.imperialUnits = new System.Windows.Forms.RadioButton();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.trayContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.tabControl1.SuspendLayout();
            this.currentPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weatherDataBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.forecastPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.forecastGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.weatherForecastDataBindingSource)).BeginInit();
            this.optionsPage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updateInterval)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.trayContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(this.currentPage);
            this.tabControl1.Controls.Add(this.forecastPage);
            this.tabControl1.Controls.Add(this.optionsPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.HotTrack = true;
            this.tabControl1.ItemSize = new System.Drawing.Size(133, 21);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(432, 389);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 0;
            // 
            // currentPage
            // 
            this.currentPage.Controls.Add(this.showOnMap);
            this.currentPage.Controls.Add(this.lastCheckLabel);
            this.currentPage.Controls.Add(this.thermometer);
            this.currentPage.Controls.Add(this.weatherStationText);
            this.currentPage.Controls.Add(this.weatherDataText);
            this.currentPage.Controls.Add(this.icon);
            this.currentPage.Controls.Add(this.updateButton);
            this.currentPage.Location = new System.Drawing.Point(4, 25);
            this.currentPage.Name = "currentPage";
            this.currentPage.Padding = new System.Windows.Forms.Padding(3);
            this.currentPage.Size = new System.Drawing.Size(424, 360);
            this.currentPage.TabIndex = 0;
            this.currentPage.Text = "Current";
            this.currentPage.ToolTipText = "View current weather data for selected weather station";
            this.currentPage.UseVisualStyleBackColor = true;
            // 
            // showOnMap
            // 
            this.showOnMap.Location = new System.Drawing.Point(68, 312);
            this.showOnMap.Name = "showOnMap";
            this.showOnMap.Size = new System.Drawing.Size(36, 22);
            this.showOnMap.TabIndex = 9;
            this.showOnMap.Text = "Map";
            this.showOnMap.UseVisualStyleBackColor = true;
            this.showOnMap.Click += new System.EventHandler(this.showOnMap_Click);
            // 
            // lastCheckLabel
            // 
            this.lastCheckLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastCheckLabel.Location = new System.Drawing.Point(214, 322);
            this.lastCheckLabel.Name = "lastCheckLabel";
            this.lastCheckLabel.Size = new System.Drawing.Size(202, 23);
            this.lastCheckLabel.TabIndex = 8;
            this.lastCheckLabel.Text = "---";
            this.lastCheckLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // thermometer
            // 
            this.thermometer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.thermometer.Crt = 0F;
            this.thermometer.DataBindings.Add(new System.Windows.Forms.Binding("Crt", this.weatherDataBindingSource, "Temperature", true));
            this.thermometer.Location = new System.Drawing.Point(9, 14);
            this.thermometer.Max = 60F;
            this.thermometer.Min = -50F;
            this.thermometer.Name = "thermometer";
            this.thermometer.Size = new System.Drawing.Size(44, 331);
            this.thermometer.TabIndex = 7;
            this.thermometer.Unit = WeatherInfo.Units.Metric;
            // 
            // weatherDataBindingSource
            // 
            this.weatherDataBindingSource.DataSource = typeof(WeatherData);
            // 
            // weatherStationText
            // 
            this.weatherStationText.BackColor = System.Drawing.Color.WhiteSmoke;
            this.weatherStationText.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.weatherStationText.Location = new System.Drawing.Point(61, 234);
            this.weatherStationText.Multiline = true;
            this.weatherStationText.Name = "weatherStationText";
            this.weatherStationText.ReadOnly = true;
            this.weatherStationText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.weatherStationText.Size = new System.Drawing.Size(355, 78);
            this.weatherStationText.TabIndex = 5;
            // 
            // weatherDataText
            // 
            this.weatherDataText.BackColor = System.Drawing.Color.WhiteSmoke;
            this.weatherDataText.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.weatherDataBindingSource, "Text", true));
            this.weatherDataText.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.weatherDataText.Location = new System.Drawing.Point(134, 14);
            this.weatherDataText.Multiline = true;
            this.weatherDataText.Name = "weatherDataText";
            this.weatherDataText.ReadOnly = true;
            this.weatherDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.weatherDataText.Size = new System.Drawing.Size(282, 209);
            this.weatherDataText.TabIndex = 4;
            // 
            // icon
            // 
            this.icon.DataBindings.Add(new System.Windows.Forms.Binding("Image", this.weatherDataBindingSource, "Icon", true));
            this.icon.Location = new System.Drawing.Point(61, 49);
            this.icon.Name = "icon";
            this.icon.Size = new System.Drawing.Size(64, 64);
            this.icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.icon.TabIndex = 2;
            this.icon.TabStop = false;
            // 
            // updateButton
            // 
            this.updateButton.Location = new System.Drawing.Point(133, 322);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(75, 23);
            this.updateButton.TabIndex = 1;
            this.updateButton.Text = "Update";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // forecastPage
            // 
            this.forecastPage.Controls.Add(this.forecastGrid);
            this.forecastPage.Location = new System.Drawing.Point(4, 25);
            this.forecastPage.Name = "forecastPage";
            this.forecastPage.Padding = new System.Windows.Forms.Padding(3);
            this.forecastPage.Size = new System.Drawing.Size(424, 360);
            this.forecastPage.TabIndex = 1;
            this.forecastPage.Text = "Forecast";
            this.forecastPage.UseVisualStyleBackColor = true;
            // 
            // forecastGrid
            // 
            this.forecastGrid.AllowUserToAddRows = false;
            this.forecastGrid.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
            this.forecastGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.forecastGrid.AutoGenerateColumns = false;
            this.forecastGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.forecastGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.forecastGrid.BackgroundColor = System.Drawing.SystemColors.Control;
            this.forecastGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.forecastGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.forecastGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dateDataGridViewTextBoxColumn,
            this.tempLowDataGridViewTextBoxColumn,
            this.tempHighDataGridViewTextBoxColumn,
            this.descrDataGridViewTextBoxColumn,
            this.weatherIconDataGridViewImageColumn});
            this.forecastGrid.DataSource = this.weatherForecastDataBindingSource;
            this.forecastGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.forecastGrid.Location = new System.Drawing.Point(3, 3);
            this.forecastGrid.Name = "forecastGrid";
            this.forecastGrid.ReadOnly = true;
            this.forecastGrid.RowHeadersVisible = false;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.forecastGrid.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.forecastGrid.Size = new System.Drawing.Size(418, 354);
            this.forecastGrid.TabIndex = 0;
            // 
            // dateDataGridViewTextBoxColumn
            // 
            this.dateDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dateDataGridViewTextBoxColumn.DataPropertyName = "Date";
            dataGridViewCellStyle2.Format = "ddd yyyy.MM.dd";
            dataGridViewCellStyle2.NullValue = null;
            this.dateDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.dateDataGridViewTextBoxColumn.Frozen = true;
            this.dateDataGridViewTextBoxColumn.HeaderText = "Date";
            this.dateDataGridViewTextBoxColumn.Name = "dateDataGridViewTextBoxColumn";
            this.dateDataGridViewTextBoxColumn.ReadOnly = true;
            this.dateDataGridViewTextBoxColumn.Width = 55;
            // 
            // tempLowDataGridViewTextBoxColumn
            // 
            this.tempLowDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.tempLowDataGridViewTextBoxColumn.DataPropertyName = "TempLow";
            this.tempLowDataGridViewTextBoxColumn.HeaderText = "Low";
            this.tempLowDataGridViewTextBoxColumn.Name = "tempLowDataGridViewTextBoxColumn";
            this.tempLowDataGridViewTextBoxColumn.ReadOnly = true;
            this.tempLowDataGridViewTextBoxColumn.Width = 52;
            // 
            // tempHighDataGridViewTextBoxColumn
            // 
            this.tempHighDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.tempHighDataGridViewTextBoxColumn.DataPropertyName = "TempHigh";
            this.tempHighDataGridViewTextBoxColumn.HeaderText = "High";
            this.tempHighDataGridViewTextBoxColumn.Name = "tempHighDataGridViewTextBoxColumn";
            this.tempHighDataGridViewTextBoxColumn.ReadOnly = true;
            this.tempHighDataGridViewTextBoxColumn.Width = 54;
            // 
            // descrDataGridViewTextBoxColumn
            // 
            this.descrDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descrDataGridViewTextBoxColumn.DataPropertyName = "Text";
            this.descrDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descrDataGridViewTextBoxColumn.Name = "descrDataGridViewTextBoxColumn";
            this.descrDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // weatherIconDataGridViewImageColumn
            // 
            this.weatherIconDataGridViewImageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.weatherIconDataGridViewImageColumn.DataPropertyName = "Icon";
            this.weatherIconDataGridViewImageColumn.HeaderText = "Weather";
            this.weatherIconDataGridViewImageColumn.Name = "weatherIconDataGridViewImageColumn";
            this.weatherIconDataGridViewImageColumn.ReadOnly = true;
            this.weatherIconDataGridViewImageColumn.Width = 54;
            // 
            // weatherForecastDataBindingSource
            // 
            this.weatherForecastDataBindingSource.DataSource = typeof(WeatherForecastData);
            // 
            // optionsPage
            // 
            this.optionsPage.Controls.Add(this.groupBox1);
            this.optionsPage.Controls.Add(this.linkLabel3);
            this.optionsPage.Controls.Add(this.label1);
            this.optionsPage.Controls.Add(this.exit);
            this.optionsPage.Controls.Add(this.about);
            this.optionsPage.Controls.Add(this.setLocation);
            this.optionsPage.Controls.Add(this.groupBox4);
            this.optionsPage.Controls.Add(this.groupBox3);
            this.optionsPage.Controls.Add(this.groupBox2);
            this.optionsPage.Location = new System.Drawing.Point(4, 25);
            this.optionsPage.Name = "optionsPage";
            this.optionsPage.Padding = new System.Windows.Forms.Padding(3);
            this.optionsPage.Size = new System.Drawing.Size(424, 360);
            this.optionsPage.TabIndex = 2;
            this.optionsPage.Text = "Options";
            this.optionsPage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.browseLogFile);
            this.groupBox1.Controls.Add(this.logFile);
            this.groupBox1.Controls.Add(this.enableLog);
            this.groupBox1.Location = new System.Drawing.Point(17, 236);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(390, 52);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Log";
            // 
            // browseLogFile
            // 
            this.browseLogFile.Location = new System.Drawing.Point(307, 22);
            this.browseLogFile.Name = "browseLogFile";
            this.browseLogFile.Size = new System.Drawing.Size(75, 23);
            this.browseLogFile.TabIndex = 3;
            this.browseLogFile.Text = "browse";
            this.browseLogFile.UseVisualStyleBackColor = true;
            this.browseLogFile.Click += new System.EventHandler(this.browseLogFile_Click);
            // 
            // logFile
            // 
            this.logFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.logFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.logFile.Location = new System.Drawing.Point(77, 23);
            this.logFile.Name = "logFile";
            this.logFile.Size = new System.Drawing.Size(229, 20);
            this.logFile.TabIndex = 2;
            // 
            // enableLog
            // 
            this.enableLog.AutoSize = true;
            this.enableLog.Location = new System.Drawing.Point(12, 25);
            this.enableLog.Name = "enableLog";
            this.enableLog.Size = new System.Drawing.Size(59, 17);
            this.enableLog.TabIndex = 0;
            this.enableLog.Text = "Enable";
            this.enableLog.UseVisualStyleBackColor = true;
            this.enableLog.CheckedChanged += new System.EventHandler(this.enableLog_CheckedChanged);
            // 
            // linkLabel3
            // 
            this.linkLabel3.AutoSize = true;
            this.linkLabel3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel3.Location = new System.Drawing.Point(61, 331);
            this.linkLabel3.Name = "linkLabel3";
            this.linkLabel3.Size = new System.Drawing.Size(136, 16);
            this.linkLabel3.TabIndex = 5;
            this.linkLabel3.TabStop = true;
            this.linkLabel3.Text = "World Weather Online";
            this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(51, 306);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Weather information from:";
            // 
            // exit
            // 
            this.exit.Location = new System.Drawing.Point(334, 327);
            this.exit.Name = "exit";
            this.exit.Size = new System.Drawing.Size(73, 23);
            this.exit.TabIndex = 7;
            this.exit.Text = "Exit";
            this.exit.UseVisualStyleBackColor = true;
            this.exit.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // about
            // 
            this.about.Location = new System.Drawing.Point(255, 327);
            this.about.Name = "about";
            this.about.Size = new System.Drawing.Size(73, 23);
            this.about.TabIndex = 6;
            this.about.Text = "About";
            this.about.UseVisualStyleBackColor = true;
            this.about.Click += new System.EventHandler(this.about_Click);
            // 
            // setLocation
            // 
            this.setLocation.Location = new System.Drawing.Point(140, 13);
            this.setLocation.Name = "setLocation";
            this.setLocation.Size = new System.Drawing.Size(144, 33);
            this.setLocation.TabIndex = 0;
            this.setLocation.Text = "Change location";
            this.setLocation.UseVisualStyleBackColor = true;
            this.setLocation.Click += new System.EventHandler(this.setLocation_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.showDegree);
            this.groupBox4.Controls.Add(this.selectTransparent);
            this.groupBox4.Controls.Add(this.selectbackground);
            this.groupBox4.Controls.Add(this.selectColor);
            this.groupBox4.Controls.Add(this.selectFont);
            this.groupBox4.Location = new System.Drawing.Point(158, 117);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(249, 110);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Tray icon";
            // 
            // showDegree
            // 
            this.showDegree.AutoSize = true;
            this.showDegree.Location = new System.Drawing.Point(62, 88);
            this.showDegree.Name = "showDegree";
            this.showDegree.Size = new System.Drawing.Size(124, 17);
            this.showDegree.TabIndex = 4;
            this.showDegree.Text = "Show degree symbol";
            this.showDegree.UseVisualStyleBackColor = true;
            this.showDegree.CheckedChanged += new System.EventHandler(this.showDegree_CheckedChanged);
            // 
            // selectTransparent
            // 
            this.selectTransparent.AutoSize = true;
            this.selectTransparent.Location = new System.Drawing.Point(147, 24);
            this.selectTransparent.Name = "selectTransparent";
            this.selectTransparent.Size = new System.Drawing.Size(83, 17);
            this.selectTransparent.TabIndex = 2;
            this.selectTransparent.Text = "Transparent";
            this.selectTransparent.UseVisualStyleBackColor = true;
            this.selectTransparent.CheckedChanged += new System.EventHandler(this.selectTransparent_CheckedChanged);
            // 
            // selectbackground
            // 
            this.selectbackground.Location = new System.Drawing.Point(152, 47);
            this.selectbackground.Name = "selectbackground";
            this.selectbackground.Size = new System.Drawing.Size(73, 23);
            this.selectbackground.TabIndex = 3;
            this.selectbackground.Text = "Background";
            this.selectbackground.UseVisualStyleBackColor = true;
            this.selectbackground.Click += new System.EventHandler(this.selectbackground_Click);
            // 
            // selectColor
            // 
            this.selectColor.Location = new System.Drawing.Point(22, 52);
            this.selectColor.Name = "selectColor";
            this.selectColor.Size = new System.Drawing.Size(73, 23);
            this.selectColor.TabIndex = 1;
            this.selectColor.Text = "Color";
            this.selectColor.UseVisualStyleBackColor = true;
            this.selectColor.Click += new System.EventHandler(this.selectColor_Click);
            // 
            // selectFont
            // 
            this.selectFont.Location = new System.Drawing.Point(22, 25);
            this.selectFont.Name = "selectFont";
            this.selectFont.Size = new System.Drawing.Size(73, 23);
            this.selectFont.TabIndex = 0;
            this.selectFont.Text = "Font";
            this.selectFont.UseVisualStyleBackColor = true;
            this.selectFont.Click += new System.EventHandler(this.selectFont_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.startMinimized);
            this.groupBox3.Controls.Add(this.autostart);
            this.groupBox3.Controls.Add(this.updateInterval);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(17, 55);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(390, 53);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Application";
            // 
            // startMinimized
            // 
            this.startMinimized.AutoSize = true;
            this.startMinimized.Location = new System.Drawing.Point(91, 23);
            this.startMinimized.Name = "startMinimized";
            this.startMinimized.Size = new System.Drawing.Size(96, 17);
            this.startMinimized.TabIndex = 1;
            this.startMinimized.Text = "Start minimized";
            this.startMinimized.UseVisualStyleBackColor = true;
            this.startMinimized.CheckedChanged += new System.EventHandler(this.startMinimized_CheckedChanged);
            // 
            // autostart
            // 
            this.autostart.AutoSize = true;
            this.autostart.Location = new System.Drawing.Point(15, 23);
            this.autostart.Name = "autostart";
            this.autostart.Size = new System.Drawing.Size(68, 17);
            this.autostart.TabIndex = 0;
            this.autostart.Text = "Autostart";
            this.autostart.UseVisualStyleBackColor = true;
            this.autostart.CheckedChanged += new System.EventHandler(this.autostart_CheckedChanged);
            // 
            // updateInterval
            // 
            this.updateInterval.DecimalPlaces = 1;
            this.updateInterval.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.updateInterval.Location = new System.Drawing.Point(268, 21);
            this.updateInterval.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.updateInterval.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.updateInterval.Name = "updateInterval";
            this.updateInterval.Size = new System.Drawing.Size(71, 20);
            this.updateInterval.TabIndex = 3;
            this.updateInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.updateInterval.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.updateInterval.ValueChanged += new System.EventHandler(this.updateInterval_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(342, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "hours";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(194, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Update every";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.metricUnits);
            this.groupBox2.Controls.Add(this.imperialUnits);
            this.groupBox2.Location = new System.Drawing.Point(17, 117);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(116, 110);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Units";
            // 
            // metricUnits
            // 
            this.metricUnits.AutoSize = true;
            this.metricUnits.Checked = true;
            this.metricUnits.Location = new System.Drawing.Point(30, 32);
            this.metricUnits.Name = "metricUnits";
            this.metricUnits.Size = new System.Drawing.Size(54, 17);
            this.metricUnits.TabIndex = 0;
            this.metricUnits.TabStop = true;
            this.metricUnits.Text = "Metric";
            this.metricUnits.UseVisualStyleBackColor = true;
            this.metricUnits.CheckedChanged += new System.EventHandler(this.metricUnits_CheckedChanged);
            // 
            // imperialUnits
            // 
            this.imperialUnits.AutoSize = true;
            this.imperialUnits.Location = new System.Drawing.Point(30, 61);
            this.imperialUnits.Name = "imperialUnits";
            this.imperialUnits.Size = new System.Drawing.Size(61, 17);
            this.imperialUnits.TabIndex = 1;
            this.imperialUnits.Text = "Imperial";
            this.imperialUnits.UseVisualStyleBackColor = true;
            // 
            // notifyIcon
            // 
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipTitle = "WeatherInfo";
            this.notifyIcon.ContextMenuStrip = this.trayContextMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "WeatherInfo";
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // trayContextMenu
            // 
            this.trayContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.updateToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.trayContextMenu.Name = "contextMenuStrip1";
            this.trayContextMenu.Size = new System.Drawing.Size(113, 76);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // updateToolStripMenuItem
            // 
            this.updateToolStripMenuItem.Name = "updateToolStripMenuItem";
            this.updateToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.updateToolStripMenuItem.Text = "&Update";
            this.updateToolStripMenuItem.Click += new System.EventHandler(this.updateToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(109, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // timer
            // 
            this.timer.Interval = 3600000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // fontDialog
            // 
            this.fontDialog.FontMustExist = true;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "log";
            this.saveFileDialog.Filter = "Log files|*.log|All files|*.*";
            this.saveFileDialog.OverwritePrompt = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(432, 389);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "WeatherInfo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.tabControl1.ResumeLayout(false);
            this.currentPage.ResumeLayout(false);
            this.currentPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weatherDataBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.forecastPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.forecastGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.weatherForecastDataBindingSource)).EndInit();
            this.optionsPage.ResumeLayout(false);
            this.optionsPage.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updateInterval)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.trayContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TabControl tabControl1;
        private TabPage currentPage;
        private TabPage forecastPage;
        private TabPage optionsPage;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip trayContextMenu;
        private Timer timer;
        private Button updateButton;
        private DataGridView forecastGrid;
        private BindingSource weatherForecastDataBindingSource;
        private Button setLocation;
        private NumericUpDown updateInterval;
        private Label label4;
        private CheckBox autostart;
        private Label label5;
        private GroupBox groupBox2;
        private RadioButton metricUnits;
        private RadioButton imperialUnits;
        private PictureBox icon;
        private BindingSource weatherDataBindingSource;
        private TextBox weatherDataText;
        private TextBox weatherStationText;
        private Thermometer thermometer;
        private Label lastCheckLabel;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem updateToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private CheckBox selectTransparent;
        private Button selectbackground;
        private Button selectColor;
        private Button selectFont;
        private ColorDialog colorDialog;
        private FontDialog fontDialog;
        private CheckBox startMinimized;
        private Button showOnMap;
        private BackgroundWorker backgroundWorker;
        private Button exit;
        private Button about;
        private LinkLabel linkLabel3;
        private Label label1;
        private DataGridViewTextBoxColumn dateDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn tempLowDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn tempHighDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn descrDataGridViewTextBoxColumn;
        private DataGridViewImageColumn weatherIconDataGridViewImageColumn;
        private GroupBox groupBox1;
        private Button browseLogFile;
        private TextBox logFile;
        private CheckBox enableLog;
        private CheckBox showDegree;
        private SaveFileDialog saveFileDialog;
    }
}
