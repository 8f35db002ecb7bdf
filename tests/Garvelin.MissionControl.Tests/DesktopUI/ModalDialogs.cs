using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    /// <summary>
    /// Plays the user in the modal dialogs a form opens: a timer on the test's thread (it ticks
    /// inside the dialogs' message loops) hands each open form to the next step until one takes
    /// it; a step acts on its dialog (and closes it) and returns true.
    /// </summary>
    internal sealed class ModalDialogs : IDisposable
    {
        private readonly Queue<Func<Form, bool>> _steps;
        private readonly Timer _timer = new Timer { Interval = 50 };

        public ModalDialogs(params Func<Form, bool>[] steps)
        {
            _steps = new Queue<Func<Form, bool>>(steps);
            _timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (_steps.Count > 0 && form.Visible && _steps.Peek()(form))
                    {
                        _steps.Dequeue();
                        break;
                    }
                }
            };
            _timer.Start();
        }

        public bool AllDone
        {
            get { return _steps.Count == 0; }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        /// <summary>
        /// The controls of a form, all levels down.
        /// </summary>
        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return AllControls(parent).OfType<T>().First(c => c.Name == name);
        }
    }
}
