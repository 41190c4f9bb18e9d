/*
 * Declares the core's three outside dependencies. The first is a store for verbs, conjugations,
 * practice history, disabled verbs and per-form health. The second is billing for one purchasable
 * item, and the third is speech for Spanish text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace TorriVo.Core
{
    public interface IDatabaseService
    {
        List<Verb> SelectVerbs();
        List<Irregularity> SelectIrregularities();
        List<Conjugation> ConjugationsForVerb(int verbId);
        List<HistoryRecord> SelectPracticeHistory();
        /// <summary>
        /// Both the health before and after the answer are passed, so a history record carries the
        /// change and not only the result.
        /// </summary>
        void AddPracticeHistoryRecord(int verbFormId, string verbForm, uint oldHealth, uint newHealth);
        void DeletePracticeHistory();
        HashSet<int> SelectDisabledVerbIds();
        void DisableVerb(int verbId, bool disable);
        void DisableAllVerbs(HashSet<int> verbIds);
        void EnableAllVerbs();
        Dictionary<int, VerbFormHealth> SelectVerbFormsHealth();
        /// <summary>
        /// Returns the form's health after the step up or down.
        /// </summary>
        VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase);
        VerbFormHealth ExcludeVerbForm(int verbFormId);
        void RestoreExcludedVerbForm(int verbFormId);
        void ResetVerbFormsHealth();
    }

    public interface IInAppBillingService
    {
        string LastExceptionMessage { get; }
        Task<InAppBillingProduct> FetchProductInfoAsync();
        /// <summary>
        /// None of the billing calls takes a product id, so each acts on one item the
        /// implementation fixes.
        /// </summary>
        Task<PurchaseResult> PurchaseItemAsync();
        Task<PurchaseResult> WasItemPurchasedAsync();
    }

    public interface IPronunciationService
    {
        bool DidInitialize { get; }
        string DebugInfo { get; }
        Task InitializeAsync();
        bool CanPronounceSpanish();
        Task SpeakAsync(string text, bool useEuropeanSpanish);
    }
}
