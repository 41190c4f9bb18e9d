/*
 * Runs a one-card-at-a-time conjugation practice tab. It takes the current verb form id from the
 * shared State's queues and decodes it into a verb, paradigm and pronoun. From those it publishes
 * labels, colors, hints and progress as bindable properties. The correct form is computed in
 * advance into HiddenAnswer and copied into Answer only when revealed. The _wasAnswered flag
 * decides whether a tap reveals the answer or rates it and moves on. In typing mode the view
 * instead calls TypedAnswerIsCorrect, ColorsForTypedAnswer and GetTypingHint while the user types,
 * then RateTypedAnswer to finish the card. Dialogs reach the view only through the three
 * interaction objects it subscribes to.
 */
using System.Drawing;
using System.Globalization;
using TorriVo.Core.Models;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Maui.Devices;

namespace TorriVo.Core.ViewModels;

/// <summary>
/// Tab view model registered under Id "tab_practice"; the Theme passed to the base supplies the
/// tense and mood colors.
/// </summary>
public class PracticeViewModel : TabViewModel
{
    /// <summary>
    /// Raised to ask the view to show a dialog; the view subscribes through the public read-only
    /// interaction properties.
    /// </summary>
    private readonly MvxInteraction<OkAlertPayload> _alertInteraction;
    private readonly MvxInteraction<YesNoDialogPayload> _yesNoDialogInteraction;
    private readonly MvxInteraction<TwoOptionsDialogPayload> _twoOptionsDialogInteraction;

    public IMvxCommand RateCorrectCommand { get; }
    public IMvxCommand RateIncorrectCommand { get; }
    public IMvxCommand UpdateProgressCommand { get; }
    public IMvxCommand ShowHistoryCommand { get; }
    public IMvxCommand ShowVerbProfileCommand { get; }
    public IMvxAsyncCommand PronounceCommand { get; }

    // ---

    public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;
    public IMvxInteraction<YesNoDialogPayload> YesNoDialogInteraction => _yesNoDialogInteraction;
    public IMvxInteraction<TwoOptionsDialogPayload> TwoOptionsDialogInteraction => _twoOptionsDialogInteraction;
    public IPronunciationService PronunciationService { get; }

    public bool UseTypingToAnswer => _state.UseTypingToAnswer;

    /// <summary>
    /// False while the queue serves cooldown forms, even when the rating setting is on, so the
    /// hints and rate icons act as if rating were off.
    /// </summary>
    public bool RateAnswers => _state.RateAnswers && !_state.Queues.UsingCooldownForms;

    /// <summary>
    /// The icons show only when rating is active and either the answer has been revealed (Answer is
    /// non-empty) or typing mode is on.
    /// </summary>
    public bool RateIconsAreVisible => RateAnswers && (Answer.Length > 0 || _state.UseTypingToAnswer);

    // ---

    private string _verbName;
    public string VerbName
    {
        // Every string getter here coalesces null to empty, so bindings never receive null before
        // the first card is set.
        get => _verbName ?? string.Empty;
        set { SetProperty(ref _verbName, value); }
    }

    private string _verbTranslation;
    public string VerbTranslation
    {
        get => _verbTranslation ?? string.Empty;
        set { SetProperty(ref _verbTranslation, value); }
    }

    private string _tenseName;
    public string TenseName
    {
        get => _tenseName ?? string.Empty;
        set { SetProperty(ref _tenseName, value); }
    }

    Color _tenseTextColor;
    public Color TenseTextColor
    {
        // A default System.Drawing.Color is Empty, so before any card sets a color the tense label
        // falls back to black text on a transparent background; the mood properties below do the
        // same.
        get => (_tenseTextColor.IsEmpty) ? Color.Black : _tenseTextColor;
        set { SetProperty(ref _tenseTextColor, value); }
    }

    Color _tenseBackgroundColor;
    public Color TenseBackgroundColor
    {
        get => (_tenseBackgroundColor.IsEmpty) ? Color.Transparent : _tenseBackgroundColor;
        set { SetProperty(ref _tenseBackgroundColor, value); }
    }

    private string _moodName;
    public string MoodName
    {
        get => _moodName ?? string.Empty;
        set { SetProperty(ref _moodName, value); }
    }

    Color _moodTextColor;
    public Color MoodTextColor
    {
        get => (_moodTextColor.IsEmpty) ? Color.Black : _moodTextColor;
        set { SetProperty(ref _moodTextColor, value); }
    }

