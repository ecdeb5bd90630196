/*
 * Defines the game's save data and converts it to and from an encrypted string. SaveData holds
 * settings, per-map records and player info. toString serializes it to XML with XmlSerializer,
 * then calls CSaveEncode.Encrypt with keys from the CSaveDep0 singleton; FromString reverses both
 * steps. Counters such as experience, rank, scores and combos live in public fields only in
 * XOR-masked form, and XmlIgnore properties unmask them on read and mask them on write, so the XML
 * never carries the plain numbers.
 */
#pragma warning disable 0219

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class CSaveFactory0 : CSaveFactory<CSaveFactory0.SaveData> {

    /// <summary>
    /// XOR keys shared by the masked properties; changing any of them makes every value already
    /// saved decode to a different number.
    /// </summary>
    protected const int _LOCKNA = -256891024;
    protected const int _LOCKNB = -254569124;
    protected const int _LOCKNC = 155545654;
    /// <summary>
    /// 64-bit key used only by the two long double-experience fields.
    /// </summary>
    protected const long _LOCKNL = -1221172036004775807;

    /// <summary>
    /// Fixed values exposed through the FULL and FREE properties for comparison with FullVersion; a
    /// new PlayerInfo starts at FREE.
    /// </summary>
    protected const int _FULL = 5492;
    protected const int _FREE = -1245;

    /// <summary>
    /// The root element is named SaveData whatever the type is called.
    /// </summary>
    [XmlRootAttribute("SaveData")]
    public class SaveData : CSaveDataBase {
        public int Version;
        public MapList Maps = new MapList();
        public PlayerSetting Setting = new PlayerSetting();
        /// <summary>
        /// PlayerInfo is written as a short PI element instead of one named after the field.
        /// </summary>
        [XmlElement(ElementName = "PI")]
        public PlayerInfo PlayerInfo = new PlayerInfo();
    }

    public class PlayerSetting {
        public float Calibration = 0f;
        public bool EnableBGA = true;
        public bool EnableEffect = true;
        public bool AutoLoginGPG = true;
        public bool SynSave = false;
        public bool AvatorOpen = true;
        public float AvatorX = -672f;
        public float AvatorY = 204.4f;
        public ELanguage Language;
        public bool HideNav = false;
    }

    /// <summary>
    /// Only the _not fields are serialized. Each holds value XOR key, and XOR with the same key
    /// undoes itself, so each property getter returns exactly what its setter was given.
    /// </summary>
    public class PlayerInfo {
        //全部加密
        [XmlElement("E")]
        public int _notExp;
        [XmlElement("F")]
        public int _notFullVersion;
        [XmlElement("R")]
        public int _notRank;
        [XmlElement("B")]
        public int _notBits;
        [XmlElement("P0")]
        public int _notPackageMask0;
        [XmlElement("DTL")]
        public long _notDoubleEXPTimeLeft;
        [XmlElement("LDTC")]
        public long _notLastDoubleEXPTimeCount;

        /// <summary>
        /// Assigning through the properties matters: a bare field of 0 would read back as the key
        /// itself, e.g. Experience would be 0 ^ _LOCKNA = _LOCKNA. XmlSerializer runs this
        /// constructor and then overwrites the fields with the saved masked values.
        /// </summary>
        public PlayerInfo() {
            Experience = 0;
            Rank = 1;
            FullVersion = FREE;
            Bits = 0;
            PackageMask0 = 0;
            DoubleExpTimeLeft = 0;
            LastDoubleEXPTime = 0;
        }

        //--------以下包含加解密值--------
        [XmlIgnore]
        public Int32 Experience {
            get { return _notExp ^ _LOCKNA; }
            set { _notExp = value ^ _LOCKNA; }
        }

        [XmlIgnore]
        public Int32 FULL {
            get { return _FULL; }
        }

        [XmlIgnore]
        public Int32 FREE {
            get { return _FREE; }
        }

        [XmlIgnore]
        public Int32 Rank {
            get { return _notRank ^ _LOCKNC; }
            set { _notRank = value ^ _LOCKNC; }
        }

        [XmlIgnore]
        public Int32 FullVersion {
            get { return _notFullVersion ^ _LOCKNB; }
            set { _notFullVersion = value ^ _LOCKNB; }
        }

        [XmlIgnore]
        public Int32 Bits {
            get { return _notBits ^ _LOCKNC; }
            set { _notBits = value ^ _LOCKNC; }
        }

        [XmlIgnore]
        private Int32 PackageMask0 {
            get { return _notPackageMask0 ^ _LOCKNC; }
            set { _notPackageMask0 = value ^ _LOCKNC; }
        }

        [XmlIgnore]
        public Int64 DoubleExpTimeLeft {
            get { return _notDoubleEXPTimeLeft ^ _LOCKNL; }
            set { _notDoubleEXPTimeLeft = value ^ _LOCKNL; }
        }

        [XmlIgnore]
        public Int64 LastDoubleEXPTime {
            get { return _notLastDoubleEXPTimeCount ^ _LOCKNL; }
            set { _notLastDoubleEXPTimeCount = value ^ _LOCKNL; }
        }

        /// <summary>
        /// A package counts as owned only if every bit of its mask is set. With packageMask 0b0110
        /// and PackageMask0 0b0100, the AND gives 0b0100, which is not equal, so the result is
        /// false. Unknown names and packages whose packageSet is not 0 also yield false.
        /// </summary>
        public bool isPackageOwned(string packName) {
            CGameSetting.SongPackageInfo curPack = CGameSetting.getPackageMap(packName);
            if (curPack != null) {
                if (curPack.packageSet == 0) {
                    return (PackageMask0 & curPack.packageMask) == curPack.packageMask;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets or clears only this package's bits in PackageMask0, leaving other packages' bits
        /// untouched; unknown names and sets other than 0 change nothing.
        /// </summary>
        public void setPackageOwned(string packName, bool purchased) {
            CGameSetting.SongPackageInfo curPack = CGameSetting.getPackageMap(packName);
            if (curPack != null && curPack.packageSet == 0) {
                PackageMask0 = purchased ? PackageMask0 | curPack.packageMask : PackageMask0 & ~curPack.packageMask;
            }
        }
    }

    /// <summary>
    /// Flags are written as XML attributes with the given names; EnableAnim has no attribute and is
    /// written as a child element.
    /// </summary>
    public class MapMod {
        [XmlAttribute("lAuto")]
        public bool LAuto = false;
        [XmlAttribute("rAuto")]
        public bool RAuto = false;
        [XmlAttribute("pAuto")]
        public bool PAuto = false;
        [XmlAttribute("easy")]
        public bool Easy = false;
        [XmlAttribute("mirror")]
        public bool Mirror = false;
        [XmlAttribute("bleed")]
        public bool Bleed = false;
        [XmlAttribute("sp")]
        public float speed = 0.8f;
        [XmlAttribute("narrowPercent")]
        public int Narrow = 100;
        public bool EnableAnim = true;
    }

    /// <summary>
    /// One record per map, keyed by mapID; score and combo are masked with different keys.
    /// </summary>
    public class MapData {

        [XmlAttribute("ID")]
        public string mapID = String.Empty;
        [XmlElement("S")]
        public int _notHighScore;
        [XmlElement("C")]
        public int _notCombo;

        [XmlElement("M")]
        public MapMod _notMod = new MapMod();

        public MapData() {
            HighScore = 0;
            Combo = 0;
        }

        [XmlIgnore]
        public MapMod mod {
            // Recreates defaults when the field is null, for instance after mod was set to null,
            // so callers never receive null.
            get { if (_notMod == null)
                    _notMod = new MapMod();
                return _notMod; }
            set { _notMod = value; }
        }

        [XmlIgnore]
        public Int32 HighScore {
            get { return _notHighScore ^ _LOCKNB; }
            set { _notHighScore = value ^ _LOCKNB; }
        }

        [XmlIgnore]
        public Int32 Combo {
            get { return _notCombo ^ _LOCKNA; }
            set { _notCombo = value ^ _LOCKNA; }
        }
    }

    public class MapList {

        /// <summary>
        /// Each entry is written as a repeated Map element directly inside the list's element.
        /// </summary>
        [XmlElement("Map", typeof(MapData))]
        public List<MapData> maps = new List<MapData>();

        public MapList() {
        }

        public int Count {
            get {
                return maps.Count;
            }
        }

        /// <summary>
        /// Plain positional access; an index outside 0..Count-1 throws as List does.
        /// </summary>
        public MapData this[int index] {
            get {
                return maps[index];
            }
        }

        /// <summary>
        /// Linear search that returns the first match. On a miss it appends a new zeroed record, so
        /// reading an unknown ID grows the list.
        /// </summary>
        public MapData this[string id] {
            get {
                foreach (MapData m in maps)
                    if (m.mapID == id) return m;

                return Add(id);
            }
        }


        /// <summary>
        /// 增加 集
        /// </summary>
        /// <param name="ID"></param>
        public MapData Add(string ID) {
            MapData newMap = new MapData();
            newMap.mapID = ID;
            // No check for an existing ID is made, so direct calls can add duplicates; the string
            // indexer only ever reaches the first of them.
            maps.Add(newMap);
            return newMap;
        }
    }

    /// <summary>
    /// Always 0 here.
    /// </summary>
    public int VersionCode {
        get {
            return 0;
        }
    }

    /// <summary>
    /// Starts from the field defaults, then replaces the Calibration default of 0 with -0.16.
    /// </summary>
    public SaveData Create() {
        SaveData result = new SaveData();
        result.Setting.Calibration = -0.16f;
        return result;
    }

    /// <summary>
    /// Returns a cast to SaveData, or null when a is some other CSaveDataBase type.
    /// </summary>
    public SaveData Merge(CSaveDataBase a, CSaveDataBase b) {
        return a as SaveData;
    }

    public SaveData toSaveClass(CSaveDataBase a) {
        if (a == null) return null;

        return a as SaveData;
    }

    /// <summary>
    /// Null from Decrypt or any deserialization exception yields null rather than throwing, so
    /// callers must treat null as an unreadable save.
    /// </summary>
    public SaveData FromString(string encryptedXML) {
        string plainXML = CSaveEncode.Decrypt(encryptedXML, CSingletonGlobal<CSaveDep0>.Instance.PasswordHash,
            CSingletonGlobal<CSaveDep0>.Instance.SaltKey,
            CSingletonGlobal<CSaveDep0>.Instance.VIKey);

        if (plainXML == null)
            return null;

        SaveData result = null;
        XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
        using (StringReader reader = new StringReader(plainXML)) {
            try {
                result = (SaveData)serializer.Deserialize(reader);
            } catch (Exception) {
                return null;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the data unchanged.
    /// </summary>
    public SaveData SaveCheck(SaveData sd) {
        return sd;
    }

    /// <summary>
    /// Serialization errors are not caught here. The XML is encrypted with the same three keys
    /// FromString decrypts with.
    /// </summary>
    public string toString(SaveData obj) {
        XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
        string plainXml = string.Empty;
        using (StringWriter textWriter = new StringWriter()) {
            serializer.Serialize(textWriter, obj);
            plainXml = textWriter.ToString();
        }
        string encryptedXml = CSaveEncode.Encrypt(plainXml, CSingletonGlobal<CSaveDep0>.Instance.PasswordHash,
            CSingletonGlobal<CSaveDep0>.Instance.SaltKey,
            CSingletonGlobal<CSaveDep0>.Instance.VIKey);
        return encryptedXml;
    }
}
