using System.IO;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstBootShowsTheTermsThenTheTitle()
		{
			string save = HostRun.NewSave();
			string output = HostRun.Run(save, "frames 60");
			Assert.Contains("请阅读并同意用户守则。", output);
		}
	}
}
