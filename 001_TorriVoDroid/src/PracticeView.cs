using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TorriVo.Core;
using TorriVo.Core.Models;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using Color = System.Drawing.Color;

namespace TorriVo.Droid
{
    /// <summary>
    /// The Practice tab: the daily goal's progress and a card with the verb, its tense and mood
    /// in their colours and the pronoun. In reveal mode a tap on the card shows the answer and a
    /// second tap (or a rate button) rates it; in typing mode the answer is typed into the card,
    /// its letters coloured as they come, and Done or a rate button moves on. Like the other
    /// top-level tabs it shows no action bar.
    /// </summary>
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class PracticeView : MvxFragment<PracticeViewModel>
    {
        // Typed letters: right, right but for the accent, wrong; also the rate buttons' colours.
        private static readonly Color Green = Color.FromArgb(52, 199, 89);
        private static readonly Color Yellow = Color.FromArgb(255, 204, 0);
        private static readonly Color Red = Color.FromArgb(255, 59, 48);

        private View _card;
        private ProgressBar _progressBar;
        private TextView _answer;
        private EditText _answerInput;
        private ImageButton _hintButton;
        private ImageButton _incorrectButton;
        private ImageButton _correctButton;

        /// <summary>
        /// The colour spans this view put on the typed answer. Only these are taken off on the
        /// next keystroke, so the keyboard's own spans stay in place.
        /// </summary>
        private readonly List<ForegroundColorSpan> _answerSpans = new List<ForegroundColorSpan>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_practice, null);

            _card = view.FindViewById(Resource.Id.card);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            _answer = view.FindViewById<TextView>(Resource.Id.answer);
            _answerInput = view.FindViewById<EditText>(Resource.Id.answerInput);
            _hintButton = view.FindViewById<ImageButton>(Resource.Id.hintButton);
            _incorrectButton = view.FindViewById<ImageButton>(Resource.Id.incorrectButton);
            _correctButton = view.FindViewById<ImageButton>(Resource.Id.correctButton);
            var progressName = view.FindViewById<TextView>(Resource.Id.progressName);
            var progressText = view.FindViewById<TextView>(Resource.Id.progressText);
            var verbName = view.FindViewById<TextView>(Resource.Id.verbName);
            var verbTranslation = view.FindViewById<TextView>(Resource.Id.verbTranslation);
            var tenseName = view.FindViewById<TextView>(Resource.Id.tenseName);
            var moodName = view.FindViewById<TextView>(Resource.Id.moodName);
            var pronoun = view.FindViewById<TextView>(Resource.Id.pronoun);
            var tapHint = view.FindViewById<TextView>(Resource.Id.tapHint);
            var rateHint = view.FindViewById<TextView>(Resource.Id.rateHint);

            var bindingSet = this.CreateBindingSet<PracticeView, PracticeViewModel>();
            bindingSet.Bind(progressName).To(vm => vm.ProgressName);
            bindingSet.Bind(progressText).To(vm => vm.ProgressText);
            bindingSet.Bind(verbName).To(vm => vm.VerbName);
            bindingSet.Bind(verbTranslation).To(vm => vm.VerbTranslation);
            bindingSet.Bind(tenseName).To(vm => vm.TenseName);
            bindingSet.Bind(moodName).To(vm => vm.MoodName);
            bindingSet.Bind(pronoun).To(vm => vm.Pronoun);
            bindingSet.Bind(_answer).To(vm => vm.Answer);
            bindingSet.Bind(tapHint).To(vm => vm.TapHint);
            bindingSet.Bind(rateHint).To(vm => vm.RateHint);
            // The view model rates only in reveal mode: the first tap shows the answer, the next
            // one rates it correct.
            bindingSet.Bind(_card).To(vm => vm.RateCorrectCommand);
            bindingSet.Bind(view.FindViewById<ImageButton>(Resource.Id.historyButton)).To(vm => vm.ShowHistoryCommand);
            bindingSet.Bind(view.FindViewById<ImageButton>(Resource.Id.profileButton)).To(vm => vm.ShowVerbProfileCommand);
            bindingSet.Bind(view.FindViewById<ImageButton>(Resource.Id.pronounceButton)).To(vm => vm.PronounceCommand);

