using System;

namespace TorriVo.Core
{
    /// <summary>
    /// The six persons in the order of a conjugation row; Vosotros is practised only with voseo on.
    /// </summary>
    public enum PronounType
    {
        Yo,
        Tu,
        El,
        Nosotros,
        Vosotros,
        Ellos
    }

    public enum MoodType
    {
        Indicative,
        Subjunctive,
        Imperative,
        Progressive
    }

    public enum TenseType
    {
        Present,
        Preterite,
        Imperfect,
        ImperfectAlt,
        Past,
        Conditional,
        Future
    }

    /// <summary>
    /// An always reflexive verb is stored without "se", which the app adds when it shows it.
    /// </summary>
    public enum Reflexive
    {
        Never,
        Always
    }

    [Flags]
    public enum EndingType
    {
        Ar = 1,
        Er = 2,
        Ir = 4,
        All = Ar | Er | Ir
    }

    [Flags]
    public enum RegularityType
    {
        Regular = 1,
        Orthography = 2,
        Irregular = 4,
        All = Regular | Orthography | Irregular
    }

    public enum RhymeLength
    {
        Short,
        Medium,
        Long
    }

    /// <summary>
    /// None is what an unset preference reads as; State derives the real value from it.
    /// </summary>
    public enum InfinitivesInPractice
    {
        None,
        Both,
        EnglishOnly,
        SpanishOnly
    }

    public enum PurchaseResult
    {
        NotPurchased,
        Purchased,
        Pending
    }

    /// <summary>
    /// Auto is only a stored appearance choice; Theme.Style is always Light or Dark.
    /// </summary>
    public enum ThemeStyle
    {
        Auto,
        Light,
        Dark
    }

    /// <summary>
    /// Two-letter ISO language codes of the translations the verbs carry.
    /// </summary>
    public static class Lang
    {
        public const string En = "en";
        public const string De = "de";
        public const string Ru = "ru";
    }

    public static class Dlog
    {
        public static void Info(object message) => Write("I", message?.ToString());

        public static void Warning(string message) => Write("W", message);

        public static void Error(string message) => Write("E", message);

        // The log goes to stderr, so it never mixes with what the device prints of the screen.
        static void Write(string level, string message) => Console.Error.WriteLine($"[{level}] {message}");
    }
}
