// Stand-in for Canvas, the drawing program that Form1 drives over COM: Canvas can't be had here.
// It keeps its slide documents in memory, with only the members that Form1 calls, and writes them
// to a plain text file when it is released (see Marshal.cs).
using System.IO;

namespace Canvas
{
	public enum CVSDocumentType
	{
		cvsSlideDocument
	}

	public class Application
	{
		public Documents Documents = new Documents();
		public Colors Colors = new Colors();
		public bool Visible;

		// The clipboard holds the name of the copied shape.
		public void Paste()
		{
			Document doc = Documents.Item(Documents.Count);
			DrawObject drw = new DrawObject(doc, doc.ActivePage.ActiveLayer, Clipboard.Text);
			doc.Selection.List.Clear();
			drw.Selected = true;
		}

		public CVRect NewCVRect(double top, double bottom, double left, double right)
		{
			return new CVRect(top, bottom, left, right);
		}

		internal void Write(string path)
		{
			using(StreamWriter w = new StreamWriter(path))
			{
				foreach(Document doc in Documents.List)
				{
					w.WriteLine("document width {0} height {1} zoom {2} active page {3}", doc.Width, doc.Height,
						doc.zoom, doc.Pages.List.IndexOf(doc.ActivePage) + 1);
					for(int p = 1; p <= doc.Pages.Count; p++)
					{
						Page page = doc.Pages.Item(p);
						w.WriteLine("page {0} name {1}", p, page.Name);
						for(int l = 1; l <= page.Layers.Count; l++)
						{
							Layer layer = page.Layers.Item(l);
							w.WriteLine("layer {0} name {1} visible {2} shown {3}", l, layer.Name, layer.Visible, layer.Shown != layer);
							foreach(DrawObject drw in layer.DrawObjects.List)
							{
								CVRect r = drw.GeometricBounds2;
								w.WriteLine("object {0} top {1} bottom {2} left {3} right {4} fill {5} locked {6}", drw.Name,
									r.Top, r.Bottom, r.Left, r.Right, drw.Fill == null ? "none" : drw.Fill.Color.Red + "," +
									drw.Fill.Color.Green + "," + drw.Fill.Color.Blue, drw.Locked);
							}
						}
					}
				}
			}
		}
	}

	public class Documents : Items<Document>
	{
		public Document Add(CVSDocumentType type)
		{
			Document doc = new Document();
			List.Add(doc);
			return doc;
		}
	}

	public class Document
	{
		public double Width;
		public double Height;
		public int zoom = 100;
		public Pages Pages;
		public Items<DrawObject> Selection = new Items<DrawObject>();
		internal Page ActivePage;

		// A new slide document has page 1 with one layer, and page 2 showing that layer under one of its own.
		internal Document()
		{
			Pages = new Pages(this);
			ActivePage = Pages.Add(1);
			Pages.Add(2).Layers.Insert(ActivePage.Layers.Item(1), 1);
		}

		public void Refresh()
		{
		}
	}

	public class Pages : Items<Page>
	{
		private Document doc;

		internal Pages(Document doc)
		{
			this.doc = doc;
		}

		public Page Add(int index)
		{
			Page page = new Page(doc, "Page " + index);
			List.Insert(index - 1, page);
			return page;
		}
	}

	public class Page
	{
		internal Document Doc;
		internal Layer ActiveLayer;
		public string Name;
		public Layers Layers;

		internal Page(Document doc, string name)
		{
			Doc = doc;
			Name = name;
			Layers = new Layers(this);
			ActiveLayer = Layers.Add(1);
		}

		public bool Active
		{
			set { if(value) Doc.ActivePage = this; }
		}
	}

	public class Layers : Items<Layer>
	{
		private Page page;

		internal Layers(Page page)
		{
			this.page = page;
		}

		public Layer Add(int index)
		{
			Layer layer = new Layer(page, null);
			layer.Name = "Layer " + index;
			List.Insert(index - 1, layer);
			return layer;
		}

		// The inserted layer shows the other page's layer: the same name and draw objects.
		public Layer Insert(Layer other, int index)
		{
			Layer layer = new Layer(page, other.Shown);
			List.Insert(index - 1, layer);
			return layer;
		}
	}

	public class Layer
	{
		private Page page;
		private string name;
		private Items<DrawObject> drawObjects = new Items<DrawObject>();
		internal Layer Shown;
		public bool Visible = true;

		internal Layer(Page page, Layer shown)
		{
			this.page = page;
			Shown = shown == null ? this : shown;
		}

		public string Name
		{
			get { return Shown.name; }
			set { Shown.name = value; }
		}

		public Items<DrawObject> DrawObjects
		{
			get { return Shown.drawObjects; }
		}

		public bool Active
		{
			set { if(value) page.ActiveLayer = this; }
		}

		public CVRectangle CreateRectangle(double left, double top, double right, double bottom)
		{
			DrawObject drw = new DrawObject(page.Doc, this, "Rectangle");
			drw.GeometricBounds2 = new CVRect(top, bottom, left, right);
			return new CVRectangle(drw);
		}
	}

	public class DrawObject
	{
		private Document doc;
		private Layer layer;
		internal string Name;
		internal Ink Fill;
		public CVRect GeometricBounds2 = new CVRect(0, 0, 0, 0);
		public bool Locked;

		internal DrawObject(Document doc, Layer layer, string name)
		{
			this.doc = doc;
			this.layer = layer;
			Name = name;
			layer.DrawObjects.List.Add(this);
		}

		public bool Selected
		{
			set
			{
				doc.Selection.List.Remove(this);
				if(value)
					doc.Selection.List.Add(this);
			}
		}

		// Position 1 is the bottom of the layer.
		public int StackingPosition
		{
			set
			{
				layer.DrawObjects.List.Remove(this);
				layer.DrawObjects.List.Insert(value - 1, this);
			}
		}
	}

	public class CVRect
	{
		internal double Top, Bottom, Left, Right;

		internal CVRect(double top, double bottom, double left, double right)
		{
			Top = top;
			Bottom = bottom;
			Left = left;
			Right = right;
		}
	}

	public class CVRectangle
	{
		private DrawObject drw;

		internal CVRectangle(DrawObject drw)
		{
			this.drw = drw;
		}

		public Ink FillInk
		{
			set { drw.Fill = value; }
		}

		public object DrawObject
		{
			get { return drw; }
		}
	}

	public class Colors
	{
		public ColorInk NewColorInk()
		{
			return new ColorInk();
		}
	}

	public class RGBColor
	{
		public int Red, Green, Blue;
	}

	public class Ink
	{
		internal RGBColor Color;
	}

	public class ColorInk
	{
		public RGBColor RGB = new RGBColor();

		public Ink Ink
		{
			get
			{
				Ink ink = new Ink();
				ink.Color = RGB;
				return ink;
			}
		}
	}
}
