// Stand-in for AndroidX Fragment: fragments, dialog fragments and the fragment manager, which runs
// transactions (run to completion, in commit order), the back stack and the fragment lifecycle in
// Android's order, never past its activity's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal const int InitialState = 0, CreatedState = 1, ViewCreatedState = 2, StartedState = 3, ResumedState = 4;
        private bool _hasOptionsMenu;

        internal int State { get; set; }
        internal int ContainerId { get; set; }

        public AppCompatActivity Activity { get; private set; }
        public Context Context => Activity;
        public Resources Resources => Activity.Resources;
        public View View { get; private set; }
        public FragmentManager ParentFragmentManager { get; internal set; }
        public string Tag { get; internal set; }

        [Obsolete("deprecated")]
        public bool HasOptionsMenu
        {
            get => _hasOptionsMenu;
            set
            {
                _hasOptionsMenu = value;
                Activity?.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Kept by a configuration change instead of made anew; this device makes no such change.
        /// </summary>
        [Obsolete("deprecated")]
        public bool RetainInstance { set { } }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }

        [Obsolete("deprecated")] public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        [Obsolete("deprecated")] public virtual void OnDestroyOptionsMenu() { }
        [Obsolete("deprecated")] public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        internal void Attach(AppCompatActivity activity) => Activity = activity;

        /// <summary>
        /// The fragment's view goes into its container in the activity's views.
        /// </summary>
        internal virtual void PerformCreateView()
        {
            // An id with no such view here gives a null container, so the view is made but shown
            // nowhere, unlike AndroidX, which throws when it finds no view for the container id.
            var container = ContainerId != 0 ? Activity.FindViewById<ViewGroup>(ContainerId) : null;
            View = OnCreateView(LayoutInflater.From(Activity), container, null);
            if (View == null)
                return;
            container?.AddView(View);
        }

        internal virtual void PerformStart() => OnStart();

        internal virtual void PerformDestroyView()
        {
            OnDestroyView();
            View?.Parent?.RemoveView(View);
            View = null;
        }

        internal void PerformDestroy() => Activity = null;
    }

    /// <summary>
    /// Its dialog is created with its view and shown when it starts; closing the dialog removes the
    /// fragment.
    /// </summary>
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public void Dismiss() => ParentFragmentManager.BeginTransaction().Remove(this).Commit();

        internal override void PerformCreateView()
        {
            base.PerformCreateView();
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += OnDialogDismissed;
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            Dialog.Show();
        }

        internal override void PerformDestroyView()
        {
            Dialog.DismissEvent -= OnDialogDismissed;
            Dialog.Dismiss();
            Dialog = null;
            base.PerformDestroyView();
        }

        private void OnDialogDismissed(object sender, EventArgs e) => Dismiss();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        internal List<Op> Ops { get; } = new List<Op>();

        internal bool IsAddedToBackStack { get; private set; }

        internal string Name { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag) => AddOp(OpKind.Add, 0, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => AddOp(OpKind.Replace, containerViewId, fragment, tag);

        public FragmentTransaction Remove(Fragment fragment) => AddOp(OpKind.Remove, fragment.ContainerId, fragment, fragment.Tag);

        public FragmentTransaction AddToBackStack(string name)
        {
            IsAddedToBackStack = true;
            Name = name;
            return this;
        }

        public int Commit()
        {
            // The transaction runs at once here when no other is running, unlike AndroidX, where
            // commit only schedules it to run later on the main thread.
            _manager.Enqueue(() => _manager.Execute(this));
            // Always 0 in this stub, unlike AndroidX, which gives the back stack entry's
            // identifier when AddToBackStack was called and a negative number otherwise.
            return 0;
        }

        private FragmentTransaction AddOp(OpKind kind, int containerId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            Ops.Add(new Op { Kind = kind, ContainerId = containerId, Fragment = fragment });
            return this;
        }

        internal enum OpKind { Add, Replace, Remove }

        internal class Op
        {
            public OpKind Kind;
            public int ContainerId;
            public Fragment Fragment;

            /// <summary>
            /// The fragments a replace took out of the container, put back when it is popped.
            /// </summary>
            public List<Fragment> Removed = new List<Fragment>();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly AppCompatActivity _activity;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly Queue<Action> _pending = new Queue<Action>();
        private bool _executing;
        private int _state;

        internal FragmentManager(AppCompatActivity activity) => _activity = activity;

        public event EventHandler<BackStackChangeStartedEventArgs> BackStackChangeStarted;

        public int BackStackEntryCount => _backStack.Count;

        /// <summary>
        /// The added fragments, in the order they were added.
        /// </summary>
        public IList<Fragment> Fragments => _added.ToList();

        internal List<Fragment> MenuFragments => _added.Where(fragment => fragment.HasOptionsMenu).ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public void PopBackStack() => Enqueue(Pop);

        /// <summary>
        /// Pops every entry above the last one added with the name, and that one too when inclusive.
        /// </summary>
        public void PopBackStack(string name, int flags) => Enqueue(() =>
        {
            var index = _backStack.FindLastIndex(transaction => transaction.Name == name);
            if (index < 0)
                return;
            for (var count = _backStack.Count - index - ((flags & PopBackStackInclusive) != 0 ? 0 : 1); count > 0; count--)
                Pop();
        });

        /// <summary>
        /// Transactions committed while one runs (from a lifecycle call) wait until it is done.
        /// </summary>
        internal void Enqueue(Action action)
        {
            _pending.Enqueue(action);
            if (_executing)
                return;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                    _pending.Dequeue()();
            }
            finally
            {
                _executing = false;
            }
        }

        internal void DispatchState(int state)
        {
            _state = state;
            Enqueue(() => _added.ToList().ForEach(fragment => MoveTo(fragment, _state)));
        }

        internal void Execute(FragmentTransaction transaction)
        {
            var leaving = new List<Fragment>();
            foreach (var op in transaction.Ops)
            {
                if (op.Kind == FragmentTransaction.OpKind.Replace)
                    op.Removed.AddRange(_added.Where(fragment => fragment.ContainerId == op.ContainerId));
                leaving.AddRange(op.Kind == FragmentTransaction.OpKind.Remove ? new List<Fragment> { op.Fragment } : op.Removed);
                _added.RemoveAll(leaving.Contains);
                if (op.Kind != FragmentTransaction.OpKind.Remove)
                {
                    op.Fragment.ContainerId = op.ContainerId;
                    _added.Add(op.Fragment);
                }
            }
            if (transaction.IsAddedToBackStack)
            {
                _backStack.Add(transaction);
                RaiseBackStackChangeStarted(transaction, false);
            }
            // Fragments kept on the back stack only lose their views.
            leaving.ForEach(fragment => MoveTo(fragment, transaction.IsAddedToBackStack ? Fragment.CreatedState : Fragment.InitialState));
            transaction.Ops.Where(op => op.Kind != FragmentTransaction.OpKind.Remove).ToList().ForEach(op => MoveTo(op.Fragment, _state));
            _activity.InvalidateOptionsMenu();
        }

        private void Pop()
        {
            if (_backStack.Count == 0)
                return;
            var transaction = _backStack[^1];
            _backStack.RemoveAt(_backStack.Count - 1);
            RaiseBackStackChangeStarted(transaction, true);
            foreach (var op in Enumerable.Reverse(transaction.Ops))
            {
                var entering = op.Kind == FragmentTransaction.OpKind.Remove ? new List<Fragment> { op.Fragment } : op.Removed;
                if (op.Kind != FragmentTransaction.OpKind.Remove)
                {
                    _added.Remove(op.Fragment);
                    MoveTo(op.Fragment, Fragment.InitialState);
                }
                _added.AddRange(entering);
                entering.ForEach(fragment => MoveTo(fragment, _state));
            }
            _activity.InvalidateOptionsMenu();
        }

        private void RaiseBackStackChangeStarted(FragmentTransaction transaction, bool pop)
        {
            foreach (var op in transaction.Ops)
            {
                foreach (var fragment in op.Removed.Prepend(op.Fragment))
                    BackStackChangeStarted?.Invoke(this, new BackStackChangeStartedEventArgs(fragment, pop));
            }
        }

        private void MoveTo(Fragment fragment, int state)
        {
            while (fragment.State < state)
            {
                switch (++fragment.State)
                {
                    case Fragment.CreatedState:
                        fragment.Attach(_activity);
                        fragment.ParentFragmentManager = this;
                        break;
                    case Fragment.ViewCreatedState: fragment.PerformCreateView(); break;
                    case Fragment.StartedState: fragment.PerformStart(); break;
                    case Fragment.ResumedState: fragment.OnResume(); break;
                }
            }
            while (fragment.State > state)
            {
                // Going down from started calls nothing and leaving the created state only clears
                // the activity, unlike AndroidX, which calls onStop there (a dialog fragment also
                // hides its dialog) and onDestroy and onDetach on the way out.
                switch (fragment.State--)
                {
                    case Fragment.ResumedState: fragment.OnPause(); break;
                    case Fragment.ViewCreatedState: fragment.PerformDestroyView(); break;
                    case Fragment.CreatedState: fragment.PerformDestroy(); break;
                }
            }
        }

        public class BackStackChangeStartedEventArgs : EventArgs
        {
            public BackStackChangeStartedEventArgs(Fragment fragment, bool pop)
            {
                Fragment = fragment;
                Pop = pop;
            }

            public Fragment Fragment { get; }

            public bool Pop { get; }
        }
    }
}
