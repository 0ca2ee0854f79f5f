/*
 * A Windows Forms tool for trying out segmentation parameters: it lists the image files of a
 * chosen folder, loads the selected one, and passes a gray copy to a native segmenter. That
 * segmenter runs a snake and then a graphcut, using values read from the numeric controls. Control
 * runs from a list selection or a Run button, through loadImage, cmdRunSnake_Click and
 * cmdRunGraphcut_Click in that order, and each stage first runs the one before it if that one is
 * not current. The three stage flags are shared state between the handlers. The segmenter is
 * created in Form1_Load and must exist before any image is loaded, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;

namespace SegParamTester
{
    public partial class Form1 : Form
    {
        #region Controls
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TabControl tabInputs;
        private System.Windows.Forms.TabPage tabSelectFile;
        private System.Windows.Forms.TabPage tabSelectParams;
        private System.Windows.Forms.TabControl tabOutputs;
        private System.Windows.Forms.TabPage tabFinalResult;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.ListView listViewImages;
        private System.Windows.Forms.RadioButton radioFullSeg;
        private System.Windows.Forms.RadioButton radioSnake;
        private System.Windows.Forms.RadioButton radioPreview;
        private System.Windows.Forms.RadioButton radioNone;
        private System.Windows.Forms.Button chooseFolder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabSnakeOutput;
        private System.Windows.Forms.TabPage tabPreview;
        private System.Windows.Forms.PictureBox pbPreview;
        private System.Windows.Forms.FolderBrowserDialog chooseFolderBrowser;
        private System.Windows.Forms.Label lblImageName;
        private System.Windows.Forms.Button cmdRunSnake;
        private System.Windows.Forms.NumericUpDown parPGCedgeSmooth;
        private System.Windows.Forms.NumericUpDown parPGCflatSmooth;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown parSnEdge;
        private System.Windows.Forms.NumericUpDown parSnBal;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown parGCsmooth;
        private System.Windows.Forms.NumericUpDown parGCsigma;
        private System.Windows.Forms.NumericUpDown parGChalf;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button cmdRunGraphcut;
        private System.Windows.Forms.PictureBox pbSnakeOutput;
        private System.Windows.Forms.PictureBox pbFinalResult;
        private System.Windows.Forms.CheckBox chkboxShowGC;
        #endregion

        #region Data members
        /// <summary>
        /// The native pointers below belong to the segmenter, and their lifetime is managed through
        /// it rather than by the garbage collector.
        /// </summary>
        unsafe private orvis.Segment* theSegmenter = null; // the segmentation structure

        /// <summary>
        /// Kept as a field because pbPreview shows it. It is also the bitmap whose pixels loadImage
        /// reads into originalImage.
        /// </summary>
        private Bitmap loadedImage = null;       // the original loaded image
        /// <summary>
        /// One byte of gray per pixel, row-major, so pixel (x, y) is at y * width + x. loadImage
        /// fills it.
        /// </summary>
        unsafe private orvis.Image* originalImage = null;  // the original loaded image, allocated by the segmenter tool
        unsafe private orvis.Image* snakedImage = null;    // result from the snake
        /// <summary>
        /// Nonzero pixels count as object in toBitmap's border test, and zero pixels count as
        /// background.
        /// </summary>
        unsafe private orvis.Image* segmentedImage = null; // result from the graphcut
        /// <summary>
        /// Kept separately because the segmenter may trim a row or column before segmenting, so
        /// this image matches the result's size rather than the original's.
        /// </summary>
        unsafe private orvis.Image* originalImageSegmentedSize = null; // the original loaded image after removal of rows or columns
                                                 // if one row or column were removed before segmentation

        private String selectedImageName;
        /// <summary>
        /// These flags record which stages are current for the selected image. Parameter handlers
        /// clear them, and a new selection clears all three.
        /// </summary>
        private bool imageLoaded = false;
        private bool imageSnaked = false;
        private bool imageGraphcutted = false;

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null check in Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Compared against the lowercased extension, dot included, so "photo.JPG" matches ".jpg".
        /// A file with no extension gives an empty extension and is not listed.
        /// </summary>
        private static readonly String[] imageExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff" };
        #endregion

        #region Init and Dispose
        /// <summary>
        /// Only builds the controls. theSegmenter stays null until Form1_Load runs.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }
        #endregion

        #region Windows Form Designer
        /// <summary>
        /// Designer layout. The NumericUpDown values use decimal(int[]) bits, where the fourth int
        /// holds the scale in bits 16 to 23 and the sign in bit 31. So {5,0,0,65536} is 0.5,
        /// {375,0,0,131072} is 3.75, and {10,0,0,-2147483648} is -10. Snake and pre-graphcut
        /// controls are wired to snakeParChange, and graphcut controls to graphcutParChange.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabInputs = new System.Windows.Forms.TabControl();
            this.tabSelectFile = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.radioFullSeg = new System.Windows.Forms.RadioButton();
            this.radioSnake = new System.Windows.Forms.RadioButton();
            this.radioPreview = new System.Windows.Forms.RadioButton();
            this.radioNone = new System.Windows.Forms.RadioButton();
            this.chooseFolder = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.listViewImages = new System.Windows.Forms.ListView();
            this.tabSelectParams = new System.Windows.Forms.TabPage();
            this.chkboxShowGC = new System.Windows.Forms.CheckBox();
            this.cmdRunGraphcut = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.parGCsmooth = new System.Windows.Forms.NumericUpDown();
            this.parGCsigma = new System.Windows.Forms.NumericUpDown();
            this.parGChalf = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.cmdRunSnake = new System.Windows.Forms.Button();
            this.parPGCedgeSmooth = new System.Windows.Forms.NumericUpDown();
            this.parPGCflatSmooth = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.parSnEdge = new System.Windows.Forms.NumericUpDown();
            this.parSnBal = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.lblImageName = new System.Windows.Forms.Label();
            this.tabOutputs = new System.Windows.Forms.TabControl();
            this.tabFinalResult = new System.Windows.Forms.TabPage();
            this.pbFinalResult = new System.Windows.Forms.PictureBox();
            this.tabSnakeOutput = new System.Windows.Forms.TabPage();
            this.pbSnakeOutput = new System.Windows.Forms.PictureBox();
            this.tabPreview = new System.Windows.Forms.TabPage();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.chooseFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabInputs.SuspendLayout();
            this.tabSelectFile.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabSelectParams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.parGCsmooth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parGCsigma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parGChalf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parPGCedgeSmooth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parPGCflatSmooth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parSnEdge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parSnBal)).BeginInit();
            this.tabOutputs.SuspendLayout();
            this.tabFinalResult.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinalResult)).BeginInit();
            this.tabSnakeOutput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSnakeOutput)).BeginInit();
            this.tabPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tabInputs);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabOutputs);
            this.splitContainer1.Size = new System.Drawing.Size(801, 549);
            this.splitContainer1.SplitterDistance = 231;
            this.splitContainer1.TabIndex = 0;
            // 
            // tabInputs
            // 
            this.tabInputs.Controls.Add(this.tabSelectFile);
            this.tabInputs.Controls.Add(this.tabSelectParams);
            this.tabInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabInputs.Location = new System.Drawing.Point(0, 0);
            this.tabInputs.Name = "tabInputs";
            this.tabInputs.SelectedIndex = 0;
            this.tabInputs.Size = new System.Drawing.Size(231, 549);
            this.tabInputs.TabIndex = 0;
            // 
            // tabSelectFile
            // 
            this.tabSelectFile.Controls.Add(this.splitContainer2);
            this.tabSelectFile.Location = new System.Drawing.Point(4, 22);
            this.tabSelectFile.Name = "tabSelectFile";
            this.tabSelectFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabSelectFile.Size = new System.Drawing.Size(223, 523);
            this.tabSelectFile.TabIndex = 0;
            this.tabSelectFile.Text = "Select File";
            this.tabSelectFile.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.label1);
            this.splitContainer2.Panel1.Controls.Add(this.radioFullSeg);
            this.splitContainer2.Panel1.Controls.Add(this.radioSnake);
            this.splitContainer2.Panel1.Controls.Add(this.radioPreview);
            this.splitContainer2.Panel1.Controls.Add(this.radioNone);
            this.splitContainer2.Panel1.Controls.Add(this.chooseFolder);
            this.splitContainer2.Panel1.Controls.Add(this.textBoxPath);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.listViewImages);
            this.splitContainer2.Size = new System.Drawing.Size(217, 517);
            this.splitContainer2.SplitterDistance = 246;
            this.splitContainer2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 99);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "When selected, do";
            // 
            // radioFullSeg
            // 
            this.radioFullSeg.AutoSize = true;
            this.radioFullSeg.Location = new System.Drawing.Point(20, 184);
            this.radioFullSeg.Name = "radioFullSeg";
            this.radioFullSeg.Size = new System.Drawing.Size(107, 17);
            this.radioFullSeg.TabIndex = 5;
            this.radioFullSeg.Text = "Full segmentation";
            this.radioFullSeg.UseVisualStyleBackColor = true;
            // 
            // radioSnake
            // 
            this.radioSnake.AutoSize = true;
            this.radioSnake.Location = new System.Drawing.Point(20, 161);
            this.radioSnake.Name = "radioSnake";
            this.radioSnake.Size = new System.Drawing.Size(123, 17);
            this.radioSnake.TabIndex = 4;
            this.radioSnake.Text = "Find ounter countour";
            this.radioSnake.UseVisualStyleBackColor = true;
            // 
            // radioPreview
            // 
            this.radioPreview.AutoSize = true;
            this.radioPreview.Location = new System.Drawing.Point(20, 138);
            this.radioPreview.Name = "radioPreview";
            this.radioPreview.Size = new System.Drawing.Size(63, 17);
            this.radioPreview.TabIndex = 3;
            this.radioPreview.Text = "Preview";
            this.radioPreview.UseVisualStyleBackColor = true;
            // 
            // radioNone
            // 
            this.radioNone.AutoSize = true;
            this.radioNone.Checked = true;
            this.radioNone.Location = new System.Drawing.Point(20, 115);
            this.radioNone.Name = "radioNone";
            this.radioNone.Size = new System.Drawing.Size(62, 17);
            this.radioNone.TabIndex = 2;
            this.radioNone.TabStop = true;
            this.radioNone.Text = "Nothing";
            this.radioNone.UseVisualStyleBackColor = true;
            // 
            // chooseFolder
            // 
            this.chooseFolder.Location = new System.Drawing.Point(5, 9);
            this.chooseFolder.Name = "chooseFolder";
            this.chooseFolder.Size = new System.Drawing.Size(75, 23);
            this.chooseFolder.TabIndex = 1;
            this.chooseFolder.Text = "Bläddra";
            this.chooseFolder.UseVisualStyleBackColor = true;
            this.chooseFolder.Click += new System.EventHandler(this.chooseFolder_Click);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(3, 38);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(214, 20);
            this.textBoxPath.TabIndex = 0;
            this.textBoxPath.TextChanged += new System.EventHandler(this.textBoxPath_TextChanged);
            // 
            // listViewImages
            // 
            this.listViewImages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewImages.Location = new System.Drawing.Point(0, 0);
            this.listViewImages.MultiSelect = false;
            this.listViewImages.Name = "listViewImages";
            this.listViewImages.Size = new System.Drawing.Size(217, 267);
            this.listViewImages.TabIndex = 1;
            this.listViewImages.UseCompatibleStateImageBehavior = false;
            this.listViewImages.View = System.Windows.Forms.View.List;
            this.listViewImages.SelectedIndexChanged += new System.EventHandler(this.listViewImages_SelectedIndexChanged);
            // 
            // tabSelectParams
            // 
            this.tabSelectParams.Controls.Add(this.chkboxShowGC);
            this.tabSelectParams.Controls.Add(this.cmdRunGraphcut);
            this.tabSelectParams.Controls.Add(this.label11);
            this.tabSelectParams.Controls.Add(this.label10);
            this.tabSelectParams.Controls.Add(this.label9);
            this.tabSelectParams.Controls.Add(this.label8);
            this.tabSelectParams.Controls.Add(this.label7);
            this.tabSelectParams.Controls.Add(this.label6);
            this.tabSelectParams.Controls.Add(this.label5);
            this.tabSelectParams.Controls.Add(this.parGCsmooth);
            this.tabSelectParams.Controls.Add(this.parGCsigma);
            this.tabSelectParams.Controls.Add(this.parGChalf);
            this.tabSelectParams.Controls.Add(this.label4);
            this.tabSelectParams.Controls.Add(this.cmdRunSnake);
            this.tabSelectParams.Controls.Add(this.parPGCedgeSmooth);
            this.tabSelectParams.Controls.Add(this.parPGCflatSmooth);
            this.tabSelectParams.Controls.Add(this.label3);
            this.tabSelectParams.Controls.Add(this.parSnEdge);
            this.tabSelectParams.Controls.Add(this.parSnBal);
            this.tabSelectParams.Controls.Add(this.label2);
            this.tabSelectParams.Controls.Add(this.lblImageName);
            this.tabSelectParams.Location = new System.Drawing.Point(4, 22);
            this.tabSelectParams.Name = "tabSelectParams";
            this.tabSelectParams.Padding = new System.Windows.Forms.Padding(3);
            this.tabSelectParams.Size = new System.Drawing.Size(223, 523);
            this.tabSelectParams.TabIndex = 1;
            this.tabSelectParams.Text = "Parameters";
            this.tabSelectParams.UseVisualStyleBackColor = true;
            // 
            // chkboxShowGC
            // 
            this.chkboxShowGC.AutoSize = true;
            this.chkboxShowGC.Checked = true;
            this.chkboxShowGC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxShowGC.Location = new System.Drawing.Point(43, 444);
            this.chkboxShowGC.Name = "chkboxShowGC";
            this.chkboxShowGC.Size = new System.Drawing.Size(139, 17);
            this.chkboxShowGC.TabIndex = 37;
            this.chkboxShowGC.Text = "Show segmentation info";
            this.chkboxShowGC.UseVisualStyleBackColor = true;
            this.chkboxShowGC.CheckedChanged += new System.EventHandler(this.chkboxShowGC_CheckedChanged);
            // 
            // cmdRunGraphcut
            // 
            this.cmdRunGraphcut.Location = new System.Drawing.Point(43, 415);
            this.cmdRunGraphcut.Name = "cmdRunGraphcut";
            this.cmdRunGraphcut.Size = new System.Drawing.Size(99, 23);
            this.cmdRunGraphcut.TabIndex = 35;
            this.cmdRunGraphcut.Text = "Run graphcut";
            this.cmdRunGraphcut.UseVisualStyleBackColor = true;
            this.cmdRunGraphcut.Click += new System.EventHandler(this.cmdRunGraphcut_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 109);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(59, 13);
            this.label11.TabIndex = 34;
            this.label11.Text = "Edge force";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 83);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(63, 13);
            this.label10.TabIndex = 33;
            this.label10.Text = "Ballon force";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 202);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(89, 13);
            this.label9.TabIndex = 32;
            this.label9.Text = "Edge smo rounds";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 176);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(81, 13);
            this.label8.TabIndex = 31;
            this.label8.Text = "Flat smo rounds";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 379);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 13);
            this.label7.TabIndex = 30;
            this.label7.Text = "Smoothness cost";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 353);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 13);
            this.label6.TabIndex = 29;
            this.label6.Text = "Sigma";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 327);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 13);
            this.label5.TabIndex = 28;
            this.label5.Text = "Rel. half value";
            // 
            // parGCsmooth
            // 
            this.parGCsmooth.DecimalPlaces = 2;
            this.parGCsmooth.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.parGCsmooth.Location = new System.Drawing.Point(103, 377);
            this.parGCsmooth.Maximum = new decimal(new int[] {
            1316134912,
            2328,
            0,
            0});
            this.parGCsmooth.Name = "parGCsmooth";
            this.parGCsmooth.Size = new System.Drawing.Size(117, 20);
            this.parGCsmooth.TabIndex = 11;
            this.parGCsmooth.Value = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.parGCsmooth.ValueChanged += new System.EventHandler(this.graphcutParChange);
            // 
            // parGCsigma
            // 
            this.parGCsigma.DecimalPlaces = 4;
            this.parGCsigma.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.parGCsigma.Location = new System.Drawing.Point(103, 351);
            this.parGCsigma.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
            this.parGCsigma.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            655360});
            this.parGCsigma.Name = "parGCsigma";
            this.parGCsigma.Size = new System.Drawing.Size(117, 20);
            this.parGCsigma.TabIndex = 10;
            this.parGCsigma.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.parGCsigma.ValueChanged += new System.EventHandler(this.graphcutParChange);
            // 
            // parGChalf
            // 
            this.parGChalf.DecimalPlaces = 2;
            this.parGChalf.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.parGChalf.Location = new System.Drawing.Point(103, 325);
            this.parGChalf.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.parGChalf.Name = "parGChalf";
            this.parGChalf.Size = new System.Drawing.Size(117, 20);
            this.parGChalf.TabIndex = 9;
            this.parGChalf.Value = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            this.parGChalf.ValueChanged += new System.EventHandler(this.graphcutParChange);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 294);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Graphcut parameters";
            // 
            // cmdRunSnake
            // 
            this.cmdRunSnake.Location = new System.Drawing.Point(43, 238);
            this.cmdRunSnake.Name = "cmdRunSnake";
            this.cmdRunSnake.Size = new System.Drawing.Size(99, 23);
            this.cmdRunSnake.TabIndex = 7;
            this.cmdRunSnake.Text = "Run snake";
            this.cmdRunSnake.UseVisualStyleBackColor = true;
            this.cmdRunSnake.Click += new System.EventHandler(this.cmdRunSnake_Click);
            // 
            // parPGCedgeSmooth
            // 
            this.parPGCedgeSmooth.Location = new System.Drawing.Point(103, 200);
            this.parPGCedgeSmooth.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.parPGCedgeSmooth.Name = "parPGCedgeSmooth";
            this.parPGCedgeSmooth.Size = new System.Drawing.Size(117, 20);
            this.parPGCedgeSmooth.TabIndex = 6;
            this.parPGCedgeSmooth.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.parPGCedgeSmooth.ValueChanged += new System.EventHandler(this.snakeParChange);
            // 
            // parPGCflatSmooth
            // 
            this.parPGCflatSmooth.Location = new System.Drawing.Point(103, 174);
            this.parPGCflatSmooth.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.parPGCflatSmooth.Name = "parPGCflatSmooth";
            this.parPGCflatSmooth.Size = new System.Drawing.Size(117, 20);
            this.parPGCflatSmooth.TabIndex = 5;
            this.parPGCflatSmooth.ValueChanged += new System.EventHandler(this.snakeParChange);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 145);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(123, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Pre-graphcut parameters";
            // 
            // parSnEdge
            // 
            this.parSnEdge.DecimalPlaces = 2;
            this.parSnEdge.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            this.parSnEdge.Location = new System.Drawing.Point(103, 107);
            this.parSnEdge.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.parSnEdge.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.parSnEdge.Name = "parSnEdge";
            this.parSnEdge.Size = new System.Drawing.Size(117, 20);
            this.parSnEdge.TabIndex = 3;
            this.parSnEdge.Value = new decimal(new int[] {
            10,
            0,
            0,
            -2147483648});
            this.parSnEdge.ValueChanged += new System.EventHandler(this.snakeParChange);
            // 
            // parSnBal
            // 
            this.parSnBal.DecimalPlaces = 2;
            this.parSnBal.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            this.parSnBal.Location = new System.Drawing.Point(103, 81);
            this.parSnBal.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.parSnBal.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.parSnBal.Name = "parSnBal";
            this.parSnBal.Size = new System.Drawing.Size(117, 20);
            this.parSnBal.TabIndex = 2;
            this.parSnBal.Value = new decimal(new int[] {
            375,
            0,
            0,
            131072});
            this.parSnBal.ValueChanged += new System.EventHandler(this.snakeParChange);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(174, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Outer countour (snake) parameters:";
            // 
            // lblImageName
            // 
            this.lblImageName.AutoSize = true;
            this.lblImageName.Location = new System.Drawing.Point(10, 19);
            this.lblImageName.Name = "lblImageName";
            this.lblImageName.Size = new System.Drawing.Size(39, 13);
            this.lblImageName.TabIndex = 0;
            this.lblImageName.Text = "Image:";
            // 
            // tabOutputs
            // 
            this.tabOutputs.Controls.Add(this.tabFinalResult);
            this.tabOutputs.Controls.Add(this.tabSnakeOutput);
            this.tabOutputs.Controls.Add(this.tabPreview);
            this.tabOutputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabOutputs.Location = new System.Drawing.Point(0, 0);
            this.tabOutputs.Name = "tabOutputs";
            this.tabOutputs.SelectedIndex = 0;
            this.tabOutputs.Size = new System.Drawing.Size(566, 549);
            this.tabOutputs.TabIndex = 0;
            // 
            // tabFinalResult
            // 
            this.tabFinalResult.AutoScroll = true;
            this.tabFinalResult.Controls.Add(this.pbFinalResult);
            this.tabFinalResult.Location = new System.Drawing.Point(4, 22);
            this.tabFinalResult.Name = "tabFinalResult";
            this.tabFinalResult.Padding = new System.Windows.Forms.Padding(3);
            this.tabFinalResult.Size = new System.Drawing.Size(558, 523);
            this.tabFinalResult.TabIndex = 0;
            this.tabFinalResult.Text = "Final result";
            this.tabFinalResult.UseVisualStyleBackColor = true;
            // 
            // pbFinalResult
            // 
            this.pbFinalResult.Location = new System.Drawing.Point(0, 0);
            this.pbFinalResult.Name = "pbFinalResult";
            this.pbFinalResult.Size = new System.Drawing.Size(227, 180);
            this.pbFinalResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbFinalResult.TabIndex = 2;
            this.pbFinalResult.TabStop = false;
            this.pbFinalResult.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pb_mouseDblClk);
            // 
            // tabSnakeOutput
            // 
            this.tabSnakeOutput.AutoScroll = true;
            this.tabSnakeOutput.Controls.Add(this.pbSnakeOutput);
            this.tabSnakeOutput.Location = new System.Drawing.Point(4, 22);
            this.tabSnakeOutput.Name = "tabSnakeOutput";
            this.tabSnakeOutput.Padding = new System.Windows.Forms.Padding(3);
            this.tabSnakeOutput.Size = new System.Drawing.Size(558, 523);
            this.tabSnakeOutput.TabIndex = 2;
            this.tabSnakeOutput.Text = "Snake output";
            this.tabSnakeOutput.UseVisualStyleBackColor = true;
            // 
            // pbSnakeOutput
            // 
            this.pbSnakeOutput.Location = new System.Drawing.Point(0, 0);
            this.pbSnakeOutput.Name = "pbSnakeOutput";
            this.pbSnakeOutput.Size = new System.Drawing.Size(227, 180);
            this.pbSnakeOutput.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbSnakeOutput.TabIndex = 1;
            this.pbSnakeOutput.TabStop = false;
            // 
            // tabPreview
            // 
            this.tabPreview.AutoScroll = true;
            this.tabPreview.Controls.Add(this.pbPreview);
            this.tabPreview.Location = new System.Drawing.Point(4, 22);
            this.tabPreview.Name = "tabPreview";
            this.tabPreview.Padding = new System.Windows.Forms.Padding(3);
            this.tabPreview.Size = new System.Drawing.Size(558, 523);
            this.tabPreview.TabIndex = 3;
            this.tabPreview.Text = "Preview";
            this.tabPreview.UseVisualStyleBackColor = true;
            // 
            // pbPreview
            // 
            this.pbPreview.Location = new System.Drawing.Point(0, 0);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(227, 180);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbPreview.TabIndex = 0;
            this.pbPreview.TabStop = false;
            // 
            // chooseFolderBrowser
            // 
            this.chooseFolderBrowser.ShowNewFolderButton = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 549);
            this.Controls.Add(this.splitContainer1);
            this.Name = "Form1";
            this.Text = "OrVis Segmentation Parameter Selection Tool";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabInputs.ResumeLayout(false);
            this.tabSelectFile.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.tabSelectParams.ResumeLayout(false);
            this.tabSelectParams.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.parGCsmooth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parGCsigma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parGChalf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parPGCedgeSmooth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parPGCflatSmooth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parSnEdge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parSnBal)).EndInit();
            this.tabOutputs.ResumeLayout(false);
            this.tabFinalResult.ResumeLayout(false);
            this.tabFinalResult.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinalResult)).EndInit();
            this.tabSnakeOutput.ResumeLayout(false);
            this.tabSnakeOutput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSnakeOutput)).EndInit();
            this.tabPreview.ResumeLayout(false);
            this.tabPreview.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Events
        /// <summary>
        /// Creates the single segmenter that every later load, snake and graphcut dereferences.
        /// </summary>
        unsafe private void Form1_Load(object sender, EventArgs e)
        {
            theSegmenter = orvis.Segment.create();
        }

        /// <summary>
        /// Lists the images of the folder in the path box by name. The box raises TextChanged on every
        /// key, so a path that is not, or not yet, a folder just leaves the list empty.
        /// </summary>
        private void UpdateListView()
        {
            listViewImages.Items.Clear();
            if (!Directory.Exists(textBoxPath.Text))
                return;
            // Names are collected first and then sorted, so the list order does not depend on the
            // order GetFiles returns.
            List<String> names = new List<String>();
            foreach (String file in Directory.GetFiles(textBoxPath.Text)) {
                if (Array.IndexOf(imageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    names.Add(Path.GetFileName(file));
            }
            // Ordinal and case-insensitive, so "a.png" and "B.png" sort the same way under any
            // culture.
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (String name in names)
                listViewImages.Items.Add(name);
        }

        /// <summary>
        /// Reads the selected image, shows it in the Preview tab and hands the segmenter a gray copy.
        /// The file is read through a stream: libgdiplus takes a path as it is, backslashes and all.
        /// </summary>
        unsafe private void loadImage()
        {
            // The decoded image is copied into a new Bitmap inside the using blocks. GDI+ needs
            // the source stream open for as long as a stream-based image lives, so the copy lets
            // the file close here.
            using (FileStream stream = new FileStream(selectedImageName, FileMode.Open, FileAccess.Read))
            using (Image image = Image.FromStream(stream))
                loadedImage = new Bitmap(image);
            pbPreview.Image = loadedImage;
            // Switches the output tabs to the preview so the loaded image is visible at once.
            tabOutputs.SelectedTab = tabPreview;

            int width = loadedImage.Width, height = loadedImage.Height;
            // Asks the segmenter for a gray buffer of the bitmap's size. Later stages work from
            // the segmenter's own image, not from loadedImage.
            originalImage = theSegmenter->newOriginal(width, height);
            // Requesting 32bppArgb makes GDI+ convert any source format. Each pixel is then 4
            // bytes in memory order blue, green, red, alpha, which is why red is read at offset +2
            // and blue at +0.
            BitmapData data = loadedImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++) {
                // Rows start at multiples of Stride rather than width * 4, so any row padding is
                // skipped.
                byte* row = (byte*)data.Scan0 + y * data.Stride;
                // The weights 299/587/114 sum to 1000, and adding 500 rounds to the nearest value.
                // Pure red gives (255*299+500)/1000 = 76745/1000 = 76, and white gives 255500/1000
                // = 255, which still fits a byte.
                for (int x = 0; x < width; x++)
                    originalImage->pixels[y * width + x] = (byte)((row[4 * x + 2] * 299 + row[4 * x + 1] * 587 + row[4 * x] * 114 + 500) / 1000);
            }
            loadedImage.UnlockBits(data);
            // Set only after the buffer is full, so a failed read leaves the image marked as not
            // loaded.
            imageLoaded = true;
        }

        unsafe private void cmdRunSnake_Click(object sender, EventArgs e)
        {
            // With no selected file there is nothing to segment.
            if (String.IsNullOrEmpty(selectedImageName))
                return;
            // Loads on demand, so the button also works after a selection made in "Nothing" mode.
            if (!imageLoaded)
                loadImage();

            // Decimal control values are cast for the native call. The two smoothing rounds are
            // truncated to int, and their controls show no decimal places.
            snakedImage = theSegmenter->runSnake((double)parSnBal.Value, (double)parSnEdge.Value,
                (int)parPGCflatSmooth.Value, (int)parPGCedgeSmooth.Value);
            // A null segmentation makes toBitmap draw plain gray with no border overlay.
            pbSnakeOutput.Image = toBitmap(snakedImage, null);
            tabOutputs.SelectedTab = tabSnakeOutput;
            imageSnaked = true;
            updateImageOutofdatenessInfo();
        }

        /// <summary>
        /// The graphcut works from the snake's result, so an out-of-date snake is run again first.
        /// </summary>
        unsafe private void cmdRunGraphcut_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(selectedImageName))
                return;
            if (!imageSnaked)
                cmdRunSnake_Click(sender, e);

            // Each run replaces segmentedImage with the segmenter's new result.
            segmentedImage = theSegmenter->runGraphcut((double)parGChalf.Value, (double)parGCsigma.Value,
                (double)parGCsmooth.Value);
            // Read only after runGraphcut, because that call decides whether a row or column was
            // trimmed. The overlay needs a background of exactly the result's size.
            originalImageSegmentedSize = theSegmenter->originalSegmentedSize;
            imageGraphcutted = true;
            showFinalResult();
            updateImageOutofdatenessInfo();
        }

        private void chkboxShowGC_CheckedChanged(object sender, EventArgs e)
        {
            // Before any graphcut for the current image, segmentedImage may be null or belong to
            // an earlier image, so the view is only redrawn once the result is current.
            if (imageGraphcutted)
                showFinalResult();
        }

        /// <summary>
        /// With segmentation info, the image in gray with the object's border in red; without, the
        /// segmentation itself.
        /// </summary>
        unsafe private void showFinalResult()
        {
            // The overlay indexes both images with the first image's width, so they must be the
            // same size. That is why the trimmed original is used instead of originalImage.
            if (chkboxShowGC.Checked)
                pbFinalResult.Image = toBitmap(originalImageSegmentedSize, segmentedImage);
            else
                pbFinalResult.Image = toBitmap(segmentedImage, null);
            tabOutputs.SelectedTab = tabFinalResult;
        }

        /// <summary>
        /// Draws a segmenter image in gray. Given a segmentation of the same size, its border pixels
        /// (object pixels next to background or to the image's edge) are drawn in red. The bitmap is
        /// 32-bit ARGB: libgdiplus left a 24-bit one built this way blank on screen.
        /// </summary>
        unsafe private static Bitmap toBitmap(orvis.Image* image, orvis.Image* segmentation)
        {
            // Width and height come from the first image, and the segmentation is indexed with the
            // same width and height.
            int width = image->width, height = image->height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++) {
                byte* row = (byte*)data.Scan0 + y * data.Stride;
                // Each pixel is stored as one little-endian uint in ARGB order. Gray 0x40 becomes
                // 0xFF404040, and a border pixel is opaque red.
                for (int x = 0; x < width; x++) {
                    byte gray = image->pixels[y * width + x];
                    // The edge tests come before the neighbour reads, and || stops at the first
                    // true term, so x-1, x+1, y-1 and y+1 are never read outside the buffer. In a
                    // 3x3 segmentation that is all nonzero, the 8 edge pixels turn red and the
                    // centre stays gray. If only the centre is nonzero, the centre alone is red.
                    bool border = segmentation != null && segmentation->pixels[y * width + x] != 0
                        && (x == 0 || y == 0 || x == width - 1 || y == height - 1
                            || segmentation->pixels[y * width + x - 1] == 0 || segmentation->pixels[y * width + x + 1] == 0
                            || segmentation->pixels[(y - 1) * width + x] == 0 || segmentation->pixels[(y + 1) * width + x] == 0);
                    ((uint*)row)[x] = border ? 0xFFFF0000u : 0xFF000000u | gray * 0x010101u;
                }
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        private void chooseFolder_Click(object sender, EventArgs e)
        {
            // Set the initial folder to the last selected folder
            if (textBoxPath.Text != "") {
                // Reopens the dialog at the current folder. An empty box leaves the dialog's
                // default.
                chooseFolderBrowser.SelectedPath = textBoxPath.Text;
            }

            // Open dialog
            DialogResult result = chooseFolderBrowser.ShowDialog();

            // Check if new folder was selected 
            if (result == DialogResult.OK) {
                // Runs only when the dialog returns OK, so cancelling keeps the current folder and
                // list.
                Fix_Path();
            }
        }

        /// <summary>
        /// Ensures the folder ends in a backslash so file names can be appended directly. Setting
        /// textBoxPath.Text raises TextChanged, which refreshes the image list.
        /// </summary>
        private void Fix_Path()
        {
            // Add "\" at end of path, if missing
            if (chooseFolderBrowser.SelectedPath.Substring(
                    (chooseFolderBrowser.SelectedPath.Length - 1), 1) 
                    != "\\") {
                // For example, "C:\imgs" becomes "C:\imgs\" before it is copied into the path box.
                chooseFolderBrowser.SelectedPath = 
                    chooseFolderBrowser.SelectedPath + "\\";
            }

            // Update path
            textBoxPath.Text = chooseFolderBrowser.SelectedPath;
        }

        private void textBoxPath_TextChanged(object sender, EventArgs e)
        {
            // Rebuilds the list on every edit, including edits made by Fix_Path.
            UpdateListView();
        }

        /* Called whenever a new image is selected */
        private void listViewImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All state is reset before any early return, so no exit path leaves results from the
            // previously selected image marked as current.
            lblImageName.Text = "Image:";
            selectedImageName = "";
            imageLoaded = false; 
            imageSnaked = false;
            imageGraphcutted = false;

            // ListView raises SelectedIndexChanged when the old item is deselected as well as when
            // the new one is selected, so this branch runs once with nothing selected during each
            // switch. The flags were already cleared above, so it just returns.
            if (listViewImages.SelectedItems.Count <= 0) {
                updateImageOutofdatenessInfo();
                // Returns keyboard focus to the list so the arrow keys keep stepping through
                // images.
                listViewImages.Focus();
                return;
            }

            /* Get name of file. */
            if (textBoxPath.Text.Substring(textBoxPath.Text.Length - 1, 1) != "\\") 
            selectedImageName = textBoxPath.Text + "\\" + listViewImages.SelectedItems[0].Text;
            else
                selectedImageName = textBoxPath.Text + listViewImages.SelectedItems[0].Text;
            // The label shows only the file name. selectedImageName holds the full path built just
            // above, with a backslash added if the typed path lacks one.
            lblImageName.Text = "Image: " + listViewImages.SelectedItems[0].Text;
            this.Text = "OrVis Segmentation Parameter Selection Tool (" + 
                listViewImages.SelectedItems[0].Text + ")";

            /* Nothing needed. */
            if (radioNone.Checked) {
                // The stage flags stay false, so the Run buttons load the image on demand later.
                updateImageOutofdatenessInfo();
                listViewImages.Focus();
                return;
            }

            /* Load the image. */ 
            loadImage();

            /* Preview needed. */
            if (radioPreview.Checked) {
                // The image is loaded and marked loaded, but no snake or graphcut has run.
                updateImageOutofdatenessInfo();
                listViewImages.Focus();
                return;
            }

            /* Segment the image. */
            cmdRunSnake_Click(sender, e);

            // Each radio mode stops at its own stage. Preview loads only, snake mode adds the
            // contour, and any other checked mode falls through to the graphcut as well.
            if (radioSnake.Checked) {
                // The snake has run and imageSnaked is true, so a later graphcut reuses that
                // contour.
                updateImageOutofdatenessInfo();
                listViewImages.Focus();
                return;
            } else {
                // Full segmentation runs the graphcut only after the snake above, because it works
                // from the snake result. The order of these calls must stay.
                cmdRunGraphcut_Click(sender, e);
                updateImageOutofdatenessInfo();
                listViewImages.Focus();
                return;
            }

        }

        private void updateImageOutofdatenessInfo()
        {

        }

        /// <summary>
        /// Snake parameters feed both stages, so changing one makes both the snake and the graphcut
        /// results out of date.
        /// </summary>
        private void snakeParChange(object sender, EventArgs e)
        {
            imageSnaked = false;
            imageGraphcutted = false;
            updateImageOutofdatenessInfo();
        }

        /// <summary>
        /// Graphcut parameters affect only the last stage, so the snake result stays valid.
        /// </summary>
        private void graphcutParChange(object sender, EventArgs e)
        {
            imageGraphcutted = false;
            updateImageOutofdatenessInfo();
        }

        /* Save picture if double clicked */
        private void pb_mouseDblClk(object sender, MouseEventArgs e)
        {
            // Writes to a fixed relative name, so each save replaces the previous file in the
            // process's current directory. An empty picture box saves nothing.
            if (((PictureBox)sender).Image != null)
                ((PictureBox)sender).Image.Save("output.bmp", ImageFormat.Bmp);
        }
        #endregion

        /// <summary>
        /// The native segmenter is released whether or not disposing is true. Setting the pointer
        /// to null makes a second Dispose call skip destroy.
        /// </summary>
        protected override unsafe void Dispose(bool disposing)
        {
            // The segmenter and every image it handed out live exactly as long as the form.
            if (theSegmenter != null) {
                // After this, originalImage, snakedImage, segmentedImage and
                // originalImageSegmentedSize must not be dereferenced.
                orvis.Segment.destroy(theSegmenter);
                theSegmenter = null;
            }
            if (disposing)
            {
                if (components != null)
                {
                    // Disposes managed components only on an explicit Dispose call.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
