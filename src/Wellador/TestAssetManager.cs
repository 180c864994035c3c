/*
 * Checks that AssetBundleManager loads a bundle, serves a text asset from it and unloads it. It
 * then checks that a skeleton data asset fetched after its bundle is unloaded and reloaded is a
 * new object, not the earlier one. Each step returns the next promise, so one Catch covers the
 * whole chain.
 */
using UnityEngine;
using NUnit.Framework;
using RSG;
using System;
using SimpleJSON;
using Wellador;

namespace Wellador
{
public class TestAssetManager
{
	[Test]
	public void TestBundleLoading() {
		// The assertions sit inside promise callbacks, so a failure there reaches Catch, which fails
		// the test; the bundle requests finish at once, before the test method returns.
		Debug.Log("TESTING");
        AssetBundleManager assetManager = new AssetBundleManager();
        
        // The bundle must start unloaded, so the first load below is a real load.
        Assert.That(assetManager.HasLoadedAssetBundle("wellador_test_bundle"), Is.False, "Could not load wellador_test_bundle");
        
        assetManager.LoadAssetBundle("wellador_test_bundle")
        .Then((assetBundle) => {
            Debug.Log("THIS");
            Assert.That(assetManager.HasLoadedAssetBundle("wellador_test_bundle"), Is.True, "Could not find wellador_test_bundle.");

            return assetManager.FetchAsset<TextAsset>("wellador_test_bundle", "json_tester", true);
        })
        .Then((textAsset) => {
            // The JSON asset is only checked for substrings, not parsed.
            StringAssert.Contains("version", textAsset.text);
            StringAssert.Contains("data", textAsset.text);
            StringAssert.Contains("alex", textAsset.text);

            assetManager.UnloadAssetBundle("wellador_test_bundle", true);
            Assert.That(assetManager.HasLoadedAssetBundle("wellador_test_bundle"), Is.False);

            // An asset named with capitals leaves the cache with its bundle too.
            return assetManager.LoadAssetBundle("chef_spine_bundle");
        })
        .Then((assetBundle) => assetManager.FetchAsset<Spine.Unity.SkeletonDataAsset>("chef_spine_bundle", "kiki_SkeletonData"))
        .Then((skeletonData) => {
            assetManager.UnloadAssetBundle("chef_spine_bundle", true);
            // The inner chain is returned so the outer promise waits for the reload, and a failed
            // assertion in it reaches Catch.
            return assetManager.LoadAssetBundle("chef_spine_bundle")
            .Then((assetBundle) => assetManager.FetchAsset<Spine.Unity.SkeletonDataAsset>("chef_spine_bundle", "kiki_SkeletonData"))
            .Then((reloaded) => Assert.That(reloaded, Is.Not.SameAs(skeletonData)));
        })
        .Catch((exception) => {
            Assert.Fail("There was an error! " + exception.ToString());
        });
	}
}
}
