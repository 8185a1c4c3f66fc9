using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Part002
{
	public class StartTests
	{
		/// <summary>
		/// Runs the launcher (the app bundle's stand-in) on the given user actions, one a line, and
		/// returns what the console window printed; the end of the input closes the program.
		/// </summary>
		static string Start (string actions)
		{
			string tests = Path.GetDirectoryName (typeof (StartTests).Assembly.Location);
			string host = Path.GetFullPath (Path.Combine (tests, "../../../stubs/Host/bin/Debug/Host.exe"));
			ProcessStartInfo info = new ProcessStartInfo ("mono", "\"" + host + "\"") {
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				WorkingDirectory = Path.GetDirectoryName (host),
			};
			using (Process p = Process.Start (info)) {
				p.StandardInput.Write (actions);
				p.StandardInput.Close ();
				string output = p.StandardOutput.ReadToEnd ();
				Assert.True (p.WaitForExit (60000), output);
				Assert.True (p.ExitCode == 0, output);
				return output;
			}
		}

		/// <summary>
		/// The start opens the window, creates the MainController and its controllers, and hands the
		/// window's actions to them: the program answers unregistered and lists no phone, and goes on
		/// after a line that is no action.
		/// </summary>
		[Fact]
		public void TheStartAnswersTheWindowAndGoesOnAfterAMalformedLine ()
		{
			string output = Start ("isRegistered\n\ngetDevices 1\ngetDevices\n");
			Assert.Contains ("MainController IinitializeComponent...", output);
			Assert.Contains ("[Transface setDelegate: \"<MobileTrans.MainTransfaceDelegate>\"]", output);
			Assert.Contains ("isRegistered -> 0", output);
			Assert.Contains ("refused: an empty line is no action", output);
			Assert.Contains ("refused: getDevices takes 0 argument(s), not 1", output);
			Assert.Contains ("getDevices -> []", output);
		}
	}
}
