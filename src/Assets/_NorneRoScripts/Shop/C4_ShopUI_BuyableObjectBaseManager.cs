/*
 * Generic base for shop pages that turn an array of buyable data assets into one on-screen row per
 * asset. CreateAllPrefabs must run first as a coroutine. It sizes holderGameObjectList, asks the
 * subclass to build each row and sets each row's buy-button purchased flag. It then refreshes the
 * language and starts a loop that deactivates off-screen rows every 0.1 s. UpdateAllPrefabs
 * reapplies data to rows that already exist. Buy presses from rows reach onBuyButtonPressedEvent
 * through actionToBuyButtonPress. A row's index is shared between the data array and the holder
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class C4_ShopUI_BuyableObjectBaseManager<ConcreteManagerForSingleton, ConcreteBuyableScriptableObject> : CSingleton<ConcreteManagerForSingleton>
   where ConcreteManagerForSingleton : CSingleton<ConcreteManagerForSingleton>
   where ConcreteBuyableScriptableObject : C4_ShopUI_BuyableScriptableObject

{
    public delegate void OnBuyButtonPressed(ConcreteBuyableScriptableObject buyData);

    public event OnBuyButtonPressed onBuyButtonPressedEvent;

    public ConcreteBuyableScriptableObject[] concreteBuyableScriptableObjectList;

    /// <summary>
    /// Becomes true only after every row is built and the language refresh has run, at the moment
    /// culling starts.
    /// </summary>
    public bool isAllLoadingFinished { get; protected set; }

    public GameObject scrollerScript;

    /// <summary>
    /// Indexed in parallel with concreteBuyableScriptableObjectList and filled by subclasses in
    /// createSingleBuyableObject.
    /// </summary>
    protected GameObject[] holderGameObjectList;

    public IEnumerator CreateAllPrefabs()
    {
        holderGameObjectList = new GameObject[concreteBuyableScriptableObjectList.Length];

        for (int row = 0; row < concreteBuyableScriptableObjectList.Length; row++)
        {
            createSingleBuyableObject(row);
            updateBuyButtonIfAlreadyPurchased(row);

            // Yielding after each row spreads construction over frames, one row per frame.
            yield return null;
        }

        CSingleton<C4_ShopUI_MultiLangManager>.Instance.Updatelang();

        isAllLoadingFinished = true;

        StartCoroutine(cullPackageOutsideScreen());
    }

    public IEnumerator UpdateAllPrefabs()
    {
        for (int row = 0; row < concreteBuyableScriptableObjectList.Length; row++)
        {
            updateBuyButtonIfAlreadyPurchased(row);
            updateSingleBuyableObject(row);

            yield return null;
        }
    }

    void updateBuyButtonIfAlreadyPurchased(int row)
    {
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_BuyButtonManager>(true).AlreadyPurchased =
            concreteBuyableScriptableObjectList[row].alreadyFullyPurchased;
    }

    /// <summary>
    /// Loops for as long as the coroutine lives. An off-screen row has its preview audio turned off
    /// before it is deactivated, and it is reactivated once it is back inside the screen.
    /// </summary>
    protected IEnumerator cullPackageOutsideScreen()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < holderGameObjectList.Length; i++)
            {
                var worldPosition = holderGameObjectList[i].transform.position;

                if (C4_ShopUI_Utility.isInsideScreen(worldPosition))
                {
                    holderGameObjectList[i].gameObject.SetActive(true);
                }
                else
                {
                    var audioPlayerHolder = holderGameObjectList[i].GetComponent<C4_ShopUI_AudioPlayersHolder>();
                    if (audioPlayerHolder)
                        audioPlayerHolder.TurnOffAddAudio();
                    holderGameObjectList[i].gameObject.SetActive(false);
                }
            }
        }
    }

    protected void actionToBuyButtonPress(ConcreteBuyableScriptableObject buyData)
    {
        if (onBuyButtonPressedEvent != null)
            onBuyButtonPressedEvent(buyData);
    }

    /// <summary>
    /// Linear search that returns the first row whose UID matches. An unknown UID raises an
    /// exception instead of returning -1.
    /// </summary>
    public int getRowFromTargetBuyableObjectUID(string UID)
    {
        for (int i = 0; i < concreteBuyableScriptableObjectList.Length; i++)
        {
            if (string.Equals(concreteBuyableScriptableObjectList[i].UID, UID) == true)
            {
                return i;
            }
        }

        throw new System.Exception("target UID not found");
    }

    protected abstract void createSingleBuyableObject(int row);

    public abstract void updateSingleBuyableObject(int row);
}
