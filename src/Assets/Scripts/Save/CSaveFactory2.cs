/*
 * Builds, stores, reads and reconciles one player's save data: progress, per-map scores, owned
 * items, a purchase ledger and login fields, serialized as XML and encrypted into a
 * "version###payload" string. Numeric fields are kept XORed with values from the CSaveDep2
 * singleton, and strings pass through X, Encrypt or Decrypt, so code should read and write through
 * the public properties rather than the stored fields. FromString decodes version-2 text or hands
 * older text to CSaveFactory1 and upgrades it, then SaveCheck sends the result through Merge.
 * Merge picks the newer of two saves, takes the best progress from both, merges the ledgers and
 * rebuilds the Bits balance, full-version flag and inventory from the finished purchases. toString
 * stamps SaveTime, which Merge later uses to decide which save is newer.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Collections.Generic;
//SaveFormat

public class CSaveFactory2 : CSaveFactory<CSaveFactory2.SaveData>
{
	/// <summary>
	/// The version number written as the prefix by toString and matched by FromString. Text with a
	/// higher version is rejected, and text with a lower one goes to CSaveFactory1.
	/// </summary>
	public int VersionCode{get {return 2;}}

    /// <summary>
    /// Root of the serialized save. Elements use short names such as ST, MS and PI, so renaming one
    /// breaks reading of saves that already exist. Setting and the four MapMod objects are
    /// XmlIgnore and keep their values in PlayerPrefs, so they are not part of the save text.
    /// </summary>
    [XmlRoot("SaveData")]
	public class SaveData : CSaveDataBase{
		[XmlElement(ElementName = "ST")]public long SaveTime;
		[XmlElement(ElementName = "SI0")]public SysInfo sysinfo0;
		[XmlElement(ElementName = "SI1")]public SysInfo sysinfo1;
		[XmlElement(ElementName = "MS")]public MapList Maps = new MapList();
		[XmlElement(ElementName = "PI")]public PlayerInfo PlayerInfo = new PlayerInfo();
		[XmlElement(ElementName = "LD")]public LocalData LocalData = new LocalData();
		
		[XmlIgnore] public PlayerSetting Setting = new PlayerSetting();
		[XmlIgnore] public MapMod Mod_Regular = new MapMod("Regular");
		[XmlIgnore] public MapMod Mod_Extra = new MapMod("Extra");
		[XmlIgnore] public MapMod Mod_Event = new MapMod("Event");
		[XmlIgnore] public MapMod Mod_Other = new MapMod("Other");

		public SaveData():base(){
			// -1 marks data built by the constructor rather than by Create or toString. Merge
			// checks for this value to avoid treating such an object as the newer save.
			SaveTime = -1;
		}
		
		[XmlIgnore]public int Version{get {return 2;}}
		
		/// <summary>
		/// Maps each free-play page to its settings object. OTHER and any unlisted enum value share
		/// Mod_Other, so a new page value falls back to the "Other" PlayerPrefs keys.
		/// </summary>
		public MapMod GetMod(EFreePlayPage page){
			switch (page) {
			case EFreePlayPage.REGULAR: return Mod_Regular;
			case EFreePlayPage.EXTRA: return Mod_Extra;
			case EFreePlayPage.EVENT: return Mod_Event;
			case EFreePlayPage.OTHER:
			default:return Mod_Other;
			}
		}
	}
	/// <summary>
	/// Device-local preferences that live only in PlayerPrefs, each under a fixed key with a fixed
	/// default. Changing a key name loses the value already stored under the old one. Only
	/// allowDownloadDifferentDifficulty is a plain in-memory field, and it resets to false for each
	/// new object.
	/// </summary>
	public class PlayerSetting{
		public bool AutoLoginGPG{get{return UnityEngine.PlayerPrefs.GetInt("Setting_AutoLoginGPG", 1) == 1; }	set{UnityEngine.PlayerPrefs.SetInt("Setting_AutoLoginGPG", value?1:0);}}
		public bool allowDownloadDifferentDifficulty = false;
		public float Calibration{get{ return UnityEngine.PlayerPrefs.GetFloat("Setting_Calibration", -0.15f);}	set{UnityEngine.PlayerPrefs.SetFloat("Setting_Calibration", value);}}
		public enum BGAMode{ON = 0,OFF = 1,COVER = 2}
		public BGAMode BGA_ON{get{return BGAMode.ON;}}
		public BGAMode BGA_OFF{get{return BGAMode.OFF;}}
		public BGAMode BGA_COVER{get{return BGAMode.COVER;}}
		/// <summary>
		/// The mode is stored as its int value, so ON=0, OFF=1 and COVER=2 must keep those numbers
		/// for existing PlayerPrefs values to map back correctly.
		/// </summary>
		public BGAMode EnableBGA{get{return (BGAMode)UnityEngine.PlayerPrefs.GetInt("Setting_EnableBGA", (int)BGAMode.ON);}	set{UnityEngine.PlayerPrefs.SetInt("Setting_EnableBGA", (int)value);}}
		public bool EnableEffect{get{return UnityEngine.PlayerPrefs.GetInt("Setting_EnableEffect", 1) == 1; }	set{UnityEngine.PlayerPrefs.SetInt("Setting_EnableEffect", value?1:0);}}
		public ELanguage Language{get{return (ELanguage)UnityEngine.PlayerPrefs.GetInt("Setting_Language", 1);}	set{UnityEngine.PlayerPrefs.SetInt("Setting_Language", (int)value);}}
		public bool AvatorOpen{get{return UnityEngine.PlayerPrefs.GetInt("Setting_AvatorOpen", 1) == 1; }	set{UnityEngine.PlayerPrefs.SetInt("Setting_AvatorOpen", value?1:0);}}
		public float AvatorX{get{return UnityEngine.PlayerPrefs.GetFloat("Setting_AvatorX", -672);}	set{UnityEngine.PlayerPrefs.SetFloat("Setting_AvatorX", value);}}
		public float AvatorY{get{return UnityEngine.PlayerPrefs.GetFloat("Setting_AvatorY", 204.4f);}	set{UnityEngine.PlayerPrefs.SetFloat("Setting_AvatorY", value);}}
	}
	/// <summary>
	/// Player progress and ownership. Attributes prefixed _not hold masked values and should be
	/// changed only through the matching properties. NonMinusLock is stored as is. The inventory
	/// and the purchase ledger are nested elements.
	/// </summary>
	public class PlayerInfo{
		[XmlAttribute("E")]public int _notExp;
		[XmlAttribute("F")]public int _notFullVersion;
		[XmlAttribute("R")]public int _notRank;
		[XmlAttribute("Bs")]public int _notBits;
		[XmlAttribute("Fs")]public int _notFrag;
		[XmlAttribute("DTL")]public long _notDoubleEXPTimeLeft;
		[XmlAttribute("LDTC")]public long _notLastDoubleEXPTimeCount;
		[XmlAttribute("NML")]public bool NonMinusLock;
		[XmlAttribute("AID")]public string _notAvatorID = string.Empty;
		[XmlElement(ElementName = "INV")]public Inventory inventroy = new Inventory();
		[XmlElement(ElementName = "PRL")]public PurchaseRecordList PurchaseRecord = new PurchaseRecordList();
		
		public PlayerInfo(){
			// These assignments go through the property setters, so a fresh object stores the
			// masked form of zero, of rank 1 and of FREE rather than raw defaults.
			Experience = 0;
			Rank = 1;
			FullVersion = FREE;
			Bits = 0;
			DoubleExpTimeLeft = 0;
			LastDoubleEXPTime = 0;
			AvatorID = string.Empty;
			Frags = 0;
		}
		
		[XmlIgnore]
		public string AvatorID{
			get{ return _notAvatorID.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			set{ _notAvatorID = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
		}
		[XmlIgnore]
		public int Experience{
			get {return _notExp ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
			// Negative input is clamped to 0 before masking. For example, setting -5 stores the
			// mask of 0, and the getter then returns 0.
			set {_notExp = Mathf.Max(value,0) ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
		}
		[XmlIgnore]
		public int Rank{
			get {return _notRank ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
			set {_notRank = value ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
		}
		[XmlIgnore]
		public int FullVersion{
			get {
				return _notFullVersion ^ CSingletonGlobal<CSaveDep2>.Instance._C;
			}
			set {_notFullVersion = value ^ CSingletonGlobal<CSaveDep2>.Instance._C;}
		}
		
		[XmlIgnore]
		public int Bits{
			get {return _notBits ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
			set {_notBits = value ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
		}
		[XmlIgnore]
		public int Frags{
			get {return _notFrag ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
			set {_notFrag = value ^ CSingletonGlobal<CSaveDep2>.Instance._A;}
		}
		[XmlIgnore]
		public long DoubleExpTimeLeft{
			get {return _notDoubleEXPTimeLeft ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
			set {_notDoubleEXPTimeLeft = value ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
		}
		[XmlIgnore]
		public long LastDoubleEXPTime{
			get {return _notLastDoubleEXPTimeCount ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
			set {_notLastDoubleEXPTimeCount = value ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
			}

		[XmlIgnore]
		public int FULL{
			// FULL and FREE are the two flag values that FullVersion is compared against. Both are
			// read from the singleton on each access, not fixed constants.
			get {return CSingletonGlobal<CSaveDep2>.Instance._FULL;}}
		[XmlIgnore]
		public int FREE{
			get {return CSingletonGlobal<CSaveDep2>.Instance._FREE;}}

        /// <summary>
        /// A name with no entry in the package map, or the default pack, counts as owned without
        /// any inventory check. Every other pack is owned only if its name is in the inventory.
        /// </summary>
        public bool isPackageOwned(string packName){
			CGameSetting.SongPackageInfo SPI = CGameSetting.getPackageMap(packName);
			if(SPI==null || SPI == CGameSetting.DefaultPack) return true;
			return inventroy.Contain(packName);
		}
        public bool isItemOwned(string itemName){
				return inventroy.Contain(itemName);
		}

        /// <summary>
        /// Unknown package names are ignored, so a ledger record that points at a removed pack
        /// grants nothing when Merge rebuilds the inventory.
        /// </summary>
        public void setPackageOwned(string packName, bool purchased){
			CGameSetting.SongPackageInfo SPI = CGameSetting.getPackageMap(packName);
			if(SPI == null) return;
			if(purchased)
					inventroy.Add(packName);
				else
					inventroy.Remove(packName);
		}
		public void setItemOwned(string itemName, bool purchased){
			if(purchased)
					inventroy.Add(itemName);
				else
					inventroy.Remove(itemName);
		}
	}
	
	/// <summary>
	/// Device details taken from Android's Build.SERIAL and Unity's SystemInfo. XmlSerializer
	/// writes only public read/write members, so the readonly fields do not appear in the SI0 and
	/// SI1 elements. On load, the constructor runs and fills them from the current device.
	/// </summary>
	public class SysInfo{
		public readonly int identifier;
		public readonly string os;
		public readonly string model;
		public SysInfo(){
			using(AndroidJavaObject buildObject = new AndroidJavaObject("android.os.Build")){
				// identifier is the string hash of the serial, while getLongIdentifier returns the
				// full serial text from the same source.
				identifier = buildObject.GetStatic<string>("SERIAL").GetHashCode();
			}
			os = SystemInfo.operatingSystem;
			model = SystemInfo.deviceModel;
		}
		public SysInfo Make(){
			return new SysInfo();
		}
		public string getLongIdentifier(){
			using(AndroidJavaObject buildObject = new AndroidJavaObject("android.os.Build")){
				return buildObject.GetStatic<string>("SERIAL");
			}
		}
	} 
	/// <summary>
	/// Best result for one map. mapID goes through X with _D. Scores and judgment counts are XORed
	/// with _B, and Combo is XORed with _C. The M element holds the modifiers used for the high
	/// score.
	/// </summary>
	[Serializable]
	public class MapData:IComparable<MapData>, IEquatable<MapData>{
		//data
		[XmlAttribute("S")]public int s;
		[XmlAttribute("P")]public int p;
		[XmlAttribute("G")]public int g;
		[XmlAttribute("M")]public int m;
		[XmlAttribute("C")]public int c;
		[XmlAttribute("ID")]public string i = string.Empty;
		[XmlElement("M")]public MapModResult mh = new MapModResult();
		
		
		/// <summary>
		/// These assignments go through the setters, so a new MapData stores the masked form of
		/// zero for each count, not a raw 0.
		/// </summary>
		public MapData(){
			HighScore = 0;
			Combo = 0;
			Prefect = 0;
			Good = 0;
			Miss = 0;
		}
		[XmlIgnore]
		public string mapID{
			get{ return i.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			set{ i = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
		}
		[XmlIgnore]
		public MapModResult ModHighScore{
			get{
				// Saves that lack the M element can come back with mh null. The getter creates an
				// empty result the first time it is read, so callers never see null.
				if(mh == null) mh = new MapModResult();
				return mh; 
			}
			set{ mh = value;}
		}
		
		
		[XmlIgnore]
		public int HighScore{
			get {return s ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
			set {s = value ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
		}
		[XmlIgnore]
		public int Prefect{
			get {return p ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
			set {p = value ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
		}
		[XmlIgnore]
		public int Good{
			get {return g ^ CSingletonGlobal<CSaveDep2>.Instance ._B;}
			set {g = value ^ CSingletonGlobal<CSaveDep2>.Instance ._B;}
		}
		[XmlIgnore]
		public int Miss{
			get {return m ^ CSingletonGlobal<CSaveDep2>.Instance ._B;}
			set {m = value ^ CSingletonGlobal<CSaveDep2>.Instance ._B;}
		}
		[XmlIgnore]
		public int Combo{
			get {return c ^ CSingletonGlobal<CSaveDep2>.Instance ._C;}
			set {c = value ^ CSingletonGlobal<CSaveDep2>.Instance ._C;}
		}
		
		public int CompareTo (MapData other) {
			// Orders maps by decoded mapID for MapList's BinarySearch. A null other or one with an
			// empty id sorts before this one, and matching stored i strings count as equal.
			if(other == null || string.IsNullOrEmpty(other.mapID)) return 1;
			else if(other == this || other.i.Equals(i)) return 0;
			return mapID.CompareTo (other.mapID);
		}
		
		public bool Equals (MapData other) {
			// Equality needs a non-empty id on both sides, so two maps that both have empty ids
			// are not equal.
			if(string.IsNullOrEmpty(mapID) ||
                other == null || 
               string.IsNullOrEmpty(other.mapID)) return false;
			return mapID.Equals (other.mapID);
		}
	}
	/// <summary>
	/// Map results are kept in CompareTo order, and lookups by id depend on that order.
	/// </summary>
	[Serializable]
	public class MapList{
		[XmlElement("Map", typeof(MapData))]
		public List<MapData> maps = new List<MapData>();
		public MapList(){}
		
		public int Count{get{return maps.Count;}}
		public MapData this[int index]{get{return maps[index];}}
		/// <summary>
		/// Reading by id is never a miss: an absent id gets a new zeroed entry inserted and
		/// returned. Both upgrade and Merge rely on this, since they write into sd.Maps[id] without
		/// checking whether the entry exists.
		/// </summary>
		public MapData this[string id]{
			get{
				MapData temp = new MapData();
				temp.mapID = id;
				int index = maps.BinarySearch(temp);
				if(index >= 0)
					return maps[index];
				else
					return Add(id);
			}
		}
		
		/// <summary>
		/// Creates a map entry with the given id and inserts it with AddSorted. The new entry is
		/// returned so the caller can fill in its scores.
		/// </summary>
		public MapData Add(string ID){
			MapData temp = new MapData();
			temp.mapID = ID;
			maps.AddSorted(temp);
			return temp;
		}
		public MapList Create (){return new MapList();}
	}
	/// <summary>
	/// Login and upload state. Each string attribute is stored through Encrypt with the singleton's
	/// B, A and C, and each getter runs Decrypt with the same three values. The two timestamps are
	/// stored as is.
	/// </summary>
	public class LocalData{
		[XmlAttribute("c")]public string _notac;
		[XmlAttribute("d")]public string _notpw;
		[XmlAttribute("e")]public string _notlogintype;
		[XmlAttribute("i")]public string _notId;
		[XmlAttribute("t")]public string _notToken;
		[XmlAttribute("g")]public string _notGoogleId;
		[XmlAttribute("lupi")]public long LastUploadPlayerInfo;
		[XmlAttribute("lpr")]public long LastUploadrecord;

		/// <summary>
		/// The readonly strings are the values LoginType is expected to hold. They are XmlIgnore,
		/// so only the encrypted LoginType itself is saved.
		/// </summary>
		[XmlIgnore] public readonly string LoginType_Gen = "gen";
		[XmlIgnore] public readonly string LoginType_No = "no";
		[XmlIgnore] public readonly string LoginType_Google = "go";
		[XmlIgnore] public readonly string LoginType_Acpw = "acpw";
		
		public LocalData(){
			ac = string.Empty;
			pw = string.Empty;
			LoginType = LoginType_No;
			id = string.Empty;
			token = string.Empty;
			// googleId starts as the singleton's _NOAC value, not an empty string, so a check for
			// "no Google account" should compare against NO_ID.
			googleId = NO_ID;
		}
		
		[XmlIgnore]
		public string ac{
			get{ return _notac.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notac = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		[XmlIgnore]
		public string pw{
			get{ return _notpw.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notpw = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		[XmlIgnore]
		public string LoginType{
			get{ return _notlogintype.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notlogintype = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		[XmlIgnore]
		public string googleId{
			get{ return _notGoogleId.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notGoogleId = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		[XmlIgnore]
		public string id{
			get{ return _notId.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notId = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		[XmlIgnore]
		public string token{
			get{ return _notToken.Decrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
			set{ _notToken = value.Encrypt(CSingletonGlobal<CSaveDep2>.Instance.B,CSingletonGlobal<CSaveDep2>.Instance.A,CSingletonGlobal<CSaveDep2>.Instance.C);}
		}
		
		[XmlIgnore]
		public string NO_ID{get {return CSingletonGlobal<CSaveDep2>.Instance._NOAC;}}
	}
	
	/// <summary>
	/// An inventory entry. Unlike MapData, ordering and equality compare the stored _NotID form,
	/// not the decoded ID. Inventory.Remove finds an entry by building a probe with the same
	/// encoding.
	/// </summary>
	public class InventoryItem:IComparable<InventoryItem>, IEquatable<InventoryItem>{
		[XmlAttribute("i")]public string _NotID;
		
		[XmlIgnore]
			public string ID{
				get{ return _NotID.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
				set{ _NotID = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			}
		public int CompareTo (InventoryItem other) {
				if(other == null || string.IsNullOrEmpty(other._NotID)) return 1;
				else if(other == this || other._NotID.Equals(_NotID)) return 0;
				return _NotID.CompareTo(other._NotID);
			}
        public bool Equals(InventoryItem other)
            {
				if(string.IsNullOrEmpty(_NotID) ||
                other == null || 
               string.IsNullOrEmpty(other._NotID)) return false;
				return _NotID.Equals(other._NotID);
			}
	}
	/// <summary>
	/// Owned item and pack names. Contain scans every entry and compares decoded IDs, while Remove
	/// uses BinarySearch on the stored form. Add and Remove both reject null or empty ids.
	/// </summary>
	public class Inventory{
		[XmlElement("L", typeof(InventoryItem))]
		public List<InventoryItem> list = new List<InventoryItem>();
		
		public bool Contain(string id){
			if(string.IsNullOrEmpty(id)) return false;
			
			for(int i = 0; i < list.Count; i++)
				if(list[i].ID == id)
					return true;
			
			return false;
		}
		
		/// <summary>
		/// Duplicates are refused through Contain, so adding an id that is already present returns
		/// false and leaves the list unchanged.
		/// </summary>
		public bool Add(string id){
			if(string.IsNullOrEmpty(id) ||
				Contain(id))
				return false;
			InventoryItem t = new InventoryItem();
			t.ID = id;
			list.AddSorted(t);
			return true;
		}
		public bool Remove(string id){
			if(string.IsNullOrEmpty(id)) return false;
			InventoryItem t = new InventoryItem();
			t.ID = id;
			// A negative BinarySearch result means the id was not found, and then nothing is
			// removed.
			int index =list.BinarySearch(t);
			if(index >= 0){
				list.RemoveAt(index);
				return true;
			}
			return false;
		}
	}

	
	/// <summary>
	/// The purchase ledger. Merge treats it as the source that balances and ownership are rebuilt
	/// from, so entries affect Bits, FullVersion and inventory even when they were copied from
	/// another save.
	/// </summary>
	public class PurchaseRecordList{
		[XmlElement("PRL")]
		public List<PurchaseRecord> records = new List<PurchaseRecord>();
		public PurchaseRecordList(){
		}
		public int Count{get{return records.Count;}}
		public PurchaseRecord this[int index]{get{return records[index];}}

		public void Add(PurchaseRecord pr){
			// A Time of 0 is replaced with the current UTC ticks. Records whose duplicate check
			// uses Time (BITS, FRAG, VER1) therefore get a distinct value when added without one.
			if(pr.Time == 0) pr.Time = System.DateTime.UtcNow.Ticks;
			records.Add(pr);
		}
		/// <summary>
		/// Removes duplicates in place and keeps the first record of each group that RecordEquals
		/// matches, in the original order. For example, A, B, A' with A' equal to A becomes A, B.
		/// </summary>
		public void checkRecordsNoDep(){
			List<PurchaseRecord> cpy = new List<PurchaseRecord>();
			for(int i = 0; i < records.Count; i++){
				PurchaseRecord record = records[i];
				bool f = false; 
				for(int j = 0; j < cpy.Count; j++){
					if(record.RecordEquals(cpy[j]))
							f = true;
				}
                if (!f)
                    cpy.Add(record);
			}
			records = cpy;
		}
		public PurchaseRecord MakeRecord(){
			return new PurchaseRecord();
		}
		/// <summary>
		/// Returns the first stored record that RecordEquals matches, or null if none does.
		/// </summary>
		public PurchaseRecord Contain(PurchaseRecord pr){
			foreach(PurchaseRecord record in records){
				if(pr.RecordEquals(record))
					return record;
			}
			return null;
		}
	}
	/// <summary>
	/// One purchase or grant. Cost is XORed with _B and Time with _L, and the three strings go
	/// through X with _D. ShopType, ItemType and Finished are stored as is. Only Finished records
	/// count when Merge rebuilds the balances.
	/// </summary>
	public class PurchaseRecord{
		[XmlAttribute("t")]public long _notTime;
		[XmlAttribute("cs")]public int _not_Cost;
		[XmlAttribute("st")]public EShopType ShopType;
		[XmlAttribute("it")]public EShopItemType ItemType;
		[XmlAttribute("e")]public bool Finished;
		[XmlAttribute("c")]public string _notContent = string.Empty;
		[XmlAttribute("i")]public string _notItemSku = string.Empty;
		[XmlAttribute("or")]public string _notOrderID = string.Empty;
		
		public PurchaseRecord(){
			ShopType = EShopType.NONE;
			ItemType = EShopItemType.NONE;
			Finished = false;
			Time = 0;
			OrderID = string.Empty;
			ItemSku = string.Empty;
			Content = string.Empty;
			Cost = 0;
		}
		
		[XmlIgnore]
			public int Cost{
				get {return _not_Cost ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
				set {_not_Cost = value ^ CSingletonGlobal<CSaveDep2>.Instance._B;}
			}
		[XmlIgnore] 
			public string Content{
				get{return _notContent.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
				set{_notContent = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			}
		[XmlIgnore] 
			public string ItemSku{
				get{return _notItemSku.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
				set{_notItemSku = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			}
		[XmlIgnore] 
			public string OrderID{
				get{return _notOrderID.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
				set{_notOrderID = value.X((char)CSingletonGlobal<CSaveDep2>.Instance._D);}
			}
		[XmlIgnore] 
			public long Time{
				get{return _notTime  ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
				set{
					_notTime = value ^ CSingletonGlobal<CSaveDep2>.Instance._L;}
			}
		
		/// <summary>
		/// Decides whether two records are the same purchase, using different keys per shop. Store
		/// purchases match on OrderID, ItemSku and Content together. BITS and FRAG match on Time,
		/// CODE, SHARE and FREE on ItemSku, and VER1 on Time plus Content. Records with different
		/// shop or item types never match. pr must not be null.
		/// </summary>
		public bool RecordEquals(PurchaseRecord pr){
			//equal pointer
			if(this == pr) return true;//equal if this==pr
			//condition 0 : types
			if(ShopType != pr.ShopType) return false;
			if(ItemType != pr.ItemType) return false;//neq if itemtypes are different
			//condition 1 : Goolge and Apple
			if(ShopType == EShopType.GOOGLE_PLAY || ShopType == EShopType.APP_STORE){
				// If the three store fields differ, the checks below cannot match a GOOGLE_PLAY or
				// APP_STORE record, so the result is false.
				if(OrderID == pr.OrderID &&
					ItemSku == pr.ItemSku &&
					Content == pr.Content) return true;
			}
			//condition 2 : not Goolge and Apple
			if(ShopType == EShopType.BITS && Time == pr.Time)return true;
			if(ShopType == EShopType.FRAG && Time == pr.Time)return true;
			// Only ItemSku is compared for CODE, so two CODE records of the same type with equal
			// sku count as one. Merge depends on this to grant the "NML" record a single time.
			if(ShopType == EShopType.CODE && ItemSku == pr.ItemSku)return true;
		if(ShopType == EShopType.VER1 && Time == pr.Time && Content == pr.Content)return true;
			if(ShopType == EShopType.SHARE && ItemSku == pr.ItemSku)return true;
			if(ShopType == EShopType.FREE && ItemSku == pr.ItemSku)return true;
			return false;
		}
	}
	/// <summary>
	/// Modifiers recorded with a map's high score. Mirror and Bleed share the bit field p: bit 1 is
	/// Mirror and bit 2 is Bleed. Accel and Narrow are stored directly, and Narrow defaults to 100.
	/// </summary>
	[Serializable]
	public class MapModResult{
		[XmlAttribute("P")]public int p;
		[XmlAttribute("A")]public int a;
		[XmlAttribute("n")]public int n = 100;
		
		public MapModResult(){
			Bleed = false;
			Mirror = false;
			Accel = 0;
			Narrow = 100;
		}
		[XmlIgnore]
		public int Accel{
			get{ return a;}
			set{ a = value;}
		}
		[XmlIgnore]
		public int Narrow{
			get{ return n;}
			set{ n = value;}
		}
		[XmlIgnore]
		public bool Mirror{
			get{return (p & 1) == 1;	}
			set{
				// Only bit 1 is changed, so Bleed's bit survives. For example, p=2 with Mirror set
				// to true becomes 3.
				if(value)
					p |= 1;
				else
					p &= ~1;
			
			}
		}
		[XmlIgnore]
		public bool Bleed{
			get{return (p & 2) == 2;	}
			set{
				if(value)
					p |= 2;
				else
					p &= ~2;
			
			}
		}
	}
	/// <summary>
	/// Modifier settings for one free-play page, stored in PlayerPrefs under keys made from prefix
	/// plus name, such as "Regular" + "speed" giving "Regularspeed". Five flags share the "bools"
	/// key: 1 LAuto, 2 RAuto, 4 PAuto, 8 Mirror and 16 Bleed.
	/// </summary>
	public class MapMod{
		[XmlIgnore] public string prefix = string.Empty;
		
		public MapMod(string prefi){
			prefix = prefi;
		}
		public string getKey(string key){
			return prefix + key;
		}

		[XmlIgnore]
		public float speed{
			get {return  PlayerPrefs.GetFloat(getKey("speed"), 0.8f);}
			set { PlayerPrefs.SetFloat(getKey("speed"), value);}
		}
		[XmlIgnore]
		public bool LAuto{
			get {return  (PlayerPrefs.GetInt(getKey("bools"), 0) & 1) == 1;}
			set { 
				// Each flag setter reads "bools", changes one bit and writes it back, so the other
				// flags keep their values. For example, 5 (LAuto and PAuto) with Mirror set to
				// true becomes 13.
				if(value)
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) | 1);
				else
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) & ~1);
			}
		}
		[XmlIgnore]
		public bool RAuto{
			get {return  (PlayerPrefs.GetInt(getKey("bools"), 0) & 2) == 2;}
			set {
				if(value)
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) | 2);
				else
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) & ~2);
			}
		}
		[XmlIgnore]
		public bool PAuto{
			get {return  (PlayerPrefs.GetInt(getKey("bools"), 0) & 4) == 4;}
			set {
				if(value)
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) | 4);
				else
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) & ~4);
			}
		}
		[XmlIgnore]
		public int Narrow{
			get {return  PlayerPrefs.GetInt(getKey("Narrow"), 100);}
			set { PlayerPrefs.SetInt(getKey("Narrow"), value);}
		}
		
		[XmlIgnore]
		public bool Mirror{
			get {return  (PlayerPrefs.GetInt(getKey("bools"), 0) & 8) == 8;}
			set {
				if(value)
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) | 8);
				else
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) & ~8);
			}
		}
		[XmlIgnore]
		public bool Bleed{
			get {return  (PlayerPrefs.GetInt(getKey("bools"), 0) & 16) == 16;}
			set {
				if(value)
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) | 16);
				else
					PlayerPrefs.SetInt(getKey("bools"), PlayerPrefs.GetInt(getKey("bools"), 0) & ~16);
			}
		}
		[XmlIgnore]
		public int Accel{
			get {return  PlayerPrefs.GetInt(getKey("Accel"), 0);}
			set { PlayerPrefs.SetInt(getKey("Accel"), value);}
		}
		[XmlIgnore] public PlayerSetting.BGAMode BGA_ON{get{return PlayerSetting.BGAMode.ON;}}
		[XmlIgnore] public PlayerSetting.BGAMode BGA_OFF{get{return PlayerSetting.BGAMode.OFF;}}
		[XmlIgnore] public PlayerSetting.BGAMode BGA_COVER{get{return PlayerSetting.BGAMode.COVER;}}
		
		[XmlIgnore]
		public PlayerSetting.BGAMode BGAnimMode{
			get {return (PlayerSetting.BGAMode)PlayerPrefs.GetInt(getKey("bga"), (int)BGA_ON);}
			set {PlayerPrefs.SetInt(getKey("bga"), (int)value);}
		}
	}

	/// <summary>
	/// A new save stamped with the current UTC ticks and current device info. Because its SaveTime
	/// is "now", Merge usually treats it as the newer side against stored data.
	/// </summary>
	public CSaveFactory2.SaveData Create(){
		return new CSaveFactory2.SaveData(){
			sysinfo0 = new SysInfo(),
			sysinfo1 = new SysInfo(),
			SaveTime = DateTime.UtcNow.Ticks
		};
	}
	/// <summary>
	/// Converts a version-1 save by reading each value through the old decoded properties and
	/// writing it through the new setters, so every value is re-masked the version-2 way.
	/// </summary>
	private CSaveFactory2.SaveData upgrade(CSaveFactory1.SaveData old){
		CSaveFactory2.SaveData sd = Create();
		
		sd.PlayerInfo.Bits = old.PlayerInfo.Bits;
		sd.PlayerInfo.DoubleExpTimeLeft = old.PlayerInfo.DoubleExpTimeLeft;
		sd.PlayerInfo.Experience = old.PlayerInfo.Experience;
		// Only the two known flag values are carried over. Any other value leaves the FREE set by
		// the PlayerInfo constructor.
		if (old.PlayerInfo.FullVersion == old.PlayerInfo.FULL) {
			sd.PlayerInfo.FullVersion = sd.PlayerInfo.FULL;
		} else if (old.PlayerInfo.FullVersion == old.PlayerInfo.FREE) {
			sd.PlayerInfo.FullVersion = sd.PlayerInfo.FREE;
		}
		sd.PlayerInfo.NonMinusLock = old.NonMinusLock;
		// The last double-EXP time is shifted by a fixed 28800 during conversion; the other copied
		// fields are unchanged.
		sd.PlayerInfo.LastDoubleEXPTime = old.PlayerInfo.LastDoubleEXPTime - 28800L;
		
		sd.PlayerInfo.Rank = old.PlayerInfo.Rank;
		sd.LocalData.googleId = old.AC_ID;
		//maps
		foreach(CSaveFactory1.MapData md in old.Maps.maps){
			// The indexer creates each map entry in sorted order. If the old list holds the same
			// id twice, the later scores overwrite the earlier ones.
			CSaveFactory2.MapData mdd = sd.Maps[md.mapID];
			mdd.Combo = md.Combo;
			mdd.HighScore = md.HighScore;
			mdd.Prefect = md.Prefect;
			mdd.Good = md.Good;
			mdd.Miss = md.Miss;
		}
		for(int i = 0; i < old.PurchaseRecord.Count; i++){
			CSaveFactory1.PurchaseRecord pr1 = old.PurchaseRecord[i];
			CSaveFactory2.PurchaseRecord pr2 = sd.PlayerInfo.PurchaseRecord.MakeRecord();
			pr2.Content = pr1.Content;
			pr2.Cost = pr1.Cost;
			pr2.Finished = pr1.Finished;
			pr2.ItemSku = pr1.ItemSku;
			pr2.ItemType = pr1.ItemType;
			pr2.OrderID = pr1.OrderID;
			pr2.ShopType = pr1.ShopType;
			pr2.Time = pr1.Time;
			// Add stamps the current ticks on any copied record whose old Time was 0.
			sd.PlayerInfo.PurchaseRecord.Add(pr2);
		}
		sd.sysinfo1 = new SysInfo();
		
		
		return sd;
	}
	
	/// <summary>
	/// Returns the argument cast to this version's SaveData, or null when it is null or of another
	/// type.
	/// </summary>
	public CSaveFactory2.SaveData toSaveClass (CSaveDataBase so){
		if(so == null) return null;
		return so as CSaveFactory2.SaveData;
	}

	/// <summary>
	/// Combines two saves, each possibly null. If one is missing or not a version-2 SaveData, the
	/// other is returned unchanged. Otherwise the result is built on the newer save (sdr), and the
	/// older one (sdc) contributes only where it is better.
	/// </summary>
	public CSaveFactory2.SaveData Merge (CSaveDataBase local, CSaveDataBase before){
		DebugConsole.Log("Merge!");
		CSaveFactory2.SaveData sdX = local as CSaveFactory2.SaveData;
		CSaveFactory2.SaveData sdcp = before as CSaveFactory2.SaveData;
		if(sdX == null)
			return sdcp;
		if(sdcp == null) 
			return sdX;
		CSaveFactory2.SaveData sdr = sdX;
		CSaveFactory2.SaveData sdc = sdcp;
		// The save with the larger SaveTime becomes the base. On a tie, local stays the base.
		if(sdX.SaveTime < sdcp.SaveTime){
			sdr = sdcp;
			sdc = sdX;
		}
		
		// A base that was never stamped (-1) gives way to the other save. For example, local at -1
		// against before at 500 first picks before by time, so this swap does not run.
		if(sdr.SaveTime == -1){
			CSaveFactory2.SaveData swap = sdr;
			sdr = sdc;
			sdc = swap;
		}
		
		// LocalData always comes from the local argument, whichever save ends up as the base.
		sdr.LocalData = sdX.LocalData;
		
		if(string.IsNullOrEmpty(sdr.PlayerInfo.AvatorID))
			sdr.PlayerInfo.AvatorID = sdc.PlayerInfo.AvatorID;			//アバターID

		sdr.PlayerInfo.NonMinusLock = sdr.PlayerInfo.NonMinusLock || sdc.PlayerInfo.NonMinusLock;//以前マイナスだったか

		// A higher rank wins together with its experience. At equal rank, only the larger
		// experience is taken. For example, rank 3 with 10 exp against rank 2 with 900 exp keeps
		// rank 3 and 10 exp.
		if(sdc.PlayerInfo.Rank > sdr.PlayerInfo.Rank){						//エクスプ、ランク
			sdr.PlayerInfo.Rank = sdc.PlayerInfo.Rank;
			sdr.PlayerInfo.Experience = sdc.PlayerInfo.Experience;		//経験値
		} else if(sdc.PlayerInfo.Rank == sdr.PlayerInfo.Rank &&
			sdc.PlayerInfo.Experience > sdr.PlayerInfo.Experience){
			sdr.PlayerInfo.Experience = sdc.PlayerInfo.Experience;		//経験値
		}

		// The double-EXP state moves as a pair from whichever save has the later acquisition time,
		// so the time left is never mixed between saves.
		if(sdc.PlayerInfo.LastDoubleEXPTime > sdr.PlayerInfo.LastDoubleEXPTime){//ダブルエクスプ
			sdr.PlayerInfo.DoubleExpTimeLeft = sdc.PlayerInfo.DoubleExpTimeLeft;			//ダブルエクスプ残り時間
			sdr.PlayerInfo.LastDoubleEXPTime = sdc.PlayerInfo.LastDoubleEXPTime;			//最終取得時刻
		}
		
		// Every map from the older save is added to the base through the indexer. Combo is
		// maximised on its own, while the judgments and modifiers move only with a better high
		// score, so they always describe the same play.
		foreach(CSaveFactory2.MapData md in sdc.Maps.maps){
			CSaveFactory2.MapData rmd = sdr.Maps[md.mapID];
			if(md.Combo > rmd.Combo)//User Combo
				rmd.Combo = md.Combo;
			if(md.HighScore > rmd.HighScore){
				rmd.HighScore = md.HighScore;
				rmd.Prefect = md.Prefect;
				rmd.Good = md.Good;
				rmd.Miss = md.Miss;			
				rmd.ModHighScore = md.ModHighScore;
			}
		}
		
		if(sdc.PlayerInfo.NonMinusLock)
			sdr.PlayerInfo.NonMinusLock = true;
		
		//購入履歴 マージ
		CSaveFactory2.PurchaseRecordList prlist = new CSaveFactory2.PurchaseRecordList();
		// The base's records go in first, then the older save's, and RecordEquals drops repeats.
		// When two saves share a purchase, the base's copy is the one kept.
		foreach(CSaveFactory2.PurchaseRecord rcd in sdr.PlayerInfo.PurchaseRecord.records){
			bool f = false;
			
			foreach(CSaveFactory2.PurchaseRecord crcd in prlist.records){
				if(rcd.RecordEquals(crcd)){
					f = true;
					break;
				}
			}
			if(!f)prlist.Add(rcd);
		}
		foreach(CSaveFactory2.PurchaseRecord rcd in sdc.PlayerInfo.PurchaseRecord.records){
			bool f = false;
			foreach(CSaveFactory2.PurchaseRecord crcd in prlist.records){
				if(rcd.RecordEquals(crcd)){
					f = true;
					break;
				}
			}
			if(!f) {
				prlist.Add(rcd);
			}
		}
		
		sdr.PlayerInfo.PurchaseRecord = prlist;
		
		// Bits, FullVersion and the inventory are reset here and rebuilt only from finished
		// records. Anything a save held that has no matching ledger entry is dropped.
		int BitsBalance = sdr.PlayerInfo.Bits;
		sdr.PlayerInfo.Bits = 0;
		sdr.PlayerInfo.FullVersion = sdr.PlayerInfo.FREE;
		
		sdr.PlayerInfo.inventroy.list.Clear();
		
		foreach(CSaveFactory2.PurchaseRecord rcd in prlist.records){
			if(rcd.Finished){
				switch(rcd.ItemType){
				// A Bits pack adds its Content parsed as an integer. For example, records "500"
				// and "200" give 700 before any costs are taken off. Content that doesn't parse
				// adds nothing.
				case EShopItemType.BITS://Ready			//ビットパック
					int iCount = -1;
					bool result = int.TryParse(rcd.Content, out iCount);
					if(result){
						sdr.PlayerInfo.Bits = sdr.PlayerInfo.Bits + iCount;
						DebugConsole.Log(" " + sdr.PlayerInfo.Bits + " Merged:" + rcd.ItemSku + " " + rcd.OrderID);
					}
					break;
				case EShopItemType.PACKAGE://OK		パックアイテム購入
					sdr.PlayerInfo.setPackageOwned(rcd.Content, true);
					break;
				case EShopItemType.PREMIUM:				//課金部分「有料楽曲全開放」購入 OK
					// Premium bought with Bits is charged only once: a second such record finds
					// the flag already FULL and costs nothing. For example, 700 minus a cost of
					// 300 leaves 400.
					if(rcd.ShopType == EShopType.BITS){
						if(sdr.PlayerInfo.FullVersion != sdr.PlayerInfo.FULL){
							sdr.PlayerInfo.Bits = sdr.PlayerInfo.Bits - rcd.Cost;
							sdr.PlayerInfo.FullVersion = sdr.PlayerInfo.FULL;
						}
					} else if (rcd.ShopType == EShopType.VER1 || rcd.ShopType == EShopType.CODE) {
						if (sdr.PlayerInfo.FullVersion != sdr.PlayerInfo.FULL) {
							sdr.PlayerInfo.FullVersion = sdr.PlayerInfo.FULL;
						}
					}
				break;
				case EShopItemType.DOUBLE_EXP:				//ダブルエクスプ購入OK
					if(rcd.ShopType == EShopType.BITS)	{
						sdr.PlayerInfo.Bits = sdr.PlayerInfo.Bits - rcd.Cost;
					}
				break;
				// Frags is not reset above, so FRAG-shop item costs are subtracted from the value
				// the base save already holds.
				case EShopItemType.ITEM:
                    sdr.PlayerInfo.setItemOwned(rcd.Content, true);
					if(rcd.ShopType == EShopType.BITS){
						sdr.PlayerInfo.Bits = sdr.PlayerInfo.Bits - rcd.Cost;
					} else if(rcd.ShopType == EShopType.FRAG){
						sdr.PlayerInfo.Frags = sdr.PlayerInfo.Frags - rcd.Cost;
					}
				break;
				default:break;
				}
			}
		}
		// The first time the rebuilt balance goes below zero, the lock is set and a finished
		// CODE/BITS record with sku "NML" and content "300" is added, worth 300. For example, -50
		// becomes 250. On later merges that record is rebuilt like any Bits pack, and the lock
		// stops it from being granted a second time.
		if(sdr.PlayerInfo.Bits < 0 && !sdr.PlayerInfo.NonMinusLock) {
			sdr.PlayerInfo.NonMinusLock = true;
			PurchaseRecord pnml = sdr.PlayerInfo.PurchaseRecord.MakeRecord();
			pnml.ShopType = EShopType.CODE;
			pnml.ItemType = EShopItemType.BITS;
			pnml.ItemSku = "NML";
			pnml.Content = 300.ToString();
			pnml.Finished = true;
			
			bool f = false;
			foreach(CSaveFactory2.PurchaseRecord rcd in sdr.PlayerInfo.PurchaseRecord.records){
				if( rcd.RecordEquals(pnml) ){
					f = true;
					break;
				}
			}
			if(!f){
				sdr.PlayerInfo.PurchaseRecord.Add(pnml);
				sdr.PlayerInfo.Bits += 300;
			}
		}

        DebugConsole.Log("Merge Complete");
		return sdr;
	}
	
	/// <summary>
	/// Re-derives a loaded save by merging it with a fresh Create(). When sd's SaveTime is earlier
	/// than the current ticks, the fresh object becomes the base: sd's progress, maps, LocalData
	/// and ledger move into it, and the balances are rebuilt from the ledger.
	/// </summary>
	public CSaveFactory2.SaveData SaveCheck(CSaveFactory2.SaveData sd){
		if(sd != null){
			int BitsBalance = sd.PlayerInfo.Bits;
			sd = Merge(sd, Create() );
			if(sd.PlayerInfo.Bits < 0 && !sd.PlayerInfo.NonMinusLock) {
				sd.PlayerInfo.NonMinusLock = true;
				PurchaseRecord pnml = sd.PlayerInfo.PurchaseRecord.MakeRecord();
				pnml.ShopType = EShopType.CODE;
				pnml.ItemType = EShopItemType.BITS;
				pnml.ItemSku = "NML";
				pnml.Content = 300.ToString();
				pnml.Finished = true;
				
				bool f = false;
				foreach(CSaveFactory2.PurchaseRecord rcd in sd.PlayerInfo.PurchaseRecord.records){
					if( rcd.RecordEquals(pnml) ){
						f = true;
						break;
					}
				}
				if(!f){
					sd.PlayerInfo.PurchaseRecord.Add(pnml);
					sd.PlayerInfo.Bits += 300;
				}
			}
		}
		return sd;
	}
	
    /// <summary>
    /// Parses text written by toString: a numeric version, "###", then the encrypted XML. The input
    /// must not be null. Returns null on a decrypt failure, an XML parse failure or a newer
    /// version. Text without exactly two parts or without a numeric prefix is passed to
    /// CSaveFactory1.
    /// </summary>
    public CSaveFactory2.SaveData FromString (string encryptedXML)	{
		string[] parts = encryptedXML.Split(new string[]{"###"}, StringSplitOptions.None);
        if(parts.Length > 0){
			int ver;
			// int.TryParse accepts the zero-padded prefix from toString, so "002" gives 2 and
			// matches VersionCode.
			if(parts.Length == 2 && int.TryParse(parts[0],out ver)){
				if( ver == VersionCode){
				
					string decXML = CSaveEncode.Decrypt(
						parts[1], 
						CSingletonGlobal<CSaveDep2>.Instance.B, 
						CSingletonGlobal<CSaveDep2>.Instance.A, 
						CSingletonGlobal<CSaveDep2>.Instance.C);
					if(decXML == null) {
						return null;
					} else {
						XmlSerializer serializer = new XmlSerializer(typeof(CSaveFactory2.SaveData));
						CSaveFactory2.SaveData sd = null;
						using (TextReader reader = new StringReader (decXML)){
							try{
								XmlReaderSettings settings = new XmlReaderSettings();
								// DTDs are rejected and no external resources are resolved, so the
								// parse uses only the decrypted text.
								settings.ProhibitDtd = true;
								settings.XmlResolver = null;
								using (XmlReader xmlReader = XmlReader.Create(reader, settings)){
									sd = (CSaveFactory2.SaveData)serializer.Deserialize (xmlReader);
								}
							}catch(Exception){
								return null;
								
							}
						}
						// sysinfo1 is replaced with the current device's details after every load.
						sd.sysinfo1 = new SysInfo();
						
						// Loaded data is always passed through SaveCheck, so balances and
						// inventory are rebuilt from the ledger before the caller sees them.
						sd = SaveCheck(sd);

						return sd;
					}
				}else if(ver > VersionCode){
					return null;
				}else{
					// Lower versions are read by the version-1 factory from the full original
					// string, then converted by upgrade.
					CSaveFactory1.SaveData csd = new CSaveFactory1().FromString(encryptedXML);
					if(csd != null){
						CSaveFactory2.SaveData sd = upgrade(csd);
						SaveCheck(sd);
						return sd;
					}
				}
			}else{
				CSaveFactory1.SaveData csd = new CSaveFactory1().FromString(encryptedXML);
				if(csd != null){
					CSaveFactory2.SaveData sd = upgrade(csd);
					SaveCheck(sd);
				return sd;
				}

			}
		}
		
		return null;
	}
		
	/// <summary>
	/// Stamps obj with the current UTC ticks before serializing, so the caller's object is changed.
	/// Output has the form "002###" followed by the encrypted XML, the format FromString expects.
	/// </summary>
	public string toString (CSaveFactory2.SaveData obj){
		obj.SaveTime = System.DateTime.UtcNow.Ticks;
		
		XmlSerializer serializer = new XmlSerializer(typeof(CSaveFactory2.SaveData));
		string plainXml = string.Empty;
		using(StringWriter writer = new StringWriter()) {
			serializer.Serialize(writer, obj);
			plainXml = writer.ToString();
		}
		// The "000" format pads the version to three digits, so version 2 is written as "002".
		string result = string.Format("{0:000}###",VersionCode) + 
			CSaveEncode.Encrypt(
				plainXml, 
			CSingletonGlobal<CSaveDep2>.Instance.B, 
			CSingletonGlobal<CSaveDep2>.Instance.A,
			CSingletonGlobal<CSaveDep2>.Instance.C);
		
		return result;
	}
	
}
