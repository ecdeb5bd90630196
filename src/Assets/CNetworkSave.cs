using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class CNetworkSave<S> where S : CSaveDataBase{
    
	private string networkSavePrefix = "DNXSAVE_";

    private string _gpgID = string.Empty;
    
    private CGPGLoader _saver;
    private int _loaderCount;
    private S _saveData;

    private ENetworkSaveResult _result;

    private DNetworkSaveResult _resultDelegate;

    public bool isAvaliable(){
        return CGooglePlayGameMgr.isAuthenticated();
    }

    public void Init(){
        gpgInit();
    }

    public void InitSaveData(DNetworkSaveResult result){
        gpgInitSaveData(result);
    }

    public void CompleteLoad(){
        gpgCompleteLoad();
    }

    public void Save(ENetworkSource source, ENetworkSaveAction actionType, bool showError, DNetworkSaveResult result){
        gpgSave(source, actionType, showError, result);
    }

    public void Load(ENetworkSource source, ENetworkSaveAction actionType, bool showError, DNetworkSaveResult result){
        gpgLoad(source, actionType, showError, result);
    }

    public string GetNetworkSaveID(){
        return networkSavePrefix + CGlobalMgr.SaveMgr.saveData.sysinfo1.getLongIdentifier();
            
    }

    public ENetworkSaveResult loadNetworkString(string loaded,ref S outSaveData){
        if(loaded.Length==0){
            DebugConsole.Log("save length 0");
            return ENetworkSaveResult.DATA_ERROR;
        }
        int version = CSaveEncode.GetVersionCode(loaded);
        if(version > CGlobalMgr.SaveMgr.saveFactory.VersionCode){
            return ENetworkSaveResult.DATA_VERSION_INVALID;
        }

        CSaveFactory2.SaveData decoded = CGlobalMgr.SaveMgr.saveFactory.FromString(loaded);
        if(decoded == null ){
            return ENetworkSaveResult.DATA_ERROR;
        }else{
            outSaveData = decoded as S;
            if(outSaveData == null){
                return ENetworkSaveResult.DATA_VERSION_INVALID;
            }
        }
        return ENetworkSaveResult.SUCCEED;
    }
    
    private void gpgInit(){
        CGooglePlayGameMgr.SetUp();
    }

    private void gpgInitSaveData(DNetworkSaveResult result){
        #if UNITY_ANDROID && (!UNITY_EDITOR) 
        Debug.Log("ini save");
        if(!CGooglePlayGameMgr.isAuthenticated()){
            if(result!=null){
                result.Invoke(ENetworkSaveResult.NOT_AVAILABLE);
            }
            return;
        }
        
        if(CGlobalMgr.SaveMgr.saveData.LocalData.googleId == CGlobalMgr.SaveMgr.saveData.LocalData.NO_ID ){
            //init gpg id
             CGlobalMgr.SaveMgr.saveData.LocalData.id = string.Empty;
             CGlobalMgr.SaveMgr.saveData.LocalData.token = string.Empty;
             CGlobalMgr.Server.ResetCookie();
             CGlobalMgr.Server.Reset();
            CGlobalMgr.SaveMgr.saveData.LocalData.googleId = CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId();
        }
        if(CGlobalMgr.SaveMgr.saveData.LocalData.googleId == CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId()){
            CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG = true;
            CGlobalMgr.SaveMgr.Save();
            Load(ENetworkSource.LOCAL_OR_REMOTE,ENetworkSaveAction.READ,true,(res)=>{
                if(res == ENetworkSaveResult.SUCCEED){
                    Save(ENetworkSource.LOCAL_OR_REMOTE,ENetworkSaveAction.WRITE,true,null);
                    if(result!=null){
                       result.Invoke(ENetworkSaveResult.SUCCEED); 
                    }
                }else{
                    if(result!=null){
                       result.Invoke(ENetworkSaveResult.FAIL);
                    }
                }
            });
        }else{
            //change id
            string Key = CGlobalMgr.SaveMgr.saveData.LocalData.googleId.ToString();
            CGlobalMgr.SaveMgr.Save(Key);      
			CSaveFactory2.PlayerSetting originalSetting = CGlobalMgr.SaveMgr.saveData.Setting;
            CGlobalMgr.SaveMgr.Renew();
            CGlobalMgr.Server.Reset();
            CGlobalMgr.Server.ResetCookie();
            if(CGlobalMgr.SaveMgr.exist(CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId()) ){
                CGlobalMgr.SaveMgr.Load(CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId());
            }
			CGlobalMgr.SaveMgr.saveData.Setting = originalSetting;
            CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG = true;
            
            Load(ENetworkSource.LOCAL_OR_REMOTE,ENetworkSaveAction.READ,true,(res)=>{
                if(res == ENetworkSaveResult.SUCCEED){
                    Save(ENetworkSource.LOCAL_OR_REMOTE,ENetworkSaveAction.WRITE,true,null);
                    if(result!=null){
                       result.Invoke(ENetworkSaveResult.SUCCEED); 
                    }
                }else{
                    if(result!=null){
                       result.Invoke(ENetworkSaveResult.FAIL);
                    }
                }
            });
        }
        #endif
    }

    private void gpgCompleteLoad(){
        #if UNITY_ANDROID && (!UNITY_EDITOR) 
        if(_saveData!=null && CGlobalMgr.SaveMgr.saveData.LocalData.googleId == CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId() ){
			CSaveFactory2.PlayerSetting originalSetting = CGlobalMgr.SaveMgr.saveData.Setting;
            CGlobalMgr.SaveMgr.saveData = CGlobalMgr.SaveMgr.saveFactory.Merge(CGlobalMgr.SaveMgr.saveData, _saveData);
			if(originalSetting.Language != ELanguage.none){
				CGlobalMgr.SaveMgr.saveData.Setting = originalSetting;
			}
			CGlobalMgr.SaveMgr.saveData.sysinfo0 = CGlobalMgr.SaveMgr.saveData.sysinfo0.Make();
            CGlobalMgr.SaveMgr.Save();
            _saveData = null;
        }
        #endif
    }
    
    private void gpgSave(ENetworkSource source,ENetworkSaveAction actionType,bool showError,DNetworkSaveResult result){
        #if UNITY_ANDROID && (!UNITY_EDITOR) 
        CUI_MessageBox mb = null;
        if(actionType == ENetworkSaveAction.WRITE_BLOCK){
        	mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_gpg_syncing_save"));
        }
        gpgBasicSave(source,actionType,showError,(res)=>{
        	if(mb != null){
            	mb.Dismiss();
            }
            if(result!=null){
                result.Invoke(res);
            }
        });       
        #endif
    }

    private void gpgBasicSave(ENetworkSource source,ENetworkSaveAction actionType,bool showError,DNetworkSaveResult result){
        if(actionType != ENetworkSaveAction.WRITE && actionType != ENetworkSaveAction.WRITE_BLOCK){
            if(result!=null){
                result.Invoke(ENetworkSaveResult.FAIL);
            }
            return;
        }
        _result=ENetworkSaveResult.NONE;
        if(_saver==null){
            _saver = new CGPGLoader(this,source,actionType,result);
            _saver.UseSaveGame(GetNetworkSaveID());
        }else{
            if(result!=null){
                result.Invoke(ENetworkSaveResult.FAIL);
            }
            return;
        }
    }

	public static void ShowSelectUI()
	{
		uint maxNumToDisplay = 5;
		bool allowCreateNew = false;
		bool allowDelete = true;

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ShowSelectSavedGameUI("Select saved game",
		                                      maxNumToDisplay,
		                                      allowCreateNew,
		                                      allowDelete,
		                                      (SelectUIStatus status, ISavedGameMetadata game) => {
		});
	}

    private void gpgLoad(ENetworkSource source,ENetworkSaveAction actionType,bool showError,DNetworkSaveResult result){
        #if UNITY_ANDROID && (!UNITY_EDITOR) 
        CUI_MessageBox mb = null;
        if(actionType == ENetworkSaveAction.READ){
        	mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_gpg_syncing_save"));
        }
        if(CGlobalMgr.SaveMgr.saveData.LocalData.googleId != CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId()){
            InitSaveData((res)=>{
                if(res == ENetworkSaveResult.SUCCEED){
                    gpgBasicLoad(source,actionType,showError,(ress)=>{
                        if(ress == ENetworkSaveResult.SUCCEED &&
                            actionType == ENetworkSaveAction.READ){
                            CompleteLoad();
                        }
                        if(mb != null){
			            	mb.Dismiss();
			            }
                        if(result != null){
                            result.Invoke(ress);
                        }
                    });
                }else{
                	if(mb != null){
		            	mb.Dismiss();
		            }
                    if(result!=null){
                        result.Invoke(ENetworkSaveResult.FAIL);
                    }
                }
            });
        }else{
            gpgBasicLoad(source,actionType,showError,(res)=>{
                if(res == ENetworkSaveResult.SUCCEED &&
                    actionType == ENetworkSaveAction.READ){
                    CompleteLoad();
                }
                if(mb != null){
	            	mb.Dismiss();
	            }
                if(result != null){
                    result.Invoke(res);
                }
            });
        }
        #endif
    }

    private void gpgBasicLoad(ENetworkSource source, ENetworkSaveAction actionType, bool showError, DNetworkSaveResult result){
        if(_resultDelegate != null){
            if(result != null) {
                result.Invoke(ENetworkSaveResult.FAIL);
            }
            return;
        }
        _resultDelegate = result;
        _result = ENetworkSaveResult.NONE;
        if(actionType != ENetworkSaveAction.READ && actionType != ENetworkSaveAction.READ_DEFER){
            if( result != null ){
                result.Invoke(ENetworkSaveResult.FAIL);
            }
            return;
        }
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        DataSource ds = DataSource.ReadCacheOrNetwork;
        if(source == ENetworkSource.REMOTE){
            ds = DataSource.ReadNetworkOnly;
        }
        _result = ENetworkSaveResult.NONE;
        savedGameClient.FetchAllSavedGames(ds,
                                           delegate(SavedGameRequestStatus stat,List<ISavedGameMetadata> list){
                                               if(stat == SavedGameRequestStatus.Success){
                                                   DebugConsole.Log("Fatch All");
                                                   List<CGPGLoader> loader = new List<CGPGLoader>();
                                                   loader.Clear();
                                                   _loaderCount = 0;
                                                   for(int i=0;i<list.Count;i++){
                                                       if(list[i].Filename.StartsWith(networkSavePrefix)){
                                                           Debug.Log("Fatch save:" + list[i].Filename );
                                                           int index = _loaderCount;
                                                           _loaderCount++;
                                                           loader.Add(new CGPGLoader(this,source,actionType,(res)=>{
                                                               if(res == ENetworkSaveResult.SUCCEED){
                                                                   DebugConsole.Log(index.ToString());
                                                                   if(_saveData == null){
                                                                       _saveData = loader[index].saveData;
                                                                   }else{
                                                                       _saveData = CGlobalMgr.SaveMgr.saveFactory.Merge(_saveData,loader[index].saveData) as S;
                                                                   }
                                                               }else if(res == ENetworkSaveResult.DATA_VERSION_INVALID){
                                                                   _result = ENetworkSaveResult.DATA_VERSION_INVALID;
                                                               }else{
                                                                   _result = res;
                                                               }
                                                               
                                                               _loaderCount--;
                                                               if(_loaderCount <= 0 && _resultDelegate != null){
                                                                   if(actionType == ENetworkSaveAction.READ){
                                                                       CompleteLoad();
                                                                   }
                                                                   if(_result == ENetworkSaveResult.NONE){
                                                                       _result = ENetworkSaveResult.SUCCEED;
                                                                   }
                                                                   DNetworkSaveResult done = _resultDelegate;
                                                                   ENetworkSaveResult doneResult = _result;
                                                                   _resultDelegate=null;
                                                                   _result = ENetworkSaveResult.NONE;
                                                                   done.Invoke(doneResult);
                                                               }
                                                           }));
                                                       }
                                                   }

                                                   int loaderIndex = 0;
                                                   for(int i=0;i<list.Count;i++){
                                                       
                                                       if(list[i].Filename.StartsWith(networkSavePrefix)){
                                                           loader[loaderIndex].UseSaveGame(list[i].Filename);
                                                           loaderIndex++;
                                                       }
                                                   }
                                                   if(loader.Count == 0){
                                                       if(_resultDelegate != null){
                                                           if(actionType == ENetworkSaveAction.READ){
                                                               CompleteLoad();
                                                           }
                                                          if(_result == ENetworkSaveResult.NONE){
                                                              _result = ENetworkSaveResult.SUCCEED;
                                                          }
                                                           DNetworkSaveResult done = _resultDelegate;
                                                           ENetworkSaveResult doneResult = _result;
                                                           _resultDelegate=null;
                                                           _result = ENetworkSaveResult.NONE;
                                                           done.Invoke(doneResult);
                                                       }
                                                   }
                                                   DebugConsole.Log("Fatch Ended");
                                               }else{
                                                   _resultDelegate = null;
                                                   if(result!=null){
                                                       result.Invoke(ENetworkSaveResult.FAIL);
                                                   }
                                               }
                                           });
    }

    private class CGPGLoader{ 
        private CNetworkSave<S> _networkSave;

        public S saveData;
        private DNetworkSaveResult _dresult;
        private ENetworkSaveResult _result;
        private DataSource _dataSource;
        private ENetworkSaveAction _saveAction;

        public CGPGLoader(CNetworkSave<S> networkSave,ENetworkSource source,ENetworkSaveAction saveAction, DNetworkSaveResult result){
            if(source == ENetworkSource.LOCAL){
                _dataSource = DataSource.ReadCacheOrNetwork;
            }else if(source == ENetworkSource.LOCAL_OR_REMOTE){
                _dataSource = DataSource.ReadCacheOrNetwork;
            }else if(source == ENetworkSource.REMOTE){
                _dataSource = DataSource.ReadNetworkOnly;
            }
            _saveAction = saveAction;
            _dresult = result;
            _networkSave = networkSave;
        }

        public void UseSaveGame(string saveID){

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            if(savedGameClient == null){
                if(_networkSave._saver == this){
                    _networkSave._saver=null;
                }
                if(_dresult != null){
                    _dresult.Invoke(ENetworkSaveResult.FAIL);
                }
                return;
            }
            if(_saveAction == ENetworkSaveAction.WRITE || _saveAction == ENetworkSaveAction.WRITE_BLOCK){
                savedGameClient.OpenWithAutomaticConflictResolution(
                    saveID,
                    _dataSource,
                    ConflictResolutionStrategy.UseUnmerged,OnSavedGameOpened);
            }else if(_saveAction == ENetworkSaveAction.READ || _saveAction == ENetworkSaveAction.READ_DEFER){
                savedGameClient.OpenWithAutomaticConflictResolution(
                    saveID,
                    _dataSource,
                    ConflictResolutionStrategy.UseUnmerged,OnSavedGameOpened);
            }
        }

        public void OnSavedGameOpened(SavedGameRequestStatus status,
                                      ISavedGameMetadata game){
            if(status == SavedGameRequestStatus.Success){
                if(_saveAction == ENetworkSaveAction.WRITE || _saveAction == ENetworkSaveAction.WRITE_BLOCK){
                    Debug.Log("saving:" + game.Filename);
                    ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                    SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
                    builder = builder.WithUpdatedDescription("Saved at " + System.DateTime.Now);
                    SavedGameMetadataUpdate updatedMetadata = builder.Build();
                    
                    string savedString = CGlobalMgr.SaveMgr.saveFactory.toString(CGlobalMgr.SaveMgr.saveData);
                    var savedData  = System.Text.Encoding.ASCII.GetBytes (savedString);
                    savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
                }else if(_saveAction == ENetworkSaveAction.READ || _saveAction == ENetworkSaveAction.READ_DEFER){
                    Debug.Log("reading:" + game.Filename);
                    ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                    savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
                }
            }else{
                if(_networkSave._saver == this){
                    _networkSave._saver=null;
                }
                if(_dresult != null){
                    _dresult.Invoke(ENetworkSaveResult.FAIL);
                }
            }
        }

        public void OnSavedGameWritten(SavedGameRequestStatus status,ISavedGameMetadata game){
            if(_networkSave._saver == this){
                _networkSave._saver=null;
            }
            if(status == SavedGameRequestStatus.Success){
                DebugConsole.Log("Cloud Save Write!");
                if(_result == ENetworkSaveResult.NONE){
                    _result = ENetworkSaveResult.SUCCEED;
                }
                if(_dresult!=null){
                    _dresult.Invoke(_result);
                    _dresult=null;
                }
            }else{
                DebugConsole.Log("Cloud Save Write Error!");
                if(_dresult!=null){
                    _dresult.Invoke(ENetworkSaveResult.FAIL);
                    _dresult=null;
                }
            }
        }

        public void OnSavedGameDataRead(SavedGameRequestStatus status,
                                        byte[] data){
            
            Debug.Log("readed: " + status);
            if(status == SavedGameRequestStatus.Success){
                String serializedString = System.Text.Encoding.ASCII.GetString (data);
                _result = _networkSave.loadNetworkString(serializedString, ref saveData);
                if(_result == ENetworkSaveResult.NONE){
                    _result = ENetworkSaveResult.SUCCEED;
                }
                if(_dresult != null){
                    _dresult.Invoke(_result);
                    _dresult=null;
                }
            }else{
                DebugConsole.Log("Cloud Save Read Error!");
                if(_dresult!=null){
                    _dresult.Invoke(ENetworkSaveResult.FAIL);
                    _dresult=null;
                }
            }
        }
    }
}
