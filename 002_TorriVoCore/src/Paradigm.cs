using System.Collections.Generic;
using System.Linq;

namespace TorriVo.Core
{
    /// <summary>
    /// One conjugation table: a mood, a tense and whether it is the compound (perfect) form. The
    /// negative imperative is the imperative's second table, marked by the perfect flag. Get hands
    /// out one shared instance per paradigm, so paradigms compare with ==.
    /// </summary>
    public class Paradigm
    {
        static readonly List<Paradigm> _validParadigms = new List<Paradigm>
        {
            new Paradigm(MoodType.Indicative, TenseType.Present, false, "indicative.present"),
            new Paradigm(MoodType.Indicative, TenseType.Preterite, false, "indicative.preterite"),
            new Paradigm(MoodType.Indicative, TenseType.Imperfect, false, "indicative.imperfect"),
            new Paradigm(MoodType.Indicative, TenseType.Conditional, false, "indicative.conditional"),
            new Paradigm(MoodType.Indicative, TenseType.Future, false, "indicative.future"),
            new Paradigm(MoodType.Indicative, TenseType.Present, true, "indicative.present.perfect"),
            new Paradigm(MoodType.Indicative, TenseType.Preterite, true, "indicative.preterite.perfect"),
            new Paradigm(MoodType.Indicative, TenseType.Past, true, "indicative.past.perfect"),
            new Paradigm(MoodType.Indicative, TenseType.Conditional, true, "indicative.conditional.perfect"),
            new Paradigm(MoodType.Indicative, TenseType.Future, true, "indicative.future.perfect"),
            new Paradigm(MoodType.Subjunctive, TenseType.Present, false, "subjunctive.present"),
            new Paradigm(MoodType.Subjunctive, TenseType.Imperfect, false, "subjunctive.imperfect"),
            new Paradigm(MoodType.Subjunctive, TenseType.ImperfectAlt, false, "subjunctive.imperfectAlt"),
            new Paradigm(MoodType.Subjunctive, TenseType.Future, false, "subjunctive.future"),
            new Paradigm(MoodType.Subjunctive, TenseType.Present, true, "subjunctive.present.perfect"),
            new Paradigm(MoodType.Subjunctive, TenseType.Past, true, "subjunctive.past.perfect"),
            new Paradigm(MoodType.Subjunctive, TenseType.Future, true, "subjunctive.future.perfect"),
            new Paradigm(MoodType.Imperative, TenseType.Present, false, "imperative.affirmative"),
            new Paradigm(MoodType.Imperative, TenseType.Present, true, "imperative.negative"),
            new Paradigm(MoodType.Progressive, TenseType.Present, false, "progressive.present"),
            new Paradigm(MoodType.Progressive, TenseType.Preterite, false, "progressive.preterite"),
            new Paradigm(MoodType.Progressive, TenseType.Imperfect, false, "progressive.imperfect"),
            new Paradigm(MoodType.Progressive, TenseType.Conditional, false, "progressive.conditional"),
            new Paradigm(MoodType.Progressive, TenseType.Future, false, "progressive.future"),
        };

        Paradigm(MoodType mood, TenseType tense, bool isPerfect, string key)
        {
            Mood = mood;
            Tense = tense;
            IsPerfect = isPerfect;
            Key = key;
        }

        /// <summary>
        /// Names the paradigm in preferences ("paradigm_" + Key) and in the irregularity data.
        /// </summary>
        public string Key { get; }
        public MoodType Mood { get; }
        public TenseType Tense { get; }
        public bool IsPerfect { get; }

        /// <summary>
        /// A new list each call, so callers may filter it in place.
        /// </summary>
        public static List<Paradigm> ValidParadigms() => _validParadigms.ToList();

        /// <summary>
        /// Null for a combination that no paradigm has.
        /// </summary>
        public static Paradigm Get(MoodType mood, TenseType tense, bool isPerfect)
            => _validParadigms.FirstOrDefault(p => p.Mood == mood && p.Tense == tense && p.IsPerfect == isPerfect);

        /// <summary>
        /// Spanish names are the grammar's own ("pretérito", "subjuntivo"); the others are the
        /// translated full names. The imperatives carry their whole name in the mood.
        /// </summary>
        public (string tenseName, string moodName) TenseAndMoodNames(bool useSpanishNames)
        {
            var mood = Mood.ToString().ToLowerInvariant();
            if (Mood == MoodType.Imperative)
            {
                var name = Tools.GetText("paradigms", IsPerfect ? "imperative.negative" : "imperative");
                return (string.Empty, name);
            }
            if (useSpanishNames)
                return (Tools.GetText("paradigms", Key), Tools.GetText("paradigms", mood));
            return (Tools.GetText("paradigms", Key + ".full"), Tools.GetText("paradigms", mood + ".title").ToLower());
        }

        /// <summary>
        /// The imperative has no form for yo.
        /// </summary>
        public bool HasPronoun(PronounType pronoun) => !(Mood == MoodType.Imperative && pronoun == PronounType.Yo);

        public override string ToString() => Key;
    }
}
