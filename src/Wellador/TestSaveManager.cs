/*
 * Exercises SaveManager in three ways: saving an object through a matching save type and loading
 * it back, checking and clearing a save, and CopyFields moving named members between two types in
 * both directions. Each Option result is matched so that a missing value only logs. The asserts
 * that follow then fail on the unchanged defaults.
 */
using UnityEngine;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using SafetyNet;
using Wellador;

namespace Wellador
{
public class TestSaveManager
{
	[Test]
	public void TestSavingAndLoading() {
		TestClassSmall testClassSmall = new TestClassSmall();
		testClassSmall.variable1 = 555;
		SaveManager.SaveClassObjectToFile<TestClassSmall, TestSaveSmall>("test_class", testClassSmall);

		TestClassSmall testClass2 = new TestClassSmall();
		// The target instance goes in and a loaded object comes back in an Option; if none comes
		// back, testClass2 keeps 111 and the assert against 555 fails.
		Option<TestClassSmall> possibleObject = SaveManager.LoadClassObjectFromFile<TestClassSmall, TestSaveSmall>("test_class", testClass2);
		possibleObject.Match(
			(loadedClass) => {
				testClass2 = loadedClass;
			},
			() => {
				Debug.LogError("Error loading from file!");
			}
		);

		Assert.That(testClassSmall.variable1 == testClass2.variable1, Is.True);
		// A save exists under the key after saving and is gone after ClearSave, which the failed
		// load below relies on.
		Assert.That(SaveManager.HasExistingSave("test_class"), Is.True, "There should be an existing 'test_class' save.");
		SaveManager.ClearSave("test_class");
		Assert.That(SaveManager.HasExistingSave("test_class"), Is.False, "There should be no existing 'test_class' save.");
		// With no save file the load fails and leaves the instance as it was.
		TestClassSmall notLoaded = new TestClassSmall();
		SaveManager.LoadClassObjectFromFile<TestClassSmall, TestSaveSmall>("test_class", notLoaded).MatchSome((loadedClass) => Assert.Fail("Nothing was saved."));
		// 111 is TestClassSmall's field initializer.
		Assert.That(notLoaded.variable1, Is.EqualTo(111));
		// A save that cannot be written is reported as failed.
		string saveFolder = Application.persistentDataPath;
		Application.persistentDataPath = System.IO.Path.Combine(saveFolder, "missing");
		bool saved = SaveManager.SaveToFile("test_class", SaveManager.GenerateSaveFile(new TestSaveSmall()));
		Application.persistentDataPath = saveFolder;
		Assert.That(saved, Is.False);

		TestClass testClass = new TestClass();
		testClass.variable1 = 555;
		testClass.variable2 = 666;
		testClass.variable4 = new SubClass();
		testClass.variable4.subVariable1 = 999;
		// The save covers a property, a nested object and a list as well as a plain field.
		testClass.variable6 = new List<string>();
		testClass.variable6.Add("Alex");
		testClass.variable6.Add("Jordan");
		SaveManager.SaveClassObjectToFile<TestClass, TestSave>("TEST_CLASS", testClass);

		TestClass testClass3 = new TestClass();
		Option<TestClass> possibleObject2 = SaveManager.LoadClassObjectFromFile<TestClass, TestSave>("TEST_CLASS", testClass3);
		possibleObject2.Match(
			(loadedClass) => {
				testClass3 = loadedClass;
			},
			() => {
				Debug.LogError("Error loading from file!");
			}
		);

		Assert.That(testClass.variable1 == testClass3.variable1, Is.True);
		Assert.That(testClass.variable2 == testClass3.variable2, Is.True);
		Assert.That(testClass.variable4.subVariable1 == testClass3.variable4.subVariable1, Is.True);

		// The lists are compared by joining them with commas, so both must hold the same items in
		// the same order.
		Assert.That(String.Join(",", testClass.variable6.ToArray()) == String.Join(",", testClass3.variable6.ToArray()), Is.True);
		// TestClassSmall has no variable2, so the copy stops part way and the load fails.
		SaveManager.LoadClassObjectFromFile<TestClassSmall, TestSave>("TEST_CLASS", new TestClassSmall()).MatchSome((loadedClass) => Assert.Fail("Partly copied."));
	}

