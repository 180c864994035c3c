/*
 * Checks that CapitalizeFirstLetters uppercases the first letter of each word, keeps runs of
 * spaces, leaves existing capitals alone, and leaves words that start with a digit or underscore
 * unchanged.
 */
using NUnit.Framework;
using Wellador;
using UnityEngine;

namespace Wellador
{
public class TestMiscUtils
{
    [Test]
    public void TestCapitalizeFirstLetters() {
        Assert.That(MiscUtils.CapitalizeFirstLetters("cheswick") == "Cheswick");
        Assert.That(MiscUtils.CapitalizeFirstLetters("cheswick the hamster") == "Cheswick The Hamster");
        Assert.That(MiscUtils.CapitalizeFirstLetters("Cheswick the Hamster") == "Cheswick The Hamster");
        Assert.That(MiscUtils.CapitalizeFirstLetters("cheswick  the   hamster") == "Cheswick  The   Hamster");
        Assert.That(MiscUtils.CapitalizeFirstLetters("1cheswick") == "1cheswick");
        Assert.That(MiscUtils.CapitalizeFirstLetters("_cheswick") == "_cheswick");
    }
}
}
