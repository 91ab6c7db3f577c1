using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alnotor.CompactForms;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using Xunit;

namespace WHClient.Tests
{
    /// <summary>
    /// Runs the program's own Start.Main on a thread of its own and drives its screens.
    /// </summary>
    public class App
    {
        public static readonly string Folder = PathConfiguration.MainPath;
        public static readonly string Settings = File.ReadAllText(Path.Combine(Folder, "WHClient.exe.config"));
        public const string OneUser = "<Environment><Group><DocumentType Name='Приход'/><User Id='1' Name='Кладовщик' Password=''><Warehouse Name='Основной'/></User></Group></Environment>";

        private readonly Thread thread;

        public App(string environment, params string[] args)
        {
            Reset();
            Write("Environment.xml", environment);
            thread = new Thread(() => typeof(Start).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }));
            thread.Start();
        }

        /// <summary>
        /// Forgets what an earlier run left in the program's static state and files.
        /// </summary>
        public static void Reset()
        {
            typeof(FormStack).GetField("Closed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            FormStack.Session.Clear();
            MainApp.Debugger = null;
            Write("WHClient.exe.config", Settings);
            File.Delete(Path.Combine(Folder, "errors.log"));
        }

        public static void Write(string name, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, name)));
            File.WriteAllText(Path.Combine(Folder, name), text);
        }

        public static string ErrorsLog
        {
            get { return File.ReadAllText(Path.Combine(Folder, "errors.log")); }
        }

        /// <summary>
        /// The visible form of that type that shows the text, once it is there.
        /// </summary>
        public static T WaitFor<T>(string text) where T : Form
        {
            for (int i = 0; i < 200; i++)
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    if (form is T && form.Visible && (bool)form.Invoke(new Func<bool>(() => Shows(form, text))))
                        return (T)form;
                Thread.Sleep(50);
            }
            throw new TimeoutException(typeof(T).Name + ": " + text);
        }

        private static bool Shows(Form form, string text)
        {
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return form.Text.Contains(text) || Controls(form).Any(c => c.Text.Contains(text) || c is ListBox && ((ListBox)c).Items.Cast<object>().Any(o => o.ToString().Contains(text)))
                || message != null && ((string)message.GetValue(form)).Contains(text);
        }

        /// <summary>
        /// Presses the button of that text on the form that shows it.
        /// </summary>
        public static void Click(string text)
        {
            Form form = WaitFor<Form>(text);
            form.Invoke(new MethodInvoker(() => Controls(form).OfType<Button>().First(b => b.Text == text).PerformClick()));
        }

        /// <summary>
        /// Fills the form's text boxes in order.
        /// </summary>
        public static void Type(Form form, params string[] texts)
        {
            form.Invoke(new MethodInvoker(() =>
            {
                TextBox[] boxes = Controls(form).OfType<TextBox>().ToArray();
                for (int i = 0; i < texts.Length; i++)
                    boxes[i].Text = texts[i];
            }));
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control inner in Controls(control))
                    yield return inner;
            }
        }

        /// <summary>
        /// Waits until Start.Main has returned.
        /// </summary>
        public void WaitExit()
        {
            Assert.True(thread.Join(10000), "the program did not end");
        }
    }
}
