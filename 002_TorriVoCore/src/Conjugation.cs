using SQLite;

namespace TorriVo.Core
{
    /// <summary>
    /// One paradigm of one verb: a form per pronoun. The imperative has no form for yo.
    /// </summary>
    public class Conjugation
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int VerbId { get; set; }

        public MoodType Mood { get; set; }
        public TenseType Tense { get; set; }
        public bool IsPerfect { get; set; }

        public string Yo { get; set; }
        public string Tu { get; set; }
        public string El { get; set; }
        public string Nosotros { get; set; }
        public string Vosotros { get; set; }
        public string Ellos { get; set; }

        public string VerbFormForPronoun(PronounType pronoun)
        {
            switch (pronoun)
            {
                case PronounType.Yo: return Yo;
                case PronounType.Tu: return Tu;
                case PronounType.El: return El;
                case PronounType.Nosotros: return Nosotros;
                case PronounType.Vosotros: return Vosotros;
                default: return Ellos;
            }
        }

        /// <summary>
        /// A verb form's id reads as decimal digits: verb id, mood, tense, perfect flag, pronoun.
        /// Verb ids start at 1, so no form has id 0. Example: verb 6, subjunctive imperfect, tú is
        /// 61201.
        /// </summary>
        public static int ResolveId(int verbId, Paradigm paradigm, PronounType pronoun)
        {
            return verbId * 10000 + (int)paradigm.Mood * 1000 + (int)paradigm.Tense * 100 + (paradigm.IsPerfect ? 10 : 0) + (int)pronoun;
        }

        public static (int verbId, MoodType mood, TenseType tense, bool isPerfect, PronounType pronoun) PropertiesFromId(int id)
        {
            return (id / 10000, (MoodType)(id / 1000 % 10), (TenseType)(id / 100 % 10), id / 10 % 10 == 1, (PronounType)(id % 10));
        }
    }

    /// <summary>
    /// Which forms of a verb stray from the regular pattern. Forms holds "key=CCCCCC" entries
    /// separated by ";", one letter per pronoun (R regular, O spelling change, I irregular); a
    /// paradigm that is not listed is regular throughout.
    /// </summary>
    public class Irregularity
    {
        [PrimaryKey]
        public int VerbId { get; set; }

        public string Forms { get; set; }

        public ParadigmRegularity RegularityForParadigm(Paradigm paradigm)
        {
            foreach (var entry in (Forms ?? string.Empty).Split(';'))
            {
                var parts = entry.Split('=');
                if (parts.Length == 2 && parts[0] == paradigm.Key)
                    return new ParadigmRegularity(parts[1]);
            }
            return new ParadigmRegularity(string.Empty);
        }
    }

    public class ParadigmRegularity
    {
        readonly string _letters;

        public ParadigmRegularity(string letters) => _letters = letters;

        public RegularityType RegularityForPronoun(PronounType pronoun)
        {
            var index = (int)pronoun;
            if (index >= _letters.Length)
                return RegularityType.Regular;
            switch (_letters[index])
            {
                case 'I': return RegularityType.Irregular;
                case 'O': return RegularityType.Orthography;
                default: return RegularityType.Regular;
            }
        }
    }
}
