using System.Collections.Generic;
using System.Linq;

namespace TorriVo.Core
{
    /// <summary>
    /// The spaced-repetition queue of verb forms to practise, and the queue of rhyme groups.
    /// Health counts how much a form still needs practice: 7 is the weakest, 1 the best known, 0
    /// excluded. A form is due once (7 - health) time steps have passed since its last
    /// change, so weak forms come back soon and well known ones wait up to 108 hours.
    /// </summary>
    public class Queues
    {
        readonly State _state;
        List<int> _practiceForms = new List<int>();
        List<string> _rhymeIds = new List<string>();
        int _rhymeIndex = -1;

        public Queues(State state)
        {
            _state = state;
            RebuildRhymes();
        }

        public bool PracticeNeedsRebuilding { get; set; } = true;

        public int CurrentVerbFormId { get; private set; }

        /// <summary>
        /// True while nothing is due and forms still waiting are served instead.
        /// </summary>
        public bool UsingCooldownForms { get; private set; }

        static long IntervalForHealth(uint health) => (VerbFormHealth.kMax - health) * (long)VerbFormHealth.kTimeStep;

        /// <summary>
        /// Every form the settings let the learner practise: enabled verbs in the rank range that
        /// are free or bought, of enabled endings, in enabled and bought paradigms, for enabled
        /// pronouns (the imperative has no yo), of an enabled regularity, and not excluded.
        /// </summary>
        public void RebuildPractice()
        {
            var forms = new List<int>();
            var paradigms = _state.SelectEnabledAndPurchasedParadigms();
            var pronouns = _state.EnabledPronouns;
            var regularity = _state.EnabledRegularity;
            var endings = _state.EnabledEndings;
            var verbs = _state.SelectVerbs(!_state.IsProVersion, _state.PracticeRangeStart, _state.PracticeRangeEnd);
            foreach (var verb in verbs.Where(v => _state.VerbIsEnabled(v) && (endings & v.Ending) != 0))
            {
                foreach (var paradigm in paradigms)
                {
                    var paradigmRegularity = verb.Irregularity?.RegularityForParadigm(paradigm);
                    foreach (var pronoun in pronouns)
                    {
                        if (!paradigm.HasPronoun(pronoun))
                            continue;
                        var formRegularity = paradigmRegularity?.RegularityForPronoun(pronoun) ?? RegularityType.Regular;
                        if ((regularity & formRegularity) == 0)
                            continue;
                        forms.Add(Conjugation.ResolveId(verb.Id, paradigm, pronoun));
                    }
                }
            }
            _practiceForms = forms;
            PracticeNeedsRebuilding = false;
        }

        /// <summary>
        /// Picks the next form: the weakest due form, ties at random, or, with nothing due, the
        /// waiting form that is due soonest. With avoidCurrent the current form is picked again only
        /// when it is the only one. Returns false when no form can be practised.
        /// </summary>
        public bool PrepareNextVerb(bool avoidCurrent)
        {
            var now = TimeTools.UtcNow;
            var candidates = _practiceForms
                .Select(id => (id, health: _state.HealthForVerbForm(id)))
                .Where(form => form.health.Value != VerbFormHealth.kExcluded)
                .ToList();
            if (candidates.Count == 0)
            {
                CurrentVerbFormId = 0;
                UsingCooldownForms = false;
                return false;
            }
            if (avoidCurrent && candidates.Count > 1)
                candidates.RemoveAll(form => form.id == CurrentVerbFormId);

            candidates.Shuffle();
            var due = candidates.Where(form => DueTime(form.health) <= now).ToList();
            UsingCooldownForms = due.Count == 0;
            var next = UsingCooldownForms
                ? candidates.OrderBy(form => DueTime(form.health)).First()
                : due.OrderByDescending(form => form.health.Value).First();

            CurrentVerbFormId = next.id;
            _state.AddConjugationsToVerb(_state.VerbForId(Conjugation.PropertiesFromId(next.id).verbId));
            return true;
        }

        static long DueTime(VerbFormHealth health)
            => health.LastChangeUtc.HasValue ? health.LastChangeUtc.Value + IntervalForHealth(health.Value) : 0;

        /// <summary>
        /// The rhyme groups of the enabled rhyme lengths, in order or shuffled as set.
        /// </summary>
        public void RebuildRhymes()
        {
            var lengths = new HashSet<RhymeLength>();
            if (_state.UseShortRhymes) lengths.Add(RhymeLength.Short);
            if (_state.UseMediumRhymes) lengths.Add(RhymeLength.Medium);
            if (_state.UseLongRhymes) lengths.Add(RhymeLength.Long);

            _rhymeIds = _state.SelectVerbs()
                .Where(verb => !string.IsNullOrEmpty(verb.RhymeId) && lengths.Contains(verb.RhymeLength))
                .Select(verb => verb.RhymeId)
                .Distinct()
                .ToList();
            if (_state.ShuffleRhymes)
                _rhymeIds.Shuffle();
            _rhymeIndex = -1;
        }

        /// <summary>
        /// The next rhyme group, starting over after the last; null when no group is enabled.
        /// </summary>
        public string NextRhymeId()
        {
            if (_rhymeIds.Count == 0)
                return null;
            _rhymeIndex = (_rhymeIndex + 1) % _rhymeIds.Count;
            return _rhymeIds[_rhymeIndex];
        }
    }
}
