/*
 * Raises onChangeLang each frame that the inspector-set LanguageOption differs from the last value
 * seen, and once after the first frame ends so subscribers get an initial refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_ShopUI_MultiLangManager : CSingleton<C4_ShopUI_MultiLangManager>
{
    public event System.Action onChangeLang;
    public enum Language { Chinese, English, Japanese};

    Language _language;
    Language _LanguageOption { get { return _language; } set { if (_language != value) { _language = value; onChangeLang(); } } }

    public Language LanguageOption;

    public void Updatelang()
    {
        onChangeLang();
    }

    void Update () {
        _LanguageOption = LanguageOption;
	}

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        onChangeLang();
    }
}
