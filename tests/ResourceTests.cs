/*
 * Checks CResourceManager, CAssetBundleManager, CResourcePool, CSoundsManager and ViewManager
 * against bundles that Engine.bundle writes as plain-text prefabs. The managers are singletons
 * with static pools, so every test starts from reset(): it releases the bundle buffer and the
 * object pool, then Engine.reset() builds a new world. Results are checked in three ways: through
 * the returned objects, through callbacks that Engine.run and Engine.runUntil drive frame by
 * frame, and through what the buffer and pools still hold after a given number of frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Jobs H1-H3 on bundles written here (plain-text prefabs under persistent/AssetBundles).</summary>
public class ResourceTests
{
	/// <summary>The bundle and object pools are static: empty them through the managers' release, then a fresh world.</summary>
	static CResourceManager reset()
	{
		CAssetBundleManager.getInstance().release();
		CResourcePool.getInstance().release();
		Engine.reset();
		return CResourceManager.getInstance();
	}

	[Fact]
	public void EachPrefixLoadsFromItsFolderAndEffectsShareOneBundle()
	{
		var rm = reset();
		// Maps each asset name to the folder its prefix should load from; "res_a" and "plain" both
		// map to the empty folder name.
		var names = new Dictionary<string, string> { { "ava_a", "ava" }, { "obj_a", "obj" }, { "sce_a", "sce" }, { "tex_a", "tex" },
			{ "wav_a", "wav" }, { "sky_a", "sky" }, { "cfg_a", "cfg" }, { "ui_a", "ui" }, { "anim_a", "anim" }, { "res_a", "" }, { "plain", "" } };
		// Each bundle holds one prefab, and the first text line of that prefab is the object's
		// name.
		foreach (var kv in names) Engine.bundle(kv.Value, kv.Key, kv.Key + "\n");
		// Both effects go into one bundle named "efx", so either effect name has to be found
		// inside that shared bundle.
		Engine.bundle("efx", "efx", "efx_fire\nefx_ice\n");
		// Copies the eleven dictionary keys and appends the two effect names, so all thirteen
		// names go through the same load and checks.
		foreach (string name in new List<string>(names.Keys) { "efx_fire", "efx_ice" })
		{
			var go = (GameObject)rm.load(name);
			Assert.Equal(name, go.name);
			Assert.True(go.activeSelf);
		}
		// After both effects load, the shared bundle sits in the buffer under "efx", not under
		// either effect name.
		Assert.NotNull(CAssetBundleManager.getInstance().loadAssetBundleFromBuffer("efx"));
		// checkAssetExist looks only inside the named folder, so ava_a is found under "ava" and
		// not under "obj".
		Assert.True(CResourceManager.checkAssetExist("ava", "ava_a.asset"));
		Assert.False(CResourceManager.checkAssetExist("obj", "ava_a.asset"));
	}

	/// <summary>Only "ava", "sce" and "obj" objects get their materials' shaders looked up again by name.</summary>
	[Fact]
	public void LoadKeepsOwnShadersOutsideAvaSceObj()
	{
		var rm = reset();
		// The same material setup is written into an "efx" bundle and an "ava" bundle; only the
		// prefix differs.
		Engine.bundle("efx", "efx", "efx_shadex\n  +MeshRenderer materials=mat_x\n");
		Engine.bundle("ava", "ava_shadex", "ava_shadex\n  +MeshRenderer materials=mat_x\n");
		foreach (string name in new[] { "efx_shadex", "ava_shadex" })
		{
			var own = new Shader { name = "Diffuse" };
			((GameObject)rm.loadAssetBundle(name, false).Load(name, typeof(GameObject))).GetComponent<Renderer>().sharedMaterials[0].shader = own;
			Shader got = ((GameObject)rm.load(name)).GetComponent<Renderer>().sharedMaterials[0].shader;
			// The efx instance keeps the shader set above; the ava instance gets whatever
			// Shader.Find("Diffuse") returns.
			Assert.Same(name == "efx_shadex" ? own : Shader.Find("Diffuse"), got);
		}
	}

	[Fact]
	public void MissingBundleGivesTheResourcesPlaceholder()
	{
		var rm = reset();
		// Only the efx bundle exists, so every other name below misses its bundle.
		Engine.bundle("efx", "efx", "efx_fire\n");
		// A missing ava name falls back to a placeholder whose CAvatar has cfg_name "null".
		var ava = (GameObject)rm.load("ava_gone");
		Assert.Equal("null", ava.GetComponent<CAvatar>().cfg_name);
		Assert.NotNull(((GameObject)rm.load("efx_gone")).GetComponent<FXController>());
		// An unprefixed miss gives an object named after the request, while an obj miss gives null
		// instead of a placeholder.
		Assert.Equal("gone", ((GameObject)rm.load("gone")).name);
		Assert.Null(rm.load("obj_gone"));
		Assert.NotNull(CFontManager.getInstance().getSystemFont());
	}

	[Fact]
	public void QueuedAsyncLoadsRunOneAfterAnotherWithProgress()
	{
		var rm = reset();
		var abm = CAssetBundleManager.getInstance();
		// No ava_q3 bundle is written, so the third load goes down the missing-bundle path and
		// still reports through its callback.
		foreach (string n in new[] { "obj_q1", "obj_q2" }) Engine.bundle("obj", n, n + "\n");
		var got = new List<string>();
		var progress = new List<float>();
		bool end = false;
		string[] names = { "obj_q1", "obj_q2", "ava_q3" };
		for (int i = 0; i < 3; i++)
			rm.loadAsyn(names[i], o => { var ai = (AssetInfo)o; got.Add(((GameObject)ai.data).name + ai.id); progress.Add(abm.getGlobalProgress()); }, i);
		rm.setAsynEndPoint(null, () => end = true);
		// Nothing is delivered synchronously; the queue advances only while frames run.
		Assert.Empty(got);
		Assert.True(Engine.runUntil(() => end));
		Assert.Equal(new[] { "obj_q10", "obj_q21", "ava_q32" }, got);
		// Progress read inside each callback counts only the loads finished before it: 0/3, then
		// 1/3, then 2/3. It reaches 1 only after the third load completes.
		Assert.Equal(new[] { 0, 0.333, 0.667 }, progress.ConvertAll(p => System.Math.Round(p, 3)));
		Assert.Equal(1f, abm.getGlobalProgress());
		Assert.Equal(1f, abm.getUnitProgress());
	}

	[Fact]
	public void TexturePackageGivesItsTextureByName()
	{
		var rm = reset();
		// The package lists two textures as name:size, tex_stone 64 wide and tex_grass 32 wide.
		Engine.bundle("tex", "tex_pack", "tex_pack\n  +TexturePackage lstTexture=tex_stone:64;tex_grass:32\n");
		Assert.Equal(32, rm.getPackageTexture("tex_pack", "tex_grass").width);
		// A name that is not in the package gives null rather than an error.
		Assert.Null(rm.getPackageTexture("tex_pack", "tex_sand"));
		Assert.Equal(2, rm.getPackage<TexturePackage>("tex_pack").lstTexture.Length);
	}

	[Fact]
	public void UnusedBufferedBundleExpiresButStaticStays()
	{
		var rm = reset();
		var abm = CAssetBundleManager.getInstance();
		Engine.bundle("obj", "obj_buf", "obj_buf\n");
		Engine.bundle("tex", "tex_keep", "tex_keep\n  +TexturePackage\n");
		// obj_buf goes into the buffer as an ordinary bundle, while tex_keep is loaded through
		// getPackage.
		var go = (GameObject)rm.load("obj_buf");
		rm.getPackage<TexturePackage>("tex_keep");
		// At frame 250 the buffered bundle is still held and at 650 its instance is alive. By 710
		// the bundle has left the buffer, the package bundle stays, and the instance is untouched
		// by the expiry.
		Engine.run(250);
		Assert.NotNull(abm.loadAssetBundleFromBuffer("obj_buf"));
		Engine.run(400);
		Assert.True(go);
		Engine.run(60);
		Assert.Null(abm.loadAssetBundleFromBuffer("obj_buf"));
		Assert.NotNull(abm.loadAssetBundleFromBuffer("tex_keep"));
		Assert.True(go);
		rm.load("obj_buf");
		// unloadBuffer empties the buffer, so the next load has to read the bundle again and still
		// returns the named object.
		abm.unloadBuffer();
		Assert.Equal("obj_buf", rm.load("obj_buf").name);
	}

	/// <summary>A bundle load and a queued load of the same bundle in flight at once, either finishing first.</summary>
	[Fact]
	public void BundleLoadAndQueuedLoadOfOneBundleBothFinish()
	{
		var rm = reset();
		var abm = CAssetBundleManager.getInstance();
		Engine.bundle("obj", "obj_two", "obj_two\n");
		// This is the same on-disk path that rm.load derives for obj_two, so both requests target
		// one bundle.
		string path = Engine.Persistent + "/AssetBundles/obj/obj_two.asset";
		var got = new List<string>();
		abm.loadAssetBundleAsyn(path, b => got.Add("bundle"), false);
		rm.loadAsyn("obj_two", o => got.Add(((GameObject)((AssetInfo)o).data).name));
		// Both requests start in the same frame, and both must finish within 10 frames, with the
		// direct bundle callback first.
		Assert.True(Engine.runUntil(() => got.Count == 2, 10));
		// Emptying the buffer makes the second round read from disk again.
		abm.unloadBuffer();
		rm.loadAsyn("obj_two", o => got.Add("queued"));
		// In this round the queued load starts first and the direct bundle load starts one frame
		// later, which covers the opposite start order.
		abm.StartCoroutine(nextFrame(() => abm.loadAssetBundleAsyn(path, b => got.Add("bundle"), false)));
		Assert.True(Engine.runUntil(() => got.Count == 4, 10));
		Assert.Equal(new[] { "bundle", "obj_two", "queued", "bundle" }, got);
	}

	/// <summary>
	/// A coroutine that waits one frame and then runs call; it is started on abm so it runs in that
	/// component's frame loop.
	/// </summary>
	static System.Collections.IEnumerator nextFrame(System.Action call)
	{
		yield return null;
		call();
	}

	[Fact]
	public void RecoveredObjectComesBackFromThePool()
	{
		var rm = reset();
		Engine.bundle("obj", "obj_p", "obj_p\n");
		var go = (GameObject)rm.load("obj_p");
		go.transform.parent = new GameObject("holder").transform;
		// Recovering deactivates the object and files it in the pool under its name.
		rm.recoverObject(go);
		Assert.False(go.activeSelf);
		bool sync = false;
		// With a pooled object on hand, loadAsyn calls back before it returns and hands back that
		// same instance.
		rm.loadAsyn("obj_p", o => sync = ((AssetInfo)o).data == (object)go);
		Assert.True(sync);
		Assert.True(go.activeSelf);
		// The parent is cleared and the pool entry is removed, so the instance is not handed out
		// twice.
		Assert.Null(go.transform.parent);
		Assert.Null(CResourcePool.getInstance().findObject("obj_p"));
	}

	[Fact]
	public void PoolGCHalvesIdlePoolsOldestFirst()
	{
		reset();
		var pool = CResourcePool.getInstance();
		// A short GC tick makes collections happen within the tens of frames run below.
		pool.set_GC_tick_duration(1);
		var many = new List<GameObject>();
		// Five objects share the "obj_gc" pool, recovered in order, so many[0] is the oldest.
		for (int i = 0; i < 5; i++) { many.Add(new GameObject("obj_gc")); pool.recoverObject(many[i]); }
		var one = new GameObject("obj_one");
		pool.recoverObject(one);
		var kept = new GameObject("obj_kept");
		pool.recoverObject(kept);
		Engine.run(1);
		Engine.run(40);
		// A fresh recovery into the obj_kept pool keeps that pool from counting as idle.
		pool.recoverObject(new GameObject("obj_kept"));
		Engine.run(10);
		// Halving the idle pool of five removes the three oldest and leaves two. The single
		// obj_one is removed entirely, and the kept pool loses nothing.
		Assert.Equal(new[] { false, false, false, true, true }, many.ConvertAll(g => (bool)g).ToArray());
		Assert.False(one);
		Assert.True(kept);
		Assert.Null(pool.findObject("obj_one"));
		Assert.Same(many[3], pool.findObject("obj_gc"));
		// A later pass removes many[3], which leaves many[4] as the only pooled object.
		Engine.run(46);
		Assert.Same(many[4], pool.findObject("obj_gc"));
	}

	[Fact]
	public void GlobalObjectsAndRelease()
	{
		reset();
		var pool = CResourcePool.getInstance();
		var g = new GameObject("hud");
		// Global objects are held by name apart from the pool, and removeGlobal forgets them.
		pool.addToGlobal("hud", g);
		Assert.Same(g, pool.findGlobalObject("hud"));
		pool.removeGlobal("hud");
		Assert.Null(pool.findGlobalObject("hud"));
		pool.addToGlobal("hud", g);
		// release destroys any remaining global, so g compares false afterwards.
		pool.release();
		Assert.Null(CResourcePool.getInstance().findGlobalObject("hud"));
		Assert.False(g);
		var p = new GameObject("obj_r");
		CResourcePool.getInstance().recoverObject(p);
		// clearPool returns how many pooled objects it destroyed, here the single obj_r.
		Assert.Equal(1, CResourcePool.getInstance().clearPool());
		Assert.False(p);
	}

	[Fact]
	public void SoundsPlayWithVolumesStopAndIdleOnesAreFreed()
	{
		reset();
		// The hit sound has a 0.5-second clip; the bgm sound has a 3-second clip in LOOP mode.
		Engine.bundle("wav", "wav_hit", "wav_hit\n  +AudioSource clip=hit:0.5\n  +SoundPlayer\n");
		Engine.bundle("wav", "wav_bgm", "wav_bgm\n  +AudioSource clip=bgm:3\n  +SoundPlayer playerMode=LOOP\n");
		var sm = CSoundsManager.getInstance();
		sm.setVolume(1);
		// Efx_SoundPlayer asks the manager for a sound by strName; it plays, then Run is called
		// after one frame.
		var efx = new GameObject("efx_sound").AddComponent<Efx_SoundPlayer>();
		efx.strName = "wav_hit";
		efx.play();
		Engine.run(1);
		efx.Run();
		sm.playSound("wav_bgm", 0.5f);
		Assert.True(Engine.runUntil(() => sm.getSound("wav_hit") != null && sm.getSound("wav_bgm") != null));
		SoundPlayer hit = sm.getSound("wav_hit"), bgm = sm.getSound("wav_bgm");
		Assert.True(hit.audioSource.isPlaying && hit.isPlay);
		Assert.Equal(0.5f, bgm.audioSource.volume);
		sm.setVolume(0.8f);
		// Volume is the per-sound volume times the master volume: 0.5 × 0.8 = 0.4, and after
		// setSoundVolume, 1 × 0.8 = 0.8.
		Assert.Equal(0.4f, bgm.audioSource.volume, 4);
		sm.setSoundVolume("wav_bgm", 1);
		Assert.Equal(0.8f, bgm.audioSource.volume, 4);
		// Thirty frames outlast the 0.5-second hit clip, so hit stops and deactivates while the
		// looping bgm keeps playing.
		Engine.run(30);
		Assert.False(hit.isPlay || hit.gameObject.activeSelf);
		Assert.True(bgm.audioSource.isPlaying);
		// Runs until frame 900, whatever the current frame is. By then the idle hit has been freed
		// and bgm is still held.
		Engine.run(900 - Time.frameCount);
		Assert.Null(sm.getSound("wav_hit"));
		Assert.Same(bgm, sm.getSound("wav_bgm"));
		sm.stopSound("wav_bgm");
		Assert.False(bgm.isPlay || bgm.audioSource.isPlaying);
		sm.playSound("wav_hit");
		// Playing hit again gives back the same SoundPlayer instance.
		Assert.Same(hit, sm.getSound("wav_hit"));
		Assert.True(hit.audioSource.isPlaying);
		// Puts the master volume back to 1 before the next test.
		sm.setVolume(1);
	}

	[Fact]
	public void SoundPlayerPlaysOnAwakeAndLoops()
	{
		Engine.reset();
		var go = new GameObject("wav_scene");
		// The object is inactive while its components are added, so isPlayAwake is set before
		// activation starts playback.
		go.SetActive(false);
		go.AddComponent<AudioSource>().clip = new AudioClip { length = 0.2f };
		var sp = go.AddComponent<SoundPlayer>();
		sp.isPlayAwake = true;
		go.SetActive(true);
		Assert.True(sp.audioSource.isPlaying);
		// The SoundPlayer starts playback itself and leaves AudioSource.playOnAwake off.
		Assert.False(sp.audioSource.playOnAwake);
		Engine.run(12);
		// Twelve frames outlast the 0.2-second clip, so the default mode deactivates the object;
		// in LOOP mode it is still playing after 30 frames.
		Assert.False(go.activeSelf);
		sp.setMode(SoundPlayer.PlayerMode.LOOP);
		sp.play();
		Engine.run(30);
		Assert.True(go.activeSelf && sp.isPlay && sp.audioSource.isPlaying);
	}

	[Fact]
	public void ViewManagerLoadsAPieceInViewAndReleasesItOutOfView()
	{
		reset();
		Engine.bundle("obj", "obj_tree", "obj_tree\n");
		// One view object, obj_tree, with a centre point and four edge points around (0,0,10); it
		// is placed at (0,0,10), rotated 90° about y and scaled by 2.
		Engine.bundle("cfg", "cfg_view", "cfg_view\n  +VODataBase viewObject_list=objectName=obj_tree|vp_center=0,0,10|vp_left=-1,0,10|vp_right=1,0,10"
			+ "|vp_up=1,0,9|vp_down=-1,0,11|vp_position=0,0,10|vp_euler=0,90,0|vp_scale=2,2,2\n");
		// The camera starts at the origin facing +z, so the points at z 10 are in view.
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		var vm = ViewManager.getInstance();
		vm.createOcclusionView("cfg_view");
		BaseViewObject piece = vm.findViewObject("obj_tree");
		Assert.True(Engine.runUntil(() => piece.objectExist, 100));
		Transform t = vm.transform.Find("obj_tree");
		Assert.Equal(new Vector3(0, 0, 10), t.position);
		Assert.Equal(2f, t.localScale.x);
		// Moving the camera to z 100 puts the points behind it, so the piece is released into the
		// pool inactive instead of being destroyed.
		cam.transform.position = new Vector3(0, 0, 100);
		Assert.True(Engine.runUntil(() => !piece.objectExist, 50));
		Assert.False(t.gameObject.activeSelf);
		Assert.Same(t.gameObject, CResourcePool.getInstance().findObject("obj_tree"));
	}
}
