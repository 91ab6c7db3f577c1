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

        public const string Users = "<Environment><Group><DocumentType Name='Приход'/>" +
            "<User Id='1' Name='Первый' Password='5ebe2294ecd0e0f08eab7690d2a6ee69'><Warehouse Name='Склад 1'/><Warehouse Name='Склад 2'/></User>" +
            "<User Id='2' Name='Второй' Password='5ebe2294ecd0e0f08eab7690d2a6ee69'/>" +
            "<User Id='3' Name='Третий' Password='dcdd1274f35ac5a8573e07b0582ad92c'><Warehouse Name='Склад 3'/></User></Group></Environment>";

        private readonly Thread thread;
        private Exception error;

        /// <summary>
        /// Starts the program with this Environment.xml (none where null) and command line.
        /// </summary>
        public App(string environment, params string[] args)
        {
            if (environment != null)
                Write("Environment.xml", environment);
            thread = new Thread(() =>
            {
                try
                {
                    typeof(Start).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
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
            typeof(PalletsBook).GetField("pallets", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Write("WHClient.exe.config", Settings);
            foreach (string name in new[] { "errors.log", "Environment.xml", "Pallets.xml" })
                File.Delete(Path.Combine(Folder, name));
            foreach (string name in new[] { "Documents", "Help", "Update" })
                if (Directory.Exists(Path.Combine(Folder, name)))
                    Directory.Delete(Path.Combine(Folder, name), true);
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
                try
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form is T && form.Visible && (bool)form.Invoke(new Func<bool>(() => Shows(form, text))))
                            return (T)form;
                }
                catch (InvalidOperationException)
                {
                    // a form opened or closed meanwhile
                }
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
        /// Presses the button of that text on the form that shows the other text (or the button).
        /// </summary>
        public static void Click(string button, string shown = null)
        {
            Form form = WaitFor<Form>(shown ?? button);
            form.BeginInvoke(new MethodInvoker(() => Controls(form).OfType<Button>().First(b => b.Text == button).PerformClick()));
        }

        /// <summary>
        /// A key pressed on the form.
        /// </summary>
        public static void Key(Form form, Keys key)
        {
            form.BeginInvoke(new MethodInvoker(() => form.GetType().GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) })));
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
        /// Closes the main window, where no screen is left to end the program.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < 100 && Application.OpenForms.Count > 2; i++)
                Thread.Sleep(50);
            Form main = Application.OpenForms.OfType<BaseForm>().First();
            main.BeginInvoke(new MethodInvoker(main.Close));
            if (!thread.Join(3000))
                thread.Abort(); // Mono sometimes keeps the loop of a hidden main form after a message box
            Assert.True(thread.Join(3000));
        }

        /// <summary>
        /// Waits until Start.Main has returned.
        /// </summary>
        public void WaitExit()
        {
            Assert.True(thread.Join(10000), "the program did not end");
            Assert.Null(error);
        }
    }
}
