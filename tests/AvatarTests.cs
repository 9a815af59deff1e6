/*
 * Loads avatars from bundles written in the test and checks their capsules, rendering, mark
 * points, movement, animation queues, managers, network messages, navigation, tweens, drag
 * rotation and battle layout, stepping frames with Engine.run. Each test starts with Engine.reset
 * or Engine.boot, because the managers are reached through getInstance singletons whose state
 * would otherwise carry into the next test. The expected numbers count one frame as 1/45 s, so a
 * speed of 10 over 10 frames covers 10 * 10 / 45 units. Lua and network traffic is checked by
 * searching Engine.log, which the Lua scripts write to through Debug.Log.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Avatars, animation and motion (issue 7, jobs E1-E7) on avatars made from an ava_knight bundle written here.</summary>
public class AvatarTests
{
	/// <summary>
	/// Execute_eventDispatch logs "net", the message id, then the payload's Count, or "-" when the
	/// payload is nil or has no Count. The E5 and E7 tests read these lines back from Engine.log.
	/// </summary>
	const string NetLua = "local D = luanet.import_type('UnityEngine.Debug') function Execute_init() end "
		+ "function Execute_eventDispatch(id, p) D.Log('net ' .. id .. ' ' .. (p ~= nil and p.Count ~= nil and tostring(p.Count) or '-')) end";

	/// <summary>Writes the avatar (as ava_knight and ava_imp), its texture package and its animation package.</summary>
	static void bundles()
	{
		// knight_blue is listed with 8 after its name, and E1 later expects that texture's width
		// to be 8.
		Engine.bundle("tex", "tex_knight", "tex_knight\n  +TexturePackage lstTexture=knight_red:4;knight_alpha:4;knight_blue:8\n");
		// The tests time the clips by these numbers: knight_attack is expected to finish within
		// about 0.5 s, or 23 frames.
		Engine.bundle("anim", "anim_knight", "anim_knight\n  +Animation clips=knight_idle:1;knight_run:0.5;knight_attack:0.5\n");
		// Both names get the same hierarchy: a capsule of height 2 and radius 0.4, an avatar child
		// with Animation, a skinned body and the Bip001/Bip001 Pelvis/Rune_Mid bone chain, with
		// Rune_Mid 0.5 above its parent.
		foreach (string n in new[] { "ava_knight", "ava_imp" })
			Engine.bundle("ava", n, n + "\n"
				+ "  +CAvatar avatarCapsule=capsuleType=ControllerCapsule|height=2|radius=0.4|boundRadius=1|center=0,1,0"
				+ " avatarRender=m_isMultTexture=true|name_texPackage=tex_knight|name_texMap=knight_red"
				+ " animationMotion=m_isUseAnimaPackage=true|name_animaPackage=anim_knight\n"
				+ "  avatar\n    +Animation\n    body\n      +SkinnedMeshRenderer sharedMesh=body\n    Bip001\n      Bip001 Pelvis\n"
				+ "        Rune_Mid\n          +Transform localPosition=0,0.5,0\n");
	}

	/// <summary>One avatar, loaded as the game does.</summary>
	static CAvatar knight()
	{
		bundles();
		// Loads through CResourceManager, as the game does, so the CAvatar component is already
		// set up by its own Awake.
		return ((GameObject)CResourceManager.getInstance().load("ava_knight")).GetComponent<CAvatar>();
	}

	/// <summary>Nodes as the avatar editor sets them (run loops); Start builds the maps.</summary>
	static AvatarAnimation nodes(CAvatar a)
	{
		// Names each node after its clip, so the tags idle, run and attack resolve to knight_idle,
		// knight_run and knight_attack. Only run is set to loop, so the queue tests can rely on
		// idle and attack ending on their own.
		foreach (string n in new[] { "knight_idle", "knight_run", "knight_attack" }) a.animationMotion.addAnimationNode(n).clipName = n;
		a.animationMotion.getAnimation("knight_run").wrapMode = WrapMode.Loop;
		return a.animationMotion;
	}

	static void startNetLua()
	{
		// The translator is handed the Lua dispatcher before the network monitor starts NetLua, so
		// the messages that tests send afterwards reach Execute_eventDispatch.
		CMessageTranslator.getInstance().createLuaMsgDispatcher(CLuaMessageDispatch.getInstance());
		CNetworkMonitor.getInstance().start(NetLua);
	}

	[Fact]
	public void E1CapsuleResizesFromInspectorSizesAndTransformCapsuleMovesTheTransform()
	{
		Engine.reset();
		CAvatar a = knight();
		// A factor of 2 doubles the bundle's capsule: height 2 to 4, radius 0.4 to 0.8 and center
		// (0,1,0) to (0,2,0). The model's localScale becomes 2 as well.
		a.reSizeAvatar(2);
		Engine.run(1);
		var cc = (CharacterController)a.CapsuleController;
		Assert.Equal(4f, cc.height);
		Assert.Equal(0.8f, cc.radius, 4);
		Assert.Equal(new Vector3(0, 2, 0), cc.center);
		Assert.Equal(new Vector3(2, 2, 2), a.avatar.transform.localScale);
		// Switching to TransformCapsule removes the CharacterController and adds a trigger
		// CapsuleCollider, yet moving toward a destination still works and reaches (0,0,2) within
		// 40 frames.
		a.setCapsuleController("TransformCapsule");
		var col = (CapsuleCollider)a.CapsuleController;
		Assert.True(col.isTrigger);
		Assert.Null(a.GetComponent<CharacterController>());
		a.moveMotion.setDestination(new Vector3(0, 0, 2));
		Engine.run(40);
		Assert.Equal(new Vector3(0, 0, 2), a.transform.position);
		// Resizing a copy gives height 2*3 and center (0,3,0) and leaves the avatar's own capsule
		// as it was.
		AvatarCapsule copy = a.avatarCapsule.Copy();
		copy.reSize(3);
		Assert.Equal(6f, copy.height);
		Assert.Equal(new Vector3(0, 3, 0), copy.center);
	}

	[Fact]
	public void E1RenderSetsTexturesValuesShowsAndBakes()
	{
		Engine.reset();
		CAvatar a = knight();
		var body = a.avatar.GetComponentInChildren<SkinnedMeshRenderer>();
		// Three vertices are given to the shared mesh here so that the baked entity later shows
		// the same vertex count.
		body.sharedMesh.vertices = new Vector3[3];
		Engine.run(1);
		Assert.Equal("knight_red", body.material.GetTexture("_MainTex").name);
		Assert.Equal("knight_alpha", body.material.GetTexture("_AlphTex").name);
		a.avatarRender.setTexture("tex_knight", "knight_blue", "body");
		a.avatarRender.setColor(Color.red);
		a.avatarRender.setValue("_Alpha", 0.5f);
		a.avatarRender.setRenderQueue(3000);
		// The render settings all land on the body's material. Hiding the avatar disables the
		// renderer and does not deactivate the object.
		a.avatarRender.displayAvatar(false);
		Assert.Equal(8, body.material.GetTexture("_MainTex").width);
		Assert.Equal(Color.red, body.material.GetColor("_Color"));
		Assert.Equal(0.5f, body.material.GetFloat("_Alpha"));
		Assert.Equal(3000, body.material.renderQueue);
		Assert.False(body.enabled);
		// The baked entity holds a meshObj child whose MeshFilter mesh copies the skinned mesh,
		// and its renderer keeps the blue texture that was set last.
		GameObject baked = a.avatarRender.createAvatarEntity();
		var mesh = baked.transform.Find("meshObj").GetComponent<MeshFilter>().mesh;
		Assert.Equal(3, mesh.vertexCount);
		Assert.Equal("knight_blue", baked.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
	}

	[Fact]
	public void E1MarkPointIsTheModelsOwnOrMadeUnderItsBoneAndTakesAnAttachment()
	{
		Engine.reset();
		CAvatar a = knight();
		a.avatar.transform.Find("Bip001/Bip001 Pelvis").localPosition = new Vector3(0, 1, 0);
		// Rune_Mid is in the model, so it is taken as it is. Rune_Top is not, so it is made under
		// the pelvis bone, at the pelvis's world position (0,1,0).
		a.avatarMarkPoint.unserialMarkPoint("Bip001/Bip001 Pelvis/Rune_Mid");
		a.avatarMarkPoint.unserialMarkPoint("Bip001/Bip001 Pelvis/Rune_Top");
		var sword = new GameObject("sword");
		a.avatarMarkPoint.addObjectToMarkPoint(sword, "Rune_Top");
		Assert.Equal("Bip001 Pelvis", sword.transform.parent.parent.name);
		Assert.Equal(new Vector3(0, 1, 0), sword.transform.position);
		// The pelvis is at 1 and Rune_Mid sits 0.5 above it, giving (0,1.5,0).
		Assert.Equal(new Vector3(0, 1.5f, 0), a.avatarMarkPoint.getMarkPointPosition("Rune_Mid"));
		// A point named without a bone path is made directly under the model's transform.
		a.avatarMarkPoint.unserialMarkPoint("Rune_Hand");
		Assert.Same(a.avatar.transform, a.avatarMarkPoint.getMarkPoint("Rune_Hand", false).transform.parent);
	}

	/// <summary>Issue 21: a model set by setAvatarObject is rendered, marked, faced and resized as Awake's was.</summary>
	[Fact]
	public void E1SetAvatarObjectGivesTheNewModelWhatAwakeGives()
	{
		Engine.reset();
		CAvatar a = knight();
		Engine.run(1);
		a.avatarMarkPoint.unserialMarkPoint("Rune_Top");
		var v2 = new GameObject("v2");
		var cape = new GameObject("cape").AddComponent<SkinnedMeshRenderer>();
		var fx = new GameObject("fx").AddComponent<ParticleSystem>();
		// The new model carries a skinned mesh and a particle system, so both the render settings
		// and the resize have something to reach on it.
		cape.transform.parent = fx.transform.parent = v2.transform;
		v2.transform.eulerAngles = new Vector3(0, 90, 0);
		a.setAvatarObject(v2);
		a.avatarRender.setColor(Color.green);
		a.avatarRender.displayAvatar(false);
		Assert.Equal(Color.green, cape.material.GetColor("_Color"));
		Assert.False(cape.enabled);
		Assert.Same(v2, a.avatarMarkPoint.getMarkPoint("Rune_Top"));
		// The model was turned to a yaw of 90 degrees, so the avatar's forward is +x.
		Engine.near(new Vector3(1, 0, 0), a.getForward());
		// The resize factor of 2 reaches the particle system as a start size of 2.
		a.reSizeAvatar(2);
		Assert.Equal(2f, fx.startSize);
	}

	[Fact]
	public void E2MotionRunsSlidesTracksAndTurns()
	{
		Engine.reset();
		CAvatar a = knight();
		Engine.run(1);
		int arrived = 0;
		a.moveMotion.setDestination(new Vector3(3, 0, 0), e => arrived++);
		Engine.runUntil(() => arrived > 0, 60);
		Engine.run(30);
		Assert.Equal(1, arrived);
		Assert.Equal(new Vector3(3, 0, 0), a.transform.position);
		Assert.True(a.moveMotion.IsMoveStop);
		// After arriving at (3,0,0) the model faces +x, which is a yaw of 90 degrees. The extra 30
		// frames check that the callback is not called a second time.
		Assert.Equal(90f, a.avatar.transform.eulerAngles.y, 1);
		a.moveMotion.setMotionSlide(new Vector3(0, 0, 1), 6, 0.5f, AvatarMotion.ESLIDETYPE.ESLIDETYPE_UNIFORM);
		Engine.run(30);
		// Slide speed 6 for 0.5 s. The expectation counts 23 frames of 1/45 s at 6 units per
		// second, 23 / 45 * 6 ≈ 3.07, so the remaining 7 of the 30 frames add nothing.
		Assert.Equal(23 / 45f * 6, a.transform.position.z, 2);
		var target = new GameObject("target").transform;
		target.position = new Vector3(-1, 0, -1);
		target.eulerAngles = new Vector3(0, 45, 0);
		// Tracking copies the target's position on the very next frame.
		a.moveMotion.setTrack(target);
		Engine.run(1);
		Assert.Equal(target.position, a.transform.position);
		a.moveMotion.setStay();
		// A turn time of 0 sets the yaw to 180 at once, with no frame run in between.
		a.moveMotion.setTurn(new Vector3(0, 0, -1), 0);
		Assert.Equal(180f, a.avatar.transform.eulerAngles.y, 1);
		// A desired yaw of -90 is reached within 90 frames and reads back as 270 once wrapped into
		// 0–360.
		a.moveMotion.setAngleDesireY(-90);
		Engine.run(90);
		Assert.True(a.moveMotion.IsTurnTo);
		Assert.Equal(270f, a.avatar.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void E2WaypointRules()
	{
		Engine.reset();
		CAvatar a = knight();
		Engine.run(1);
		var got = new List<object>();
		// Only the first waypoint carries a callback. The loop stops once it fires, and it must
		// fire only after all three points have been passed.
		a.moveMotion.setRunPoint(new Vector3(1, 0, 0), e => got.Add(e), "first");
		a.moveMotion.setRunPoint(new Vector3(1, 0, 1));
		a.moveMotion.setRunPoint(new Vector3(2, 0, 1));
		var seen = new List<Vector3>();
		for (int i = 0; i < 90 && got.Count == 0; i++) { Engine.run(1); seen.Add(a.transform.position); }
		Assert.Contains(new Vector3(1, 0, 0), seen);
		Assert.Contains(new Vector3(1, 0, 1), seen);
		Assert.Equal(new Vector3(2, 0, 1), a.transform.position);
		Assert.Equal(new object[] { "first" }, got.ToArray());
		a.moveMotion.setRunPoint(new Vector3(9, 0, 1), e => got.Add(e), "end");
		a.moveMotion.setRunPoint(new Vector3(9, 0, 9));
		// Ending the queue jumps straight to its last point (9,0,9) within the call and calls
		// nothing back.
		a.moveMotion.setRunPointEnd();
		Assert.Equal(new Vector3(9, 0, 9), a.transform.position);
		Assert.Single(got);
		a.moveMotion.setRunPoint(new Vector3(9, 0, 8));
		// With true, ending calls back the "end" argument that was registered with the earlier
		// (9,0,1) point.
		a.moveMotion.setRunPointEnd(true);
		Assert.Equal("end", got[1]);
	}

	/// <summary>Issue 21: a new destination, the queue's end and a slide's end leave no old waypoints behind.</summary>
	[Fact]
	public void E2NewMovesAndStopsDropTheWaypointQueue()
	{
		Engine.reset();
		CAvatar a = knight();
		Engine.run(1);
		var got = new List<Vector3>();
		EVENT_ELEMENT cb = e => got.Add(a.transform.position);
		a.moveMotion.setRunPoint(new Vector3(0, 0, 10), cb);
		a.moveMotion.setRunPoint(new Vector3(10, 0, 10));
		Engine.run(5);
		// The new destination drops both queued points. The callback registered on (0,0,10) never
		// fires, and the destination's callback fires once, at (2,0,0).
		a.moveMotion.setDestination(new Vector3(2, 0, 0), cb);
		Engine.run(90);
		Assert.Equal(new[] { new Vector3(2, 0, 0) }, got.ToArray());
		a.moveMotion.setRunPoint(new Vector3(0, 0, 10), cb);
		a.moveMotion.setRunPoint(new Vector3(10, 0, 10));
		Engine.run(5);
		// false jumps to the last queued point and stops, and the pending callback is not called,
		// so got keeps one entry.
		a.moveMotion.setRunPointEnd(false);
		Engine.run(5);
		Assert.Equal(new Vector3(10, 0, 10), a.transform.position);
		Assert.True(a.moveMotion.IsMoveStop);
		Assert.Single(got);
		a.moveMotion.setRunPoint(new Vector3(10, 0, 0));
		a.moveMotion.setRunPoint(new Vector3(0, 0, 0));
		Engine.run(5);
		// The 0.2 s slide (9 frames) is over within the 15 frames run, and it leaves no waypoints
		// behind.
		a.moveMotion.setMotionSlide(new Vector3(1, 0, 0), 6, 0.2f, AvatarMotion.ESLIDETYPE.ESLIDETYPE_UNIFORM);
		Engine.run(15);
		Vector3 from = a.transform.position;
		a.moveMotion.setMotionRun(new Vector3(-3, 0, 0), AvatarMotion.EMOVETYPE.EMOVETYPE_DIRECTIONBUFFER);
		Engine.run(10);
		// The expected point is 10 frames at 10 units per second toward (-3,0,0), about 2.22 units
		// from the slide's end. Any resumed waypoint would pull the avatar off this line.
		Engine.near(from + (new Vector3(-3, 0, 0) - from).normalized * 10 * 10 / 45, a.transform.position);
	}

	[Fact]
	public void E3AnimationPlaysPausesStopsCallsBackAndSendsClipEventToMainLua()
	{
		Engine.reset();
		Engine.startMainLua();
		CAvatar a = knight();
		AvatarAnimation anim = nodes(a);
		// A node named slash plays the knight_attack clip, so the node's name need not match its
		// clip.
		anim.addAnimationNode("slash").clipName = "knight_attack";
		Engine.run(1);
		anim.getAnimation("slash").addClipEvent("hit", "HIT", 0.5f, "slash");
		int ended = 0;
		anim.play("slash", true, e => ended++);
		Assert.True(a.animation.IsPlaying("knight_attack"));
		Engine.run(12);
		// After 12 frames (about 0.27 s), the clip event placed at 0.5 has already reached main
		// Lua, before the 0.5 s clip ends.
		Assert.Contains("main Lua Execute_eventDispatch ANIMA_EVENT", Engine.log);
		anim.pauseAnimation();
		Assert.False(a.animation.isPlaying);
		Engine.run(30);
		Assert.Equal(0, ended);
		anim.continueAnimation();
		Engine.run(1);
		// 12 frames before the pause plus 1 after it give 13/45 s of clip time. The 30 paused
		// frames added none and did not trigger the end callback.
		Assert.Equal(13 / 45f, a.animation["knight_attack"].time, 3);
		Engine.run(20);
		// At 33 frames, about 0.73 s, the 0.5 s clip has ended and the callback has run once.
		Assert.Equal(1, ended);
		anim.play("run");
		Engine.run(60);
		Assert.True(anim.checkIfPlay("run"));
		anim.stopAnimation();
		Engine.run(1);
		Assert.False(anim.IsPlaying);
		CLuaMain.getInstance().release();
	}

	[Fact]
	public void E3QueuePlaysInOrderAndBreaksALoop()
	{
		Engine.reset();
		CAvatar a = knight();
		AvatarAnimation anim = nodes(a);
		Engine.run(1);
		anim.play("run");
		// The empty entry between the two semicolons is passed over. The looping run is replaced
		// by attack within 2 frames, and idle follows once attack's 0.5 s is over.
		anim.playQueueParse("attack;;idle");
		Engine.run(2);
		Assert.Equal("knight_attack", anim.CurrentAnimation.name);
		Assert.True(a.animation.IsPlaying("knight_attack"));
		Engine.run(30);
		Assert.Equal("knight_idle", anim.CurrentAnimation.name);
		Assert.True(a.animation.IsPlaying("knight_idle"));
		// Queued while idle is still playing, run starts only after idle's 1 s clip has ended.
		// Because run loops, the queued attack has still not started 60 frames later.
		anim.playQueue("run", "attack");
		Engine.run(20);
		Assert.Equal("knight_idle", anim.CurrentAnimation.name);
		Engine.run(30);
		Assert.Equal("knight_run", anim.CurrentAnimation.name);
		Engine.run(60);
		Assert.Equal("knight_run", anim.CurrentAnimation.name);
	}

	/// <summary>Issue 21: a speed set by tag reaches the node's clip; removing an event key removes every such event.</summary>
	[Fact]
	public void E3SpeedReachesTheNodesClipAndRemoveTakesEveryMatchingEvent()
	{
		Engine.reset();
		CAvatar a = knight();
		AvatarAnimation anim = nodes(a);
		anim.addAnimationNode("knight_spin").clipName = "knight_attack";
		Engine.run(1);
		// The tag spin resolves to the knight_spin node, and the node passes speed 2 to its clip,
		// knight_attack.
		anim.setAnimationSpeed("spin", 2);
		int ended = 0;
		anim.play("spin", true, e => ended++);
		Assert.Equal(2f, a.animation["knight_attack"].speed);
		// At double speed the 0.5 s clip lasts about 0.25 s, roughly 11 frames, so the end
		// callback comes within 15.
		Assert.True(Engine.runUntil(() => ended > 0, 15));
		AnimationClipNode spin = anim.getAnimation("spin");
		foreach (string n in new[] { "hit", "hit", "step" }) spin.addClipEvent(n, n.ToUpper(), 0.5f);
		// Both events keyed hit go, while the step event stays.
		spin.removeClipEvent("hit");
		Assert.Equal(0, spin.getTypeEventCount("HIT"));
		Assert.Equal(1, spin.getTypeEventCount("STEP"));
	}

	[Fact]
	public void E3TagLookupTakesTheWholeNameWithoutUnderscore()
	{
		var anim = new AvatarAnimation();
		anim.addAnimationNode("idle");
		anim.addAnimationNode("knight_run");
		anim.addAnimationNode("imp_run");
		anim.addAnimationNode("imp_walk");
		anim.createMapping();
		Assert.Equal("idle", anim.getAnimation("idle").name);
		// A tag matches either a whole node name or the whole part after its underscore. Both
		// knight_run and imp_run end in run, and the one added first is returned.
		Assert.Equal("knight_run", anim.getAnimation("run").name);
		Assert.Equal("imp_walk", anim.getAnimation("walk").name);
		// dle is only part of idle, and it finds nothing.
		Assert.Null(anim.getAnimation("dle"));
	}

	/// <summary>Issue 26: on a component without clips the queued node takes activeEvent and the callback comes once.</summary>
	[Fact]
	public void E3WithoutClipsTheQueuedNodeTakesTheEventFlagAndCallsBackOnce()
	{
		Engine.reset();
		var go = new GameObject("bare");
		// The Animation here has no clips.
		new GameObject("avatar").AddComponent<Animation>().transform.parent = go.transform;
		AvatarAnimation anim = nodes(go.AddComponent<CAvatar>());
		Engine.run(1);
		// An unknown tag is played without error before the real sequence begins.
		anim.play("nosuch");
		anim.play("run");
		int ended = 0;
		// The non-looping attack waits behind run. The activeEvent flag stays on the queued run
		// node, and the single callback must still arrive within 5 frames.
		anim.play("attack", false, e => ended++);
		Assert.False(anim.getAnimation("attack").activeEvent);
		Assert.True(anim.getAnimation("run").activeEvent);
		Engine.run(5);
		Assert.Equal(1, ended);
	}

	[Fact]
	public void E4ManagerCreatesMovesAndRemovesThePlayerTickedByMainwork()
	{
		CMainwork work = Engine.boot();
		bundles();
		CAvatarManager m = CAvatarManager.getInstance();
		// createPlayer raises EventCall_CreatePlayer with a dataCreate that carries the id and the
		// bundle name. This handler loads the avatar, registers it under that id and makes it the
		// player.
		EVENT_ELEMENT create = e =>
		{
			var d = (CAvatarManager.dataCreate)e;
			CAvatar a = ((GameObject)CResourceManager.getInstance().load((string)d.data)).GetComponent<CAvatar>();
			nodes(a);
			m.registerAvatar(d.id, a);
			m.setPlayer(a);
		};
		m.EventCall_CreatePlayer += create;
		m.createPlayer(41, "ava_knight");
		Assert.True(Engine.runUntil(() => m.getPlayer() != null, 10));
		CAvatar p = m.getPlayer();
		// Id 9 is registered from a name for which no bundle was written. It is moved and removed
		// alongside the player.
		m.registerAvatar(9, ((GameObject)CResourceManager.getInstance().load("ava_nosuch")).GetComponent<CAvatar>());
		m.moveAvatar(9, new Vector3(0, 0, 2));
		m.moveAvatar(41, new Vector3(0, 0, 2));
		Engine.run(2);
		Assert.True(p.animation.IsPlaying("knight_run"));
		Assert.True(Engine.runUntil(() => p.transform.position == new Vector3(0, 0, 2), 60));
		m.removeAvatar(41);
		m.removeAvatar(9);
		Engine.run(2);
		// Removing the player deactivates its object, and the object is not destroyed.
		Assert.False(p.gameObject.activeSelf);
		m.EventCall_CreatePlayer -= create;
		m.setPlayer(null);
		CMessageTranslator.getInstance().passToNet("DONE", null);
		Assert.True(Engine.runUntil(() => Engine.log.Contains("net DONE nil")));
		work.release();
	}

	/// <summary>Issue 21: a unit created and moved by one Lua event moves; a pooled unit back under a new id takes its move.</summary>
	[Fact]
	public void E4LuaCreatesAndMovesInOneEventAndAPooledUnitMovesAgain()
	{
		Engine.reset();
		bundles();
		CAvatarManager m = CAvatarManager.getInstance();
		var made = new Dictionary<int, CAvatar>();
		EVENT_ELEMENT create = e =>
		{
			var d = (CAvatarManager.dataCreate)e;
			m.registerAvatar(d.id, made[d.id] = ((GameObject)CResourceManager.getInstance().load((string)d.data)).GetComponent<CAvatar>());
		};
		m.EventCall_CreateAvatar += create;
		// Each tick runs a frame and then the manager's onUpdate, because the created and moved
		// units are only acted on there.
		System.Action<int> tick = n => { for (int i = 0; i < n; i++) { Engine.run(1); m.onUpdate(); } };
		CMessageTranslator.getInstance().createLuaMsgDispatcher(CLuaMessageDispatch.getInstance());
		CLuaMain.getInstance().start("local M = luanet.import_type('CAvatarManager').getInstance()\n"
			+ "local V = luanet.import_type('UnityEngine.Vector3')\nfunction Execute_eventDispatch(id, p)\n"
			+ " M:createAvatar(p:GetValue(0), 'ava_imp') M:moveAvatar(p:GetValue(0), V(p:GetValue(1), 0, 0))\nend");
		// Each SPAWN event creates a unit and moves it to x = 3, inside one Lua call. The Lua
		// state is released before any tick.
		CMessageTranslator.getInstance().passToMainDirect("SPAWN", new object[] { 21, 3 });
		CMessageTranslator.getInstance().passToMainDirect("SPAWN", new object[] { 31, 3 });
		CLuaMain.getInstance().release();
		tick(10);
		m.removeAvatar(31);
		tick(1);
		m.createAvatar(32, "ava_imp");
		tick(1);
		// After id 31 is removed, creating id 32 hands back the same pooled object, and the later
		// move to -3 must still reach it.
		Assert.Same(made[31], made[32]);
		m.moveAvatar(32, new Vector3(-3, 0, 0));
		tick(90);
		Engine.near(new Vector3(3, 0, 0), made[21].transform.position);
		Engine.near(new Vector3(-3, 0, 0), made[32].transform.position);
		m.removeAvatar(21);
		m.removeAvatar(32);
		tick(1);
		m.EventCall_CreateAvatar -= create;
	}

	[Fact]
	public void E5PlayerStepSendsMoveBatchesAndTheStop()
	{
		Engine.reset();
		startNetLua();
		CAvatar a = knight();
		Engine.run(1);
		CPlayerStep step = CPlayerStep.getInstance();
		// Speed 2 over 2 units takes about 45 frames, inside the 60 frames run.
		// CPlayerStep.onUpdate is called by hand after each frame.
		step.setAvatar(a);
		a.moveMotion.setRunSpeed(2);
		a.moveMotion.setDestination(new Vector3(0, 0, 2));
		for (int i = 0; i < 60; i++) { Engine.run(1); step.onUpdate(); }
		step.release();
		// NetLua logs the payload's Count, so these lines mean that move messages carrying one and
		// two entries were sent.
		Assert.True(Engine.runUntil(() => Engine.log.Contains("net GW_PLAYER_MOVE 1")));
		Assert.Contains("net GW_PLAYER_MOVE 2", Engine.log);
		// CNavigationPath ends up at the player's destination.
		Assert.Equal(new Vector3(0, 0, 2), CNavigationPath.getInstance().transform.position);
		CNetworkMonitor.getInstance().release();
	}

	[Fact]
	public void E5NavigationPathReachesItsDestinationAndCallsBackOnce()
	{
		Engine.reset();
		var got = new List<object>();
		CNavigationPath nav = CNavigationPath.getInstance();
		nav.setSpeed(10);
		EVENT_ELEMENT next = e => got.Add(e);
		// The first leg from the origin to (4,0,3) is 5 units at speed 10, about 23 frames. Its
		// callback gets 7 and starts a second leg from nav.Destination to (4,0,0), 3 units long,
		// which calls back with 8.
		nav.setDestination(Vector3.zero, new Vector3(4, 0, 3), 0.01f, e => { got.Add(e); nav.setDestination(nav.Destination, new Vector3(4, 0, 0), 0.01f, next, 8); }, 7);
		Engine.run(60);
		Assert.Equal(new object[] { 7, 8 }, got.ToArray());
		Assert.Equal(new Vector3(4, 0, 0), nav.transform.position);
		// After the last leg the path object is deactivated.
		Assert.False(nav.gameObject.activeSelf);
	}

	[Fact]
	public void E6MotionTweensPositionWithArcAndScale()
	{
		Engine.reset();
		var t = new GameObject("box").transform;
		var got = new List<object>();
		var gone = new GameObject("gone").transform;
		CMotion.getInstance().addScaleMotion(gone, new Vector3(3, 3, 3), 0.5f, e => got.Add(e), "gone");
		CMotion.getInstance().addPositionMotion(t, new Vector3(4, 0, 0), 1, 2, e => got.Add(e), "moved");
		CMotion.getInstance().addScaleMotion(t, new Vector3(3, 3, 3), 0.5f, e => got.Add(e), "scaled");
		// 22 frames are about 0.49 s, just before the 0.5 s scale on "gone" completes. Destroying
		// it now means its callback never fires.
		Engine.run(22);
		Object.DestroyImmediate(gone.gameObject);
		// Near halfway through the 1 s move, x is about 2 of 4 and the arc is at its expected
		// height of 2.
		Assert.Equal(2f, t.position.x, 1);
		Assert.Equal(2f, t.position.y, 1);
		Engine.run(30);
		Assert.Equal(new Vector3(4, 0, 0), t.position);
		Assert.Equal(new Vector3(3, 3, 3), t.localScale);
		// The 0.5 s scale completes before the 1 s move, so the callbacks come in that order.
		Assert.Equal(new object[] { "scaled", "moved" }, got.ToArray());
	}

	[Fact]
	public void E6ViewMotionDragsToRotateAndRestores()
	{
		Engine.reset();
		var cam = new GameObject("cam").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		UICamera.currentCamera = cam;
		var model = new GameObject("model");
		model.AddComponent<BoxCollider>();
		var view = model.AddComponent<CAvatarViewMotion>();
		Engine.run(1);
		// The touch begins at screen point (640,360) with the camera 10 units behind the box. The
		// drag counts only once this touch has begun on the model's collider.
		Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(640, 360) } };
		Engine.run(1);
		// A horizontal drag of 10 turns the model to a yaw of 350, that is, -10 degrees.
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10, 0) } };
		Engine.run(2);
		Assert.Equal(350f, model.transform.eulerAngles.y, 1);
		Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
		Engine.run(1);
		Input.touches = new Touch[0];
		UICamera.currentCamera = null;
		Assert.False(view.isDrag);
		// Disabling the component puts the model back to its starting yaw of 0.
		view.enabled = false;
		Assert.Equal(0f, model.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void E7BattleMeetPositionsAndThrottledRun()
	{
		Engine.reset();
		startNetLua();
		CAvatar a = knight(), b = knight();
		Engine.run(1);
		b.transform.position = new Vector3(10, 0, 0);
		Vector3 pa = Vector3.zero, pb = Vector3.zero;
		CBattleManager bm = CBattleManager.getInstance();
		bm.getMeetPosition(a, b, ref pa, ref pb);
		// With the two avatars 10 apart, each meets 1 unit from the midpoint, at 4 and 6. The
		// action position lies 2 short of b.
		Assert.Equal(new Vector3(4, 0, 0), pa);
		Assert.Equal(new Vector3(6, 0, 0), pb);
		Assert.Equal(new Vector3(8, 0, 0), bm.getActionPosition(a, b));
		bm.resetRun();
		int sent = 0;
		// Over 45 frames (1 s), checkRun returns true 4 or 5 times, about once every 9 to 11
		// frames. The message it sends carries no Count, so NetLua logs "-".
		for (int i = 0; i < 45; i++) { Engine.run(1); if (bm.checkRun()) sent++; }
		Assert.InRange(sent, 4, 5);
		Assert.True(Engine.runUntil(() => Engine.log.Contains("net BATTLE_RUN -")));
		CNetworkMonitor.getInstance().release();
	}

	[Fact]
	public void E7GridLaysOutBothFormationsAtTheNearestAnchor()
	{
		Engine.reset();
		var scene = new GameObject("scene");
		foreach (float x in new[] { 50f, 10f })
		{
			Transform g = new GameObject("battleGrid").transform;
			g.parent = scene.transform;
			g.position = new Vector3(x, 0, 0);
		}
		CBattleGrid grid = new GameObject("placed").AddComponent<CBattleGrid>();
		Assert.Same(grid, CBattleGrid.getInstance());
		grid.loadGridInScene(scene);
		// Of the two anchors at x = 50 and x = 10, the one at 10 is nearest to x = 12, and both
		// formations are laid out around it.
		grid.moveToLocalGrid(new Vector3(12, 0, 0));
		Engine.near(new Vector3(8.5f, 0, 1.8f), grid.getAPos(0));
		Engine.near(new Vector3(11.3f, 0, 3.3f), grid.getAPos(1, 2));
		Engine.near(new Vector3(11.3f, 0, -3.3f), grid.getBPos(5));
		// Formation A faces a yaw of 180 degrees.
		Assert.Equal(180f, grid.EularA.y, 1);
	}
}