    Color _moodBackgroundColor;
    public Color MoodBackgroundColor
    {
        get => (_moodBackgroundColor.IsEmpty) ? Color.Transparent : _moodBackgroundColor;
        set { SetProperty(ref _moodBackgroundColor, value); }
    }

    private string _pronoun;
    public string Pronoun
    {
        get => _pronoun ?? string.Empty;
        set { SetProperty(ref _pronoun, value); }
    }

    private string _answer;
    public string Answer
    {
        get => _answer ?? string.Empty;
        set { SetProperty(ref _answer, value); }
    }

    private string _hiddenAnswer;
    public string HiddenAnswer
    {
        get => _hiddenAnswer ?? string.Empty;
        set { SetProperty(ref _hiddenAnswer, value); }
    }

    private string _tapHint;
    public string TapHint
    {
        get => _tapHint ?? string.Empty;
        set { SetProperty(ref _tapHint, value); }
    }

    private string _rateHint;
    public string RateHint
    {
        get => _rateHint ?? string.Empty;
        set { SetProperty(ref _rateHint, value); }
    }

    /// <summary>
    /// Computed on every read and never raised through SetProperty, so it does not notify bindings
    /// of changes.
    /// </summary>
    public string ProgressName => Tools.GetText("shared", "dailyGoal");

    private string _progressText;
    public string ProgressText
    {
        get => _progressText ?? string.Empty;
        set { SetProperty(ref _progressText, value); }
    }

    /// <summary>
    /// Holds GoalProgress divided by DailyGoal. It goes above 1 once the goal is passed.
    /// </summary>
    private float _progressBar;
    public float ProgressBar
    {
        get => _progressBar;
        set { SetProperty(ref _progressBar, value); }
    }

    private string _axIncorrectBtn;
    public string AxIncorrectBtn
    {
        get => _axIncorrectBtn ?? string.Empty;
        set { SetProperty(ref _axIncorrectBtn, value); }
    }

    private string _axCorrectBtn;
    public string AxCorrectBtn
    {
        get => _axCorrectBtn ?? string.Empty;
        set { SetProperty(ref _axCorrectBtn, value); }
    }

    // ---

    private readonly State _state;
    private readonly IMvxNavigationService _navigationService;

    /// <summary>
    /// A snapshot of the card on screen. UpdateFromState compares it with State to tell whether the
    /// settings or queue changed while the tab was hidden.
    /// </summary>
    private Verb _currentVerb;
    private Paradigm _currentParadigm;
    private PronounType _currentPronounType;
    private bool _wasAnswered;
    private bool _currentUseTypingToAnswer;
    private bool _currentUsingCooldownForms;

    // ---

    public static readonly string Id = "tab_practice";

    /// <summary>
    /// Only stores dependencies and creates the commands and interactions; no card is loaded until
    /// ViewAppearing calls UpdateFromState.
    /// </summary>
    public PracticeViewModel(State state, Theme theme, IMvxNavigationService navigationService, IPronunciationService pronunciationService)
        : base(Id, theme)
    {
        _state = state;
        _navigationService = navigationService;
        PronunciationService = pronunciationService;

        RateCorrectCommand = new MvxCommand(RateCorrect);
        RateIncorrectCommand = new MvxCommand(RateIncorrect);
        UpdateProgressCommand = new MvxCommand(UpdateProgress);
        ShowHistoryCommand = new MvxCommand(NavigateToHistory);
        ShowVerbProfileCommand = new MvxCommand(ShowVerbProfile);
        PronounceCommand = new MvxAsyncCommand(Pronounce);

        _alertInteraction = new MvxInteraction<OkAlertPayload>();
        _yesNoDialogInteraction = new MvxInteraction<YesNoDialogPayload>();
        _twoOptionsDialogInteraction = new MvxInteraction<TwoOptionsDialogPayload>();
    }

    /// <summary>
    /// Runs every time the tab becomes visible, so changes made on other tabs are picked up here.
    /// </summary>
    public override void ViewAppearing()
    {
        base.ViewAppearing();

        UpdateFromState();
        UpdateHints();
    }

