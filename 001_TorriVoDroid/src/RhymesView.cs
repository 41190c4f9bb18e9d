/*
 * Inflates the rhymes layout for the root activity's content area, binds its text to the view
 * model's lines and its button to the next-line command and label, and ties each colour to the
 * theme so a change of theme recolours the screen. On each resume it also hides the hosting
 * activity's support action bar.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TorriVo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TorriVo.Droid
{
    /// <summary>
    /// The Rhymes tab: the lines of the current rhyme group shown so far, and a button for the
    /// next line. Like the other top-level tabs it shows no action bar.
    /// </summary>
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class RhymesView : MvxFragment<RhymesViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflated without a parent; the fragment manager attaches the returned view to its
            // container.
            var view = this.BindingInflate(Resource.Layout.view_rhymes, null);

            var lines = view.FindViewById<TextView>(Resource.Id.rhymeLines);
            var showNextButton = view.FindViewById<Button>(Resource.Id.showNextButton);

            var bindingSet = this.CreateBindingSet<RhymesView, RhymesViewModel>();
            bindingSet.Bind(lines).To(vm => vm.Text);
            bindingSet.Bind(showNextButton).To(vm => vm.ShowNextCommand);
            bindingSet.Bind(showNextButton).For(v => v.Text).To(vm => vm.ShowNextLabel);

            // One converter serves every colour binding below, turning the theme's
            // platform-neutral colours into Android colours.
            var converter = new MvxNativeColorValueConverter();
            bindingSet.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            bindingSet.Bind(lines).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(showNextButton).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Active).WithConversion(converter);
            bindingSet.Bind(showNextButton).For(v => v.BindTextColor()).To(vm => vm.Theme.TextOnActiveBackground).WithConversion(converter);
            // None of the bindings take effect until Apply, so it has to come after every Bind
            // above.
            bindingSet.Apply();

            return view;
        }

        public override void OnResume()
        {
            // This runs on every resume because the action bar belongs to the hosting activity,
            // not this fragment; the ?. skips an activity that has no action bar.
            base.OnResume();
            ((AppCompatActivity)Activity).SupportActionBar?.Hide();
        }
    }
}
