/*
 * Tests that FiLog appends each message to its file in call order with a ":Message=" marker, and
 * that Vider empties the file.
 */
using System.IO;
using Dranenix;
using Xunit;

namespace Dranenix.Tests
{
    public class FiLogTests
    {
        [Fact]
        public void Message_AjouteAuFichier_Vider_LeVide()
        {
            string sPath = Path.GetTempFileName();
            FiLog log = new FiLog(sPath);

            log.Message("premier");
            // The second call passes an extra argument of 0.
            log.Message("second", 0);

            string sContenu = File.ReadAllText(sPath);
            Assert.Contains(":Message=premier", sContenu);
            Assert.True(sContenu.IndexOf("premier") < sContenu.IndexOf("second"));

            log.Vider();
            Assert.Equal("", File.ReadAllText(sPath));
            File.Delete(sPath);
        }
    }
}
