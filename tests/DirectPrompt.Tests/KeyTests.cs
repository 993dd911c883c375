/*
 * Drives the prompter from outside through a Prompt object. Each test builds one, usually loads a
 * temporary script with Open, then sends keys with Key or Screen2Key or steps frames with
 * updateScene. It then reads named fields through Get and checks the rows, the line number held by
 * each slot, the slot heights and the window titles. Script and Loaded make the inputs, and Run
 * steps frames until a condition holds. Each test disposes its own Prompt, so no state passes
 * between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace DirectPrompt.Tests
{
    public class KeyTests
    {
        /// <summary>
        /// Each line ends in CRLF, the last one too. The Guid in the name keeps tests that run at
        /// the same time from sharing a file.
        /// </summary>
        private static string Script(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "dp-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }

        [Fact]
        public void OpenCutsTheFileIntoRows()
        {
            // Covers the cutting cases: an empty line, which leaves no row; a 45-character line,
            // which splits into rows of 20, 20 and 5; and a line of three blanks.
            string path = Script("abc", "", new string('A', 20) + new string('B', 20) + "CCCCC", "   ", "e", "f", "g");
            using (Prompt p = new Prompt())
            {
                p.Open(path);
                // Eight dot rows lead, so the script's first line lands on row 8.
                Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(".", p.Row(i)));
                Assert.Equal("abc", p.Row(8));
                Assert.Equal(new string('A', 20), p.Row(9));
                Assert.Equal(new string('B', 20), p.Row(10));
                Assert.Equal("CCCCC", p.Row(11));
                Assert.Equal(new string(' ', 70) + ".", p.Row(12));
                Assert.Equal("e", p.Row(13));
                Assert.Equal("f", p.Row(14));
                // The banner block fills rows 15 to 20 and pushes g to row 21, with the end marker
                // after it on row 22.
                Assert.Equal("  *DEMO DEMO DEMO*  ", p.Row(15));
                Assert.Equal("www.prompter.example", p.Row(18));
                Assert.Equal("  *DEMO DEMO DEMO*  ", p.Row(20));
                Assert.Equal("g", p.Row(21));
                Assert.Equal("        ***          ", p.Row(22));
                Assert.Equal(26, p.Get<int>("endline"));
                // The title holds the first 10 characters of the path, then 22, then the mirror
                // state.
                Assert.Equal("DP - " + path.Substring(0, 10) + " - 22 - Normal | f1 = help", p.Form.Text);
                Assert.Equal(Enumerable.Range(0, 9), p.Slots());
                Assert.Equal(8, p.Get<int>("currentLine"));
            }
        }

        [Fact]
        public void CancelledDialogGivesNoFileOpened()
        {
            using (Prompt p = new Prompt())
            {
                // A null path stands for a cancelled dialog. Row 8 shows the notice, and the title
                // has an empty name and the count 9.
                p.Open(null);
                Assert.Equal("No File Opened", p.Row(8));
                Assert.Equal("DP -  - 9 - Normal | f1 = help", p.Form.Text);
            }
        }

        private static Prompt Loaded()
        {
            Prompt p = new Prompt();
            p.Open(Script(Enumerable.Range(1, 30).Select(i => "row " + i).ToArray()));
            return p;
        }

        /// <summary>
        /// Stops after 100000 frames, so a scroll that never reaches its goal ends the test instead
        /// of hanging it. Callers here ignore the returned frame count.
        /// </summary>
        private static int Run(Prompt p, Func<bool> until)
        {
            int frames = 0;
            while (!until() && frames < 100000)
            {
                p.Call("updateScene");
                frames++;
            }
            return frames;
        }

        [Fact]
        public void ArrowsAndSpaceScroll()
        {
            using (Prompt p = Loaded())
            {
                // Each Right adds 0.0005 to scroll and each Left takes it away: two Rights give
                // 0.001, then one Left gives 0.0005.
                p.Key(Keys.Right);
                p.Key(Keys.Right);
                Assert.Equal(0.001f, p.Get<float>("scroll"), 6);
                p.Key(Keys.Left);
                Assert.Equal(0.0005f, p.Get<float>("scroll"), 6);
                for (int i = 0; i < 99; i++)
                    p.Key(Keys.Right);

                p.Key(Keys.Up);
                Mesh row0 = p.Get<Mesh>("mesh3DText0");
                p.Call("updateScene");
                Assert.Equal(9, p.Get<int>("currentLine"));
                Assert.Equal(9, p.Get<int>("line0"));
                Assert.Equal(-4.5f, p.SlotY()[0]);
                Assert.Throws<ObjectDisposedException>(() => row0.DrawSubset(0));

                int endline = p.Get<int>("endline");
                // At endline the slots hold the last nine lines, and a further frame leaves their
                // heights as they are, so scrolling stops at the end.
                Run(p, () => p.Get<int>("currentLine") >= endline);
                Assert.Equal(endline, p.Get<int>("currentLine"));
                Assert.Equal(Enumerable.Range(endline - 8, 9), p.Slots().OrderBy(x => x));
                float[] top = p.SlotY();
                p.Call("updateScene");
                Assert.Equal(top, p.SlotY());

                // Down turns the direction. Once currentLine falls below endline, the slot at the
                // top height 4.5 holds line endline - 9.
                p.Key(Keys.Down);
                Run(p, () => p.Get<int>("currentLine") < endline);
                int wrapped = Array.IndexOf(p.SlotY(), 4.5f);
                Assert.Equal(endline - 1 - 8, p.Slots()[wrapped]);

                // While paused, a frame moves nothing. The second Space resumes with direction 1.
                p.Key(Keys.Space);
                float[] paused = p.SlotY();
                p.Call("updateScene");
                Assert.Equal(paused, p.SlotY());
                p.Key(Keys.Space);
                Assert.Equal(1, p.Get<int>("direction"));

                Run(p, () => p.Get<int>("currentLine") == 8);
                Assert.Equal(Enumerable.Range(0, 9), p.Slots().OrderBy(x => x));
                float[] bottom = p.SlotY();
                p.Call("updateScene");
                Assert.Equal(bottom, p.SlotY());
            }
        }

        [Fact]
        public void AlignmentRebuildsTheVisibleRows()
        {
            using (Prompt p = Loaded())
            {
                // Paging first puts text on screen, so the test can check that the alignment keys
                // keep each slot's line.
                p.Key(Keys.X);
                int[] slots = p.Slots();
                p.Key(Keys.C);
                // C swaps in the centred array itself, not a copy. "row 1" is 5 characters in a
                // 20-wide row, so (20 - 5) / 2 gives 7 leading spaces.
                Assert.Same(p.Get<string[]>("textLineC"), p.Get<string[]>("textLine"));
                Assert.Equal("       row 1", p.Row(8));
                p.Key(Keys.R);
                Assert.Equal("row 1".PadLeft(20), p.Row(8));
                p.Key(Keys.L);
                Assert.Equal("row 1", p.Row(8));
                Assert.Equal(slots, p.Slots());
            }
        }

        [Fact]
        public void PageJumpsStayInsideTheScript()
        {
            using (Prompt p = Loaded())
            {
                p.Key(Keys.X);
                Assert.Equal(1, p.Get<int>("scrollVal"));
                Assert.Equal(Enumerable.Range(8, 9), p.Slots());
                Assert.Equal(16, p.Get<int>("currentLine"));
                Assert.Equal(new float[] { 4.5f, 3.5f, 2.5f, 1.5f, 0.5f, -0.5f, -1.5f, -2.5f, -3.5f }, p.SlotY());
                for (int i = 0; i < 10; i++)
                    p.Key(Keys.X);
                // Extra X presses stop at endline / 8 - 1, and extra Z presses stop at 0.
                Assert.Equal(p.Get<int>("endline") / 8 - 1, p.Get<int>("scrollVal"));
                for (int i = 0; i < 10; i++)
                    p.Key(Keys.Z);
                Assert.Equal(0, p.Get<int>("scrollVal"));
                Assert.Equal(Enumerable.Range(0, 9), p.Slots());
            }
        }

        [Fact]
        public void MirrorFlipsThePromptScreen()
        {
            using (Prompt p = Loaded())
            {
                string normal = p.Form.Text;
                // F sets flip to 1 and changes Normal to Mirror in the title. A second F brings
                // the title back.
                p.Key(Keys.F);
                Assert.Equal(1, p.Get<int>("flip"));
                Assert.Equal(normal.Replace("Normal", "Mirror"), p.Form.Text);
                p.Key(Keys.F);
                Assert.Equal(normal, p.Form.Text);
            }
        }

        [Fact]
        public void InvertSwapsTextAndBackground()
        {
            using (Prompt p = Loaded())
            {
                // Invert -1 gives a white background and a red component of 0 in the text's
                // diffuse colour. Pressing again restores black and 255.
                p.Key(Keys.I);
                Assert.Equal(-1, p.Get<int>("invert"));
                Assert.Equal(System.Drawing.Color.White, p.Get<System.Drawing.Color>("backColor"));
                Assert.Equal(0, p.Get<Microsoft.DirectX.Direct3D.Material>("textMaterial").DiffuseColor.Red);
                p.Key(Keys.I);
                Assert.Equal(System.Drawing.Color.Black, p.Get<System.Drawing.Color>("backColor"));
                Assert.Equal(255, p.Get<Microsoft.DirectX.Direct3D.Material>("textMaterial").DiffuseColor.Red);
            }
        }

        [Fact]
        public void HelpWindowAndOnTop()
        {
            using (Prompt p = new Prompt())
            {
                Form help = p.Get<Form>("helpWindow");
                // H moves ontop from 1 to 0 and back, and does not show the help window.
                p.Key(Keys.H);
                Assert.Equal(0, p.Get<int>("ontop"));
                Assert.False(help.Visible);
                p.Key(Keys.H);
                Assert.Equal(1, p.Get<int>("ontop"));

                // When shown, the help window sits against the right edge of the control window.
                p.Key(Keys.F1);
                Assert.True(help.Visible);
                Assert.Equal(p.Form.Location.X + p.Form.Width, help.Left);
                p.Key(Keys.F1);
                Assert.False(help.Visible);

                // Moving the control window to (50, 60) brings the help window along, to its right
                // edge and at the same top.
                p.Form.Location = new System.Drawing.Point(50, 60);
                Assert.True(help.Visible);
                Assert.Equal(50 + p.Form.Width, help.Left);
                Assert.Equal(p.Form.Top, help.Top);
            }
        }

        [Fact]
        public void CtrlQGoesBackToTheStart()
        {
            using (Prompt p = Loaded())
            {
                p.Key(Keys.X);
                string title = p.Form.Text;
                p.Key(Keys.Control | Keys.Q);
                Assert.Equal(Enumerable.Range(0, 9), p.Slots());
                Assert.Equal(8, p.Get<int>("currentLine"));
                Assert.Equal(title, p.Form.Text);
                p.Key(Keys.X);
                Assert.Equal(Enumerable.Range(8, 9), p.Slots());
            }
        }

        [Fact]
        public void DeviceResetRebuildsTheScreens()
        {
            using (Prompt p = Loaded())
            {
                // Raised as Direct3D raises it once the device is reset.
                Device first = p.Get<Device>("d3dDevice");
                SwapChain chain = p.Get<SwapChain>("view2Swap");
                // The handler list is read from the event's backing field and invoked directly.
                // Afterwards the device and the second view's swap chain must both be new objects.
                EventHandler reset = (EventHandler)typeof(Device).GetField("DeviceReset", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(first);
                reset(first, EventArgs.Empty);
                Assert.NotSame(first, p.Get<Device>("d3dDevice"));
                Assert.NotSame(chain, p.Get<SwapChain>("view2Swap"));

                // Console output is captured around Render, so any message Render prints fails the
                // test.
                TextWriter console = Console.Out;
                StringWriter log = new StringWriter();
                Console.SetOut(log);
                p.Call("Render");
                Console.SetOut(console);
                Assert.Equal("", log.ToString());
            }
        }

        [Fact]
        public void CtrlDigitMovesThePromptScreen()
        {
            using (Prompt p = new Prompt())
            {
                // Maximizing is the window manager's part; the test has none, so it checks what
                // DPFORM asked for before that.
                p.Key(Keys.Control | Keys.D2);
                Assert.Equal(Screen.PrimaryScreen.Bounds.Width + 1, p.Screen2.Left);
                Assert.False(p.Screen2.ControlBox);
                p.Key(Keys.Control | Keys.D1);
                Assert.Equal(0, p.Screen2.Left);
            }
        }

        [Fact]
        public void PromptScreenKeysWorkAndEscQuits()
        {
            using (Prompt p = Loaded())
            {
                // Keys sent to the prompt screen page just as they do on the control window. Esc
                // passes if the form is either disposed or hidden.
                p.Screen2Key(Keys.X);
                Assert.Equal(1, p.Get<int>("scrollVal"));
                p.Screen2Key(Keys.Escape);
                Assert.True(p.Form.IsDisposed || !p.Form.Visible);
            }
            using (Prompt p = new Prompt())
            {
                p.Key(Keys.Escape);
                Assert.True(p.Form.IsDisposed || !p.Form.Visible);
            }
        }

        [Fact]
        public void KeysBeforeAFileAreIgnored()
        {
            using (Prompt p = new Prompt())
            {
                // With no file loaded, every listed key leaves its start value unchanged:
                // direction -1, scroll 0, scrollVal 1, flip -1, invert 1, no textLine, and the
                // default title.
                foreach (Keys k in new[] { Keys.Up, Keys.Down, Keys.Space, Keys.Right, Keys.L, Keys.C, Keys.R, Keys.Z, Keys.X, Keys.F, Keys.I, Keys.Control | Keys.Q })
                    p.Key(k);
                Assert.Equal(-1, p.Get<int>("direction"));
                Assert.Equal(0f, p.Get<float>("scroll"));
                Assert.Equal(1, p.Get<int>("scrollVal"));
                Assert.Equal(-1, p.Get<int>("flip"));
                Assert.Equal(1, p.Get<int>("invert"));
                Assert.Null(p.Get<string[]>("textLine"));
                Assert.Equal("Direct Prompt | f1 = help", p.Form.Text);
            }
        }
    }
}
