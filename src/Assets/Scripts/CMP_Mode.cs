/*
 * Holds the options a map play runs with: flags, speed, Accel, Narrow, background animation mode
 * and event state, plus three multipliers that are stored XOR-ed with _l.
 */
using UnityEngine;

[System.Serializable]
public class CMP_Mode
{
    public bool LAuto, RAuto, PAuto;
    public bool Easy;
    public bool Mirror;
    public bool Bleed;
    public int Accel;
    public float speed = 1;
    public int Narrow = 100;
    public BGAMode EnableBGA = BGAMode.ON;
    public bool isEvent;

    /// <summary>
    /// Retrying is allowed only outside event plays.
    /// </summary>
    public bool canRetry
    {
        get { return !isEvent; }
    }

    public enum BGAMode
    {
        OFF = 0,
        ON = 1,
        COVER = 2

    }
    [Space(10), SerializeField]
    private int _l = 5;

    /// <summary>
    /// These fields never hold the plain multiplier, only the value XOR-ed with _l, so read and
    /// write them through the properties.
    /// </summary>
    [SerializeField, HideInInspector]
    public int _not_expMultiple;
    [HideInInspector, SerializeField]
    public int _not_hpMultiple;
    [HideInInspector, SerializeField]
    public int _not_healMultiple;

    /// <summary>
    /// Setting zero through the properties makes each field start at 0 ^ _l, which reads back as 0;
    /// a field left at its default 0 would read back as _l.
    /// </summary>
    public CMP_Mode()
    {
        ExpMultiple = 0;
        HealMultiple = 0;
        HpMultiple = 0;
    }

    /// <summary>
    /// XOR with the same key restores the value: with _l = 5, setting 100 stores 97, and reading 97
    /// returns 100.
    /// </summary>
    public int ExpMultiple
    {
        get { return _not_expMultiple ^ _l; }
        set { _not_expMultiple = value ^ _l; }
    }
    public int HpMultiple
    {
        get { return _not_hpMultiple ^ _l; }
        set { _not_hpMultiple = value ^ _l; }
    }
    public int HealMultiple
    {
        get { return _not_healMultiple ^ _l; }
        set { _not_healMultiple = value ^ _l; }
    }
}
