using System;
using System.Collections.Generic;

namespace VeldaVel
{
    /// <summary>
    /// The per-player progress of one quiz question, saved by Quizzes. The other question data
    /// comes from the quiz record.
    /// </summary>
    [Serializable]
    public struct QuizQuestionSave
    {
        public string id;
        public int fameRewardDeductions;
        public uint hintsPurchased;
        public List<string> answerHistory;
    }
}
