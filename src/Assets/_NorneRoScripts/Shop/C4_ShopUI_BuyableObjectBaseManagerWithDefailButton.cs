/*
 * Adds a detail mode to a shop page. The chosen row scrolls to the top and the rows below it slide
 * down; a later collapse slides them back and restores scrolling. PlayDetailAnimation switches
 * CurrentState to Detail, disables button colliders and page switching, and starts
 * pushTargetPackageToTop, which chains pushDownLowerPackagesToFitExpand and the
 * onPushTargetRowToTopFinished hook. reversePlayPackageDetailAnimation runs
 * pushUpLowerPackagesToFitCollapse, which chains turnBackOnScrollerScript. That coroutine
 * re-enables input, returns to State.Normal and calls onDetailCollapseFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class C4_ShopUI_BuyableObjectBaseManagerWithDefailButton<ConcreteManager, ConcreteScriptableObject>
    :C4_ShopUI_BuyableObjectBaseManager<ConcreteManager, ConcreteScriptableObject>
            where ConcreteManager : C4_ShopUI_BuyableObjectBaseManager<ConcreteManager, ConcreteScriptableObject>
            where ConcreteScriptableObject : C4_ShopUI_BuyableScriptableObject
{
    public enum State { Normal, Detail};
    
    public State CurrentState { get; protected set; }

    /// <summary>
    /// Nothing in this class adds to the list; while it is empty, setCanUserPress only toggles page
    /// switching.
    /// </summary>
    protected List<BoxCollider2D> allButtonsColliderInPackagePage = new List<BoxCollider2D>();

    /// <summary>
    /// Returns -1 and does nothing when already in Detail state; otherwise returns the index of the
    /// row found for the UID.
    /// </summary>
    public virtual int PlayDetailAnimation(string UID)
    {
        if (CurrentState != State.Normal)
        {
            Debug.Log("Page is in Detail State, ignore call to playPackageDetailAnimation()");
            return -1;
        }

        CurrentState = State.Detail;
        setCanUserPress(false);

        var targetRow = getRowFromTargetBuyableObjectUID(UID);
        StartCoroutine(pushTargetPackageToTop(targetRow));

        return targetRow;
    }

    protected void actionToDetailBackButtonPress(ConcreteScriptableObject detailData)
    {
        reversePlayPackageDetailAnimation(detailData);
    }

    protected void actionToDetailButtonPress(ConcreteScriptableObject detailData)
    {
        PlayDetailAnimation(detailData.UID);
    }

    public void setCanUserPress(bool canUserPress)
    {
        foreach (var collider in allButtonsColliderInPackagePage)
        {
            collider.enabled = canUserPress;
        }

        CSingleton<C4_ShopUI_PageSelection>.Instance.SetEnableSwitchPage(canUserPress);
    }

    protected IEnumerator pushTargetPackageToTop(int row)
    {
        // The scroller stays disabled for the whole expand/collapse cycle and is re-enabled only
        // in turnBackOnScrollerScript.
        scrollerScript.SetActive(false);

        float pushSpeed = 10;

        // Example: for row 3 the target is 3 * DEFAULT_ROWHEIGHT. Each frame closes deltaTime * 10
        // of the remaining gap, about 1/6 at 60 fps, so the motion eases out and stops once within
        // 10 units.
        float targetY = row * C4_ShopUI_Utility.DEFAULT_ROWHEIGHT;

        while (Mathf.Abs(base.transform.position.y - targetY) > 10)
        {
            var newPosition = base.transform.position;

            newPosition.y = Mathf.Lerp(newPosition.y, targetY, Time.deltaTime * pushSpeed);

            base.transform.position = newPosition;

            yield return null;
        }

        // The expand coroutine and the hook begin on the same frame, so the hook runs while the
        // lower rows are still moving.
        StartCoroutine(pushDownLowerPackagesToFitExpand(row, pushSpeed));
        onPushTargetRowToTopFinished(row, pushSpeed);
    }

    protected virtual void onPushTargetRowToTopFinished(int row, float pushSpeed)
    {

    }

    protected IEnumerator pushDownLowerPackagesToFitExpand(int row, float speed)
    {
        float process = 0;

        // process eases toward 1 at the same rate and acts as a frame budget. At a steady 60 fps
        // it gains 1/6 of the remaining gap per frame and passes 0.99 after about 26 frames.
        while (process < 0.99)
        {
            for (int i = row + 1; i < holderGameObjectList.Length; i++)
            {
                var newLocalPosition = holderGameObjectList[i].transform.localPosition;

                // Each lower row heads for the next slot's height, GetWorldHeight(i + 1), shifted
                // by -150. Rows are eased toward that height and are not snapped to it when the
                // loop ends.
                newLocalPosition.y = Mathf.Lerp(newLocalPosition.y, C4_ShopUI_Utility.GetWorldHeight(i + 1, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT) - 150, Time.deltaTime * speed);

                holderGameObjectList[i].transform.localPosition = newLocalPosition;
            }

            process = Mathf.Lerp(process, 1, Time.deltaTime * speed);

            yield return null;
        }
    }

    protected void reversePlayPackageDetailAnimation(ConcreteScriptableObject buyData)
    {
        int targetRow = getRowFromTargetBuyableObjectUID(buyData.UID);

        float pushSpeed = 10;

        StartCoroutine(pushUpLowerPackagesToFitCollapse(targetRow, pushSpeed));
    }

    protected IEnumerator pushUpLowerPackagesToFitCollapse(int row, float speed)
    {
        float process = 0;

        while (process < 0.99)
        {
            for (int i = row + 1; i < holderGameObjectList.Length; i++)
            {
                var newLocalPosition = holderGameObjectList[i].transform.localPosition;

                // Collapse eases each lower row back toward its own slot, GetWorldHeight(i), using
                // the same formula the music rows are created with.
                newLocalPosition.y = Mathf.Lerp(newLocalPosition.y, C4_ShopUI_Utility.GetWorldHeight( i, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT), Time.deltaTime * speed);

                holderGameObjectList[i].transform.localPosition = newLocalPosition;
            }
            process = Mathf.Lerp(process, 1, Time.deltaTime * speed);

            yield return null;
        }
        StartCoroutine(turnBackOnScrollerScript(row, speed));


    }

    protected IEnumerator turnBackOnScrollerScript(int row, float speed)
    {
        // Only for the last row does the page also ease to (row - 1) * DEFAULT_ROWHEIGHT and then
        // snap there. For example, with 5 rows and row 4 it settles at 3 * DEFAULT_ROWHEIGHT.
        if (row == concreteBuyableScriptableObjectList.Length - 1)
        {
            Debug.Log("Last row! push up 1 row to fill more UI space");

            float process = 0;

            while (process < 0.99f)
            {
                var newScrollPosition = this.transform.position;

                newScrollPosition.y = Mathf.Lerp(this.transform.position.y, ((row - 1) * C4_ShopUI_Utility.DEFAULT_ROWHEIGHT), Time.deltaTime * speed);

                this.transform.position = newScrollPosition;

                process = Mathf.Lerp(process, 1, Time.deltaTime * speed);

                yield return null;
            }

            var newPosition = this.transform.position;
            newPosition.y = (row - 1) * C4_ShopUI_Utility.DEFAULT_ROWHEIGHT;
            this.transform.position = newPosition;
        }

        // Scrolling, buttons, page switching and the Normal state come back only after any
        // last-row scroll, so PlayDetailAnimation refuses new calls until this point.
        scrollerScript.SetActive(true);
        setCanUserPress(true);

        CurrentState = State.Normal;
        onDetailCollapseFinished(row);
    }

    protected virtual void onDetailCollapseFinished(int row)
    {

    }

}
