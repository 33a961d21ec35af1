using System.IO;
using Xunit;

namespace WPManager.Tests
{
    public class StsadmTests
    {
        [Fact]
        public void AnInstalledCabIsListedAndUninstallingTheListedLineRemovesIt()
        {
            TestEnv.Init();
            string cab = TestEnv.EmptyFile("Parts.cab");
            string output, error;

            Assert.Equal(0, Stsadm.AddWebPartByCab(cab, true, false, "http://ignored", out output, out error));
            Assert.Equal(0, Stsadm.ListWebParts(out output, out error));
            Assert.Equal("Parts.cab,All Web Applications", output);

            Assert.Equal(0, Stsadm.DeleteWebPart(output, out output, out error));
            Stsadm.ListWebParts(out output, out error);
            Assert.Equal("", output);

            Assert.NotEqual(0, Stsadm.DeleteWebPart("Parts.cab,All Web Applications", out output, out error));
            Assert.Contains("Parts.cab", error);
            Assert.NotEqual(0, Stsadm.AddWebPartByCab(cab + ".missing", false, false, "", out output, out error));
        }

        [Fact]
        public void ASolutionThatFailsToDeployIsRolledBack()
        {
            TestEnv.Init();
            string wsp = TestEnv.EmptyFile("Parts.wsp");
            string output, error;

            Assert.Equal(0, Stsadm.AddSolution(wsp, out output, out error));
            Assert.NotEqual(0, Stsadm.AddSolution(wsp, out output, out error));
            Assert.NotEqual(0, Stsadm.DeploySolution("Other.wsp", false, " http://one ", out output, out error));
            Assert.Equal(0, Stsadm.DeleteSolution("Parts.wsp", out output, out error));
            Assert.NotEqual(0, Stsadm.DeploySolution("Parts.wsp", true, null, out output, out error));
            Assert.Equal(0, Stsadm.AddSolution(wsp, out output, out error));
        }
    }
}