    /// <summary>
    /// The cooldown flag is synced first, so ShowNext raises the cooldown alert only when preparing
    /// the next card switches the queue into cooldown. It is not raised when the queue was already
    /// in that mode.
    /// </summary>
    public void UpdateFromState()
    {
        _currentUsingCooldownForms = _state.Queues.UsingCooldownForms;

        // A rebuild requested elsewhere always discards the current card. A missing verb, a change
        // of answer mode or a queue pointing at another form id also loads a new card. Otherwise
        // only the labels and progress are refreshed, and a revealed answer stays revealed.
        if (_state.Queues.PracticeNeedsRebuilding)
        {
            _state.Queues.RebuildPractice();

            ShowNext();
        }
        else if (_currentVerb == null ||
            _currentUseTypingToAnswer != _state.UseTypingToAnswer ||
            Conjugation.ResolveId(_currentVerb.Id, _currentParadigm, _currentPronounType) != _state.Queues.CurrentVerbFormId)
        {
            ShowNext();
        }
        else
        {
            UpdateInfinitive();
            UpdateProgress();
        }

        // Recorded after the comparison above, so switching between typing and tapping forces a
        // new card exactly once.
        _currentUseTypingToAnswer = _state.UseTypingToAnswer;
    }

    private void RateCorrect()
    {
        RateAnswer(true);
    }

    private void RateIncorrect()
    {
        RateAnswer(false);
    }

    /// <summary>
    /// Tap handler shared by both rate buttons. Typing mode ignores it, because typed answers are
    /// rated through RateTypedAnswer. An unanswered card gets revealed; an answered one is recorded
    /// and advanced. With no current verb, for example after the no-verbs alert, each tap retries
    /// ShowNext.
    /// </summary>
    private void RateAnswer(bool isCorrect)
    {
        if (UseTypingToAnswer)
        {
            return;
        }

        if (_wasAnswered)
        {
            // Cooldown forms are never rated or logged; the card just advances.
            if (!_state.Queues.UsingCooldownForms)
            {
                var verbFormId = _state.Queues.CurrentVerbFormId;
                // Health is read before and after even when rating is off, so the history record
                // then holds two equal values.
                var healthBeforeChange = _state.HealthForVerbForm(verbFormId);

                if (_state.RateAnswers)
                {
                    _state.ModifyVerbFormHealth(verbFormId, !isCorrect);
                }

                var healthAfterChange = _state.HealthForVerbForm(verbFormId);

                _state.AddPracticeHistoryRecord(verbFormId, HiddenAnswer, healthBeforeChange, healthAfterChange);
            }

            ShowNext();
            return;
        }

        // Reached when the card has not been answered yet.
        if (_currentVerb == null)
        {
            ShowNext();
            return;
        }

        ShowAnswer();
    }

    /// <summary>
    /// _wasAnswered is set before UpdateInfinitive, UpdateHints and the pronounce command, because
    /// all three read it. UpdateInfinitive reveals the other-language infinitive, and Pronounce
    /// speaks HiddenAnswer instead of the infinitive.
    /// </summary>
    private void ShowAnswer()
    {
        _wasAnswered = true;
        // In tap mode the daily goal counts a card when it is revealed, not when it is rated;
        // typing mode counts it in RateTypedAnswer.
        _state.GoalProgress++;

        UpdateInfinitive();
        UpdateHints();
        Answer = HiddenAnswer;

        if (_state.AutoPronounceAnswers)
        {
            PronounceCommand.Execute();
        }
    }

    /// <summary>
    /// Public so the view can skip a card. The hints are reset before the queue call, so even a
    /// failed fetch leaves the "show answer" hints in place.
    /// </summary>
    public void ShowNext()
    {
        _wasAnswered = false;
        UpdateHints();

        // When no form is available, _currentVerb becomes null and the labels show dashes. The
        // alert explains which settings likely emptied the queue.
        var foundNext = _state.Queues.PrepareNextVerb(true);
        if (!foundNext)
        {
            _currentVerb = null;

            VerbName = "—";
            VerbTranslation = string.Empty;
            Pronoun = "—";
            Answer = string.Empty;

            RequestNoVerbsAlert();

            return;
        }

        // Alerts only on the transition into cooldown forms, not for every cooldown card.
        if (_state.Queues.UsingCooldownForms && !_currentUsingCooldownForms)
        {
            RequestCooldownFormsAlert();
        }

        _currentUsingCooldownForms = _state.Queues.UsingCooldownForms;

        // The form id carries verb, mood, tense, reflexive flag and pronoun. They are decoded here
        // and cached for the helpers below.
        var (verbId, mood, tense, reflexive, pronounType) = Conjugation.PropertiesFromId(_state.Queues.CurrentVerbFormId);

        _currentVerb = _state.VerbForId(verbId);
        _currentParadigm = Paradigm.Get(mood, tense, reflexive);
        _currentPronounType = pronounType;

        UpdateInfinitive();
        SetupNewCard();
        PrepareAnswer();
        UpdateProgress();

        // Since _wasAnswered is false at this point, Pronounce speaks the verb's Spanish
        // infinitive. It is skipped when only English infinitives are shown.
        if (_state.InfinitivesInPractice != InfinitivesInPractice.EnglishOnly && _state.AutoPronounceSpanishInfinitives)
        {
            PronounceCommand.Execute();
        }
    }

