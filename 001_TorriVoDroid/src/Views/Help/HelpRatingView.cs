/*
 * Shows a help screen about ratings: a caption bound to the view model's Text, then one row for
 * each level from 0 to VerbFormHealth.kMax, built in code. Each row has four images chosen from
 * the level, plus a caption taken once from ViewModel.Intervals. Every text and image color is
 * bound to the theme. All bindings, including those made in the loop, take effect together when
 * Apply runs, and the Up button pops the back stack.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using TorriVo.Droid.Bindings;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using System.Collections.Generic;

namespace TorriVo.Droid.Views.Help
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class HelpRatingView : MvxFragment<HelpRatingViewModel>
    {
        protected ActionBar ActionBar => ((AppCompatActivity)Activity).SupportActionBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var rootView = this.BindingInflate(Resource.Layout.ratingview, null);
            
            // Needed for OnOptionsItemSelected to receive the Up button.
            HasOptionsMenu = true;

            // get references to all controls that we will be data-binding
            var llOuter = rootView.FindViewById<LinearLayout>(Resource.Id.llOuter);
            var textView = rootView.FindViewById<TextView>(Resource.Id.caption);

            var bindings = this.CreateBindingSet<HelpRatingView, HelpRatingViewModel>();
            var colorConverter = new MvxNativeColorValueConverter();
            bindings.Bind(textView).To(vm => vm.Text);

            // Wraps a theme color into a ColorStateList, the type ImageTintList takes.
            var tintConverter = new ColorStateListValueConverter();
            bindings.Bind(rootView).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(colorConverter);
            bindings.Bind(textView).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(colorConverter);

            // add rendering for stars (boxes)
            for (var i = 0; i <= VerbFormHealth.kMax; i++)
            {
                // make our container 
                var itemView = LayoutInflater.From(this.Context).Inflate(Resource.Layout.rating_item, llOuter, false);
                // Inflated with attachToRoot false so its layout params come from llOuter, then
                // added explicitly.
                llOuter.AddView(itemView);
                var imageViews = new List<ImageView>
                {
                    itemView.FindViewById<ImageView>(Resource.Id.img_1),
                    itemView.FindViewById<ImageView>(Resource.Id.img_2),
                    itemView.FindViewById<ImageView>(Resource.Id.img_3),
                    itemView.FindViewById<ImageView>(Resource.Id.img_4),
                };
                // fill it with image views
                for (var j = 0; j < imageViews.Count; j++)
                {
                    var imageView = imageViews[j];
                    // count runs from 1 to kMax + 1, and each image stands for two steps of it;
                    // for count 3 the four images are block, triangle, square, square.
                    var count = i + 1;
                    // Images wholly past count get square, the image whose second step equals
                    // count gets triangle, and the rest get block.
                    if (j * 2 >= count)
                    {
                        imageView.SetImageResource(Resource.Drawable.square);
                    }
                    else if ((j * 2 + 1) == count)
                    {
                        imageView.SetImageResource(Resource.Drawable.triangle);
                    }
                    else
                    {
                        imageView.SetImageResource(Resource.Drawable.block);
                    }

                    // Every image's tint follows Theme.SecondaryText.
                    bindings.Bind(imageView).For(v => v.ImageTintList).To(vm => vm.Theme.SecondaryText).WithConversion(tintConverter);
                }

                var caption = itemView.FindViewById<TextView>(Resource.Id.caption);
                // Set once, not bound; Intervals must hold at least kMax + 1 entries or this index
                // throws.
                caption.Text = $" — {ViewModel.Intervals[i]}";

                bindings.Bind(caption).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(colorConverter);
            }

            // Applied after the loop so that the per-row bindings are included.
            bindings.Apply();

            return rootView;
        }
        
        public override void OnStart()
        {
            base.OnStart();
            // The title is set from ScreenTitle on every start.
            ActionBar.Title = ViewModel.ScreenTitle;
        }
        
        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // handle the click on the up button
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up returns to the previous fragment by popping the back stack.
                Activity.SupportFragmentManager.PopBackStack();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
