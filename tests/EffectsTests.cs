/*
 * Drives the camera controllers, effect prefabs, time scale, timers and image effects frame by
 * frame and checks the poses, values and lifetimes they produce. Every test calls reset first,
 * which empties the bundle and object pools, rebuilds the world around a tagged main camera and
 * writes the efx, anim_camera and wav bundles from text specs. Most tests advance with step, whose
 * fixed 1/8 s frames make durations count in whole frames, so 0.5 s is four steps. commaLocale
 * checks that semicolon-separated value strings parse the same under a comma-decimal culture.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Camera, effects, slow motion and image effects (issue 8): each job from its start, on effect prefabs
/// written at run time into the `efx` bundle (all efx_ names share efx/efx.asset) and the `anim_camera` bundle.</summary>
public class EffectsTests
{
	/// <summary>
	/// Each unindented name is one prefab, lines starting with + add a component with its field
	/// values, and deeper names are children. Durations are multiples of 0.125 s, so each one ends
	/// exactly on a step.
	/// </summary>
	const string Efx = @"efx_a
  +FXController duration=0.5
  +Efx_TramsScale duration=0.25 from=0,0,0 to=1,1,1
efx_b
  +FXController duration=0.5
efx_render
  +FXController duration=2
  +MeshRenderer materials=mat_fx
  +Efx_RenderColor duration=1 from=1,0,0,1 to=0,0,1,1
  +Efx_RenderAlpha duration=1 ColorName=_TintColor from=1 to=0
  +Efx_RenderUVOffset duration=1 from=0,0 to=1,2
  +Efx_RenderValue duration=1 valueName=_Cutoff from=1 to=0
  +Efx_ScreenColor duration=1 from=0,0,0,1 to=1,1,0,1
  +Efx_ScreenUVOffset duration=1 from=0,0 to=2,0
efx_chain
  +FXController duration=3
  beam
    +LineRenderer
    +Efx_Chain
  arc
    +LineRenderer
    +Efx_ChainLine duration=3 section=4
efx_misc
  +FXController duration=1
  +Animation clip=spin:0.5 clips=spin:0.5
  +Efx_Animation
  +Efx_EventCall eventID=EFX_HIT param=7
  +Efx_SoundPlayer strName=wav_hit
  +Efx_CreateEfx efxName=efx_a;efx_b position=1,0,0 scpaceWorld=true
  sparks
    +ParticleSystem startSize=2
    +Efx_ParticlePlayer delay=0.25
    +Animation playAutomatically=false clip=spin:0.5 clips=spin:0.5
    +Efx_Animation delay=0.25
efx_cam
  +FXController duration=2
  +Efx_CameraAnimation clipName=camera_in recover=0.25
efx_cut
  +FXController duration=2
  +Efx_CameraAnimation clipName=camera_cut recover=0.25
efx_shake
  +FXController duration=1
  +Efx_ScreenShake duration=0.5
";

	/// <summary>Fresh world with a main camera and the bundles; the static bundle and object pools are emptied
	/// through their managers.</summary>
	static void reset()
	{
		// The pools are released before Engine.reset so this test never reuses a bundle or pooled
		// effect left by an earlier one.
		CAssetBundleManager.getInstance().release();
		CResourcePool.getInstance().release();
		Engine.reset();
		Engine.bundle("efx", "efx", Efx);
		Engine.bundle("anim", "anim_camera", "anim_camera\n  +Animation playAutomatically=false clips=camera_in:1.5;camera_cut:0.5\n");
		Engine.bundle("wav", "wav_hit", "wav_hit\n  +AudioSource clip=hit:0.5\n  +SoundPlayer\n");
		// Cleared so that blit assertions only see materials drawn during this test.
		Graphics.lastMaterial = null;
		GameObject cam = new GameObject("Main Camera");
		cam.SetActive(false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.SetActive(true);
	}

	/// <summary>Frames of 1/8 s, so effect rates land on exact values.</summary>
	static void step(int n) { for (int i = 0; i < n; i++) PlayerLoop.step(0.125f); }

	/// <summary>
	/// Looked up on every use, because each reset builds a new main camera.
	/// </summary>
	static Transform cam { get { return Camera.main.transform; } }

	/// <summary>Runs the call on a device whose locale writes decimals with a comma.</summary>
	internal static void commaLocale(System.Action call)
	{
		CultureInfo was = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		// The old culture comes back even when the call throws, so a failing assertion cannot
		// leave de-DE active for later tests.
		try { call(); } finally { Thread.CurrentThread.CurrentCulture = was; }
	}

	/// <summary>
	/// setTargetLookAround places the camera 9 units from the target at pitch -45 and yaw 180. A
	/// one-finger drag of (20,10) px turns this to yaw 185 and pitch -38. A two-finger spread in
	/// which each touch moves 10 px outward cuts the distance from 9 to 7 and the pitch ends at
	/// -31.5.
	/// </summary>
	[Fact]
	public void TCameraControllerOrbitsZoomsPitchesGlidesAndFramesTwoPoints()
	{
		reset();
		var target = new GameObject("target");
		TCameraController tc = TCameraController.getInstance();
		tc.setTargetLookAround(target);
		step(1);
		Engine.near(Quaternion.Euler(-45, 180, 0) * Vector3.forward * 9, cam.position);
		Engine.near(Vector3.zero, cam.position + cam.forward * 9);
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(20, 10) } };
		step(1);
		Engine.near(Quaternion.Euler(-38, 185, 0) * Vector3.forward * 9, cam.position);
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(100, 100), deltaPosition = new Vector2(-10, 0) },
			new Touch { phase = TouchPhase.Moved, position = new Vector2(200, 100), deltaPosition = new Vector2(10, 0) } };
		step(1);
		Input.touches = new Touch[0];
		Assert.Equal(7, tc.distance, 3);
		Engine.near(Quaternion.Euler(-31.5f, 185, 0) * Vector3.forward * 7, cam.position);

		// reached counts callback runs. The first move's callback starts a second move, and only
		// that second move's callback increments the count.
		int reached = 0;
		// A move that the callback starts keeps its own callback.
		tc.setToTramsform(new Vector3(0, 3, -6), Vector3.zero, 0.1f, e => tc.setToTramsform(new Vector3(4, 3, -6), new Vector3(20, 30, 0), 0.1f, f => reached++));
		step(1);
		// After one step the chained move is still running, so its callback has not fired yet.
		Assert.Equal(0, reached);
		Assert.True(Engine.runUntil(() => reached == 1));
		Engine.near(new Vector3(4, 3, -6), cam.position);
		Engine.near(Quaternion.Euler(20, 30, 0) * Vector3.forward, cam.forward);

		var a = new GameObject("a");
		var b = new GameObject("b");
		a.transform.position = new Vector3(-2, 0, 0);
		b.transform.position = new Vector3(2, 0, 0);
		// The midpoint of a and b is the origin. The camera ends 3 behind and 2 above it at
		// (0,2,-3), facing the midpoint.
		CCameraMotion.getInstance().setViewBetween(a, b, 3, 2, 0.15f);
		Assert.True(Engine.runUntil(() => tc.IsReach));
		Engine.run(1);
		Engine.near(new Vector3(0, 2, -3), cam.position);
		Engine.near(new Vector3(0, -2, 3).normalized, cam.forward);
		tc.setFOV(40);
		Assert.Equal(40, Camera.main.fieldOfView);
	}

	[Fact]
	public void CameraControllerFollowsItsTargetShakesAndGlides()
	{
		reset();
		var hero = new GameObject("hero");
		CameraController cc = CameraController.getInstance();
		Assert.Same(Camera.main.gameObject, cc.gameObject);
		cc.SetTargetLookAt(hero);
		hero.transform.position = new Vector3(1, 0, 0);
		step(1);
		// The follow pose sits 3 units from the target at 45 degrees: h = 3 × sin45° ≈ 2.121 up
		// and 2.121 back.
		float h = 3 * Mathf.Sin(45 * Mathf.Deg2Rad);
		Engine.near(new Vector3(1, h, -h), cam.position);
		cc.SetEffectShake();
		step(1);
		Assert.True(cc.IsShake);
		// A shake moves only y, and stays within shake_rate of the follow height. Two steps later
		// it has ended and the pose is exact again.
		Engine.near(new Vector3(1, 0, -h), new Vector3(cam.position.x, 0, cam.position.z));
		Assert.InRange(cam.position.y, h - cc.shake_rate, h + cc.shake_rate);
		step(2);
		Assert.False(cc.IsShake);
		Engine.near(new Vector3(1, h, -h), cam.position);
		cc.SetToTramsform(new Vector3(0, 5, -5), new Vector3(30, 0, 0), CameraController.MoveType.SMOOTH);
		Assert.True(Engine.runUntil(() => cc.IsSmoothReach));
		Engine.near(new Vector3(0, 5, -5), cam.position);
	}

	/// <summary>SMOOTH glides from the camera's pose, shakes around the follow position (_left included) and arrives
	/// only when each offset has (a move by (1,0,-1) leaves their sum unchanged).</summary>
	[Fact]
	public void CameraControllerGlidesFromItsPoseAndShakesAroundTheFollow()
	{
		reset();
		CameraController cc = CameraController.getInstance();
		var hero = new GameObject("hero");
		hero.transform.position = new Vector3(2, 0, 3);
		Engine.run(1);
		// The camera is moved after the controller attached, so the SMOOTH glide starts from this
		// pose and not from the follow position.
		cam.position = new Vector3(0, 5, -10);
		cc.SetTargetLookAt(hero, CameraController.MoveType.SMOOTH);
		Engine.run(1);
		Engine.near(new Vector3(0.0421f, 4.9394f, -9.771f), cam.position);
		cc.SetEffectShake();
		Engine.run(1);
		Engine.near(new Vector3(0.1467f, 0, -9.2022f), new Vector3(cam.position.x, 0, cam.position.z));
		Assert.True(Engine.runUntil(() => !cc.IsShake));
		Engine.near(new Vector3(1.4004f, 2.9843f, -2.3827f), cam.position);
		Assert.True(Engine.runUntil(() => cc.IsSmoothReach));
		float h = 3 * Mathf.Sin(45 * Mathf.Deg2Rad);
		Engine.near(new Vector3(2, h, 3 - h), cam.position);
		hero.transform.position = new Vector3(3, 0, 2);
		cc.SetTargetLookAt(hero, CameraController.MoveType.SMOOTH);
		Engine.run(1);
		// One frame after the new target the glide has started again, so it no longer reports
		// arrival.
		Assert.False(cc.IsSmoothReach);
		Assert.True(Engine.runUntil(() => cc.IsSmoothReach));
		Engine.near(new Vector3(3, h, 2 - h), cam.position);
	}

	[Fact]
	public void TargetCameraOrbitsByMouseAndZoomsByWheel()
	{
		reset();
		var target = new GameObject("target");
		target.transform.position = Vector3.up;
		Camera.main.gameObject.AddComponent<TargetCamera>().TargetLookAt = target;
		// Once 90 frames settle, TargetCamera sits 5 units behind the target with a pitch of 10
		// degrees. Holding the left button with Mouse X at 1 for 18 frames brings the yaw to 90,
		// and a wheel value of 0.2 for one frame shortens the distance from 5 to 4.
		Engine.run(90);
		Engine.near(Vector3.up + Quaternion.Euler(10, 0, 0) * new Vector3(0, 0, -5), cam.position);
		Input.mouseButtons[0] = true;
		Input.axes["Mouse X"] = 1;
		Engine.run(18);
		Input.mouseButtons[0] = false;
		Input.axes["Mouse ScrollWheel"] = 0.2f;
		Engine.run(1);
		// Input is static, so the axes are cleared to stop wheel or mouse values carrying into
		// later frames.
		Input.axes.Clear();
		Engine.run(90);
		Engine.near(Vector3.up + Quaternion.Euler(10, 90, 0) * new Vector3(0, 0, -4), cam.position);
		Engine.near(Vector3.up, cam.position + cam.forward * 4);
	}

	[Fact]
	public void CCameraMotionShakesAndPlaysACameraClipThenEasesBack()
	{
		reset();
		CCameraMotion cm = CCameraMotion.getInstance();
		TCameraController tc = TCameraController.getInstance();
		// A time of 0 places the camera at once, so the shake and the clips below all start from
		// (0,2,-8).
		tc.setToTramsform(new Vector3(0, 2, -8), Vector3.zero, 0);
		// The offset alternates in sign and shrinks by 0.02 a frame from 0.2, giving 0.18 and then
		// -0.16, and reaches zero within the next 15 frames. cam.position carries the offset on
		// top of (0,2,-8).
		commaLocale(() => cm.setShakeMotion("0.2;0.02;0.02"));
		Engine.run(1);
		Engine.near(0.18f, tc.posOffset.y);
		Engine.near(2.18f, cam.position.y);
		Engine.run(1);
		Engine.near(-0.16f, tc.posOffset.y);
		Engine.run(15);
		Assert.Equal(Vector3.zero, tc.posOffset);
		Engine.near(new Vector3(0, 2, -8), cam.position);

		int back = 0;
		// camera_in lasts 1.5 s in the anim_camera bundle, so the clip is still running after 62
		// frames. With bStay false, the callback fires when the clip ends and the camera eases
		// back over 0.25 s to the pose it had before.
		cm.playCameraAnimation("camera_in", new Vector3(5, 1, 0), new Vector3(0, 90, 0), 0.25f, false, e => back++);
		Engine.run(2);
		Assert.True(cm.IsAnimation);
		Engine.near(new Vector3(5, 1, 0), cam.position);
		Engine.near(Vector3.left, cam.forward);
		Engine.run(60);
		Assert.True(cm.IsAnimation);
		Assert.True(Engine.runUntil(() => back == 1));
		Assert.False(cm.IsAnimation);
		Engine.run(1);
		Engine.near(new Vector3(0, 2, -8), cam.position);
		Engine.near(Vector3.forward, cam.forward);
		// The follow controls respond to touches again after the clip, with the same drag numbers
		// as in the first camera test.
		tc.setTargetLookAround(new GameObject("hero"));
		Engine.run(1);
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(20, 10) } };
		Engine.run(1);
		Input.touches = new Touch[0];
		Engine.near(Quaternion.Euler(-38, 185, 0) * Vector3.forward * 9, cam.position);
		// bStay: the camera stays where the clip ends, and the callback fires; a clip that it plays runs in turn.
		EVENT_ELEMENT again = e => cm.playCameraAnimation("camera_cut", new Vector3(5, 1, 0), new Vector3(0, 90, 0), 0.25f, true, f => back++);
		// again starts a second camera_cut from inside the first clip's callback. back reaching 2
		// shows that both callbacks ran, and the camera then stays at (5,1,0).
		cm.playCameraAnimation("camera_cut", new Vector3(0, 1, 5), Vector3.zero, 0.25f, true, again);
		Assert.True(Engine.runUntil(() => back == 2));
		Assert.False(cm.IsAnimation);
		Engine.run(1);
		Engine.near(new Vector3(5, 1, 0), cam.position);
	}

	[Fact]
	public void ScreenShakeAndCameraAnimationPiecesDriveTheCamera()
	{
		reset();
		TCameraController tc = TCameraController.getInstance();
		// The effect's 0.5 s shake shows an offset of 0.18 after two steps, and the offset is zero
		// five steps later.
		CEfxManager.getInstance().createAndPlay("efx_shake", Vector3.zero, Vector3.zero);
		step(2);
		Engine.near(0.18f, tc.posOffset.y);
		step(5);
		Assert.Equal(0, tc.posOffset.y);
		// efx_cam plays camera_in (1.5 s) with a 0.25 s recover inside a 2 s effect. After 17
		// steps, which is 2.125 s, the clip has ended.
		CEfxManager.getInstance().createAndPlay("efx_cam", new Vector3(0, 4, -4), Vector3.zero);
		step(2);
		Assert.True(CCameraMotion.getInstance().IsAnimation);
		Engine.near(new Vector3(0, 4, -4), tc.transform.position);
		Engine.near(Vector3.back, tc.transform.forward);
		step(15);
		Assert.False(CCameraMotion.getInstance().IsAnimation);
	}

	/// <summary>The piece ends its camera clip only while it plays: a 2 s effect after its 0.5 s clip leaves the camera
	/// following the hero, as does an effect stopped during its clip.</summary>
	[Fact]
	public void CameraAnimationPieceHandsTheFollowBackOnce()
	{
		reset();
		TCameraController tc = TCameraController.getInstance();
		var hero = new GameObject("hero");
		hero.transform.position = new Vector3(2, 0, 3);
		tc.setTargetLookAt(hero);
		step(1);
		FXController fx = CEfxManager.getInstance().createAndPlay("efx_cut", new Vector3(0, 4, -4), Vector3.zero);
		// 17 steps (2.125 s) outlast efx_cut's 2 s, so the effect is over before the follow is
		// checked.
		step(17);
		Assert.False(fx.IsPlay);
		// Each pass checks that the follow moved the camera by the hero's 3 units over 24 steps.
		// It then stops an efx_cam two steps in, during its clip, and gives it 16 steps to hand
		// the camera back.
		for (int i = 0; i < 2; i++)
		{
			Vector3 was = cam.position;
			hero.transform.position += new Vector3(3, 0, 0);
			step(24);
			Engine.near(was + new Vector3(3, 0, 0), cam.position);
			fx = CEfxManager.getInstance().createAndPlay("efx_cam", new Vector3(0, 4, -4), Vector3.zero);
			step(2);
			fx.stop();
			step(16);
		}
	}

	[Fact]
	public void CEfxManagerCreatesPlaysBatchesQueuesAndPoolsEffectsByName()
	{
		reset();
		CEfxManager m = CEfxManager.getInstance();
		bool done = false;
		FXController a = m.createAndPlay("efx_a", new Vector3(1, 2, 3), Vector3.zero, 1f, e => done = true);
		Assert.Equal("efx_a", a.name);
		Engine.near(new Vector3(1, 2, 3), a.transform.position);
		// efx_a lasts 0.5 s, so after four steps of 0.125 s it still plays and its callback fires
		// on the fifth. The instance then goes inactive with its TramsScale left at one and stays
		// pooled, so createEfx returns the same object.
		step(4);
		Assert.False(done);
		Assert.True(a.IsPlay);
		step(1);
		Assert.True(done);
		Assert.True(a.IsOver);
		Assert.False(a.gameObject.activeSelf);
		Assert.Equal(Vector3.one, a.transform.localScale);
		Assert.Same(a, m.createEfx("efx_a"));

		// The names are split on ';' and each effect plays at the same pose.
		m.batchCreateAndPlay("efx_a;efx_b", Vector3.up, Vector3.zero);
		FXController b = GameObject.Find("efx_b").GetComponent<FXController>();
		Assert.True(a.IsPlay && b.IsPlay);
		Engine.near(Vector3.up, a.transform.position);
		// The queued efx_b appears on the third step as a new instance beside b, at the queued
		// position.
		m.addToExcuteList("efx_b", Vector3.right, Vector3.zero);
		step(2);
		Assert.Single(Object.FindObjectsOfType(typeof(FXController)).Cast<FXController>(), o => o.name == "efx_b");
		step(1);
		FXController b2 = Object.FindObjectsOfType(typeof(FXController)).Cast<FXController>().Single(o => o.name == "efx_b" && o != b);
		Engine.near(Vector3.right, b2.transform.position);

		// Both objects go inactive at once, and their activations are spread over frames: a
		// returns on the next step, b three steps after that.
		m.addToActiveList(a);
		m.addToActiveList(b);
		Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
		step(1);
		Assert.True(a.gameObject.activeSelf && a.IsPlay);
		Assert.False(b.gameObject.activeSelf);
		step(3);
		Assert.True(b.gameObject.activeSelf);

		// freeEfxBuffer hides every pooled instance, and the next request for efx_a reuses a. An
		// unknown name still yields an effect carrying that name.
		m.freeEfxBuffer();
		Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf || b2.gameObject.activeSelf);
		Assert.Same(a, m.createAndPlay("efx_a"));
		FXController dflt = m.createEfx("efx_nothing");
		Assert.Equal("efx_nothing", dflt.name);
	}

	/// <summary>Pieces on inactive children (the Trams pieces took their transform only in Start): each waits its
	/// delay hidden, plays for its duration and ends once, or loops through the delay again.</summary>
	[Fact]
	public void PiecesWaitTheirDelayPlayForTheirDurationAndEndOrLoop()
	{
		reset();
		GameObject root = new GameObject("efx_rules");
		// The root is built inactive so every piece's fields are set before any piece starts.
		root.SetActive(false);
		root.AddComponent<FXController>().duration = -1;
		var s = piece<Efx_TramsScale>(root, 0.25f, 0.5f);
		s.to = Vector3.one;
		var p = piece<Efx_TramsPosition>(root, 0.125f, 0.25f);
		p.to = Vector3.right;
		p.spaceWorld = false;
		p.modeType = BaseEffect.ModeType.Loop;
		var r = piece<Efx_TramsEular>(root, 0, 0.5f);
		r.to = new Vector3(0, 90, 0);
		var w = piece<Efx_TramsPosition>(root, 0, 0.25f);
		w.to = new Vector3(0, 6, 0);
		// The root sits at x = 10, so p moves in local space while w ends exactly at world
		// (0,6,0).
		root.transform.position = new Vector3(10, 0, 0);
		root.SetActive(true);
		// After two steps r shows 22.5 degrees, which is 0.125 s of its 0.5 s (90 × 0.25), one
		// step less than the 0.25 s elapsed. s, with its 0.25 s delay, is still hidden.
		step(2);
		Assert.False(s.gameObject.activeSelf);
		Assert.True(p.gameObject.activeSelf);
		Engine.near(22.5f, r.transform.eulerAngles.y);
		step(1);
		Assert.Equal(Vector3.zero, s.transform.localScale);
		Engine.near(0.5f, p.transform.localPosition.x);
		Engine.near(45, r.transform.eulerAngles.y);
		// p reaches its end at x = 1 after 0.25 s of play and holds for one step. It then loops:
		// it waits out its 0.125 s delay back at x = 0 and is halfway, at 0.5, a step later.
		step(2);
		Engine.near(0.5f, s.transform.localScale.x);
		Engine.near(1, p.transform.localPosition.x);
		step(1);
		Engine.near(1, p.transform.localPosition.x);
		step(1);
		Assert.Equal(0, p.transform.localPosition.x);
		Assert.True(s.IsPlay);
		// s ends after its 0.5 s and is left exactly at its target scale. w, with no delay and
		// 0.25 s, reached its world target long before.
		step(1);
		Assert.False(s.IsPlay);
		Assert.Equal(Vector3.one, s.transform.localScale);
		Assert.Equal(new Vector3(0, 6, 0), w.transform.position);
		Engine.near(0.5f, p.transform.localPosition.x);
		Assert.True(p.IsPlay);
	}

	static T piece<T>(GameObject root, float delay, float duration) where T : BaseEffect
	{
		// The child is inactive when the component is added, so Unity holds back Awake until the
		// root activates, and delay and duration are in place by then.
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.parent = root.transform;
		T piece = go.AddComponent<T>();
		piece.delay = delay;
		piece.duration = duration;
		return piece;
	}

	[Fact]
	public void RenderAndScreenPiecesBlendTheirMaterialValues()
	{
		reset();
		FXController fx = CEfxManager.getInstance().createAndPlay("efx_render", Vector3.zero, Vector3.zero);
		Material mat = fx.GetComponent<Renderer>().materials[0];
		// After three steps the 1 s pieces show a quarter of their blend, one step less than
		// elapsed. Red to blue gives (0.75,0,0.25), alpha and _Cutoff go from 1 to 0.75, and the
		// UV offset is (1,2) × 0.25 = (0.25,0.5). The screen pieces give (0.25,0.25,0) and
		// (0.5,0).
		step(3);
		MeshRenderer screen = CScreenMasker.getInstance().getEfxScreen();
		Assert.True(screen.enabled);
		Assert.Equal(new Color(0.75f, 0, 0.25f, 1), mat.GetColor("_Color"));
		Engine.near(0.75f, mat.GetColor("_TintColor").a);
		Assert.Equal(new Vector2(0.25f, 0.5f), mat.mainTextureOffset);
		Engine.near(0.75f, mat.GetFloat("_Cutoff"));
		Assert.Equal(new Color(0.25f, 0.25f, 0, 1), screen.material.GetColor("_Color"));
		Assert.Equal(new Vector2(0.5f, 0), screen.material.mainTextureOffset);
		// By ten steps every piece has finished at its end value, and the screen is off with its
		// colour back to white.
		step(7);
		Assert.Equal(new Color(0, 0, 1, 1), mat.GetColor("_Color"));
		Assert.Equal(0, mat.GetColor("_TintColor").a);
		Assert.False(screen.enabled);
		Assert.Equal(Color.white, screen.material.GetColor("_Color"));
		// openStaticViewMask turns the screen on even though the effect has ended after its 2 s.
		CScreenMasker.getInstance().openStaticViewMask(0.5f, 0);
		step(7);
		Assert.False(fx.IsPlay);
		Assert.True(screen.enabled);
	}

	[Fact]
	public void ChainPiecesDrawTheirLinesAndTheBeamSpawnsItsHead()
	{
		reset();
		// createEfx prepares the effect without playing it, so both chains are set before play.
		// The pieces are fetched by name without the Efx_ prefix.
		FXController fx = CEfxManager.getInstance().createEfx("efx_chain");
		step(1);
		var chain = (Efx_Chain)fx.getBaseEffect("Chain");
		var arc = (Efx_ChainLine)fx.getBaseEffect("ChainLine");
		// The beam grows from 0 toward (0,0,8). It is still at 0 after the first step and halfway,
		// at (0,0,4), four steps later. Only when it reaches the end does it spawn efx_b there.
		chain.setChain(Vector3.zero, new Vector3(0, 0, 8), "efx_b", 1);
		var from = new GameObject("from");
		var to = new GameObject("to");
		to.transform.position = new Vector3(4, 0, 0);
		// section 4 gives five points. The middle point is halfway between from and to, raised by
		// Vector3.up, so (2,1,0), and it follows to when to moves to x = 6, giving (3,1,0).
		arc.setChain(from, to, Vector3.up);
		fx.play(Vector3.zero, Vector3.zero);
		step(1);
		LineRenderer beam = chain.GetComponent<LineRenderer>(), line = arc.GetComponent<LineRenderer>();
		Assert.Equal(Vector3.zero, beam.positions[1]);
		step(4);
		Engine.near(new Vector3(0, 0, 4), beam.positions[1]);
		Assert.Equal(new Vector2(2, 1), beam.material.mainTextureScale);
		Assert.Equal(5, line.positions.Length);
		Engine.near(new Vector3(2, 1, 0), line.positions[2]);
		Engine.near(to.transform.position, line.positions[4]);
		to.transform.position = new Vector3(6, 0, 0);
		step(1);
		Engine.near(new Vector3(3, 1, 0), line.positions[2]);
		Assert.Null(GameObject.Find("efx_b"));
		step(4);
		Engine.near(new Vector3(0, 0, 8), GameObject.Find("efx_b").transform.position);
	}

	[Fact]
	public void OtherPiecesPlayAnimationCallLuaPlaySoundSpawnEffectsAndEmitAfterTheirDelay()
	{
		reset();
		// The main Lua has to be running for Efx_EventCall to dispatch EFX_HIT 7.
		Engine.startMainLua();
		// The scale of 2 doubles the particle startSize from the spec's 2 to 4.
		FXController fx = CEfxManager.getInstance().createAndPlay("efx_misc", Vector3.zero, Vector3.zero, 2f);
		ParticleSystem ps = fx.GetComponentsInChildren<ParticleSystem>(true)[0];
		Assert.False(ps.gameObject.activeSelf);
		Assert.Equal(4, ps.startSize);
		// After one step the root pieces have fired: spin plays, Lua has the event, and efx_a and
		// efx_b sit at the (1,0,0) offset.
		step(1);
		Assert.True(fx.GetComponent<Animation>().IsPlaying("spin"));
		Assert.Contains("main Lua Execute_eventDispatch EFX_HIT 7", Engine.log);
		Engine.near(Vector3.right, GameObject.Find("efx_a").transform.position);
		Engine.near(Vector3.right, GameObject.Find("efx_b").transform.position);
		// sparks waits its 0.25 s hidden with emission off, and appears on the third step,
		// emitting and spinning.
		step(1);
		Assert.False(ps.gameObject.activeSelf || ps.enableEmission);
		step(1);
		Assert.True(ps.gameObject.activeSelf && ps.enableEmission && ps.isPlaying && ps.GetComponent<Animation>().IsPlaying("spin"));
		// The sound loads over several frames before it can be found and seen playing.
		Assert.True(Engine.runUntil(() => CSoundsManager.getInstance().getSound("wav_hit") != null));
		Assert.True(CSoundsManager.getInstance().getSound("wav_hit").audioSource.isPlaying);
		CLuaMain.getInstance().release();
	}

	/// <summary>"value;duration;cross" on unscaled time: eases down over cross, holds, eases back; a cross of 0 (the
	/// default) slows at once for the duration. Efx_TimeScale shapes the scale by its curve and puts it back.</summary>
	[Fact]
	public void CTimeScaleEasesDownHoldsAndEasesBack()
	{
		reset();
		CTimeScale ts = CTimeScale.getInstance();
		// With value 0.5, duration 0.25 and cross 0.25 on unscaled 0.125 s steps, the scale eases
		// down over two steps (0.75, 0.5), holds for two (0.5, 0.5) and eases back over two (0.75,
		// 1).
		commaLocale(() => ts.setScaleMotion("0.5;0.25;0.25"));
		float[] seen = new float[6];
		for (int i = 0; i < 6; i++) { step(1); seen[i] = Time.timeScale; }
		Assert.Equal(new[] { 0.75f, 0.5f, 0.5f, 0.5f, 0.75f, 1f }, seen);
		step(1);
		Assert.Equal(0.125f, Time.deltaTime);
		// With no cross the scale drops straight to 0.2 for 0.25 s of unscaled time, which is two
		// steps, so deltaTime is 0.125 × 0.2 = 0.025. The third step restores 1.
		ts.setScaleMotion(0.2f, 0.25f);
		step(1);
		Assert.Equal(0.2f, Time.timeScale);
		step(1);
		Assert.Equal(0.2f, Time.timeScale);
		Assert.Equal(0.025f, Time.deltaTime, 5);
		step(1);
		Assert.Equal(1, Time.timeScale);

		GameObject root = new GameObject("efx_slow");
		root.SetActive(false);
		root.AddComponent<FXController>().duration = 0.5f;
		Efx_TimeScale slow = root.AddComponent<Efx_TimeScale>();
		// A flat curve at 0.5 holds the time scale there while the 0.5 s effect plays. Once the
		// root deactivates, the scale is back at 1.
		slow.scaleCure = AnimationCurve.Linear(0, 0.5f, 1, 0.5f);
		root.SetActive(true);
		step(2);
		Assert.Equal(0.5f, Time.timeScale);
		Engine.runUntil(() => !root.activeSelf);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void CTimerFiresOneShotAndRepeatingTimers()
	{
		reset();
		CTimer timer = CTimer.getInstance();
		// The timer is released and fetched again so the test starts with no timers left from
		// before.
		timer.release();
		timer = CTimer.getInstance();
		int once = 0, thrice = 0, ever = 0;
		timer.addTimer(0.25f, e => once++, false, 1);
		timer.addTimer(0.125f, e => thrice++, true, 3);
		int id = timer.addTimer(0.125f, e => ever++, false, -1);
		Assert.NotEqual(0, id);
		Time.timeScale = 0.5f;
		// Eight steps of 0.125 s at a time scale of 0.5 make 0.5 s of scaled time, and ever's four
		// calls at 0.125 s each match that. once fires a single time, and thrice stops at its
		// count of 3.
		for (int i = 0; i < 8; i++) { step(1); timer.onUpdate(); }
		Assert.Equal(new[] { 1, 3, 4 }, new[] { once, thrice, ever });
		timer.removeTimer(id);
		Time.timeScale = 1;
		// After removeTimer, ever gets no more calls, and once and thrice have already used up
		// their counts.
		for (int i = 0; i < 4; i++) { step(1); timer.onUpdate(); }
		Assert.Equal(new[] { 1, 3, 4 }, new[] { once, thrice, ever });
		timer.release();
	}

	[Fact]
	public void ImageEffectManagerTurnsBloomAndVortexOnAndTweensThem()
	{
		reset();
		ImageEffectManager im = ImageEffectManager.getInstance();
		IMGE_Bloom bloom = Camera.main.GetComponent<IMGE_Bloom>();
		IMGE_Vortex vortex = Camera.main.GetComponent<IMGE_Vortex>();
		// Bloom starts disabled, so nothing is blitted until activeBloom(true), after which the
		// _Parameter is 0.6.
		Assert.False(bloom.enabled);
		step(1);
		Assert.Null(Graphics.lastMaterial);
		im.activeBloom(true);
		step(1);
		Assert.Equal("Hidden/Bloom", Graphics.lastMaterial.shader.name);
		Engine.near(0.6f, Graphics.lastMaterial.GetFloat("_Parameter"));
		int done = 0;
		// The _Parameter reads 0.5 after two steps and 0 at the end, and the callback fires once
		// when the 0.5 s tween is over.
		im.tweenBloom(0, 1, 0.5f, 0, e => done++);
		step(2);
		Engine.near(0.5f, Graphics.lastMaterial.GetFloat("_Parameter"));
		step(2);
		Assert.Equal(1, done);
		Engine.near(0, Graphics.lastMaterial.GetFloat("_Parameter"));
		im.activeBloom(false);

		// tweenVortex enables the vortex at once. The angle reaches the material in radians, 45
		// degrees after two steps, and the component disables itself when the tween is done.
		im.tweenVortex(0, 90, 0.5f, e => done++);
		Assert.True(vortex.enabled);
		step(2);
		Assert.Equal("Hidden/Twist", Graphics.lastMaterial.shader.name);
		Engine.near(45 * Mathf.Deg2Rad, Graphics.lastMaterial.GetFloat("_Angle"));
		step(2);
		Assert.Equal(2, done);
		Assert.False(vortex.enabled);
		Graphics.lastMaterial = null;
		step(1);
		Assert.Null(Graphics.lastMaterial);
	}

	[Fact]
	public void FXBloomBlitsItsIntensityUntilTurnedOff()
	{
		reset();
		FXBloom fx = FXBloom.GetInstance();
		// FXBloom lives on the main camera and blits from the first frame, with _Parameter 0.55
		// and a bloom texture an eighth of the screen width.
		Assert.Same(Camera.main.gameObject, fx.gameObject);
		step(1);
		Assert.Equal("Hidden/MobileBloom", Graphics.lastMaterial.shader.name);
		Engine.near(0.55f, Graphics.lastMaterial.GetFloat("_Parameter"));
		Assert.Equal(Screen.width / 8, ((RenderTexture)Graphics.lastMaterial.GetTexture("_Bloom")).width);
		// Setting IsActice to false stops the blit. Toggling enabled and setting IsActice back to
		// true brings it back.
		fx.IsActice = false;
		Graphics.lastMaterial = null;
		step(1);
		Assert.Null(Graphics.lastMaterial);
		fx.enabled = false;
		fx.enabled = true;
		fx.IsActice = true;
		step(1);
		Assert.Equal("Hidden/MobileBloom", Graphics.lastMaterial.shader.name);
	}

	[Fact]
	public void SkyboxFaceCameraAndDestroyHelpersDoTheirPart()
	{
		reset();
		var sky = new GameObject("sky");
		sky.SetActive(false);
		var mat = new Material(Shader.Find("Skybox/6 Sided"));
		// Components are added while inactive so their fields are set before OnEnable. The skybox
		// is set on enable and cleared on disable.
		sky.AddComponent<SkyboxPlayer>().matSkyBox = mat;
		sky.SetActive(true);
		Assert.Same(mat, RenderSettings.skybox);
		sky.SetActive(false);
		Assert.Null(RenderSettings.skybox);

		cam.eulerAngles = new Vector3(30, 45, 0);
		var face = new GameObject("face");
		face.SetActive(false);
		// On enable the object takes the camera's forward.
		face.AddComponent<TEfx_FaceCamera>();
		face.SetActive(true);
		Engine.near(cam.forward, face.transform.forward);

		var timed = new GameObject("timed");
		// SampleDestory removes its object after 0.25 s: it is still there after one step and gone
		// after three. DisableDestory removes its object as soon as it is hidden. Unity's == null
		// reports destroyed objects as null.
		timed.AddComponent<SampleDestory>().duration = 0.25f;
		var hidden = new GameObject("hidden");
		hidden.AddComponent<DisableDestory>();
		hidden.SetActive(false);
		step(1);
		Assert.True(hidden == null);
		Assert.False(timed == null);
		step(2);
		Assert.True(timed == null);
	}
}
