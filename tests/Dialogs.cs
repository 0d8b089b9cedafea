using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvsaLia.Tests
{
    /// <summary>
    /// Drives modal dialogs the way a user does: a WinForms timer, started before the call, hands
    /// the newest open form to each step in turn until the step says it is done. A step that throws,
    /// or a dialog left open too long, closes the form and the error is thrown by Dispose.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Queue<Func<Form, bool>> steps;
        private readonly Timer timer = new Timer { Interval = 100 };
        private readonly DateTime deadline = DateTime.Now.AddSeconds(30);
        private Exception error;

        public Dialogs(params Func<Form, bool>[] steps)
        {
            this.steps = new Queue<Func<Form, bool>>(steps);
            timer.Tick += OnTick;
            timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (Application.OpenForms.Count == 0)
                return;
            Form form = Application.OpenForms[Application.OpenForms.Count - 1];
            timer.Stop();
            try
            {
                if (DateTime.Now > deadline)
                    throw new Exception("Dialog left open: " + form.Text);
                if (steps.Count > 0 && steps.Peek()(form))
                    steps.Dequeue();
            }
            catch (Exception ex)
            {
                error = error ?? ex;
                form.Close();
            }
            timer.Start();
        }

        /// <summary>A step that waits for a form of type T.</summary>
        public static Func<Form, bool> On<T>(Func<T, bool> step) where T : Form
        {
            return form => form is T && step((T)form);
        }

        /// <summary>A step that waits for a message box and hands on its text.</summary>
        public static Func<Form, bool> OnMessage(Func<Form, string, bool> step)
        {
            return form =>
            {
                string text = MessageText(form);
                return text != null && step(form, text);
            };
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static bool Click(Form form, string buttonText)
        {
            Button button = AllControls(form).OfType<Button>()
                .FirstOrDefault(b => b.Text == buttonText && b.Visible && b.Enabled);
            if (button == null)
                return false;
            button.PerformClick();
            return true;
        }

        /// <summary>The text of an open message box (Mono keeps it in a private field).</summary>
        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? null : (string)field.GetValue(form);
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                    yield return child;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            if (error != null)
                throw error;
            if (steps.Count > 0)
                throw new Exception(steps.Count + " dialog step(s) never ran");
        }
    }
}
