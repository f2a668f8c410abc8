// Stand-in for PowerPoint's type library (namespaces PowerPoint and Office): PowerPoint can't be had here.
// It reads the .pptx with DocumentFormat.OpenXml and has only the members that Form1 calls; floats are points.
using System.Collections.Generic;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Office
{
	public enum MsoTriState
	{
		msoFalse = 0,
		msoTrue = -1
	}

	public enum MsoShapeType
	{
		msoAutoShape = 1,
		msoPlaceholder = 14
	}
}

namespace PowerPoint
{
	public enum PpWindowState
	{
		ppWindowMinimized = 2
	}

	public class Application
	{
		public Presentations Presentations = new Presentations();
		public PpWindowState WindowState;

		public void Activate()
		{
		}

		public void Quit()
		{
			foreach(PresentationDocument doc in Presentations.Documents)
				doc.Dispose();
			Presentations.Documents.Clear();
		}
	}

	public class Presentations
	{
		internal List<PresentationDocument> Documents = new List<PresentationDocument>();

		public int Count
		{
			get { return Documents.Count; }
		}

		// The file is only read, whatever is asked: the stand-in writes nothing. Like PowerPoint over COM,
		// it reports a file it can't open as a COMException.
		public Presentation Open(string FileName, Office.MsoTriState ReadOnly, Office.MsoTriState Untitled, Office.MsoTriState WithWindow)
		{
			PresentationDocument doc;
			try
			{
				doc = PresentationDocument.Open(FileName, false);
			}
			catch(System.Exception e)
			{
				throw new System.Runtime.InteropServices.COMException("PowerPoint can't open " + FileName + ": " + e.Message);
			}
			Documents.Add(doc);
			return new Presentation(doc.PresentationPart);
		}
	}

	public class Presentation
	{
		public Items<Slide> Slides = new Items<Slide>();
		public PageSetup PageSetup = new PageSetup();

		internal Presentation(PresentationPart part)
		{
			PageSetup.SlideWidth = part.Presentation.SlideSize.Cx.Value / 12700f;
			PageSetup.SlideHeight = part.Presentation.SlideSize.Cy.Value / 12700f;
			foreach(P.SlideId id in part.Presentation.SlideIdList.Elements<P.SlideId>())
				Slides.List.Add(new Slide((SlidePart) part.GetPartById(id.RelationshipId)));
		}
	}

	public class PageSetup
	{
		public float SlideWidth, SlideHeight;
	}

	public class Slide
	{
		public Items<Shape> Shapes;
		public Master Master;

		internal Slide(SlidePart part)
		{
			SlideLayoutPart layout = part.SlideLayoutPart;
			Master = new Master(layout.SlideMasterPart);
			Shapes = Shape.Read(part.Slide.CommonSlideData.ShapeTree, layout.SlideLayout.CommonSlideData.ShapeTree,
				layout.SlideMasterPart.SlideMaster.CommonSlideData.ShapeTree);
		}
	}

	public class Master
	{
		public string Name;
		public Items<Shape> Shapes;
		public ShapeRange Background = new ShapeRange();

		// Red is in the low byte: R + G * 256 + B * 65536. A master without a solid colour is white.
		internal Master(SlideMasterPart part)
		{
			P.CommonSlideData data = part.SlideMaster.CommonSlideData;
			Name = data.Name == null || data.Name.Value == "" ? part.ThemePart.Theme.Name.Value : data.Name.Value;
			Shapes = Shape.Read(data.ShapeTree);
			A.SolidFill fill = data.Background == null ? null : Shape.Find<A.SolidFill>(data.Background);
			A.RgbColorModelHex hex = fill == null ? null : Shape.Find<A.RgbColorModelHex>(fill);
			int rgb = hex == null ? 0xFFFFFF : int.Parse(hex.Val.Value, NumberStyles.HexNumber);
			Background.Fill.ForeColor.RGB = (rgb >> 16) + (rgb >> 8 & 255) * 256 + (rgb & 255) * 65536;
		}
	}

	public class ShapeRange
	{
		public FillFormat Fill = new FillFormat();
	}

	public class FillFormat
	{
		public ColorFormat ForeColor = new ColorFormat();
	}

	public class ColorFormat
	{
		public int RGB;
	}

	public class Shape
	{
		public float Left, Top, Width, Height;
		public Office.MsoShapeType Type = Office.MsoShapeType.msoAutoShape;
		private string name;

		// A placeholder without a transform of its own takes that of the placeholder of the same
		// type and index on its layout, else on its master.
		internal static Items<Shape> Read(P.ShapeTree tree, params P.ShapeTree[] inherited)
		{
			Items<Shape> shapes = new Items<Shape>();
			foreach(OpenXmlElement element in tree.ChildElements)
			{
				if(!(element is P.Shape || element is P.Picture || element is P.ConnectionShape
					|| element is P.GroupShape || element is P.GraphicFrame))
					continue;
				Shape shape = new Shape();
				shape.name = ((P.NonVisualDrawingProperties) element.FirstChild.FirstChild).Name;
				string key = Key(element);
				if(key != null)
					shape.Type = Office.MsoShapeType.msoPlaceholder;
				OpenXmlElement from = element;
				foreach(P.ShapeTree other in inherited)
					foreach(OpenXmlElement candidate in other.ChildElements)
						if(key != null && Find<A.Offset>(from) == null && key == Key(candidate))
							from = candidate;
				A.Offset off = Find<A.Offset>(from);
				A.Extents ext = Find<A.Extents>(from);
				if(off != null)
				{
					shape.Left = off.X.Value / 12700f;
					shape.Top = off.Y.Value / 12700f;
					shape.Width = ext.Cx.Value / 12700f;
					shape.Height = ext.Cy.Value / 12700f;
				}
				shapes.List.Add(shape);
			}
			return shapes;
		}

		// The placeholder's type and index, or null for a shape that is no placeholder.
		private static string Key(OpenXmlElement element)
		{
			P.PlaceholderShape ph = element.FirstChild == null ? null : Find<P.PlaceholderShape>(element.FirstChild);
			if(ph == null)
				return null;
			return (ph.Type == null ? "obj" : ph.Type.InnerText) + "/" + (ph.Index == null ? 0 : ph.Index.Value);
		}

		// The first element of that type below this one; a group's own transform comes before its children.
		internal static T Find<T>(OpenXmlElement element) where T : OpenXmlElement
		{
			foreach(T found in element.Descendants<T>())
				return found;
			return null;
		}

		public void Copy()
		{
			Clipboard.Text = name;
		}
	}
}
