/*
 * Runs the example host with the shipped menu, with a RevitStart.ini of module switches, or with
 * an AddInCopy holding a test menu. It checks the printed ribbon: which tabs appear and in what
 * order, the panels and items each holds, and where the engine's startup and closing calls fall.
 * KindsMenu, one tab with every element kind, is also used by CommandTests.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace fenteLor.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// The expected tab order of the shipped menu. The last three, at indices 5 to 7, are the
        /// module tabs that carry the jump panels.
        /// </summary>
        static readonly string[] ShippedTabs = { "通用工具", "辅助建模", "结构模型", "结构平面", "结构施工图", "基础建模", "基础计算及结果输出", "基础施工图" };

        [Fact]
        public void StartBuildsTheMenuAndJumpPanelsAfterTheEngineStarts()
        {
            string output = HostSession.Run("");
            string[] lines = output.Split('\n');

            // QStartupYjks must be printed before the first tab line, so the engine starts before
            // the menu is built.
            Assert.True(Array.FindIndex(lines, l => l.StartsWith("QStartupYjks")) < Array.FindIndex(lines, l => l.StartsWith("tab ")), output);
            Assert.Equal(ShippedTabs, HostSession.Tabs(output));
            foreach (string tab in ShippedTabs)
            {
                // Block gives the indented lines under the tab, so each tab's first panel must
                // start with a push button.
                string[] block = HostSession.Block(output, "tab " + tab);
                Assert.StartsWith("  panel ", block[0]);
                Assert.StartsWith("    PushButton ", block[1]);
            }
            string[] jumps = { "IDTabJump_BasementDesign", "IDTabJump_BasementCalcPos", "IDTabJump_BasementConstruction" };
            for (int i = 0; i < 3; i++)
            {
                // On module tab 5 + i, the 模块跳转 panel lists the two other jumps. For example, on
                // 基础计算及结果输出 (i = 1) it holds IDTabJump_BasementDesign and then
                // IDTabJump_BasementConstruction.
                string[] block = HostSession.Block(output, "tab " + ShippedTabs[5 + i]);
                string[] panel = block.SkipWhile(l => !l.StartsWith("  panel 模块跳转")).Skip(1).Select(l => l.Trim().Split(' ')[1]).ToArray();
                Assert.Equal(jumps.Where((id, j) => j != i), panel);
            }
            // The output ends with a newline, so the last element after Split is empty and
            // QCloseupYjks is third from the end, just before the shutdown result.
            Assert.Equal("QCloseupYjks", lines[lines.Length - 3]);
            Assert.Equal("OnShutdown: Succeeded", lines[lines.Length - 2]);
        }

        [Fact]
        public void ModuleSwitchesOfRevitStartIniLeaveOutTheirTabs()
        {
            string top = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/yjkSoft";
            string folder = top + "/YJKS1.9";
            // The top folder is removed afterwards only when this test made it; the ini file is
            // always deleted.
            bool made = !Directory.Exists(top);
            Directory.CreateDirectory(folder);
            // Spaces are dropped, section lines and lines with a second '=' are passed over, and
            // the value is read in any letter case.
            File.WriteAllText(folder + "/RevitStart.ini", "[Modules]\n结构模型选择状态 = False\n结构平面选择状态=false\n辅助建模选择状态=TRUE\n通用工具选择状态=False=1\n");
            try
            {
                string output = HostSession.Run("");
                // 结构模型 and 结构平面 are switched off and left out. 辅助建模 stays, and so does 通用工具, whose
                // line has a second '='.
                Assert.Equal(ShippedTabs.Where(t => t != "结构模型" && t != "结构平面"), HostSession.Tabs(output));
            }
            finally
            {
                File.Delete(folder + "/RevitStart.ini");
                if (made)
                    Directory.Delete(top, true);
            }
        }

        /// <summary>
        /// Builds a tab with one panel titled panel, with Id "P" + id, holding one CommandButton id
        /// whose Command is "C" + id.
        /// </summary>
        static string Tab(string attributes, string panel, string id)
        {
            return "<RibbonTab " + attributes + "><SubPanel Title=\"" + panel + "\" Id=\"P" + id + "\"><RibbonRow>"
                + "<UIElement ElementType=\"CommandButton\" Id=\"" + id + "\" Label=\"L\" Command=\"C" + id + "\" LargeImage=\"RCDATA_1\" />"
                + "</RibbonRow></SubPanel></RibbonTab>";
        }

        [Fact]
        public void TabTypesReplaceAddAndPlaceTabs()
        {
            // The Replace tab for title A keeps A in its place but with only panel PA2. The Add
            // tab for B adds a panel to B. The Add tab for D makes a new tab, since no D exists
            // yet. TabPos 1 puts C second, giving A, C, B, D before the module tabs.
            string menu = HostSession.Menu(Tab("Title=\"A\"", "PA", "A1") + Tab("Title=\"B\"", "PB", "B1")
                + Tab("Title=\"A\" Type=\"Replace\"", "PA2", "A2") + Tab("Title=\"B\" Type=\"Add\"", "PB2", "B2")
                + Tab("Title=\"D\" Type=\"Add\"", "PD", "D1") + Tab("Title=\"C\" TabPos=\"1\"", "PC", "C1"));
            using (var copy = new AddInCopy(menu))
            {
                string output = copy.Run("");
                Assert.Equal(new[] { "A", "C", "B", "D", "基础建模", "基础计算及结果输出", "基础施工图" }, HostSession.Tabs(output));
                Assert.Equal(new[] { "  panel PA2 (CustomCtrl_%A%PA2)", "    PushButton A2 \"L\" fenteLor.INorratroCommand.INorratroCommand" },
                    HostSession.Block(output, "tab A "));
                // A panel added to an existing tab gets an Id starting with norratro% instead of
                // CustomCtrl_%, while tab D, which Add created, has the usual CustomCtrl_% Id.
                Assert.Equal(new[] { "  panel PB (CustomCtrl_%B%PB)", "    PushButton B1 \"L\" fenteLor.INorratroCommand.INorratroCommand",
                    "  panel PB2 (norratro%B%PB2)", "    PushButton B2 \"L\" fenteLor.INorratroCommand.INorratroCommand" },
                    HostSession.Block(output, "tab B "));
                Assert.Equal("  panel PD (CustomCtrl_%D%PD)", HostSession.Block(output, "tab D ")[0]);
            }
        }

        /// <summary>
        /// Builds tab K with every element kind. K_Lost names the dispatcher as its ClassName but
        /// has no Command, and CommandTests uses it for a failing press.
        /// </summary>
        internal static readonly string KindsMenu = HostSession.Menu(
            "<RibbonTab Title=\"K\" Id=\"K\"><SubPanel Title=\"PK\" Id=\"PK\"><RibbonRow>"
            + "<UIElement ElementType=\"ComboBox\" Id=\"K_Combo\" Label=\"组合\" LargeImage=\"RCDATA_1\" />"
            + "<UIElement ElementType=\"Separator\" />"
            + "<UIElement ElementType=\"PanelButton\" Id=\"K_Pull\" Label=\"下拉\" LargeImage=\"RCDATA_2\">"
            + "<UIElement Id=\"K_PullRun\" Label=\"运行\" Command=\"PullRun\" LargeImage=\"RCDATA_3\" />"
            + "<UIElement Id=\"K_PullClass\" Label=\"类\" ClassName=\"fenteLor.INorratroCommand.IEnterBasementBuild\" LargeImage=\"RCDATA_3\" /></UIElement>"
            + "<UIElement ElementType=\"RibbonRowPanel\" Id=\"K_Stack2\">"
            + "<UIElement Id=\"K_S1\" Label=\"一\" Command=\"StackOne\" LargeImage=\"RCDATA_4\" />"
            + "<UIElement Id=\"K_S2\" Label=\"二\" LargeImage=\"RCDATA_4\"><UIElement Id=\"K_S2a\" Label=\"二甲\" Command=\"StackTwoA\" LargeImage=\"RCDATA_4\" /></UIElement></UIElement>"
            + "<UIElement ElementType=\"RibbonRowPanel\" Id=\"K_Stack3\">"
            + "<UIElement Id=\"K_T1\" Label=\"甲\" LargeImage=\"RCDATA_5\" /><UIElement Id=\"K_T2\" Label=\"乙\" LargeImage=\"RCDATA_5\" /><UIElement Id=\"K_T3\" Label=\"丙\" LargeImage=\"RCDATA_5\" /></UIElement>"
            + "<UIElement ElementType=\"RibbonRowPanel\" Id=\"K_Single\"><UIElement Id=\"K_One\" Label=\"单\" LargeImage=\"RCDATA_6\" /></UIElement>"
            + "<UIElement ElementType=\"CommandButton\" Id=\"K_Lost\" Label=\"失\" ClassName=\"fenteLor.INorratroCommand.INorratroCommand\" LargeImage=\"RCDATA_7\" />"
            + "<UIElement ElementType=\"RibbonRowPanel\"><UIElement Id=\"K_M\" Module=\"No.dll\" ClassName=\"X\" /><UIElement Id=\"K_N\" /></UIElement>"
            + "<UIElement ElementType=\"RibbonRowPanel\"><UIElement Id=\"K_U1\" /><UIElement Id=\"K_U2\" /><UIElement Id=\"K_U3\" Module=\"No.dll\" ClassName=\"X\"><UIElement /></UIElement></UIElement>"
            + "</RibbonRow></SubPanel></RibbonTab>");

        [Fact]
        public void ElementKindsBuildTheirItemsAndTheirButtonsRun()
        {
            using (var copy = new AddInCopy(KindsMenu))
            {
                string output = copy.Run("press K_PullRun\npress K_S1");
                const string dispatcher = " fenteLor.INorratroCommand.INorratroCommand";
                // The ComboBox and the Separator show no text, and PanelButton becomes a
                // pull-down. Row panels become stacks, a row of one item becomes a plain button,
                // and K_S2, which holds a child, becomes a pull-down. Items without a Command or
                // ClassName still get the dispatcher. The row of K_M and K_N gives nothing, and
                // K_U3 is left out of its stack.
                Assert.Equal(new[] {
                    "  panel PK (CustomCtrl_%K%PK)",
                    "    ComboBox K_Combo \"\"",
                    "    Separator  \"\"",
                    "    PulldownButton K_Pull \"下拉\"",
                    "      PushButton K_PullRun \"运行\"" + dispatcher,
                    "      PushButton K_PullClass \"类\" fenteLor.INorratroCommand.IEnterBasementBuild",
                    "    Stack  \"\"",
                    "      PushButton K_S1 \"一\"" + dispatcher,
                    "      PulldownButton K_S2 \"二\"",
                    "        PushButton K_S2a \"二甲\"" + dispatcher,
                    "    Stack  \"\"",
                    "      PushButton K_T1 \"甲\"" + dispatcher,
                    "      PushButton K_T2 \"乙\"" + dispatcher,
                    "      PushButton K_T3 \"丙\"" + dispatcher,
                    "    PushButton K_One \"单\"" + dispatcher,
                    "    PushButton K_Lost \"失\"" + dispatcher,
                    "    Stack  \"\"",
                    "      PushButton K_U1 \"\"" + dispatcher,
                    "      PushButton K_U2 \"\"" + dispatcher,
                }, HostSession.Block(output, "tab K "));
                // The dispatcher runs a pull-down child and a stacked button with their own
                // Command strings.
                Assert.Contains("QRunNorratroCommand PullRun 0 0\nK_PullRun: Succeeded", output);
                Assert.Contains("QRunNorratroCommand StackOne 0 0\nK_S1: Succeeded", output);
            }
        }
    }
}
