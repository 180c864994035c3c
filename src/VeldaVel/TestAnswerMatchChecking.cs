/*
 * An NUnit test that fixes the color QuizQuestion.GetAnswerMatchColor returns for a guess checked
 * against a stored answer. Exact guesses and guesses missing one letter must be GREEN, looser ones
 * YELLOW, and unrelated ones RED.
 */
using NUnit.Framework;
using Wellador;
using UnityEngine;
using TMPro;

namespace VeldaVel
{
  public class TestAnswerMatchChecking : MonoBehaviour
  {
    [Test]
    public void TestDiceCoefficient()
    {
      // GREEN
      string userGuess = "cheswick";
      string actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.GREEN);

      userGuess = "cheswik";
      actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.GREEN);

      // YELLOW
      userGuess = "heswik";
      actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.YELLOW);

      userGuess = "chester";
      actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.YELLOW);

      // RED
      userGuess = "chango";
      actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.RED);

      userGuess = "carlo";
      actualAnswer = "cheswick";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.RED);
      
      // SECOND TEST
      userGuess = "cheswik";
      // Here the answer lists alternatives separated by commas. A guess close to one alternative,
      // or to its words, is expected to be GREEN.
      actualAnswer = "cheswick, cheswick the hamster";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.GREEN);

      userGuess = "cheswick hamster";
      actualAnswer = "cheswick, cheswick the hamster";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.GREEN);

      // KNOWN BUGS
      userGuess = "soupe a loignon";
      // Expects a guess without the accent and the apostrophe to count as GREEN against the
      // accented alternative.
      actualAnswer = "onion soup, soupe à l'oignon";
      Assert.That(QuizQuestion.GetAnswerMatchColor(userGuess, actualAnswer) == AnswerMatchColors.GREEN);
    }
  }
}