    /// <summary>
    /// Sets the pronoun, tense and mood labels and their colors for the new card. Imperative cards
    /// use fixed formal pronouns for the third person, while other moods pick a third-person
    /// pronoun at random.
    /// </summary>
    private void SetupNewCard()
    {
        var (tenseName, moodName) = _currentParadigm.TenseAndMoodNames(_state.UseSpanishParadigmNames);

        TenseName = tenseName;

        // For imperative cards the mood label is always shown.
        if (_currentParadigm.Mood == MoodType.Imperative)
        {
            if (_currentPronounType == PronounType.El)
            {
                // "él"/"ella"/"usted" -> "usted"

                Pronoun = "usted";
            }
            else if (_currentPronounType == PronounType.Ellos)
            {
                // "ellos"/"ellas"/"ustedes" -> "ustedes"

                Pronoun = "ustedes";
            }
            else
            {
                Pronoun = DefaultPronounForType(_currentPronounType);
            }

            MoodName = moodName;
        }
        else
        {
            // Yo, tú, nosotros and vosotros pass through unchanged; only the two third-person
            // types are randomized.
            Pronoun = RandomThirdPersonPronoun(_currentPronounType);

            // Don't show "indicativo" for indicative verb forms.

            if (_currentParadigm.Mood == MoodType.Indicative)
            {
                MoodName = string.Empty;
            }
            else
            {
                MoodName = moodName;
            }
        }

        UpdateParadigmColors();
    }

    /// <summary>
    /// Clears the visible answer so the new card starts hidden. It needs _currentVerb,
    /// _currentParadigm and _currentPronounType to be set first, as ShowNext does.
    /// </summary>
    private void PrepareAnswer()
    {
        Answer = string.Empty;

        // The answer is taken from the paradigm's conjugation for the pronoun type, not for the
        // displayed pronoun. Él, ella and usted all share one form.
        var conjugation = _currentVerb.GetConjugation(_currentParadigm);

        HiddenAnswer = conjugation.VerbFormForPronoun(_currentPronounType);
    }

    /// <summary>
    /// Fills the infinitive labels according to the InfinitivesInPractice setting. With one
    /// language only, the other appears in VerbTranslation once the card is answered. Any other
    /// setting shows both at all times.
    /// </summary>
    private void UpdateInfinitive()
    {
        if (_currentVerb == null)
        {
            return;
        }

        var translation = _currentVerb.Translation;
        var spanish = _currentVerb.Spanish;

        // For example, a verb whose Spanish is "lavar" with Reflexive.Always shows as "lavarse",
        // and in English-only mode its translation gets " (-se)".
        if (_currentVerb.Reflexive == Reflexive.Always)
        {
            spanish += "se";
        }

        switch (_state.InfinitivesInPractice)
        {
            case InfinitivesInPractice.EnglishOnly:

                if (_wasAnswered)
                {
                    VerbTranslation = spanish;
                }
                else
                {
                    VerbTranslation = string.Empty;
                }

                if (_currentVerb.Reflexive == Reflexive.Always)
                {
                    translation += " (-se)";
                }

                VerbName = translation;
                break;

            case InfinitivesInPractice.SpanishOnly:

                if (_wasAnswered)
                {
                    VerbTranslation = translation;
                }
                else
                {
                    VerbTranslation = string.Empty;
                }

                VerbName = spanish;
                break;

            default:

                VerbTranslation = translation;
                VerbName = spanish;
                break;
        }
    }

