/*
 * Keeps one save object in memory and persists it as text in a Save folder under the app's
 * persistent data path, converting through a CSaveFactory. Writes go to a backup file first, which
 * is then copied over the main file; reads try the main file and fall back to the backup. Named
 * save sets use the same scheme with their own file names.
 */
using UnityEngine;
using System;
using System.IO;

[System.Serializable]
public class CSaveMgr<S> where S : CSaveDataBase
{
    private S _saveData;
    private CSaveFactory<S> _saveFactory;
    public CSaveMgr(CSaveFactory<S> savefactory)
    {
        _saveFactory = savefactory;
    }

    /// <summary>
    /// For SaveSet "slot1", the formats give Save/slot1.save and Save/slot1_backup.save in this
    /// directory.
    /// </summary>
    public static readonly string SAVE_DIR = Application.persistentDataPath + "/Save";
    public static readonly string SAVE_PATH = SAVE_DIR + "/save.save";
    public static readonly string SAVE_PATH_FORMAT = SAVE_DIR + "/{0}.save";
    public static readonly string SAVE_BACKUP_PATH = SAVE_DIR + "/save_backup.save";
    public static readonly string SAVE_BACKUP_PATH_FORMAT = SAVE_DIR + "/{0}_backup.save";


    /// <summary>
    /// Auto initialize if file not exist
    /// </summary>
    public S saveData
    {
        // The first read loads from disk; a missing or unreadable file leads to Renew, which
        // builds fresh data in memory without writing it.
        get
        {
            if (_saveData == null)
            {
                if(!Load())
                {
                    Renew();
                }
            }

            return _saveData;
        }
        // A null assignment is ignored and the current data is kept.
        set
        {
            if (value != null)
            {
                _saveData = value;
            }
        }
    }
    public CSaveFactory<S> saveFactory{ get { return _saveFactory; } }
    public bool saveObjExist()
    {
        return _saveData != null;
    }


    public bool exist(string SaveSet)
    {
        string path = string.Format(SAVE_PATH_FORMAT, SaveSet);
        string backup_path = string.Format(SAVE_BACKUP_PATH_FORMAT, SaveSet);
        // True if either copy exists, since loading can recover from the backup alone.
        return File.Exists(path) || File.Exists(backup_path);
    }

    public bool exist()
    {
        return File.Exists(CSaveMgr<S>.SAVE_PATH) || File.Exists(CSaveMgr<S>.SAVE_BACKUP_PATH);
    }

    public bool Save(string SaveSet)
    {
        string save_path = string.Format(SAVE_PATH_FORMAT, SaveSet);
        string backup_path = string.Format(SAVE_BACKUP_PATH_FORMAT, SaveSet);
        return _saveWithBackup(save_path, backup_path);
    }
    public bool Save()
    {
        return _saveWithBackup(CSaveMgr<S>.SAVE_PATH, CSaveMgr<S>.SAVE_BACKUP_PATH);
    }

    private bool _saveWithBackup(string save_path, string backup_path)
    {
        // Saving with nothing loaded writes freshly created data.
        if (_saveData == null)
        {
            _saveData = _saveFactory.Create();
        }

        // SaveCheck may return a different object, which then replaces the held data.
        _saveData = saveFactory.SaveCheck(_saveData);
        string str = _saveFactory.toString(_saveData);

        if (!Directory.Exists(CSaveMgr<S>.SAVE_DIR))
        {
            Directory.CreateDirectory(CSaveMgr<S>.SAVE_DIR);
        }

        // Because the backup is written first, the main file is replaced only by a complete copy;
        // Close flushes the text before File.Copy reads it. I/O errors surface as exceptions, not
        // as false.
        using (StreamWriter sw = new StreamWriter(backup_path))
        {
            sw.WriteLine(str);
            sw.Close();
            File.Copy(backup_path, save_path, true);
            return true;
        }
    }


    public bool Load(string SaveSet)
    {
        string save_path = string.Format(SAVE_PATH_FORMAT, SaveSet);
        string backup_path = string.Format(SAVE_BACKUP_PATH_FORMAT, SaveSet);
        return _loadWithBackup(save_path, backup_path);
    }

    public bool Load()
    {
        return _loadWithBackup(CSaveMgr<S>.SAVE_PATH, CSaveMgr<S>.SAVE_BACKUP_PATH);
    }

    private bool _loadWithBackup(string save_path, string backup_path)
    {
        // A main file that is missing, or whose text FromString turns into null, falls through to
        // the backup.
        S savedata = _load(save_path);
        if (savedata == null)
        {
            savedata = _load(backup_path);
            if (savedata == null)
            {
                return false;
            }
            else
            {
                _saveData = savedata;
                // After recovery from the backup, the data is saved again, which restores the main
                // file.
                _saveWithBackup(save_path, backup_path);
                return true;
            }
        }
        else
        {
            _saveData = savedata;
            return true;
        }
    }
    /// <summary>
    /// Returns null for a missing file or for text the factory turns into null; read errors are not
    /// caught.
    /// </summary>
    S _load(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }

        string str = string.Empty;
        using (StreamReader sr = new StreamReader(path))
        {
            str = sr.ReadToEnd();
        }

        S data = _saveFactory.FromString(str);

        if(data != null)
        {
            return data;
        }

        return null;
    }

    /// <summary>
    /// Replaces the in-memory data only; nothing is written until Save is called.
    /// </summary>
    public bool Renew()
    {
        _saveData = _saveFactory.Create();

        return (_saveData != null);
    }
}
