/*
 * Quiz question record covering dish, ingredient and trivia forms, with hints and runtime state
 * such as shuffled choices, hints bought and answer history. GetRandomizedChoices shuffles the
 * four trivia options unless an order is already stored. GetAnswerMatchColor grades a typed answer
 * against comma-separated accepted answers, using an exact match or Dice similarity.
 */
using System.Collections.Generic;
using System.Linq;
using Wellador;
using UnityEngine;
using Debug = Wellador.Debug;

namespace VeldaVel
{
	public class QuizQuestion
	{
		public string id;
		public string quizId;
		public uint quizNumber;
		public uint questionNumber;

		public string hint1;
		public string hint2;
		public string hint3;
		
		public string dishImage;
		public string dishIngr1;
		public string dishIngr2;
		public string dishIngr3;
		public string dishIngr4;
		public string dishIngr5;
		public string dishAnswer;

		public string ingr;
		public string ingrAnswer;

		public string triviaQuestion;
		public string triviaImage;
		public string triviaAnswer;
		public string triviaChoice2;
		public string triviaChoice3;
		public string triviaChoice4;

		public string[] randomizedChoices;
		public int fameRewardDeductions;
		public uint hintsPurchased;
		public List<string> answerHistory;

		public AnswerMatchColors correctAnswerColor;

		public Sprite photoSprite;
		public Sprite dishIngrSprite1;

		/// <summary>
		/// Returns the stored order when one is set. Otherwise it builds a new shuffle on each call
		/// without storing it, so a caller that needs a stable order must assign randomizedChoices
		/// itself.
		/// </summary>
		public static string[] GetRandomizedChoices(QuizQuestion question)
		{
			if (question.randomizedChoices != null)
			{
				return question.randomizedChoices;
			}

			string[] choices = { question.triviaAnswer, question.triviaChoice2, question.triviaChoice3, question.triviaChoice4};
			System.Random rnd = new System.Random();

			// OrderBy draws one random key per element and sorts by those keys, which gives a
			// shuffled copy of the four choices.
			return choices.OrderBy(r => rnd.Next()).ToArray();
		}

		public static AnswerMatchColors GetAnswerMatchColor(string givenAnswer, string correctAnswer)
		{
			// The parts are not trimmed, so for "soup, stew" the second accepted answer is " stew"
			// with its leading space.
			string[] validAnswers = correctAnswer.Split(',');

			double highestCoefficient = 0;
			int highestCoefficientIndex = -1;
			for(int i = 0; i < validAnswers.Length; i++) 
			{
				string answer = validAnswers[i];
				// An exact, case-sensitive match with any accepted answer returns GREEN at once.
				if (givenAnswer == answer)
				{
					return AnswerMatchColors.GREEN;
				}

				// The Dice coefficient scores similarity from 0 to 1, where 1 means the strings
				// are identical.
				double coefficient = DuoVia.FuzzyStrings.DiceCoefficientExtensions.DiceCoefficient(givenAnswer, answer);
				Debug.Log("Coefficient for " + answer + " is " + coefficient);

				// A strictly greater test keeps the first of equal scores. If every score is 0,
				// the index stays -1.
				if (coefficient > highestCoefficient)
				{
					highestCoefficient = coefficient;
					highestCoefficientIndex = i;
				}
			}

			Debug.Log("Current answer is " + givenAnswer);
			if (highestCoefficientIndex >= 0)
			{
				Debug.Log("Answer with highest coefficient is " + validAnswers[highestCoefficientIndex] + " at index of " + highestCoefficientIndex + " at coefficient " + highestCoefficient);
			}

			// The best score is graded: 0.67 or more gives green, 0.40 to under 0.67 gives yellow,
			// and anything lower gives red. For example, a score of 0.5 returns YELLOW.
			if (highestCoefficient >= .67)
			{
				Debug.Log("Returning " + AnswerMatchColors.GREEN);
				return AnswerMatchColors.GREEN;
			}
			else if (highestCoefficient >= .40)
			{
				Debug.Log("Returning " + AnswerMatchColors.YELLOW);
				return AnswerMatchColors.YELLOW;
			}
			else
			{
				Debug.Log("Returning " + AnswerMatchColors.RED);
				return AnswerMatchColors.RED;
			}
		}
	}
}
