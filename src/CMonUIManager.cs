/*
 * Manages NGUI views under the "UI Root" object. Public request methods queue view requests,
 * property values and refresh events into lists guarded by their own locks, and onUpdate, called
 * per frame, swaps each list out and applies it. A create request shows a view already in the
 * scene or starts an asynchronous load; the load callback places the object, registers its
 * CMonViewBase under the view name in m_dicViewBase and then shows it or reports a preload.
 * Property and refresh updates reach views only through that dictionary. getInstance builds and
 * initialises the singleton, and release resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CMonUIManager : IUIEventTranslator{

	enum EOPTTYPE{
		EOPTTYPE_CREATE,
		EOPTTYPE_CLOSE,
		EOPTTYPE_SHOW,
		EOPTTYPE_DESTORY,
		EOPTTYPE_LOAD,
		EOPTTYPE_TOP
	}

	struct TOnePropertyData{
		public string m_sTargetName;
		public string m_sObj;
		public string m_sCom;
		public string m_sPro;
		public object m_oValue;
	}

	struct TOneRefreshData{
		public string m_sView;
		public string m_sEvent;
		public object[] m_arrData;
	}

	/// <summary>
	/// Carries one view request through the queue and through the async load, where it rides as the
	/// load's parameter and is cast back in callback.
	/// </summary>
	struct TOptViewData{
		public EOPTTYPE m_optType;
		public string m_strViewName;
		public string m_strParentName;
		public string m_strRootName;
		public string m_strData;
		public bool m_bViewBase;
	}              
	
	struct TUpdateData{
		public string m_strEventID;
		public object m_obj;
	}
	
	//UI界面表现对象集合
	private Dictionary<string, CMonViewBase> m_dicViewBase;
	/// <summary>
	/// Request queues: public methods add under a lock on the list, and onUpdate clones and clears
	/// them under the same lock, then works on the copy.
	/// </summary>
	private ArrayList m_lstUpdateData;
	private ArrayList m_lstRefreshData;
	private ArrayList m_lstOptView;
	private ArrayList m_lstUpdateView;
	
	private Dictionary<EOPTTYPE, TOptViewData> m_dicOptView;
	
	/// <summary>
	/// Found by name in init; if no "UI Root" exists, init fails on its first GetComponent call.
	/// </summary>
	private GameObject m_goRoot;
	private bool m_bCanUpdate = true;

	/// <summary>
	/// Taken once in init; GetShowPlace tests against ScreenWidth.
	/// </summary>
	public static int ScreenWidth;
	public static int ScreenHeight;

	private int m_nMaxDepth = 100;
	
	/// <summary>
	/// Names with an async load in flight; a second request for the same name is dropped, with its
	/// data, until callback removes the name, e.g. a create arriving during a preload of that view
	/// is lost.
	/// </summary>
	private List<string> m_lstLoading = new List<string> ();
	
	private static CMonUIManager _instance = null;
	
	/// <summary>
	/// The first call also initialises CFaceManager's faces, once per instance.
	/// </summary>
	public static CMonUIManager getInstance(){
		if(_instance == null){
			_instance = new CMonUIManager();
			_instance.init();
			CFaceManager.getInstance().initFace();
		}
		return _instance;
	}

	/// <summary>
	/// Example: screen width 1280, adjustment 1.5 and offset 0 give w 1920; with manualHeight 1080,
	/// h is 1080. GetShowPlace and ScreenPointToPositionPoint read these values.
	/// </summary>
	public void SaveWidgetScreenSize(){
		UIRoot root = m_goRoot.GetComponent<UIRoot>();
		if (root != null){
			var screenSize = NGUITools.screenSize;
			NGUITools.ScreenHeightScale = root.GetPixelSizeAdjustment(Mathf.RoundToInt(screenSize.y));
			float w = screenSize.x * NGUITools.ScreenHeightScale + NGUITools.FixSizeOffset;
			float h = root.manualHeight + NGUITools.FixSizeOffset;
			NGUITools.WidgetScreenSize = new Vector4(w, h, 0, 0);
		}            
	}

	/// <summary>
	/// Collections come first, then the root lookup, since SaveWidgetScreenSize reads m_goRoot.
	/// </summary>
	private void init(){
		m_dicViewBase = new Dictionary<string, CMonViewBase>();
		m_lstUpdateData = new ArrayList();
		m_lstRefreshData = new ArrayList();
		m_lstOptView = new ArrayList();
		m_lstUpdateView = new ArrayList();
		m_dicOptView = new Dictionary<EOPTTYPE, TOptViewData>();
		
		m_goRoot = GameObject.Find("UI Root");
		NGUITools.RootPanel = m_goRoot.GetComponent<UIPanel>();
		NGUITools.MyUIRoot = m_goRoot.GetComponent<UIRoot> ();

		SaveWidgetScreenSize ();

		ScreenHeight = Screen.height;
		ScreenWidth = Screen.width;
	}

	/// <summary>
	/// Linear scan of requests still waiting; only createUI uses it, so repeated close, show or
	/// destroy requests all run.
	/// </summary>
	private bool checkSameOpt(EOPTTYPE optType, string strViewName){
		int nCount = m_lstOptView.Count;
		
		
		TOptViewData optData;
		for(int i =0; i <nCount; i++){
			optData = (TOptViewData)m_lstOptView[i];
			if (optData.m_optType == optType && strViewName == optData.m_strViewName){
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// The first view registered under a tag is kept; later ones are not stored.
	/// </summary>
	private void addViewDictionary(string strViewTag, CMonViewBase target){

		if (!m_dicViewBase.ContainsKey(strViewTag)){
			m_dicViewBase.Add(strViewTag, target);
		}
	}
	
	/// <summary>
	/// An object already found is shown again, not reloaded.
	/// </summary>
	private void create(TOptViewData optData){
		GameObject goTarget = null;
		goTarget = findGameObject(optData.m_strViewName);
		if (goTarget != null){
			show(optData);
		}else{
			loadViewAsyn(optData);
		}
	}

	private void loadViewAsyn(TOptViewData optData){
		for(int i =0; i<m_lstLoading.Count; i++){
			if (m_lstLoading[i] == optData.m_strViewName){
				return;
			}
		}
		m_lstLoading.Add(optData.m_strViewName);		
		CResourceManager.getInstance().loadAsyn(optData.m_strViewName, new EVENT_ELEMENT(callback), 0, optData, true);
	}

	/// <summary>
	/// The message payload is the object, the request data and its parent's name; nothing is sent
	/// if the view is absent.
	/// </summary>
	private void show(TOptViewData optData){
		GameObject goTarget = null;
		goTarget = findGameObject(optData.m_strViewName);
		if (goTarget != null){
			object[] tParam = {goTarget, optData.m_strData, goTarget.transform.parent.name};
			CMessageTranslator.getInstance().passToMain("SHOW_GAME_UI", tParam);
		}
	}

	/// <summary>
	/// The queue is copied and cleared under the lock and run from the copy, so requests queued
	/// while handlers run wait for the next onUpdate.
	/// </summary>
	private void optView(){
		if (m_lstOptView.Count == 0){
			return;
		}
		
		ArrayList lstOpt = new ArrayList();
		lock(m_lstOptView){
			lstOpt = (ArrayList)m_lstOptView.Clone();
			m_lstOptView.Clear();
		}
		
		int nCount = lstOpt.Count;
		TOptViewData opt;
		for(int i=0; i<nCount;i ++){
			opt = (TOptViewData)lstOpt[i];
			switch(opt.m_optType){
			case EOPTTYPE.EOPTTYPE_CREATE:
				create(opt);
				break;
			case EOPTTYPE.EOPTTYPE_CLOSE:
				CMessageTranslator.getInstance().passToMain("CLOSE_UI", opt.m_strViewName);
				break;
			case EOPTTYPE.EOPTTYPE_SHOW:
				show(opt);
				break;
			// The dictionary entry goes with the object, so later lookups fall back to the root
			// search.
			case EOPTTYPE.EOPTTYPE_DESTORY:
				GameObject go = findGameObject(opt.m_strViewName);
				if (go != null){
					if (m_dicViewBase.ContainsKey(opt.m_strViewName)){
						m_dicViewBase.Remove(opt.m_strViewName);
					}
					GameObject.Destroy(go);
				}
				break;
			case EOPTTYPE.EOPTTYPE_TOP:
				break;
			default:break;
			}
		}
	}
	
	/// <summary>
	/// Looks in m_dicViewBase first, then among the root's direct children by object name, which
	/// initView may have replaced with the root name; null if neither matches.
	/// </summary>
	public GameObject findGameObject(string strViewName){
		bool bFound = false;
		CMonViewBase viewBase = null;
		bFound = m_dicViewBase.TryGetValue(strViewName, out viewBase);
		if (bFound && viewBase.gameObject != null){
			return viewBase.gameObject;
		}
		
		Transform goTarget = m_goRoot.transform.Find(strViewName);
		if (goTarget != null){
			return goTarget.gameObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Entries for unregistered tags are dropped, not retried.
	/// </summary>
	private void updatePropertys(ArrayList lstValue){
		if (lstValue == null){
			return;
		}
		foreach(TOnePropertyData one in lstValue){
			if (m_dicViewBase.ContainsKey(one.m_sTargetName)){
				m_dicViewBase[one.m_sTargetName].updateOneProperty(one.m_sObj, one.m_sCom, one.m_sPro, one.m_oValue);
			}
		}
	}
	
	/// <summary>
	/// A view needs both a registry entry and the CRefreshView component captured in initView.
	/// </summary>
	private void refreshView(ArrayList lstValue){
		if (lstValue == null){
			return;
		}
		
		foreach(TOneRefreshData one in lstValue){
			if (m_dicViewBase.ContainsKey(one.m_sView) && m_dicViewBase[one.m_sView].cRefreshView != null){
				m_dicViewBase[one.m_sView].cRefreshView.refresh(one.m_sEvent, one.m_arrData);
			}
		}
	}

	/// <summary>
	/// The loading mark (first match only) is cleared before initView, so the view can be requested
	/// again even if setup returns early.
	/// </summary>
	private void callback(object param){
		AssetInfo info = (AssetInfo)param;
		for(int i=0; i<m_lstLoading.Count;i++){
			if (m_lstLoading[i] == ((TOptViewData)info.param).m_strViewName){
				m_lstLoading.RemoveAt(i);
				break;
			}
		}
		initView((GameObject)info.data, info.param);
	}

	/// <summary>
	/// The object stays inactive here; a null parameter or object ends setup at once.
	/// </summary>
	private void initView(GameObject obj, object param){
		if (param == null || obj == null){
			return;
		}
		obj.SetActive(false);

		TOptViewData optData = (TOptViewData)param;
		// createView and preLoadViewAsyn leave the root name null, so the object keeps its current
		// name.
		if (optData.m_strRootName != null){
			obj.name = optData.m_strRootName;
		}
		NGUITools.CreateUI(obj.transform, false, m_goRoot.layer);
		// The parent is looked up among the root's children; if none is found the object keeps its
		// current parent. Scale and position are reset afterwards, relative to the final parent.
		if (optData.m_strParentName != string.Empty){
			Transform tParent = m_goRoot.transform.Find(optData.m_strParentName);
			GameObject goParent = tParent != null ? tParent.gameObject : null;
			if (goParent != null){
				obj.transform.parent = goParent.transform;
			}
		}
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		// Only views flagged m_bViewBase are registered and then shown or reported; others stay
		// hidden and unregistered.
		if (obj != null && optData.m_bViewBase){
			CMonViewBase viewBase = obj.GetComponent<CMonViewBase>();
			if (viewBase == null){
				viewBase = obj.AddComponent<CMonViewBase>();
			}
			viewBase.init();
			CRefreshView cRefreshView = obj.GetComponent<CRefreshView>();
			viewBase.cRefreshView = cRefreshView;

			addViewDictionary(optData.m_strViewName, viewBase);
			if (optData.m_optType == EOPTTYPE.EOPTTYPE_CREATE){
				show(optData);
			}
			else if(optData.m_optType == EOPTTYPE.EOPTTYPE_LOAD){
				// A preloaded view stays hidden, and PRELOAD_FINISH announces its name.
				obj.SetActive(false);
				CMessageTranslator.getInstance().passToMain("PRELOAD_FINISH", optData.m_strViewName);
			}
		}
	}
	
	/// <summary>
	/// Registers each child widget with a non-empty refreshEvent under that event in the target's
	/// CRefreshView, which must exist.
	/// </summary>
	private GameObject setRefreshEvent(GameObject target){
		CRefreshView cRefreshView = target.GetComponent<CRefreshView>();
		
		UIWidget[] widgets = target.GetComponentsInChildren<UIWidget>();
		int nCount = widgets.Length;
		for(int i=0; i <nCount; i++){
			if (widgets[i].refreshEvent != string.Empty){
				cRefreshView.addEvent(widgets[i].refreshEvent, widgets[i]);
			}
		}

		return target;
	}
	
	public CMonViewBase getViewBase(string strViewTag){
		if (m_dicViewBase.ContainsKey(strViewTag)){
			return m_dicViewBase[strViewTag];
		}
		return null;
	}
	
	/// <summary>
	/// Deduplicates only against waiting create requests, e.g. two createUI("ui_bag") calls in one
	/// frame queue one. m_bViewBase is true, so the loaded view is registered and shown.
	/// </summary>
	public void createUI(string strViewTag, string strParentName ="", string strData=""){

		lock(m_lstOptView){
			DebugConsole.Log("Starting to create" + strViewTag, 1);
			if (!checkSameOpt(EOPTTYPE.EOPTTYPE_CREATE, strViewTag)){
				TOptViewData optData = new TOptViewData();
				optData.m_strData = strData;
				optData.m_strViewName = strViewTag;
				optData.m_optType = EOPTTYPE.EOPTTYPE_CREATE;
				optData.m_strParentName = strParentName;
				optData.m_bViewBase = true;
				m_lstOptView.Add(optData);
			}
		}
	}

	/// <summary>
	/// The data string is stored, but optView sends CLOSE_UI with the view name alone.
	/// </summary>
	public void closeUI(string strViewTag, string strData = ""){
		lock(m_lstOptView){
			TOptViewData optData = new TOptViewData();
			optData.m_strData = strData;
			optData.m_strViewName = strViewTag;
			optData.m_optType = EOPTTYPE.EOPTTYPE_CLOSE;
			m_lstOptView.Add(optData);
		}
	}
	
	public void showUI(string strViewTag, string strData = ""){
		lock(m_lstOptView){
			TOptViewData optData = new TOptViewData();
			optData.m_strData = strData;
			optData.m_strViewName = strViewTag;
			optData.m_optType = EOPTTYPE.EOPTTYPE_SHOW;
			optData.m_strParentName = string.Empty;
			m_lstOptView.Add(optData);
		}
	}

	public void destoryUI(string strViewTag, string strData){
		lock(m_lstOptView){
			TOptViewData optData = new TOptViewData();
			optData.m_strData = strData;
			optData.m_strViewName = strViewTag;
			optData.m_optType = EOPTTYPE.EOPTTYPE_DESTORY;
			m_lstOptView.Add(optData);
		}
	}
	
	/// <summary>
	/// Queues a refresh for the view's CRefreshView: onUpdate hands the event and data to the
	/// components listening for that event, e.g. ("ui_bag", "TITLE", "text", "Bag").
	/// </summary>
	public void refreshValue(string strViewTag, string strEvent, params object[] arrData){
		lock(m_lstRefreshData){
			TOneRefreshData one = new TOneRefreshData();
			one.m_sView = strViewTag;
			one.m_sEvent = strEvent;
			one.m_arrData = arrData;
			m_lstRefreshData.Add(one);
		}
	}

	/// <summary>
	/// Queued; applied in onUpdate only while m_bCanUpdate is true, otherwise entries accumulate.
	/// </summary>
	public void setValue(string strViewTag, string strObj, string strCom, string strPro, object objValue){
		lock(m_lstUpdateData){
			TOnePropertyData propertyData = new TOnePropertyData();
			propertyData.m_sTargetName = strViewTag;
			propertyData.m_sObj = strObj;
			propertyData.m_sCom = strCom;
			propertyData.m_sPro = strPro;
			propertyData.m_oValue = objValue;
			m_lstUpdateData.Add(propertyData);
		}
	}
	
	/// <summary>
	/// Order: refreshes, property values, Lua dispatch of m_lstUpdateView entries, then view
	/// requests. Values queued for a view not yet registered are cleared without effect, so they
	/// only land once the view exists.
	/// </summary>
	public void onUpdate(){
		if (m_lstRefreshData.Count > 0){
			ArrayList lstRefresh = null;
			lock(m_lstRefreshData){
				lstRefresh = (ArrayList)m_lstRefreshData.Clone();
				m_lstRefreshData.Clear();
			}
			refreshView(lstRefresh);
		}
		
		if (m_lstUpdateData.Count > 0 && m_bCanUpdate){
			ArrayList lstValues = null;
			lock(m_lstUpdateData){
				lstValues = (ArrayList)m_lstUpdateData.Clone();
				m_lstUpdateData.Clear();
			}
			updatePropertys(lstValues);
		}
		
		if (m_lstUpdateView.Count > 0){
			ArrayList lstUpdate = null;
			lock(m_lstUpdateView){
				lstUpdate = (ArrayList)m_lstUpdateView.Clone();
				m_lstUpdateView.Clear();
			}
			
			int nCount = lstUpdate.Count;
			TUpdateData data;
			for(int i=0; i < nCount; i++){
				data = (TUpdateData)lstUpdate[i];
				CLuaMain.getInstance().callEventDispatch(data.m_strEventID, data.m_obj);
			}
		}
		
		optView();
	}
	
	
	/// <summary>
	/// Loads at once on the calling thread; an asset name without "ui_" gets that prefix, e.g.
	/// "bag" loads "ui_bag", and the object is renamed to the root name. A view already found
	/// under the prefixed name is shown again instead of loaded twice.
	/// </summary>
	public GameObject createView(string strAssetName, string strRootName ="", string strParentName ="", bool bViewBase = false){
		// The test finds "ui_" anywhere, so "my_ui_bag" stays unchanged.
		if (strAssetName.IndexOf("ui_") == -1){
			strAssetName = "ui_" + strAssetName;
		}

		GameObject goTarget = null;
		goTarget = findGameObject(strAssetName);
		if (goTarget != null){
			goTarget.SetActive(true);
			CMonViewBase viewBase = getViewBase(strAssetName);
			if (viewBase != null){
				// The view gets a Created_ event named after the prefixed asset.
				viewBase.sendEvent("Created_" + strAssetName, null, string.Empty, 0, UIButtonColor.SEND_TYPE.BOTH.ToString());
			}
			return goTarget;
		}
		
		if (strRootName == string.Empty){
			strRootName = strAssetName;
		}

		// Synchronous load; the request keeps no root name, so initView leaves the name set just
		// below.
		GameObject goLoad = (GameObject)CResourceManager.getInstance().load(strAssetName, true);
		NGUITools.ResetGameObject(goLoad, m_goRoot);
		
		goLoad.name = strRootName;
		TOptViewData optData = new TOptViewData();
		optData.m_optType = EOPTTYPE.EOPTTYPE_CREATE;
		optData.m_strParentName = strParentName;
		optData.m_strViewName = strAssetName;
		optData.m_bViewBase = bViewBase;

		initView(goLoad, optData);

		return goLoad;
	}

	/// <summary>
	/// Unlike createView, no prefix is added and no existing object is checked; the request goes
	/// straight to loadViewAsyn, so it is dropped while the same name is loading.
	/// </summary>
	public void createViewAsyn(string strAssetName, string strRootName ="", string strParentName ="", bool bViewBase = false, string viewData = ""){
		TOptViewData optData = new TOptViewData();
		if (strRootName == string.Empty){
			strRootName = strAssetName;
		}
		optData.m_strRootName = strRootName;
		optData.m_strParentName = strParentName;
		optData.m_strViewName = strAssetName;
		optData.m_bViewBase = bViewBase;
		optData.m_optType = EOPTTYPE.EOPTTYPE_CREATE;
		optData.m_strData = viewData;
		loadViewAsyn(optData);
	}
	
	/// <summary>
	/// Sends CLOSE_UI at once, without waiting for onUpdate as closeUI does.
	/// </summary>
	public void closeView(string strAssetName){
		CMessageTranslator.getInstance().passToMain("CLOSE_UI", strAssetName);
	}

	/// <summary>
	/// LOAD requests end hidden with PRELOAD_FINISH rather than being shown.
	/// </summary>
	public void preLoadViewAsyn(string strAssetName, string strParentName =""){
		TOptViewData optData = new TOptViewData();
		optData.m_strParentName = strParentName;
		optData.m_strViewName = strAssetName;
		optData.m_bViewBase = true;
		optData.m_optType = EOPTTYPE.EOPTTYPE_LOAD;
		loadViewAsyn(optData);
	}

	/// <summary>
	/// Renames the object to its m_strFileName; the registry entry stays.
	/// </summary>
	public void backToPool(string strTargetName){
		CMonViewBase viewBase = getViewBase(strTargetName);
		if (viewBase != null){
			GameObject go = viewBase.gameObject;
			go.name = viewBase.m_strFileName;
		}
	}

	public List<Component> getComponentByEvent(string strView, string strEvent){
		CMonViewBase viewBase = getViewBase(strView);
		if (viewBase != null && viewBase.cRefreshView != null){
			return viewBase.cRefreshView.getComponentList(strEvent);
		}
		return null;
	}
	
	/// <summary>
	/// The path is GlobalPath.PATH_UI, a slash, the name and GlobalPath.Extension.
	/// </summary>
	public void loadAssets(string strAssetName){
		CResourceManager.getInstance().loadAssetBundleAtPath(GlobalPath.PATH_UI + "/" + strAssetName + GlobalPath.Extension, true);
	}

	/// <summary>
	/// The copy is made without a parent and given the original's world position and Euler angles.
	/// </summary>
	public GameObject copyUI(GameObject target){
		GameObject goTarget = UnityEngine.Object.Instantiate(target) as GameObject;
		goTarget.transform.position = target.transform.position;
		goTarget.transform.eulerAngles = target.transform.eulerAngles;
		return goTarget;
	}
	
	public void sendEvent(string strViewName, string strEvent, Transform transformTar, object param, int pos = 0, string sendType = "NET"){
		CMonViewBase viewBase = getViewBase(strViewName);
		if (viewBase != null){
			viewBase.sendEvent(strEvent, transformTar, param, pos, sendType);
		}
	}
	
	public void updateUIInputByUser(string strViewName, IUpdateControl updateTarget, object objValue){
		CMonViewBase viewBase = getViewBase(strViewName);
		if (viewBase != null){
			viewBase.updateUIInputByUser(updateTarget, objValue);
		}
	}

	/// <summary>
	/// Example: scale 1.5 and widget width 1920 map screen x 0 to 0 - 960 + 20 = -940; the
	/// centre-origin result is nudged 20 units in x and y.
	/// </summary>
	public Vector3 ScreenPointToPositionPoint(Vector3 screenPoint)
	{
		return new Vector3(
			(float)(screenPoint.x * NGUITools.ScreenHeightScale - 0.5 * NGUITools.WidgetScreenSize.x + 20),
			(float)(screenPoint.y * NGUITools.ScreenHeightScale - 0.5 * NGUITools.WidgetScreenSize.y + 20),
			screenPoint.z);	
	}

	/// <summary>
	/// Example: ScreenWidth 1280, scale 1.5, target at (1200, 50), size (150, 150), distance (15,
	/// 15): scaled size 100 and distance 10; 1200+100+10 exceeds 1280 so x = 1090; 50-100-10 is
	/// below 0 so y = 160. The point flips left or upward only when it would leave the screen.
	/// </summary>
	public Vector3 GetShowPlace(Vector3 targetScreenPosition, Vector2 targetSize, Vector2 distance){
		Vector2 scaledSize = new Vector2 (targetSize.x / NGUITools.ScreenHeightScale, 
		                            targetSize.y / NGUITools.ScreenHeightScale);

		Vector2 scaledDistance = new Vector2 (distance.x / NGUITools.ScreenHeightScale, 
		                           distance.y / NGUITools.ScreenHeightScale);
		
		Vector3 s = Vector3.zero;

		if (targetScreenPosition.x + scaledSize.x + scaledDistance.x > ScreenWidth) {
			s.x = targetScreenPosition.x - scaledSize.x - scaledDistance.x;
		} else {
			s.x = targetScreenPosition.x + scaledDistance.x;
		}
		
		if (targetScreenPosition.y - scaledSize.y - scaledDistance.y < 0) {
			s.y = targetScreenPosition.y + scaledDistance.y + scaledSize.y;
		} else {
			s.y = targetScreenPosition.y - scaledDistance.y;
		}
		s = ScreenPointToPositionPoint (s);
		return s;
	}
	
	/// <summary>
	/// Clears the bookkeeping and the UIButton timers; scene objects are left untouched, and the
	/// next getInstance builds a new instance.
	/// </summary>
	public void release(){
		_instance = null;
		m_dicViewBase.Clear();
		m_lstUpdateData.Clear();
		m_lstRefreshData.Clear();
		m_lstOptView.Clear();
		m_lstUpdateView.Clear();
		m_dicOptView.Clear();
		UIButton.button_timer_id = 0;
		UIButton.click_time = 0;
	}
}
