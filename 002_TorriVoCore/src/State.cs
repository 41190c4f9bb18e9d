/*
 * Holds the app's settings and its verb data in one object. Most options are read from and written
 * to MAUI Preferences on each access. Verbs, disabled verb ids and verb-form health are loaded
 * from IDatabaseService once in the constructor, then kept in memory in step with the database.
 * Setters that change what can be practised set Queues.PracticeNeedsRebuilding, and the rhyme
 * length options rebuild rhymes at once. Verb holds one verb's row, its conjugations loaded on
 * demand and its regularity checks; VerbFormHealth is the per-form score. TimeTools and Tools
 * supply time conversion, shuffling, hashing and localized text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Messenger;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;
using Plugin.StoreReview.Abstractions;
using Microsoft.Maui.Devices;
using Plugin.InAppBilling;

namespace TorriVo.Core
{
    public class State
    {
        public const int kReviewLaunchMax = 2;
        /// <summary>
        /// Number of answer ratings after which the rate-answer hint stops showing;
        /// ModifyVerbFormHealth counts up to it and ShowRateAnswerHint compares against it.
        /// </summary>
        const int kRateAnswerHintLimit = 25;
        
        /// <summary>
        /// Created as the last step of the constructor with this State, so any setter that touches
        /// Queues must not run before construction ends.
        /// </summary>
        public Queues Queues { get; }
        
        /// <summary>
        /// Published from UpdateReminders each time reminders are on and the schedule is rebuilt,
        /// but only if a messenger is registered.
        /// </summary>
        public class NotificationsEnabledMessage : MvxMessage
        {
            public NotificationsEnabledMessage(object sender) : base(sender) {}
        }

        /// <summary>
        /// Set in the constructor from the stored device hash and turned on by SaveProPurchase; no
        /// code in this class sets it back to false.
        /// </summary>
        public bool IsProVersion { get; private set; }
        
        public int ReviewLaunchCounter
        {
            get => Preferences.Get(nameof(ReviewLaunchCounter), 0);
            set => Preferences.Set(nameof(ReviewLaunchCounter), value);
        }
        
        public int OnboardingLaunchCounter
        {
            get => Preferences.Get(nameof(OnboardingLaunchCounter), 0);
            set => Preferences.Set(nameof(OnboardingLaunchCounter), value);
        }
        
        readonly HashSet<string> _freeParadigms;
        readonly HashSet<string> _paradigmsEnabledByDefault;
        
        public string TranslationLanguage
        {
            get
            {
                // A stored De or Ru wins. With nothing stored, the UI culture's two-letter code
                // decides, and anything else, including a stored unknown code, yields En. Example:
                // no stored value on a German UI returns De.
                var value = Preferences.Get(nameof(TranslationLanguage), null as string);
                if (value == Lang.De || (string.IsNullOrEmpty(value) && CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.De))
                {
                    return Lang.De;
                }
                else if (value == Lang.Ru || (string.IsNullOrEmpty(value) && CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru))
                {
                    return Lang.Ru;
                }
                else
                {
                    return Lang.En;
                }
            }
            set
            {
                // Compares with the raw stored string, not the resolved getter value, so setting
                // En on a fresh install still stores it and refreshes every verb's translation.
                var prefValue = Preferences.Get(nameof(TranslationLanguage), null as string);
                if (value != prefValue)
                {
                    Preferences.Set(nameof(TranslationLanguage), value);
                    UpdateVerbTranslations();
                }
            }
        }

        public bool UseReminders
        {
            get => Preferences.Get(nameof(UseReminders), defaultValue: false);
            set
            {
                // Written first because UpdateReminders reads UseReminders and ReminderTime back
                // from Preferences.
                Preferences.Set(nameof(UseReminders), value);
                UpdateReminders();
            }
        }

        public DateTime ReminderTime
        {
            // The default is 19:00 local on a fixed past day; the setter uses only the hour and
            // minute of any value.
            get => Preferences.Get(nameof(ReminderTime), new DateTime(2011, 1, 1, 19, 0, 0, DateTimeKind.Local));
            set
            {
                // Next occurrence of the chosen time
                var currentDateTime = DateTime.Now;
                // Seconds are dropped and only the hour and minute of value are kept. Example: at
                // 20:30, choosing 19:00 gives tomorrow 19:00 and choosing 21:15 gives today 21:15.
                // Choosing exactly 20:30 also rolls over to tomorrow, because an equal minute
                // counts as passed.
                var newValue = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, value.Hour, value.Minute, 0);
                if (newValue.Hour < currentDateTime.Hour || (newValue.Hour == currentDateTime.Hour && newValue.Minute <= currentDateTime.Minute))
                {
                    newValue = newValue.AddDays(1);
                }

                Preferences.Set(nameof(ReminderTime), newValue);
                UpdateReminders();
            }
        }
        
        public bool UseVoseo
        {
            get => Preferences.Get(nameof(UseVoseo), defaultValue: true);
            set
            {
                Preferences.Set(nameof(UseVoseo), value);
                // Changes the pronoun set returned by EnabledPronouns, so the practice queue is
                // flagged for rebuilding.
                Queues.PracticeNeedsRebuilding = true;
            }
        }
        
        public bool UseSpanishParadigmNames
        {
            get
            {
                var defaultUseSpanishNamesValue = false;
                var cultureLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                // German and Russian UIs default to Spanish paradigm names; a stored choice
                // overrides this.
                if (cultureLanguage == Lang.De || cultureLanguage == Lang.Ru)
                    defaultUseSpanishNamesValue = true;
                return Preferences.Get(nameof(UseSpanishParadigmNames), defaultValue: defaultUseSpanishNamesValue);
            }
            set => Preferences.Set(nameof(UseSpanishParadigmNames), value);
        }
        
        public bool UseProgressiveParadigms
        {
            get => Preferences.Get(nameof(UseProgressiveParadigms), defaultValue: false);
            set
            {
                Preferences.Set(nameof(UseProgressiveParadigms), value);
                Queues.PracticeNeedsRebuilding = true;
            }
        }

        public InfinitivesInPractice InfinitivesInPractice
        {
            get
            {
                var value = (InfinitivesInPractice)Preferences.Get(nameof(InfinitivesInPractice), 0);
                // A None value falls back to the legacy UseEnglishInfinitivesInPractice flag,
                // giving EnglishOnly when that flag was set and Both otherwise, so None is
                // replaced before returning. The old key is only read here, never cleared.
                if (value == InfinitivesInPractice.None)
                {
                    // Support old UseEnglishInfinitivesInPractice option
                    if (UseEnglishInfinitivesInPractice) value = InfinitivesInPractice.EnglishOnly;
                    else value = InfinitivesInPractice.Both;
                }
                return value;
            }
            // Storing an explicit value other than None ends the legacy fallback.
            set => Preferences.Set(nameof(InfinitivesInPractice), (int)value);
        }
        bool UseEnglishInfinitivesInPractice
        {
            get => Preferences.Get(nameof(UseEnglishInfinitivesInPractice), defaultValue: false);
            set => Preferences.Set(nameof(UseEnglishInfinitivesInPractice), value);
        }
        
        public bool AutoPronounceSpanishInfinitives
        {
            get => Preferences.Get(nameof(AutoPronounceSpanishInfinitives), defaultValue: false);
            set => Preferences.Set(nameof(AutoPronounceSpanishInfinitives), value);
        }
        
        public bool UseTypingToAnswer
        {
            get => Preferences.Get(nameof(UseTypingToAnswer), defaultValue: false);
            set => Preferences.Set(nameof(UseTypingToAnswer), value);
        }
        
        public bool HighlightTypedAnswers
        {
            get => Preferences.Get(nameof(HighlightTypedAnswers), defaultValue: true);
            set => Preferences.Set(nameof(HighlightTypedAnswers), value);
        }
        
        public bool AutoPronounceAnswers
        {
            get => Preferences.Get(nameof(AutoPronounceAnswers), defaultValue: false);
            set => Preferences.Set(nameof(AutoPronounceAnswers), value);
        }
        
        public bool RateAnswers
        {
            get => Preferences.Get(nameof(RateAnswers), defaultValue: true);
            set => Preferences.Set(nameof(RateAnswers), value);
        }
        
        /// <summary>
        /// Shown only while answer rating is on and the counter kept under this key by
        /// ModifyVerbFormHealth is below kRateAnswerHintLimit; the key holds an int counter, not a
        /// bool.
        /// </summary>
        public bool ShowRateAnswerHint => RateAnswers && Preferences.Get(nameof(ShowRateAnswerHint), 0) < kRateAnswerHintLimit;
        
        public HashSet<PronounType> EnabledPronouns
        {
            get
            {
                // Builds a new set on each call, so a caller can modify it without affecting later
                // calls. With UseVoseo on, the set has six pronouns including Vosotros; with it
                // off, Vosotros is left out.
                if (UseVoseo)
                {
                    return new HashSet<PronounType>
                    {
                        PronounType.Yo,
                        PronounType.Tu,
                        PronounType.El,
                        PronounType.Nosotros,
                        PronounType.Vosotros,
                        PronounType.Ellos
                    };
                }
                else
                {
                    return new HashSet<PronounType>
                    {
                        PronounType.Yo,
                        PronounType.Tu,
                        PronounType.El,
                        PronounType.Nosotros,
                        PronounType.Ellos
                    };
                }
            }
        }

        public RegularityType EnabledRegularity
        {
            // Stored as the enum's int, with RegularityType.All when nothing is stored; it changes
            // only through EnableRegularity.
            get => (RegularityType)Preferences.Get(nameof(EnabledRegularity), (int)RegularityType.All);
            private set
            {
                Preferences.Set(nameof(EnabledRegularity), (int)value);
                Queues.PracticeNeedsRebuilding = true;
            }
        }
        
        public EndingType EnabledEndings
        {
            // Stored as the enum's int, with EndingType.All when nothing is stored; it changes
            // only through EnableEnding.
            get => (EndingType)Preferences.Get(nameof(EnabledEndings), (int)EndingType.All);
            private set
            {
                Preferences.Set(nameof(EnabledEndings), (int)value);
                Queues.PracticeNeedsRebuilding = true;
            }
        }
        
        public int PracticeRangeStart
        {
            get => Preferences.Get(nameof(PracticeRangeStart), 1);
            set
            {
                // Accepted only when it stays at least two below PracticeRangeEnd; otherwise it is
                // silently ignored. Example: with end 1000, start 998 is stored (999 < 1000) but
                // 999 is not.
                if (value + 1 < PracticeRangeEnd)
                {
                    Preferences.Set(nameof(PracticeRangeStart), value);
                    Queues.PracticeNeedsRebuilding = true;
                }
            }
        }

        public int PracticeRangeEnd
        {
            get => Preferences.Get(nameof(PracticeRangeEnd), 1000);
            set
            {
                // Mirror rule. Example: with start 1, end 3 is stored (2 > 1) but 2 is ignored, so
                // these setters keep end at least two above start.
                if (value - 1 > PracticeRangeStart)
                {
                    Preferences.Set(nameof(PracticeRangeEnd), value);
                    Queues.PracticeNeedsRebuilding = true;
                }
            }
        }

        /// <summary>
        /// Reset to 0 by CheckDailyGoal when the last launch was before the current 5 am day
        /// boundary.
        /// </summary>
        public int GoalProgress
        {
            get => Preferences.Get(nameof(GoalProgress), defaultValue: 0);
            set => Preferences.Set(nameof(GoalProgress), value);
        }

        public int DailyGoal
        {
            get => Preferences.Get(nameof(DailyGoal), defaultValue: 100);
            set => Preferences.Set(nameof(DailyGoal), value);
        }
        
        /// <summary>
        /// Unix seconds in UTC, written by CheckDailyGoal. A value of 0 means no launch was
        /// recorded, which MigrateDisabledVerbs takes as a new user.
        /// </summary>
        public long LastLaunch
        {
            get => Preferences.Get(nameof(LastLaunch), defaultValue: 0L);
            set => Preferences.Set(nameof(LastLaunch), value);
        }
        
        #region Rhymes
        
        public bool UseEnglishToSpanishInRhymes
        {
            get => Preferences.Get(nameof(UseEnglishToSpanishInRhymes), defaultValue: false);
            set => Preferences.Set(nameof(UseEnglishToSpanishInRhymes), value);
        }
        
        public bool AutoPronounceRhymes
        {
            get => Preferences.Get(nameof(AutoPronounceRhymes), defaultValue: false);
            set => Preferences.Set(nameof(AutoPronounceRhymes), value);
        }
        
        public bool ShuffleRhymes
        {
            get => Preferences.Get(nameof(ShuffleRhymes), defaultValue: false);
            set => Preferences.Set(nameof(ShuffleRhymes), value);
        }
        
        public bool UseShortRhymes
        {
            get => Preferences.Get(nameof(UseShortRhymes), defaultValue: true);
            set
            {
                Preferences.Set(nameof(UseShortRhymes), value);
                // Each rhyme length switch rebuilds the rhyme queue immediately, instead of
                // setting a flag as the practice options do.
                Queues.RebuildRhymes();
            }
        }
        
        public bool UseMediumRhymes
        {
            get => Preferences.Get(nameof(UseMediumRhymes), defaultValue: true);
            set
            {
                Preferences.Set(nameof(UseMediumRhymes), value);
                Queues.RebuildRhymes();
            }
        }
        
        public bool UseLongRhymes
        {
            get => Preferences.Get(nameof(UseLongRhymes), defaultValue: true);
            set
            {
                Preferences.Set(nameof(UseLongRhymes), value);
                Queues.RebuildRhymes();
            }
        }
        
        #endregion
        
        readonly IDatabaseService _databaseService;
        readonly IStoreReview _storeReview;
        /// <summary>
        /// Resolved on first use; the value is null when no messenger is registered in the
        /// MvvmCross IoC container, and UpdateReminders allows for that.
        /// </summary>
        readonly Lazy<IMvxMessenger> _messenger;
        /// <summary>
        /// Every loaded verb plus two lookups over them; ToDictionary throws if two verbs share an
        /// Id or a Spanish name.
        /// </summary>
        readonly List<Verb> _allVerbs;
        readonly Dictionary<int, Verb> _verbsById;
        readonly Dictionary<string, Verb> _verbsBySpanishName;

        public State(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            _storeReview = Plugin.StoreReview.CrossStoreReview.Current;
            _messenger = new Lazy<IMvxMessenger>(() => MvvmCross.Mvx.IoCProvider.CanResolve<IMvxMessenger>() ? MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>() : null);
            // Indicative simple tenses, the present perfect, the present subjunctive and the
            // affirmative imperative come free; the rest of the paradigms are Pro.
            _freeParadigms = new HashSet<string>
            {
                "indicative.present", "indicative.preterite", "indicative.imperfect", "indicative.conditional",
                "indicative.future", "indicative.present.perfect", "subjunctive.present", "imperative.affirmative"
            };
            // Paradigms that are on before the user touches their switch; ParadigmIsEnabled uses
            // membership here as the Preferences default. The conditional, present perfect and
            // affirmative imperative are free but start off.
            _paradigmsEnabledByDefault = new HashSet<string>
            {
                "indicative.present", "indicative.preterite", "indicative.imperfect", "indicative.future", "subjunctive.present"
            };

            // Loads every verb once; conjugations are not loaded here but per verb through
            // AddConjugationsToVerb.
            _allVerbs = _databaseService.SelectVerbs();
            _verbsById = _allVerbs.ToDictionary(verb => verb.Id);
            _verbsBySpanishName = _allVerbs.ToDictionary(verb => verb.Spanish);
            // Verbs disabled in old preferences reach the database before the disabled set is read.
            MigrateDisabledVerbs();
            _disabledVerbsIds = _databaseService.SelectDisabledVerbIds();
            // Cached health keyed by verb-form id; a form missing here reads as default health.
            _verbFormsHealth = _databaseService.SelectVerbFormsHealth();

            // Pro only when the stored hash is this device's, as SaveProPurchase writes it. No
            // purchase reads as null, which no device id equals, not even an empty one.
            IsProVersion = Preferences.Get(nameof(IsProVersion), null as string) == GetDeviceId();

            // Attaches irregularity rows to their verbs and skips rows whose VerbId matches no
            // loaded verb; a verb left without one counts as regular in Verb.IsRegular.
            foreach (var irregularity in _databaseService.SelectIrregularities())
            {
                if (_verbsById.TryGetValue(irregularity.VerbId, out var verb))
                    verb.Irregularity = irregularity;
            }
            // Runs after the verbs are loaded, so each Verb holds the resolved TranslationLanguage
            // before anything reads Translation.
            UpdateVerbTranslations();

            // Created last because it receives this State with verbs, disabled ids and health
            // already loaded.
            Queues = new Queues(this);
        }

        /// <summary>
        /// Sets or clears the flag bits through the private setter, which persists them and flags a
        /// rebuild. Example: disabling Ar from All applies &amp; ~Ar, which keeps every other
        /// ending bit.
        /// </summary>
        public void EnableEnding(EndingType ending, bool enable)
        {
            if (enable)
            {
                EnabledEndings |= ending;
            }
            else
            {
                EnabledEndings &= ~ending;
            }
        }

        public void EnableRegularity(RegularityType regularity, bool enable)
        {
            if (enable)
            {
                EnabledRegularity |= regularity;
            }
            else
            {
                EnabledRegularity &= ~regularity;
            }
        }
        
        public bool ParadigmIsEnabled(Paradigm paradigm)
        {
            // The Preferences key is "paradigm_" plus Paradigm.Key, and the default comes from
            // _paradigmsEnabledByDefault.
            var defaultValue = _paradigmsEnabledByDefault.Contains(paradigm.Key);
            
            // Migration from old single imperative key
            if (paradigm.Mood == MoodType.Imperative && paradigm.Tense == TenseType.Present)
            {
                // Moves a value saved under the old single imperative key to this key before
                // reading it. The old key is then removed, so the move happens at most once.
                MigrateOldImperativeKey("paradigm_" + paradigm.Key);
            }
            
            return Preferences.Get("paradigm_" + paradigm.Key, defaultValue: defaultValue);
        }

        public void EnableParadigm(Paradigm paradigm, bool enable)
        {
            Preferences.Set("paradigm_" + paradigm.Key, enable);
            Queues.PracticeNeedsRebuilding = true;
        }
        
        public bool ParadigmIsPurchased(Paradigm paradigm)
        {
            // Free paradigms count as purchased for everyone; any other needs Pro.
            if (_freeParadigms.Contains(paradigm.Key)) return true;
            return IsProVersion;
        }

        public List<Paradigm> SelectEnabledAndPurchasedParadigms()
        {
            // A paradigm must be both switched on and purchased. Progressive paradigms are then
            // dropped unless UseProgressiveParadigms is set, whatever their own switch says.
            var selected = Paradigm.ValidParadigms().FindAll(item => ParadigmIsEnabled(item) && ParadigmIsPurchased(item));
            if (!UseProgressiveParadigms)
            {
                selected = selected.FindAll(item => item.Mood != MoodType.Progressive);
            }
            return selected;
        }
        
        public Verb VerbForId(int verbId)
        {
            // Throws KeyNotFoundException for an id that was not loaded.
            return _verbsById[verbId];
        }

        public void AddConjugationsToVerb(Verb verb)
        {
            // Loads conjugations from the database at most once per Verb object; later calls
            // return immediately.
            if (!verb.NeedsConjugations) return;
            var conjugations = _databaseService.ConjugationsForVerb(verb.Id);
            verb.AddConjugations(conjugations);
        }
        
        /// <summary>
        /// Both rank bounds are inclusive; the defaults cover every rank from 0 upward.
        /// </summary>
        public List<Verb> SelectVerbs(bool freeOnly = false, int rankStart = 0, int rankEnd = int.MaxValue)
        {
            var result = new List<Verb>();
            foreach(var verb in _allVerbs)
            {
                if (verb.Rank >= rankStart && verb.Rank <= rankEnd)
                {
                    // Reads as (freeOnly && !IsPro) || !freeOnly. Without freeOnly, every verb in
                    // range passes. With it, only ranks up to Verb.kPaidRank pass: rank 250 passes
                    // and 251 does not.
                    if (freeOnly && verb.IsPro == false || !freeOnly)
                    {
                        result.Add(verb);
                    }
                }
            }
            
            return result;
        }
        
        public List<Verb> VerbsForRhyme(string rhymeId)
        {
            // Verbs sharing the rhyme id, in RhymeIndex order; an unknown id yields an empty list.
            return _allVerbs.Where(item => item.RhymeId == rhymeId)
                .OrderBy(item => item.RhymeIndex)
                .ToList();
        }

        /// <summary>
        /// Each enable or disable method below updates this set together with the database, so
        /// VerbIsEnabled needs no query.
        /// </summary>
        readonly HashSet<int> _disabledVerbsIds;
        
        public bool VerbIsEnabled(Verb verb)
        {
            return !_disabledVerbsIds.Contains(verb.Id);
        }

        public void EnableVerb(Verb verb, bool enable)
        {
            if (enable)
            {
                // Memory and database are updated together, and either direction flags the
                // practice queue for rebuilding.
                _disabledVerbsIds.Remove(verb.Id);
                _databaseService.DisableVerb(verb.Id, false);
            }
            else
            {
                _disabledVerbsIds.Add(verb.Id);
                _databaseService.DisableVerb(verb.Id, true);
            }
            
            Queues.PracticeNeedsRebuilding = true;
        }
        
        public void EnableAllVerbs()
        {
            _disabledVerbsIds.Clear();
            _databaseService.EnableAllVerbs();
            Queues.PracticeNeedsRebuilding = true;
        }
        
        public void DisableAllVerbs()
        {
            foreach (var verb in _allVerbs)
            {
                _disabledVerbsIds.Add(verb.Id);
            }
            // Passes the full in-memory set, which now holds every verb id.
            _databaseService.DisableAllVerbs(_disabledVerbsIds);
            Queues.PracticeNeedsRebuilding = true;
        }
        
        public int DisabledVerbCount()
        {
            return _disabledVerbsIds.Count;
        }

        /// <summary>
        /// Pushes the resolved language to every verb; called from the constructor and when
        /// TranslationLanguage changes.
        /// </summary>
        void UpdateVerbTranslations()
        {
            var language = TranslationLanguage;
            foreach (var verb in _allVerbs)
            {
                verb.SetTranslationLanguage(language);
            }
        }
        
        readonly Dictionary<int, VerbFormHealth> _verbFormsHealth;

        public VerbFormHealth HealthForVerbForm(int verbFormId)
        {
            // A form with no cached row gets a new default object (Value kDefault), which is not
            // added to the cache.
            if (_verbFormsHealth.ContainsKey(verbFormId))
                return _verbFormsHealth[verbFormId];
            return VerbFormHealth.CreateDefault(verbFormId);
        }
        
        public VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase)
        {
            // Each rating raises the hint counter stored under the ShowRateAnswerHint key until it
            // reaches kRateAnswerHintLimit; from then on the hint is hidden.
            var showRateAnswerHintCounter = Preferences.Get(nameof(ShowRateAnswerHint), 0);
            if (showRateAnswerHintCounter < kRateAnswerHintLimit)
            {
                Preferences.Set(nameof(ShowRateAnswerHint), ++showRateAnswerHintCounter);
            }
            
            // The database computes the new health, and the cache takes its result so
            // HealthForVerbForm returns the same value.
            var result = _databaseService.ModifyVerbFormHealth(verbFormId, increase);
            _verbFormsHealth[verbFormId] = result;
            return result;
        }
        
        public void ExcludeVerbForm(int verbFormId, bool exclude)
        {
            // Id 0 is ignored, and nothing is flagged for rebuilding in that case.
            if (verbFormId == 0)
                return;
            
            if (exclude)
            {
                // Caches the excluded health returned by the database.
                var excludedHealth = _databaseService.ExcludeVerbForm(verbFormId);
                _verbFormsHealth[verbFormId] = excludedHealth;
            }
            else
            {
                _databaseService.RestoreExcludedVerbForm(verbFormId);
                // Dropping the cache entry makes HealthForVerbForm return a fresh default for the
                // restored form.
                if (_verbFormsHealth.ContainsKey(verbFormId))
                {
                    _verbFormsHealth.Remove(verbFormId);
                }
            }
            
            Queues.PracticeNeedsRebuilding = true;
        }
        
        public void ResetVerbFormsHealth()
        {
            _databaseService.ResetVerbFormsHealth();
            // Clears the cache along with the database, so every form reads as default afterwards.
            _verbFormsHealth.Clear();
        }
        
        public List<HistoryRecord> SelectPracticeHistory()
        {
            return _databaseService.SelectPracticeHistory();
        }
        
        public void AddPracticeHistoryRecord(int verbFormId, string verbForm, VerbFormHealth oldHealth, VerbFormHealth newHealth)
        {
            // Only the numeric Value of each health object is recorded.
            _databaseService.AddPracticeHistoryRecord(verbFormId, verbForm, oldHealth.Value, newHealth.Value);
        }
        
        public void ResetPracticeHistory()
        {
            _databaseService.DeletePracticeHistory();
        }

        public void SaveProPurchase()
        {
            IsProVersion = true;
            var deviceId = GetDeviceId();
            // Stores the device hash rather than a flag, which is what the constructor compares
            // against on the next start.
            Preferences.Set(nameof(IsProVersion), deviceId);
            // Queues is null until the constructor's last step, so the rebuild flag is set only
            // once the queues exist.
            if (Queues != null)
                Queues.PracticeNeedsRebuilding = true;
        }

        public void CheckDailyGoal()
        {
            // The day counts from 5 am. Example: at 03:00 the boundary is yesterday 05:00, so a
            // launch at yesterday 06:00 keeps progress. At 10:00 the boundary is today 05:00, so a
            // launch at 04:00 today resets it. A LastLaunch of 0 always resets.
            DateTime dailyGoalAccountingThreshold = DateTime.Today.AddHours(5); // 5 am
            if (DateTime.Now.Hour < 5) // Before 5 am
            {
                dailyGoalAccountingThreshold = dailyGoalAccountingThreshold.AddDays(-1); // Yesterday 5 am
            }

            if (TimeTools.LocalDateTimeFromUtcTimestamp(LastLaunch) < dailyGoalAccountingThreshold)
            {
                GoalProgress = 0;
            }
            
            // Recorded after the check, so the next call compares against this launch.
            LastLaunch = TimeTools.UtcNow;
        }
        
        public void OpenStoreReviewPage()
        {
            // Only physical iOS and Android devices open the store page; other physical platforms
            // do nothing, and non-physical devices only log.
            if (DeviceInfo.DeviceType == DeviceType.Physical)
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    _storeReview.OpenStoreReviewPage("YOUR_APP_STORE_ID");
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    _storeReview.OpenStoreReviewPage("YOUR_ANDROID_PACKAGE_NAME");
                }
            }
            else
            {
                Dlog.Info("Store can be opened only on device");
            }
        }

        string GetDeviceId()
        {
            // Depends only on the manufacturer and model strings, hashed to uppercase hex by
            // GetSha256Hash.
            return Tools.GetSha256Hash(DeviceInfo.Manufacturer + DeviceInfo.Model);
        }

        void UpdateReminders()
        {
            // Cancels every scheduled notification first, so turning reminders off or changing the
            // time leaves no earlier one behind.
            LocalNotificationCenter.Current.CancelAll();
            
            if (UseReminders)
            {
                _messenger.Value?.Publish(new NotificationsEnabledMessage(this));
                // A single notification with fixed id 100 repeating daily at ReminderTime. The
                // ReminderTime setter has already moved its date to the next occurrence.
                var request = new NotificationRequest
                {
                    NotificationId = 100,
                    Title = Tools.GetText(nameof(RemindersViewModel), "notification.title"),
                    Schedule = {
                        NotifyTime = ReminderTime,
                        RepeatType = NotificationRepeat.Daily,
                    }
                };
                
                LocalNotificationCenter.Current.Show(request);
            }
        }
        
        void MigrateDisabledVerbs()
        {
            // Preference flag marking the move of old per-verb disabled flags into the database as
            // done.
            var migrationKey = "didMigrateDisabledVerbs";
            
            // Skip migration for new users
            if (LastLaunch == 0)
            {
                // A LastLaunch of 0 is taken as a fresh install: the flag is set and the loop is
                // skipped.
                Preferences.Set(migrationKey, true);
                return;
            }
            
            if (Preferences.ContainsKey(migrationKey))
            {
                return;
            }

            foreach (var verb in _allVerbs)
            {
                // Old flags were stored under "verb_" plus the Spanish name; each true flag
                // becomes a disabled row in the database, and its key is removed.
                var prefKey = "verb_" + verb.Spanish;
                if (Preferences.Get(prefKey, defaultValue: false))
                {
                    _databaseService.DisableVerb(verb.Id, disable: true);
                    
                    Preferences.Remove(prefKey);
                }
            }
            
            Preferences.Set(migrationKey, true);
        }
        
        void MigrateOldImperativeKey(string newKey)
        {
            var oldKey = "paradigm_imperative";
            if (Preferences.ContainsKey(oldKey))
            {
                var oldValue = Preferences.Get(oldKey, defaultValue: false);
                Preferences.Remove(oldKey);
                Preferences.Set(newKey, oldValue);
            }
        }
    }
    
    /// <summary>
    /// Database row for one verb, plus conjugations loaded later, the chosen translation and
    /// regularity checks for the gerund and participle; members marked SQLite.Ignore are not
    /// columns.
    /// </summary>
    public class Verb
    {
        /// <summary>
        /// Verbs ranked above this are Pro; rank 250 itself is free.
        /// </summary>
        public const int kPaidRank = 250;
        
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        
        [SQLite.Indexed]
        public int Rank { get; set; }

        public EndingType Ending { get; set; }
        public Reflexive Reflexive { get; set; }
        public string Spanish { get; set; }
        public string English { get; set; }
        public string German { get; set; }
        public string Russian { get; set; }
        
        public string Gerund { get; set; }
        public bool GerundIsRegular => GerundRegularity() == RegularityType.Regular;
        public string Participle { get; set; }
        public bool ParticipleIsRegular => ParticipleRegularity() == RegularityType.Regular;

        public string RhymeId { get; set; }
        public int RhymeIndex { get; set; }
        public RhymeLength RhymeLength { get; set; }
        
        [SQLite.Ignore]
        public Irregularity Irregularity { get; set; }
        
        [SQLite.Ignore]
        public bool IsPro => Rank > kPaidRank;

        [SQLite.Ignore]
        public bool NeedsConjugations => _conjugations == null;
        
        [SQLite.Ignore]
        public string NormalizedSpanish => Spanish.Replace('í', 'i');
        
        [SQLite.Ignore]
        public string Translation
        {
            get
            {
                // If SetTranslationLanguage was never called, the UI culture code decides, not the
                // TranslationLanguage preference.
                if (_translation == null)
                {
                    SetTranslationLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                }
                return _translation;
            }
        }
        
        string _translation = null;
        /// <summary>
        /// Maps mood, then tense, then the perfect flag to one Conjugation; null until
        /// AddConjugations runs.
        /// </summary>
        Dictionary<MoodType, Dictionary<TenseType, Dictionary<bool, Conjugation>>> _conjugations;
        
        public void AddConjugations(List<Conjugation> conjugations)
        {
            // Replaces any previous conjugations. Only the four seeded moods are accepted, and a
            // conjugation with any other mood throws KeyNotFoundException. A later entry with the
            // same mood, tense and perfect flag overwrites an earlier one.
            _conjugations = new Dictionary<MoodType, Dictionary<TenseType, Dictionary<bool, Conjugation>>>
            {
                [MoodType.Indicative] = new Dictionary<TenseType, Dictionary<bool, Conjugation>>(),
                [MoodType.Subjunctive] = new Dictionary<TenseType, Dictionary<bool, Conjugation>>(),
                [MoodType.Imperative] = new Dictionary<TenseType, Dictionary<bool, Conjugation>>(),
                [MoodType.Progressive] = new Dictionary<TenseType, Dictionary<bool, Conjugation>>(),
            };
            
            foreach (var conjugation in conjugations)
            {
                if (!_conjugations[conjugation.Mood].ContainsKey(conjugation.Tense))
                {
                    _conjugations[conjugation.Mood][conjugation.Tense] = new Dictionary<bool, Conjugation>();
                }

                _conjugations[conjugation.Mood][conjugation.Tense][conjugation.IsPerfect] = conjugation;
            }
        }
        
        public Conjugation GetConjugation(MoodType mood, TenseType tense, bool isPerfect)
        {
            // Throws NullReferenceException if conjugations were never loaded, and
            // KeyNotFoundException for a missing mood, tense or perfect flag; call
            // State.AddConjugationsToVerb first.
            return _conjugations[mood][tense][isPerfect];
        }
        
        public Conjugation GetConjugation(Paradigm paradigm)
        {
            return GetConjugation(paradigm.Mood, paradigm.Tense, paradigm.IsPerfect);
        }

        /// <summary>
        /// Compares Gerund with the ending rule applied to Spanish minus its last two letters; a
        /// Spanish shorter than two characters throws. Example: hablar gives habl + ando, so
        /// hablando is Regular; leer gives le + yendo, so leyendo is Orthography. Any other form is
        /// Irregular.
        /// </summary>
        public RegularityType GerundRegularity()
        {
            if (Reflexive == Reflexive.Always)
            {
                // Verbs that are always reflexive are checked against the ándose and iéndose
                // endings; the yendo check is the same as for other verbs.
                var verbWithoutEnding = Spanish.Substring(0, Spanish.Length - 2);
                if (Ending == EndingType.Ar && Gerund == verbWithoutEnding + "ándose")
                    return RegularityType.Regular;
                if ((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == verbWithoutEnding + "iéndose")
                    return RegularityType.Regular;
                if ((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == verbWithoutEnding + "yendo")
                    return RegularityType.Orthography;
            }
            else
            {
                var verbWithoutEnding = Spanish.Substring(0, Spanish.Length - 2);
                if (Ending == EndingType.Ar && Gerund == verbWithoutEnding + "ando")
                    return RegularityType.Regular;
                if ((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == verbWithoutEnding + "iendo")
                    return RegularityType.Regular;
                // According to RAE decendir drops unstressed i
                if (Ending == EndingType.Er || Ending == EndingType.Ir)
                {
                    if (Gerund == verbWithoutEnding + "yendo")
                        return RegularityType.Orthography;
                }
            }
            return RegularityType.Irregular;
        }
        
        public RegularityType ParticipleRegularity()
        {
            // Same stem rule. Example: comer with comido is Regular, leer with le + ído is
            // Orthography, and hacer with hecho is Irregular.
            var verbWithoutEnding = Spanish.Substring(0, Spanish.Length - 2);
            if (Ending == EndingType.Ar && Participle == verbWithoutEnding + "ado")
                return RegularityType.Regular;
            if ((Ending == EndingType.Er || Ending == EndingType.Ir) && Participle == verbWithoutEnding + "ido")
                return RegularityType.Regular;
            // According to RAE decendir drops unstressed i
            if (Ending == EndingType.Er || Ending == EndingType.Ir)
            {
                if (Participle == verbWithoutEnding + "ído")
                    return RegularityType.Orthography;
            }
            return RegularityType.Irregular;
        }

        public bool IsRegular(Paradigm paradigm, PronounType pronoun)
        {
            // A verb without an Irregularity row is regular for every paradigm and pronoun.
            if (Irregularity == null) return true;
            return Irregularity.RegularityForParadigm(paradigm).RegularityForPronoun(pronoun) == RegularityType.Regular;
        }

        public void SetTranslationLanguage(string language)
        {
            // De and Ru pick German and Russian; any other code, including null, picks English.
            if (language == Lang.De)
            {
                _translation = German;
            }
            else if (language == Lang.Ru)
            {
                _translation = Russian;
            }
            else
            {
                _translation = English;
            }
        }
        
        public override string ToString()
        {
            return Spanish;
        }
    }
    
    /// <summary>
    /// Per-form score stored by id. The constants name an excluded value of 0 and a scale from kMin
    /// 1 to kMax 7, with new forms at kDefault 5; nothing here clamps Value.
    /// </summary>
    public class VerbFormHealth
    {
        /// <summary>
        /// 18 hours in seconds: 18 * 60 * 60 = 64800.
        /// </summary>
        public const int kTimeStep = 18 * 60 * 60;
        public const int kExcluded = 0;
        public const int kMin = 1;
        public const int kDefault = 5;
        public const int kMax = 7;

        [SQLite.PrimaryKey] public int Id { get; set; }
        public uint Value { get; set; } = kDefault;
        /// <summary>
        /// Unix seconds of the last change; null in objects made by CreateDefault or
        /// CreateExcluded.
        /// </summary>
        public long? LastChangeUtc { get; set; }

        public static VerbFormHealth CreateDefault(int verbFormId)
        {
            return new VerbFormHealth { Id = verbFormId };
        }
        
        public static VerbFormHealth CreateExcluded(int verbFormId)
        {
            return new VerbFormHealth { Id = verbFormId, Value = kExcluded };
        }
    }

    public static class TimeTools
    {
        /// <summary>
        /// Whole Unix seconds in UTC; this is the format stored in LastLaunch.
        /// </summary>
        public static long UtcNow => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        
        public static DateTime UtcDateTimeFromUtcTimestamp(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        public static DateTime LocalDateTimeFromUtcTimestamp(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }

        public static long LocalDayStartTimestamp()
        {
            // Subtracts local midnight of the Unix epoch day from local midnight today as
            // wall-clock times; no UTC offset is applied to either side.
            var diff = DateTime.Today - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            return (long)diff.TotalSeconds;
        }
        
        public static string TimeStringFromSeconds(float totalSeconds, bool showHours)
        {
            // Fractions are truncated. Example: 3725 seconds gives 5 seconds, 2 minutes and 1
            // hour, so "01:02:05" with hours or "02:05" without; without hours, whole hours are
            // dropped.
            var seconds = (int)(totalSeconds % 60);
            var minutes = (int)((totalSeconds % (60 * 60)) / 60);
            var result = $"{minutes:D2}:{seconds:D2}";
            if (showHours)
            {
                var hours = (int)(totalSeconds / (60 * 60));
                result = $"{hours:D2}:{result}";
            }
            return result;
        }
    }

    public static class Tools
    {
        static readonly Random _rng = new Random();
        
        /// <summary>
        /// In-place Fisher–Yates shuffle. Each step swaps the last unshuffled slot with a random
        /// index at or below it; lists of 0 or 1 items stay as they are.
        /// </summary>
        public static void Shuffle<T>(
            this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = _rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
        
        public static string GetSha256Hash(this string text)
        {
            // Null or empty input returns an empty string without hashing. Otherwise the UTF-8
            // bytes are hashed and returned as 64 uppercase hex characters without dashes.
            if (String.IsNullOrEmpty(text)) return String.Empty;
            
            using (var sha = new System.Security.Cryptography.SHA256Managed())
            {
                var textData = System.Text.Encoding.UTF8.GetBytes(text);
                var hash = sha.ComputeHash(textData);
                return BitConverter.ToString(hash).Replace("-", String.Empty);
            }
        }
        
        /// <summary>
        /// Looks up name under the view model's runtime type name. A missing or empty text is
        /// logged and replaced by "&lt;MISSING&gt;" rather than thrown.
        /// </summary>
        public static string GetText(this MvvmCross.ViewModels.MvxViewModel viewModel, string name)
        {
            var resx = MvvmCross.Mvx.IoCProvider.GetSingleton<MvvmCross.Plugin.ResxLocalization.MvxResxTextProvider>();
            var result = resx.GetText(null, viewModel.GetType().Name, name);
            if (String.IsNullOrEmpty(result))
            {
                Dlog.Error("Missing text for \"" + name + "\" in " + viewModel.GetType().Name);
                return "<MISSING>";
            }
            return result;
        }
        
        /// <summary>
        /// Same lookup with the type name passed as a string, so code outside a view model, such as
        /// UpdateReminders, can use a view model's texts.
        /// </summary>
        public static string GetText(string type, string name)
        {
            var resx = MvvmCross.Mvx.IoCProvider.GetSingleton<MvvmCross.Plugin.ResxLocalization.MvxResxTextProvider>();
            var result = resx.GetText(null, type, name);
            if (String.IsNullOrEmpty(result))
            {
                Dlog.Error("Missing text for \"" + name + "\" in shared texts");
                return "<MISSING>";
            }
            return result;
        }
        
        public static string FirstToUpper(this string input)
        {
            // Uppercases only the first character with the current culture and keeps the rest;
            // null and empty input throw.
            switch (input)
            {
                case null: throw new ArgumentNullException(nameof(input));
                case "" : throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                default : return input[0].ToString().ToUpper() + input.Substring(1);
            }
        }

        public static bool IsRussianUI()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru;
        }
    }
}
