using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Seltezo.Tests
{
    /// <summary>
    /// Drives forms as a user would: waits while the UI thread handles its messages, and answers a
    /// modal dialog once it shows.
    /// </summary>
    internal static class Ui
    {
        public static void Until(Func<bool> p_condition)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!p_condition())
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(15), "The form did not get there in time.");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs the action on the first visible open form of the given type name or title once it
        /// shows. Stopping the returned timer gives up waiting.
        /// </summary>
        public static System.Windows.Forms.Timer WhenShown(string p_typeNameOrTitle, Action<Form> p_action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (p_sender, p_args) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(p_form => (p_form.GetType().Name == p_typeNameOrTitle || p_form.Text == p_typeNameOrTitle) && p_form.Visible);
                if (form != null)
                {
                    timer.Stop();
                    p_action(form);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Clicks the button of a message box that reads the given text.
        /// </summary>
        public static System.Windows.Forms.Timer AnswerMessageBox(string p_button)
        {
            return WhenShown("MessageBoxForm", p_form => p_form.Controls.OfType<Button>().First(p_candidate => p_candidate.Text.Replace("&", "") == p_button).PerformClick());
        }

        /// <summary>
        /// A control the form keeps to itself.
        /// </summary>
        public static T Control<T>(Form p_form, string p_name)
        {
            return (T)p_form.GetType().GetField(p_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(p_form);
        }
    }
}
