// Stand-in for the maker's UI toolkit (Tizen.NUI): views with parents and children, focus, remote
// keys and timers. Nothing is drawn: a view prints itself as one line of text instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Threading;
using Tizen.NUI.BaseComponents;

namespace Tizen.NUI
{
    public class Key
    {
        public enum StateType { Down, Up }

        public StateType State { get; set; }
        public string KeyPressedName { get; set; }
    }

    public static class ParentOrigin
    {
        public static readonly Vector3 Center = new Vector3(0.5f, 0.5f, 0.5f);
    }

    public static class PivotPoint
    {
        public static readonly Vector3 Center = new Vector3(0.5f, 0.5f, 0.5f);
    }

    public class FocusManager
    {
        public static FocusManager Instance { get; } = new FocusManager();
        private View current;

        public View GetCurrentFocusView() => current;

        public void SetCurrentFocusView(View view) => current = view;

        /// <summary>
        /// Delivers a remote key press: first to the focused view, then to each parent in turn,
        /// until a KeyEvent handler returns true. Returns whether one did.
        /// </summary>
        public bool FeedKey(string keyName)
        {
            var args = new View.KeyEventArgs { Key = new Key { State = Key.StateType.Down, KeyPressedName = keyName } };
            for (View view = current; view != null; view = view.Parent)
            {
                if (view.EmitKeyEvent(args))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Ticks every interval after Start until Stop, or until a handler returns false. A tick is
    /// posted to the SynchronizationContext of the thread that started the timer, where there is
    /// one, else it runs on the timer's own thread. A tick queued before Stop does not run.
    /// </summary>
    public class Timer : IDisposable
    {
        private readonly object gate = new object();
        private readonly uint interval;
        private System.Threading.Timer clock;
        private int run;

        public Timer(uint milliSecond)
        {
            interval = milliSecond;
        }

        public event Func<object, EventArgs, bool> Tick;

        public void Start()
        {
            lock (gate)
            {
                Stop();
                int started = run;
                SynchronizationContext context = SynchronizationContext.Current;
                clock = new System.Threading.Timer(_ =>
                {
                    if (context == null) Fire(started); else context.Post(__ => Fire(started), null);
                }, null, interval, interval);
            }
        }

        private void Fire(int started)
        {
            lock (gate)
            {
                if (started == run && Tick?.Invoke(this, EventArgs.Empty) != true)
                {
                    Stop();
                }
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                run++;
                clock?.Dispose();
                clock = null;
            }
        }

        public void Dispose() => Stop();
    }
}

namespace Tizen.NUI.BaseComponents
{
    public class View : IDisposable
    {
        public class KeyEventArgs : EventArgs
        {
            public Key Key { get; set; }
        }

        public event Func<object, KeyEventArgs, bool> KeyEvent;

        public List<View> Children { get; } = new List<View>();
        public View Parent { get; private set; }
        public string Name { get; set; }
        public Vector3 ParentOrigin { get; set; }
        public Vector3 PivotPoint { get; set; }
        public bool PositionUsesPivotPoint { get; set; }
        public bool Focusable { get; set; }

        public void Add(View child)
        {
            child.Parent?.Remove(child);
            Children.Add(child);
            child.Parent = this;
        }

        public void Remove(View child)
        {
            if (Children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void Dispose()
        {
            Parent?.Remove(this);
            if (FocusManager.Instance.GetCurrentFocusView() == this)
            {
                FocusManager.Instance.SetCurrentFocusView(null);
            }
        }

        internal bool EmitKeyEvent(KeyEventArgs args)
        {
            foreach (Func<object, KeyEventArgs, bool> handler in KeyEvent?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                if (handler(this, args))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The screen of this stand-in: a line for this view, then its children indented.</summary>
        public void Print(TextWriter output, int depth = 0)
        {
            output.WriteLine(new string(' ', 2 * depth) + this);
            foreach (View child in Children)
            {
                child.Print(output, depth + 1);
            }
        }

        public override string ToString() => GetType().Name;
    }
}
