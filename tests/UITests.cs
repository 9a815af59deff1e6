/*
 * Drives the UI layer through the Engine harness. Each test builds views from text bundles or bare
 * GameObjects, then feeds input through Input.touches, UICamera.send or direct calls. It advances
 * frames with Engine.run and checks widget state or the lines the main and net Lua sides write to
 * Engine.log. boot starts the whole game and fills m_work and m_ui, while tests that need no game
 * use Engine.reset. Most UI changes land one frame after the call, so tests run a frame before
 * asserting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>UI jobs D1-D9 on ui_ bundles made here. Lua-facing tests boot scene 1 with Engine.LoggingLua ("main ID PARAM",
/// "net ID PARAM").</summary>
public class UITests : IDisposable
{
	/// <summary>
	/// Set only by boot; tests that start with Engine.reset leave it null, so Dispose skips release
	/// for them.
	/// </summary>
	CMainwork m_work;
	CMonUIManager m_ui;

	public void Dispose()
	{
		// One frame with an empty Input.touches, so a touch a test left pressed is not seen by the
		// next test.
		touch();
		if (m_work != null) m_work.release();
	}

	void boot()
	{
		m_work = Engine.boot();
		m_ui = CMonUIManager.getInstance();
	}
	/// <summary>
	/// Every UI bundle here lives in the "ui" group. The text is the root's name on the first line,
	/// then components as "+Type field=value" and child names, each level indented two more spaces.
	/// </summary>
	static void bundle(string name, string text) { Engine.bundle("ui", name, text); }
	/// <summary>A view "ui_NAME" with CMonViewBase and these children, created at once and shown as Lua does.</summary>
	Transform view(string name, string children)
	{
		// The root is named ui_NAME and gets CMonViewBase; children must already be indented two
		// spaces, as the callers write them.
		bundle("ui_" + name, "ui_" + name + "\n  +CMonViewBase\n" + children);
		// createView is given the short name, without the ui_ prefix the bundle carries.
		Transform v = m_ui.createView(name, "", "", true).transform;
		v.gameObject.SetActive(true);
		return v;
	}
	static void seen(params string[] lines)
	{
		// Each line must appear somewhere in the log within Engine.runUntil's frames; the order of
		// the lines is not checked, and the failing line becomes the assertion message.
		foreach (string l in lines) Assert.True(Engine.runUntil(() => Engine.log.Contains(l)), l);
	}
	/// <summary>
	/// Find returns null for a missing path, so a wrong path ends in a NullReferenceException
	/// rather than an assertion failure.
	/// </summary>
	static T get<T>(Transform v, string path) { return v.Find(path).GetComponent<T>(); }
	static GameObject make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go;
	}
	static Camera camera(string name, bool main)
	{
		GameObject go = make(name);
		// Components are added while the object is inactive, so their Awake and OnEnable run only
		// at SetActive(true), after the tag or orthographic size is set.
		go.SetActive(false);
		Camera c = go.AddComponent<Camera>();
		// A main camera is only tagged; any other becomes an orthographic camera of size 1 with a
		// UICamera.
		if (main) go.tag = "MainCamera";
		else { c.orthographic = true; c.orthographicSize = 1; go.AddComponent<UICamera>(); }
		go.SetActive(true);
		return c;
	}
	/// <summary>One frame with one touch (none when no phase is given).</summary>
	static void touch(TouchPhase phase = TouchPhase.Canceled, float x = 0, float y = 0)
	{
		// TouchPhase.Canceled is the marker for no touch, so this helper can never send a real
		// Canceled touch; other phases give exactly one touch at (x, y).
		Input.touches = phase == TouchPhase.Canceled ? new Touch[0] : new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
		Engine.run(1);
	}

	[Fact]
	public void ViewsAreLoadedShownClosedPooledAndDestroyedForTheMainLua()
	{
		boot();
		// Each CMonViewBase gets m_strFileName equal to its asset name, and each view has one
		// label, which setValue uses at the end.
		foreach (string n in new[] { "ui_bag", "ui_shop", "ui_note", "ui_tip", "ui_rank2" }) bundle(n, n + "\n  +CMonViewBase m_strFileName=" + n + "\n  lbl\n    +UILabel\n");
		// createUI leaves the view inactive and asks the main Lua to show it; the logged line
		// holds the object, the page argument and the parent name.
		m_ui.createUI("ui_bag", "", "page1");
		seen("main SHOW_GAME_UI ui_bag (GameObject),page1,UI Root");
		GameObject bag = m_ui.findGameObject("ui_bag");
		Assert.Equal("UI Root", bag.transform.parent.name);
		Assert.False(bag.activeSelf);
		m_ui.showUI("ui_bag", "page2");
		m_ui.closeUI("ui_bag");
		// preLoadViewAsyn loads without showing: the view stays inactive and only PRELOAD_FINISH
		// is logged.
		m_ui.preLoadViewAsyn("ui_shop");
		// createViewAsyn parents note_main under ui_bag, which is why ui_bag ends the logged line.
		m_ui.createViewAsyn("ui_note", "note_main", "ui_bag", true, "n1");
		seen("main SHOW_GAME_UI ui_bag (GameObject),page2,UI Root", "main CLOSE_UI ui_bag", "main PRELOAD_FINISH ui_shop",
			"main SHOW_GAME_UI note_main (GameObject),n1,ui_bag");
		Assert.False(m_ui.getViewBase("ui_shop").gameObject.activeSelf);

		GameObject tip = m_ui.createView("tip");
		// A repeated createView returns the same object, whether the short name (tip) or the full
		// asset name (ui_rank2) is given.
		Assert.Same(tip, m_ui.createView("tip"));
		Assert.True(tip.activeSelf);
		Assert.Same(m_ui.createView("ui_rank2", "rank_main", "", true), m_ui.createView("ui_rank2", "rank_main", "", true));
		// A view created with an object name reports Created_ plus its asset name to both main and
		// net Lua.
		seen("main Created_ui_rank2", "net Created_ui_rank2");
		Assert.Equal(tip.transform.position, m_ui.copyUI(tip).transform.position);
		bag.name = "bag_2";
		// backToPool puts the asset name back on the root, here undoing the rename to bag_2.
		m_ui.backToPool("ui_bag");
		Assert.Equal("ui_bag", bag.name);
		m_ui.destoryUI("ui_bag", "");
		m_ui.destoryUI("ui_rank2", "");
		// Destruction finishes only after two frames. Unity's overloaded == then reports the
		// destroyed bag as null, and its view is no longer registered.
		Engine.run(2);
		Assert.True(bag == null);
		Assert.Null(m_ui.getViewBase("ui_bag"));
		// Registered under its asset name, named by its root name: destroyed, created again and set.
		GameObject rank = m_ui.createView("ui_rank2", "rank_main", "", true);
		// setValue addresses the view by asset name even though its root is named rank_main, and
		// like every setValue it lands a frame later.
		m_ui.setValue("ui_rank2", "lbl", "UILabel", "text", "Hi");
		Engine.run(1);
		Assert.Equal("Hi", rank.transform.Find("lbl").GetComponent<UILabel>().text);
		Assert.Equal(new Vector3(20, 20, 5), m_ui.ScreenPointToPositionPoint(new Vector3(640, 360, 5)));
	}

	[Fact]
	public void ButtonClicksReachTheNetAndMainLuaByTheirSendType()
	{
		boot();
		// buy, show and help cover the three sendType values. name is an input whose label listens
		// to the NAME refresh event; nick is an input with m_strLabelKey NAME.
		Transform v = view("btns", "  buy\n    +UIButton eventID=BUY param=7 sendType=NET\n  show\n    +UIButton eventID=SHOW param=8 sendType=MAIN\n" +
			"  help\n    +UIButton eventID=HELP param=9 sendType=BOTH\n  name\n    +UIInput\n    text\n      +UILabel m_strRefreshEvent=NAME\n" +
			"  nick\n    +UIInput m_strLabelKey=NAME\n    text\n      +UILabel\n");
		// Setting an input's value stores it in the view's dataDic under NAME without running a
		// frame.
		get<UIInput>(v, "name").value = "Tom";
		Assert.Equal("Tom", m_ui.getViewBase("ui_btns").dataDic["NAME"]);
		// Each logged line is the eventID, then view/object/param/place; the place is 0 for these
		// buttons and 3 for a third grid item in the grid test.
		foreach (string b in new[] { "buy", "show", "help" }) UICamera.send(v.Find(b).gameObject, "OnClick");
		seen("net BUY ui_btns/buy/7/0", "main SHOW ui_btns/show/8/0", "net HELP ui_btns/help/9/0", "main HELP ui_btns/help/9/0");
		// NET reaches only net, MAIN only main, and BOTH reaches both.
		Assert.DoesNotContain("main BUY", Engine.log);
		Assert.DoesNotContain("net SHOW", Engine.log);
	}

	[Fact]
	public void SetValueFromLuaSetsTheWidgetNextFrame()
	{
		boot();
		Transform v = view("vals", "  lbl\n    +UILabel\n");
		// The value is queued, so the label is still empty in the same frame.
		m_ui.setValue("ui_vals", "lbl", "UILabel", "text", "Hi");
		Assert.Equal("", get<UILabel>(v, "lbl").text);
		Engine.run(1);
		Assert.Equal("Hi", get<UILabel>(v, "lbl").text);
		// The value set is also kept in dataDic under object/component/property.
		Assert.Equal("Hi", m_ui.getViewBase("ui_vals").dataDic["lbl/UILabel/text"]);
	}
	/// <summary>set(object, component, property, value) for each "object/component/property", value.</summary>
	static void set(Action<string, string, string, object> set, params object[] pairs)
	{
		// pairs alternates key and value. Each key splits on '/' into object, component and
		// property, so a key needs at least three parts and pairs an even count.
		for (int i = 0; i < pairs.Length; i += 2)
		{
			string[] k = ((string)pairs[i]).Split('/');
			set(k[0], k[1], k[2], pairs[i + 1]);
		}
	}

	[Fact]
	public void SetUIInfoSetsByTypeAndPropertyNameAndIgnoresTheRest()
	{
		// No boot: a bare CMonViewBase with one child per component type, each child named after
		// its type.
		Engine.reset();
		CMonViewBase view = make("v").AddComponent<CMonViewBase>();
		Transform v = view.transform;
		foreach (Type t in new[] { typeof(UILabel), typeof(UISprite), typeof(CModelView), typeof(UIButton), typeof(UIProgressBar), typeof(UISlider),
			typeof(UIToggle), typeof(UIInput), typeof(CMonDragDropItem), typeof(UIPanel) })
			make(t.Name, v).AddComponent(t);
		set(view.updateOneProperty, "UILabel/UILabel/text", 5, "UILabel/UIWidget/alpha", 0.5, "UILabel/UILabel/fontSize", 30,
			"UISprite/UISprite/spriteName", "icon_3", "CModelView/CModelView/modelName", "ava_1",
			"UIButton/UIButton/isEnabled", "False", "UIButton/UIButton/param", 3, "UIProgressBar/UIProgressBar/value", "0.25",
			"UISlider/UISlider/value", 2, "UIToggle/UIToggle/value", 1, "UIInput/UIInput/value", "abc",
			"CMonDragDropItem/CMonDragDropItem/canDrag", "false", "UIPanel/UIPanel/alpha", 0f, "UISlider/GameObject/SetActive", 0,
			"UILabel/Transform/localScale", new Vector3(2, 2, 2), "none/UILabel/text", "x");
		UILabel lbl = get<UILabel>(v, "UILabel");
		UIButton btn = get<UIButton>(v, "UIButton");
		// Values are converted to the property's type: 5 becomes "5", "False" and "false" become
		// false, "0.25" becomes 0.25, 0 on SetActive hides the object and 1 on a toggle turns it
		// on. Properties not handled keep their defaults (fontSize 16 despite 30, UIPanel alpha 1
		// despite 0). The slider reads 1 after being given 2, and a key naming a missing object
		// ("none") is not recorded in dataDic.
		Assert.Equal(new object[] { "5", 0.5f, 16, "icon_3", "ava_1", new Vector3(2, 2, 2), false, "3", 0.25f, 1f, false, true, "abc", false, 1f, false }, new object[] {
			lbl.text, lbl.alpha, lbl.fontSize, get<UISprite>(v, "UISprite").spriteName, get<CModelView>(v, "CModelView").modelName,
			lbl.transform.localScale, btn.isEnabled, btn.param, get<UIProgressBar>(v, "UIProgressBar").value,
			get<UISlider>(v, "UISlider").value, v.Find("UISlider").gameObject.activeSelf, get<UIToggle>(v, "UIToggle").value,
			get<UIInput>(v, "UIInput").value, get<CMonDragDropItem>(v, "CMonDragDropItem").canDrag, get<UIPanel>(v, "UIPanel").alpha,
			view.dataDic.ContainsKey("none/UILabel/text") });
		// A string is not converted for localPosition, so the cast fails at once, unlike
		// localScale given as a Vector3.
		Assert.Throws<InvalidCastException>(() => view.updateOneProperty("UILabel", "Transform", "localPosition", "1,2,3"));
	}

	[Fact]
	public void RefreshReachesTheViewItsGridsAndGameObjects()
	{
		boot();
		// Template for one grid cell at depth four; {0} gives c1 and c2, each a CRefreshView whose
		// child label listens to NAME.
		string cell = "    c{0}\n      +CRefreshView m_lstHasEvent=n:UILabel\n      n\n        +UILabel m_strRefreshEvent=NAME\n";
		// The root CRefreshView lists its targets as path:Type pairs separated by ';'. That way
		// TITLE, CELLS and MARK reach the label, the grid and the marker.
		Transform v = view("ref", "  +CRefreshView m_lstHasEvent=title:UILabel;grid:CRefreshGrid;mark:CRefreshGameObject\n" +
			"  title\n    +UILabel m_strRefreshEvent=TITLE\n  grid\n    +CRefreshGrid m_strRefreshEvent=CELLS m_lstObject=c1:CRefreshView;c2:CRefreshView\n" +
			string.Format(cell, 1) + string.Format(cell, 2) + "  mark\n    +CRefreshGameObject m_strRefreshEvent=MARK\n");
		m_ui.refreshValue("ui_ref", "TITLE", "text", "Bag");
		// For a grid, the refresh names the cell's inner event and a 1-based cell number: 2
		// reaches c2, and c1 keeps its empty text.
		m_ui.refreshValue("ui_ref", "CELLS", "NAME", 2, "text", "Bow");
		m_ui.refreshValue("ui_ref", "MARK", "SetActive", false);
		// All three queued refreshes are applied in this one frame.
		Engine.run(1);
		Assert.Equal("Bag", get<UILabel>(v, "title").text);
		Assert.Equal("Bow", get<UILabel>(v, "grid/c2/n").text);
		Assert.Equal("", get<UILabel>(v, "grid/c1/n").text);
		Assert.False(v.Find("mark").gameObject.activeSelf);
	}

	[Fact]
	public void GridFillsItsItemsLaysThemOutAndForwardsRefreshesAndClicks()
	{
		boot();
		// Each grid item is a ui_cell with a NAME label and a PICK button.
		bundle("ui_cell", "ui_cell\n  +CRefreshView m_lstHasEvent=n:UILabel\n  +UIButton eventID=PICK\n  n\n    +UILabel m_strRefreshEvent=NAME\n");
		Transform v = view("shelf", "  +CRefreshView m_lstHasEvent=scroll/list:CMonGrid\n  scroll\n    +UIPanel\n    +UIScrollView\n" +
			"    list\n      +CMonGrid m_sItemFileName=cell m_nSize=3 m_nLineCount=2 m_nItemHeight=50 m_nSpaceRow=10 m_nSpaceColumn=5 " +
			"m_strRefreshEvent=LIST isCenter=true widgetBack=back m_strCenterEvent=FOCUS\n      +UICenterOnChild\n      back\n        +UISprite\n");
		CMonGrid grid = get<CMonGrid>(v, "scroll/list");
		// With m_nSize 3 and two items per line, lstItems[2] opens the second line, 55 down. The
		// grid then shifts itself to (-110, -55) and makes its back sprite 210 wide.
		Assert.Equal(new Vector3(0, -55, 0), grid.lstItems[2].transform.localPosition);
		Assert.Equal(new Vector3(-110, -55, 0), grid.transform.localPosition);
		Assert.Equal(210, get<UISprite>(v, "scroll/list/back").width);
		// Cell numbers are 1-based: 2 and 3 land in lstItems[1] and lstItems[2].
		m_ui.refreshValue("ui_shelf", "LIST", "NAME", 2, "text", "Bow");
		m_ui.refreshValue("ui_shelf", "LIST", "NAME", 3, "text", "Cup");
		Engine.run(1);
		Assert.Equal(new[] { "Bow", "Cup" }, grid.lstItems.GetRange(1, 2).ConvertAll(i => get<UILabel>(i.transform, "n").text));
		// A click on an item logs its name list_2, an empty param and its place 3. centerIndex
		// takes a 0-based index, so centring lstItems[2] logs 3.
		UICamera.send(grid.lstItems[2], "OnClick");
		grid.centerIndex(2);
		seen("net PICK ui_shelf/list_2//3", "net FOCUS ui_shelf/list/3/0");
		// Centring moves the scroll panel's clip offset onto the item's x, to three decimal
		// places.
		Assert.Equal(v.Find("scroll").InverseTransformPoint(grid.lstItems[2].transform.position).x, get<UIPanel>(v, "scroll").clipOffset.x, 3);
	}

	[Fact]
	public void GridInsertsAndDeletesKeepingOrderAndPlaces()
	{
		// Built by hand without boot; the object is inactive while CMonGrid is added and
		// configured, so it starts with itemFileName slot and three items per line.
		Engine.reset();
		bundle("ui_slot", "ui_slot\n  +UIButton\n");
		GameObject go = make("list", make("panel").transform);
		go.SetActive(false);
		CMonGrid grid = go.AddComponent<CMonGrid>();
		grid.itemFileName = "slot";
		grid.lineCount = 3;
		go.SetActive(true);
		grid.resetSize();
		grid.addItemCountEnd(3);
		List<GameObject> abc = new List<GameObject>(grid.lstItems);
		// addItemIndex inserts a new item at a 0-based index and moves later ones on.
		grid.addItemIndex(1);
		GameObject t = grid.lstItems[1];
		Assert.Equal(new[] { abc[0], t, abc[1], abc[2] }, grid.lstItems);
		Func<List<Vector3>> at = () => grid.lstItems.ConvertAll(i => i.transform.localPosition);
		// Items are laid out 110 apart, three to a line, so the fourth wraps to (0, -110); abc[2]
		// is now in place 4, the 1-based place its button holds.
		Assert.Equal(new[] { Vector3.zero, new Vector3(110, 0, 0), new Vector3(220, 0, 0), new Vector3(0, -110, 0) }, at());
		Assert.Equal(4, abc[2].GetComponent<UIButton>().pos);
		grid.addItemIndex(0);
		Assert.Equal(new[] { abc[0], t }, grid.lstItems.GetRange(1, 2));
		// Indexes are read after each delete: 0 and then 1 remove the two inserted items, and 3 is
		// past the end of three items and changes nothing. That leaves abc in order with abc[2]
		// back in place 3.
		grid.delItemIndex(0);
		grid.delItemIndex(1);
		grid.delItemIndex(3);
		Assert.Equal(abc, grid.lstItems);
		Assert.Equal(new[] { Vector3.zero, new Vector3(110, 0, 0), new Vector3(220, 0, 0) }, at());
		Assert.Equal(3, abc[2].GetComponent<UIButton>().pos);
		// addItemCountBegin adds at the front, moving abc[0] to index 1 at x 110.
		grid.addItemCountBegin(1);
		Assert.Same(abc[0], grid.lstItems[1]);
		Assert.Equal(new Vector3(110, 0, 0), at()[1]);
		grid.delItemCountBegin(2);
		Assert.Equal(new[] { abc[1], abc[2] }, grid.lstItems);
		// addToCount fills up to a total, here from 2 to 5 items.
		grid.addToCount(5);
		Assert.Equal(5, grid.lstItems.Count);
		// Deleting more from the end than there are (9 of 5) empties the list without failing.
		grid.delItemCountEnd(9);
		Assert.Empty(grid.lstItems);
	}

	[Fact]
	public void TimeLabelCountsDownToItsEventShowsTheClockAndLinksAreClicked()
	{
		boot();
		Transform v = view("time", "  left\n    +UILabel\n    +CUITimeLabel callBackType=BOTH callBackEvent=TIME_UP m_strFormat={0}:{1}:{2}\n" +
			"  now\n    +UILabel\n    +CUITimeLabel systemTime=true m_strFormat=HH:mm\n" +
			"  link\n    +UILabel pivot=TopLeft text=[url=item7]Sword[/url]\n    +CMonClickLabel lblTarget=. strEventID=LINK sendType=BOTH\n");
		UILabel left = get<UILabel>(v, "left");
		// startTime takes seconds, and the format fills hours, minutes and seconds with hours past
		// 24 kept: 90061 = 25·3600 + 60 + 1 gives 25:01:01.
		get<CUITimeLabel>(v, "left").startTime(90061);
		Assert.Equal("25:01:01", left.text);
		// Restarting replaces the running count.
		get<CUITimeLabel>(v, "left").startTime(2);
		Assert.Equal("00:00:02", left.text);
		// After 46 frames one of the two seconds has gone. seen then runs on until the count ends
		// and TIME_UP with argument 0 is logged to both sides.
		Engine.run(46);
		Assert.Equal("00:00:01", left.text);
		seen("main TIME_UP 0", "net TIME_UP 0");
		// Restarting at 2 and then at 0 adds exactly one more main TIME_UP over 100 frames, two in
		// all.
		get<CUITimeLabel>(v, "left").startTime(2);
		get<CUITimeLabel>(v, "left").startTime(0);
		Engine.run(100);
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Engine.log, "main TIME_UP").Count);
		// With systemTime set, the label holds a time of day in the HH:mm format after startTime.
		get<CUITimeLabel>(v, "now").startTime(1);
		Assert.Matches(@"^\d\d:\d\d$", get<UILabel>(v, "now").text);

		Transform link = v.Find("link");
		// The pointer is put 4 units right of and below the label's top-left pivot, on the
		// [url=item7] text. The click resolves that link and logs its url to both sides.
		Input.mousePosition = UICamera.mainCamera.WorldToScreenPoint(link.TransformPoint(new Vector3(4, -4, 0)));
		UICamera.send(link.gameObject, "OnClick");
		seen("net LINK item7", "main LINK item7");
	}

	[Fact]
	public void DragAndDropReportsBothItemsAndTheLineUpReportsMoves()
	{
		boot();
		Transform v = view("deck", "  card\n    +CMonDragDropItem m_strEventID=CARD eventData=11\n" +
			"  hand\n    +CMonDragDropItem m_strEventID=HAND eventData=12 dropModel=false\n    icon\n      +CDragHide\n" +
			"  slot\n    +CMonDragDropItem m_strEventID=SLOT eventData=3\n");
		GameObject card = v.Find("card").gameObject, hand = v.Find("hand").gameObject, slot = v.Find("slot").gameObject;
		// A full drag from card onto slot first hands a model to the main Lua as DRAG_DROP_MODEL,
		// then reports both items' event ids and eventData to net. The card survives, and no copy
		// named CMonDragDropItem is left in the view.
		UICamera.drag(card, new Vector2(5, 0), slot);
		seen("main DRAG_DROP_MODEL CMonDragDropItem (CMonDragDropItem)", "net CARD CARD,11,SLOT,3");
		Assert.True(card != null && v.Find("CMonDragDropItem") == null);

		// The same drag step by step for hand, which has dropModel=false. Its CDragHide icon hides
		// from OnDragStart, and the drop target is whatever UICamera.hoveredObject is at
		// OnDragEnd. One frame after the drop, the icon shows again and hand is back at its local
		// origin.
		UICamera.send(hand, "OnDragStart");
		Assert.False(hand.transform.Find("icon").gameObject.activeSelf);
		UICamera.send(hand, "OnDrag", new Vector2(5, 0));
		UICamera.hoveredObject = slot;
		UICamera.send(hand, "OnDragEnd");
		UICamera.hoveredObject = null;
		seen("net HAND HAND,12,SLOT,3");
		Engine.run(1);
		Assert.True(hand != null && hand.transform.Find("icon").gameObject.activeSelf);
		Assert.Equal(Vector3.zero, hand.transform.localPosition);

		Camera cam = make("lineup").AddComponent<Camera>();
		cam.transform.position = new Vector3(100, 0, 0);
		Transform board = make("deploy").transform;
		// Three colliders 2 units apart at z 10, centred in front of the camera at x 100; hero
		// stands on node_0 and mage on node_2.
		for (int i = 0; i < 3; i++) make("node_" + i, board).AddComponent<BoxCollider>().transform.position = new Vector3(98 + 2 * i, 0, 10);
		Transform hero = make("hero", board.Find("node_0")).transform;
		make("mage", board.Find("node_2"));
		CDeploymentGrid deploy = board.gameObject.AddComponent<CDeploymentGrid>();
		deploy.setCamera(cam);
		Func<int, Vector3> at = i => cam.WorldToScreenPoint(board.Find("node_" + i).position);
		// A touch that begins over one node and ends over another only reports the pair to net.
		// The children move only when swapObjectInNode is called, since the swap below puts hero
		// on node_2.
		touch(TouchPhase.Began, at(0).x, at(0).y);
		touch(TouchPhase.Ended, at(2).x, at(2).y);
		seen("net DEPLOYMENT_CHANGE 0,2");
		deploy.swapObjectInNode(0, 2);
		Assert.Equal("mage", deploy.getChildName(0));
		Assert.Equal("hero", deploy.getChildName(2));
		Assert.Equal(board.Find("node_2").position, hero.position);
		touch(TouchPhase.Began, at(2).x, at(2).y);
		// Releasing away from every node reports -1 and leaves node_2 empty, which getChildName
		// gives as "null".
		touch(TouchPhase.Ended, 5, 5);
		seen("net DEPLOYMENT_CHANGE 2,-1");
		Assert.Equal("null", deploy.getChildName(2));
		// Swapping with an empty node moves mage across and leaves node 0 empty.
		deploy.swapObjectInNode(0, 1);
		Assert.Equal(new[] { "null", "mage" }, new[] { deploy.getChildName(0), deploy.getChildName(1) });
	}

	[Fact]
	public void JoystickRaisesDownPressMoveAndRelease()
	{
		Engine.reset();
		// A UI camera must exist, since the knob position below is checked through
		// UICamera.currentCamera.
		camera("ui", false);
		GameObject go = make("joy");
		go.SetActive(false);
		make("point", go.transform).AddComponent<TweenPosition>().enabled = false;
		CJoySystem joy = go.AddComponent<CJoySystem>();
		go.SetActive(true);
		var events = new List<string>();
		joy.EventCall_JoyDown += e => events.Add("down " + e);
		joy.EventCall_JoyPress += e => events.Add("press");
		joy.EventCall_JoyPressMove += e => events.Add("move " + e);
		joy.EventCall_JoyRelease += e => events.Add("release");
		// A press at (100, 100) dragged to (400, 100) keeps IsPress and stops the knob at screen x
		// 250, 150 from the start and short of the finger.
		touch(TouchPhase.Began, 100, 100);
		touch(TouchPhase.Moved, 400, 100);
		Assert.True(joy.IsPress);
		Assert.Equal(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(250, 100, 0)), go.transform.Find("point").position);
		// Ten pixels from the start give no movement vector.
		touch(TouchPhase.Moved, 110, 100);
		Assert.Equal(Vector3.zero, joy.VectorMove);
		touch(TouchPhase.Moved, 400, 100);
		// A frame with no touch releases the stick and zeroes VectorMove.
		touch();
		Assert.Equal(Vector3.zero, joy.VectorMove);
		touch(TouchPhase.Began, 1000, 600);
		// Each Moved frame raises press, then move with (1, -10, 0). Release comes on the empty
		// frame. A new touch at (1000, 600) raises only down with its screen position and leaves
		// IsPress false.
		Assert.Equal(new[] { "press", "move " + new Vector3(1, -10, 0), "press", "move " + new Vector3(1, -10, 0), "release", "down " + new Vector3(1000, 600, 0) }, events);
		Assert.False(joy.IsPress);
	}

	[Fact]
	public void SkillRollTurnsToTheNextSkillAndTheButtonCoolsDown()
	{
		Engine.reset();
		// Four skill buttons with families 10 to 13, each built inactive with its mask sprite set
		// before it starts.
		UISkillRoll roll = make("roll").AddComponent<UISkillRoll>();
		var buttons = new List<UISkillButton>();
		for (int i = 0; i < 4; i++)
		{
			GameObject b = make("skill" + i);
			b.SetActive(false);
			b.AddComponent<UISprite>();
			UISkillButton sb = b.AddComponent<UISkillButton>();
			sb.family = 10 + i;
			sb.uiMask = make("mask", b.transform).AddComponent<UISprite>();
			b.SetActive(true);
			roll.addSkillButton(sb);
			buttons.Add(sb);
		}
		var selected = new List<object>();
		// The handler is added before createSkillRoll, so the selection of buttons[1] (family 11)
		// made by skillStart is the first recorded event.
		roll.CallEvent_SelectChange += e => selected.Add(e);
		roll.createSkillRoll(12);
		roll.skillStart();
		Assert.Same(buttons[1], roll.Selected);
		// After a swipe from (1150, 200) to (1000, 50), a release and 45 frames, the roll has
		// turned one step. Family 10 is selected, the axis stands at 30 degrees and the selected
		// button is scaled to 1.3.
		touch(TouchPhase.Began, 1150, 200);
		touch(TouchPhase.Moved, 1000, 50);
		touch();
		Engine.run(45);
		Assert.Equal(new object[] { 11, 10 }, selected);
		Assert.Same(buttons[0], roll.Selected);
		Assert.Equal(30f, roll.transform.Find("aixes").localEulerAngles.z, 0);
		Assert.Equal(1.3f, buttons[0].transform.localScale.x, 2);

		UISkillButton cd = buttons[2];
		// setToValue(0, 0) sets the value at once; setToValue(1, 1) then runs it to 1, about half
		// after 22 frames and done after 46.
		cd.setToValue(0, 0);
		cd.setToValue(1, 1);
		Engine.run(22);
		Assert.InRange(cd.Value, 0.45f, 0.55f);
		Engine.run(24);
		Assert.Equal(1f, cd.Value);
	}

	[Fact]
	public void TimeAxisAnimationFollowViewportAndModelViewDoTheirJobs()
	{
		Engine.reset();
		Camera main = camera("main", true), ui = camera("ui", false);
		ui.transform.position = new Vector3(100, 0, 0);
		UITimeAxisLogo logo = make("logo").AddComponent<UITimeAxisLogo>();
		logo.setActive(true);
		logo.setSourceHeight(5);
		// x follows the value times 100 (0.3 gives 30), a duration of 0 lands on the next frame,
		// and the source height sets y to 5.
		logo.setToValue(0.3f, 0);
		Engine.run(1);
		Assert.Equal(30f, logo.transform.localPosition.x, 3);
		logo.setToValue(0.5f, 1);
		Engine.run(46);
		Assert.Equal(new Vector3(50, 5, 0), logo.transform.localPosition);
		// boundToValue lifts y to about 55 within 23 frames; the setToValue with duration 0 below
		// puts y back to 5.
		logo.boundToValue(1, 1);
		Engine.run(23);
		Assert.InRange(logo.transform.localPosition.y, 54f, 55.01f);
		logo.setToValue(0.2f, 0);
		Engine.run(1);
		Assert.Equal(new Vector3(20, 5, 0), logo.transform.localPosition);

		GameObject a = make("anim");
		a.SetActive(false);
		UIAnimation anim = a.AddComponent<UIAnimation>();
		// The Animation sits on a child, and the clip open lasts 0.5.
		make("clips", a.transform).AddComponent<Animation>().AddClip(new AnimationClip { name = "open", length = 0.5f }, "open");
		a.SetActive(true);
		int calls = 0;
		// The callback fires once when open ends, between frames 22 and 24; a clip that does not
		// exist calls back at once, taking calls from 1 to 11.
		anim.play("open", e => calls++);
		Engine.run(22);
		int before = calls;
		Assert.True(anim.isPlay);
		Engine.run(2);
		Assert.False(anim.isPlay);
		anim.play("none", e => calls += 10);
		Assert.Equal(new[] { 0, 11 }, new[] { before, calls });
		// Without a callback, a clip still ends and isPlay turns false.
		anim.play("open");
		Engine.run(23);
		Assert.False(anim.isPlay);

		UIFollow follow = make("hp").AddComponent<UIFollow>();
		GameObject target = make("target");
		target.transform.position = new Vector3(1, 0, 10);
		follow.setUICamera(ui.GetComponent<UICamera>());
		// setTarget places the follower at once: the target at (1, 0, 10), seen by the main
		// camera, lands at x 100.1732 in the UI camera's space.
		follow.setTarget(target);
		Assert.Equal(100.1732f, follow.transform.position.x, 3);
		// A target behind the main camera puts the follower at z 4000.
		target.transform.position = new Vector3(0, 0, -10);
		Engine.run(1);
		Assert.Equal(4000f, follow.transform.position.z);
		// When the target is destroyed, the follower hides itself within two frames.
		UnityEngine.Object.Destroy(target);
		Engine.run(2);
		Assert.False(follow.gameObject.activeSelf);

		main.orthographic = true;
		main.orthographicSize = 360;
		GameObject vp = make("viewport");
		vp.SetActive(false);
		Camera vc = vp.AddComponent<Camera>();
		UIViewport port = vp.AddComponent<UIViewport>();
		port.topLeft = make("tl").transform;
		port.topLeft.position = new Vector3(-512, 216, 1);
		port.bottomRight = make("br").transform;
		port.bottomRight.position = new Vector3(128, -216, 1);
		vp.SetActive(true);
		Engine.run(1);
		// orthographicSize 360 is half of a 720-unit view height. Corners at y -216 and 216
		// therefore sit at 0.2 and 0.8 of it, giving y 0.20 and height 0.60, and the viewport
		// camera's orthographicSize follows that height, 0.6.
		Assert.Equal("(x:0.10, y:0.20, width:0.50, height:0.60)", vc.rect.ToString());
		Assert.Equal(0.6f, vc.orthographicSize, 3);

		GameObject stage = make("stage"), model = make("ava_1");
		stage.transform.localScale = new Vector3(2, 2, 2);
		CModelView mv = stage.AddComponent<CModelView>();
		// setModel parents the model under the stage and records its name; the bounds height reads
		// 2 with the stage scaled by 2.
		mv.setModel(model, "ava_1");
		Assert.Same(stage.transform, model.transform.parent);
		Assert.Equal("ava_1", mv.modelName);
		Assert.Equal(2f, mv.getBoundsHeight());
	}

	[Fact]
	public void FaceCodesMapToTheirFacesAndFontsAreFoundByName()
	{
		Engine.reset();
		CFaceManager faces = CFaceManager.getInstance();
		// initFace builds 15 entries, each a list of numbers; the last holds 104 to 107.
		faces.initFace();
		Assert.Equal(15, faces.lstFace.Count);
		Assert.Equal(new[] { 104, 105, 106, 107 }, faces.lstFace[14]);
		// Only #NN codes with two digits and a face number below 15 become <fa>: #00 and #14
		// count, while #15, #9x and a lone # stay as text.
		CFaceManager.TFace d = faces.getFaceData("hi #00 ok #14#15 #9x #", 4);
		Assert.Equal(2, d.faceCount);
		Assert.Equal("hi <fa> ok <fa>#15 #9x #", d.strMsg);
		Assert.Equal(new[] { "0h", "1i", "2j", "3k" }, d.lstFace);
		Assert.Equal("11", faces.getFaceList(5, new List<int> { 0, 14 }));

		bundle("ui_atlas_font", "ui_atlas_font\n  +UIFont fontName=title\n");
		// getUIFont looks in the named bundle for a UIFont with a matching fontName and gives null
		// when none matches.
		Assert.Equal("title", CFontManager.getInstance().getUIFont("title", "ui_atlas_font").fontName);
		Assert.Null(CFontManager.getInstance().getUIFont("body", "ui_atlas_font"));
	}

	[Fact]
	public void ScreenMaskerTweensTheMaskAndFadesTheScreenColourOverItsFullTimes()
	{
		Engine.reset();
		Camera main = camera("main", true);
		CScreenMasker masker = CScreenMasker.getInstance();
		// getInstance makes the masker a child of the main camera.
		Assert.Same(main.transform, masker.transform.parent);
		UISprite sprite = make("mask").AddComponent<UISprite>();
		masker.setMaskSprite(sprite);
		int done = 0;
		// play(0, 1, 1) fills the mask sprite from 0 to 1 over one second: about half after 23
		// frames, exactly 1 after 46.
		masker.play(0, 1, 1, e => done++);
		Engine.run(23);
		Assert.InRange(sprite.fillAmount, 0.45f, 0.55f);
		Engine.run(23);
		Assert.Equal(1f, sprite.fillAmount);
		masker.tweenMaskAlpha(1, 0, 0.5f, e => done++);
		Engine.run(24);
		Assert.Equal(0f, sprite.alpha);
		Assert.Equal(2, done);
		// A tween whose lerp never lands exactly on its end still ends when its time has run.
		masker.tweenMaskAlpha(0.5f, 0.2f, 0.2f, e => done++);
		Engine.run(11);
		// Setting 0.8 after the tween's time has run must stick, so the ended tween no longer
		// writes the alpha; its callback has run by then.
		masker.setMaskAlpha(0.8f);
		Engine.run(1);
		Assert.Equal(0.8f, sprite.alpha);
		Assert.Equal(3, done);

		MeshRenderer screen = masker.getEfxScreen();
		// Read as level, fade-in, hold and fade-out: after 12 frames red is near 0.6, halfway from
		// white down to 0.2. The screen turns off after about 91 frames and is left white.
		masker.playViewMask("0.2;0.5;1;0.5");
		Engine.run(12);
		Assert.InRange(screen.material.GetColor("_Color").r, 0.55f, 0.65f);
		int frames = 12;
		while (screen.enabled && frames < 200) { Engine.run(1); frames++; }
		Assert.InRange(frames, 89, 93);
		Assert.Equal(Color.white, screen.material.GetColor("_Color"));
		// A fade-in of 0 shows the target colour for the whole hold, then fades out as before; any locale reads the dots.
		EffectsTests.commaLocale(() => masker.playViewMask("0.5;0;1;0.3"));
		// With 0;1;0.3 the level 0.5 shows from the first frame and holds for 45 frames; 16 more
		// end the fade-out and reset to white.
		Engine.run(1);
		float shown = screen.material.GetColor("_Color").r;
		Engine.run(44);
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { shown, screen.material.GetColor("_Color").r });
		Engine.run(16);
		Assert.False(screen.enabled);
		Assert.Equal(Color.white, screen.material.GetColor("_Color"));
		// openStaticViewMask sets a level that stays: red reads 0.5 after two frames.
		masker.openStaticViewMask(0.5f, 0);
		Engine.run(2);
		Assert.Equal(0.5f, screen.material.GetColor("_Color").r);

		GameObject start = make("StartView");
		// Close clears the start view's instance and destroys its object.
		start.AddComponent<CGameUIStartView>().Close();
		Assert.Null(CGameUIStartView.getInstance());
		Assert.True(start == null);
	}

	[Fact]
	public void FloatWordAndSkillBoardPlayInTheirEffect()
	{
		Engine.reset();
		camera("main", true);
		camera("ui", false);
		GameObject efx = make("efx_word");
		// The effect is built inactive so that FXController starts with PlayOnStart off and a
		// duration of one second.
		efx.SetActive(false);
		FXController fx = efx.AddComponent<FXController>();
		fx.PlayOnStart = false;
		fx.duration = 1;
		Efx_UIFloatWord word = make("word", efx.transform).AddComponent<Efx_UIFloatWord>();
		GameObject text = make("text", word.transform);
		UILabel label = text.AddComponent<UILabel>();
		TweenAlpha fade = text.AddComponent<TweenAlpha>();
		// The word's text fades to 0 over 0.5 once the effect plays.
		fade.to = 0;
		fade.duration = 0.5f;
		Efx_UISkillBoard board = make("board", efx.transform).AddComponent<Efx_UISkillBoard>();
		board.logo = make("logo", board.transform).AddComponent<UISprite>();
		board.board = board.gameObject.AddComponent<UISprite>();
		make("name", board.transform).AddComponent<UILabel>();
		efx.SetActive(true);
		Engine.run(1);
		word.setText("-120");
		board.setText("Fire");
		board.setLogo("skill_fire");
		board.setBoard("board_red");
		int ended = 0;
		// play starts the children: after 2 frames alpha is still near 1, after 32 it is 0.
		fx.play(e => ended++);
		Engine.run(2);
		Assert.InRange(label.alpha, 0.9f, 1f);
		Engine.run(30);
		Assert.Equal(0f, label.alpha);
		Assert.Equal("-120", label.text);
		Assert.Equal("Fire", get<UILabel>(board.transform, "name").text);
		Assert.Equal("skill_fire", board.logo.spriteName);
		Assert.Equal("board_red", board.board.spriteName);
		// setScreenPosition moves the whole effect, not the word, and sets z to -3000; setPosition
		// from (0, 0, 10) puts the effect at (0, 0, 1).
		word.setScreenPosition(new Vector3(10, 20, 0));
		Assert.Equal(new Vector3(10, 20, -3000), efx.transform.localPosition);
		word.setPosition(new Vector3(0, 0, 10));
		Assert.Equal(new Vector3(0, 0, 1), efx.transform.position);
		// The one-second effect has ended within these 52 frames and called back once.
		Engine.run(20);
		Assert.Equal(1, ended);
	}
}
