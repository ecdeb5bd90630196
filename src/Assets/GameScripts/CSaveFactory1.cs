/*
 * Builds, upgrades, merges, checks and (de)serializes version-1 save data for the game. On load,
 * FromString splits the versioned text, decrypts and XML-deserializes it, or hands older text to
 * CSaveFactory0 and converts it with upgrade; either path then goes through SaveCheck, which calls
 * Merge. Merge rebuilds Bits, premium status and package ownership by replaying the deduplicated
 * purchase records. toString stamps the save time, serializes, encrypts and prefixes the version.
 * Most numeric player and map values are kept XOR-masked with keys from the CSaveDep1 singleton,
 * so every read and write goes through masking properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class CSaveFactory1
  : CSaveFactory<CSaveFactory1.SaveData>
{
  public CSaveFactory1()
  {
  }

  /// <summary>
  /// Written by toString as a zero-padded three-digit prefix and compared in FromString to decide
  /// whether text is in this format.
  /// </summary>
  public int VersionCode
  {
    get
    {
      return 1;
    }
  }

  /// <summary>
  /// Returns a fresh save with default settings, device info in both SysInfo slots, no account id
  /// and SaveTime set to the current UTC ticks. Merge uses SaveTime to decide which save is newer.
  /// </summary>
  public CSaveFactory1.SaveData Create()
  {
    CSaveFactory1.SaveData saveData = new CSaveFactory1.SaveData();
    saveData.Setting.Calibration = -0.09f;
    saveData.sysinfo0 = new CSaveFactory1.SysInfo();
    saveData.sysinfo1 = new CSaveFactory1.SysInfo();
    saveData.AC_ID = saveData.NO_AC;
    saveData.SaveTime = DateTime.UtcNow.Ticks;
    return saveData;
  }

  /// <summary>
  /// Converts a version-0 save by copying player, setting and map fields onto a fresh save. It then
  /// adds VER1 purchase records for Bits, owned packages and premium, so a later Merge replay of
  /// those records rebuilds the same values.
  /// </summary>
  private CSaveFactory1.SaveData upgrade(CSaveFactory0.SaveData old)
  {
    CSaveFactory1.SaveData saveData = this.Create();
    saveData.PlayerInfo.Bits = old.PlayerInfo.Bits;
    saveData.PlayerInfo.DoubleExpTimeLeft = old.PlayerInfo.DoubleExpTimeLeft;
    saveData.PlayerInfo.Experience = old.PlayerInfo.Experience;
    // FullVersion is copied only when the old value equals the old FULL or FREE constant. Any
    // other value keeps FREE, which the PlayerInfo constructor set.
    if (old.PlayerInfo.FullVersion == old.PlayerInfo.FULL)
      saveData.PlayerInfo.FullVersion = saveData.PlayerInfo.FULL;
    if (old.PlayerInfo.FullVersion == old.PlayerInfo.FREE)
      saveData.PlayerInfo.FullVersion = saveData.PlayerInfo.FREE;
    // Only these two package names are carried over; setPackageOwned ignores names whose package
    // map is missing or not in set 0.
    foreach (string key in new string[2]{ "Package1", "Phase1Share" })
      saveData.PlayerInfo.setPackageOwned(key, old.PlayerInfo.isPackageOwned(key));
    // The old value is shifted down by a fixed 28800 rather than copied as is.
    saveData.PlayerInfo.LastDoubleEXPTime = old.PlayerInfo.LastDoubleEXPTime - 28800L;
    saveData.PlayerInfo.Rank = old.PlayerInfo.Rank;
    saveData.Setting.AutoLoginGPG = old.Setting.AutoLoginGPG;
    saveData.Setting.AvatorOpen = old.Setting.AvatorOpen;
    saveData.Setting.AvatorX = old.Setting.AvatorX;
    saveData.Setting.AvatorY = old.Setting.AvatorY;
    saveData.Setting.Calibration = old.Setting.Calibration;
    saveData.Setting.EnableBGA = old.Setting.EnableBGA;
    saveData.Setting.EnableEffect = old.Setting.EnableEffect;
    saveData.Setting.HideNav = old.Setting.HideNav;
    saveData.Setting.Language = old.Setting.Language;
    saveData.Setting.AutoSynSave = false;
    // The string indexer creates a missing map entry, so every old map gets an entry before its
    // combo and score are copied.
    foreach (CSaveFactory0.MapData map in old.Maps.maps)
    {
      CSaveFactory1.MapData mapData = saveData.Maps[map.mapID];
      mapData.Combo = map.Combo;
      mapData.HighScore = map.HighScore;
    }
    // A Bits balance becomes one finished VER1 BITS record whose Content is the amount. Merge
    // later parses that back with int.TryParse.
    if (old.PlayerInfo.Bits > 0)
    {
      CSaveFactory1.PurchaseRecord purchaseRecord = saveData.PurchaseRecord.MakeRecord();
      purchaseRecord.ShopType = EShopType.VER1;
      purchaseRecord.ItemType = EShopItemType.BITS;
      purchaseRecord.Content = old.PlayerInfo.Bits.ToString();
      purchaseRecord.Time = DateTime.UtcNow.Ticks;
      purchaseRecord.Finished = true;
      saveData.PurchaseRecord.Add(purchaseRecord);
    }
    if (old.PlayerInfo.isPackageOwned("Package1"))
    {
      CSaveFactory1.PurchaseRecord purchaseRecord = saveData.PurchaseRecord.MakeRecord();
      purchaseRecord.ShopType = EShopType.VER1;
      purchaseRecord.ItemType = EShopItemType.PACKAGE;
      purchaseRecord.Content = "Package1";
      purchaseRecord.ItemSku = "package_1";
      purchaseRecord.Time = DateTime.UtcNow.Ticks;
      purchaseRecord.Finished = true;
      saveData.PurchaseRecord.Add(purchaseRecord);
    }
    if (old.PlayerInfo.isPackageOwned("Phase1Share"))
    {
      CSaveFactory1.PurchaseRecord purchaseRecord = saveData.PurchaseRecord.MakeRecord();
      purchaseRecord.ShopType = EShopType.VER1;
      purchaseRecord.ItemType = EShopItemType.PACKAGE;
      purchaseRecord.Content = "Phase1Share";
      purchaseRecord.ItemSku = "package_1";
      purchaseRecord.Time = DateTime.UtcNow.Ticks;
      purchaseRecord.Finished = true;
      saveData.PurchaseRecord.Add(purchaseRecord);
    }
    if (old.PlayerInfo.FullVersion == old.PlayerInfo.FULL)
    {
      CSaveFactory1.PurchaseRecord purchaseRecord = saveData.PurchaseRecord.MakeRecord();
      purchaseRecord.ShopType = EShopType.VER1;
      purchaseRecord.ItemType = EShopItemType.PREMIUM;
      purchaseRecord.Time = DateTime.UtcNow.Ticks;
      purchaseRecord.Finished = true;
      saveData.PurchaseRecord.Add(purchaseRecord);
    }
    // sysinfo1 is replaced with a new SysInfo built on the current device, even though Create
    // already set one.
    saveData.sysinfo1 = new CSaveFactory1.SysInfo();
    return saveData;
  }

  /// <summary>
  /// Returns null both for null input and for an object that is not a version-1 SaveData, because
  /// of the as cast.
  /// </summary>
  public CSaveFactory1.SaveData toSaveClass(CSaveDataBase a)
  {
    if (a == null)
      return null;
    return a as CSaveFactory1.SaveData;
  }

  /// <summary>
  /// Merges two saves into one, mutating and returning one of them as the base; the other is only
  /// read. If either cast fails, the other (possibly null) is returned unchanged.
  /// </summary>
  public CSaveFactory1.SaveData Merge(CSaveDataBase a, CSaveDataBase b)
  {
    DebugConsole.Log("Merge!");
    CSaveFactory1.SaveData saveData1 = a as CSaveFactory1.SaveData;
    CSaveFactory1.SaveData saveData2 = b as CSaveFactory1.SaveData;
    if (saveData1 == null)
      return saveData2;
    if (saveData2 == null)
      return saveData1;
    CSaveFactory1.SaveData saveData3 = saveData1;
    CSaveFactory1.SaveData saveData4 = saveData2;
    // The save with the larger SaveTime becomes the base (saveData3); on a tie, a stays the base.
    if (saveData1.SaveTime < saveData2.SaveTime)
    {
      saveData3 = saveData2;
      saveData4 = saveData1;
    }
    // When the chosen base has language en, the roles swap and the other save becomes the base.
    if (saveData3.Setting.Language == ELanguage.en)
    {
      CSaveFactory1.SaveData saveData5 = saveData3;
      saveData3 = saveData4;
      saveData4 = saveData5;
    }
    // The base takes the other save's account id only when it has none itself.
    if (saveData3.AC_ID == saveData3.NO_AC)
      saveData3.AC_ID = saveData4.AC_ID;
    // Higher rank wins together with its experience; on equal rank the larger experience wins.
    // Example: base rank 3 with 50 exp and other rank 3 with 80 exp gives rank 3 with 80 exp.
    if (saveData4.PlayerInfo.Rank > saveData3.PlayerInfo.Rank)
    {
      saveData3.PlayerInfo.Rank = saveData4.PlayerInfo.Rank;
      saveData3.PlayerInfo.Experience = saveData4.PlayerInfo.Experience;
    }
    else if (saveData4.PlayerInfo.Rank == saveData3.PlayerInfo.Rank && saveData4.PlayerInfo.Experience > saveData3.PlayerInfo.Experience)
      saveData3.PlayerInfo.Experience = saveData4.PlayerInfo.Experience;
    // The double-EXP time left is taken as a pair with its timestamp from whichever save has the
    // later LastDoubleEXPTime.
    if (saveData4.PlayerInfo.LastDoubleEXPTime > saveData3.PlayerInfo.LastDoubleEXPTime)
    {
      saveData3.PlayerInfo.DoubleExpTimeLeft = saveData4.PlayerInfo.DoubleExpTimeLeft;
      saveData3.PlayerInfo.LastDoubleEXPTime = saveData4.PlayerInfo.LastDoubleEXPTime;
    }
    // Combo is maxed on its own, while a higher score brings its Prefect, Good and Miss counts
    // along. Maps only the other save has are created in the base by the indexer.
    foreach (CSaveFactory1.MapData map in saveData4.Maps.maps)
    {
      CSaveFactory1.MapData mapData = saveData3.Maps[map.mapID];
      if (map.Combo > mapData.Combo)
        mapData.Combo = map.Combo;
      if (map.HighScore > mapData.HighScore)
      {
        mapData.HighScore = map.HighScore;
        mapData.Prefect = map.Prefect;
        mapData.Good = map.Good;
        mapData.Miss = map.Miss;
      }
    }
    // Package flags are OR-ed from the other save only while CSongPackageList.g_packageList
    // exists; ownership is never cleared here.
    if ((UnityEngine.Object) CSongPackageList.g_packageList != (UnityEngine.Object) null)
    {
      if (saveData4.PlayerInfo.isPackageOwned("Package1"))
        saveData3.PlayerInfo.setPackageOwned("Package1", true);
      if (saveData4.PlayerInfo.isPackageOwned("Phase1Share"))
        saveData3.PlayerInfo.setPackageOwned("Phase1Share", true);
      if (saveData4.PlayerInfo.isPackageOwned("Package2"))
        saveData3.PlayerInfo.setPackageOwned("Package2", true);
      if (saveData4.PlayerInfo.isPackageOwned("Gift0"))
        saveData3.PlayerInfo.setPackageOwned("Gift0", true);
      if (saveData4.PlayerInfo.isPackageOwned("Package3"))
        saveData3.PlayerInfo.setPackageOwned("Package3", true);
      if (saveData4.PlayerInfo.isPackageOwned("Package4"))
        saveData3.PlayerInfo.setPackageOwned("Package4", true);
      if (saveData4.PlayerInfo.isPackageOwned("Gift1"))
        saveData3.PlayerInfo.setPackageOwned("Gift1", true);
      if (saveData4.PlayerInfo.isPackageOwned("Package5"))
        saveData3.PlayerInfo.setPackageOwned("Package5", true);
      if (saveData4.PlayerInfo.isPackageOwned("Package6"))
        saveData3.PlayerInfo.setPackageOwned("Package6", true);
    }
    // NonMinusLock is sticky: once set in either save, it stays set in the result.
    if (saveData4.NonMinusLock)
      saveData3.NonMinusLock = true;
    // Builds the merged record list by keeping the first of any base records that RecordEquals
    // matches, then appending each record of the other save that matches none already kept.
    CSaveFactory1.PurchaseRecordList purchaseRecordList = new CSaveFactory1.PurchaseRecordList();
    foreach (CSaveFactory1.PurchaseRecord purchaseRecord in saveData3.PurchaseRecord.records)
    {
      bool flag = false;
      foreach (CSaveFactory1.PurchaseRecord pr in purchaseRecordList.records)
      {
        if (purchaseRecord.RecordEquals(pr))
        {
          flag = true;
          break;
        }
      }
      if (!flag)
        purchaseRecordList.Add(purchaseRecord);
    }
    foreach (CSaveFactory1.PurchaseRecord pr in saveData4.PurchaseRecord.records)
    {
      bool flag = false;
      using (List<CSaveFactory1.PurchaseRecord>.Enumerator enumerator = purchaseRecordList.records.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          if (pr.RecordEquals(enumerator.Current))
          {
            flag = true;
            break;
          }
        }
      }
      if (!flag)
        purchaseRecordList.Add(pr);
    }
    saveData3.PurchaseRecord = purchaseRecordList;
    // num keeps the base balance before the replay, for the comparison after the loop. Bits and
    // FullVersion are reset so the replay alone decides them; package flags are not reset.
    int num = saveData3.PlayerInfo.Bits;
    saveData3.PlayerInfo.Bits = 0;
    saveData3.PlayerInfo.FullVersion = saveData3.PlayerInfo.FREE;
    using (List<CSaveFactory1.PurchaseRecord>.Enumerator enumerator = purchaseRecordList.records.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CSaveFactory1.PurchaseRecord current = enumerator.Current;
        // Only finished records count, and they are applied in list order.
        if (current.Finished)
        {
          switch (current.ItemType)
          {
            // Content that does not parse as an int is skipped without changing Bits.
            case EShopItemType.BITS:
              int result;
              if (int.TryParse(current.Content, out result))
              {
                CSaveFactory1.PlayerInfo playerInfo = saveData3.PlayerInfo;
                playerInfo.Bits = playerInfo.Bits + result;
                DebugConsole.Log(" " + saveData3.PlayerInfo.Bits.ToString() + " Merged:" + current.ItemSku + " " + current.OrderID);
                continue;
              }
              continue;
            case EShopItemType.PACKAGE:
              saveData3.PlayerInfo.setPackageOwned(current.Content, true);
              continue;
            // A premium bought with Bits deducts Cost only while not yet FULL, so a second such
            // record costs nothing. Premium from VER1 or CODE grants FULL at no cost; premium from
            // other shop types does not change FullVersion here.
            case EShopItemType.PREMIUM:
              if (current.ShopType == EShopType.BITS)
              {
                if (saveData3.PlayerInfo.FullVersion != saveData3.PlayerInfo.FULL)
                {
                  CSaveFactory1.PlayerInfo playerInfo = saveData3.PlayerInfo;
                  playerInfo.Bits = playerInfo.Bits - current.Cost;
                  saveData3.PlayerInfo.FullVersion = saveData3.PlayerInfo.FULL;
                  continue;
                }
                continue;
              }
              else
              {
                if (current.ShopType == EShopType.VER1 || current.ShopType == EShopType.CODE)
                  saveData3.PlayerInfo.FullVersion = saveData3.PlayerInfo.FULL;
                continue;
              }
            // DOUBLE_EXP records only deduct Cost when bought with Bits; the double-EXP timers are
            // not touched here.
            case EShopItemType.DOUBLE_EXP:
              if (current.ShopType == EShopType.BITS)
              {
                CSaveFactory1.PlayerInfo playerInfo = saveData3.PlayerInfo;
                playerInfo.Bits = playerInfo.Bits - current.Cost;
                continue;
              }
              continue;
            default:
              continue;
          }
        }
      }
    }
    // If the replay left fewer Bits than the base had, a lock and a one-time CODE grant of 300 are
    // added. Example: records BITS "500" and a Bits-shop premium costing 300 give 200; a base
    // balance of 250 triggers the grant, ending at 500.
    if (saveData3.PlayerInfo.Bits < num && !saveData3.NonMinusLock)
    {
      saveData3.NonMinusLock = true;
      CSaveFactory1.PurchaseRecord purchaseRecord = saveData3.PurchaseRecord.MakeRecord();
      purchaseRecord.ShopType = EShopType.CODE;
      purchaseRecord.ItemType = EShopItemType.BITS;
      purchaseRecord.ItemSku = "NML";
      purchaseRecord.Content = 300.ToString();
      purchaseRecord.Finished = true;
      // The grant record matches any existing CODE BITS record with SKU "NML", so the 300 is added
      // at most once per record list. The lock is set even when no grant is added.
      bool flag = false;
      using (List<CSaveFactory1.PurchaseRecord>.Enumerator enumerator = saveData3.PurchaseRecord.records.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          if (enumerator.Current.RecordEquals(purchaseRecord))
          {
            flag = true;
            break;
          }
        }
      }
      if (!flag)
      {
        saveData3.PurchaseRecord.Add(purchaseRecord);
        CSaveFactory1.PlayerInfo playerInfo = saveData3.PlayerInfo;
        playerInfo.Bits = playerInfo.Bits + 300;
      }
    }
    DebugConsole.Log("Merge Complete");
    return saveData3;
  }

  /// <summary>
  /// Normalizes a save by merging it with a fresh Create() result, which recomputes Bits, premium
  /// and packages from the purchase records. A null save is returned as null.
  /// </summary>
  public CSaveFactory1.SaveData SaveCheck(CSaveFactory1.SaveData sd)
  {
    if (sd != null)
    {
      int num1 = sd.PlayerInfo.Bits;
      CSaveFactory1.SaveData saveFactory1 = this.Merge((CSaveDataBase) sd, (CSaveDataBase) this.Create());
      // Merge's own guard compares against its base save, which may be the fresh save with zero
      // Bits. This repeats the guard against the incoming save's original balance.
      if (saveFactory1.PlayerInfo.Bits < num1 && !saveFactory1.NonMinusLock)
      {
        saveFactory1.NonMinusLock = true;
        CSaveFactory1.PurchaseRecord purchaseRecord = saveFactory1.PurchaseRecord.MakeRecord();
        purchaseRecord.ShopType = EShopType.CODE;
        purchaseRecord.ItemType = EShopItemType.BITS;
        purchaseRecord.ItemSku = "NML";
        purchaseRecord.Content = 300.ToString();
        purchaseRecord.Finished = true;
        bool flag = false;
        foreach (CSaveFactory1.PurchaseRecord pr in saveFactory1.PurchaseRecord.records)
        {
          if (pr.RecordEquals(purchaseRecord))
          {
            flag = true;
            break;
          }
        }
        if (!flag)
        {
          saveFactory1.PurchaseRecord.Add(purchaseRecord);
          CSaveFactory1.PlayerInfo playerInfo = saveFactory1.PlayerInfo;
          playerInfo.Bits = playerInfo.Bits + 300;
        }
      }
      return saveFactory1;
    }
    return sd;
  }

  /// <summary>
  /// Parses text in the form "version###ciphertext". Returns null on a failed decrypt, a
  /// deserialize exception, a newer version, or text that neither this format nor CSaveFactory0
  /// accepts.
  /// </summary>
  public CSaveFactory1.SaveData FromString(string encryptedXML)
  {
    string[] parts = encryptedXML.Split(new string[1]{ "###" }, StringSplitOptions.None);
    if (parts.Length > 0)
    {
      int version = 0;
      // Only exactly two parts with a numeric prefix take the current-format path. Example:
      // "001###..." parses to 1, which equals VersionCode.
      if (parts.Length == 2 && int.TryParse(parts[0], out version))
      {
        if (version == this.VersionCode)
        {
          // Decryption uses the B, A and C members of the CSaveDep1 singleton, the same ones
          // toString passes to Encrypt.
          string plainXml = CSaveEncode.Decrypt(parts[1], CSingletonGlobal<CSaveDep1>.Instance.B, CSingletonGlobal<CSaveDep1>.Instance.A, CSingletonGlobal<CSaveDep1>.Instance.C);
          if (plainXml == null)
            return null;
          CSaveFactory1.SaveData source = null;
          XmlSerializer xmlSerializer = new XmlSerializer(typeof (CSaveFactory1.SaveData));
          using (StringReader stringReader = new StringReader(plainXml))
          {
            try
            {
              XmlReaderSettings readerSettings = new XmlReaderSettings();
              // A null XmlResolver stops the reader from resolving external resources referenced
              // by the document.
              readerSettings.XmlResolver = null;
              using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
                source = xmlSerializer.Deserialize(xmlReader) as CSaveFactory1.SaveData;
            }
            catch (Exception)
            {
              return null;
            }
          }
          // The loaded save's sysinfo1 is replaced with info from the current device before the
          // check.
          source.sysinfo1 = new CSaveFactory1.SysInfo();
          return this.SaveCheck(source);
        }
        // Versions above VersionCode are rejected. A lower two-part version falls out of this
        // branch to the final null.
        if (version > this.VersionCode)
          return null;
      }
      else
      {
        // Text without the two-part prefix is handed whole to the version-0 factory and upgraded
        // if it loads.
        CSaveFactory0.SaveData saveData = new CSaveFactory0().FromString(encryptedXML);
        if (saveData != null)
        {
          CSaveFactory1.SaveData sd = this.upgrade(saveData);
          this.SaveCheck(sd);
          return sd;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Mutates obj by stamping SaveTime with the current UTC ticks before serializing, so the written
  /// save counts as the newest in a later Merge.
  /// </summary>
  public string toString(CSaveFactory1.SaveData obj)
  {
    obj.SaveTime = DateTime.UtcNow.Ticks;
    XmlSerializer xmlSerializer = new XmlSerializer(typeof (CSaveFactory1.SaveData));
    string plainXml = string.Empty;
    StringWriter stringWriter = new StringWriter();
    try
    {
      xmlSerializer.Serialize(stringWriter, obj);
      plainXml = stringWriter.ToString();
    }
    finally
    {
      if (stringWriter != null)
        stringWriter.Dispose();
    }
    // The prefix is VersionCode padded to three digits, for example "001###", followed by the
    // encrypted XML; FromString splits on the same "###".
    return string.Format("{0:000}###", this.VersionCode) + CSaveEncode.Encrypt(plainXml, CSingletonGlobal<CSaveDep1>.Instance.B, CSingletonGlobal<CSaveDep1>.Instance.A, CSingletonGlobal<CSaveDep1>.Instance.C);
  }

  /// <summary>
  /// Root of the serialized save. The short element names set by attributes are part of the file
  /// format, so renaming them breaks reading existing saves.
  /// </summary>
  [XmlRoot("SaveData")]
  public class SaveData : CSaveDataBase
  {
    public CSaveFactory1.MapList Maps = new CSaveFactory1.MapList();
    public CSaveFactory1.PlayerSetting Setting = new CSaveFactory1.PlayerSetting();
    public int Version = 1;
    /// <summary>
    /// Backing field for AC_ID. Only this field is serialized, under the element name AI.
    /// </summary>
    [XmlElement(ElementName = "AI")]
    public string _not_acID = string.Empty;
    [XmlElement(ElementName = "ST")]
    public long SaveTime;
    [XmlElement(ElementName = "PI")]
    public CSaveFactory1.PlayerInfo PlayerInfo = new CSaveFactory1.PlayerInfo();
    [XmlElement(ElementName = "PRL")]
    public CSaveFactory1.PurchaseRecordList PurchaseRecord = new CSaveFactory1.PurchaseRecordList();
    [XmlElement(ElementName = "SI0")]
    public CSaveFactory1.SysInfo sysinfo0;
    [XmlElement(ElementName = "SI1")]
    public CSaveFactory1.SysInfo sysinfo1;
    [XmlElement(ElementName = "IAL")]
    public bool IsAcceptLicence;
    [XmlElement(ElementName = "SUL")]
    public bool ShowUpdatedLog;
    [XmlElement(ElementName = "NML")]
    public bool NonMinusLock;

    /// <summary>
    /// AC_ID starts as NO_AC. XmlSerializer runs this constructor first, so a save without an AI
    /// element keeps NO_AC.
    /// </summary>
    public SaveData()
    {
      this.AC_ID = this.NO_AC;
    }

    [XmlIgnore]
    public string AC_ID
    {
      get
      {
        return this._not_acID;
      }
      set
      {
        this._not_acID = value;
      }
    }

    /// <summary>
    /// The "no account" marker comes from the CSaveDep1 singleton; Merge and Create compare AC_ID
    /// against it.
    /// </summary>
    [XmlIgnore]
    public string NO_AC
    {
      get
      {
        return CSingletonGlobal<CSaveDep1>.Instance._NOAC;
      }
    }
  }

  /// <summary>
  /// Field initializers are the defaults for new saves and for members missing from a loaded XML.
  /// </summary>
  public class PlayerSetting
  {
    public float Calibration;
    public bool AutoLoginGPG = true;
    public bool AutoSynSave;
    public bool AutoSynTipShown;
    public bool AvatorOpen = true;
    public bool EnableBGA = true;
    public bool EnableEffect = true;
    public float AvatorX = -672f;
    public float AvatorY = 204.4f;
    public ELanguage Language;
    public bool HideNav;
  }

  /// <summary>
  /// Records serialize as repeated PRL elements directly inside the list's own PRL element.
  /// </summary>
  public class PurchaseRecordList
  {
    [XmlElement("PRL")]
    public List<CSaveFactory1.PurchaseRecord> records = new List<CSaveFactory1.PurchaseRecord>();

    public int Count
    {
      get
      {
        return this.records.Count;
      }
    }

    public CSaveFactory1.PurchaseRecord this[int index]
    {
      get
      {
        return this.records[index];
      }
    }

    /// <summary>
    /// A record with Time 0 is stamped with the current UTC ticks. This matters for BITS and VER1
    /// records, which RecordEquals compares by Time.
    /// </summary>
    public void Add(CSaveFactory1.PurchaseRecord pr)
    {
      if (pr.Time == 0L)
        pr.Time = DateTime.UtcNow.Ticks;
      this.records.Add(pr);
    }

    /// <summary>
    /// Removes duplicates in place, keeping the first record of each RecordEquals group in its
    /// original order.
    /// </summary>
    public void checkRecordsNoDep()
    {
      CSaveFactory1.PurchaseRecordList purchaseRecordList = new CSaveFactory1.PurchaseRecordList();
      for (int index1 = 0; index1 < this.records.Count; ++index1)
      {
        CSaveFactory1.PurchaseRecord record1 = this.records[index1];
        bool flag = false;
        for (int index2 = 0; index2 < purchaseRecordList.records.Count; ++index2)
        {
          if (record1.RecordEquals(purchaseRecordList.records[index2]))
            flag = true;
        }
        if (!flag)
          purchaseRecordList.records.Add(record1);
      }
      this.records = purchaseRecordList.records;
    }

    public CSaveFactory1.PurchaseRecord MakeRecord()
    {
      return new CSaveFactory1.PurchaseRecord();
    }

    /// <summary>
    /// Returns the first stored record that RecordEquals the argument, or null when none matches.
    /// </summary>
    public CSaveFactory1.PurchaseRecord Contain(CSaveFactory1.PurchaseRecord pr)
    {
      using (List<CSaveFactory1.PurchaseRecord>.Enumerator enumerator = this.records.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CSaveFactory1.PurchaseRecord current = enumerator.Current;
          if (pr.RecordEquals(current))
            return current;
        }
      }
      return (CSaveFactory1.PurchaseRecord) null;
    }
  }

  public class PurchaseRecord
  {
    [XmlAttribute("st")]
    public EShopType ShopType;
    [XmlAttribute("i")]
    public string ItemSku = string.Empty;
    [XmlAttribute("c")]
    public string Content = string.Empty;
    [XmlAttribute("it")]
    public EShopItemType ItemType;
    [XmlAttribute("t")]
    public long Time;
    [XmlAttribute("e")]
    public bool Finished;
    [XmlAttribute("cs")]
    public int Cost;
    [XmlAttribute("or")]
    public string OrderID = string.Empty;

    /// <summary>
    /// Equality needs matching ShopType and ItemType, then a shop-specific key: OrderID for Google
    /// Play and App Store, Time for BITS and VER1, ItemSku for CODE. Other shop types match only
    /// the same instance.
    /// </summary>
    public bool RecordEquals(CSaveFactory1.PurchaseRecord pr)
    {
      if (this == pr)
        return true;
      if (this.ShopType != pr.ShopType || this.ItemType != pr.ItemType)
        return false;
      if ((this.ShopType == EShopType.GOOGLE_PLAY || this.ShopType == EShopType.APP_STORE) && this.OrderID == pr.OrderID)
        return true;
      if (this.ShopType == EShopType.BITS && this.Time == pr.Time)
        return true;
      if (this.ShopType == EShopType.CODE && this.ItemSku == pr.ItemSku)
        return true;
      if (this.ShopType == EShopType.VER1)
      {
        if (this.Time == pr.Time)
          return true;
      }
      return false;
    }
  }

  /// <summary>
  /// The serialized fields hold masked values. Code must use the XmlIgnore properties, which XOR
  /// each value with a singleton key on the way in and out.
  /// </summary>
  public class PlayerInfo
  {
    [XmlElement("E")]
    public int _notExp;
    [XmlElement("F")]
    public int _notFullVersion;
    [XmlElement("R")]
    public int _notRank;
    [XmlElement("Bs")]
    public int _notBits;
    [XmlElement("P0")]
    public int _notPackageMask0;
    [XmlElement("DTL")]
    public long _notDoubleEXPTimeLeft;
    [XmlElement("LDTC")]
    public long _notLastDoubleEXPTimeCount;

    /// <summary>
    /// Runs before XML deserialization too; Rank starts at 1 and FullVersion at FREE.
    /// </summary>
    public PlayerInfo()
    {
      this.Experience = 0;
      this.Rank = 1;
      this.FullVersion = this.FREE;
      this.Bits = 0;
      this.PackageMask0 = 0;
      this.DoubleExpTimeLeft = 0L;
      this.LastDoubleEXPTime = 0L;
    }

    /// <summary>
    /// XOR with the same key reverses itself, so any stored value reads back unchanged: setting 5
    /// stores 5 ^ _A and the getter returns 5. Experience, Bits and PackageMask0 share key _A.
    /// </summary>
    [XmlIgnore]
    public int Experience
    {
      get
      {
        return this._notExp ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
      set
      {
        this._notExp = value ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
    }

    [XmlIgnore]
    public int Rank
    {
      get
      {
        return this._notRank ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
      set
      {
        this._notRank = value ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
    }

    [XmlIgnore]
    public int FullVersion
    {
      get
      {
        return this._notFullVersion ^ CSingletonGlobal<CSaveDep1>.Instance._C;
      }
      set
      {
        this._notFullVersion = value ^ CSingletonGlobal<CSaveDep1>.Instance._C;
      }
    }

    [XmlIgnore]
    public int Bits
    {
      get
      {
        return this._notBits ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
      set
      {
        this._notBits = value ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
    }

    /// <summary>
    /// A bit mask of owned packages from set 0, reachable only through isPackageOwned and
    /// setPackageOwned.
    /// </summary>
    [XmlIgnore]
    private int PackageMask0
    {
      get
      {
        return this._notPackageMask0 ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
      set
      {
        this._notPackageMask0 = value ^ CSingletonGlobal<CSaveDep1>.Instance._A;
      }
    }

    [XmlIgnore]
    public long DoubleExpTimeLeft
    {
      get
      {
        return this._notDoubleEXPTimeLeft ^ CSingletonGlobal<CSaveDep1>.Instance._L;
      }
      set
      {
        this._notDoubleEXPTimeLeft = value ^ CSingletonGlobal<CSaveDep1>.Instance._L;
      }
    }

    [XmlIgnore]
    public long LastDoubleEXPTime
    {
      get
      {
        return this._notLastDoubleEXPTimeCount ^ CSingletonGlobal<CSaveDep1>.Instance._L;
      }
      set
      {
        this._notLastDoubleEXPTimeCount = value ^ CSingletonGlobal<CSaveDep1>.Instance._L;
      }
    }

    /// <summary>
    /// The FULL and FREE constants come from the singleton and are compared against FullVersion,
    /// not stored themselves.
    /// </summary>
    [XmlIgnore]
    public int FULL
    {
      get
      {
        return CSingletonGlobal<CSaveDep1>.Instance._FULL;
      }
    }

    [XmlIgnore]
    public int FREE
    {
      get
      {
        return CSingletonGlobal<CSaveDep1>.Instance._FREE;
      }
    }

    /// <summary>
    /// Ownership requires every bit of the package's mask to be set; packages not in set 0 or
    /// without a map entry always report false.
    /// </summary>
    public bool isPackageOwned(string packName)
    {
      CGameSetting.SongPackageInfo packageMap = CGameSetting.getPackageMap(packName);
      if (packageMap != null && packageMap.packageSet == 0)
        return (this.PackageMask0 & packageMap.packageMask) == packageMap.packageMask;
      return false;
    }

    public void setPackageOwned(string packName, bool purchased)
    {
      CGameSetting.SongPackageInfo packageMap = CGameSetting.getPackageMap(packName);
      if (packageMap == null || packageMap.packageSet != 0)
        return;
      // Purchasing ORs the mask in and unpurchasing clears it. Example: mask 0b0100 on 0b0001
      // gives 0b0101 when purchased, and clearing it gives back 0b0001.
      this.PackageMask0 = !purchased ? this.PackageMask0 & ~packageMap.packageMask : this.PackageMask0 | packageMap.packageMask;
    }
  }

  /// <summary>
  /// Per-map play options serialized as attributes; the initializers are the defaults.
  /// </summary>
  public class MapMod
  {
    [XmlAttribute("sp")]
    public float speed = 0.8f;
    [XmlAttribute("lAuto")]
    public bool LAuto;
    [XmlAttribute("rAuto")]
    public bool RAuto;
    [XmlAttribute("pAuto")]
    public bool PAuto;
    [XmlAttribute("easy")]
    public bool Easy;
    [XmlAttribute("mirror")]
    public bool Mirror;
    [XmlAttribute("bleed")]
    public bool Bleed;
    [XmlAttribute("Accel")]
    public int Accel;
    [XmlAttribute("narrowPercent")]
    public int Narrow = 100;
    /// <summary>
    /// Has no attribute, so it is written as a child element named EnableAnim rather than an
    /// attribute.
    /// </summary>
    public bool EnableAnim = true;
  }

  /// <summary>
  /// Score fields are masked like PlayerInfo: Combo uses key _C, and the others use _B.
  /// </summary>
  public class MapData
  {
    [XmlAttribute("ID")]
    public string mapID = string.Empty;
    [XmlElement("M")]
    public CSaveFactory1.MapMod _notMod = new CSaveFactory1.MapMod();
    [XmlElement("S")]
    public int _notHighScore;
    [XmlElement("PP")]
    public int _notPrefect;
    [XmlElement("GG")]
    public int _notGood;
    [XmlElement("MM")]
    public int _notMiss;
    [XmlElement("C")]
    public int _notCombo;

    public MapData()
    {
      this.HighScore = 0;
      this.Combo = 0;
      this.Prefect = 0;
      this.Good = 0;
      this.Miss = 0;
    }

    /// <summary>
    /// Recreates the options when the field is null, so callers always get an instance.
    /// </summary>
    [XmlIgnore]
    public CSaveFactory1.MapMod mod
    {
      get
      {
        if (this._notMod == null)
          this._notMod = new CSaveFactory1.MapMod();
        return this._notMod;
      }
      set
      {
        this._notMod = value;
      }
    }

    [XmlIgnore]
    public int HighScore
    {
      get
      {
        return this._notHighScore ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
      set
      {
        this._notHighScore = value ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
    }

    [XmlIgnore]
    public int Prefect
    {
      get
      {
        return this._notPrefect ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
      set
      {
        this._notPrefect = value ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
    }

    [XmlIgnore]
    public int Good
    {
      get
      {
        return this._notGood ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
      set
      {
        this._notGood = value ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
    }

    [XmlIgnore]
    public int Miss
    {
      get
      {
        return this._notMiss ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
      set
      {
        this._notMiss = value ^ CSingletonGlobal<CSaveDep1>.Instance._B;
      }
    }

    [XmlIgnore]
    public int Combo
    {
      get
      {
        return this._notCombo ^ CSingletonGlobal<CSaveDep1>.Instance._C;
      }
      set
      {
        this._notCombo = value ^ CSingletonGlobal<CSaveDep1>.Instance._C;
      }
    }
  }

  /// <summary>
  /// The string indexer has a side effect: looking up an unknown id appends a new empty MapData and
  /// returns it.
  /// </summary>
  public class MapList
  {
    [XmlElement("Map", typeof (CSaveFactory1.MapData))]
    public List<CSaveFactory1.MapData> maps = new List<CSaveFactory1.MapData>();

    public int Count
    {
      get
      {
        return this.maps.Count;
      }
    }

    public CSaveFactory1.MapData this[int index]
    {
      get
      {
        return this.maps[index];
      }
    }

    /// <summary>
    /// Linear search by mapID returns the first match. Because a missing id is added, every lookup
    /// returns a non-null entry.
    /// </summary>
    public CSaveFactory1.MapData this[string id]
    {
      get
      {
        using (List<CSaveFactory1.MapData>.Enumerator enumerator = this.maps.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CSaveFactory1.MapData current = enumerator.Current;
            if (current.mapID == id)
              return current;
          }
        }
        return this.Add(id);
      }
    }

    public CSaveFactory1.MapData Add(string ID)
    {
      CSaveFactory1.MapData mapData = new CSaveFactory1.MapData();
      mapData.mapID = ID;
      this.maps.Add(mapData);
      return mapData;
    }
  }

  /// <summary>
  /// Device details captured at construction; the fields are readonly and not changed afterwards.
  /// </summary>
  public class SysInfo
  {
    public readonly int identifier;
    public readonly string os;
    public readonly string model;

    public SysInfo()
    {
      // Requires the Android Java bridge. The identifier stores only the hash of the Build SERIAL
      // string.
      using (AndroidJavaObject buildObject = new AndroidJavaObject("android.os.Build"))
        this.identifier = buildObject.GetStatic<string>("SERIAL").GetHashCode();
      this.os = SystemInfo.operatingSystem;
      this.model = SystemInfo.deviceModel;
    }

    public CSaveFactory1.SysInfo Make()
    {
      return new CSaveFactory1.SysInfo();
    }

    /// <summary>
    /// Returns the raw SERIAL string that the constructor stores only as a hash.
    /// </summary>
    public string getLongIdentifier()
    {
      return new AndroidJavaObject("android.os.Build").GetStatic<string>("SERIAL");
    }
  }
}
