using UnityEngine;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// The orca's taunts. They go through the bears' banner, which shares one cooldown for all.
    /// </summary>
    public static class OrcaBattleDialogue
    {
        /// <summary>The two arrays share one index, so keep them the same length and order.</summary>
        private static readonly string[] LinesRussian =
        {
            "Вода — моя территория!", "Тюлень на обед? Отличная идея!", "Плыви быстрее, малыш!",
            "От моего хвоста не уйдёшь!", "Я слышу тебя издалека!", "Касатки не сдаются!",
            "Ещё кружок по льдине?", "Какой шустрый обед!"
        };

        private static readonly string[] LinesEnglish =
        {
            "The water is my territory!", "Seal for lunch? Great idea!", "Swim faster, little one!",
            "You can't escape my tail!", "I can hear you from afar!", "Orcas never give up!",
            "One more lap around the floe?", "What a speedy lunch!"
        };

        /// <summary>-1 until a line has been shown.</summary>
        private static int lastLine = -1;

        public static bool TryShow(OrcaBoss orca)
        {
            if (orca == null || !orca.IsAlive) return false;
            // An offset of 1 to Length-1 from the last line never lands on it again.
            int index = lastLine < 0 ? Random.Range(0, LinesRussian.Length)
                : (lastLine + Random.Range(1, LinesRussian.Length)) % LinesRussian.Length;
            // A line refused by the shared cooldown was not seen, so it does not count as the last.
            if (!BearBattleDialogue.TryShowOrca(LinesRussian[index], LinesEnglish[index])) return false;
            lastLine = index;
            return true;
        }
    }
}
