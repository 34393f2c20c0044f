namespace KinViewer
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using SharpGL;

public class MainWindow : Form
{
	#region Input

	[DllImport("user32.dll")] 
	private static extern short GetAsyncKeyState(
		Int32 vKey
		);

	const Int32 VK_LBUTTON = 0x01;
	const Int32 VK_RBUTTON = 0x02;
	const Int32 VK_SHIFT = 0x10;
	const Int32 VK_CONTROL = 0x11;
	Point m_CurrentMousePos;

	#endregion
	#region Constants

	const double PAN_SENSITIVITY = 0.005;
	const double ROTATE_SENSITIVITY = 0.4;
	const double ZOOM_SENSITIVITY = 0.002;
	const double MIN_SCALE_FACTOR = 0.0;

	#endregion
	#region Member Variables

	//The OpenGl Box
	CMyOpenGL gl = new CMyOpenGL();

	bool m_bReadyToGo;
	uint m_uSystemTimeStartedAt;
	uint m_uSystemTimePausedAt;
	uint m_uLastSystemTimeDidSomething;
	bool m_bAutoZoomPending;

	CKinematic m_kinematic;
	int m_iSpeedMultiplier = 1;
	PlayStatus_e PlayStatus { get; set; }
	CBox m_box = new CBox();

	#endregion
	#region Windows Form Designer generated code

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ToolStrip toolStrip1;
	private System.Windows.Forms.ToolStripButton toolStripButtonLoad;
	private System.Windows.Forms.ToolStripButton toolStripButtonStop;
	private System.Windows.Forms.Timer timer1;
	private System.Windows.Forms.TrackBar trackBarTime;
	private System.Windows.Forms.ImageList imageListToolbar;
	private System.Windows.Forms.ToolStripButton toolStripButtonRewind;
	private System.Windows.Forms.ToolStripButton toolStripButtonReverse;
	private System.Windows.Forms.ToolStripButton toolStripButtonPause;
	private System.Windows.Forms.ToolStripButton toolStripButtonPlay;
	private System.Windows.Forms.ToolStripButton toolStripButtonFastForward;
	private System.Windows.Forms.ToolStripSeparator toolStripButton1;
	private System.Windows.Forms.ToolStripSeparator toolStripButton2;
	private System.Windows.Forms.ToolStripLabel toolStripButtonStaticElapsedTime;
	private System.Windows.Forms.ToolStripTextBox toolStripButtonTimeText;
	private System.Windows.Forms.ToolStripButton toolStripButtonAbout;
	private System.Windows.Forms.ToolStripButton toolStripButtonXY;
	private System.Windows.Forms.ToolStripButton toolStripButtonZX;
	private System.Windows.Forms.ToolStripButton toolStripButtonZY;
	private System.Windows.Forms.ToolStripButton toolStripButtonISO;
	private System.Windows.Forms.CheckBox checkBoxShowEdges;

	CTranslator T = new CTranslator("KinViewer.ini");
	private System.Windows.Forms.NumericUpDown numericUpDownWidth;
	private System.Windows.Forms.ToolStripButton toolStripButtonColour;
	private System.Windows.Forms.ToolStripButton toolStripButtonAutoZoom;

	public MainWindow()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		toolStripButtonAutoZoom.Visible = false;
		this.AllowDrop = true;
		
		T.PrepareDialog(this, null);
		this.MouseWheel +=new MouseEventHandler(MainWindow_MouseWheel);
		trackBarTime.MouseWheel +=new MouseEventHandler(MainWindow_MouseWheel);
		// The GL context comes from the window handle and must exist before lighting, loading or
		// clear colour calls.
		gl.CreateFromWindow(this.Handle);
		gl.SetupLightsEtc(this.Width, this.Height);
		m_bReadyToGo = true;
		PlayStatus = PlayStatus_e.Stop;
		foreach (ToolStripItem item in toolStrip1.Items)
		{
			item.Text = T.T(item.Text);
			item.ToolTipText = T.T(item.ToolTipText);
		}
		ShowEdges = true;
		LineWidth = 1;

		// Loaded here, after GL is set up, because Load builds with the GL object.
		if (Environment.GetCommandLineArgs().Length > 1)
		{
			DisplayFile(Environment.GetCommandLineArgs()[1]);
		}