    /// <summary>
    /// Three states: typing mode, answered in tap mode, and unanswered in tap mode. The Ax button
    /// labels are left untouched in typing mode and keep their previous values.
    /// </summary>
    private void UpdateHints()
    {
        if (UseTypingToAnswer)
        {
            TapHint = Tools.GetText(this, "hint.typing.line");
            RateHint = string.Empty;

            // In typing mode the rate hint is shown only on Android, and only when rating is
            // active and ShowRateAnswerHint is set.
            if (DeviceInfo.Platform == DevicePlatform.Android && RateAnswers)
            {
                RateHint = _state.ShowRateAnswerHint ? Tools.GetText(this, "hint.rate") : string.Empty;
            }
            else
            {
                RateHint = string.Empty;
            }
        }
        else if (_wasAnswered)
        {
            // With rating off, both buttons just advance, so they share the same label.
            if (RateAnswers)
            {
                TapHint = string.Empty;
                RateHint = _state.ShowRateAnswerHint ? Tools.GetText(this, "hint.rate") : string.Empty;
                AxIncorrectBtn = Tools.GetText(this, "ax.incorrect");
                AxCorrectBtn = Tools.GetText(this, "ax.correct");
            }
            else
            {
                TapHint = Tools.GetText(this, "hint.continue");
                RateHint = string.Empty;
                AxIncorrectBtn = Tools.GetText(this, "ax.nextVerb");
                AxCorrectBtn = Tools.GetText(this, "ax.nextVerb");
            }
        }
        else
        {
            TapHint = Tools.GetText(this, "hint.show");
            RateHint = string.Empty;
            AxIncorrectBtn = Tools.GetText(this, "ax.showAnswer");
            AxCorrectBtn = Tools.GetText(this, "ax.showAnswer");
        }
    }

    /// <summary>
    /// Returns early until the first card has set a paradigm.
    /// </summary>
    public void UpdateParadigmColors()
    {
        if (_currentParadigm == null)
        {
            return;
        }

        TenseTextColor = TextColorForTense(_currentParadigm.Tense);
        TenseBackgroundColor = BackgroundColorForTense(_currentParadigm.Tense);

        MoodTextColor = TextColorForMood(_currentParadigm.Mood);
        MoodBackgroundColor = BackgroundColorForMood(_currentParadigm.Mood);
    }

    /// <summary>
    /// For example, GoalProgress 5 and DailyGoal 20 give "5 / 20" and a bar of 0.25.
    /// </summary>
    private void UpdateProgress()
    {
        ProgressText = $"{_state.GoalProgress} / {_state.DailyGoal}";
        // The int is cast to float first, so this is float division. A DailyGoal of 0 yields
        // infinity or NaN rather than an exception.
        ProgressBar = (float)_state.GoalProgress / _state.DailyGoal;
    }

    private string RandomThirdPersonPronoun(PronounType pronounType)
    {
        // This method replaces:
        // "él" -> "él" / "ella" / "usted"
        // "ellos" -> "ellos" / "ellas" / "ustedes"

        switch (pronounType)
        {
            case PronounType.El:
            case PronounType.Ellos:

                // Next(0, 3) returns 0, 1 or 2 with equal chance. These map to the default
                // pronoun, the feminine form and the formal form.
                var offset = new Random().Next(0, 3);
                if (offset == 0)
                {
                    return DefaultPronounForType(pronounType);
                }
                else if (offset == 1)
                {
                    if (pronounType == PronounType.El)
                    {
                        return "ella";
                    }
                    else
                    {
                        return "ellas";
                    }
                }
                else
                {
                    if (pronounType == PronounType.El)
                    {
                        return "usted";
                    }
                    else
                    {
                        return "ustedes";
                    }
                }
        }

        return DefaultPronounForType(pronounType);
    }

    private string DefaultPronounForType(PronounType pronounType)
    {
        switch (pronounType)
        {
            case PronounType.Yo: return "yo";
            case PronounType.Tu: return "tú";
            case PronounType.El: return "él";
            case PronounType.Nosotros: return "nosotros";
            case PronounType.Vosotros: return "vosotros";
            case PronounType.Ellos: return "ellos";
        }

        // Returned for any pronoun type without a case above.
        return "<MISSING>";
    }

    /// <summary>
    /// Called by the view to finish a typed card. It always counts toward the daily goal and always
    /// advances. A null isCorrect leaves health unchanged but still writes a history record, as
    /// long as the queue is not on cooldown forms.
    /// </summary>
    public void RateTypedAnswer(bool? isCorrect = null)
    {
        _state.GoalProgress++;

        if (!_state.Queues.UsingCooldownForms)
        {
            var verbFormId = _state.Queues.CurrentVerbFormId;
            var healthBeforeChange = _state.HealthForVerbForm(verbFormId);

            // Health changes only when rating is enabled and a verdict was given. Like RateAnswer,
            // it passes the negation of isCorrect.
            if (_state.RateAnswers && isCorrect.HasValue)
            {
                _state.ModifyVerbFormHealth(verbFormId, !isCorrect.Value);
            }

            var healthAfterChange = _state.HealthForVerbForm(verbFormId);

            _state.AddPracticeHistoryRecord(verbFormId, HiddenAnswer, healthBeforeChange, healthAfterChange);
        }

        ShowNext();
    }

