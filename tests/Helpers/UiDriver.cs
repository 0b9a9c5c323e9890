using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BRIDETOR.Tests.Helpers
{
    /// <summary>
    /// Runs code that opens windows on the STA thread of the tests' windows and meanwhile acts on every visible form through
    /// the test's handler, which runs on the form's own thread and answers true once it is done with it.
    /// </summary>
    public static class UiDriver
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread uiThread;

        /// <summary>
        /// Every run uses one STA thread, as Mono's WinForms marshals to the thread that first used it.
        /// </summary>
        public static void Run(Action action, Func<Form, bool> onForm, int timeoutMs = 60000)
        {
            if (uiThread == null)
            {
                uiThread = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
            }
            Exception error = null;
            var finished = new ManualResetEventSlim();
            queue.Add(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finished.Set();
            });

            var done = new HashSet<Form>();
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!finished.Wait(100))
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("The windows were not all handled; open: " +
                        string.Join(", ", OpenForms().Select(f => f.GetType().Name)));
                foreach (Form form in OpenForms())
                {
                    if (done.Contains(form) || !form.IsHandleCreated || !form.Visible)
                        continue;
                    try
                    {
                        if ((bool)form.Invoke(new Func<bool>(() => onForm(form))))
                            done.Add(form);
                    }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }
            }
            if (error != null)
                throw new Exception("The code under test failed", error);
        }

        private static List<Form> OpenForms()
        {
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }

        /// <summary>A form's private control or field, by its name.</summary>
        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>Clicks the named button when it is enabled; false while it is not.</summary>
        public static bool Click(Form form, string button)
        {
            var b = Get<Button>(form, button);
            if (!b.Enabled)
                return false;
            b.PerformClick();
            return true;
        }
    }
}
