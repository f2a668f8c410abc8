using System;
using System.Diagnostics;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Xunit;

// The tests find the program's windows by name.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerPoint2000.Tests
{
	// Each test starts the built PowerPoint2000.exe under mono, as a user does, and reads what the
	// Canvas stand-in wrote to CANVAS_OUT.
	public class ConversionTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own Guid-named folder
		/// and its own out.txt.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public ConversionTests()
		{
			Directory.CreateDirectory(dir);
		}

		// Where caption is given, it waits for that window and, three seconds later, presses key in it.
		private string Run(bool canvasRunning, string caption, string key, params string[] args)
		{
			string output = Path.Combine(dir, "out.txt");
			ProcessStartInfo info = new ProcessStartInfo("mono", "PowerPoint2000.exe " + string.Join(" ", args));
			info.UseShellExecute = false;
			info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// The inherited variable is removed first; otherwise a CANVAS_OUT set in the runner's
			// environment would make Canvas look running when canvasRunning is false.
			info.EnvironmentVariables.Remove("CANVAS_OUT");
			if(canvasRunning)
				info.EnvironmentVariables["CANVAS_OUT"] = output;
			using(Process program = Process.Start(info))
			{
				if(caption != null)
				{
					// The --sync search blocks until a window with that caption exists, and
					// timeout caps the whole wait at 30 seconds; a failed or timed-out xdotool
					// gives a nonzero exit code and fails the assertion below.
					Process xdotool = Process.Start("timeout", "30 xdotool search --sync --name \"" + caption + "\" sleep 3 windowfocus --sync key " + key);
					xdotool.WaitForExit();
					Assert.Equal(0, xdotool.ExitCode);
				}
				Assert.True(program.WaitForExit(60000), "the program did not end");
				Assert.Equal(0, program.ExitCode);
			}
			return File.Exists(output) ? File.ReadAllText(output) : null;
		}

		// Slides 1 and 3 use the master Ocean, slide 2 the master Sand.
		[Fact]
		public void CopiesEachMasterOnceAndEachSlideOntoItsOwnPage()
		{
			// {0} and {1} are the visibility of the Ocean and Sand layers, and {2} is True when
			// the layer shows another page's layer (Shown != layer); page 1 holds its own master
			// layers, so it gets False there.
			string masters = "layer 1 name Ocean visible {0} shown {2}\n"
				+ "object Rectangle top 0 bottom 540 left 0 right 720 fill 51,102,153 locked True\n"
				+ "object Logo top 480 bottom 520 left 600 right 700 fill none locked False\n"
				+ "object Rule top 470 bottom 470 left 36 right 684 fill none locked False\n"
				+ "layer 2 name Sand visible {1} shown {2}\n"
				+ "object Rectangle top 0 bottom 540 left 0 right 720 fill 204,153,102 locked True\n"
				+ "object Sun top 20 bottom 70 left 20 right 70 fill none locked False\n";
			string ocean = string.Format(masters, "True", "False", "True");
			// Slide 2 uses Sand, so its page formats as Ocean False, Sand True; the finished
			// conversion leaves zoom 60 with the first slide page, page 2, active.
			Assert.Equal("document width 720 height 540 zoom 60 active page 2\n"
				+ "page 1 name Page 1\n" + string.Format(masters, "True", "True", "False")
				+ "page 2 name Slide 1\n" + ocean
				+ "layer 3 name Layer 1 visible True shown False\n"
				+ "object Title 1 top 27 bottom 117 left 36 right 684 fill none locked False\n"
				+ "object Content 1 top 144 bottom 468 left 72 right 648 fill none locked False\n"
				+ "page 3 name Slide 2\n" + string.Format(masters, "False", "True", "True")
				+ "layer 3 name Layer 1 visible True shown False\n"
				+ "object Title 2 top 20 bottom 70 left 10 right 110 fill none locked False\n"
				+ "object Box top 250 bottom 330 left 200 right 320 fill none locked False\n"
				+ "object Arrow top 400 bottom 410 left 50 right 350 fill none locked False\n"
				+ "page 4 name Slide 3\n" + ocean
				+ "layer 3 name Layer 1 visible True shown False\n"
				+ "object Group top 100 bottom 250 left 300 right 500 fill none locked False\n",
				Run(true, null, null, "deck.pptx"));
		}

		[Fact]
		public void WhiteMasterGetsNoBackgroundRectangle()
		{
			string doc = Run(true, null, null, "white.pptx");
			// A master without a solid colour reads as white, and it is expected to give only its
			// own objects and no background Rectangle.
			Assert.Contains("page 1 name Page 1\nlayer 1 name Plain visible True shown False\n"
				+ "object Stamp top 10 bottom 40 left 10 right 40 fill none locked False\npage 2", doc);
			Assert.DoesNotContain("Rectangle", doc);
		}

		[Fact]
		public void CanvasNotRunningIsReportedAndNothingWritten()
		{
			// Without CANVAS_OUT, GetActiveObject throws, the program shows its dialog, and Return
			// dismisses it; nothing may be written into the folder.
			Assert.Null(Run(false, "Canvas not running", "Return", "deck.pptx"));
			Assert.Empty(Directory.GetFiles(dir));
		}

		// Slide 2 gets count more boxes, so that the conversion lasts some seconds.
		private string LongDeck(int count)
		{
			// The deck is enlarged in a copy, so the shared deck.pptx stays as the other tests
			// expect.
			string path = Path.Combine(dir, "long.pptx");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "deck.pptx"), path);
			using(PresentationDocument deck = PresentationDocument.Open(path, true))
			{
				PresentationPart part = deck.PresentationPart;
				// ChildElements[1] is the second SlideId, and index 3 of its shape tree comes
				// after the two group property elements and Title 2, which gives Box.
				Slide slide = ((SlidePart) part.GetPartById(((SlideId) part.Presentation.SlideIdList.ChildElements[1]).RelationshipId)).Slide;
				Shape box = (Shape) slide.CommonSlideData.ShapeTree.ChildElements[3];
				for(int i = 0; i < count; i++)
				{
					Shape copy = (Shape) box.CloneNode(true);
					// Each clone gets a new id from 100 upward, so no copy repeats the original's
					// id.
					copy.NonVisualShapeProperties.NonVisualDrawingProperties.Id = (uint) (100 + i);
					slide.CommonSlideData.ShapeTree.Append(copy);
				}
				slide.Save();
			}
			return path;
		}

		// Cancel, three seconds after the window shows, stops the conversion in slide 2; Canvas still gets the pages so far.
		[Fact]
		public void CancelStopsTheConversionAndReleasesCanvas()
		{
			// With 30000 extra boxes, Escape lands while slide 2 is still converting; zoom stays
			// 100, unlike the 60 of a finished run, and slide 3 never appears.
			string doc = Run(true, "PowerPoint To Canvas Conversion", "Escape", LongDeck(30000));
			Assert.StartsWith("document width 720 height 540 zoom 100 ", doc);
			Assert.Contains("page 3 name Slide 2\n", doc);
			Assert.DoesNotContain("Slide 3", doc);
		}

		[Fact]
		public void MissingAbsentOrUnreadableFileEndsTheProgram()
		{
			Run(true, "No Parameter Error", "Return");
			Assert.Null(Run(true, "File Does Not Exist", "Return", "missing.pptx"));
			string notes = Path.Combine(dir, "notes.pptx");
			File.WriteAllText(notes, "Not a presentation");
			// No caption is passed here, so the program must report the unreadable file and end on
			// its own, with no dialog waiting for a key.
			Assert.Null(Run(true, null, null, notes));
		}
	}
}
