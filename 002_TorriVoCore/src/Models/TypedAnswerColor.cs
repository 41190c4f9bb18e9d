namespace TorriVo.Core.Models
{
    /// <summary>
    /// The colour of one typed letter: Yellow marks a letter right but for its accent.
    /// </summary>
    public enum TypedAnswerColor
    {
        Normal,
        Green,
        Yellow,
        Red
    }
}
