// Stand-in for COM activation, which Mono lacks. Being in the global namespace, this class is found
// before System.Runtime.InteropServices.Marshal, so Form1's calls reach it.
// Canvas counts as running when the environment variable CANVAS_OUT names a file.
using System;
using System.Runtime.InteropServices;

public static class Marshal
{
	private static Canvas.Application canvas;

	public static object BindToMoniker(string monikerName)
	{
		if(monikerName == "new:PowerPoint.Application")
			return new PowerPoint.Application();
		throw new COMException("No class is registered for " + monikerName);
	}

	public static object GetActiveObject(string progID)
	{
		if(progID != "Canvas.Application" || Environment.GetEnvironmentVariable("CANVAS_OUT") == null)
			throw new COMException(progID + " is not running");
		if(canvas == null)
			canvas = new Canvas.Application();
		return canvas;
	}

	public static int ReleaseComObject(object o)
	{
		// Canvas writes out its documents when it is let go.
		if(o == canvas && canvas != null)
		{
			canvas.Write(Environment.GetEnvironmentVariable("CANVAS_OUT"));
			canvas = null;
		}
		return 0;
	}
}
