/*
 * Keeps one dressable character's worn outfit in step with the game's dress requests, and also
 * handles its facing, hair, saved records and eyelash paint. Public request and remove methods
 * only queue work: they fill requestClothList and removeClothList and raise isProcessClothList.
 * The next Update then runs RequestChangeClothProcess once. That call builds models from
 * Resources, rebinds them to the character's bones, and registers each piece in dicDressupStatus,
 * one entry per category. Afterwards it dispatches signals, saves the main character's record and
 * clears both queues, so later requests start a new batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using TabTale;

/// <summary>
/// Every shared signal handler below first checks that the event is meant for this instance, by
/// transform or by character name, because each controller listens to the same signals.
/// </summary>
public class GameCharacterController : GameView
{
	#region 配置数据属性
	//人物信息
	public string selfCharacterName = "MainCharacter";
	/// <summary>
	/// Set from the init signal; selfCharacterName is also used to filter group dress events and is
	/// stamped on every queued request.
	/// </summary>
	public int selfCharacterIndex = 0;
	public DressPersonType selfPersonType = DressPersonType.tallenor;
	#endregion
	#region 组件
	/// <summary>
	/// Only assigned by InitCharacterEvent, so characterAnimator returns null until the init signal
	/// has reached this character.
	/// </summary>
	private 	Animator 				selfAnimator;
	#endregion
	#region 服饰数据相关
	/// <summary>
	/// Raised when a Basic_Head model is built; the next Update consumes it by resetting the
	/// Animator's avatar.
	/// </summary>
	private 	bool 					refreshAnimator = false;
	/// <summary>
	/// Makes the face morph signal go out only once per controller, on the first batch processed
	/// for the main character.
	/// </summary>
	private		bool					initFaceData = false;
	/// <summary>
	/// Raised when a Basic_Eyelash model is built and cleared by InitEyeLashPaint after it
	/// repaints.
	/// </summary>
	private		bool					initEyeLash = false;
	//服饰
	private		List<TallenorAssetData>		requestClothList;
	/// <summary>
	/// Pending items to take off; they are processed before any request in the same batch.
	/// </summary>
	private		List<TallenorAssetData>		removeClothList;
	//服饰粒子特效
	private		string					targetClothParticleEffect = "Tallenor SkinnedMesh ParticleEffect";
	/// <summary>
	/// Raised by any queueing call and consumed on the next Update, so a batch runs at most once
	/// per frame.
	/// </summary>
	private		bool					isProcessClothList = false;

	/// <summary>
	/// Captured at the start of a batch, before the queues are cleared, and read by UpdateHair at
	/// its end.
	/// </summary>
	private		bool					needChangeHair = false;
	/// <summary>
	/// Destroyed and replaced whenever a new HairSalon_HeadDress model is built.
	/// </summary>
	private		GameObject				headdress=null;//头饰由于要靠头骨所以头骨要求独立变量保存

	#endregion

	#region 朝向相机相关数据
	/// <summary>
	/// Yaw-only rotation that Update eases toward while mIsFaceToCamera is true.
	/// </summary>
	private Quaternion							mTargetRotation = Quaternion.identity;
	private bool								mIsFaceToCamera = false;
	#endregion

	#region 服饰状态列表
	/// <summary>
	/// Worn items keyed by category, so at most one item per category; replacing or removing an
	/// entry calls CleanModelsAsset on the old item.
	/// </summary>
	private 	Dictionary<AssetCategoryType ,TallenorAssetData>	dicDressupStatus;
	//服饰模块人物SkinedMesh【模型部分】映射表
	private		Dictionary<string , SkinnedMeshRenderer[]>		dicDressupSkinedMeshRenders;

	#endregion
	#region 疯狂化妆中的坐标概念
	/// <summary>
	/// Local position restored by ShowOrHideCharacter when the character is shown.
	/// </summary>
	private	Vector3		recordPos = Vector3.zero; 	//记录人物出场坐标
	#endregion
	#region 自身
  	private		int 					needOpenCloth=3;
	#endregion

	#region 属性
	/// <summary>
	/// Injected dependencies; OnRegister dereferences the signals and gameData, so injection must
	/// finish before registration.
	/// </summary>
	[Inject]
	public GamePlayerDressController 	dressController { get;set; }
	[Inject]
	public InitCharacterSignal 			initCharacterSignal { get; set; }
	[Inject]
	public GameData 					gameData { get; set; }
	[Inject]
	public TallenorAssetsManager 			tallenorAssetsManager { get; set; }
    [Inject]
	public RequestAddClothGroupSignal 	requestClothSignal { get; set; }
	[Inject]
	public TallenorAssetData 				tallenorAssetData{ get; set; }

	[Inject]
	public GameRecordStateModel 		recordStateModel { get;set; }

	[Inject]
	public InventoryStateModel 			inventoryStateModel { get; set; }

	[Inject]
	public GameMakeupController 		makeupController { get;set; }

	[Inject]
	public GameMainController			mainController { get;set; }

	//朝向相机
	public Transform mCharacterTrans { get; set; }
	/// <summary>
	/// Assigned as the parent transform when the init signal arrives.
	/// </summary>
	public Transform mCharacterRootTrans { get; set; }

	//是否正在执行换装过程
	public bool IsProcessCloth{
		// True from the moment a request is queued until the next Update finishes the batch.
		get{ return isProcessClothList; }
	}
	#endregion

	#region 生命周期
	/// <summary>
	/// The collections are created before the listeners are attached, because every handler writes
	/// into them.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();
		dicDressupStatus 					= new Dictionary<AssetCategoryType, TallenorAssetData>();
		dicDressupSkinedMeshRenders			= new Dictionary<string, SkinnedMeshRenderer[]>();
		requestClothList					= new List<TallenorAssetData>();
		removeClothList						= new List<TallenorAssetData>();

		initCharacterSignal.AddListener(InitCharacterEvent);
		gameData.enableMeshRenderCloth 		.AddListener (OpenOrCloseCloth);
		// 增加服饰
		requestClothSignal.AddListener		(AddClothByGroupEvent);

	}
    /// <summary>
    /// Detaches the same three listeners added in OnRegister, so a destroyed view no longer
    /// receives dress or cloth events.
    /// </summary>
    protected override void OnUnRegister ()
	{   
        requestClothSignal					.RemoveListener(AddClothByGroupEvent);
		initCharacterSignal					.RemoveListener(InitCharacterEvent);
		gameData.enableMeshRenderCloth 		.RemoveListener (OpenOrCloseCloth);
		base.OnUnRegister ();
	}
    #endregion

	#region 帧更新
	/// <summary>
	/// Each frame may ease the facing, refresh the Animator once, and run at most one pending dress
	/// batch.
	/// </summary>
	void Update()
	{
		//更新人物的朝向
		if( mIsFaceToCamera && mCharacterTrans != null ){
			// Interpolates a fraction of deltaTime times 10 of the remaining turn each frame; at
			// 60 fps that is about a sixth of the gap per frame.
			mCharacterTrans.rotation = Quaternion.Lerp(mCharacterTrans.rotation, mTargetRotation, Time.deltaTime * 10.0f);
			// Facing stops once the local yaw is within 0.1 degrees of the target's yaw.
			if( Mathf.Abs(mCharacterTrans.localEulerAngles.y - mTargetRotation.eulerAngles.y) < 0.1f ){
				mIsFaceToCamera = false;
			}
		}
		//更新人物骨架动画
		//Animator组件禁用/启用后第一次被使用需要清除刷新
		if( refreshAnimator ){
			refreshAnimator = false;
			// Setting the avatar to null and back makes the Animator rebind to the newly built
			// head.
			Avatar	refreshAvatar 					= GetComponent<Animator>().avatar;
			GetComponent<Animator>().avatar 		= null;
			GetComponent<Animator>().avatar 		= refreshAvatar;
		}
		//换衣服处理
		if( isProcessClothList ){
			//换衣服过程开始
			RequestChangeClothProcess();
			//换衣服过程经常
			isProcessClothList = false;
			// Runs after the batch, once replaced models have been cleaned and the temporary
			// prefab copies destroyed.
			Resources.UnloadUnusedAssets();
		}

		if (Input.GetKeyDown(KeyCode.T)) {
			Resources.UnloadUnusedAssets();
		}
	}
	#endregion
	#region 初始化人物数据(来源并设置person对象下的脚本)
	/// <summary>
	/// The signal is broadcast to every character; only the one whose transform matches takes the
	/// name, index, type and Animator.
	/// </summary>
	private void InitCharacterEvent( TallenorCharacterData pTargetData ){
		if (pTargetData .targetBoneTrans != transform) {
			return;
		}
		name 					= pTargetData.targetPersonName;
		mCharacterTrans			= transform;
		mCharacterRootTrans			= transform.parent;
		selfCharacterName       = pTargetData.targetPersonName;
		selfCharacterIndex 		= pTargetData.targetPersonIndex;
		selfPersonType  		= pTargetData.targetPersonType;
		selfAnimator    		= GetComponent<Animator>();
	}
	/// <summary>
	/// Null until InitCharacterEvent has run for this character.
	/// </summary>
	public Animator characterAnimator{
		get { return selfAnimator; }
	}
	#endregion
	#region 服饰静态ui层级请求换装
	/// <summary>
	/// Builds fresh asset data from the manager for the id and passes it on to the data overload.
	/// </summary>
	public void RequestNewClothByClothAssetData( String pTargetId , bool pShowEffect = true){
		TallenorAssetData	getAssetData 	= GetNewTallenorAssetDataById( pTargetId );
		RequestNewClothByClothAssetData ( getAssetData , pShowEffect );
	}
	/// <summary>
	/// Skips the request with a warning when the same asset id is already worn in that category.
	/// Otherwise it fills any missing necessary categories from the designer outfit, queues
	/// companion and tutu changes, and queues the item itself last.
	/// </summary>
	public void RequestNewClothByClothAssetData( TallenorAssetData pTargetItemData  , bool pShowEffect = true ){
		TallenorAssetData currentClothData = GetDressupStatusRef( pTargetItemData.targetCategoryType );
		if (currentClothData != null && currentClothData.targetAssetId == pTargetItemData.targetAssetId) {
			Debug.LogWarning (" Already wear " + currentClothData.targetAssetId);
			return;
		}
			// Replaces the caller's object with a new copy from the holder, so the fields stamped
			// later by RequestNewClothByDesign land on the copy.
			TallenorAssetData	newConfigData 	= new TallenorAssetData();

			newConfigData.InitAssetData( tallenorAssetsManager.GetTallenorAssetsHolderById(pTargetItemData.targetAssetId));
			pTargetItemData = newConfigData;

		List<AssetCategoryType>						needlist		= GetCategoryNecessaryLists(pTargetItemData .targetCategoryType);
		// Ids of the designer's outfit for the current role; unknown ids become null below and are
		// skipped.
		string[]									currentClothIds = gameData.GameDesignDressInfos(gameData.curRole);
			foreach (AssetCategoryType castItem  in needlist) {
				if (!dicDressupStatus.ContainsKey ( castItem)) {
					bool temp = false;
					for(int i = 0 ; i < currentClothIds.Length ; i ++){
						TallenorAssetData		allItemData 	= GetNewTallenorAssetDataById( currentClothIds[i] );
						if(allItemData == null)continue;
						if (allItemData.targetCategoryType == castItem) {
							RequestNewClothByDesign ( allItemData, pShowEffect );
							temp = true;
							break;
						}
					}
					if (!temp) {
						//如果设计师当前搭配静态表中没有 ，就默认使用服饰表中第一个服饰
						TallenorAssetData	defaultItemData 	= GetNewTallenorAssetDataByType( castItem); 
						if (defaultItemData != null) {
							RequestNewClothByDesign ( defaultItemData , pShowEffect);
						}
					}
				}
			}

		// Queueing order matters: companion and designer items go in before the target, so the
		// target is the last entry registered for its category.
		mainController.SetDressupAchievements( pTargetItemData.targetAssetId );
		ProcessSpecialCloth( pTargetItemData );
		RequestNewClothByDesign ( pTargetItemData , pShowEffect);
	}
	/// <summary>
	/// Empty ids and ids unknown to the manager are ignored.
	/// </summary>
	public void RemoveClothByClothAssetData( string pTargetId  , bool pShowEffect = true ){
		if (string.IsNullOrEmpty (pTargetId)) {
			return;
		}
		TallenorAssetData	getAssetData 	= GetNewTallenorAssetDataById( pTargetId );
		if (getAssetData == null) {
			return;
		}
		RemoveClothByClothAssetData ( getAssetData , pShowEffect );
	}
	/// <summary>
	/// If the designer outfit has an item in the same category, that item takes the slot back (or,
	/// when it is the same id, the target simply stays worn). Otherwise the target is queued for
	/// removal and categories from the conflict list are restored from the designer outfit.
	/// </summary>
	public void RemoveClothByClothAssetData( TallenorAssetData pTargetData  , bool pShowEffect = true){
		string[]									currentClothIds = gameData.GameDesignDressInfos(gameData.curRole);
		List<TallenorAssetData>							currentDatas 	= new List<TallenorAssetData>();
		for( int i = 0 ; i < currentClothIds.Length ; i ++){
			TallenorAssetData							allItemData 	= GetNewTallenorAssetDataById( currentClothIds[i] );
			if (allItemData == null) {
				continue;
			}
			currentDatas.Add (allItemData );
		}
		if (currentDatas.Count == 0) {
			Debug.LogError ("Desing Cloth Info Error !!");
			return;
		}

		// Runs before the removal is queued, so a suit's replacement top and skirts are already in
		// requestClothList.
		ProcessSpecilaRemoveCloth ( pTargetData );


		removeClothList.Add (pTargetData);

		bool skeil = false;

		foreach (TallenorAssetData itemAll in currentDatas) {
			if (itemAll.targetCategoryType == pTargetData.targetCategoryType) {
				if (itemAll.targetAssetId != pTargetData.targetAssetId ) {
					RequestNewClothByDesign ( itemAll , pShowEffect);
				} 
				// Undoes the Add above; when the designer item shares the target's id, nothing is
				// queued and the item remains on.
				removeClothList.Remove(pTargetData);
				skeil = true;
				break;
			}
		}



		// Set in every path that gets this far, so a batch runs next frame even when only the
		// replacement was queued.
		isProcessClothList	= true;
		if (!skeil) {
			//查找冲突列表
			List<AssetCategoryType>						needlist		= GetCategoryConflictsList(pTargetData .targetCategoryType);
				bool stopLoop = false;
				foreach (AssetCategoryType castItem  in needlist) {
					foreach (TallenorAssetData itemAll in currentDatas) {
						if (itemAll.targetCategoryType == castItem) {
							RequestNewClothByDesign ( itemAll , pShowEffect);
							stopLoop = true;
							break;
						}
					}
				}
		}


	}
	/// <summary>
	/// An unknown id gives null, which the data overload ignores.
	/// </summary>
	public void RequestNewClothByDesign( string pTargetId , bool pShowEffect = true){
		TallenorAssetData	getAssetData 	= GetNewTallenorAssetDataById( pTargetId );
		RequestNewClothByDesign ( getAssetData , pShowEffect);
	}
	/// <summary>
	/// Enqueues without building anything; the model swap happens in the next Update. The passed
	/// object itself is modified with this character's name and the effect flag.
	/// </summary>
	public void RequestNewClothByDesign( TallenorAssetData pTargetData , bool pShowEffect = true){
		if (pTargetData == null) {
			return;
		}
		pTargetData.targetCharacterName = selfCharacterName;
		pTargetData.showEffect = pShowEffect;
		requestClothList.Add( pTargetData );
		isProcessClothList	= true;
	}
	/// <summary>
	/// Returns a new data object on each call, or null when the manager has no holder for the id.
	/// </summary>
	private 	TallenorAssetData	GetNewTallenorAssetDataById( String pTargetId ){
		TallenorAssetData	newConfigData 	= new TallenorAssetData();
		TallenorAssetsHolder 		assetHolder 		= tallenorAssetsManager.GetTallenorAssetsHolderById( pTargetId );
		if (assetHolder == null) {
			return null;
		}
		newConfigData.InitAssetData(assetHolder);
		return 			newConfigData;
	}
	/// <summary>
	/// Same as the id lookup but by category, using whatever holder the manager returns for that
	/// type.
	/// </summary>
	private 	TallenorAssetData	GetNewTallenorAssetDataByType( AssetCategoryType pType ){
		TallenorAssetData	newConfigData 	= new TallenorAssetData();
		TallenorAssetsHolder 		assetHolder 		= tallenorAssetsManager.GetTallenorAssetsHolderByType( pType);
		if (assetHolder == null) {
			return null;
		}
		newConfigData.InitAssetData(assetHolder);
		return 			newConfigData;
	}

	//有些衣服换了以后， 需要特殊提示换另外一个这样的东西
	private void	ProcessSpecialCloth( TallenorAssetData pData ){
		// A suit also queues the matching top and skirts, whose ids are made by text replacement,
		// for example "suits_002_1" gives "top_002_1" and "skirts_002_1"; ids the manager does not
		// know are dropped.
		switch (pData.targetCategoryType) {
		case AssetCategoryType.Dressup_Suits:
			string partId 	= pData.targetAssetId.Replace ("suits", "top");
			RequestNewClothByDesign  ( partId , pData .showEffect );

			partId 	= pData.targetAssetId.Replace ("suits", "skirts");
			RequestNewClothByDesign  ( partId , pData .showEffect );
			break;
		default:
			break;
		}

		//如果是连衣裙服饰 则 去掉自身裙子，上衣 ，和鞋子
		if (pData.targetCategoryType == AssetCategoryType.Dressup_Tutus) {
			return;
		}
		// Putting on anything other than a tutu while a tutu is worn restores selected categories
		// from the designer outfit without effects and queues the tutu for removal. For example, a
		// new top brings back the designer skirts and shoes.
		TallenorAssetData 	tutus 		= GetDressupStatusRef ( AssetCategoryType.Dressup_Tutus);
		if (tutus == null) {
			return;
		}
		string[]		currentAllIds	= gameData.GameDesignDressInfos(gameData.curRole);
		List<AssetCategoryType>		removeTypeList 	 = new List<AssetCategoryType>();
		switch (pData.targetCategoryType) {
		case AssetCategoryType.Dressup_Suits:
			removeTypeList.Add ( AssetCategoryType.Dressup_Shoes);
			break;
		case AssetCategoryType.Dressup_Top:
			removeTypeList.Add ( AssetCategoryType.Dressup_Skirts);
			removeTypeList.Add ( AssetCategoryType.Dressup_Shoes);
			break;
		case AssetCategoryType.Dressup_Skirts:
			removeTypeList.Add ( AssetCategoryType.Dressup_Top);
			removeTypeList.Add ( AssetCategoryType.Dressup_Shoes);
			break;
		case AssetCategoryType.Dressup_Shoes:
			removeTypeList.Add ( AssetCategoryType.Dressup_Top);
			removeTypeList.Add ( AssetCategoryType.Dressup_Skirts);
			break;
		default:
			removeTypeList.Add ( AssetCategoryType.Dressup_Top);
			removeTypeList.Add ( AssetCategoryType.Dressup_Skirts);
			removeTypeList.Add ( AssetCategoryType.Dressup_Shoes);
			break;
		}
		// Only designer items whose category is in removeTypeList are queued; the new item's own
		// category is left to the caller's request.
		for (int i = 0; i < currentAllIds.Length; i++) {
			TallenorAssetData		allItemData 	= GetNewTallenorAssetDataById( currentAllIds[i] );
			if (allItemData == null) {
				continue;
			}
			if (removeTypeList.Contains(allItemData.targetCategoryType)) {
				RequestNewClothByDesign  ( allItemData, false );
			} 
		}
		// Queued for removal, so the tutu is cleaned out in the next batch before the restored
		// items register.
		removeClothList.Add( tutus);
	}

	/// <summary>
	/// Taking off a suit queues fixed default ids for top and skirts, so those categories are not
	/// left empty.
	/// </summary>
	private void ProcessSpecilaRemoveCloth( TallenorAssetData pData ){
		switch (pData.targetCategoryType) {
		case AssetCategoryType.Dressup_Suits:
			RequestNewClothByDesign ( "top_001_1" , pData .showEffect );
			RequestNewClothByDesign ( "skirts_001_1" , pData .showEffect );
			break;
		default:
			break;
		}
	}
	#endregion
	#region 静态方法

	#endregion
	#region 疯狂化妆相关
	/// <summary>
	/// True once the last batch has cleared the queue; it turns false again as soon as anything is
	/// queued.
	/// </summary>
	public bool IsAllClothReady{
		get{ return requestClothList.Count == 0; }
	}

	//隐藏或者显示人物
	public void ShowOrHideCharacter( bool pStatus ){
		// Hiding moves the character 2000 units up in local space instead of deactivating it, so
		// its components keep running.
		transform.localPosition = pStatus ? recordPos : Vector3.up * 2000f;
	}
	#endregion
	#region 穿新衣相关
	/// <summary>
	/// Filtered by character name. The Basic group wipes all worn items and queues, without
	/// effects, every id saved for the current role.
	/// </summary>
	private void AddClothByGroupEvent( String pName  , GameDressGroup pGroup ){
		if (pName != selfCharacterName) {
			return;
		}
		switch (pGroup) {
		case GameDressGroup.Basic:
		{
            //移除该角色除了基础服饰以外的所有服饰
			ClearDressupStatusRef();

    		// The saved record is read for gameData.curRole, not for this controller's own index.
    		List<string> currentClothIds = gameData.GetCharacterDressRecord(gameData.curRole).ToList();
            foreach (var item in currentClothIds){
                RequestNewClothByDesign( item , false );
            }
			isProcessClothList = true;
		}
			break;
		case GameDressGroup.Random_All:
			

			break;
		case GameDressGroup.Random_Lock:
			
			break;
		case GameDressGroup.Random_Unlock:
			
			break;
		case GameDressGroup.Spa_Towel:
			
			break;
		default:
			break;
		}
	}


	//检测人物身上的各种模块的sharderMesh是否已经都存在了
	public bool CheckAllDressDownloadReady{
		get{ 	return true;
		}
	}



	/// <summary>
	/// True when any queued removal or request is a hair decoration or boy headdress, meaning the
	/// hair mesh may need its hat variant swapped.
	/// </summary>
	private bool UpdateChangeHairState(){
		if (removeClothList != null) {
			foreach (TallenorAssetData item in removeClothList) {
				if (item.targetCategoryType == AssetCategoryType.Dressup_Hairdeco || item.targetCategoryType == AssetCategoryType.Boy_Headdress) {
					return true;
				}
			}
		}
		if (requestClothList != null) {
			foreach (TallenorAssetData item in requestClothList) {
				if (item.targetCategoryType == AssetCategoryType.Dressup_Hairdeco || item.targetCategoryType == AssetCategoryType.Boy_Headdress) {
					return true;
				}
			}
		}
		return false;
	}
	//去掉之前服饰，穿上当前服饰
	private void RequestChangeClothProcess(){
		// Must be read before the queues are cleared at the end of this method.
		needChangeHair = UpdateChangeHairState ();
		// Removals run first, so an item queued both for removal and for request in the same
		// category ends up worn.
		foreach (TallenorAssetData removeData in removeClothList) {
			// The shared injected TallenorAssetData is reused as a message; the "RemoveItem_" prefix
			// tells UI listeners that this is a removal rather than a selection.
			tallenorAssetData.targetCategoryType = removeData.targetCategoryType;
			tallenorAssetData.targetAssetId = "RemoveItem_" +removeData.targetAssetId;
			TallenorSignals.uiItemSelectSignal.Dispatch(tallenorAssetData);

			//去掉引用数据
			RemoveDressupStatusRef( removeData .targetCategoryType);
		}

		//将人物身上的模型走换装驱动
		foreach (TallenorAssetData requestItemData in requestClothList) {
			// Models are built before registering, because AddDressupStatusRef copies the new
			// renderers into the renderer map and cleans the previous occupant.
			ProcessChangeCloth (requestItemData);
			AddDressupStatusRef( requestItemData.targetCategoryType , requestItemData );
			// Morph targets are only driven for the main character managed by dressController.
			if(  transform == dressController.mCharacterTrans ){
				gameData.setTargetMorphValueByTypeSignal.Dispatch( transform , requestItemData.targetCategoryType );
			}
		}

		// A matching top and skirts count as a suit. For example, "top_003_1" and "skirts_003_1"
		// both reduce to "_003_1", which gives "suits_003_1"; if that id exists it is registered
		// as Dressup_Suits, otherwise any suit entry is dropped.
		TallenorAssetData currentTopData 	= GetDressupStatusRef( AssetCategoryType.Dressup_Top);
		TallenorAssetData currentSkirtsData = GetDressupStatusRef( AssetCategoryType.Dressup_Skirts);
		if (currentTopData != null && currentSkirtsData != null) {
			string 		topindex 	= currentTopData.targetAssetId.Replace ( "top" , string.Empty);
			string 		skirtsindex = currentSkirtsData.targetAssetId.Replace ( "skirts" , string.Empty);
			if (topindex == skirtsindex) {
				string		suitsId 	= "suits" + topindex;
				TallenorAssetData	suitsAsset		 = GetNewTallenorAssetDataById ( suitsId );
				if (suitsAsset != null) {
					AddDressupStatusRef( AssetCategoryType.Dressup_Suits, suitsAsset);
				} else {
					RemoveDressupStatusRef ( AssetCategoryType.Dressup_Suits);
				}
			} else {
				RemoveDressupStatusRef ( AssetCategoryType.Dressup_Suits);
			}
		}

		// Sent once per batch after the dictionary is final, so listeners see the complete outfit.
		gameData.changedClothSignal .Dispatch ();
		if (mCharacterTrans == dressController.mCharacterTrans) {
			// The face morph signal is sent only on the first batch; later batches only save the
			// record.
			if (initFaceData == false){
				initFaceData = true;
				gameData.setTargetMorphValueSignal .Dispatch (mCharacterTrans);
			}

		// 保存主角数据按照设计师搭配
			dressController.SaveMainCharacterClothRecord();
		}

		//换完衣服数组清空
		requestClothList.Clear();
		removeClothList.Clear();

		// Runs after registration, so UpdateHair sees the final dictionary.
		UpdateHair ();

		InitEyeLashPaint();
	}

	/// <summary>
	/// Data with no model holders changes nothing, including the follow-up flags at the end.
	/// </summary>
	private void ProcessChangeCloth( TallenorAssetData pTargetData ){
		//修改为使用多mesh解决方案
		if(pTargetData.AssetsHolder.modelHolderList.Count < 1 ) return;

		foreach (var item in pTargetData.AssetsHolder.modelHolderList) {
			//人物的其他部件数据也已经初始化完毕 走换装驱动
			//引擎套装
			GameObject resPrefabModel 	= Resources.Load (item.fbxPath , typeof(GameObject)) as GameObject;
			if( resPrefabModel == null ) continue;

			//头饰的特殊处理
			if(pTargetData.targetCategoryType == AssetCategoryType.HairSalon_HeadDress){
				Transform headTrans = GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Bip001 Head");
				GameObject headbone = headTrans != null ? headTrans.gameObject : null;
				if (headbone != null) {
					if (headdress != null) {
						Destroy(headdress);
					}
					headdress = Instantiate(resPrefabModel);
					headdress.transform.parent=headbone.transform;

					//参照之前的程序直接更改 头
					//先把之前的发型去掉
					TallenorAssetData currentHair = GetDressupStatusRef (AssetCategoryType.HairSalon_Hair);
					if (currentHair != null) {
						string finalHair = currentHair.targetAssetId;
						string currentHairID = finalHair.Substring (0, 8);
						if (currentHairID.Contains ("001")) {
							currentHairID = "hair_006";
						}
						// The first 13 characters of the headdress id select its item data; the
						// pose list holds position, Euler angles and scale in that order.
						string getAssetsId = pTargetData.targetAssetId.Substring(0,13);
						SalonItemData itemdata = gameData.GetSalonHeadDressItemdataByModelName (getAssetsId);
						List<Vector3> pose = itemdata.headdressPos [currentHairID];
						headdress.transform.localPosition 	= pose[0];
						headdress.transform.localEulerAngles 	= pose[1];
						headdress.transform.localScale 	= pose[2];
						pTargetData.targetGameObjs.Add( headdress );
					}

				}
			} else {
				// Other categories instantiate a temporary copy, move its skinned renderers onto
				// this character, then destroy the copy's root.
				resPrefabModel = Instantiate(resPrefabModel);
				SkinnedMeshRenderer[] sm = resPrefabModel.GetComponentsInChildren<SkinnedMeshRenderer>();
				if( sm.Length < 1 ) continue;

				// Materials are instanced per item and recorded in targetMats, so later colour
				// changes affect only this character.
				List<Material>  replaceMaterials 		= new List<Material>();
				foreach (var item2 in item.materialHolderList) {
					Material clothMaterial 	= Resources.Load ( item2.materialPath , typeof(Material)) as Material;
					if (clothMaterial == null) continue;
					clothMaterial = Instantiate(clothMaterial);
					replaceMaterials.Add( clothMaterial );
					pTargetData.targetMats.Add(clothMaterial);
				}



				// Bones are matched by name against every transform under the character; bones
				// with no match are dropped, so the bone array can come out shorter than the mesh
				// expects.
				for( int i = 0 ; i < sm.Length ; i ++){
					//修改绑定骨骼
					List<Transform>		bones 	= new List<Transform>();
					var characterBones = GetComponentsInChildren<Transform>();

					foreach (var item1 in sm[i].bones) {
						foreach (var item2 in  characterBones) {
							if (item2.name == item1.name) {
								bones.Add(item2);
								break;
							}
						}
					}
					sm[i].bones = bones.ToArray();
					sm[i].updateWhenOffscreen	= true;
					sm[i].quality				 = SkinQuality.Bone4;
					// Every renderer from this model gets the same material array, in material
					// holder order.
					sm[i].sharedMaterials	= replaceMaterials.ToArray();
					// Reparenting before Destroy(resPrefabModel) keeps the renderers alive when
					// the temporary root goes away.
					sm[i].transform.parent = transform;
					sm[i].transform.localPosition  = Vector3.zero;
					sm[i].transform.localScale  = Vector3.one;

					//布料将人物身上的碰撞装备信息给布料					
					Cloth m_cloth = sm[i].GetComponent<Cloth>();
					if( m_cloth != null ){
						CapsuleCollider[]  capsls = transform.GetChild(0).GetComponentsInChildren<CapsuleCollider>();
						m_cloth.capsuleColliders = capsls;
						m_cloth .enabled = false;
					}

					if (pTargetData .showEffect) {
						GameObject effectPrefab 		= Instantiate( dressController.skinnedParticleEffectPrefab ) as GameObject;
						effectPrefab.transform.SetParent( sm[i].transform );
						effectPrefab.transform.localEulerAngles  = Vector3.zero;
						effectPrefab.transform.localPosition  = Vector3.zero;
						effectPrefab.transform.localScale  = Vector3.one;
					}
					//换装成功之后 将换装的模块记录
					pTargetData.targetSMRs.Add( sm[i] );
					pTargetData.targetGameObjs.Add( sm[i].gameObject );
				}
				Destroy( resPrefabModel );
			}
		}

		// Category-specific follow-ups: a new head refreshes the Animator next frame and a new
		// eyelash triggers a repaint at the end of the batch.
		switch (pTargetData.targetCategoryType) {
		case AssetCategoryType.Basic_Head:
			refreshAnimator = true;
			break;
		case AssetCategoryType.Dressup_Skirts:
			needOpenCloth = 2;
			break;
		case AssetCategoryType.Basic_Eyelash:
			initEyeLash = true;
			break;
		}
	}

	//若需要切换头发则切换头部粒子和骨骼
	private void UpdateHair() {
		// Only runs when the last batch touched a hair decoration or headdress; the hat variant is
		// chosen when either is now worn.
		if (needChangeHair == false) {
			return;
		}
		if (dicDressupStatus.ContainsKey (AssetCategoryType.Dressup_Hairdeco)||dicDressupStatus.ContainsKey (AssetCategoryType.Boy_Headdress)) {
			ChangeHair (true);
		} else {
			ChangeHair(false);
		}
	}

	/// <summary>
	/// Swaps the hair renderers' meshes between the normal model and the one loaded from the same
	/// path plus "_t", for example "hair/x" and "hair/x_t". It returns at the first renderer
	/// already in the wanted state or when the variant fails to load.
	/// </summary>
	public void ChangeHair(bool withhat) {
		TallenorAssetData 	currentHair = GetDressupStatusRef (AssetCategoryType.HairSalon_Hair);
		if (currentHair == null) {
			currentHair = GetDressupStatusRef (AssetCategoryType.Boy_Hair);
		}
		if (currentHair == null) {
			return;
		}

		List<SkinnedMeshRenderer> sml = currentHair.targetSMRs;
		
		for (int i = 0; i < sml.Count; i++) {
			Mesh mesh = sml [i].sharedMesh;
			if (withhat) {
				if (mesh.name.Contains("_t")) {
					return;
				}
				// The path always comes from the first model holder, even when the hair has
				// several renderers.
				string modelpath = currentHair.AssetsHolder.modelHolderList [0].fbxPath + "_t";
				GameObject resPrefabModel =Resources.Load (modelpath) as GameObject;
				if (resPrefabModel == null) {
					return;	
				}
				SkinnedMeshRenderer smr = resPrefabModel.GetComponentInChildren<SkinnedMeshRenderer> ();
				sml [i].sharedMesh =smr.sharedMesh;
			} else {
				if (mesh.name.Contains("_t")==false) {
					return;
				}
				string modelpath = currentHair.AssetsHolder.modelHolderList [0].fbxPath;
				GameObject resPrefabModel =Resources.Load (modelpath) as GameObject;
				if (resPrefabModel == null) {
					return;	
				}
				SkinnedMeshRenderer smr = resPrefabModel.GetComponentInChildren<SkinnedMeshRenderer> ();
				sml[i].sharedMesh = smr.sharedMesh;

			}
		}

	}
	//改变人物的发色
	public void SetHairColorByString( string pHairColor ){
		// Only the HairSalon_Hair entry is recoloured; each instanced material gets _Discolor when
		// the shader has it, otherwise _Color.
		if (string.IsNullOrEmpty (pHairColor)) {
			return;
		}
		TallenorAssetData 	currentHair = GetDressupStatusRef (AssetCategoryType.HairSalon_Hair);

		if (currentHair == null) {
			return;
		}

		// The colour must be four comma-separated floats, for example "1,0.8,0.6,1" for r,g,b,a.
		// Fewer parts throw IndexOutOfRangeException, and each part is parsed with the
		// invariant culture's decimal separator.
		string[]  pHairData  = pHairColor.Split (',');

		foreach (var item in currentHair.targetMats) {
			if (item.HasProperty ("_Discolor")) {
				item.SetColor ("_Discolor", new Color (float.Parse (pHairData [0], CultureInfo.InvariantCulture), float.Parse (pHairData [1], CultureInfo.InvariantCulture), float.Parse (pHairData [2], CultureInfo.InvariantCulture), float.Parse (pHairData [3], CultureInfo.InvariantCulture)));
			} else {
				item.SetColor ("_Color", new Color (float.Parse (pHairData [0], CultureInfo.InvariantCulture), float.Parse (pHairData [1], CultureInfo.InvariantCulture), float.Parse (pHairData [2], CultureInfo.InvariantCulture), float.Parse (pHairData [3], CultureInfo.InvariantCulture)));
			}
		}
	} 
	#endregion

	#region 朝向相机

	//人物面向相机
	public bool 	IsFacingCamera{
		get{ return mIsFaceToCamera; }
	}
	/// <summary>
	/// Defaults to this character and the main camera. The vertical offset is zeroed, so the target
	/// is a yaw-only turn that Update eases into.
	/// </summary>
	public void MakeCharacterFaceToCamera( Transform pTargetCameraTrans = null , Transform pTargetTrans = null){
		Transform 		target = pTargetTrans== null ? mCharacterTrans : pTargetTrans;
		Transform		cameraTarget = pTargetCameraTrans == null ? Camera.main.transform : pTargetCameraTrans;
		if( cameraTarget == null || target == null ){
			return;
		}
		Vector3	lookingTarget = cameraTarget.position - target.position;
		lookingTarget.y = 0;
		mTargetRotation = Quaternion.LookRotation(lookingTarget);
		mIsFaceToCamera = true;
	}
	#endregion

	#region 记录服饰搭配
	//将当前服饰搭配设置为记录
	public void SaveClothRecord(){
		// Only the main character managed by dressController writes records.
		if (this.mCharacterTrans != dressController.mCharacterTrans) {
			return;
		}
		// The saved list is every worn asset id except training helmets.
		List<string>		castList 	= dicDressupStatus.Values.Select(
		(TallenorAssetData item)=>{
			return item.targetAssetId; }).ToList();

		List<TallenorAssetData>		helmetAsset 	= dicDressupStatus.Values.Where(
			(TallenorAssetData item)=>{
				return item.targetCategoryType == AssetCategoryType.Tranining_Helmet ;
			}).ToList();

		for (int i = 0; i < helmetAsset.Count; i++) {
			if (castList.Contains ( helmetAsset[i].targetAssetId)) {
				castList.Remove (helmetAsset [i].targetAssetId);

			}
		}

		// Stores the list for the current role, then serialises every character's record to JSON
		// into recordStateModel.
		gameData.AddCharacterRecord( gameData.curRole , castList );

		recordStateModel.GetCharacterRecordIndex = (int)gameData.curRole;

		List<string>			characterRecordStrList = new List<string>();

		foreach( KeyValuePair<GameCharacterTypes , TallenorCharacterRecordData> item in gameData.GetCharacterDic ){
			characterRecordStrList.Add( item.Value.ToJsonString() );
		}

		recordStateModel.GetCharacterRecordDataList = characterRecordStrList;

	}
	//保存发型改变
	public bool SaveHairRecord(string oldID,string newID){
		//寻找相同id进行替换
		bool flag=false;
		// Renames every worn entry whose id equals oldID, so the record can be saved with the new
		// hair. Returns true if any matched; the record is saved either way.
		List<TallenorAssetData>		savehair 	= dicDressupStatus.Values.Where(
			(TallenorAssetData item)=>{
				return item.targetAssetId ==oldID ;
			}).ToList();
		if (savehair != null) {
			for (int i = 0; i < savehair.Count; i++) {
				flag = true;
				savehair [i].targetAssetId = newID;
			}
		}

SaveClothRecord ();
return flag;
	}

	#endregion
	#region 操作服饰ID字典
	/// <summary>
	/// Returns the live dictionary itself, so callers that change it bypass the model cleanup done
	/// by the methods below.
	/// </summary>
	public Dictionary<AssetCategoryType ,TallenorAssetData>		GetDressupStatusDic {
		get{ return dicDressupStatus; }
	}

	/// <summary>
	/// Cleans and drops the old item in this category and in any conflicting category, announces
	/// the new item on the UI select signal, then stores it. Categories whose enum name contains
	/// "Dressup" also replace their renderer set, for example Dressup_Top under the key
	/// "Dressup_Top".
	/// </summary>
	public void AddDressupStatusRef( AssetCategoryType  pCategoryType , TallenorAssetData pClothAssetData ){
		if( dicDressupStatus.ContainsKey( pCategoryType) ){
			dicDressupStatus[pCategoryType].CleanModelsAsset();
			dicDressupStatus.Remove( pCategoryType );
		}

		List<AssetCategoryType>		currentTypes 	= GetCategoryConflictsList (pCategoryType);

		foreach (AssetCategoryType item in currentTypes) {
			if (dicDressupStatus.ContainsKey( item)) {
				dicDressupStatus[item].CleanModelsAsset();
				dicDressupStatus .Remove(item);
			}
		}
		TallenorSignals.uiItemSelectSignal.Dispatch(pClothAssetData);
		dicDressupStatus 	.Add(pCategoryType , pClothAssetData);
		var categoryType = pCategoryType.ToString();
		if(categoryType.Contains("Dressup")) AddDressupSkinedMeshRenders(categoryType, pClothAssetData.targetSMRs.ToArray());
	}
	/// <summary>
	/// Returns null when nothing is worn in the category.
	/// </summary>
	public TallenorAssetData 					GetDressupStatusRef(AssetCategoryType  pCategoryType){
		if (dicDressupStatus.ContainsKey (pCategoryType)) {
			return dicDressupStatus [pCategoryType];
		}
		return null;
	}
	/// <summary>
	/// Cleans the item's models before dropping it; a missing category does nothing.
	/// </summary>
	public void RemoveDressupStatusRef(AssetCategoryType  pCategoryType){
		if( dicDressupStatus.ContainsKey( pCategoryType) ){
			dicDressupStatus[pCategoryType].CleanModelsAsset();
			dicDressupStatus.Remove( pCategoryType );
		}
	}
	/// <summary>
	/// Cleans every worn item and empties both maps; an empty dictionary returns early and leaves
	/// the renderer map untouched.
	/// </summary>
	public void ClearDressupStatusRef(){ 
		if (dicDressupStatus.Count == 0) {
			return;
		}
		foreach (System.Collections.Generic.KeyValuePair< AssetCategoryType, TallenorAssetData> item in dicDressupStatus) {
			item.Value.CleanModelsAsset ();
		}
		dicDressupStatus.Clear ();
		dicDressupSkinedMeshRenders.Clear ();
	}

	//移除所有衣服，穿上角色设计搭配(基础搭配) 180113
	public void RemoveAllCloth(){
		// With nothing worn it returns without queueing the designer outfit; otherwise it clears
		// everything and queues the designer outfit with effects on.
		if (dicDressupStatus.Count == 0) {
			return;
		}
		ClearDressupStatusRef ();
		string[]			 currentAllIds 		= gameData.GameDesignDressInfos(gameData.curRole);
		for (int i = 0; i < currentAllIds.Length; i++) {
			RequestNewClothByDesign ( currentAllIds[i]);
		}
	}

	//后台提供的角色服饰标签，用于匹配设备
	public List<string> GetDressTagsByCategory(AssetCategoryType pCategoryType){
		// Returns a new empty list when nothing is worn, otherwise the tags list held by the
		// manager's asset holder.
		List<string> tempList = new List<string> ();
		TallenorAssetData currentAssetData= GetDressupStatusRef (pCategoryType);
		if (currentAssetData == null) {
			return tempList;
		}
		tempList=tallenorAssetsManager.GetTallenorAssetsHolderById(currentAssetData.targetAssetId).tags;
		return tempList;
	}


	#endregion
	#region 服饰模块对应的SkinedMesh集合
	/// <summary>
	/// Destroys the renderer components previously stored under this category name, then stores the
	/// new set.
	/// </summary>
	public	 		void 												AddDressupSkinedMeshRenders( string pCategoryName , SkinnedMeshRenderer[] pRenders ){
		SkinnedMeshRenderer[]	getRenderers;
		//查询同类模块的skinedMesh,有的话，就销毁
		if (dicDressupSkinedMeshRenders.TryGetValue (pCategoryName, out getRenderers)) {
			SkinnedMeshRenderer[]  skinnedMeshRenderers 	= dicDressupSkinedMeshRenders[pCategoryName];
			for (int i = 0; i < skinnedMeshRenderers.Length; i++) {
				if(  skinnedMeshRenderers[i] != null ){
					Destroy( skinnedMeshRenderers[i] );
				}
				skinnedMeshRenderers[i] = null;
			}
			dicDressupSkinedMeshRenders.Remove( pCategoryName );
		}
		dicDressupSkinedMeshRenders.Add( pCategoryName , pRenders );
	}
	public 	Dictionary<string , SkinnedMeshRenderer[]> 				GetDressupSkinedMeshRendersDic{
		get{ return dicDressupSkinedMeshRenders; }
	}

	#endregion

	#region 装扮关系
	/// <summary>
	/// Each call builds a new list; categories listed here are cleared by AddDressupStatusRef and
	/// restored by RemoveClothByClothAssetData.
	/// </summary>
	private List<AssetCategoryType>	GetCategoryConflictsList( AssetCategoryType pTargetType ){
		List<AssetCategoryType>				list = new List<AssetCategoryType>();
		switch (pTargetType) {
		case AssetCategoryType.Dressup_Suits:
			break;
		case AssetCategoryType.Dressup_Skirts:
			break;
		case AssetCategoryType.Boy_Top:
			break;
		default:
			break;
		}
		return list;
	}
	/// <summary>
	/// Categories listed here are filled from the designer outfit when a new item of pTargetType is
	/// requested and they are not already worn.
	/// </summary>
	public List<AssetCategoryType>	GetCategoryNecessaryLists( AssetCategoryType pTargetType ){
		List<AssetCategoryType>				list = new List<AssetCategoryType>();
		switch (pTargetType) {
		case AssetCategoryType.Dressup_Skirts:
			break;
		case AssetCategoryType.Dressup_Top:
			break;
		default:
			break;
		}
		return list;
	}
	#endregion

	//开启或者关闭sharderMesh [用于隐藏布料，使人物位置看上去自然]
	void OpenOrCloseCloth( bool pEnable ){
		// Called through gameData.enableMeshRenderCloth; it toggles every Cloth component found
		// under this character.
		Cloth[]  cloths = transform.GetComponentsInChildren<Cloth> ();
		for(int i = 0 ; i < cloths.Length ; i++) {
			cloths [i].enabled = pEnable;
		}
	}

	//专门处理眼影相关流程(这样的处理带有中文容易理解)
	private void InitEyeLashPaint(){
		// Repaints only after a batch that built a new eyelash, and only for the main character;
		// the flag stays set on other characters.
		if (initEyeLash == false) {
			return;
		}
		if (transform != dressController.mCharacterTrans) {
			return;
		}

		initEyeLash = false;

		ForceInitEyelashPaint ();
	}

	//强制重置眼影笔刷^v^
	public void ForceInitEyelashPaint(){
		// Saves the current eyelash step, forces the fixed pattern, paints once with a 1024 brush
		// at the centre point, marks the kit as unpainted, then puts the saved step back.
		TallenorAssetData 	currentClothAsset  = GetDressupStatusRef(AssetCategoryType.Basic_Eyelash);
		if (currentClothAsset == null) {
			return;
		}


		// Fields are copied into a new object because SetMakeupEyeLashData below replaces the
		// current step data.
		bool	makeupChange 		= makeupController.mCurrEyeLashMakeupStepData != null;
		MakeupStepData 	makeupOldData 		= null;
		if (makeupChange) {
			makeupOldData 				= new MakeupStepData();
			makeupOldData			.stepType 	 		= makeupController.mCurrEyeLashMakeupStepData.stepType;
			makeupOldData			.layerId 	 		= makeupController.mCurrEyeLashMakeupStepData.layerId;
			makeupOldData			.brushMask 	 		= makeupController.mCurrEyeLashMakeupStepData.brushMask;
			makeupOldData			.eraseMask 			= makeupController.mCurrEyeLashMakeupStepData.eraseMask;
			makeupOldData			.canvasMask 		= makeupController.mCurrEyeLashMakeupStepData.canvasMask;
			makeupOldData			.patternMask 		= makeupController.mCurrEyeLashMakeupStepData.patternMask;
			makeupOldData			.patternFillMode 	= makeupController.mCurrEyeLashMakeupStepData.patternFillMode;
		}


		if (makeupController.MakeupEyeLashTarget == null) {
			// The first renderer recorded for the eyelash item becomes the paint target when none
			// is set.
			GameObject		eyelashGo 	= currentClothAsset.targetSMRs[0].gameObject;
			makeupController.SetMakeupEyeLashTarget( eyelashGo.transform , null );
		}

		//强制修改
		if (makeupController.mCurrEyeLashMakeupStepData == null || makeupController.mCurrEyeLashMakeupStepData.patternMask == null || makeupController.mCurrEyeLashMakeupStepData.patternMask.name != "eyelash_013") {
			MakeupStepData	newData 	= new MakeupStepData ();
			string pathName 		= "eyelash/texutres/eyelash_013";
			Texture2D texture 	= Resources.Load (pathName, typeof(Texture)) as Texture2D;
			newData.stepType			= MakeupStepType.Eyelash;
			newData.layerId				= 7;
			newData.brushMask			= Resources.Load("brush/brush") as Texture2D;
			newData.eraseMask			= Resources.Load("brush/brush") as Texture2D;
			newData.canvasMask			= Resources.Load("Makeup/eyelash_mask") as Texture2D;
			newData.patternMask			= texture;
			newData.patternFillMode		= TallenorMakeupPattern.FillMode.CanvasArea;
			makeupController.SetMakeupEyeLashData( newData );
		}

		makeupController.UpdateEyeLashBrushSize ( 1024.0f );

		makeupController.mMakeupEyeLashKit.Paint ( new Vector2( 0.5f , 0.5f ) );
		makeupController.mMakeupEyeLashKit.PaintEnd ();

		//强制设置状态为没有使用
		makeupController.mMakeupEyeLashKit.HavePaint = false;

		// Restores the player's previous step only if one existed before the forced paint.
		if (makeupChange) {
			makeupController.SetMakeupEyeLashData (makeupOldData);
		}

	}

	public void ForceInitEyelashPaintNew(){
		
	}
}
