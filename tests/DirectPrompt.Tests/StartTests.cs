using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Windows Forms on Mono runs every window of a test on the thread that made it, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DirectPrompt.Tests
{
    /// <summary>
    /// Starts DPFORM as Main does and drives it through its own key handlers. Private members are
    /// reached by reflection.
    /// </summary>
    public sealed class Prompt : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public readonly DPFORM Form = new DPFORM();
        public readonly Form Screen2 = new Form();

        public Prompt()
        {
            Screen2.Visible = true;
            Form.Width = 320;
            Form.Height = 240;
            Form.Show();
            Call("setWindow2", Screen2);
            Call("Init");
        }

        public object Call(string method, params object[] args)
        {
            return typeof(DPFORM).GetMethod(method, Members).Invoke(Form, args);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(DPFORM).GetField(field, Members).GetValue(Form);
        }

        public void Key(Keys keys)
        {
            Call("OnKeyDown", new KeyEventArgs(keys));
        }

        public void Screen2Key(Keys keys)
        {
            Call("screen2_KeyDown", Screen2, new KeyEventArgs(keys));
        }

        public int[] Slots()
        {
            return Enumerable.Range(0, 9).Select(i => Get<int>("line" + i)).ToArray();
        }

        public float[] SlotY()
        {
            return Enumerable.Range(0, 9).Select(i => Get<Microsoft.DirectX.Matrix>("object" + i).M42).ToArray();
        }

        public string Row(int i)
        {
            return Get<string[]>("textLine")[i];
        }

        /// <summary>
        /// Presses O and answers the file dialog as a user would: the path typed into the file
        /// name box and Open clicked, or Cancel clicked when path is null.
        /// </summary>
        public void Open(string path)
        {
            Timer answer = new Timer();
            answer.Interval = 100;
            answer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == "Text File Select");
                if (dialog == null)
                    return;
                answer.Stop();
                if (path != null)
                    Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                string button = path != null ? "Open" : "Cancel";
                Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            };
            answer.Start();
            Key(Keys.O);
            answer.Dispose();
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Controls(c))
                    yield return child;
            }
        }

        public void Dispose()
        {
            Form.Close();
            Screen2.Close();
            Form.Dispose();
            Screen2.Dispose();
        }
    }

    public class StartTests
    {
        [Fact]
        public void StartShowsSplashInDemoMode()
        {
            using (Prompt p = new Prompt())
            {
                Assert.Equal("Direct Prompt | f1 = help", p.Form.Text);
                Assert.Equal(0, p.Get<int>("valid"));
                Assert.Equal(new float[] { 0, -1, -2, -3 }, p.SlotY().Take(4));
                for (int i = 0; i < 9; i++)
                    Assert.Equal(i < 4, p.Get<Microsoft.DirectX.Direct3D.Mesh>("mesh3DText" + i) != null);
            }
        }
    }
}
