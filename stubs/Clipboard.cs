// Stand-in for the system clipboard that PowerPoint copies to and Canvas pastes from. Both stand-ins run in
// this program, on Form1's worker thread, where Mono's X clipboard would race the form's thread for X events.
internal static class Clipboard
{
	internal static string Text;
}
