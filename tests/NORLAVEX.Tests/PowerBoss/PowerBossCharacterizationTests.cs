/*
 * Writes a small characterization XML, loads it through ConfigFile into PowerBossData, and edits
 * one value in each of five Page sections. It then saves and reloads, and checks both the edited
 * values and untouched values and attributes. A truncated file makes GetCharacterization throw an
 * Exception whose message mentions incorrect XML format. Each test instance works in its own
 * temporary folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PowerBoss;
using Intel.NORLAVEX.PowerBoss.XMLClass;
using Xunit;

namespace NORLAVEX.Tests.PowerBoss
{
    /// <summary>
    /// The power limits and the exported tables are computed in PowerBossViewModel, whose fields are
    /// WPF types (Visibility) that Mono cannot load; these tests cover the characterization file
    /// that XMLClass reads and writes.
    /// </summary>
    public class PowerBossCharacterizationTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, so both tests can run without sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "powerboss-" + Guid.NewGuid().ToString("N"));

        public PowerBossCharacterizationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive, because the folder still holds the XML files the tests wrote.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SavedCharacterizationLoadsBackWithTheEditedValues()
        {
            string path = Path.Combine(folder, "platform.xml");
            // SubPeakPower and the DisplayText attribute are written here but never edited, so the
            // reload can show that saving keeps them.
            File.WriteAllText(path,
                "<PowerBossData><Version>1.0</Version><Page>" +
                "<FGType><Items Selected=\"No DBPT\"><Item>No DBPT</Item><Item>DBPT Ver2</Item></Items></FGType>" +
                "<ROP><Row><Heading>Display</Heading><Col1>2</Col1><Col2>3</Col2><Col3>3</Col3><Col4>4</Col4></Row><SubPeakPower>10</SubPeakPower></ROP>" +
                "<ACSource><ACSubItems><Heading>AC Source 1</Heading><ACsourceNominalRating DisplayText=\"W\">65</ACsourceNominalRating></ACSubItems></ACSource>" +
                "<InputListChargingState><InputListChargeItems><InputListCol1>1</InputListCol1></InputListChargeItems></InputListChargingState>" +
                "<BatteryMainGrid><BatteryRow><Heading>PMAX Range</Heading><Column1>60</Column1><Column2>40</Column2><Column3>10</Column3></BatteryRow></BatteryMainGrid>" +
                "</Page></PowerBossData>");
            var file = new ConfigFile(new FileSource(path));
            PowerBossData data = file.GetCharacterization();
            // An element with an attribute is read as an object: its content is Text and the
            // attribute DisplayText.
            Assert.Equal("65", data.Page.ACSource.ACSubItems[0].ACsourceNominalRating.Text);

            // Selected is the attribute on the Items element and must name one of its Item values.
            data.Page.FGType.Items.Selected = "DBPT Ver2";
            data.Page.ROP.Row[0].Col1 = "7";
            data.Page.ACSource.ACSubItems[0].ACsourceNominalRating.Text = "45";
            data.Page.InputListChargingState.InputListChargeItems[0].InputListCol1 = "3";
            data.Page.BatteryMainGrid.BatteryRow[0].Column2 = "30";
            data.SaveModelInstance(file, data, false);

            // Reads the characterization again from the same ConfigFile after the save.
            Page page = file.GetCharacterization(true).Page;
            Assert.Equal("DBPT Ver2", page.FGType.Items.Selected);
            Assert.Equal("7", page.ROP.Row[0].Col1);
            // Untouched by the edit, so the saved file must have kept the original value.
            Assert.Equal("10", page.ROP.SubPeakPower);
            Assert.Equal("45", page.ACSource.ACSubItems[0].ACsourceNominalRating.Text);
            Assert.Equal("W", page.ACSource.ACSubItems[0].ACsourceNominalRating.DisplayText);
            Assert.Equal("3", page.InputListChargingState.InputListChargeItems[0].InputListCol1);
            Assert.Equal("30", page.BatteryMainGrid.BatteryRow[0].Column2);
        }

        [Fact]
        public void MalformedCharacterizationIsReportedAsIncorrectXml()
        {
            string path = Path.Combine(folder, "broken.xml");
            // Unclosed elements make the document unreadable as XML.
            File.WriteAllText(path, "<PowerBossData><Page>");

            // Assert.Throws needs the exact type, so the failure is a plain Exception and not an
            // XmlException.
            var ex = Assert.Throws<Exception>(() => new ConfigFile(new FileSource(path)).GetCharacterization());
            Assert.Contains("incorrect XML format", ex.Message);
        }
    }
}
