/*
 * Runs MiraDor's two electrical drawing commands through RevitHost's Program.Run, giving it the
 * add-in manifest and each command's full class name. The documents come from SampleProject or are
 * built board by board. The power-supply command first shows a layout dialog that DrawPowerSupply
 * answers, then draws text notes, detail lines and legend symbols, which the tests read back as
 * texts, line style names and symbol names. Other tests cover the failure paths: an empty
 * document, a cancelled dialog, and an error partway through drawing. The last must leave the
 * document's elements and line subcategories as they were.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace Tests
{
    public class MiraDorTests
    {
        static readonly string Manifest = Path.Combine(Support.Root, "001_MiraDor", "MiraDor.addin");
        /// <summary>
        /// Full class names of the two commands, passed to Program.Run together with the manifest.
        /// </summary>
        const string PowerSupply = "MiraDor.Electrical.CreatePowerSupplySystem";
        const string FireControl = "MiraDor.Electrical.CreateFireControlSystem";

        /// <summary>Runs the power-supply command, answering its layout dialog with radio then button.</summary>
        static Result DrawPowerSupply(Document doc, string radio, string button, out string message)
        {
            using (Support.Answer(form =>
            {
                // A null radio leaves the dialog's choice as it is, which the cancel test relies
                // on.
                if (radio != null)
                    Support.Field<RadioButton>(form, radio).Checked = true;
                Support.Click(form, button);
            }))
                return Program.Run(Manifest, PowerSupply, doc, out message);
        }

        static List<string> DrawVertical(Document doc)
        {
            string message;
            Assert.Equal(Result.Succeeded, DrawPowerSupply(doc, "radioButton_Vertical", "button_OK", out message));
            // Returns the text of every note in the document after drawing, in element order.
            return doc.Elements.OfType<TextNote>().Select(t => t.Text).ToList();
        }

        /// <summary>A project with one board AP1 that supplies one single-pole circuit on phase A.</summary>
        static Document OneBoard(ElectricalPhase phase, string loadName, double amperes, string wireSize)
        {
            Document doc = new Document();
            // One board on a new level 1F, feeding a single circuit with the given load name,
            // current and wire size; the other circuit values stay fixed.
            FamilyInstance board = SampleProject.AddBoard(doc, "照明配电箱", "AP1", phase, doc.Add(new Level { Name = "1F" }));
            SampleProject.AddCircuit(board, "WP1", loadName, 1, amperes, 0, 0, 16, wireSize);
            return doc;
        }

        /// <summary>
        /// Distinct line style names, in the order of their first use.
        /// </summary>
        static List<string> Styles(Document doc) { return doc.Elements.OfType<DetailCurve>().Select(c => c.LineStyle.Name).Distinct().ToList(); }
        /// <summary>
        /// Instances without a Point are skipped, so only placed symbols are listed.
        /// </summary>
        static List<string> Symbols(Document doc) { return doc.Elements.OfType<FamilyInstance>().Where(i => i.Point != null).Select(i => i.Symbol.Name).ToList(); }

        [Fact]
        public void PowerSupplyDrawsTheVerticalLayout()
        {
            Document doc = SampleProject.Build();
            List<string> texts = DrawVertical(doc);

            Assert.Contains("AL1", texts);
            Assert.Contains("ALE1", texts);
            Assert.Contains("WL3/AL1", texts);
            TextNote caption = doc.Elements.OfType<TextNote>().First(t => t.Text == "配电箱编号");
            // 12 mm converted to Revit's internal feet at 304.8 mm per foot, compared to 9
            // decimals.
            Assert.Equal(12 / 304.8, caption.Coord.X, 9);
            // The vertical layout uses exactly these six styles, in this order of first use.
            Assert.Equal(new[] { "配电-竖向-注释线", "配电-竖向-表格线", "配电-竖向-母线", "配电-竖向-干线", "配电-竖向-支线", "配电-竖向-配电箱线" }, Styles(doc));
            Assert.Contains("微型断路器图例", Symbols(doc));
            Assert.Contains("SPD浪涌保护器图例", Symbols(doc));
        }

        [Fact]
        public void PowerSupplyDrawsTheHorizontalLayout()
        {
            Document doc = SampleProject.Build();
            string message;
            Assert.Equal(Result.Succeeded, DrawPowerSupply(doc, "radioButton_Horizontal", "button_OK", out message));

            List<string> texts = doc.Elements.OfType<TextNote>().Select(t => t.Text).ToList();
            // The horizontal layout writes this caption twice.
            Assert.Equal(2, texts.Count(t => t == "系统图"));
            Assert.Contains("BV-3X4  KBG20CC FC", texts);
            Assert.Contains("配电-横向-母线", Styles(doc));
            Assert.Contains("微型漏电保护断路器图例-横向", Symbols(doc));
            Assert.Contains("SPD浪涌保护器图例-横向", Symbols(doc));
            // AL1's total counts its 2 kW and 5 kW reserves, as the vertical layout does.
            Assert.Contains(texts, t => t.StartsWith("Pe=23.72KW"));
        }

        [Fact]
        public void FireControlDrawsEachFloorAndTheTrunks()
        {
            Document doc = SampleProject.Build();
            string message;
            Assert.Equal(Result.Succeeded, Program.Run(Manifest, FireControl, doc, out message));

            List<string> texts = doc.Elements.OfType<TextNote>().Select(t => t.Text).ToList();
            // Only the floor labels end in F, and they must come bottom floor first.
            Assert.Equal(new[] { "1F", "2F" }, texts.Where(t => t.EndsWith("F")));
            Assert.Contains("ALE1", texts);
            // One broadcast legend for each floor of the two-floor sample.
            Assert.Equal(2, Symbols(doc).Count(s => s == "电气-消防广播-图例"));
            Assert.Contains("电气-烟温复合探测器-图例", Symbols(doc));
            // The broadcast trunk reaches the broadcast branch of the upper floor, 35 + 60 mm up.
            DetailCurve broadcastTrunk = doc.Elements.OfType<DetailCurve>().Single(c => c.LineStyle.Name == "电-主消防广播线");
            // 95 mm in feet, as above: 95 / 304.8 ≈ 0.3117.
            Assert.Equal(95 / 304.8, broadcastTrunk.GeometryCurve.GetEndPoint(0).Y, 9);
        }

        [Fact]
        public void CommandsFailWithoutTheElementsTheyDraw()
        {
            string message;
            // Each command refuses an empty document with Failed and its own message.
            Assert.Equal(Result.Failed, Program.Run(Manifest, PowerSupply, new Document(), out message));
            Assert.Equal("系统中无配电箱", message);
            Assert.Equal(Result.Failed, Program.Run(Manifest, FireControl, new Document(), out message));
            Assert.Equal("系统中无消防设备", message);
        }

        [Fact]
        public void CancellingTheLayoutDialogDrawsNothing()
        {
            Document doc = SampleProject.Build();
            // Counted beforehand, so an equal count afterwards proves that nothing was added.
            int before = doc.Elements.Count;
            string message;
            // Cancel leaves the radio buttons untouched and ends the command with Failed.
            Assert.Equal(Result.Failed, DrawPowerSupply(doc, null, "button_Cancel", out message));
            Assert.Equal(before, doc.Elements.Count);
        }

        [Fact]
        public void BoardParametersFallBackToDefaultsAndReservesGetColumns()
        {
            // A board with no reserve or surge parameters still gets the default conduit and trunk
            // cable text, and it gets no reserve or surge columns.
            List<string> plain = DrawVertical(OneBoard(ElectricalPhase.SinglePhase, "插座", 5, "3-#4"));
            Assert.Contains("KBG25CC FC", plain);
            Assert.Contains("BV-3X6 SC32 FC", plain);
            Assert.DoesNotContain("单相预留", plain);
            Assert.DoesNotContain("浪涌保护", plain);

            // The sample's boards carry reserves and surge protection, so those columns and their
            // breaker ratings appear.
            List<string> sample = DrawVertical(SampleProject.Build());
            Assert.Contains("单相预留", sample);
            Assert.Contains("GS202-C16/0.03\nΔt<0.1s", sample);
            Assert.Contains("三相预留", sample);
            Assert.Contains("GS202-C32/0.03\nΔt<0.1s", sample);
            Assert.Contains("浪涌保护", sample);

            // A 10 kW three-phase reserve is rated from the three-phase table (25 A; the
            // single-phase one gives 50 A) and counts in Pe.
            Document reserved = OneBoard(ElectricalPhase.ThreePhase, "插座", 5, "3-#4");
            // Adds the 10 kW three-phase reserve as a double parameter on the only instance, the
            // board.
            reserved.Elements.OfType<FamilyInstance>().Single().Parameters.Add(new Parameter("三相预留功率(KW)", ParameterType.Number, StorageType.Double, 10.0));
            List<string> texts = DrawVertical(reserved);
            Assert.Contains("GS202-C25/0.03\nΔt<0.1s", texts);
            // 5 A × 220 V gives 1.10 kW for the circuit; adding the 10 kW reserve gives 11.10 kW.
            Assert.Contains(texts, t => t.StartsWith("Pe=11.10KW"));
        }

        [Fact]
        public void WireSizesOfTheSameGaugeAreCounted()
        {
            // Two #10 conductors and one #10 add up to three of gauge 10, which gives BV-3X10.
            Assert.Contains("BV-3X10", DrawVertical(OneBoard(ElectricalPhase.SinglePhase, "插座", 5, "2-#10,1-#10")));
        }

        [Fact]
        public void TrunkCableFollowsTheBoardsPowerInWatts()
        {
            // 100 A on one phase is 22000 W: the band up to 22000 W takes 10 mm² conductors.
            List<string> texts = DrawVertical(OneBoard(ElectricalPhase.SinglePhase, "插座", 100, "3-#4"));
            Assert.Contains("BV-3X10 SC32 FC", texts);
            // All four values make up one note, with lines joined by \n; Pe is in kW and Ijs in A,
            // each to two decimals.
            Assert.Contains("Pe=22.00KW\nKx=0.8\nCosΦ=0.8\nIjs=100.00A", texts);
        }

        [Fact]
        public void FailureWhileDrawingRollsEverythingBack()
        {
            // The first board is drawn, line styles and all, before the second one's wire size fails.
            Document doc = OneBoard(ElectricalPhase.SinglePhase, "插座", 5, "3-#4");
            // The second board has no level, and its circuit's wire size cannot be read, so
            // drawing fails after AP1 is done.
            FamilyInstance second = SampleProject.AddBoard(doc, "照明配电箱", "AP2", ElectricalPhase.SinglePhase, null);
            SampleProject.AddCircuit(second, "WP1", "插座", 1, 5, 0, 0, 16, "no wire sizes");
            int before = doc.Elements.Count;
            string message;
            Assert.Equal(Result.Failed, DrawPowerSupply(doc, "radioButton_Vertical", "button_OK", out message));
            Assert.NotEmpty(message);
            Assert.Equal(before, doc.Elements.Count);
            // The line subcategory created while drawing AP1's table is rolled back too, not only
            // the elements.
            Assert.False(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).SubCategories.Contains("配电-竖向-表格线"));
        }
    }
}
