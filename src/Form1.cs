using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Canvas;
using PowerPoint;
using System.Runtime.InteropServices;
using System.Threading;
/// <summary>
/// Summary description for Form1.
/// </summary>
namespace PowerPoint2000
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button button1;
		private PowerPoint.Application ppApp;
		private PowerPoint.Presentation ppDoc;
		private Canvas.Application cvApp;
		private Canvas.Document cvDoc;
		private System.Threading.Thread thread1;
		private static string file;
		object cvObj;
		private volatile bool terminate;
		private volatile bool done;
		private double progVal;
		private double max;
		private double percentAsDob;
		private int percent;
		int cvSl;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.TextBox textBox1;
		int cvMastLy;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Visible = false;			
			this.CenterToScreen();
			terminate = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.button1 = new System.Windows.Forms.Button();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 16);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(304, 16);
			this.progressBar1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Location = new System.Drawing.Point(232, 48);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Cancel";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 77);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(320, 24);
			this.statusBar1.TabIndex = 2;
			this.statusBar1.Text = "statusBar1";
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textBox1.Location = new System.Drawing.Point(16, 48);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(208, 19);
			this.textBox1.TabIndex = 3;
			this.textBox1.Text = "Import in progress, please wait.";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button1;
			this.ClientSize = new System.Drawing.Size(320, 101);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.progressBar1);
			this.Name = "Form1";
			this.Text = "PowerPoint To Canvas Conversion";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length==1)
			{
				file = args[0];
				if (File.Exists(file))
					System.Windows.Forms.Application.Run(new Form1());
				else
					MessageBox.Show("Error: Can't open "+file+", it does not exist.","File Does Not Exist",
						MessageBoxButtons.OKCancel,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
			}
			else
				MessageBox.Show("Error: PowerPoint2000.exe has been called without the file name as a parameter","No Parameter Error",
					MessageBoxButtons.OKCancel,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
	}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Setting terminate makes the loops on the worker thread stop at their next check; Form1_Closing
			// then keeps the form open until the worker closes it.
			terminate = true;
			Close();
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			try
			{
				thread1 = new Thread(new ThreadStart(beginProgram));
				thread1.Start();
			}
			catch(ThreadAbortException)
			{
				MessageBox.Show("Program was manually and prematurely exited");
			}
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Until the worker thread is done with the controls and COM objects, closing only stops it.
			terminate = true;
			e.Cancel = !done;
		}

		private delegate void TextHandler(Control control, string text);
		private delegate void FlagHandler(bool flag);
		private delegate void NumberHandler(int number);

		// The worker thread reaches the controls only through these, which run on the form's thread.
		private void setText(Control control, string text)
		{
			if(InvokeRequired)
				Invoke(new TextHandler(setText), new object[] {control, text});
			else
				control.Text = text;
		}

		private void setTopMost(bool flag)
		{
			if(InvokeRequired)
				Invoke(new FlagHandler(setTopMost), new object[] {flag});
			else
				this.TopMost = flag;
		}

		private void setRange(int maximum)
		{
			if(InvokeRequired)
				Invoke(new NumberHandler(setRange), new object[] {maximum});
			else
			{
				progressBar1.Minimum = 1;
				progressBar1.Maximum = maximum;
				progressBar1.Step = 1;
			}
		}

		private void beginProgram()
		{
			int Total=0;
			int slideCount=0;
			int page;
			cvSl=0;
			cvMastLy=1;
			Invoke(new MethodInvoker(Show));
			setTopMost(true);
			setText(statusBar1, "Progress... waiting for PowerPoint to open");

			if(!terminate)
			{
				try
				{
					// The "new:" moniker starts a separate PowerPoint instance. If that fails,
					// every later stage is skipped.
					ppApp=(PowerPoint.Application) Marshal.BindToMoniker("new:PowerPoint.Application");
					ppApp.Activate();
				}
				catch(COMException)
				{
					terminate = true;
				}
			}

			if (!terminate)
			{
				try
				{
					// This opens the file read-write, as an untitled copy and without a window. A file
					// PowerPoint can't open ends the run, and PowerPoint is quit below.
					ppDoc = ppApp.Presentations.Open(file, Office.MsoTriState.msoFalse, 
						Office.MsoTriState.msoTrue, Office.MsoTriState.msoFalse);
					ppApp.WindowState = PpWindowState.ppWindowMinimized;
				}
				catch(COMException)
				{
					terminate = true;
				}
			}

			if (!terminate)
			{	
				setText(statusBar1, "Processing Data: 0% done");
				// Starting at 1 and adding every slide's shape count gives one step per pasted
				// slide shape. Two slides with 3 and 4 shapes give Total 8, Maximum 11, and the
				// first step shows 2/11, which is 18%.
				Total=1;
				for(page=1;page<=ppDoc.Slides.Count;page++)
				Total+=ppDoc.Slides.Item(page).Shapes.Count;
				setRange(Total+3);

				progVal = progressBar1.Value;
				max = progressBar1.Maximum;
				percentAsDob = (progVal/max)*100;
				percent = (int)Math.Round(percentAsDob);
				setText(statusBar1, "Processing Data: " + percent.ToString() + "% done");
				
					try
					{
						// This attaches only to an already running Canvas. GetActiveObject throws
						// a COMException when none is registered.
						cvObj = Marshal.GetActiveObject("Canvas.Application");
						cvApp = cvObj as Canvas.Application;
					}
					catch (COMException){
						setTopMost(false);
						MessageBox.Show("Canvas must be running before you start this program.\nLaunch Canvas, and then retry.",  "Canvas not running", MessageBoxButtons.OK, MessageBoxIcon.Error );
						terminate = true;
						}
			}

			if (!terminate)
			{
				Invoke(new MethodInvoker(progressBar1.PerformStep));
				progVal = progressBar1.Value;
				max = progressBar1.Maximum;
				percentAsDob = (progVal/max)*100;
				percent = (int)Math.Round(percentAsDob);
				setText(statusBar1, "Processing Data: " + percent.ToString() + "% done");

				cvDoc = cvApp.Documents.Add(CVSDocumentType.cvsSlideDocument);
				cvApp.Visible = true;

				float height=ppDoc.PageSetup.SlideHeight;
				float width=ppDoc.PageSetup.SlideWidth;
				cvDoc.Height = double.Parse(height.ToString());
				cvDoc.Width = double.Parse(width.ToString());
				cvDoc.Refresh();
				
				Invoke(new MethodInvoker(progressBar1.PerformStep));
				progVal = progressBar1.Value;
				max = progressBar1.Maximum;
				percentAsDob = (progVal/max)*100;
				percent = (int)Math.Round(percentAsDob);
				setText(statusBar1, "Processing Data: " + percent.ToString() + "% done");

				slideCount = ppDoc.Slides.Count;
				cvSl = 1;
			}
			// slideCount stays 0 if any earlier stage set terminate, so no slide is processed.
			for(int i = 1; i<=slideCount && !terminate; i++)
			{	//every slide after the first gets a new page
				// Page 1 holds only the shared master layers, so slide i goes on page i + 1.
				cvSl = cvSl + 1;

				// New pages are added only from the second slide on, so the first slide uses page
				// 2.
				if(cvSl > 2)
				{
					cvDoc.Pages.Add(cvSl);
					// The copied master layers start hidden. processMaster then shows only the one
					// this slide uses.
					shareAllLayers();
				}

				try
				{
					processMaster(i);
					cvDoc.Pages.Item(cvSl).Name = "Slide " + i.ToString();
					copyCurrentSlide(i);
				}
				catch(Exception)
				{
					setTopMost(false);
					MessageBox.Show("A fatal error has occurred.", "Error", MessageBoxButtons.OK, 
						MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					setTopMost(true);
					terminate = true;
				}
			}
			
			if (!terminate && cvDoc != null)
			{
				SetViewOnExit();
			}

			if(cvObj!=null)
				Marshal.ReleaseComObject(cvObj);
				
			// PowerPoint quits only when this program's presentation is the only one open.
			if (ppApp != null && ppApp.Presentations.Count < 2)	
			{
				setText(statusBar1, "Progress... waiting for PowerPoint to close");
				ppApp.Quit();
			}
			setText(button1, "Done");
			setText(this.statusBar1, "Progress... completed");
			done = true;
			Invoke(new MethodInvoker(Close));

		}
		
		public void SetViewOnExit()
		{
			cvDoc.Pages.Item(2).Active = true;
			Canvas.Layer myLayer = cvDoc.Pages.Item(2).Layers.Item(cvMastLy);
			myLayer.Active = true;
			for(int i = 1; i<=myLayer.DrawObjects.Count; i++)
			{
				myLayer.DrawObjects.Item(i).Selected = true;
				cvDoc.zoom = 60;
			}
			for(int i = 1; i<=myLayer.DrawObjects.Count; i++)
			{
				myLayer.DrawObjects.Item(i).Selected = false;
			}
		}

		/// <summary>
		/// Using the given slide index, this method copies the non-placeholder shapes of that slide's master.
		/// </summary>
		/// <param name="ppSl">slide index whose master is to be copied.</param>
		/// <param name="cvMastIndex">master layer index on which the shapes are to be copied.</param>
		public void copyMasterSlide(int ppSl, int cvMastIndex)
		{
			int Total=ppDoc.Slides.Item(ppSl).Master.Shapes.Count;
			for(int masterShp = 1; masterShp <= Total && !terminate; masterShp++)
			{
				// Placeholders are skipped because each slide's own shapes carry that content.
				if(!ppDoc.Slides.Item(ppSl).Master.Shapes.Item(masterShp).Type.Equals(Office.MsoShapeType.msoPlaceholder))
					copyShape(ppSl, masterShp, true, cvMastIndex);
			}
		}

		public void shareAllLayers()
		{
			int layerCount = cvDoc.Pages.Item(1).Layers.Count;
			for(int i = 1; i<=layerCount; i++)
			{
				cvDoc.Pages.Item(cvSl).Layers.Insert(cvDoc.Pages.Item(1).Layers.Item(i), i);
				cvDoc.Pages.Item(cvSl).Layers.Item(i).Visible = false;
			}
		}

		public void shareTheLayer(int cvMastIndex)
		{
			int pageCount = cvDoc.Pages.Count;
			// Page 2 starts out showing the first master's layer. A later master goes onto it here, at its
			// page 1 index like on every other page, and is hidden there by the loop.
			if(pageCount > 2)
				cvDoc.Pages.Item(2).Layers.Insert(cvDoc.Pages.Item(1).Layers.Item(cvMastIndex), cvMastIndex);
			for(int i = 3; i<=pageCount; i++)
			{
				cvDoc.Pages.Item(i).Layers.Insert(cvDoc.Pages.Item(1).Layers.Item(cvMastIndex), cvMastIndex);
				cvDoc.Pages.Item(i-1).Layers.Item(cvMastIndex).Visible = false;
			}
		}
		

		public void processMaster(int ppSl)
		{
			// A result of 0 means no page 1 layer carries this master's name, so the master has
			// not been copied yet. If two layers share the name, the last one wins.
			int shareMastIndex = getIndex(ppDoc.Slides.Item(ppSl).Master.Name);
			if(shareMastIndex == 0)
			{
				shareMastIndex = makeIndex(ppDoc.Slides.Item(ppSl).Master.Name);
				copyMasterSlide(ppSl, shareMastIndex);
				createBackColor(ppSl, shareMastIndex);
				shareTheLayer(shareMastIndex);
			}
			else //we already have this master
			{
				cvDoc.Pages.Item(cvSl).Layers.Item(shareMastIndex).Visible = true;
				return;
			}
		}
		

		/// <summary>
		/// Using the given PowerPoint slide "index", this method copies the entire slide
		///		--EXCEPT the master.
		///		Use copyMasterSlide to copy the master -- this should be done only once per master
		///		per presentation in powerpoint. Otherwise, master shapes are created on every slide
		///		in the Canvas End.
		/// </summary>
		/// <param name="ppSl">The given slide index that is to be copied.</param>

		public void copyCurrentSlide(int ppSl)
		{
			int Total = 0;
			if (!terminate)
			{
				Total = ppDoc.Slides.Item(ppSl).Shapes.Count;
			}
			for(int ppSh=1; ppSh <= Total & !terminate; ppSh++)
			{									
				Invoke(new MethodInvoker(progressBar1.PerformStep));
				progVal = progressBar1.Value;
				max = progressBar1.Maximum;
				percentAsDob = (progVal/max)*100;
				percent = (int)Math.Round(percentAsDob);
				setText(statusBar1, "Processing Data: " + percent.ToString() + "% done");

				copyShape(ppSl, ppSh, false, cvSl);
			}
		}

		public void copyShape(int ppSl, int ppSh, bool master, int index)
		{		
			// PowerPoint shape being copied
			PowerPoint.Shape ppShape; 
			if(master)//master indexing begins at 1, not zero
			{
				ppShape = ppDoc.Slides.Item(ppSl).Master.Shapes.Item(ppSh);
				cvDoc.Pages.Item(1).Active = true;
				cvDoc.Pages.Item(1).Layers.Item(index).Active = true;
			}
			else
			{
				ppShape=ppDoc.Slides.Item(ppSl).Shapes.Item(ppSh);
				//go to right slide, that has all the correct layers where the layer positions are known
				cvDoc.Pages.Item(index).Active = true;
				int layerCount = cvDoc.Pages.Item(1).Layers.Count;

				// Pages made by shareAllLayers hold copies of every page 1 layer at the same
				// indexes, so layer count + 1 is this page's own layer for the slide shapes.
				cvDoc.Pages.Item(index).Layers.Item(layerCount+1).Active = true;
			}

			//copy shape
			ppShape.Copy();

			//get info
			float width=ppShape.Width;
			float height=ppShape.Height;
			float top=ppShape.Top;
			float left=ppShape.Left;

			//paste shape
			cvApp.Paste();

			//adjust
			Canvas.DrawObject tempDrw = cvDoc.Selection.Item(1);
			// Converting through the string keeps the float's printed value, so 540f becomes
			// exactly 540.0 rather than a widened binary float.
			double leftD = double.Parse(left.ToString());
			double topD = double.Parse(top.ToString());
			double rightD = leftD + double.Parse(width.ToString());
			double bottomD = topD + double.Parse(height.ToString());
			// The argument order is top, bottom, left, right. Left 10, top 20, width 100 and
			// height 50 give (20, 70, 10, 110).
			Canvas.CVRect bounds = cvApp.NewCVRect(topD, bottomD, leftD, rightD);//(top, bottom, left, right)
			tempDrw.GeometricBounds2 = bounds;
			tempDrw.Selected=false;
		}


		public int getIndex(string name)
		{
			int shareMastLayer = 0;
			int layerCount = cvDoc.Pages.Item(1).Layers.Count;
			for(int i = 1; i<=layerCount && !terminate; i++)
			{
				if(cvDoc.Pages.Item(1).Layers.Item(i).Name.Equals(name))
				{
					shareMastLayer = i;
				}
			}
			return shareMastLayer;
		}

		public int makeIndex(string name)
		{
			// Layer 1 already exists, so the first master just renames it. Later masters add a
			// layer at cvMastLy.
			if(cvMastLy > 1)
				cvDoc.Pages.Item(1).Layers.Add(cvMastLy);
			cvDoc.Pages.Item(1).Layers.Item(cvMastLy).Name = name;//name the created layer; pefect unique name for sharing
			// This returns the index before the increment. The first call returns 1 and leaves
			// cvMastLy at 2.
			return cvMastLy++;
		}
		
		public void createBackColor(int ppSl, int cvLayer)
		{
			PowerPoint.ColorFormat clr = ppDoc.Slides.Item(ppSl).Master.Background.Fill.ForeColor;

			int RGBcolor;
			int Blue, Green, Red;
			RGBcolor = clr.RGB;
			// PowerPoint packs RGB with red in the low byte, so 65280 gives Red 0, Green 255, Blue
			// 0.
			Red = RGBcolor % 256;
			Green = (RGBcolor / 256) % 256;
			Blue = (RGBcolor / (256 * 256)) % 256;
			// A pure white master background (16777215) gets no filler rectangle, so the page's
			// default colour shows.
			if(Red != 255 || Green != 255 || Blue != 255)
			simulateLayerColor(Red, Green, Blue, cvLayer);

		}

		public void simulateLayerColor(int red, int green, int blue, int cvLayer)
		{
			Canvas.CVRectangle myRect = cvDoc.Pages.Item(1).Layers.Item(cvLayer).CreateRectangle(0, 0, cvDoc.Width, cvDoc.Height);
			Canvas.ColorInk myClr = cvApp.Colors.NewColorInk();			
			Canvas.RGBColor myRGB = myClr.RGB;
			myRGB.Red = red; myRGB.Blue = blue; myRGB.Green = green;
			myClr.RGB = myRGB;
			myRect.FillInk = myClr.Ink;
			Canvas.DrawObject myDrw = (Canvas.DrawObject) myRect.DrawObject;
			// Stacking position 1 keeps the background rectangle beneath the master shapes already
			// pasted onto this layer. Locking it stops it being moved or selected along with them.
			myDrw.StackingPosition = 1;
			myDrw.Locked = true;
		}
		
	}
}