            var converter = new MvxNativeColorValueConverter();
            bindingSet.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.FooterHeaderBackground).WithConversion(converter);
            bindingSet.Bind(tenseName).For(v => v.BindTextColor()).To(vm => vm.TenseTextColor).WithConversion(converter);
            bindingSet.Bind(tenseName).For(v => v.BindBackgroundColor()).To(vm => vm.TenseBackgroundColor).WithConversion(converter);
            bindingSet.Bind(moodName).For(v => v.BindTextColor()).To(vm => vm.MoodTextColor).WithConversion(converter);
            bindingSet.Bind(moodName).For(v => v.BindBackgroundColor()).To(vm => vm.MoodBackgroundColor).WithConversion(converter);
            foreach (var label in new[] { progressName, progressText, verbName, pronoun, _answer, _answerInput })
            {
                bindingSet.Bind(label).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            }
            foreach (var label in new[] { verbTranslation, tapHint, rateHint })
            {
                bindingSet.Bind(label).For(v => v.BindTextColor()).To(vm => vm.Theme.SecondaryText).WithConversion(converter);
            }
            bindingSet.Apply();

            // These handlers live on this view's own widgets, so they go with the view.
            _incorrectButton.Click += (sender, e) => Rate(false);
            _correctButton.Click += (sender, e) => Rate(true);
            _hintButton.Click += (sender, e) =>
            {
                _answerInput.Text = ViewModel.GetTypingHint(_answerInput.Text);
                _answerInput.SetSelection(_answerInput.Text.Length);
            };
            _answerInput.AfterTextChanged += OnAnswerInputAfterTextChanged;
            // Done judges the typed answer itself; with rating off it moves on without a verdict.
            _answerInput.EditorAction += (sender, e) =>
                RateTypedAnswer(ViewModel.RateAnswers ? ViewModel.TypedAnswerIsCorrect(_answerInput.Text) : (bool?)null);

            ViewModel.PropertyChanged += OnPropertyChanged;
            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;
            ViewModel.AlertInteraction.Requested += OnAlertInteractionRequested;
            ViewModel.YesNoDialogInteraction.Requested += OnYesNoDialogInteractionRequested;
            ViewModel.TwoOptionsDialogInteraction.Requested += OnTwoOptionsDialogInteractionRequested;

            UpdateShapes();
            UpdateState();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            ((AppCompatActivity)Activity).SupportActionBar?.Hide();
            // The typing setting may have changed on another screen.
            UpdateState();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The view model outlives the view, so it must not keep the destroyed view's handlers.
            ViewModel.PropertyChanged -= OnPropertyChanged;
            ViewModel.Theme.StyleChanged -= OnThemeStyleChanged;
            ViewModel.AlertInteraction.Requested -= OnAlertInteractionRequested;
            ViewModel.YesNoDialogInteraction.Requested -= OnYesNoDialogInteractionRequested;
            ViewModel.TwoOptionsDialogInteraction.Requested -= OnTwoOptionsDialogInteractionRequested;
        }

        private void Rate(bool isCorrect)
        {
            if (ViewModel.UseTypingToAnswer)
            {
                RateTypedAnswer(isCorrect);
            }
            else
            {
                (isCorrect ? ViewModel.RateCorrectCommand : ViewModel.RateIncorrectCommand).Execute();
            }
        }

        private void RateTypedAnswer(bool? isCorrect)
        {
            ViewModel.RateTypedAnswer(isCorrect);
            // The next card starts with an empty field.
            _answerInput.Text = string.Empty;
        }

        /// <summary>
        /// Colours each typed letter as the view model judges it; a null list means no colouring,
        /// e.g. with nothing typed or right after a space.
        /// </summary>
        private void OnAnswerInputAfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            var typedAnswer = e.Editable.ToString();
            foreach (var span in _answerSpans)
            {
                e.Editable.RemoveSpan(span);
            }
            _answerSpans.Clear();

            var colors = ViewModel.ColorsForTypedAnswer(typedAnswer);
            ViewModel.UpdateTypedAnswerHint(typedAnswer);
            if (colors == null)
            {
                return;
            }

            for (var index = 0; index < colors.Count; index++)
            {
                var span = new ForegroundColorSpan(ColorFor(colors[index]));
                e.Editable.SetSpan(span, index, index + 1, SpanTypes.ExclusiveExclusive);
                _answerSpans.Add(span);
            }
        }

        private Android.Graphics.Color ColorFor(TypedAnswerColor color)
        {
            switch (color)
            {
                case TypedAnswerColor.Green: return Green.ToNativeColor();
                case TypedAnswerColor.Yellow: return Yellow.ToNativeColor();
                case TypedAnswerColor.Red: return Red.ToNativeColor();
                default: return ViewModel.Theme.Text.ToNativeColor();
            }
        }

        /// <summary>
        /// RateIconsAreVisible has no change notice of its own, so visibility is worked out again
        /// on every change of the view model.
        /// </summary>
        private void UpdateState()
        {
            var typing = ViewModel.UseTypingToAnswer;
            _answer.Visibility = typing ? ViewStates.Gone : ViewStates.Visible;
            _answerInput.Visibility = typing ? ViewStates.Visible : ViewStates.Gone;
            _hintButton.Visibility = _answerInput.Visibility;
            _incorrectButton.Visibility = ViewModel.RateIconsAreVisible ? ViewStates.Visible : ViewStates.Invisible;
            _correctButton.Visibility = _incorrectButton.Visibility;
            // Past the goal the value exceeds 1; the bar stops at full.
            _progressBar.Progress = (int)(Math.Min(ViewModel.ProgressBar, 1) * _progressBar.Max);
        }

        /// <summary>
        /// The rate buttons sit in the card's bottom corners, so each rounds only its outer
        /// corner; the card caps their radius to its own.
        /// </summary>
        private void UpdateShapes()
        {
            _incorrectButton.Background = new RateButtonShape(Red.ToNativeColor(), Squircle.Corners.BottomLeft);
            _correctButton.Background = new RateButtonShape(Green.ToNativeColor(), Squircle.Corners.BottomRight);
            _card.Background = new CardShape(ViewModel.Theme.Background.ToNativeColor(), Color.Black.ToNativeColor(), _incorrectButton, _correctButton);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateState();
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            UpdateShapes();
        }

        private void OnAlertInteractionRequested(object sender, MvxValueEventArgs<OkAlertPayload> eventArgs)
        {
            Context.ShowOkAlert(eventArgs.Value);
        }

        private void OnYesNoDialogInteractionRequested(object sender, MvxValueEventArgs<YesNoDialogPayload> eventArgs)
        {
            Context.ShowYesNoDialog(eventArgs.Value);
        }

        private void OnTwoOptionsDialogInteractionRequested(object sender, MvxValueEventArgs<TwoOptionsDialogPayload> eventArgs)
        {
            var payload = eventArgs.Value;
            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            builder.SetPositiveButton(payload.FirstBtnTitle, (s, args) => payload.FirstCallback?.Invoke());
            builder.SetNegativeButton(payload.SecondBtnTitle, (s, args) => payload.SecondCallback?.Invoke());
            builder.Show();
        }
    }
}
