/*
 * Drives the example host through HostSession by pressing buttons by name, then checks the console
 * output. Each button's engine call must appear on the line just before its result. Each module
 * jump must make exactly its own tab active. The settings file written beside the model must keep
 * its other lines. Menus come from the built add-in folder, or from an AddInCopy holding the
 * KindsMenu of StartupTests.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace fenteLor.Tests
{
    public class CommandTests
    {
        [Fact]
        public void DispatcherButtonsRunTheirCommandInTheEngine()
        {
            string output = HostSession.Run("press IDGeneral_Parameter\npress IDBasement_Calc");
            // Each engine call the dispatcher makes must be printed on the line right before that
            // button's result line.
            Assert.Contains("QRunNorratroCommand GeneralParameter 0 0\nIDGeneral_Parameter: Succeeded", output);
            Assert.Contains("QRunNorratroCommand BasementCalc 0 0\nIDBasement_Calc: Succeeded", output);
        }

        [Fact]
        public void DispatcherFailsForAButtonTheMenuGaveNoCommand()
        {
            using (var copy = new AddInCopy(StartupTests.KindsMenu))
            {
                string output = copy.Run("press K_Lost");
                Assert.Contains("K_Lost: Failed", output);
                // The message is the text after the 14 characters of "K_Lost: Failed", up to the
                // end of that line, and it must name the button.
                Assert.Contains("K_Lost", output.Substring(output.IndexOf("K_Lost: Failed") + 14).Split('\n')[0]);
                Assert.DoesNotContain("QRunNorratroCommand", output);
            }
        }

        /// <summary>
        /// Returns the titles of the tabs marked active in the ribbon printed after a result. It
        /// takes the lines that follow the first line starting with result, up to the next line
        /// holding ": ", which is the next result or OnShutdown.
        /// </summary>
        static string[] ActiveTabsAfter(string output, string result)
        {
            return output.Split('\n').SkipWhile(l => !l.StartsWith(result)).Skip(1).TakeWhile(l => !l.Contains(": "))
                .Where(l => l.StartsWith("tab ") && l.EndsWith(" active")).Select(l => l.Split(' ')[1]).ToArray();
        }

        [Fact]
        public void JumpButtonsSwitchToTheirModuleWithTheDefaultLink()
        {
            string folder = HostSession.NewFolder();
            string link = folder + "\\Tower\\Tower.norratro";
            // A model at folder\Tower.rvt is expected to get the default link
            // folder\Tower\Tower.norratro, and each jump must leave only its own tab active.
            string output = HostSession.Run("press IDTabJump_BasementCalcPos\npress IDTabJump_BasementDesign\npress IDTabJump_BasementConstruction", folder + "\\Tower.rvt");

            Assert.Contains("QEnterNorratroStageSection " + link + " 基础计算及结果输出 0\nIDTabJump_BasementCalcPos: Succeeded", output);
            Assert.Equal(new[] { "基础计算及结果输出" }, ActiveTabsAfter(output, "IDTabJump_BasementCalcPos:"));
            Assert.Contains("QEnterNorratroStageSection " + link + " 基础建模 0\nIDTabJump_BasementDesign: Succeeded", output);
            Assert.Equal(new[] { "基础建模" }, ActiveTabsAfter(output, "IDTabJump_BasementDesign:"));
            Assert.Equal(new[] { "基础施工图" }, ActiveTabsAfter(output, "IDTabJump_BasementConstruction:"));
            // No settings file existed before, so Tower.ini beside the model holds just the
            // General section with the link.
            Assert.Equal("[General]\nnorratroProjectPath=" + link + "\n", File.ReadAllText(folder + "/Tower.ini"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void JumpFailsAndChangesNothingForAModelNeverSaved()
        {
            string output = HostSession.Run("press IDTabJump_BasementCalcPos");
            Assert.Contains("IDTabJump_BasementCalcPos: Failed 请先保存Revit模型", output);
            // Without a model path, the ribbon printed at startup and the one printed after the
            // press must both have no active tab.
            Assert.DoesNotContain(" active", output);
            Assert.DoesNotContain("QEnterNorratroStageSection", output);
        }

        [Theory]
        // The key is replaced where it stands; other sections, comments and keys stay.
        [InlineData("; hand made\n[Other]\nnorratroProjectPath=keep\n\n[general]\nUnits=mm\nNorratroProjectPath = old\nScale=100\n",
                    "; hand made\n[Other]\nnorratroProjectPath=keep\n\n[general]\nUnits=mm\nnorratroProjectPath=LINK\nScale=100\n")]
        // A missing key follows the last line of its section.
        [InlineData("[General]\nUnits=mm\n\n[Other]\nA=1\n", "[General]\nUnits=mm\nnorratroProjectPath=LINK\n\n[Other]\nA=1\n")]
        // A missing section is added at the end.
        [InlineData("[Other]\nA=1\n", "[Other]\nA=1\n[General]\nnorratroProjectPath=LINK\n")]
        public void SaveConfigurationKeepsTheRestOfTheSettingsFile(string before, string after)
        {
            string folder = HostSession.NewFolder();
            File.WriteAllText(folder + "/Tower.ini", before);
            HostSession.Run("press IDTabJump_BasementDesign", folder + "\\Tower.rvt");
            Assert.Equal(after.Replace("LINK", folder + "\\Tower\\Tower.norratro"), File.ReadAllText(folder + "/Tower.ini"));
            Directory.Delete(folder, true);
        }
    }
}
