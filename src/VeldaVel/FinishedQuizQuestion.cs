using System;

namespace VeldaVel
{
    /// <summary>
    /// A quiz question the player has solved and the fame it earned.
    /// </summary>
    [Serializable]
    public class FinishedQuizQuestion
    {
        public string quizQuestionId;
        public uint fameRewardsEarned;
    }
}
