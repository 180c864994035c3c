/*
 * Logs the Dice coefficient for several pairs of strings: a dropped letter, a prefix, an inner
 * substring, and a phrase without its accent and apostrophe. Nothing is asserted, so the test
 * fails only if a comparison throws.
 */
using UnityEngine;
using NUnit.Framework;
using RSG;
using SimpleJSON;
using Wellador;
using DuoVia.FuzzyStrings;

namespace Wellador
{
public class TestFuzzyMatching: MonoBehaviour
{
	[Test]
	public void TestDiceCoefficient() {
		string toCheck = "jobs";
		string toCheckAgainst = "jos";
		Debug.Log("Comparing: " + toCheck + " ?= " + toCheckAgainst);
		Debug.Log("Coefficient: " + toCheck.DiceCoefficient(toCheckAgainst));

		toCheck = "monroe";
		toCheckAgainst = "monr";
		Debug.Log("Comparing: " + toCheck + " ?= " + toCheckAgainst);
		Debug.Log("Coefficient: " + toCheck.DiceCoefficient(toCheckAgainst));

		toCheck = "mickey";
		toCheckAgainst = "ick";
		Debug.Log("Comparing: " + toCheck + " ?= " + toCheckAgainst);
		Debug.Log("Coefficient: " + toCheck.DiceCoefficient(toCheckAgainst));

		toCheck = "soupe à l'oignon";
		toCheckAgainst = "soupe loignon";
		Debug.Log("Comparing: " + toCheck + " ?= " + toCheckAgainst);
		Debug.Log("Coefficient: " + toCheck.DiceCoefficient(toCheckAgainst));

		// Pairs a short prefix with the long phrase, for comparison with the close match above.
		toCheck = "soupe à l'oignon";
		toCheckAgainst = "soup";
		Debug.Log("Comparing: " + toCheck + " ?= " + toCheckAgainst);
		Debug.Log("Coefficient: " + toCheck.DiceCoefficient(toCheckAgainst));
	}
}
}
