/*
 * Bot difficulty tiers; BotsHelper fills each match's bots hardest first.
 */
namespace SyvaNix.SomethingIO.Managers
{
    public enum BotDifficulty
    {
        Easy,
        Medium,
        Hard
    }
}