		Background = Color.LightGray;
		try
		{
			RegistryKey reg = GetRegistryKey();
			// Colours are stored as ARGB ints. A value of another type throws, and the rest keep
			// their defaults.
			int colour = (int)reg.GetValue("BackgroundColour", Background.ToArgb());
			Background = Color.FromArgb(colour);
			LineWidth = (int)reg.GetValue("LineWidth", LineWidth);
			ShowEdges = (int)reg.GetValue("ShowEdges", 1) != 0;
			checkBoxShowEdges.Checked = ShowEdges;
			numericUpDownWidth.Value = LineWidth;
			reg.Close();
		}
		catch
		{
		}
		gl.ClearColor(Background.R / 255.0f, Background.G / 255.0f, Background.B / 255.0f, Background.A / 255.0f);
	}

	#endregion
	#region Dispose

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#endregion
	#region InitializeComponent

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
		this.toolStrip1 = new System.Windows.Forms.ToolStrip();
		this.toolStripButtonLoad = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton1 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonRewind = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonReverse = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonPause = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonPlay = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonFastForward = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton2 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButtonStaticElapsedTime = new System.Windows.Forms.ToolStripLabel();
		this.toolStripButtonTimeText = new System.Windows.Forms.ToolStripTextBox();
		this.toolStripButtonAbout = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonXY = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonZX = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonZY = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonISO = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonAutoZoom = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonColour = new System.Windows.Forms.ToolStripButton();
		this.timer1 = new System.Windows.Forms.Timer(this.components);
		this.trackBarTime = new System.Windows.Forms.TrackBar();
		this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
		this.checkBoxShowEdges = new System.Windows.Forms.CheckBox();
		this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
		this.toolStrip1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.trackBarTime)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
		this.SuspendLayout();
		// 
		// toolStrip1
		// 
		this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLoad,
            this.toolStripButton1,
            this.toolStripButtonStop,
            this.toolStripButtonRewind,
            this.toolStripButtonReverse,
            this.toolStripButtonPause,
            this.toolStripButtonPlay,
            this.toolStripButtonFastForward,
            this.toolStripButton2,
            this.toolStripButtonStaticElapsedTime,
            this.toolStripButtonTimeText,
            this.toolStripButtonAbout,
            this.toolStripButtonXY,
            this.toolStripButtonZX,
            this.toolStripButtonZY,
            this.toolStripButtonISO,
            this.toolStripButtonAutoZoom,
            this.toolStripButtonColour});
		this.toolStrip1.Location = new System.Drawing.Point(0, 0);
		this.toolStrip1.Name = "toolStrip1";
		this.toolStrip1.Size = new System.Drawing.Size(793, 25);
		this.toolStrip1.TabIndex = 1;
		this.toolStrip1.Text = "toolStrip1";
		// 
		// toolStripButtonLoad
		// 
		this.toolStripButtonLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonLoad.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLoad.Image")));
		this.toolStripButtonLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonLoad.Name = "toolStripButtonLoad";
		this.toolStripButtonLoad.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonLoad.Text = "Load";
		this.toolStripButtonLoad.ToolTipText = "Load kinematics file (created in ElvoRix)";
		this.toolStripButtonLoad.Click += new System.EventHandler(this.toolStripButtonLoad_Click);
		// 
		// toolStripButton1
		// 
		this.toolStripButton1.Name = "toolStripButton1";
		this.toolStripButton1.Size = new System.Drawing.Size(6, 25);
		// 
		// toolStripButtonStop
		// 
		this.toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonStop.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStop.Image")));
		this.toolStripButtonStop.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonStop.Name = "toolStripButtonStop";
		this.toolStripButtonStop.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonStop.Text = "Stop";
		this.toolStripButtonStop.Click += new System.EventHandler(this.toolStripButtonStop_Click);
		// 
		// toolStripButtonRewind
		// 
		this.toolStripButtonRewind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonRewind.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRewind.Image")));
		this.toolStripButtonRewind.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonRewind.Name = "toolStripButtonRewind";
		this.toolStripButtonRewind.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonRewind.Text = "Rewind";
		this.toolStripButtonRewind.Click += new System.EventHandler(this.toolStripButtonRewind_Click);
		// 
		// toolStripButtonReverse
		// 
		this.toolStripButtonReverse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonReverse.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonReverse.Image")));
		this.toolStripButtonReverse.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonReverse.Name = "toolStripButtonReverse";
		this.toolStripButtonReverse.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonReverse.Text = "Reverse";
		this.toolStripButtonReverse.Click += new System.EventHandler(this.toolStripButtonReverse_Click);
		// 
		// toolStripButtonPause
		// 
		this.toolStripButtonPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonPause.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPause.Image")));
		this.toolStripButtonPause.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonPause.Name = "toolStripButtonPause";
		this.toolStripButtonPause.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonPause.Text = "Pause";
		this.toolStripButtonPause.Click += new System.EventHandler(this.toolStripButtonPause_Click);
		// 
		// toolStripButtonPlay
		// 
		this.toolStripButtonPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonPlay.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPlay.Image")));
		this.toolStripButtonPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonPlay.Name = "toolStripButtonPlay";
		this.toolStripButtonPlay.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonPlay.Text = "Play";
		this.toolStripButtonPlay.Click += new System.EventHandler(this.toolStripButtonPlay_Click);
		// 
		// toolStripButtonFastForward
		// 
		this.toolStripButtonFastForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonFastForward.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFastForward.Image")));
		this.toolStripButtonFastForward.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonFastForward.Name = "toolStripButtonFastForward";
		this.toolStripButtonFastForward.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonFastForward.Text = "Fast forward";
		this.toolStripButtonFastForward.Click += new System.EventHandler(this.toolStripButtonFastForward_Click);
		// 
		// toolStripButton2
		// 
		this.toolStripButton2.Name = "toolStripButton2";
		this.toolStripButton2.Size = new System.Drawing.Size(6, 25);
		// 
		// toolStripButtonStaticElapsedTime
		// 
		this.toolStripButtonStaticElapsedTime.AutoSize = false;
		this.toolStripButtonStaticElapsedTime.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		this.toolStripButtonStaticElapsedTime.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStaticElapsedTime.Image")));
		this.toolStripButtonStaticElapsedTime.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
		this.toolStripButtonStaticElapsedTime.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonStaticElapsedTime.Name = "toolStripButtonStaticElapsedTime";
		this.toolStripButtonStaticElapsedTime.Size = new System.Drawing.Size(100, 22);
		this.toolStripButtonStaticElapsedTime.Text = "Elapsed time";
		this.toolStripButtonStaticElapsedTime.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
		// 
		// toolStripButtonTimeText
		// 
		this.toolStripButtonTimeText.AcceptsReturn = true;
		this.toolStripButtonTimeText.AutoSize = false;
		this.toolStripButtonTimeText.Name = "toolStripButtonTimeText";
		this.toolStripButtonTimeText.Size = new System.Drawing.Size(40, 25);
		this.toolStripButtonTimeText.Text = "0";
		this.toolStripButtonTimeText.Enter += new System.EventHandler(this.toolStripButtonTimeText_Enter);
		this.toolStripButtonTimeText.Leave += new System.EventHandler(this.toolStripButtonTimeText_Leave);
		// 
		// toolStripButtonAbout
		// 
		this.toolStripButtonAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		this.toolStripButtonAbout.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAbout.Image")));
		this.toolStripButtonAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonAbout.Name = "toolStripButtonAbout";
		this.toolStripButtonAbout.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonAbout.Text = "?";
		this.toolStripButtonAbout.ToolTipText = "About";
		this.toolStripButtonAbout.Click += new System.EventHandler(this.toolStripButtonAbout_Click);
		// 
		// toolStripButtonXY
		// 
		this.toolStripButtonXY.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonXY.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonXY.Image")));
		this.toolStripButtonXY.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonXY.Name = "toolStripButtonXY";
		this.toolStripButtonXY.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonXY.Text = "XY";
		this.toolStripButtonXY.ToolTipText = "View onto X/Y plane (top)";
		this.toolStripButtonXY.Click += new System.EventHandler(this.toolStripButtonXY_Click);
		// 
		// toolStripButtonZX
		// 
		this.toolStripButtonZX.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonZX.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZX.Image")));
		this.toolStripButtonZX.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonZX.Name = "toolStripButtonZX";
		this.toolStripButtonZX.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonZX.Text = "ZX";
		this.toolStripButtonZX.ToolTipText = "View onto Z/X plane (side)";
		this.toolStripButtonZX.Click += new System.EventHandler(this.toolStripButtonZX_Click);
		// 
		// toolStripButtonZY
		// 
		this.toolStripButtonZY.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonZY.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZY.Image")));
		this.toolStripButtonZY.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonZY.Name = "toolStripButtonZY";
		this.toolStripButtonZY.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonZY.Text = "ZY";
		this.toolStripButtonZY.ToolTipText = "View onto Z/Y plane (front)";
		this.toolStripButtonZY.Click += new System.EventHandler(this.toolStripButtonZY_Click);
		// 
		// toolStripButtonISO
		// 
		this.toolStripButtonISO.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonISO.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonISO.Image")));
		this.toolStripButtonISO.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonISO.Name = "toolStripButtonISO";
		this.toolStripButtonISO.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonISO.Text = "perspective";
		this.toolStripButtonISO.ToolTipText = "perspective view";
		this.toolStripButtonISO.Click += new System.EventHandler(this.toolStripButtonISO_Click);
		// 
		// toolStripButtonAutoZoom
		// 
		this.toolStripButtonAutoZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		this.toolStripButtonAutoZoom.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAutoZoom.Image")));
		this.toolStripButtonAutoZoom.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
		this.toolStripButtonAutoZoom.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonAutoZoom.Name = "toolStripButtonAutoZoom";
		this.toolStripButtonAutoZoom.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonAutoZoom.Text = "A";
		this.toolStripButtonAutoZoom.Click += new System.EventHandler(this.toolStripButtonAutoZoom_Click);
		// 
		// toolStripButtonColour
		// 
		this.toolStripButtonColour.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonColour.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonColour.Image")));
		this.toolStripButtonColour.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButtonColour.Name = "toolStripButtonColour";
		this.toolStripButtonColour.Size = new System.Drawing.Size(23, 22);
		this.toolStripButtonColour.Text = "Background color";
		this.toolStripButtonColour.Click += new System.EventHandler(this.toolStripButtonColour_Click);
		// 
		// timer1
		// 
		this.timer1.Enabled = true;
		this.timer1.Interval = 40;
		this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
		// 
		// trackBarTime
		// 
		this.trackBarTime.Dock = System.Windows.Forms.DockStyle.Top;
		this.trackBarTime.Location = new System.Drawing.Point(0, 25);
		this.trackBarTime.Name = "trackBarTime";
		this.trackBarTime.Size = new System.Drawing.Size(793, 45);
		this.trackBarTime.TabIndex = 2;
		this.trackBarTime.ValueChanged += new System.EventHandler(this.trackBarTime_ValueChanged);
		this.trackBarTime.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBarTime_MouseDown);
		// 
		// imageListToolbar
		// 
		this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
		this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
		this.imageListToolbar.Images.SetKeyName(0, "OpenFile.bmp");
		// 
		// checkBoxShowEdges
		// 
		this.checkBoxShowEdges.AutoSize = true;
		this.checkBoxShowEdges.Checked = true;
		this.checkBoxShowEdges.CheckState = System.Windows.Forms.CheckState.Checked;
		this.checkBoxShowEdges.Location = new System.Drawing.Point(547, 8);
		this.checkBoxShowEdges.Name = "checkBoxShowEdges";
		this.checkBoxShowEdges.Size = new System.Drawing.Size(85, 17);
		this.checkBoxShowEdges.TabIndex = 3;
		this.checkBoxShowEdges.Text = "Show edges";
		this.checkBoxShowEdges.UseVisualStyleBackColor = true;
		this.checkBoxShowEdges.CheckedChanged += new System.EventHandler(this.checkBoxShowEdges_CheckedChanged);
		// 
		// numericUpDownWidth
		// 
		this.numericUpDownWidth.InterceptArrowKeys = false;
		this.numericUpDownWidth.Location = new System.Drawing.Point(651, 5);
		this.numericUpDownWidth.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
		this.numericUpDownWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
		this.numericUpDownWidth.Name = "numericUpDownWidth";
		this.numericUpDownWidth.Size = new System.Drawing.Size(37, 20);
		this.numericUpDownWidth.TabIndex = 0;
		this.numericUpDownWidth.TabStop = false;
		this.numericUpDownWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
		this.numericUpDownWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
		this.numericUpDownWidth.ValueChanged += new System.EventHandler(this.numericUpDownWidth_ValueChanged);
		// 
		// MainWindow
		// 
		this.AllowDrop = true;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(793, 503);
		this.Controls.Add(this.numericUpDownWidth);
		this.Controls.Add(this.checkBoxShowEdges);
		this.Controls.Add(this.trackBarTime);
		this.Controls.Add(this.toolStrip1);
		this.Name = "MainWindow";
		this.Text = "ElvoRix Kinematics Viewer";
		this.SizeChanged += new System.EventHandler(this.MainWindow_SizeChanged);
		this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainWindow_DragDrop);
		this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainWindow_DragEnter);
		this.DragOver += new System.Windows.Forms.DragEventHandler(this.MainWindow_DragOver);
		this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainWindow_Paint);
		this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainWindow_MouseMove);
		this.toolStrip1.ResumeLayout(false);
		this.toolStrip1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.trackBarTime)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	#endregion
	#region Overridden Methods

	// KINEMATICS

	internal bool ShowEdges
	{
		get;
		set;
	}

	internal int LineWidth
	{
		get;
		set;
	}

	enum PlayStatus_e { Stop, Play, FastForward, Rewind, Reverse, Pause };
	private Color Background { get; set; }

	protected override void OnClosed(EventArgs e)
	{
		try
		{ 
			RegistryKey reg = GetRegistryKey();
			reg.SetValue("LineWidth", LineWidth, RegistryValueKind.DWord);
			reg.SetValue("ShowEdges", (ShowEdges ? 1: 0), RegistryValueKind.DWord);
			reg.Close();
		}
		catch
		{
		}
		base.OnClosed(e);
	}

	void TestDisplay(SharpGL.OpenGL gl)
	{
		gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT|OpenGL.GL_DEPTH_BUFFER_BIT); 
		gl.Begin(OpenGL.GL_TRIANGLES);
		gl.Color(1.0f,0.0f,0.0f);
		gl.Vertex(0.0f,1.0f,0.0f);
		gl.Color(0.0f,1.0f,0.0f);
		gl.Vertex(-1.0f,-1.0f,1.0f);
		gl.Color(0.0f,0.0f,1.0f);
		gl.Vertex(1.0f,-1.0f,1.0f);
		gl.Color(1.0f,0.0f,0.0f);
		gl.Vertex(0.0f,1.0f,0.0f);
		gl.Color(0.0f,0.0f,1.0f);
		gl.Vertex(1.0f,-1.0f,1.0f);
		gl.Color(0.0f,1.0f,0.0f);
		gl.Vertex(1.0f,-1.0f,-1.0f);
		gl.Color(1.0f,0.0f,0.0f);
		gl.Vertex(0.0f,1.0f,0.0f);
		gl.Color(0.0f,1.0f,0.0f);
		gl.Vertex(1.0f,-1.0f,-1.0f);
		gl.Color(0.0f,0.0f,1.0f);
		gl.Vertex(-1.0f,-1.0f,-1.0f);
		gl.Color(1.0f,0.0f,0.0f);
		gl.Vertex(0.0f,1.0f,0.0f);
		gl.Color(0.0f,0.0f,1.0f);
		gl.Vertex(-1.0f,-1.0f,-1.0f);
		gl.Color(0.0f,1.0f,0.0f);
		gl.Vertex(-1.0f,-1.0f,1.0f);
		gl.End();
	}

	void DisplayFile(string strFilename)
	{
		// Recorded before loading, so a failed file still sets the next dialog's folder.
		SaveLastReadFile(strFilename);
		try
		{

			using (CMyFileStream fs = new CMyFileStream(strFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				m_kinematic = new CKinematic();
				m_kinematic.Load(fs, gl);
				// One slider step is 50 ms. With StartMs 0 and EndTimeMs 12000 the range is 0 to
				// 240. A tick frequency of 20 steps marks each second.
				trackBarTime.SetRange(m_kinematic.StartMs / 50, m_kinematic.EndTimeMs / 50);
				trackBarTime.TickFrequency = 20;
				m_kinematic.Box(m_box);
				m_bAutoZoomPending = true;
			}
			checkBoxShowEdges.Enabled = m_kinematic.HasEdges;
			numericUpDownWidth.Enabled = m_kinematic.HasEdges;
		}
		catch (Exception e)
		{
			// On failure nothing is loaded, and painting only clears.
			m_kinematic = null;
			MessageBox.Show(e.Message);
		}
		// Every load, good or bad, returns to Stop at normal speed.
		PlayStatus = PlayStatus_e.Stop;
		m_iSpeedMultiplier = 1;
	}

	#endregion
	#region Event handlers...

	private void toolStripButtonLoad_Click(object sender, EventArgs e)
	{
		OpenFileDialog dlg = new OpenFileDialog();
		dlg.InitialDirectory = GetLastReadDirectory();
		dlg.Filter = "ElvoRix Kinematic (*.mkin)|*.mkin";
		dlg.RestoreDirectory = true;
		if (dlg.ShowDialog() == DialogResult.OK)
		{
			DisplayFile(dlg.FileName);
		}
	}
	private void MainWindow_MouseWheel(object sender, MouseEventArgs e)
	{
		// One notch of 120 gives 1.24. Dividing instead of subtracting keeps ScaleFactor positive
		// and makes in and out symmetric.
		double mag = 1 + Math.Abs(e.Delta) * ZOOM_SENSITIVITY;
		if (e.Delta < 0)
		{
			gl.ScaleFactor /= mag;
		}
		else
		{
			gl.ScaleFactor *= mag;
		}
		gl.SetViewVolume(this);
		Invalidate();
	}
	void ZoomView(Point pntCurrentMousePos, Point point)
	{
		double fScaleAdjustment = (point.Y - pntCurrentMousePos.Y) * PAN_SENSITIVITY;
		// A 20 px drag adds 0.1. Steps that would take ScaleFactor to MIN_SCALE_FACTOR or below
		// are ignored.
		if (gl.ScaleFactor + fScaleAdjustment > MIN_SCALE_FACTOR)
		{
			gl.ScaleFactor += fScaleAdjustment;
		}
		gl.SetViewVolume(this);
		Invalidate();
	}

	void RotateView(Point pntCurrentMousePos, Point point)
	{
		double singleDX = point.X - pntCurrentMousePos.X;
		double singleDY = point.Y - pntCurrentMousePos.Y;
		double fAngleX = singleDX * ROTATE_SENSITIVITY;
		double fAngleY = singleDY * ROTATE_SENSITIVITY;

		RotateView(fAngleX, fAngleY);
	}

	private void RotateView(double angleX, double angleY)
	{
		// Make the rendering context current..
		gl.MakeCurrent();
		// The rotation is applied before the saved modelview, so it turns about screen axes, not
		// model axes. 10 px of drag is 4 degrees.
		double[] matrix = new double[16];
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		gl.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, matrix);
		gl.LoadIdentity();
		gl.Rotate(angleX, 0.0, 1.0, 0.0);
		gl.Rotate(angleY, 1.0, 0.0, 0.0);
		gl.MultMatrix(matrix);
		Invalidate();
	}

	void PanView(Point pntCurrentMousePos, Point point)
	{
		// Make the rendering context current..
		gl.MakeCurrent();
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		// Translating by the old centre and then by the negated new one shifts the view by the
		// change in PntCentre.
		gl.Translate(gl.PntCentre.X, gl.PntCentre.Y, gl.PntCentre.Z);
		Size szDifference = new Size();
		szDifference.Width = point.X - pntCurrentMousePos.X; //calculate the distance the mouse moved in the x direction
		szDifference.Height = point.Y - pntCurrentMousePos.Y;
		double dbFactorX = PAN_SENSITIVITY * gl.SphereRad * gl.ScaleFactor;
		double[] gl_mtrx = new double[16];
		int dXChange = szDifference.Width;
		// Window Y grows downward, so it is negated for GL.
		int dYChange = -szDifference.Height;
		gl.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, gl_mtrx);
		// Elements 0/4/8 and 1/5/9 of the column-major modelview are the screen X and Y axes in
		// model space, so the centre moves along the screen. The step grows with SphereRad and
		// ScaleFactor.
		gl.PntCentre.X -= (float)((gl_mtrx[0] * dXChange + gl_mtrx[1] * dYChange) * dbFactorX);
		gl.PntCentre.Y -= (float)((gl_mtrx[4] * dXChange + gl_mtrx[5] * dYChange) * dbFactorX);
		gl.PntCentre.Z -= (float)((gl_mtrx[8] * dXChange + gl_mtrx[9] * dYChange) * dbFactorX);
		gl.Translate(-gl.PntCentre.X, -gl.PntCentre.Y, -gl.PntCentre.Z);

		Invalidate();
	}
	/// <summary>
	/// Same as PanView with a vertical drag of dy pixels only.
	/// </summary>
	void MoveDown(int dy)
	{
		// Make the rendering context current..
		gl.MakeCurrent();
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		gl.Translate(gl.PntCentre.X, gl.PntCentre.Y, gl.PntCentre.Z);
		Size szDifference = new Size();
		szDifference.Width = 0;
		szDifference.Height = dy;
		double dbFactorX = PAN_SENSITIVITY * gl.SphereRad * gl.ScaleFactor;
		double[] gl_mtrx = new double[16];
		int dXChange = szDifference.Width;
		int dYChange = -szDifference.Height;
		gl.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, gl_mtrx);
		gl.PntCentre.X -= (float)((gl_mtrx[0] * dXChange + gl_mtrx[1] * dYChange) * dbFactorX);
		gl.PntCentre.Y -= (float)((gl_mtrx[4] * dXChange + gl_mtrx[5] * dYChange) * dbFactorX);
		gl.PntCentre.Z -= (float)((gl_mtrx[8] * dXChange + gl_mtrx[9] * dYChange) * dbFactorX);
		gl.Translate(-gl.PntCentre.X, -gl.PntCentre.Y, -gl.PntCentre.Z);

		Invalidate();
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
		//do nothing
	}

	private void MainWindow_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
	{

		// Make the rendering context current
		gl.MakeCurrent();
		gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
		if (m_kinematic != null)
			m_kinematic.Draw(gl, AnimationTime(), ShowEdges, LineWidth);
		// Double buffered; nothing shows until the swap.
		gl.SwapBuffers();
		// Update slider to show current time
		if (PlayStatus != PlayStatus_e.Pause)
			UpdateSlider();
	}

	/// <summary>
	/// Animation time is now minus m_uSystemTimeStartedAt. Each mode moves the start by the time
	/// since the last call, so every call changes state. At 40 ms per call, Reverse adds 80 to the
	/// start and time goes back 40; FastForward with multiplier 4 takes 120 off and time goes on
	/// 160; Rewind with 2 adds 120 and time goes back 80. Stop returns 0.
	/// </summary>
	uint AnimationTime()
	{
		uint uAnimationTimeMs = 0;
		uint uSystemTimeMs = SystemTimeMs();
		uint deltaSystemTime = uSystemTimeMs - m_uLastSystemTimeDidSomething;
		switch (PlayStatus)
		{
			case PlayStatus_e.Play:
				uAnimationTimeMs = uSystemTimeMs - m_uSystemTimeStartedAt;
				break;

			// Moving the start with the clock freezes time, so Play resumes where the pause began.
			case PlayStatus_e.Pause:
				m_uSystemTimeStartedAt += deltaSystemTime;
				uAnimationTimeMs = m_uSystemTimePausedAt;
				break;

			case PlayStatus_e.Reverse:
				m_uSystemTimeStartedAt += deltaSystemTime * 2;
				uAnimationTimeMs = uSystemTimeMs - m_uSystemTimeStartedAt;
				break;

			case PlayStatus_e.FastForward:
				m_uSystemTimeStartedAt -= (uint)(m_iSpeedMultiplier - 1)  * deltaSystemTime;
				uAnimationTimeMs = uSystemTimeMs - m_uSystemTimeStartedAt;
				break;

			case PlayStatus_e.Rewind:
				m_uSystemTimeStartedAt += (uint)(m_iSpeedMultiplier + 1) * deltaSystemTime;
				uAnimationTimeMs = uSystemTimeMs - m_uSystemTimeStartedAt;
				break;
		}
		// Taken on every call, Stop included, so a mode change never applies a stale delta.
		m_uLastSystemTimeDidSomething = uSystemTimeMs;
		return uAnimationTimeMs;
	}

	private uint SystemTimeMs()
	{
		// Truncated to the low 32 bits, but callers only subtract these values, so the differences
		// hold modulo 2^32.
		return (uint)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
	}

	private void MainWindow_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// GetAsyncKeyState sets the sign bit while the key is down, so a negative value means
		// pressed.
		short ctrl = GetAsyncKeyState(VK_CONTROL);
		short shift = GetAsyncKeyState(VK_SHIFT);
		// Middle drag rotates, Ctrl plus middle zooms, left or right drag pans.
		if ((e.Button & MouseButtons.Middle) != 0)
		{
			if (ctrl < 0)
			{
				ZoomView(m_CurrentMousePos, e.Location);
			}
			else
			{
				RotateView(m_CurrentMousePos, e.Location);
			}
		}
		else if ((e.Button & MouseButtons.Right) != 0 || (e.Button & MouseButtons.Left) != 0)
		{
			PanView(m_CurrentMousePos, e.Location);
		}
		// Tracked on every move, button or not, so a drag's first delta starts at the last pointer
		// position.
		m_CurrentMousePos = e.Location;
	}

	private void MainWindow_SizeChanged(object sender, System.EventArgs e)
	{
		gl.MakeCurrent();
		// Set the viewport
		gl.Viewport(0, 0, this.Width, this.Height);
		// Set our current view to perspective
		if (this.Width != -1 && this.Height != -1)
		{
			gl.MatrixMode(OpenGL.GL_PROJECTION);
			gl.LoadIdentity();
			gl.Perspective(45.0f, (float)this.Width / (float)this.Height, 0.1f, 100);
			gl.MatrixMode(OpenGL.GL_MODELVIEW);
		}
		gl.SetViewVolume(this);
		Invalidate();
	}

	/// <summary>
	/// The 40 ms interval repaints about 25 times a second.
	/// </summary>
	private void timer1_Tick(object sender, System.EventArgs e)
	{
		//don't allow the timer to cause a paint event if the parts aren't loaded yet
		if (m_bReadyToGo)
		{
			// The fit runs on the next tick, not in DisplayFile, which can be called from the
			// constructor before the form is shown.
			if (m_bAutoZoomPending)
			{
				toolStripButtonISO_Click(null, null);
				m_bAutoZoomPending = false;
			}
			Invalidate();
		}
	}

	#endregion
	#region RegistryKeys

	void SaveLastReadFile(string strFile)
	{
		try
		{
			RegistryKey reg = GetRegistryKey();
			reg.SetValue("LastWrittenFile", strFile);
			reg.Close();
		}
		catch
		{
		}
	}
	
	internal RegistryKey GetRegistryKey()
	{
		// CreateSubKey opens or creates each level. The caller owns the key and closes it.
		return Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("Melnonor").CreateSubKey("MegaKin");
	}

	string GetLastReadDirectory()
	{
		string dir = null;
		try
		{
			RegistryKey reg = GetRegistryKey();
			dir = reg.GetValue("LastWrittenFile") as string;
			// A missing value stays null, and the dialog falls back to its default folder.
			dir = Path.GetDirectoryName(dir);
			reg.Close();
		}
		catch
		{ }
		return dir;
	}

	#endregion

	private void UpdateSlider()
	{
		if (m_kinematic != null)
		{
			if (PlayStatus == PlayStatus_e.Pause)
			{
				// The paused time is clamped to the slider range, since assigning outside
				// Minimum..Maximum throws.
				trackBarTime.Value = Math.Max(trackBarTime.Minimum, Math.Min(trackBarTime.Maximum, (int)(m_uSystemTimePausedAt / 50)));
			}
			else
				trackBarTime.Value = (int)(m_kinematic.CurrentTimeMs / 50);
		}
	}

	#region Toolbar

	private void toolStripButtonPlay_Click(object sender, EventArgs e)
	{
		switch (PlayStatus)
		{
			case PlayStatus_e.Stop:
				m_uSystemTimeStartedAt = SystemTimeMs();
				break;
			case PlayStatus_e.Pause:
				break;
		}
		PlayStatus = PlayStatus_e.Play;
		m_iSpeedMultiplier = 1;
	}

	private void toolStripButtonPause_Click(object sender, EventArgs e)
	{
		switch (PlayStatus)
		{
			case PlayStatus_e.Stop:
				m_uSystemTimePausedAt = 0;
				m_uSystemTimeStartedAt = SystemTimeMs();
				break;

			default:
				// Must run while PlayStatus still holds the old mode, so the last interval
				// advances at the old rate.
				m_uSystemTimePausedAt = AnimationTime();
				break;
		}
		PlayStatus = PlayStatus_e.Pause;
		m_iSpeedMultiplier = 1;
	}

	private void toolStripButtonReverse_Click(object sender, EventArgs e)
	{
		switch (PlayStatus)
		{
			case PlayStatus_e.Stop:
				m_uSystemTimeStartedAt = SystemTimeMs();
				break;
		}
		PlayStatus = PlayStatus_e.Reverse;
		m_iSpeedMultiplier = 1;
	}

	private void toolStripButtonFastForward_Click(object sender, EventArgs e)
	{
		if (PlayStatus == PlayStatus_e.Stop)
		{
			m_uSystemTimeStartedAt = SystemTimeMs();
		}
		// Repeated clicks double the speed, 2, 4, 8 and so on. Coming from any other mode starts
		// at 2.
		if (PlayStatus == PlayStatus_e.FastForward)
		{
			m_iSpeedMultiplier *= 2;
		}
		else
		{
			m_iSpeedMultiplier = 2;
		}
		PlayStatus = PlayStatus_e.FastForward;
	}

	private void toolStripButtonRewind_Click(object sender, EventArgs e)
	{
		if (PlayStatus == PlayStatus_e.Stop)
		{
			m_uSystemTimeStartedAt = SystemTimeMs();
		}
		// Runs backwards at the multiplier's speed and doubles on repeated clicks like fast
		// forward.
		if (PlayStatus == PlayStatus_e.Rewind)
		{
			m_iSpeedMultiplier *= 2;
		}
		else
		{
			m_iSpeedMultiplier = 2;
		}
		PlayStatus = PlayStatus_e.Rewind;
	}

	private void toolStripButtonStop_Click(object sender, EventArgs e)
	{
		m_uSystemTimeStartedAt = SystemTimeMs();
		m_uSystemTimePausedAt = 0;
		PlayStatus = PlayStatus_e.Stop;
	}

	private void trackBarTime_MouseDown(object sender, MouseEventArgs e)
	{
		// Grabbing the slider pauses so the drag sets the time.
		toolStripButtonPause_Click(sender, e);
	}

	private void trackBarTime_ValueChanged(object sender, EventArgs e)
	{
		if (PlayStatus == PlayStatus_e.Pause)
		{
			// While paused, the slider drives time. Value 30 sets 1500 ms and shows ".50" when
			// under one second, as "###.00" drops the leading zero. Value 30 shows "1.50".
			m_uSystemTimeStartedAt = (uint)(SystemTimeMs() - 50 * trackBarTime.Value);
			m_uSystemTimePausedAt = (uint)(50 * trackBarTime.Value);
		}
		toolStripButtonTimeText.Text = ((50 * trackBarTime.Value) / 1000.0).ToString("###.00");
		toolStripButtonTimeText.Control.Refresh();
	}

	private void toolStripButtonTimeText_Enter(object sender, EventArgs e)
	{
		// Typing a time pauses first, so the value is applied in Pause on leave.
		toolStripButtonPause_Click(sender, e);
	}

	private void toolStripButtonTimeText_Leave(object sender, EventArgs e)
	{
		double dTime;
		if (double.TryParse(toolStripButtonTimeText.Text, out dTime))
		{
			// Times outside what a uint holds in ms, such as negative ones, are held at its ends.
			uint uTimeMs = Convert.ToUInt32(Math.Min(Math.Max(0, dTime * 1000), uint.MaxValue));
			m_uSystemTimeStartedAt = SystemTimeMs() - uTimeMs;
			// Painting in Pause moves the start by the elapsed delta, so the start is set again
			// afterwards to hold the typed time, e.g. 2.5 s gives 2500 ms.
			MainWindow_Paint(null, null);
			m_uSystemTimeStartedAt = SystemTimeMs() - uTimeMs;
			m_uSystemTimePausedAt = uTimeMs;
			UpdateSlider();
		}
	}

	private void toolStripButtonAbout_Click(object sender, EventArgs e)
	{
		MessageBox.Show(this.Text + "\n" + typeof(MainWindow).Assembly.GetName().Version, toolStripButtonAbout.ToolTipText);
	}

	private void toolStripButtonXY_Click(object sender, EventArgs e)
	{
		//top
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		gl.LoadIdentity();
		gl.FitPartsInView(m_box, this);
		// Equals a 50-pixel downward drag after the fit.
		MoveDown(50);
		Invalidate();
	}

	private void toolStripButtonZX_Click(object sender, EventArgs e)
	{
		//left with project 3rd angle
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		gl.LoadIdentity();
		gl.Rotate(-90.0f, 1.0f, 0.0f, 0.0f);
		gl.FitPartsInView(m_box, this);
		MoveDown(50);
		Invalidate();
	}

	private void toolStripButtonZY_Click(object sender, EventArgs e)
	{
		//front with projection 3rd angle
		gl.MatrixMode(OpenGL.GL_MODELVIEW);

		gl.LoadIdentity();
		gl.Rotate(-90.0f, 1.0f, 0.0f, 0.0f);
		gl.Rotate(-90.0f, 0.0f, 0.0f, 1.0f);
		gl.FitPartsInView(m_box, this);
		MoveDown(50);
		Invalidate();
	}

	private void toolStripButtonISO_Click(object sender, EventArgs e)
	{
		// The perspective view is the ZX view turned 30 degrees about each screen axis.
		toolStripButtonZX_Click(null, null);
		RotateView(30, 30);
	}
	private void checkBoxShowEdges_CheckedChanged(object sender, EventArgs e)
	{
		ShowEdges = checkBoxShowEdges.Checked;
		Invalidate();
	}

	private void numericUpDownWidth_ValueChanged(object sender, EventArgs e)
	{
		LineWidth = (int)numericUpDownWidth.Value;
		Invalidate();
		checkBoxShowEdges.Focus();
	}

	#endregion
	#region Drag and drop

	private void MainWindow_DragDrop(object sender, DragEventArgs e)
	{
		DisplayFile((string)e.Data.GetData(typeof(string)));
	}

	private void MainWindow_DragEnter(object sender, DragEventArgs e)
	{
	}

	private void MainWindow_DragOver(object sender, DragEventArgs e)
	{
		if (!e.Data.GetDataPresent(typeof(string)))
		{
			e.Effect = DragDropEffects.None;
			return;
		}
		e.Effect = DragDropEffects.Copy;
	}

	#endregion
	#region Colours

	private void toolStripButtonColour_Click(object sender, EventArgs e)
	{
		ColorDialog dlg = new ColorDialog();
		dlg.AllowFullOpen = true;
		dlg.Color = Background;
		try
		{
			int[] saveCustomColours = new int[16];
			RegistryKey reg = GetRegistryKey();
			// Custom colours are stored as a count plus numbered values. The loop stops at the
			// dialog's array length or the count, whichever is smaller.
			int count = (int)reg.GetValue("CustomColourCount", 0);
			for (int i = 0; i < dlg.CustomColors.Length && i < count; ++i)
			{
				saveCustomColours[i] = (int)reg.GetValue("CustomColour_" + i, 0);
			}
			reg.Close();
			dlg.CustomColors = saveCustomColours;
		}
		catch
		{
		}
		if (dlg.ShowDialog() == DialogResult.OK)
		{
			Background = dlg.Color;
			gl.ClearColor(Background.R / 255.0f, Background.G / 255.0f, Background.B / 255.0f, 0.0f);
			try
			{
				RegistryKey reg = GetRegistryKey();
				reg.SetValue("BackgroundColour", Background.ToArgb(), RegistryValueKind.DWord);
				// Line width and edges are saved on close, but the background is saved as soon as
				// it is picked.
				reg.SetValue("CustomColourCount", dlg.CustomColors.Length);
				if (dlg.CustomColors != null)
				{
					for (int i = 0; i < dlg.CustomColors.Length; ++i)
					{
						reg.SetValue("CustomColour_" + i, dlg.CustomColors[i]);
					}
				}
				reg.Close();
			}
			catch
			{ }
		}
	}

	#endregion

	private void toolStripButtonAutoZoom_Click(object sender, EventArgs e)
	{
		gl.MatrixMode(OpenGL.GL_MODELVIEW);
		gl.FitPartsInView(m_box, this);
		Invalidate();
	}

}
}
