using System.IO;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Saves go to a fresh folder of this test run, never to a player's. Outside any namespace, so it
/// applies to every test of the assembly.
/// </summary>
[SetUpFixture]
public class TestEnvironment
{
    [OneTimeSetUp]
    public void UseTemporarySaveFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "veldavel-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
    }
}