	[Test]
	public void TestCopyFields() {
		TestClass testClass = new TestClass();
		testClass.variable1 = 555;
		testClass.variable2 = 666;
		testClass.variable6 = new List<string>();
		testClass.variable6.Add("Alex");
		testClass.variable6.Add("Jordan");

		TestSave testSave = new TestSave();

		Option<TestSave> possibleObject;
		// variable2 is a property on TestClass, so this shows CopyFields handles properties
		// alongside fields and lists.
		possibleObject = SaveManager.CopyFields<TestClass, TestSave>(testClass, testSave, new string[]{"variable1", "variable2", "variable6"});
		possibleObject.Match(
			(save) => {
				testSave = save;
			}, 
			() => {
				Debug.LogError("error copying fields to testSave.");
			}
		);

		Assert.That(testSave.variable1 == 555, Is.True);
		Assert.That(testSave.variable2 == 666, Is.True);
		Assert.That(String.Join(",", testSave.variable6.ToArray()) == "Alex,Jordan", Is.True);
		// New values are set on the save so the copy back to testClass can be told apart from the
		// originals.
		testSave.variable1 = 777;
		testSave.variable2 = 888;

		Option<TestClass> possibleObject2 = SaveManager.CopyFields<TestSave, TestClass>(testSave, testClass, new string[]{"variable1", "variable2", "variable6"});
		possibleObject2.Match(
			(tClass) => {
				testClass = tClass;
			}, 
			() => {
				Debug.LogError("Error copying fields to testClass.");
			}
		);

		Assert.That(testClass.variable1 == 777, Is.True);
		Assert.That(testClass.variable2 == 888, Is.True);
	}

	[Test]
	public void TestCopySubClass() {
		TestClass testClass = new TestClass();
		testClass.variable1 = 777;
		testClass.variable4 = new SubClass();
		testClass.variable4.subVariable1 = 999;

		TestSave testSave = new TestSave();

		Debug.Log("Starting");

		Option<TestSave> possibleObject;
		// Only the two named members are copied; the nested object's value is then read back
		// through testSave.
		possibleObject = SaveManager.CopyFields<TestClass, TestSave>(testClass, testSave, new string[]{"variable1", "variable4"});
		possibleObject.Match(
			(tSave) => {
				testSave = tSave;
			},
			() => {
				Debug.LogError("Error copying fields to testClass.");
			}
		);

		Assert.That(testSave.variable1 == 777, Is.True);
		Assert.That(testSave.variable4.subVariable1 == 999, Is.True);
	}

	[Test]
	public void TestFailureCopyFields() {
		TestClass testClass = new TestClass();
		TestSave testSave = new TestSave();

		Option<TestSave> possibleObject;
		// With variable3 in the list, CopyFields returns no value in both directions, so reaching
		// the value branch fails the test.
		possibleObject = SaveManager.CopyFields<TestClass, TestSave>(testClass, testSave,new string[]{"variable1", "variable2", "variable3"});
		possibleObject.Match(
			(save) => {
				Assert.Fail();
			},
			() => {
				Debug.Log("As expected copying should fail here.");
			}
		);

		Option<TestClass> possibleObject2;
		possibleObject2 = SaveManager.CopyFields<TestSave, TestClass>(testSave, testClass, new string[]{"variable1", "variable2", "variable3"});
		possibleObject2.Match(
			(save) => {
				Assert.Fail();
			},
			() => {
				Debug.Log("As expected copying should fail here.");
			}
		);
	}
}

class TestClass {
	public uint variable1 = 111;
	/// <summary>
	/// Backing field of the property variable2, starting at 222.
	/// </summary>
	private uint _variable2 = 222;
	public uint variable2 {
		get { return _variable2; }
		set { _variable2 = value; }
	}
	public uint variable3;
	public SubClass variable4;
	/// <summary>
	/// Marked NonSerialized and neither set nor checked by these tests.
	/// </summary>
	[NonSerialized]
	public uint variable5;
	public List<String> variable6;
}

class TestClassSmall {
	public uint variable1 = 111;
}

/// <summary>
/// Nested type copied as variable4 in TestCopySubClass and the save round trip.
/// </summary>
[Serializable]
class SubClass {
	public uint subVariable1;
}
}