    /// <summary>
    /// Besides returning the verdict, this sets _wasAnswered to it. Editing a correct answer into a
    /// wrong one marks the card unanswered again and hides the revealed infinitive.
    /// </summary>
    public bool TypedAnswerIsCorrect(string typedAnswer)
    {
        // The match ignores case and diacritics under the current UI culture, so "esta" counts as
        // correct for "está".
        var isCorrect = string.Compare(typedAnswer, HiddenAnswer, CultureInfo.CurrentUICulture,
            CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;

        // Auto-pronunciation fires only on the change from wrong to right, not on every keystroke
        // that keeps the answer correct.
        var wasFirstAnswer = isCorrect && (_wasAnswered == false);
        _wasAnswered = isCorrect;

        if (wasFirstAnswer && _state.AutoPronounceAnswers)
        {
            PronounceCommand.Execute();
        }

        UpdateInfinitive();
        UpdateHints();

        return isCorrect;
    }

    /// <summary>
    /// Keeps the longest prefix of the typed text that matches HiddenAnswer character for
    /// character, then appends the next correct character. For example, HiddenAnswer "hablamos" and
    /// typed "habx" give "habl".
    /// </summary>
    public string GetTypingHint(string typedAnswer)
    {
        var result = 0;

        // This comparison is exact, case and accent included. A fully correct or overlong input
        // returns just HiddenAnswer with nothing added.
        for (var i = 0; i < typedAnswer.Length; ++i)
        {
            if (i == HiddenAnswer.Length)
            {
                break;
            }

            if (typedAnswer[i] != HiddenAnswer[i])
            {
                break;
            }

            result++;
        }

        var hint = typedAnswer.Substring(0, result);
        var needsMore = result < HiddenAnswer.Length;
        if (needsMore)
        {
            var nextChar = HiddenAnswer[result];
            hint = $"{hint}{nextChar}";
        }

        return hint;
    }

    /// <summary>
    /// Returns one color per typed character, or null when there is nothing worth coloring.
    /// </summary>
    public List<TypedAnswerColor> ColorsForTypedAnswer(string typedAnswer)
    {
        // Returns null for empty input, and also when the last character is not a letter, such as
        // a trailing space.
        if (typedAnswer.Length == 0)
        {
            return null;
        }

        // Lowercased with the current culture before both the correctness check and the
        // per-character colors.
        typedAnswer = typedAnswer.ToLower();

        var lastCharacter = typedAnswer.ToCharArray()[typedAnswer.Length - 1];
        if (!char.IsLetter(lastCharacter))
        {
            return null;
        }

        var result = new List<TypedAnswerColor>();

        // This call also updates _wasAnswered, hints, infinitive labels and auto-pronunciation as
        // a side effect of coloring.
        var isCorrect = TypedAnswerIsCorrect(typedAnswer);

        for (var i = 0; i < typedAnswer.Length; ++i)
        {
            // Characters past the length of HiddenAnswer are always red.
            if (i >= HiddenAnswer.Length)
            {
                result.Add(TypedAnswerColor.Red);
                continue;
            }

            // With highlighting on, each mismatch is yellow if it differs only by an accent and
            // red otherwise. For example, typing "estx" for "está" gives e, s, t in Normal color
            // (the whole answer is wrong) and x in red.
            if (_state.HighlightTypedAnswers && typedAnswer[i] != HiddenAnswer[i])
            {
                var charsAreEqualIgnoringDiacritics = (string.Compare(typedAnswer[i].ToString(), HiddenAnswer[i].ToString(),
                    CultureInfo.CurrentUICulture, CompareOptions.IgnoreNonSpace) == 0);

                if (charsAreEqualIgnoringDiacritics)
                {
                    result.Add(TypedAnswerColor.Yellow);
                }
                else
                {
                    result.Add(TypedAnswerColor.Red);
                }
            }
            else if (isCorrect)
            {
                // Without highlighting, colors appear only once the whole answer matches.
                // Accent-only differences show yellow and exact characters green, so "esta" for
                // "está" gives three greens and one yellow.
                if (typedAnswer[i] != HiddenAnswer[i])
                {
                    result.Add(TypedAnswerColor.Yellow);
                }
                else
                {
                    result.Add(TypedAnswerColor.Green);
                }
            }
            else
            {
                result.Add(TypedAnswerColor.Normal);
            }
        }

        return result;
    }

    /// <summary>
    /// Typing-mode hint refresh: one hint for an empty box, another once the user starts typing.
    /// The rate hint is cleared in both cases.
    /// </summary>
    public void UpdateTypedAnswerHint(string typedAnswer)
    {
        if (string.IsNullOrEmpty(typedAnswer))
        {
            TapHint = Tools.GetText(this, "hint.typing.line");
        }
        else
        {
            TapHint = Tools.GetText(this, "hint.typing.answer");
        }

        RateHint = string.Empty;
    }

    // ---

    private async Task Pronounce()
    {
        // Speaks HiddenAnswer once the card is answered and the bare Spanish infinitive otherwise,
        // so no "se" is appended here. UseVoseo is passed through to the service.
        if (PronunciationService.CanPronounceSpanish())
        {
            if (_currentVerb != null)
            {
                var spanish = (_wasAnswered) ? HiddenAnswer : _currentVerb.Spanish;

                await PronunciationService.SpeakAsync(spanish, _state.UseVoseo);
            }
        }
        else
        {
            RequestMissingTextToSpeechAlert();
        }
    }

    // ---

    private void NavigateToHistory()
    {
        _navigationService.Navigate<HistoryViewModel>();
    }

    /// <summary>
    /// Passes _currentVerb, which is null after the no-verbs case, along with this view model's
    /// type, to the profile screen.
    /// </summary>
    private void ShowVerbProfile()
    {
        var navigationParameter = new VerbProfileNavigationParameter(_currentVerb, GetType());

        _navigationService.Navigate<VerbProfileViewModel, VerbProfileNavigationParameter>(navigationParameter);
    }

    /// <summary>
    /// Switches to the settings tab with a presentation hint instead of pushing a page. Used as a
    /// dialog callback, as is NavigateToVerbs.
    /// </summary>
    private void NavigateToSettings()
    {
        var activateTabHint = new ActivateTabHint(typeof(SettingsViewModel));
        _navigationService.ChangePresentation(activateTabHint);
    }

    private void NavigateToVerbs()
    {
        var activateTabHint = new ActivateTabHint(typeof(VerbsViewModel));
        _navigationService.ChangePresentation(activateTabHint);
    }

    /// <summary>
    /// On platforms other than Android, a missing text-to-speech engine produces no dialog at all.
    /// </summary>
    private void RequestMissingTextToSpeechAlert()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            var payload = new OkAlertPayload
            {
                Title = Tools.GetText(this, "dialog.noTts.title"),
                Description = Tools.GetText(this, "dialog.noTts.description.android"),
                OkBtnTitle = Tools.GetText("shared", "btn.ok")
            };
            _alertInteraction.Raise(payload);
        }
    }

    /// <summary>
    /// Informational only; it has no callback, so dismissing it leaves the cooldown card on screen.
    /// </summary>
    private void RequestCooldownFormsAlert()
    {
        var payload = new OkAlertPayload
        {
            Title = Tools.GetText(this, "dialog.cooldownForms.title"),
            Description = Tools.GetText(this, "dialog.cooldownForms.description"),
            OkBtnTitle = Tools.GetText("shared", "btn.ok")
        };
        _alertInteraction.Raise(payload);
    }

    /// <summary>
    /// Lists the likely reasons the queue is empty. If the only enabled paradigm is indicative
    /// imperfect and only irregular verbs are enabled, that alone is reported.
    /// </summary>
    private void RequestNoVerbsAlert()
    {
        var reasons = new List<string>();

        var paradigms = _state.SelectEnabledAndPurchasedParadigms();

        // Paradigm.Get is compared with ==, so this match depends on how Paradigm defines
        // equality.
        if (paradigms.Count == 1 &&
            _state.EnabledRegularity == RegularityType.Irregular &&
            paradigms[0] == Paradigm.Get(MoodType.Indicative, TenseType.Imperfect, false))
        {
            // We know they can't practice anything without this...

            reasons.Add(Tools.GetText(this, "dialog.noVerbs.description.imperfectAndIrregular"));
        }
        else
        {
            var rangeStart = _state.PracticeRangeStart;
            var rangeEnd = _state.PracticeRangeEnd;
            // A range spanning fewer than 999 is reported as a restriction. For example, a start
            // of 1 and an end of 100 adds the range reason with both numbers.
            if (rangeEnd - rangeStart < 999)
            {
                var text = string.Format(Tools.GetText(this, "dialog.noVerbs.description.range"), rangeStart, rangeEnd);
                reasons.Add(text);
            }

            var disabledVerbsCount = _state.DisabledVerbCount();
            // Only counts above one are reported; a single disabled verb adds no reason.
            if (disabledVerbsCount > 1)
            {
                var text = string.Format(Tools.GetText(this, "dialog.noVerbs.description.verbs"), disabledVerbsCount);
                reasons.Add(text);
            }

            if (_state.EnabledEndings != EndingType.All)
            {
                reasons.Add(Tools.GetText(this, "dialog.noVerbs.description.endings"));
            }
        }

        if (reasons.Count == 0)
        {
            reasons.Add(Tools.GetText(this, "dialog.noVerbs.description.noReasonFound"));
        }

        var description = Tools.GetText(this, "dialog.noVerbs.description.start");

        // Several reasons become bullet paragraphs after a colon. A single reason is appended
        // inline, followed by a period.
        if (reasons.Count > 1)
        {
            description += ":";

            foreach (var reason in reasons)
            {
                description += $"\n\n• {reason}";
            }
        }
        else
        {
            description += $" {reasons[0]}.";
        }

        // On iOS the dialog offers buttons for both the settings tab and the verbs tab.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var payload = new TwoOptionsDialogPayload
            {
                Title = Tools.GetText(this, "dialog.noVerbs.title"),
                Description = description,
                // "Tap OK to update your study parameters"
                FirstBtnTitle = Tools.GetText(this, "dialog.noVerbs.btn.goToSettings"),
                FirstCallback = NavigateToSettings,
                                      SecondBtnTitle = Tools.GetText(this, "dialog.noVerbs.btn.goToVerbs"),
                                      SecondCallback = NavigateToVerbs
            };

            _twoOptionsDialogInteraction.Raise(payload);
        }
        else
        {
            // On other platforms there is one button, which leads to settings.
            var payload = new OkAlertPayload
            {
                Title = Tools.GetText(this, "dialog.noVerbs.title"),
                Description = description,
                // "Tap OK to update your study parameters"
                OkBtnTitle = Tools.GetText(this, "dialog.noVerbs.btn.goToSettings"),
                Callback = NavigateToSettings
            };

            _alertInteraction.Raise(payload);
        }
    }

    /// <summary>
    /// The imperfect and alternate imperfect tenses share one color. Unmatched tenses, and the
    /// moods below, fall back to transparent, matching the property getters' defaults.
    /// </summary>
    private Color BackgroundColorForTense(TenseType tenseType)
    {
        switch (tenseType)
        {
            case TenseType.Present: return Theme.Present;
            case TenseType.Preterite: return Theme.Preterite;
            case TenseType.Imperfect:
            case TenseType.ImperfectAlt: return Theme.Imperfect;
            case TenseType.Past: return Theme.Past;
            case TenseType.Conditional: return Theme.Conditional;
            case TenseType.Future: return Theme.Future;
        }
        return Color.Transparent;
    }

    private Color BackgroundColorForMood(MoodType mood)
    {
        switch (mood)
        {
            case MoodType.Subjunctive: return Theme.Subjunctive;
            case MoodType.Imperative: return Theme.Imperative;
            case MoodType.Progressive: return Theme.Progressive;
        }
        return Color.Transparent;
    }

    /// <summary>
    /// The fallback is black text, matching the defaults of TenseTextColor and MoodTextColor.
    /// </summary>
    private Color TextColorForTense(TenseType tenseType)
    {
        switch (tenseType)
        {
            case TenseType.Present: return Theme.PresentText;
            case TenseType.Preterite: return Theme.PreteriteText;
            case TenseType.Imperfect:
            case TenseType.ImperfectAlt: return Theme.ImperfectText;
            case TenseType.Past: return Theme.PastText;
            case TenseType.Conditional: return Theme.ConditionalText;
            case TenseType.Future: return Theme.FutureText;
        }
        return Color.Black;
    }

    private Color TextColorForMood(MoodType mood)
    {
        switch (mood)
        {
            case MoodType.Subjunctive: return Theme.SubjunctiveText;
            case MoodType.Imperative: return Theme.ImperativeText;
            case MoodType.Progressive: return Theme.ProgressiveText;
        }
        return Color.Black;
    }
}
