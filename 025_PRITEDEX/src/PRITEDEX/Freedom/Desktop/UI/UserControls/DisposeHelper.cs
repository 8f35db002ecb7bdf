/*
 * A component that forwards its own disposal to a callback given at construction, passing the
 * disposing flag on after the base Component cleanup has run.
 */
using System;
using System.ComponentModel;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    internal class DisposeHelper : Component
    {
            private Action<bool> dispose_;

            internal DisposeHelper(Action<bool> disposeCallback)
            {
                this.dispose_ = disposeCallback;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                this.dispose_(disposing);
            }
    }
}
