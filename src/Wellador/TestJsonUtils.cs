/*
 * Loads two text assets from the test bundle and parses them with SimpleJSON. It checks that
 * JsonUtils builds objects from a data node and swaps named string fields for their localized
 * text. The localization table parsed in the second step is held in a captured variable for the
 * third, and the promise order means it is set by then.
 */
using UnityEngine;
using NUnit.Framework;
using RSG;
using System;
using SimpleJSON;
using Wellador;

namespace Wellador
{
public class TestJsonUtils
{
	[Test]
	public void TestJsons() {
		JSONNode localizationNode = null;

		JsonTestClass[] jsons = new JsonTestClass[2];

        AssetBundleManager assetManager = new AssetBundleManager();
        
        Assert.That(assetManager.HasLoadedAssetBundle("wellador_test_bundle"), Is.False);
        assetManager.LoadAssetBundle("wellador_test_bundle")
        .Then((assetBundle) => {
            return assetManager.FetchAsset<TextAsset>("wellador_test_bundle", "localization_test", false);
        })
        .Then((textAsset) => {

            Assert.That(textAsset, Is.Not.Null);
            localizationNode = JSON.Parse(textAsset.text);

            return assetManager.FetchAsset<TextAsset>("wellador_test_bundle", "json_tester", false);
        })
        .Then((textAsset) => {            
            Assert.That(textAsset, Is.Not.Null);
            JSONNode jsonNode = JSON.Parse(textAsset.text);

            var dataNodeKey = "node_1";
            // Without a key argument, id stays null; passing the node's key fills id with that
            // key.
            var toTestAgainst = JsonUtils.SerializeJson<JsonTestClass>(jsonNode["data"][dataNodeKey]);
            Assert.That(toTestAgainst.id, Is.Null);

            toTestAgainst = JsonUtils.SerializeJson<JsonTestClass>(jsonNode["data"][dataNodeKey], dataNodeKey);
            Assert.That(toTestAgainst.id, Is.EqualTo(dataNodeKey));
            Assert.That(toTestAgainst.author, Is.EqualTo("alex"));
            Assert.That(toTestAgainst.awesomenessLevel, Is.EqualTo(999));
            jsons[0] = toTestAgainst;

            dataNodeKey = "node_2";
            toTestAgainst = JsonUtils.SerializeJson<JsonTestClass>(jsonNode["data"][dataNodeKey], dataNodeKey);
            Assert.That(toTestAgainst.message, Is.EqualTo("BYE_WORLD_MESSAGE"));
            jsons[1] = toTestAgainst;

            // These logs print jsons[1].message between steps, so any change to it from localizing
            // jsons[0] shows in the output.
            Debug.Log("###1 " + jsons[1].message);
            string[] fieldsToLocalize = new string[] { "message" };
            // With a language the table lacks, the message stays as the key.
            jsons[0] = JsonUtils.ReplaceWithLocalizedStrings<JsonTestClass>(jsons[0], fieldsToLocalize, localizationNode, "WRONG_LANGUAGE");
            Assert.That(jsons[0].message, Is.EqualTo("HELLO_WORLD_MESSAGE"));
            Debug.Log("###2 " + jsons[1].message);
            jsons[0] = JsonUtils.ReplaceWithLocalizedStrings<JsonTestClass>(jsons[0], fieldsToLocalize, localizationNode, "EN");
            Assert.That(jsons[0].message, Is.EqualTo("Hello World!"));
            Debug.Log("###3 " + jsons[1].message);

            // After the English replacement the message is no longer a key, so it is reset before
            // asking for Chinese.
            jsons[0].message = "HELLO_WORLD_MESSAGE";
            jsons[0] = JsonUtils.ReplaceWithLocalizedStrings<JsonTestClass>(jsons[0], fieldsToLocalize, localizationNode, "ZN");
            Assert.That(jsons[0].message, Is.EqualTo("你好，世界！"));

            Debug.Log("### " + jsons[1].message);
            jsons[1] = JsonUtils.ReplaceWithLocalizedStrings<JsonTestClass>(jsons[1], fieldsToLocalize, localizationNode, "ZN");
            Assert.That(jsons[1].message, Is.EqualTo("再见世界！"));

            // A struct keeps its localized message when the next field, author, holds no key.
            var jsonStruct = new JsonTestStruct { message = "HELLO_WORLD_MESSAGE" };
            // The struct is passed by value, so only the returned copy carries the localized
            // message, hence the assignment.
            jsonStruct = JsonUtils.ReplaceWithLocalizedStrings<JsonTestStruct>(jsonStruct, new string[] { "message", "author" }, localizationNode, "EN");
            Assert.That(jsonStruct.message, Is.EqualTo("Hello World!"));

            // Unloaded so that later tests find the bundle unloaded, as both bundle tests assert
            // at their start.
            assetManager.UnloadAssetBundle("wellador_test_bundle", true);
        })
        .Catch((exception) => {
            Assert.Fail("Error: " + exception);
        });
	}
}

/// <summary>
/// Fields match the keys of each data node in the test JSON; id is filled from the node's key
/// rather than from the node itself.
/// </summary>
[Serializable]
class JsonTestClass {
	public string id;
	public string author;
	public string date;
	public int awesomenessLevel;
	public string message;

	public void New() {
		
	}
}

/// <summary>
/// A struct with two of JsonTestClass's fields, for localizing a value type.
/// </summary>
struct JsonTestStruct {
	public string message;
	public string author;
}
}
