using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Conversions share the X clipboard.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerPoint2000.Tests
{
	// Each test starts the built PowerPoint2000.exe under mono, as a user does, and reads what the
	// Canvas stand-in wrote to CANVAS_OUT.
	public class ConversionTests
	{
		private string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public ConversionTests()
		{
			Directory.CreateDirectory(dir);
		}

		// Where caption is given, it waits for that window and, a second later, presses key in it.
		private string Run(bool canvasRunning, string caption, string key, params string[] args)
		{
			string output = Path.Combine(dir, "out.txt");
			ProcessStartInfo info = new ProcessStartInfo("mono", "PowerPoint2000.exe " + string.Join(" ", args));
			info.UseShellExecute = false;
			info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			info.EnvironmentVariables.Remove("CANVAS_OUT");
			if(canvasRunning)
				info.EnvironmentVariables["CANVAS_OUT"] = output;
			using(Process program = Process.Start(info))
			{
				if(caption != null)
				{
					Process xdotool = Process.Start("timeout", "30 xdotool search --sync --name \"" + caption + "\" sleep 1 windowfocus --sync key " + key);
					xdotool.WaitForExit();
					Assert.Equal(0, xdotool.ExitCode);
				}
				Assert.True(program.WaitForExit(60000), "the program did not end");
			}
			return File.Exists(output) ? File.ReadAllText(output) : null;
		}

		[Fact]
		public void CopiesMasterOnceAndEachSlideOntoItsOwnPage()
		{
			string master = "layer 1 name Ocean visible True shown {0}\n"
				+ "object Rectangle top 0 bottom 540 left 0 right 720 fill 51,102,153 locked True\n"
				+ "object Logo top 480 bottom 520 left 600 right 700 fill none locked False\n"
				+ "object Rule top 470 bottom 470 left 36 right 684 fill none locked False\n";
			string shown = string.Format(master, "True");
			Assert.Equal("document width 720 height 540 zoom 60 active page 2\n"
				+ "page 1 name Page 1\n" + string.Format(master, "False")
				+ "page 2 name Slide 1\n" + shown
				+ "layer 2 name Layer 1 visible True shown False\n"
				+ "object Title 1 top 27 bottom 117 left 36 right 684 fill none locked False\n"
				+ "object Content 1 top 144 bottom 468 left 72 right 648 fill none locked False\n"
				+ "page 3 name Slide 2\n" + shown
				+ "layer 2 name Layer 1 visible True shown False\n"
				+ "object Title 2 top 20 bottom 70 left 10 right 110 fill none locked False\n"
				+ "object Box top 250 bottom 330 left 200 right 320 fill none locked False\n"
				+ "object Arrow top 400 bottom 410 left 50 right 350 fill none locked False\n"
				+ "page 4 name Slide 3\n" + shown
				+ "layer 2 name Layer 1 visible True shown False\n"
				+ "object Group top 100 bottom 250 left 300 right 500 fill none locked False\n",
				Run(true, null, null, "deck.pptx"));
		}

		[Fact]
		public void WhiteMasterGetsNoBackgroundRectangle()
		{
			string doc = Run(true, null, null, "white.pptx");
			Assert.Contains("page 1 name Page 1\nlayer 1 name Plain visible True shown False\n"
				+ "object Stamp top 10 bottom 40 left 10 right 40 fill none locked False\npage 2", doc);
			Assert.DoesNotContain("Rectangle", doc);
		}

		[Fact]
		public void CanvasNotRunningIsReportedAndNothingWritten()
		{
			Assert.Null(Run(false, "Canvas not running", "Return", "deck.pptx"));
			Assert.Empty(Directory.GetFiles(dir));
		}

		[Fact]
		public void MissingOrAbsentFileNameIsReported()
		{
			Run(true, "No Parameter Error", "Return");
			Assert.Null(Run(true, "File Does Not Exist", "Return", "missing.pptx"));
		}
	}
}
