using System.Threading.Tasks;
using Xunit;

namespace Installer.Tests
{
	/// <summary>The installer's runs of the Help Viewer tools (ProcessUtil): a tool's long output.</summary>
	public class ProcessOutputTests
	{
		[Fact]
		public void AFailingToolsOutputLongerThanThePipeBufferIsReadAndTheRunEnds()
		{
			string output = null;
			int exitCode = 0;
			bool ok = true;
			Task run = Task.Run(() => ok = ProcessUtil.Run("sh", "-c \"head -c 200000 /dev/zero | tr '\\\\0' x; exit 3\"", out output, out exitCode));
			Assert.True(run.Wait(20000), "the run did not end");
			Assert.False(ok);
			Assert.Equal(3, exitCode);
			Assert.Equal(200000, output.Length);
		}
	}
}
